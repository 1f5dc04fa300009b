/*
 * Shows or hides an island's head-up info when the global ShowCircle flag changes, through the
 * ScriptComponent on the same object. A static JsonObject shared by all instances maps keys to
 * script tables: SetDicData fills it, RemoveParam clears matching entries with their timers, and
 * GetScorpioTxtInfo reads this instance's entry.
 */
using Scorpio;
using SimpleJson;
using UnityEngine;

public class IslandHeadUIScript : MonoBehaviour
{
	public static JsonObject _ParamsJson = new JsonObject();

	private string _KeyID;

	private string _OldKey;

	private bool _CircleState;

	private bool _Update;

	private bool _IsProduce;

	private bool _IsFree;

	private bool _NoCircle;

	private bool _ShowName;

	private GameObject _IslandGo;

	private ScriptTable _IslandTable;

	private bool lastDirty = true;

	public void SetOBj(GameObject go)
	{
		_IslandGo = go;
	}

	public void SetUpdate(bool b)
	{
		_Update = b;
	}

	public void SetProduce(bool b)
	{
		_IsProduce = b;
	}

	public void SetFree(bool b)
	{
		_IsFree = b;
	}

	public static void SetDicData(string key, ScriptTable value)
	{
		_ParamsJson.TrySet(key, value);
	}

	public void SetKeyId(string id)
	{
		_KeyID = id;
	}

	public void SetScorpioTxtInfo(ScriptTable st)
	{
		_IslandTable = st;
	}

	public static void RemoveParam(string key)
	{
		// Goes from the last position down so a removal does not shift positions still to visit;
		// any key containing the given text matches, and that key also names the timer
		// unregistered.
		for (int i = _ParamsJson.Count - 1; i >= 0; i--)
		{
			string text = _ParamsJson.KeysArray[i].ToString();
			if (text.Contains(key) && _ParamsJson.TryGet(text) != null)
			{
				_ParamsJson.Remove(text);
				TimerManager.UnRegister(text);
			}
		}
	}

	public ScriptTable GetScorpioTxtInfo()
	{
		return (ScriptTable)_ParamsJson.TryGet(_KeyID);
	}

	private void Update()
	{
		// _CircleState starts false, so a flag already on at start sends Conceal once the table
		// exists.
		bool showCircle = GameData.GetBool("ShowCircle");
		if (_CircleState != showCircle)
		{
			ScriptTable scriptTxtInfo = GetScorpioTxtInfo();
			// _CircleState is updated only once the table is there, so a change made before it
			// is set still hides or shows the info then.
			if (scriptTxtInfo == null)
			{
				return;
			}
			_CircleState = showCircle;
			if (showCircle)
			{
				ScriptComponent component = base.gameObject.GetComponent<ScriptComponent>();
				if (component != null)
				{
					component.CallScorpioScriptFunction("Conceal", scriptTxtInfo);
				}
			}
			else
			{
				ScriptComponent component = base.gameObject.GetComponent<ScriptComponent>();
				if (component != null)
				{
					component.CallScorpioScriptFunction("ShowInfo", scriptTxtInfo);
				}
			}
		}
	}
}
