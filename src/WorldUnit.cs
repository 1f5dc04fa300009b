/*
 * Holds one unit on the world map and draws it lazily. InitByJson copies a server JSON record into
 * the fields, picks a model path and grid position from static tables, and clears any model,
 * effect and icon so they get rebuilt. Each Update checks whether the unit lies in a box around
 * the world center scaled by the camera's field of view; inside, it requests the model once, keeps
 * effects and placeholder visibility current, and creates and places a screen icon; outside, it
 * frees all three. TouchMe forwards taps from the input handler to the icon's script, and
 * OnDestroy frees whatever remains.
 */
using Scorpio;
using SimpleJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldUnit : MonoBehaviour
{
    public WorldMap world;          // 持有者;
    public WorldGrid grid;          // 持有者;
    public JsonObject info;          // 数据;
    public Vector3 position;
    public int row, col;
    public string name;
    public UnitType type;
    public int id;
    public int unitid;              // 编号;
    public int resourceId;          // 模型ID;
    public string ownId;            // 玩家ID;
    public string userName;         // 玩家名字;
    public int userLevel;           // 玩家等级;
    public int playerState;         // 基地状态，0正常 1被占领;
    public string guildName;        // 公会名字;
    public string icon;             // 国家旗帜;
    public string baseIcon;         // 玩家头像;
    public int resourceNum;         // 资源量，玩家的人为1;
    public int leftTime;            // 引用时间 单位(秒);
    public int maxResourceNum;      // 最大资源量;
    public string guildId;          // 公会ID;
    public int cdFightTime;         // 占领CD时间 单位(秒);
    public int national;            // 玩家国籍;
    public CenterState centerState; // 中央城状态;
    public int office;              // 职位，0表示普通玩家;

    public int cityModelId;         // 城市ID;
    public int Power;               // 战力需求;
    public int priority;            // 优先级:-1红色 1绿色 2..黄色(打不动);
    public Effect effect;           // 特效;
    public int level;
    /// <summary>
    /// Set when a model load is requested, before it finishes, so each visit to the box asks once;
    /// cleared when the model is destroyed so a later visit loads again.
    /// </summary>
    private bool modelInited = false;
    /// <summary>
    /// True while the model is the base-plane placeholder, whose visibility follows the
    /// EnableRebase flag.
    /// </summary>
    bool isBasePlane = false;
    GameObject modelGo = null;
    GameObject myUIGo = null; // UI界面;
    /// <summary>
    /// "0" means InitByJson picked no model and a base-plane placeholder is used; a name containing
    /// "None" means no model at all, and the component is then disabled.
    /// </summary>
    string modelName = "0";
    /// <summary>
    /// Placeholder visibility last applied, compared each frame with EnableRebase so SetActive runs
    /// only on a change.
    /// </summary>
    bool visible = true;
    public List<string> displayDesignation = new List<string>();
    private void Start()
    {
    }
    private void Update()
    {
        if (modelName.Contains("None"))
            return;

        Camera camera = GameData.cameraMain;
        // Box scale is field of view over 50: at 50 degrees the box reaches 6.11 either side of
        // the center in x and from 10 below to 24 above it in z; at 55 degrees these grow to 6.72,
        // 11 and 26.4. With no camera the scale is 2.
        float distanceRing = camera != null ? camera.fieldOfView / 50.0f : 2.0f;
        if (this.transform.position.x > world.centerPos.x - 6.11f * distanceRing &&
            this.transform.position.x < world.centerPos.x + 6.11f * distanceRing &&
            this.transform.position.z > world.centerPos.z - 10.0f * distanceRing &&
            this.transform.position.z < world.centerPos.z + 24.0f * distanceRing)
        {
            if (modelInited == false)                   // 未创建模型;
            {
                // Marked before the asynchronous load so later frames do not request the same
                // model while it is still loading.
                modelInited = true;                     // 启动创建模型;
                if (modelName == "0")
                {
                    // Units that got no model in InitByJson, such as players with an empty
                    // userName, get the placeholder here.
                    modelName = "WorldBuilding/Building_BasePlane_01";    // 用基地地面来占位;
                    isBasePlane = true;                 // 基地平面;
                    visible = GameData.GetBool("EnableRebase");
                }
                // The model is built in the callback once PreLoadUnit has the resource; BeginLoad
                // is called after the request is queued.
                Singleton<ResManager>.Instance.PreLoadUnit(modelName, () =>
                {
                    modelGo = GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit(modelName));
                    modelGo.transform.parent = transform;
                    modelGo.name = modelName;
                    Vector3 modelScale = modelGo.transform.localScale;
                    if (modelName.Contains("Building_BasePlane_01"))
                    {
                        // The placeholder is reset to unit scale, raised 0.1, drawn in the Ground
                        // sorting layer and shown only if EnableRebase was set.
                        modelGo.transform.localScale = Vector3.one;
                        modelGo.transform.localPosition = Vector3.up * 0.1f;

                        MeshRenderer renderer = modelGo.GetComponentInChildren<MeshRenderer>();
                        if (renderer != null)
                            renderer.sortingLayerName = "Ground";

                        modelGo.SetActive(visible);
                    }
                    else if (type == UnitType.monster)
                    {
                        // Monsters are shrunk to 70 percent, turned -40 degrees, given world-mode
                        // animation and a flattened shadow child 0.1 above their base.
                        modelGo.transform.localScale = modelScale * 0.7f;
                        modelGo.transform.localPosition = Vector3.zero;
                        modelGo.transform.localEulerAngles = new Vector3(0, -40, 0);
                        EntityAnimation ani = modelGo.GetComponent<EntityAnimation>();
                        if (ani == null)
                            ani = modelGo.AddComponent<EntityAnimation>();
                        ani.isWorld = true;
                        modelGo.GetComponentInChildren<SkinnedMeshRenderer>().sortingLayerName = "Ground";
                        GameObject shadow = GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                        Util.AddChild(modelGo, shadow);
                        shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                        shadow.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                        shadow.transform.localPosition = new Vector3(0, 0.1f, 0);

                    }
                    else
                    {
                        modelGo.transform.localPosition = Vector3.zero;
                        if (modelName.Contains("Building_Player"))
                            if (playerState != 0 && effect == null)
                            {
                                effect = SceneSingleton<EffectManager>.Instance.PlayEffect("Effect_Building_Cover_01", modelGo.transform);
                                JsonObject input = new JsonObject();
                                input.TrySet("scale", Vector3.one * 0.08f);
                                effect.SetEffectParams(input);

                            }
                        MeshRenderer renderer = modelGo.GetComponentInChildren<MeshRenderer>();
                        if (renderer != null)
                            renderer.sortingLayerName = "Ground";
	
                        // A real model replaces the placeholder, so its visibility no longer
                        // follows EnableRebase.
                        isBasePlane = false;
                    }
                    if (modelName.Contains("Hero/Hero_Nevermore_01"))
                    {
                        // This boss model's inner "Model" child is scaled by the integer
                        // _BossScale read from the game info script.
                        ScriptTable ScriptGameInfo = Singleton<ResManager>.Instance.GetStaticScript("ScriptGameInfo");
                        int nScale = Convert.ToInt32(ScriptGameInfo.GetValue("_BossScale").ToString());
                        modelGo.transform.Find("Model").localScale = Vector3.one * nScale;
                    }
                });
                Singleton<ResManager>.Instance.BeginLoad(true);
            }
            else
            {
                // Keeps the cover effect at 0.08 scale; only when no rescale is done does a base
                // no longer occupied drop its effect.
                if (effect != null && effect.effGo != null && effect.effGo.transform.localScale.x != 0.08f)
                {
                    effect.effGo.transform.localScale = Vector3.one * 0.08f;
                }
                else if (effect != null && playerState == 0)
                {
                    SceneSingleton<EffectManager>.Instance.StopEffect("Effect/Effect_Building_Cover_01", effect.bindTsf);
                    effect = null;
                }
                if (isBasePlane)
                {
                    // The placeholder shows or hides as the EnableRebase flag changes while the
                    // unit stays in view.
                    bool newVisible = GameData.GetBool("EnableRebase");

                    if (modelGo != null && newVisible != visible)
                    {
                        visible = newVisible;
                        modelGo.SetActive(visible);
                    }
                }
            }
            // UI隐藏 显示;
            if (modelGo != null && myUIGo == null)
            {
                myUIGo = world.CreateIcon();
                if (myUIGo != null)
                {
                    myUIGo.GetComponent<ScriptComponent>().CallScorpioScriptFunction("InitParams", this, myUIGo, "Init");
                    Util.SetActive(myUIGo, true);
                }
            }
            if (myUIGo!=null)
            {

                Vector3 uiPos = Util.WorldToUIPosition(this.transform.position);

                myUIGo.transform.localPosition = uiPos;
                
                
            }

            
            
        }
        else
        {
            // 存在引用，则释放 特效资源;
            if (effect != null)
            {
                SceneSingleton<EffectManager>.Instance.StopEffect("Effect/Effect_Building_Cover_01", effect.bindTsf);
                effect = null;
            }

            // 销毁模型;
            if (modelGo != null)
            {
                GameObject.Destroy(modelGo);
                // Resetting modelInited lets the model load again when the unit comes back into
                // the box.
                modelInited = false;
            }
            // 重复销毁会报错;
            if (myUIGo != null)
            {
                world.DestroyIcon(myUIGo);
                myUIGo = null;
            }
        }
        // A monster with resourceNum at or below 0 loses its model and icon every frame, inside or
        // outside the box. modelInited stays set, so the in-view branch does not load it again
        // until InitByJson brings resources back.
        if (type == UnitType.monster)
        {
            if (resourceNum <= 0)
            {
                if (modelGo)
                    GameObject.Destroy(modelGo);
                if (myUIGo)
                {
                    world.DestroyIcon(myUIGo);
                    myUIGo = null;
                }
                
                    
            }

        }
        
    }

    /// <summary>
    /// Returns the Entity on the loaded model, or null while no model is loaded.
    /// </summary>
    public Entity GetMonsterEntity()
    {
        if (modelGo != null)
            return modelGo.GetComponent<Entity>();
        return null;
    }

    public void InitByJson(WorldGrid g, JsonObject json)
    {
        // Grid row, col and country are written into the incoming JSON, which is changed in place
        // and kept as info.
        json.TrySet("row", g.row);
        json.TrySet("col", g.col);
        json.TrySet("country", g.countryId);
        if (info != null)
        {
            // The old timer is copied in so the string comparison ignores it; an identical record
            // returns at once and keeps the current model and icon.
            json.TrySet("timer", info.TryGet("timer"));
            if (json.ToString() == info.ToString())
                return;
        }
        world = g.world;
        grid = g;
        info = json;

        // Stamps the accepted record with the current server second.
        info.TrySet("timer", GameTime.GetCurServerScecond());
        ScriptTable ScriptPlayer = Singleton<ResManager>.Instance.GetStaticScript("ScriptPlayer");
        ScriptTable ScriptGameInfo = Singleton<ResManager>.Instance.GetStaticScript("ScriptGameInfo");
        // A monster's model dropped at zero resources in Update loads again once they come back.
        if (type == UnitType.monster && resourceNum <= 0 && Convert.ToInt32(json.TryGet("resourceNum")) > 0)
            modelInited = false;
        type = (UnitType)Convert.ToInt32(json.TryGet("type"));
        id = Convert.ToInt32(json.TryGet("id"));
        unitid = Convert.ToInt32(json.TryGet("unitid"));
        // A monster with unitid 12 gets the name "monster*12".
        name = type.ToString() + "*" + unitid.ToString();
        resourceId = Convert.ToInt32(json.TryGet("resourceId"));
        ownId = json.TryGet("ownId").ToString();
        userName = json.TryGet("userName").ToString();
        userLevel = Convert.ToInt32(json.TryGet("userLevel"));
        playerState = Convert.ToInt32(json.TryGet("playerState"));
        guildName = json.TryGet("guildName").ToString();
        icon = json.TryGet("icon").ToString();
        baseIcon = json.TryGet("baseIcon").ToString();
        resourceNum = Convert.ToInt32(json.TryGet("resourceNum"));
        leftTime = Convert.ToInt32(json.TryGet("leftTime"));
        maxResourceNum = Convert.ToInt32(json.TryGet("maxResourceNum"));
        guildId = json.TryGet("guildId").ToString();
        cdFightTime = Convert.ToInt32(json.TryGet("cdFightTime"));
        national = Convert.ToInt32(json.TryGet("national"));
        centerState = (CenterState)Convert.ToInt32(json.TryGet("centerState"));
        office = Convert.ToInt32(json.TryGet("office"));


        cityModelId = Convert.ToInt32(json.TryGet("cityModelId"));
        // Reset so a type or player that picks no model below falls back to the placeholder in
        // Update.
        modelName = "0";
        object[] location = null;



        switch (type)
        {
            case UnitType.player:
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "playerIsland" + unitid, "location");
                // Base model tiers by level: below 15 is _01, 15 to 29 is _02, 30 and above is
                // _03; a level 20 player gets _02.
                if (userName != string.Empty)
                {
                    if (userLevel < 15)
                        modelName = "WorldBuilding/Building_Player_01";
                    else if (userLevel < 30)
                        modelName = "WorldBuilding/Building_Player_02";
                    else
                        modelName = "WorldBuilding/Building_Player_03";
                }
                break;
            case UnitType.resource:
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "resouceIsland" + unitid, "location");
                modelName = Singleton<StaticDataManager>.Instance.GetString("ResourceIsland", resourceId, "model");
                // A resourceId of 0 makes the name "None", which disables this component at the
                // end of this method.
                if (resourceId == 0)
                    modelName = "None";
                break;
            case UnitType.sinkShip:
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "treasureShipIsland" + unitid, "location");
                modelName = Singleton<StaticDataManager>.Instance.GetString("ResourceIsland", resourceId, "model");
                if (resourceId == 0)
                    modelName = "None";
                break;
            case UnitType.treasureShip:
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "treasureShipIsland" + unitid, "location");
                modelName = Singleton<StaticDataManager>.Instance.GetString("TreasureShip", resourceId, "model");
                level = Singleton<StaticDataManager>.Instance.GetInt("TreasureShip", resourceId, "level");
                Power = Singleton<StaticDataManager>.Instance.GetInt("TreasureShip", resourceId, "needZhanLi");
                string zhanli = ScriptGameInfo.GetValue("HerototalPower").Call().ToString();
                // Priority 1 when the required power is at most the heroes' total power from the
                // script, otherwise 2.
                priority = Power <= Convert.ToInt32(zhanli) ? 1 : 2;
                if (resourceId == 0)
                    modelName = "None";
                break;
            case UnitType.pearlIsland:
                modelName = Singleton<StaticDataManager>.Instance.GetString("PearlIsland", resourceId, "model");
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "pearlIsland" + unitid, "location");
                if (resourceId == 0)
                    modelName = "None";
                break;
            case UnitType.pearlIslandDie:
                modelName = Singleton<StaticDataManager>.Instance.GetString("PearlIsland", resourceId, "occupymodel");
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "pearlIsland" + unitid, "location");
                if (resourceId == 0)
                    modelName = "None";
                break;
            case UnitType.guildBoss:
                modelName = Singleton<StaticDataManager>.Instance.GetString("GuildBoss", resourceId, "model");
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "guildBossIsland" + unitid, "location");
                if (resourceId == 0)
                    modelName = "None";
                break;
            case UnitType.guildBossDie:
                modelName = Singleton<StaticDataManager>.Instance.GetString("GuildBoss", resourceId, "model");
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "guildBossIsland" + unitid, "location");
                if (resourceId == 0)
                    modelName = "None";
                break;
            case UnitType.center:
                modelName = "WorldBuilding/Building_Capital_01";
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "centerIsland" + unitid, "location");
                break;
            case UnitType.guardCity:
                modelName = "WorldBuilding/Building_SatelliteCity_01";
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "guardCityIsland" + unitid, "location");
                break;
            case UnitType.monster:
                location = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "monsterIsland" + unitid, "location");
                modelName = Singleton<StaticDataManager>.Instance.GetString("WorldMonster", resourceId, "model");
                level = Singleton<StaticDataManager>.Instance.GetInt("WorldMonster", resourceId, "level");

				JsonObject loginMap = GameData.StrToJson(ScriptPlayer.GetValue("_UserLoginMap").ToJson());
				int bossLv = Convert.ToInt32(loginMap.TryGet("bossLv"));
				// Priority 1 when the monster level is at most one above bossLv from the login
				// map: with bossLv 4, levels up to 5 get 1 and level 6 gets 2.
				priority = level <= bossLv + 1 ?1 : 2;
                if (resourceId == 0)
                    modelName = "None";
                break;
        }

        // location holds row then col. Types without a case leave it null, and an unitid missing
        // from WorldIsland leaves it empty; both keep the current position.
        if (location != null && location.Length > 0)
        {
            row = Convert.ToInt32(location[0]);
            col = Convert.ToInt32(location[1]);
            transform.localPosition = GetUnitPos(row, col);
            position = transform.position;
        }
        // The unit whose userName matches the current user's is registered with the world as the
        // player's own.
        JsonObject currentUser = ScriptPlayer.GetValue("_UserInfoMsg").ObjectValue as JsonObject;
        string user = currentUser.TryGet("userName").ToString();
        if (user == userName)
            world.SetPlayerUnit(this);

        // 把模型清掉;
        if (modelGo != null)
        {
            GameObject.Destroy(modelGo);
            modelInited = false;
        }
        if (effect != null)
        {
            effect.Release();
            effect = null;
        }

        // 重复销毁会报错;
        if (myUIGo != null)
        {
            world.DestroyIcon(myUIGo);
            myUIGo = null;
        }

        // 如果模型不存在则不再 update;
        if (modelName.Contains("None"))
        {
            // Units with no model stop updating; a later record that names a model turns updates
            // back on.
            enabled = false;
        }
        else
        {
            enabled = true;
        }
    }

    void OnDestroy()
    {
        // Frees the icon, effect and model so none of them outlives the unit.
        if (myUIGo != null)
        {
            world.DestroyIcon(myUIGo);
            myUIGo = null;
        }
        if (effect != null)
        {
            effect.Release();
        }
        if (modelGo != null)
        {
            GameObject.Destroy(modelGo);
            modelInited = false;
        }
    }

    public Vector3 GetUnitPos(int r, int c)
    {
        // x comes from the row and z from the column, each divided by MapConfig.PIXEL_SCALE, with
        // y left at zero.
        Vector3 pos = Vector3.zero;
        pos.x = r / MapConfig.PIXEL_SCALE;
        pos.z = c / MapConfig.PIXEL_SCALE;
        return pos;
    }

    public void TouchMe()
    {
        // Forwards a tap to the icon's script as OnClickBtn with its text info and the type name;
        // the icon exists only while the unit is in view with a model.
        ScriptTable scriptTxtInfo = myUIGo.GetComponent<IslandHeadUIScript>().GetScorpioTxtInfo();
        myUIGo.GetComponent<ScriptComponent>().CallScorpioScriptFunction("OnClickBtn", scriptTxtInfo, type.ToString());
    }
}
