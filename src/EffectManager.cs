using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// One played effect: the copy of its view (effGo), the transform it was played on (bindTsf) and
/// its lifetime in seconds (duration; below 0 it lasts until released).
/// </summary>
public class Effect
{
	public string name;
	public GameObject effGo;
	public Transform bindTsf;
	public float duration = -1f;
	public float time = 0f;
	public bool released = false;
	private Transform lineFrom;
	private Transform lineTo;

	public void Release()
	{
		if (released)
		{
			return;
		}
		released = true;
		if (effGo != null)
		{
			Object.Destroy(effGo);
		}
		effGo = null;
	}

	/// <summary>
	/// "duration" (seconds) and "scale" (a Vector3 for the view's local scale).
	/// </summary>
	public void SetEffectParams(JsonObject param)
	{
		object value = param.TryGet("duration");
		if (value != null)
		{
			duration = System.Convert.ToSingle(value);
		}
		value = param.TryGet("scale");
		if (value != null && effGo != null)
		{
			effGo.transform.localScale = (Vector3)value;
		}
	}

	/// <summary>
	/// Keeps the view's LineRenderer stretched from one transform to the other.
	/// </summary>
	public void SetLineRendererInfo(Transform from, Transform to)
	{
		lineFrom = from;
		lineTo = to;
		UpdateLine();
	}

	/// <summary>
	/// EffectManager's frame: ages the effect, releases it at the end of its duration or once its
	/// view is gone, and moves the beam ends.
	/// </summary>
	public void Tick(float deltaTime)
	{
		time += deltaTime;
		if (effGo == null || (duration >= 0f && time >= duration))
		{
			Release();
			return;
		}
		UpdateLine();
	}

	private void UpdateLine()
	{
		if (effGo == null || lineFrom == null || lineTo == null)
		{
			return;
		}
		LineRenderer line = effGo.GetComponentInChildren<LineRenderer>();
		if (line != null)
		{
			line.SetPosition(0, lineFrom.position);
			line.SetPosition(1, lineTo.position);
		}
	}
}

/// <summary>
/// Plays effect views ("Effect/name" units from ResManager) and keeps them until they are released
/// or their duration ends.
/// </summary>
public class EffectManager : SceneSingleton<EffectManager>
{
	private List<Effect> effects = new List<Effect>();

	public Effect PlayEffect(string name, Transform parent)
	{
		return PlayEffect(name, parent, true);
	}

	/// <summary>
	/// Places the effect by its EffectInfo: on the bind point under parent when it names one, then
	/// as a child of it (Local) or at its position (World). Without EffectInfo it becomes a child of
	/// parent. isShow false keeps it hidden.
	/// </summary>
	public Effect PlayEffect(string name, Transform parent, bool isShow)
	{
		Effect effect = Create(name);
		effect.bindTsf = parent;
		if (effect.effGo == null || parent == null)
		{
			return effect;
		}
		EffectInfo info = effect.effGo.GetComponent<EffectInfo>();
		Transform bind = parent;
		if (info != null && !string.IsNullOrEmpty(info.bandPoint))
		{
			Transform point = Util.FindChildRecursively(parent, info.bandPoint);
			if (point != null)
			{
				bind = point;
			}
		}
		if (info != null && info.cType == EffectInfo.CoordType.World)
		{
			effect.effGo.transform.position = bind.position;
		}
		else
		{
			effect.effGo.transform.SetParent(bind, false);
		}
		effect.effGo.SetActive(isShow);
		return effect;
	}

	public Effect PlayEffect(string name, Vector3 pos)
	{
		Effect effect = Create(name);
		if (effect.effGo != null)
		{
			effect.effGo.transform.position = pos;
		}
		return effect;
	}

	/// <summary>
	/// Releases the effects of that name played on bindTsf.
	/// </summary>
	public void StopEffect(string name, Transform bindTsf)
	{
		string key = EffectKey(name);
		for (int i = 0; i < effects.Count; i++)
		{
			if (effects[i].name == key && effects[i].bindTsf == bindTsf)
			{
				effects[i].Release();
			}
		}
	}

	private void Update()
	{
		for (int i = effects.Count - 1; i >= 0; i--)
		{
			effects[i].Tick(Time.deltaTime);
			if (effects[i].released)
			{
				effects.RemoveAt(i);
			}
		}
	}

	private static string EffectKey(string name)
	{
		return name.StartsWith("Effect/") ? name : "Effect/" + name;
	}

	/// <summary>
	/// A copy of the view with the EffectInfo's duration. The name "0" (no effect) or a missing
	/// view gives an Effect without effGo, released on the next frame.
	/// </summary>
	private Effect Create(string name)
	{
		Effect effect = new Effect();
		effect.name = EffectKey(name);
		effects.Add(effect);
		if (string.IsNullOrEmpty(name) || name == "0")
		{
			return effect;
		}
		GameObject view = Singleton<ResManager>.Instance.GetUnit(effect.name);
		if (view == null)
		{
			GameData.LogError("***EffectManager***Error: No " + effect.name);
			return effect;
		}
		effect.effGo = Object.Instantiate(view);
		EffectInfo info = effect.effGo.GetComponent<EffectInfo>();
		if (info != null)
		{
			effect.duration = info.duration;
		}
		return effect;
	}
}
