/*
 * Shows a floating text label that animates and then destroys its own GameObject. ShowUITip styles
 * the label by type, slides it to a given local position and removes it after a fixed delay.
 * ShowTips places and detaches the label, then starts a callback chain: the bouncy scale-up
 * completes into CameraEnd, which calls ShowNext to raise and fade the label, which schedules
 * FinishMove. The fields carry the size and heights chosen in ShowTips to the later steps.
 */
using System.Collections;
using UnityEngine;

public class BattleLabelUI : MonoBehaviour
{
	/// <summary>
	/// Target uniform scale for the pop-in in ShowTips; if the type matches no branch it keeps its
	/// last value, initially 0.
	/// </summary>
	private float m_scale;

	/// <summary>
	/// Start height of the label under its parent; ShowTips recomputes it on each call.
	/// </summary>
	private int m_miny = 100;

	/// <summary>
	/// Distance the label rises in ShowNext; ShowTips sets it at ten times the final value and then
	/// divides by 10, so 200 becomes 20.
	/// </summary>
	private int m_maxy = 150;

	private void Start()
	{
	}

	public void ShowUITip(string tip, Transform tran, int type, Vector3 newPos, float time)
	{
		base.gameObject.layer = LayerMask.NameToLayer("UI");
		UILabel label = base.transform.Find("Label").GetComponent<UILabel>();
		label.text = tip;
		base.transform.SetParent(tran);
		if (type == 1)
		{
			label.color = Color.yellow;
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			base.transform.localPosition = new Vector3(-80f, 0f, 0f);
		}
		else if (type == 2)
		{
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			base.transform.localPosition = new Vector3(0f, 0f, 0f);
			GetComponent<UIPanel>().depth = 225;
		}
		else if (type == 3)
		{
			base.transform.localScale = new Vector3(1f, 1f, 1f);
			base.transform.localPosition = new Vector3(0f, 0f, 0f);
			label.color = Color.green;
			TweenColor tweenColor = TweenColor.Begin(base.gameObject, time, new Color(0f, 0f, 0f, 0.5f));
			tweenColor.to = new Color(1f, 1f, 1f, 0f);
			tweenColor.delay = 0.3f;
			tweenColor.style = UITweener.Style.Once;
			GetComponent<UIPanel>().depth = 225;
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("position", newPos);
		hashtable.Add("time", time);
		hashtable.Add("delay", 0.1f);
		hashtable.Add("islocal", true);
		hashtable.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(base.gameObject, hashtable);
		// FinishMove runs 1.2 s after the call whatever time is, so a move whose time plus its 0.1
		// s delay is longer than that ends when the object is destroyed.
		Invoke("FinishMove", 1.2f);
	}

	public void ShowTips(string tip, Transform tran, int type, string color)
	{
		base.gameObject.layer = LayerMask.NameToLayer("Default");
		UILabel label = base.transform.Find("Label").GetComponent<UILabel>();
		// Random.Range with ints excludes the upper bound, so this gives 170 or 180.
		m_miny = 160 + UnityEngine.Random.Range(1, 3) * 10;
		m_maxy = 200;
		label.text = tip;
		base.transform.SetParent(tran);
		if (type == 1)
		{
			if (color == "red")
			{
				label.color = Color.red;
			}
			else if (color == "yellow")
			{
				label.color = Color.yellow;
			}
			else
			{
				// Any other color string, null included, gives orange.
				label.color = new Color(1f, 0.565f, 0f, 1f);
			}
			m_scale = 0.6f;
			base.transform.localScale = new Vector3(0f, 0f, 0f);
			base.transform.localPosition = new Vector3(0f, m_miny, 0f);
		}
		else if (type == 2)
		{
			label.color = Color.red;
			m_scale = 0.6f;
			base.transform.localScale = new Vector3(0f, 0f, 0f);
			base.transform.localPosition = new Vector3(0f, 15f, 0f);
			// Type 2 starts at a fixed height of 15; the zeroed m_miny is not read again in this
			// call.
			m_miny = 0;
			m_maxy = 200;
		}
		else if (type == 3)
		{
			m_scale = 0.7f;
			label.color = ((!(color == "yellow")) ? Color.green : Color.yellow);
			base.transform.localScale = new Vector3(0f, 0f, 0f);
			base.transform.localPosition = new Vector3(0f, m_miny, 0f);
		}
		else if (type == 4)
		{
			m_miny = 230;
			m_maxy = 260;
			m_scale = 0.7f;
			label.color = Color.yellow;
			base.transform.localScale = new Vector3(0f, 0f, 0f);
			base.transform.localPosition = new Vector3(0f, m_miny, 0f);
		}
		else if (type == 5)
		{
			// Types 5 and 6 keep the label's existing color.
			m_scale = 1f;
			base.transform.localScale = new Vector3(0f, 0f, 0f);
			base.transform.localPosition = new Vector3(0f, m_miny, 0f);
		}
		else if (type == 6)
		{
			m_scale = 1f;
			base.transform.localScale = new Vector3(0f, 0f, 0f);
			base.transform.localPosition = new Vector3(0f, m_miny, 0f);
		}
		else if (type == 7)
		{
			m_miny = 210;
			m_maxy = 240;
			m_scale = 0.6f;
			// Wraps the text in NGUI color markup built from the color string instead of setting
			// label.color.
			label.text = "[" + color + "]" + tip + "[-]";
			base.transform.localScale = new Vector3(0f, 0f, 0f);
			base.transform.localPosition = new Vector3(0f, m_miny, 0f);
		}
		// Detaching after localPosition is set keeps the world position reached under tran, and
		// lets ShowNext treat world position as local.
		base.transform.parent = null;
		// For example, type 4 gives 260 / 10 = 26 units of rise.
		m_maxy /= 10;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("x", m_scale);
		hashtable.Add("y", m_scale);
		hashtable.Add("z", m_scale);
		hashtable.Add("time", 0.3f);
		hashtable.Add("islocal", true);
		hashtable.Add("delay", 0.1f);
		hashtable.Add("easetype", iTween.EaseType.easeInOutBounce);
		// When the scale-up ends, iTween calls CameraEnd(1) on this object, starting the
		// rise-and-fade step.
		hashtable.Add("oncomplete", "CameraEnd");
		hashtable.Add("oncompleteparams", 1);
		hashtable.Add("oncompletetarget", base.gameObject);
		iTween.ScaleTo(base.gameObject, hashtable);
	}

	private void CameraEnd(int count)
	{
		// The count argument is not used; this only waits 0.1 s before the next step.
		Invoke("ShowNext", 0.1f);
	}

	private void ShowNext()
	{
		Hashtable hashtable = new Hashtable();
		// With no parent, position and localPosition match, so adding m_maxy to the world y with
		// islocal set moves the label straight up by that amount.
		hashtable.Add("position", new Vector3(base.transform.position.x, base.transform.position.y + m_maxy, base.transform.position.z));
		hashtable.Add("time", 0.5f);
		hashtable.Add("delay", 0.1f);
		hashtable.Add("islocal", true);
		hashtable.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(base.gameObject, hashtable);
		// Fades towards fully transparent white; with the 0.1 s delays, FinishMove at 0.8 s
		// removes the object just before the move and fade would end.
		TweenColor tweenColor = TweenColor.Begin(base.gameObject, 0.8f, new Color(0f, 0f, 0f, 0f));
		tweenColor.to = new Color(1f, 1f, 1f, 0f);
		tweenColor.delay = 0.1f;
		tweenColor.style = UITweener.Style.Once;
		Invoke("FinishMove", 0.8f);
	}

	private void FinishMove()
	{
		// Deactivating first hides the label at once, since Destroy takes effect only at the end
		// of the frame.
		base.transform.gameObject.SetActive(false);
		Object.Destroy(base.transform.gameObject);
	}

	private void Update()
	{
	}
}
