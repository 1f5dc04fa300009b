/*
 * Drives the world-map view: it keeps a dictionary of map tiles keyed "row*col", builds them from
 * server JSON in ConstructAll or ConstructSingle, and prunes tiles outside MapSize's current
 * bounds. Camera moves go through MoveMap, which clamps the target, shifts moveToRow/moveToCol
 * when a tile edge is crossed and asks the server for the next tile; SetCenter then places the
 * main camera and informs the HomeUI script. Each frame, Update mirrors the main camera onto the
 * march camera, spawns and drifts clouds near the center, and fires the ConstructAll callback once
 * the shared grid load counter reaches zero. March lines are kept per march id under LineRoot, and
 * island head icons are pooled through CreateIcon and DestroyIcon. Awake must run first, because
 * it finds the child objects and reads the player's record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using Scorpio;

public class WorldMap : MonoBehaviour
{
    /// <summary>
    /// Current view center in world space. Vector3.zero means no center has been set yet, and
    /// GenerateCloud does nothing until it changes.
    /// </summary>
    public Vector3 centerPos = Vector3.zero;
    /// <summary>
    /// Zero means unknown. ConstructAll fills it from the first tile it receives, and the boundary
    /// requests send it to the server.
    /// </summary>
    public int curCountryId = 0;

    /// <summary>
    /// The player's own record. It is read for row, col and countryId by GoHome and MyPos, and is
    /// replaced once by SetPlayerUnit.
    /// </summary>
    private JsonObject playerUnitInfo;

    private int convertX;
    private int convertY;
    /// <summary>
    /// Player position in world space. Awake derives it from convertX/convertY; SetPlayerUnit
    /// overwrites it; SetCenter and the resource sort measure from it.
    /// </summary>
    private Vector3 playerPos = Vector3.zero;
    /// <summary>
    /// Loaded tiles keyed "row*col", for example "3*7". Each tile's GameObject carries the same
    /// string as its name, so transform.Find and IslandHeadUIScript.RemoveParam can locate it by
    /// key.
    /// </summary>
    private Dictionary<string, WorldGrid> gridDict = new Dictionary<string, WorldGrid>();

    /// <summary>
    /// Template object that ShowMarchInfo clones for each march line.
    /// </summary>
    private Transform lineTsf;
    private Transform lineRoot;
    /// <summary>
    /// Second camera that Update keeps in the same pose and field of view as the main camera, so
    /// objects on the March layer line up with the rest of the scene.
    /// </summary>
    private Camera marchCamera;

    /// <summary>
    /// Latest JSON for each active march, keyed by marchId. Each entry has a line object with the
    /// same name under lineRoot.
    /// </summary>
    public Dictionary<string, JsonObject> marchInfoList = new Dictionary<string, JsonObject>();
    /// <summary>
    /// Ids of the marches still in view. ClearMarchOutMap drops every marchInfoList entry whose id
    /// is not in this list.
    /// </summary>
    public List<string> marchInMap = new List<string>();

    public bool playerPosInited = false;

    /// <summary>
    /// Set while GoHome hands off to the HomeUI script. Update does nothing until SetCenter clears
    /// it.
    /// </summary>
    private bool goingHome = false;

    public WorldMouseEvent mouse;

    /// <summary>
    /// Icon pool: icons in use, and icons hidden by DestroyIcon that are waiting to be reused.
    /// </summary>
    private List<GameObject> enabledIslandHead = new List<GameObject>();
    private List<GameObject> disabledIslandHead = new List<GameObject>();

    /// <summary>
    /// Clouds grouped by the center tile ("row*col") that was current when each cloud spawned.
    /// </summary>
    private Dictionary<string, List<GameObject>> cloudDict = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Seconds left before the next cloud may spawn.
    /// </summary>
    private float cloudRandomTime;

    /// <summary>
    /// Callback handed to ConstructAll. Update calls it once and then clears it.
    /// </summary>
    ScriptFunction onLoaded;

    /// <summary>
    /// Target tile row. MoveMap seeds it from the current center, and the boundary handlers shift
    /// it.
    /// </summary>
    public int moveToRow { get { return MoveToRow; } set { MoveToRow = value; } }
    public int moveToCol { get { return MoveToCol; } set { MoveToCol = value; } }

    private int MoveToRow = 0;
    private int MoveToCol = 0;

    /// <summary>
    /// Sets up the scene once: finds the line template, line root and march camera, switches the
    /// main camera to perspective at 50 degrees, preloads the shadow and the four cloud units that
    /// GenerateCloud picks from, and derives playerPos from the player's stored coordinates.
    /// </summary>
    private void Awake()
    {
        lineTsf = transform.Find("LineRenderer");
        lineRoot = transform.Find("LineRoot");
        marchCamera = transform.Find("Camera").GetComponent<Camera>();
        Camera.main.orthographic = false;
        Camera.main.fieldOfView = 50;
        mouse = GetComponent<WorldMouseEvent>();
        mouse.Init(this);
        playerPosInited = false;
        Singleton<UnitManager>.Instance.LoadUnit("Shadow");
        for (int i = 1; i <= 4; ++i)
        {
            string key = "Object/Object_Cloud_0" + i;
            Singleton<UnitManager>.Instance.LoadUnit(key);
        }
        Light l = transform.Find("Directional Light").GetComponent<Light>();
        // Limits the directional light to the RealTimeLight layer before it is handed to
        // GameSettings.
        l.cullingMask = LayerMask.GetMask("RealTimeLight");
        GameSettings.SetDirectionalLight(l);
        GameData.worldMap = this;

        ScriptTable scriptPlayer = Singleton<ResManager>.Instance.GetStaticScript("ScriptPlayer");
        JsonObject info = scriptPlayer.GetValue("_UserInfoMsg").ObjectValue as JsonObject;
        playerUnitInfo = info;
        convertX = Convert.ToInt32(info.TryGet("convertX"));
        convertY = Convert.ToInt32(info.TryGet("convertY"));
        playerPos = MapConfig.GetPosByCoordinate(convertX, convertY);
    }

    /// <summary>
    /// Tears down all the tiles, clouds and march lines this component created, so the next enable
    /// starts from empty collections.
    /// </summary>
    private void OnDisable()
    {
        marchInfoList.Clear();
        foreach (KeyValuePair<string, WorldGrid> item in gridDict)
        {
            Destroy(item.Value.gameObject);
        }
        gridDict.Clear();

        // The keys are copied into an array first, so the loop reads a fixed snapshot of the
        // dictionary.
        string[] keyArray = new string[cloudDict.Count];
        cloudDict.Keys.CopyTo(keyArray, 0);
        foreach (string key in keyArray)
        {
            var lists = cloudDict[key];
            for (int j = 0; j < lists.Count; ++j)
            {
                GameObject obj = lists[j];
                Destroy(obj);
            }
        }
        cloudDict.Clear();
        NGUITools.DestroyChildren(lineRoot);
    }

    /// <summary>
    /// Runs nothing while a GoHome hand-off is pending.
    /// </summary>
    private void Update()
    {
        if (goingHome) return;

        if (Camera.main != null)
        {
            marchCamera.transform.position = Camera.main.transform.position;
            marchCamera.transform.localEulerAngles = Camera.main.transform.localEulerAngles;
            marchCamera.fieldOfView = Camera.main.fieldOfView;
        }
        GenerateCloud();
        UpdateCloudPos();

        // ConstructAll resets loadGirdCount and adds one for each new tile. The callback runs in
        // the first frame where the counter is zero or below.
        if (onLoaded != null && GameData.loadGirdCount <= 0)
        {
            onLoaded.Call();
            onLoaded = null;
        }
    }

    #region 图标
    /// <summary>
    /// Hands out an island head icon, reusing the oldest parked one (index 0) when the pool has
    /// any, and creating a new IslandHeadUI icon otherwise. A reused icon comes back in the
    /// inactive state DestroyIcon left it in.
    /// </summary>
    public GameObject CreateIcon()
    {
        if (disabledIslandHead.Count == 0) 
        {
            GameObject icon = Singleton<UIManager>.Instance.CreateIcon("IslandHeadUI");
            enabledIslandHead.Add(icon); 
            return icon;
        }
        else
        {
            GameObject icon = disabledIslandHead[0];
            disabledIslandHead.RemoveAt(0);
            enabledIslandHead.Add(icon);
            return icon;
        }
    }

    /// <summary>
    /// The first call for an icon parks it: the icon is hidden and moved to the disabled list. A
    /// call for an icon that is already parked removes it from the pool and destroys it.
    /// </summary>
    public void DestroyIcon(GameObject obj)
    {
        if (disabledIslandHead.IndexOf(obj) == -1)
        {
            disabledIslandHead.Add(obj);
            enabledIslandHead.Remove(obj);
            obj.SetActive(false);
        }
        else
        {
            disabledIslandHead.Remove(obj);
            Destroy(obj);
        }
    }
    #endregion

    /// <summary>
    /// Keeps clouds drifting past the center. If the current center tile has no cloud to the left
    /// of centerPos within 10 units along z, the timer is zeroed so a cloud spawns this frame;
    /// otherwise a new cloud waits up to 30 seconds.
    /// </summary>
    void GenerateCloud()
    {
        if (centerPos == Vector3.zero) return;
        string centerMapId = MapSize.GetCenterRow() + "*" + MapSize.GetCenterCol();
        if (cloudDict.ContainsKey(centerMapId))
        {
            bool isNeedGenCloud = true;
            for (int i = 0; i < cloudDict[centerMapId].Count; i++)
            {
                if (cloudDict[centerMapId][i].transform.position.x < centerPos.x)
                {
                    if (cloudDict[centerMapId][i].transform.position.z < centerPos.z + 10)
                    {
                        if (cloudDict[centerMapId][i].transform.position.z > centerPos.z - 10)
                        {
                            isNeedGenCloud = false;
                            break;
                        }
                    }
                }
            }
            if (isNeedGenCloud) cloudRandomTime = 0;
        }
        else
        {
            cloudRandomTime = 0;
        }

        // Example: after the timer is zeroed, subtracting deltaTime makes it negative, so a cloud
        // spawns and the timer is reset to 30.
        cloudRandomTime -= Time.deltaTime;
        if (cloudRandomTime > 0) return;
        cloudRandomTime = 30;

        Vector3 pos = Vector3.zero;
        // The cloud spawns 10 units left of the center at height 3, and 6 units behind to 10 units
        // ahead of it along z, which is inside the band checked above. It therefore stops further
        // spawns until it drifts past centerPos.x.
        pos.x = centerPos.x - 10;
        pos.y = 3;
        pos.z = centerPos.z + UnityEngine.Random.Range(-6f, 10f);
        // Random.Range with ints excludes the upper bound, so index is 1 to 4, matching the four
        // clouds preloaded in Awake.
        int index = UnityEngine.Random.Range(1, 5);
        string key = "Object/Object_Cloud_0" + index;
        // Nothing spawns if the chosen cloud asset is not loaded.
        if (Singleton<ResManager>.Instance.GetUnit(key) == null) return;
        var cloudObj = Instantiate(Singleton<ResManager>.Instance.GetUnit(key));
        cloudObj.transform.parent = transform;
        cloudObj.transform.position = pos;
        Util.ChangeLayerRecursively(cloudObj.transform, LayerMask.NameToLayer("March"));
        if (cloudDict.ContainsKey(centerMapId))
        {
            cloudDict[centerMapId].Add(cloudObj);
        }
        else
        {
            List<GameObject> list = new List<GameObject>();
            list.Add(cloudObj);
            cloudDict.Add(centerMapId, list);
        }
    }

    /// <summary>
    /// Moves every cloud 0.4 units per second along +x and destroys clouds once they are more than
    /// 30 units right of the center. A cloud spawned 10 units left therefore lives about 100
    /// seconds if the center stays put. Empty groups are removed.
    /// </summary>
    void UpdateCloudPos()
    {
        // The keys are snapshotted because the loop removes entries from cloudDict.
        string[] keyArray = new string[cloudDict.Count];
        cloudDict.Keys.CopyTo(keyArray, 0);
        foreach (string key in keyArray)
        {
            var lists = cloudDict[key];
            if (lists.Count == 0)
            {
                cloudDict.Remove(key);
                continue;
            }

            int j = 0;
            // The index advances only when nothing is removed, because RemoveAt shifts the next
            // cloud into slot j.
            while (j < lists.Count)
            {
                GameObject obj = lists[j];
                if (obj.transform.position.x > centerPos.x + 30)
                {
                    lists.RemoveAt(j);
                    Destroy(obj);
                }
                else
                {
                    obj.transform.position += Vector3.right * 0.4f * Time.deltaTime;
                    j++;
                }
            }
        }
    }

    #region 缓存地图

    //设置一次玩家坐标
    public void SetPlayerUnit(WorldUnit u)
    {
        // Only the first call after Awake takes effect, because playerPosInited is not cleared
        // anywhere else in this class.
        if (playerPosInited) return;
        playerPosInited = true;
        playerPos = u.position;
        playerUnitInfo = u.info;
        SetCenter(u.position);
    }

    /// <summary>
    /// Builds or refreshes tiles from a server reply and stores fun for Update to call once loading
    /// finishes. A reply with "direction" follows a move, so MapSize is recentered on the tile
    /// MoveMap chose. A reply without it is a first build: MapSize is reset, then widened to cover
    /// each received tile.
    /// </summary>
    public void ConstructAll(JsonObject worldJson, ScriptFunction fun)
    {
        bool firstBuild = false;

        if (worldJson.TryGet("direction") != null)
        {
            MoveViewDir type = (MoveViewDir)Convert.ToInt32(worldJson.TryGet("direction"));
            MapSize.InitCenter(moveToRow, moveToCol);
            string iconStr = "↑";
            switch (type)
            {
                case MoveViewDir.left:
                    iconStr = "←";
                    break;
                case MoveViewDir.right:
                    iconStr = "→";
                    break;
                case MoveViewDir.bottom:
                    iconStr = "↓";
                    break;
                case MoveViewDir.top:
                    iconStr = "↑";
                    break;
            }
        }
        else
        {
            firstBuild = true;
            MapSize.Init();
        }

        // Counts only the tiles newly created below. Tiles that already exist are re-initialized
        // in place and do not add to the count.
        GameData.loadGirdCount = 0;

        List<JsonObject> arr = (List<JsonObject>)worldJson.TryGet("worldMapMsg");
        for (int i = 0; i < arr.Count; ++i)
        {
            JsonObject mapInfo = arr[i];

            if (curCountryId == 0) curCountryId = Convert.ToInt32(mapInfo.TryGet("countryId"));

            int mapRow = Convert.ToInt32(mapInfo.TryGet("row"));
            int mapCol = Convert.ToInt32(mapInfo.TryGet("col"));
            if (firstBuild) MapSize.CompareSize(mapRow, mapCol);

            string gridKey = mapRow.ToString() + "*" + mapCol.ToString();
            WorldGrid grid = null;
            // For an existing tile, InitByJson runs again on the same component, so it keeps its
            // GameObject and name.
            if (gridDict.ContainsKey(gridKey))
            {
                grid = gridDict[gridKey];
                grid.InitByJson(this, mapInfo);
            }
            else
            {
                GameObject obj = new GameObject();
                obj.name = gridKey;
                obj.transform.parent = transform;
                grid = obj.AddComponent<WorldGrid>();
                grid.InitByJson(this, mapInfo);
                gridDict.Add(gridKey, grid);
                GameData.loadGirdCount++;
            }
        }

        onLoaded = fun;

        //删除视野外的岛屿
        List<string> keyList = new List<string>(gridDict.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            WorldGrid grid = gridDict[keyList[i]];
            if (grid.row < MapSize.minRow || grid.row > MapSize.maxRow || grid.col < MapSize.minCol ||
                grid.col > MapSize.maxCol)
            {
                IslandHeadUIScript.RemoveParam(grid.gameObject.name);
                GameObject.Destroy(grid.gameObject);
                gridDict.Remove(keyList[i]);
            }
        }
    }

    /// <summary>
    /// Refreshes a single tile from a reply whose "worldMapMsg" is one object instead of a list. An
    /// empty object is ignored. Unlike ConstructAll, it leaves loadGirdCount and the load callback
    /// untouched.
    /// </summary>
    public void ConstructSingle(JsonObject worldJson)
    {
        JsonObject mapInfo = (JsonObject)worldJson.TryGet("worldMapMsg");
        if (mapInfo.Count == 0) return;

        int mapRow = Convert.ToInt32(mapInfo.TryGet("row"));
        int mapCol = Convert.ToInt32(mapInfo.TryGet("col"));
        string gridKey = mapRow.ToString() + "*" + mapCol.ToString();
        WorldGrid grid = null;
        if (gridDict.ContainsKey(gridKey))
        {
            grid = gridDict[gridKey];
            grid.InitByJson(this, mapInfo);
        }
        else
        {
            GameObject obj = new GameObject();
            obj.name = gridKey;
            obj.transform.parent = transform;
            grid = obj.AddComponent<WorldGrid>();
            grid.InitByJson(this, mapInfo);
            gridDict.Add(gridKey, grid);
        }
        //删除视野外的岛屿
        List<string> keyList = new List<string>(gridDict.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            WorldGrid g = gridDict[keyList[i]];
            if (g.row < MapSize.minRow || g.row > MapSize.maxRow || g.col < MapSize.minCol ||
                g.col > MapSize.maxCol)
            {
                IslandHeadUIScript.RemoveParam(g.gameObject.name);
                Destroy(g.gameObject);
                gridDict.Remove(keyList[i]);
            }
        }
    }
    #endregion

    #region 标记点位
    /// <summary>
    /// If the player's tile is already the map center, only the camera is recentered. Otherwise the
    /// HomeUI script's EnterWorld is called and goingHome pauses Update until the next SetCenter.
    /// </summary>
    public void GoHome()
    {
        int countryId = Convert.ToInt32(playerUnitInfo.TryGet("countryId"));
        int row = Convert.ToInt32(playerUnitInfo.TryGet("row"));
        int col = Convert.ToInt32(playerUnitInfo.TryGet("col"));
        if (row == MapSize.GetCenterRow() && col == MapSize.GetCenterCol())
        {
            SetCenter(playerPos);
        }
        else
        {
            GameObject ui = Singleton<UIManager>.Instance.GetUI("HomeUI");
            ScriptComponent script = ui.GetComponent<ScriptComponent>();
            script.CallScorpioScriptFunction("EnterWorld");
            goingHome = true;
        }
    }

    public void ResetCenter()
    {
        SetCenter(playerPos);
    }

    /// <summary>
    /// Returns the position of a unit matching type, cycling through the matches on each call.
    /// Types 2 to 4 select resource islands whose table type equals type minus one (type 3 picks
    /// type 2); type 1 selects monsters; type 5 selects treasure ships. Vector3.zero means nothing
    /// was found or the type is not handled.
    /// </summary>
    public Vector3 MonsterTypePos(int type)
    {
        UnitType targetType = UnitType.sinkShip;
        if (type == 2 || type == 3 || type == 4)
        {
            targetType = UnitType.resource;
        }
        else if (type == 1)
        {
            targetType = UnitType.monster;
        }

        List<string> keys = new List<string>(gridDict.Keys);
        List<WorldUnit> resourceUnits = new List<WorldUnit>();
        List<WorldUnit> monsterUnits = new List<WorldUnit>();
        List<WorldUnit> baoChuanUnits = new List<WorldUnit>();
        for (int i = 0; i < keys.Count; ++i)
        {
            WorldGrid grid = gridDict[keys[i]];
            List<string> unitKeys = new List<string>(grid.unitDict.Keys);
            for (int j = 0; j < unitKeys.Count; ++j)
            {
                WorldUnit unit = grid.unitDict[unitKeys[j]];
                // For type 5, only treasure ships are collected. Sink ships and every other unit
                // type are skipped.
                if (type == 5)
                {
                    if (unit.type != UnitType.sinkShip && unit.type != UnitType.treasureShip)
                    {
                        continue;
                    }
                    if (unit.type == UnitType.treasureShip)
                    {
                        baoChuanUnits.Add(unit);
                    }
                    continue;
                }

                if (unit.type != targetType)
                {
                    continue;
                }
                if (targetType == UnitType.resource)
                {
                    int resourceType = Singleton<StaticDataManager>.Instance.GetInt("ResourceIsland", unit.resourceId, "type");
                    if (resourceType == type - 1)
                    {
                        resourceUnits.Add(unit);
                    }
                }
                else
                {
                    // Units with resourceId 0 are excluded from the monster list.
                    if (unit.resourceId == 0) 
                    {
                        continue;
                    }
                    monsterUnits.Add(unit);
                }
            }
        }

        if (targetType == UnitType.resource)
        {
            // Nearest to the player first. The shared counter advances on every call and wraps to
            // 0 once it reaches the count. Example: with 3 islands and the counter at 2, it
            // becomes 3, wraps to 0, and the nearest island is returned.
            resourceUnits.Sort((x, y) =>
            {
                float disx = Vector3.Distance(x.position, playerPos);
                float disy = Vector3.Distance(y.position, playerPos);
                if (disx < disy) return -1;
                if (disx > disy) return 1;
                return 0;
            });
            GameData.resourceListNum = GameData.resourceListNum + 1;
            // If the list is empty, the index is reset to 0 and Vector3.zero answers "none found".
            if (GameData.resourceListNum >= resourceUnits.Count)
            {
                GameData.resourceListNum = 0;
            }
            return resourceUnits.Count == 0 ? Vector3.zero : resourceUnits[GameData.resourceListNum].position;
        }
        else if (targetType == UnitType.monster)
        {
            // Ascending priority, and within equal priority, higher level first. Example: priority
            // 1 level 5, then priority 1 level 3, then priority 2 level 9.
            monsterUnits.Sort((x, y) =>
            {
                if (x.level == y.level && x.priority == y.priority)
                {
                    return 0;
                }
                else if (x.priority > y.priority)
                {
                    return 1;
                }
                else if (x.priority == y.priority && x.level < y.level)
                {
                    return 1;
                }
                return -1;

            });
            GameData.monsterListNum = GameData.monsterListNum + 1;
            if (GameData.monsterListNum >= monsterUnits.Count)
            {
                GameData.monsterListNum = 0;
            }

            return monsterUnits.Count == 0 ? Vector3.zero : monsterUnits[GameData.monsterListNum].position;
        }
        else if (type == 5)
        {
            // Same ordering and cycling as monsters, using its own counter.
            baoChuanUnits.Sort((x, y) =>
            {
                if (x.level == y.level && x.priority == y.priority)
                {
                    return 0;
                }
                else if (x.priority > y.priority)
                {
                    return 1;
                }
                else if (x.priority == y.priority && x.level < y.level)
                {
                    return 1;
                }
                return -1;

            });
            GameData.baoChuanListNum = GameData.baoChuanListNum + 1;
            if (GameData.baoChuanListNum >= baoChuanUnits.Count)
            {
                GameData.baoChuanListNum = 0;
            }
            return baoChuanUnits.Count == 0 ? Vector3.zero : baoChuanUnits[GameData.baoChuanListNum].position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Finds the child tile object named after the player's "row*col". Returns null while that tile
    /// is not loaded.
    /// </summary>
    public GameObject MyPos()
    {
        string row = playerUnitInfo.TryGet("row").ToString();
        string col = playerUnitInfo.TryGet("col").ToString();
        if (transform.Find(row + "*" + col) == null)
            return null;
        return transform.Find(row + "*" + col).gameObject;
    }

    public WorldUnit NewMonsterInfo(string num)
    {
        // Looks up the child named "10*" plus num inside the player's tile.
        return MyPos().transform.Find("10*" + num).GetComponent<WorldUnit>();
    }

    /// <summary>
    /// Passes that unit's position to the Location function of the ScriptGameInfo script, wrapped
    /// as a script object. If the player's tile is not loaded, GoHome is called instead.
    /// </summary>
    public void NewMonsterPos(string num)
    {
        if(MyPos() == null)
        {
            GoHome();
            return;
        }
        WorldUnit obj = MyPos().transform.Find("10*" + num).GetComponent<WorldUnit>();
        ScriptTable script = Singleton<ResManager>.Instance.GetStaticScript("ScriptCalculation");
        Vector3 pos = obj.position;
        ScriptObject[] so = new ScriptObject[1];
        so[0] = script.Script.CreateObject(pos);
        ScriptTable scriptS = Singleton<ResManager>.Instance.GetStaticScript("ScriptGameInfo");
        scriptS.GetValue("Location").Call(so);
    }

    /// <summary>
    /// Moves the main camera to frame targetPos, reports the new center and the player position to
    /// the HomeUI script, and ends any pending GoHome pause.
    /// </summary>
    public void SetCenter(Vector3 targetPos)
    {
        centerPos = targetPos;
        Vector3 pos = centerPos;
        pos.y = 16.6f;
        // Moves the camera back along z so that a camera at height 16.6, tilted down by its x
        // angle, looks at centerPos. Example: at 45 degrees tan is 1, so the camera sits 16.6
        // behind the target.
        pos.z -= pos.y / Mathf.Tan(Mathf.Deg2Rad * GameData.cameraMain.transform.localEulerAngles.x);
        GameData.cameraMain.transform.position = pos;
        GameObject ui = Singleton<UIManager>.Instance.GetUI("HomeUI");
        ScriptComponent script = ui.GetComponent<ScriptComponent>();
        script.CallScorpioScriptFunction("ShowViewPos", centerPos, playerPos);

        goingHome = false;
    }

    //地图向上下左右一个格子，视野中心设置为某个坐标
    public void MoveCenter(Vector3 deltaPos)
    {
        centerPos = MoveMap(deltaPos);
        SetCenter(centerPos);
    }

    //移动地图-在最近的一个边界建立其余的9宫格
    public Vector3 MoveMap(Vector3 deltaPos)
    {
        // A move with no x or z component leaves everything as it is.
        if (deltaPos.x == 0 && deltaPos.z == 0)
            return centerPos;

        bool moveR = false;
        bool moveC = false;
        Vector3 expPos = centerPos + deltaPos;

        // The target tile starts at the current center, so a move that crosses no tile edge keeps
        // it.
        moveToRow = MapSize.GetCenterRow();
        moveToCol = MapSize.GetCenterCol();

        // The clamping to the world edges happens first, so the tile-edge checks below see the
        // clamped position.
        if (expPos.x < MapSize.GetWorldLeftBoundary())
        {
            expPos.x = MapSize.GetWorldLeftBoundary();
        }

        if (expPos.x > MapSize.GetWorldRightBoundary())
        {
            expPos.x = MapSize.GetWorldRightBoundary();
        }

        if (expPos.z < MapSize.GetWorldBottomBoundary())
        {
            expPos.z = MapSize.GetWorldBottomBoundary();
        }

        if (expPos.z > MapSize.GetWorldTopBoundary())
        {
            expPos.z = MapSize.GetWorldTopBoundary();
        }

        if (deltaPos.x < 0 && deltaPos.z < 0)
        {
            if (expPos.x < MapSize.GetLeftBoundary())
            {
                OnLeftBoundaryEnd();
                moveR = true;
            }
            if (expPos.z < MapSize.GetBottomBoundary())
            {
                OnBottomBoundaryEnd();
                moveC = true;
            }
        }
        else if (deltaPos.x > 0 && deltaPos.z < 0)
        {
            if (expPos.x > MapSize.GetRightBoundary())
            {
                OnRightBoundaryEnd();
                moveR = true;
            }
            if (expPos.z < MapSize.GetBottomBoundary())
            {
                OnBottomBoundaryEnd();
                moveC = true;
            }
        }
        else if (deltaPos.x > 0 && deltaPos.z > 0)
        {
            if (expPos.x > MapSize.GetRightBoundary())
            {
                OnRightBoundaryEnd();
                moveR = true;
            }
            if (expPos.z > MapSize.GetTopBoundary())
            {
                OnTopBoundaryEnd();
                moveC = true;
            }
        }
        else if (deltaPos.x < 0 && deltaPos.z > 0)
        {
            if (expPos.x < MapSize.GetLeftBoundary())
            {
                OnLeftBoundaryEnd();
                moveR = true;
            }
            if (expPos.z > MapSize.GetTopBoundary())
            {
                OnTopBoundaryEnd();
                moveC = true;
            }
        }
        else if (deltaPos.x == 0 && deltaPos.z < 0)
        {
            if (expPos.z < MapSize.GetBottomBoundary())
            {
                OnBottomBoundaryEnd();
                moveR = true;
                moveC = true;
            }
        }
        else if (deltaPos.x > 0 && deltaPos.z == 0)
        {
            if (expPos.x > MapSize.GetRightBoundary())
            {
                OnRightBoundaryEnd();
                moveR = true;
                moveC = true;
            }
        }
        else if (deltaPos.x == 0 && deltaPos.z > 0)
        {
            if (expPos.z > MapSize.GetTopBoundary())
            {
                OnTopBoundaryEnd();
                moveR = true;
                moveC = true;
            }
        }
        else if (deltaPos.x < 0 && deltaPos.z == 0)
        {
            if (expPos.x < MapSize.GetLeftBoundary())
            {
                OnLeftBoundaryEnd();
                moveR = true;
                moveC = true;
            }
        }

        // Placeholders are created only for missing keys, so tiles loaded from the server are
        // never replaced here.
        for (int m = (moveToRow - 1); m <= (moveToRow + 1); ++m)
        {
            for (int n = (moveToCol - 1); n <= (moveToCol + 1); ++n)
            {
                string gridKey = m.ToString() + "*" + n.ToString();

                WorldGrid grid = null;
                if (!gridDict.ContainsKey(gridKey))
                {
                    GameObject obj = new GameObject();
                    obj.name = gridKey;
                    obj.transform.parent = transform;
                    grid = obj.AddComponent<WorldGrid>();
                    grid.InitCoordinate(m, n);
                    gridDict.Add(gridKey, grid);
                }
            }
        }
        MapSize.InitCenter(moveToRow, moveToCol);
        // When a boundary handler pushed the target outside 1 to GRID_NUM, tiles now outside
        // MapSize's range are destroyed.
        if (moveToRow <= 0 || moveToRow > MapConfig.GRID_NUM || moveToCol <= 0 || moveToCol > MapConfig.GRID_NUM)
        {
            List<string> keyList = new List<string>(gridDict.Keys);
            for (int m = 0; m < keyList.Count; m++)
            {
                WorldGrid grid = gridDict[keyList[m]];
                if (grid.row < MapSize.minRow || grid.row > MapSize.maxRow || grid.col < MapSize.minCol ||
                    grid.col > MapSize.maxCol)
                {
                    GameObject.Destroy(grid.gameObject);
                    gridDict.Remove(keyList[m]);
                }
            }
        }

        if (moveR && moveC)
        {
        }
        return expPos;
    }
    #endregion

    #region 刷新数据
    /// <summary>
    /// Linear search: the first tile whose mapId matches, then the first unit in it with the given
    /// id. Returns null if there is no match.
    /// </summary>
    public WorldUnit GetUnit(string mapId, int islandId)
    {
        foreach (string gridKey in gridDict.Keys)
        {
            if (gridDict[gridKey].mapId == mapId)
            {
                foreach (string unitKey in gridDict[gridKey].unitDict.Keys)
                {
                    if (gridDict[gridKey].unitDict[unitKey].id == islandId)
                    {
                        return gridDict[gridKey].unitDict[unitKey];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Marches in goTo, fight, back or concentrate get their JSON stored and a line object named
    /// after the marchId, created from the template or reused and re-initialized. Marches in
    /// suportPlayer, arrive, center or guardCity have their entry and line removed. Other states
    /// are ignored.
    /// </summary>
    public void ShowMarchInfo(JsonObject marchInfo)
    {
        MarchState state = (MarchState)Convert.ToInt32(marchInfo.TryGet("state"));
        if (state == MarchState.goTo || state == MarchState.fight || state == MarchState.back || state == MarchState.concentrate)
        {
            string marchId = marchInfo.TryGet("marchId").ToString();
            marchInfoList[marchId] = marchInfo;
            Transform monoTsf = lineRoot.Find(marchId);
            if (monoTsf == null)
            {
                GameObject lineObj = Instantiate(lineTsf.gameObject);
                lineObj.name = marchId;
                lineObj.transform.parent = lineRoot;
                WorldMarch marchLine = lineObj.AddComponent<WorldMarch>();
                marchLine.InitMarch(this, marchInfo);
            }
            else
            {
                WorldMarch marchline = monoTsf.GetComponent<WorldMarch>();
                marchline.InitMarch(this, marchInfo);
            }
        }
        else if (state == MarchState.suportPlayer || state == MarchState.arrive || state == MarchState.center || state == MarchState.guardCity)
        {
            string marchId = marchInfo.TryGet("marchId").ToString();
            if (marchInfoList.ContainsKey(marchId))
            {
                marchInfoList.Remove(marchId);
                Transform monoTsf = lineRoot.Find(marchId);
                if (monoTsf != null)
                {
                    // Detaching first matters because Destroy only takes effect at the end of the
                    // frame: without it, lineRoot.Find could still return the dying line to a
                    // later call in the same frame.
                    monoTsf.parent = null;
                    Destroy(monoTsf.gameObject);
                }
            }
        }
    }

    #endregion

    #region 刷新坐标
    /// <summary>
    /// Asks the server again for the tile at moveToRow/moveToCol, with direction 4.
    /// </summary>
    public void OnRefreshPresent()
    {
        JsonObject info = new JsonObject();
        info.TrySet("row", moveToRow);
        info.TrySet("col", moveToCol);
        info.TrySet("direction", 4);
        info.TrySet("countyId", curCountryId);
        Singleton<WebManager>.Instance.CMD("CS_loadWorldMapMsg", info);
    }

    /// <summary>
    /// Steps the target row down by one and requests that tile with direction left. At row 0 or
    /// below it returns false without a request, but the decremented row is kept.
    /// </summary>
    private bool OnLeftBoundaryEnd()
    {
        moveToRow--;
        if (moveToRow <= 0)
        {
            return false;
        }
        JsonObject info = new JsonObject();
        info.TrySet("row", moveToRow);
        info.TrySet("col", moveToCol);
        info.TrySet("direction", MoveViewDir.left);
        info.TrySet("countyId", curCountryId);
        Singleton<WebManager>.Instance.CMD("CS_loadWorldMapMsg", info);
        return true;
    }

    /// <summary>
    /// Steps the target row up by one and requests it with direction right. Beyond GRID_NUM it
    /// returns false without a request.
    /// </summary>
    private bool OnRightBoundaryEnd()
    {
        moveToRow++;
        if (moveToRow > MapConfig.GRID_NUM)
        {
            return false;
        }
        JsonObject info = new JsonObject();
        info.TrySet("row", moveToRow);
        info.TrySet("col", moveToCol);
        info.TrySet("direction", MoveViewDir.right);
        info.TrySet("countyId", curCountryId);
        Singleton<WebManager>.Instance.CMD("CS_loadWorldMapMsg", info);
        return true;
    }

    /// <summary>
    /// Steps the target column down by one and requests it with direction bottom.
    /// </summary>
    private bool OnBottomBoundaryEnd()
    {
        // The lower limit here is tested with <= 0, as in OnLeftBoundaryEnd: tiles run from 1 to
        // GRID_NUM.
        moveToCol--;
        if (moveToCol <= 0)
        {
            return false;
        }
        JsonObject info = new JsonObject();
        info.TrySet("row", moveToRow);
        info.TrySet("col", moveToCol);
        info.TrySet("direction", MoveViewDir.bottom);
        info.TrySet("countyId", curCountryId);
        Singleton<WebManager>.Instance.CMD("CS_loadWorldMapMsg", info);
        return true;
    }

    /// <summary>
    /// Steps the target column up by one and requests it with direction top. Beyond GRID_NUM it
    /// returns false without a request.
    /// </summary>
    private bool OnTopBoundaryEnd()
    {
        moveToCol++;
        if (moveToCol > MapConfig.GRID_NUM)
        {
            return false;
        }
        JsonObject info = new JsonObject();
        info.TrySet("row", moveToRow);
        info.TrySet("col", moveToCol);
        info.TrySet("direction", MoveViewDir.top);
        info.TrySet("countyId", curCountryId);
        Singleton<WebManager>.Instance.CMD("CS_loadWorldMapMsg", info);
        return true;
    }
    #endregion

    //清除脱离视野范围外的部队数据
    public void ClearMarchOutMap()
    {
        // Ids are gathered first and removed afterwards, because marchInfoList cannot be changed
        // while it is being enumerated.
        List<string> needRemoveKeys = new List<string>();
        foreach (KeyValuePair<string, JsonObject> objectItem in marchInfoList) 
        {
            bool inArray = false;
            string key = objectItem.Key.ToString();
            for (int i = 0; i < marchInMap.Count; i++) 
            {
                if (key.Equals(marchInMap[i])) 
                {
                    inArray = true;
                    break;
                }
            }
            if (!inArray)
            {
                needRemoveKeys.Add(key);
            }
        }

        for (int i = 0; i < needRemoveKeys.Count; i++) 
        {
            marchInfoList.Remove(needRemoveKeys[i]);
            Transform monoTsf = lineRoot.Find(needRemoveKeys[i]);
            if (monoTsf != null)
            {
                monoTsf.parent = null;
                Destroy(monoTsf.gameObject);
            }
        }
    }
}
