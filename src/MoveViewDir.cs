/// <summary>
/// The edge of the world map view that a move crosses (sent to the server as its int; 4 means refresh).
/// </summary>
public enum MoveViewDir
{
    left,
    top,
    right,
    bottom
}
