using UnityEngine;

/// <summary>
/// A short message (the ErrorTips and GetResourceTips views): shown under a parent, then removed.
/// </summary>
public class TempTip : MonoBehaviour
{
	public float showTime = 2f;

	public void ShowTips(string tip, Transform tran)
	{
		base.transform.SetParent(tran, false);
		base.GetComponentInChildren<UILabel>().text = tip;
		Invoke("FinishTip", showTime);
	}

	private void FinishTip()
	{
		Object.Destroy(base.gameObject);
	}
}
