using System;
using System.Collections.Generic;
using UnityEngine;
using Scorpio;
using SimpleJson;
using XLua;

/// <summary>
/// Game-wide settings and shared state, plus small helpers (log, JSON, flags, texts).
/// </summary>
public static class GameData
{
	/// <summary>
	/// true: assets come from Resources; false: from asset bundles after the hot update.
	/// </summary>
	public static bool usingLocalRes = true;
	public static bool isIOS = false;

	public static int version;
	public static int localVersion;

	public static ScriptTable myCastleScript;
	public static WorldMap worldMap;

	public static float timeScale = 1f;

	public static int UIWidth;
	public static int UIHeight;
	public static int screenWidth;
	public static int screenHeight;
	public static float sceneWidth;
	public static float sceneHeight;

	public static int resourceListNum;
	public static int monsterListNum;
	public static int baoChuanListNum;
	public static int loadGirdCount;

	public static bool sceneComplete;
	public static bool isLoadVideo;
	public static bool m_resLoad;
	public static bool tipsBool;
	public static bool updateBuildHead;
	public static string PreLoadingStr = string.Empty;

	private static Dictionary<string, int> flags = new Dictionary<string, int>();
	private static LuaTable luaGlobal;

	private static Camera mainCamera;

	/// <summary>
	/// The scene's main camera (Camera.main), kept so that it is still reached while it is switched
	/// off, as UIManager does under a fullscreen screen; found again once it is destroyed.
	/// </summary>
	public static Camera cameraMain
	{
		get
		{
			if (mainCamera == null)
			{
				mainCamera = Camera.main;
			}
			return mainCamera;
		}
	}

	/// <summary>
	/// The Lua globals that LuaComponent, UIManager and SDKLoginManager read: those of a LuaEnv
	/// made on first use, unless a host sets another.
	/// </summary>
	public static LuaTable scriptEnv
	{
		get
		{
			if (luaGlobal == null)
			{
				luaGlobal = new LuaEnv().Global;
			}
			return luaGlobal;
		}
		set { luaGlobal = value; }
	}

	public static void Log(object msg)
	{
		Debug.Log(msg);
	}

	public static void LogError(params object[] msgs)
	{
		Debug.LogError(string.Join(" ", msgs));
	}

	public static JsonObject StrToJson(string str)
	{
		return (JsonObject)SimpleJson.SimpleJson.DeserializeObject(str);
	}

	public static JsonArray StrToJsonArray(string str)
	{
		return (JsonArray)SimpleJson.SimpleJson.DeserializeObject(str);
	}

	public static bool GetBool(string key)
	{
		return GetInt(key) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		flags[key] = value ? 1 : 0;
	}

	public static int GetInt(string key)
	{
		int value;
		return flags.TryGetValue(key, out value) ? value : 0;
	}

	/// <summary>
	/// The text of an id in the static table "Text" (column "text"); "" when there is none.
	/// </summary>
	public static string GetTextById(int id)
	{
		return Singleton<StaticDataManager>.Instance.GetString("Text", id, "text");
	}

	/// <summary>
	/// A saved local value (DBManager.Init reads them); "" when there is none.
	/// </summary>
	public static string Load(string key)
	{
		return Singleton<DBManager>.Instance.Get(key);
	}

	/// <summary>
	/// The name of the object under a screen point. When it is the guided control, the tap goes
	/// to the castle script as MouseEvent sends it ("Building_id" or "Area_id").
	/// </summary>
	public static string GetClickObjName(Vector3 screenPos, string controlName)
	{
		RaycastHit hit;
		if (cameraMain == null || !Physics.Raycast(cameraMain.ScreenPointToRay(screenPos), out hit))
		{
			return string.Empty;
		}
		string name = hit.transform.name;
		string[] names = name.Split('_');
		if (name == controlName && myCastleScript != null && names.Length > 1)
		{
			ScriptFunction func = myCastleScript.GetValue(names[0] == "Area" ? "OnClickArea" : "OnClickBuilding") as ScriptFunction;
			if (func != null)
			{
				func.call(Convert.ToInt32(names[1]));
			}
		}
		return name;
	}
}
