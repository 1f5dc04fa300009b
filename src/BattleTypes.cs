using SimpleJson;

/// <summary>
/// One skill of a unit with its level (Hero and Monster InitAttribute fill it field by field).
/// </summary>
public struct EntitySkillInfo
{
	public int skillId;
	public int skillLv;
}

/// <summary>
/// The outcome FightManager hands to the BattleUI script's FightEnd: win, flag ("Win", "Lose" or
/// "Timeout"), seconds fought, one record per friendly ship in jsonArr, and whether it was sent.
/// </summary>
public class FightResult
{
	public bool win;
	public string flag = string.Empty;
	public float lastTime;
	public bool postOver = false;
	public JsonArray jsonArr = new JsonArray();
}
