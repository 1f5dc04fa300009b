/// <summary>
/// Preloads unit views; ResManager.GetUnit hands them out once ResManager.BeginLoad has run.
/// </summary>
public class UnitManager : Singleton<UnitManager>
{
	public void LoadUnit(string name, ResManager.voidDelegate dFinish = null)
	{
		Singleton<ResManager>.Instance.PreLoadUnit(name, dFinish);
	}
}
