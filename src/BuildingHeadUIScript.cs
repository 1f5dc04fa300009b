/*
 * Keeps a head-up UI element placed and scaled over a building and passes display changes to a
 * ScriptComponent on the same object. A static JsonObject shared by all instances maps building
 * ids to script tables, filled by SetDicData and read by id or in turn. Once SetUpdate(true) is
 * called, Update watches GameData flags and calls a named script function only when a tracked
 * value changes.
 */
using Scorpio;
using SimpleJson;
using UnityEngine;

public class BuildingHeadUIScript : MonoBehaviour
{
	public static JsonObject _ParamsJson = new JsonObject();

	/// <summary>
	/// Position cursor into the shared table for GetBuildingJson.
	/// </summary>
	public static int index = 0;

	private bool _Update;

	private bool _IsProduce;

	private bool _IsFree;

	private bool _NoCircle;

	private bool _ShowName;

	private GameObject _BuildingGo;

	private UISlider _GainSlider;

	private GameObject _SliderBtn;

	private UISprite _SliderSprite;

	private GameObject _SliderForeground;

	private bool updateOneMore;

	private GameObject _Effect02;

	private string _BuildingID;

	private ScriptTable _BuildingTable;

	/// <summary>
	/// Set on the first pause notification and cleared on the next, so the script refresh runs on
	/// every second call; OnEnable resets it.
	/// </summary>
	private bool isPause;

	/// <summary>
	/// Starts true so the first frame in which the button should be hidden still sends SetBtnShow.
	/// </summary>
	private bool lastDirty = true;

	private void OnApplicationPause()
	{
		if (!isPause)
		{
			isPause = true;
			return;
		}
		isPause = false;
		ScriptTable buildingMessage = (ScriptTable)_ParamsJson.TryGet(_BuildingID);
		ScriptComponent component = base.gameObject.GetComponent<ScriptComponent>();
		if (component != null)
		{
			component.CallScorpioScriptFunction("UpdateBuildingInfo", buildingMessage);
		}
	}

	private void OnEnable()
	{
		isPause = false;
	}

	private void Start()
	{
		_SliderBtn = base.transform.Find("Slider").gameObject;
		_GainSlider = base.transform.Find("Slider").GetComponent<UISlider>();
		_SliderSprite = base.transform.Find("Slider/Icon").GetComponent<UISprite>();
		_SliderForeground = base.transform.Find("Slider/Foreground").gameObject;
		// _BuildingID is part of the path, so SetBuildingId must run before Start.
		_Effect02 = GameObject.Find("Castle/Buildings/BuildingLvAndUpgrade/" + _BuildingID + "/Effect_Ring_02");
	}

	private void Update()
	{
		if (!_Update)
		{
			return;
		}
		// updateOneMore holds last frame's idle state, so position and scale follow the camera
		// while it moves and for one frame after it stops, then stay put.
		if (!updateOneMore)
		{
			UpdatePosition();
			UpdateScale();
		}
		updateOneMore = !GameData.GetBool("OnDrag") && !GameData.GetBool("OnCamMove") && !GameData.GetBool("OnCamSpring");
		bool noCircle = _NoCircle;
		// _NoCircle is reread from GameData each frame, so SetCircle only decides whether the
		// first comparison sees a change.
		_NoCircle = GameData.GetInt("ShowCircleBtn") == 0;
		if (noCircle != _NoCircle)
		{
			ScriptComponent component = base.gameObject.GetComponent<ScriptComponent>();
			if (component != null)
			{
				component.CallScorpioScriptFunction("SetShowCircle", _NoCircle);
			}
		}
		bool onDrag = GameData.GetBool("OnDrag");
		if (_ShowName != onDrag)
		{
			_ShowName = onDrag;
			// The name label shows only while dragging with no circle button.
			bool isShow = onDrag && _NoCircle;
			// Requires SetDicData to have stored a table under _BuildingID.
			ScriptTable buildingMessage = (ScriptTable)_ParamsJson.TryGet(_BuildingID);
			ScriptComponent component = base.gameObject.GetComponent<ScriptComponent>();
			if (component != null)
			{
				component.CallScorpioScriptFunction("SetObjActive", buildingMessage.GetValue("_NameLabel"), isShow, _BuildingID);
			}
		}
		// Requires SetScorpioTxtInfo to have been called; the flag is compared as text, so only
		// the string True counts.
		bool showBtn = _BuildingTable.GetValue("_IsProduce").ToString() == "True" && _NoCircle;
		if (lastDirty != showBtn)
		{
			lastDirty = showBtn;
			ScriptTable buildingMessage = (ScriptTable)_ParamsJson.TryGet(_BuildingID);
			ScriptComponent component = base.gameObject.GetComponent<ScriptComponent>();
			if (component != null)
			{
				component.CallScorpioScriptFunction("SetBtnShow", buildingMessage, showBtn);
			}
		}
	}

	public void UpdatePosition()
	{
		base.transform.localPosition = Util.WorldToUIPosition(_BuildingGo.transform.position);
	}

	public void UpdateScale()
	{
		float distance = Vector3.Distance(_BuildingGo.transform.position, GameData.cameraMain.transform.position);
		// At distance 50 and a 60 degree field of view this gives 1 × 1 × 1.5 = 1.5; at 150 and 90
		// degrees, 0.5 × 0.5 × 1.5 = 0.375.
		float distanceScale = (250f - distance) / 200f;
		float fovScale = (120f - GameData.cameraMain.fieldOfView) / 60f;
		base.transform.localScale = Vector3.one * distanceScale * fovScale * 1.5f;
	}

	public static void SetDicData(string buildingId, ScriptTable value)
	{
		_ParamsJson.TrySet(buildingId, value);
	}

	public void SetOBj(GameObject go)
	{
		_BuildingGo = go;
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

	public void SetBuildingId(string id)
	{
		_BuildingID = id;
		ScriptComponent component = base.gameObject.GetComponent<ScriptComponent>();
		if (component != null)
		{
			component.CallScorpioScriptFunction("Test", id);
		}
	}

	public string GetBuildingId()
	{
		return _BuildingID;
	}

	public void SetCircle(bool b)
	{
		_NoCircle = b;
	}

	public void SetShowName(bool b)
	{
		_ShowName = b;
	}

	public static ScriptTable GetBuildingJson()
	{
		// Reads by position; after a hit the cursor advances and wraps, so with three entries
		// index 2 returns the third and resets to 0. On null the cursor stays.
		ScriptTable scriptTable = (ScriptTable)_ParamsJson[index];
		if (scriptTable != null)
		{
			index++;
			if (index > _ParamsJson.Count - 1)
			{
				index = 0;
			}
			return scriptTable;
		}
		return null;
	}

	public void SetScorpioTxtInfo(ScriptTable st)
	{
		_BuildingTable = st;
	}

	public ScriptTable GetScorpioTxtInfo()
	{
		return (ScriptTable)_ParamsJson.TryGet(_BuildingID);
	}
}
