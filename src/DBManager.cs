using System.IO;
using UnityEngine;
using SimpleJson;

/// <summary>
/// The game's saved local values: one JSON object in persistent storage (the shipped defaults,
/// Resources "localData", when nothing is saved yet), read by Init and handed out by GameData.Load.
/// </summary>
public class DBManager : Singleton<DBManager>
{
	public const string FileName = "localData.json";
	private JsonObject values = new JsonObject();

	public void Init()
	{
		string path = Application.persistentDataPath + "/" + FileName;
		values = File.Exists(path) ? ResManager.ReadJson(path) : GameData.StrToJson(((TextAsset)Resources.Load("localData")).text);
	}

	/// <summary>
	/// The saved value of key as text; "" when there is none.
	/// </summary>
	public string Get(string key)
	{
		object value = values.TryGet(key);
		return value == null ? string.Empty : value.ToString();
	}
}
