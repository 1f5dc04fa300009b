/*
 * Turns static configuration text into JSON tables stored in ResManager.staticData. Init asks
 * ResManager to preload. When the preload callback runs, it reports progress and starts DBManager
 * and UIManager. Table text arrives as name and JSON pairs queued in sdRes. Update parses the
 * queue a frame's budget at a time, while Get parses a requested table straight away so lookups
 * never wait for the queue. Typed getters wrap Get and turn missing or mismatched values into
 * defaults, logging the mismatch.
 */
using UnityEngine;
using SimpleJson;
using System;
using System.Collections.Generic;
using Scorpio;

public class StaticDataManager : Singleton<StaticDataManager>
{
    bool staticDataReady;
    public List<string> sdRes = new List<string>();
    void Start()
    {

    }

    int parsedChars = 0;
    void Update()
    {
        // Parsing needs a complete name and value pair at the front of the queue.
        if (sdRes.Count >= 2)
        {
            // The per-frame budget is 50 * 16000 = 800,000 characters. It is checked before each
            // table, so a table is always parsed whole. With 300,000-character tables, three are
            // parsed (900,000) before the loop stops.
            while (parsedChars < 50 * 16000 && sdRes.Count >= 2)
            {
                parsedChars += ParseStaticData();
            }
            // The budget resets every frame.
            parsedChars = 0;
        }
    }

    public void Init()
    {
        // The callback is registered before BeginLoad, so it is in place when the load completes.
        Singleton<ResManager>.Instance.PreLoadStaticData((() =>
        {

            Singleton<ResManager>.Instance.Progress(26);
            staticDataReady = true;
            GameData.Log(Singleton<ResManager>.Instance.staticData);
            GameData.Log(Singleton<ResManager>.Instance.staticData.TryGet("cmd"));
            GameData.Log("StaticData Ready!!!!!!!!!!!!!!!!!");
            Singleton<DBManager>.Instance.Init();
            Singleton<UIManager>.Instance.Init();
        }));
        Singleton<ResManager>.Instance.BeginLoad(true);
    }

    /// <summary>
    /// Every row is queued as-is, and ParseStaticData consumes the queue two entries at a time as
    /// name then JSON.
    /// </summary>
    public void ReadStaticData(string str)
    {
        string[] rows = str.Split(new char[] { '\n' });
        for (int i = 0; i < rows.Length; i++)
        {
            sdRes.Add(rows[i]);
        }
    }
    public void ReadStaticData(string tableName,string str)
    {
        sdRes.Add(tableName);
        sdRes.Add(str);
    }
    /// <summary>
    /// Stores the front pair as a deserialized JsonObject under its name. It returns the JSON
    /// length so Update can charge it against the frame budget.
    /// </summary>
    int ParseStaticData()
    {
        string tableName = sdRes[0];
        string value = sdRes[1];
        Singleton<ResManager>.Instance.staticData.TrySet(tableName, SimpleJson.SimpleJson.DeserializeObject<SimpleJson.JsonObject>(value));
        sdRes.RemoveRange(0, 2);
        return value.Length;
    }
    /// <summary>
    /// Finds the first queue entry equal to key and parses the entry after it, so a table requested
    /// through Get is available even if Update has not reached it.
    /// </summary>
    void ParseStaticData(string key)
    {
        int index = sdRes.IndexOf(key);
        if (index != -1)
        {
            Singleton<ResManager>.Instance.staticData.TrySet(key, SimpleJson.SimpleJson.DeserializeObject<SimpleJson.JsonObject>(sdRes[index + 1]));
            sdRes.RemoveRange(index, 2);
        }
    }

    public object Get(string key)
    {
        return Get(new object[] { key });
    }

    /// <summary>
    /// keys[0] names the table. For tables containing "newExport", a lookup with three or more keys
    /// first maps keys[2] through the table's "keys" entry to an int id. For example, a "keys"
    /// value of "12" turns keys[2] into 12, and if there is no mapping the result is null. The
    /// caller's array is changed in place.
    /// </summary>
    public object Get(params object[] keys)
    {
        if (Singleton<ResManager>.Instance.staticData == null)
        {
            GameData.Log("StaticData: Init StaticData First!");
        }
        ParseStaticData(keys[0].ToString());
        SimpleJson.JsonObject tb = (SimpleJson.JsonObject)Singleton<ResManager>.Instance.staticData.TryGet(keys[0].ToString());
        if (tb != null && tb.ContainsKey("newExport"))
        {
            if (keys.Length > 2)
            {
                double tempValue = 0.0;
                object objId = tb.TryGet("keys", keys[2]);
                if (objId != null)
                {
                    Double.TryParse(objId.ToString(), out tempValue);
                    keys[2] = (int)tempValue;
                }
                else
                {
                    return null;
                }
            }
        }
        return Singleton<ResManager>.Instance.staticData.TryGet(keys);
    }
    public string GetString(string key)
    {
        return GetString(new object[] { key });
    }

