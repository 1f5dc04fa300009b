// Stand-in for NGUI (EventDelegate): its Callback delegate type, which the game's DelegateFactory makes for scripts.
public class EventDelegate
{
    public delegate void Callback();
}
