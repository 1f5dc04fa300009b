/*
 * Represents one cell of the world map. It places itself at row and column times the cell size,
 * loads a terrain model for its cell, and keeps the units reported for it in step with JSON data.
 * InitByJson is the update path: it reads the cell's fields and reconciles unitDict, creating,
 * reinitializing or destroying WorldUnit children keyed by type and unit id. Start loads the
 * terrain model through a callback that decrements a shared load counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldGrid : MonoBehaviour
{
    public WorldMap world=null;
    public SimpleJson.JsonObject info; 
    public int mapType = 1; //0 表示 中立资源点（农田，石矿），1表示 玩家基地，2表示 玩家城堡 
    public string mapId = string.Empty; //如果不为空 ，表示为 城堡驻地
    public int countryId = 0;
    public int row=0;
    public int col = 0;
    public string name= null;
    public Vector3 position = Vector3.zero; 

    public Dictionary<string, WorldUnit> unitDict = new Dictionary<string, WorldUnit>();

    // Use this for initialization
    void Start () {
        // The terrain path is looked up by row and column, so InitCoordinate or InitByJson should
        // set them before Start runs.
        string modelName = Singleton<StaticDataManager>.Instance.GetString(new object[3] { "WorldTerrain", row, col });
        
        #region 临时处理空值
        if (modelName == "")
        {
            modelName = "Map/Map01";
        }
        #endregion

        // The callback runs when preloading finishes, and BeginLoad below starts loading. The
        // model and the GameData.loadGirdCount decrement may therefore arrive after Start returns.
        Singleton<ResManager>.Instance.PreLoadUnit(modelName, () =>
        {
            GameObject model= Instantiate(Singleton<ResManager>.Instance.GetUnit(modelName));
            model.transform.parent = transform;
            model.name = modelName;
            // With a 30-unit cell this scale is 1. The model is then placed 50 units times that
            // scale below the cell origin.
            model.transform.localScale = Vector3.one * MapConfig.GRID_SIZE/30;
            model.transform.localPosition = new Vector3(0, -50 * model.transform.localScale.y, 0);

            GameData.loadGirdCount--;
        });
        Singleton<ResManager>.Instance.BeginLoad(true);
    }

    //初始化坐标
    public void InitCoordinate(int r,int c)
    {
        row = r;
        col = c;
        position = GetGridPos( row,col);
        transform.localPosition = position;
    }

    //是否禁用 模型运动
    public void UpdateUnitsEnabled(bool enabled)
    {
        foreach(WorldUnit wu in unitDict.Values)
        {
            wu.enabled = enabled;
        }
    }

	//更新世界地图时
    public void InitByJson(WorldMap w,SimpleJson.JsonObject json)
    {
        info = json;
        world = w;
        row = System.Convert.ToInt32(json.TryGet("row"));
        col = System.Convert.ToInt32(json.TryGet("col"));
        name = row + "*" + col;
        position = GetGridPos(row, col);
        transform.localPosition = position;
		//从后台取数据
        mapType = System.Convert.ToInt32(json.TryGet("mapType"));
        countryId = System.Convert.ToInt32(json.TryGet("countryId"));
        mapId = json.TryGet("mapId").ToString();

        //把 “单位消息” 的 “类型-ID”  以 List<string> staleKeys 返回，然后判断
        #region 模型住宅类建筑 和 模型部队类型 处理

        //取出已经显示的ID
        List<string> staleKeys = new List<string>();
        // Every key already shown starts out as stale. Keys matched by the message are removed,
        // and whatever is left is destroyed below. Example: shown 1*5 and 2*7, message 1*5 and 3*9
        // gives 1*5 updated, 3*9 created and 2*7 destroyed.
        foreach (string key in unitDict.Keys)
        {
            staleKeys.Add(key);
        }
     
        List<SimpleJson.JsonObject> list = (List<SimpleJson.JsonObject>)json.TryGet("unitMsg");
        for (int i = 0; i < list.Count; i++)
        {
            int type = System.Convert.ToInt32(list[i].TryGet("type"));

            //跳过 单位ID为 0 的数据
            if (System.Convert.ToInt32(list[i].TryGet("unitid")) == 0) continue;

            //锁定范围  -自己类型-
            string unitKey = type + "*" + System.Convert.ToInt32(list[i].TryGet("unitid"));

            //更新时
            if (unitDict.ContainsKey(unitKey))
            {
                
                unitDict[unitKey].InitByJson(this, list[i]);
                staleKeys.Remove(unitKey);

            }

            else
            //首次添加
            {
                GameObject go = new GameObject(unitKey, typeof(WorldUnit));
                go.transform.parent = transform;
                WorldUnit wu = go.GetComponent<WorldUnit>();  
                wu.InitByJson(this, list[i]);
                unitDict.Add(unitKey, wu);
            }
        }
        //由于其他格id和这个格子不同，去掉他
        for (int i = 0; i < staleKeys.Count; i++)
        {
            string key = staleKeys[i];
            Destroy(unitDict[key].gameObject);
            unitDict.Remove(key);
        }

        #endregion
    }

    public Vector3 GetGridPos(int r,int c)
    {
        Vector3 pos = Vector3.zero;
        // Row goes to world x and column to z, so cell (2, 3) sits at (60, 0, 90) with the default
        // size.
        pos.x = r * MapConfig.GRID_SIZE;
        pos.z = c * MapConfig.GRID_SIZE;

        return pos;
    }
    //移除地图格子
    public void Destroy()
    {
        // Destroys only the unit objects and empties the dictionary; the cell's own GameObject is
        // left in place.
        foreach (string key in unitDict.Keys)
        {
            Destroy(unitDict[key].gameObject);
        }
        unitDict.Clear();
    }
}