    public string GetString(params object[] keys)
    {
        object value = Get(keys);
        if (value == null)
        {
            return "";
        }
        // Only an exact string passes, so a numeric value yields "" with a log.
        if (value.GetType() == typeof(string))
        {
            return value.ToString();
        }
        else
        {
            GameData.Log("StaticData: Value is not String");
            return "";
        }
    }

    public uint GetUInt(string key)
    {
        return GetUInt(new object[] { key });
    }

    public uint GetUInt(params object[] keys)
    {
        object value = Get(keys);
        if (value == null)
        {
            return 0;
        }
        double number = 0;
        // Parsing goes through double and the cast truncates, so "3.9" gives 3.
        if (Double.TryParse(value.ToString(), out number))
        {
            return (uint)number;
        }
        else
        {
            GameData.Log("StaticData: Value is not UInt");
            return 0;
        }
    }

    public int GetInt(string key)
    {
        return GetInt(new object[] { key });
    }

    public int GetInt(params object[] keys)
    {
        object value = Get(keys);
        if (value == null)
        {
            return 0;
        }
        double number = 0;
        // The cast truncates toward zero, so "-2.7" gives -2.
        if (Double.TryParse(value.ToString(), out number))
        {
            return (int)number;
        }
        else
        {
            GameData.Log("StaticData: Value is not Int");
            return 0;
        }
    }

    public float GetFloat(string key)
    {
        return GetFloat(new object[] { key });
    }

    public float GetFloat(params object[] keys)
    {
        object value = Get(keys);
        if (value == null)
        {
            return 0;
        }
        float number = 0;
        if (Single.TryParse(value.ToString(), out number))
        {
            return number;
        }
        else
        {
            GameData.Log("StaticData: Value is not Float");
            return 0;
        }
    }

    public SimpleJson.JsonObject GetJson(string key)
    {
        return GetJson(new object[] { key });
    }

    public SimpleJson.JsonObject GetJson(params object[] keys)
    {
        // A missing or non-object value yields a new empty JsonObject, never null.
        object value = Get(keys);
        if (value == null)
        {
            return new SimpleJson.JsonObject();
        }
        if (value.GetType() == typeof(SimpleJson.JsonObject))
        {
            return (SimpleJson.JsonObject)value;
        }
        else
        {
            GameData.Log("StaticData: Value is not Json");
            return new SimpleJson.JsonObject();
        }
    }

    /// <summary>
    /// Looks up a whole table by name, with its own log messages for a missing or non-object table.
    /// </summary>
    public SimpleJson.JsonObject GetTable(string name)
    {
        object value = Get(name);
        if (value == null)
        {
            GameData.Log("StaticData: Table is not Exist");
            return new SimpleJson.JsonObject();
        }
        if (value.GetType() == typeof(SimpleJson.JsonObject))
        {
            return (SimpleJson.JsonObject)value;
        }
        else
        {
            GameData.Log("StaticData: Table is not Json");
            return new SimpleJson.JsonObject();
        }
    }

    public SimpleJson.JsonArray GetJsonArray(string key)
    {
        return GetJsonArray(new object[] { key });
    }

    public SimpleJson.JsonArray GetJsonArray(params object[] keys)
    {
        object value = Get(keys);
        if (value == null)
        {
            return new SimpleJson.JsonArray();
        }
        if (value.GetType() == typeof(SimpleJson.JsonArray))
        {
            return (SimpleJson.JsonArray)value;
        }
        else
        {
            GameData.Log("StaticData: Value is not JsonArray");
            return new SimpleJson.JsonArray();
        }
    }

    public object[] GetArray(string key)
    {
        return GetArray(new object[] { key });
    }

    public object[] GetArray(params object[] keys)
    {
        object value = Get(keys);
        if (value == null)
        {
            return new object[0];
        }
        if (value.GetType() == typeof(SimpleJson.JsonArray))
        {
            SimpleJson.JsonArray JA = (SimpleJson.JsonArray)value;
            object[] result = new object[JA.Count];
            // The elements are copied into a new array, so resizing the result leaves the stored
            // JsonArray unchanged.
            JA.CopyTo(result, 0);
            return result;
        }
        else
        {
            GameData.Log("StaticData: Value is not JsonArray");
            return new object[0];
        }
    }
}
