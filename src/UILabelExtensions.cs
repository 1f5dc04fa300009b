/// <summary>
/// UILabel helpers of the game.
/// </summary>
public static class UILabelExtensions
{
	/// <summary>
	/// Shows the text of a text id (GameData.GetTextById); a value that is not an id is shown as it is.
	/// </summary>
	public static void SetTextById(this UILabel label, string id)
	{
		int textId;
		label.text = int.TryParse(id, out textId) ? GameData.GetTextById(textId) : id;
	}
}
