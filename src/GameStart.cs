/// <summary>
/// Runs once ResManager has the resources ready: static data, then DBManager and UIManager.
/// </summary>
public class GameStart : Singleton<GameStart>
{
	public void Init()
	{
		Singleton<StaticDataManager>.Instance.Init();
	}
}
