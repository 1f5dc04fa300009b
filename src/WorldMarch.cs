/*
 * Draws and animates one march on the world map. InitMarch reads the march JSON into timing fields
 * and, through ParsePosAndState, into start and end positions, then builds the model root, the
 * route line and its click box. Update works out the time left from the server clock each frame
 * and moves the model along the route. While the model sits inside a window around the map centre,
 * Update shows a head icon and loads the ship, pirate and target models through InitShip, and in
 * fight state it runs timed attacks. When time runs out, the march leaves the world's list and is
 * destroyed. InitMarch must run before the first Update, because Update reads world, marchInfo and
 * modelGo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scorpio;
using JsonFx.Json;
using SimpleJson;

public class WorldMarch : MonoBehaviour
{
    /// <summary>
    /// Owning map; supplies the view centre, unit lookup, icon disposal and the marchInfoList this
    /// march removes itself from.
    /// </summary>
    WorldMap world;
    /// <summary>
    /// Kept by reference; ReadyDestroy and Update re-read values from it long after InitMarch.
    /// </summary>
    JsonObject marchInfo;

    MarchState marchState;
    /// <summary>
    /// Seconds left when the server stamp in timer was taken; the time still to go is cdTime minus
    /// the seconds elapsed since timer.
    /// </summary>
    float cdTime;
    /// <summary>
    /// Full travel time; Update divides the time left by it to get the lerp factor from end back to
    /// start.
    /// </summary>
    float totalTime;
    double timer;
    /// <summary>
    /// World-space route ends after the sideways offset in ParsePosAndState; for a returning march
    /// they are already swapped.
    /// </summary>
    Vector3 startPos;
    Vector3 endPos;
    /// <summary>
    /// Unit vector from endPos back toward startPos; GetPos rotates it to spread the attack
    /// formation.
    /// </summary>
    Vector3 shipDir;

    string modelName = string.Empty;
    /// <summary>
    /// True once InitShip has run for the current state; Update calls InitShip only while this is
    /// false.
    /// </summary>
    bool modelInited = false;
    /// <summary>
    /// Root of every spawned model and the carrier of the march sound; its right axis points along
    /// the route, so local negative x is behind the leader.
    /// </summary>
    GameObject modelGo;
    /// <summary>
    /// Head icon shown only while the model is inside the view window; it is created and destroyed
    /// on demand.
    /// </summary>
    GameObject myUIGo;
    Entity ship;
    object[] shipOutFight;
    object[] shipOutTalk;
    int shipId;
    float talkTime;
    bool intoFight = false;

    /// <summary>
    /// Escort entities placed at formation slots 1..pirateCnt; InitShip rebuilds the whole list if
    /// any entry is gone.
    /// </summary>
    List<Entity> pirate = new List<Entity>();
    int pirateCnt = 9;
    Entity targetEntity;
    /// <summary>
    /// Filled with the placeholder target spawned at endPos; fight code aims and fires at
    /// targets[0].
    /// </summary>
    List<Entity> targets = new List<Entity>();

    bool bSelfMarch = false;
    /// <summary>
    /// fireTime, pirateTime and targetFireTime are realtimeSinceStartup deadlines for the next
    /// volley of the ship, the pirates and the monster. On a returning march, targetFireTime also
    /// acts as a one-shot flag.
    /// </summary>
    float fireTime;
    float pirateTime;
    float targetFireTime;
    bool isMarchShow = true;
    JsonArray shipList;
    ScriptComponent homeUI;
    void Start()
    {
    }

    /// <summary>
    /// Returns a local offset under modelGo for formation slot index, where slot 0 is the leading
    /// ship. attack selects an arc facing the target, and false selects the travel column.
    /// </summary>
    private Vector3 GetPos(int index, int cnt, bool attack)
    {
        if (attack)
        {
            Vector3 attackDir = shipDir;
            int flag = 1;
            // Even slots go to one side and odd slots to the other. With cnt 10 the step is 15
            // degrees: slot 1 gives -15, slot 2 gives +15, slot 3 gives -30, and slot 9 gives -75.
            if ((index + 1) % 2 == 0)
                flag = -1;
            index = (index + 1) / 2;
            // Subtracting modelGo's own yaw cancels its rotation, so the arc is laid out from
            // shipDir in world orientation. Each slot then sits 1.5 units out.
            Quaternion rotate = Quaternion.AngleAxis(150.0f / cnt * index * flag - modelGo.transform.localEulerAngles.y, Vector3.up);
            attackDir = rotate * attackDir;
            return attackDir * 1.5f;
        }
        else
        {
            if (index == 0)
                return Vector3.zero;
            int row = (index - 1) / 3;
            int line = (index - 1) % 3;
            return new Vector3(-0.9f - row * 0.5f, 0, -0.5f + line * 0.5f);
        }
    }

    /// <summary>
    /// Can be called again on an existing march to refresh it; models are kept unless the state
    /// changed.
    /// </summary>
    public void InitMarch(WorldMap worldMap, JsonObject info)
    {
        this.transform.localPosition = Vector3.zero;
        world = worldMap;
        marchInfo = info;

        cdTime = float.Parse(marchInfo.TryGet("cdTime").ToString());
        totalTime = float.Parse(marchInfo.TryGet("totalTime").ToString());
        timer = double.Parse(marchInfo.TryGet("timer").ToString());

        // marchState still holds the previous state here, because ParsePosAndState runs after this
        // line. A state change therefore forces InitShip to run again.
        modelInited = modelInited && marchState == (MarchState)Convert.ToInt32(marchInfo.TryGet("state"));
        ParsePosAndState();

        Vector3 startToEnd = endPos - startPos;
        if (modelGo == null)
        {
            modelGo = new GameObject();
            modelGo.transform.parent = this.transform;
        }
        // Aligns the root's right axis with the route so that the travel column in GetPos trails
        // behind it.
        modelGo.transform.right = Vector3.Normalize(startToEnd);

        bool bShow = false;
        string sound = Singleton<StaticDataManager>.Instance.GetString("GameParams", "marchSound");
        ScriptTable scriptPlayer = Singleton<ResManager>.Instance.GetStaticScript("ScriptPlayer");
        // The local player's info comes from a script table and is turned into JSON by a string
        // round trip, for comparison with the march owner.
        JsonObject userInfo = GameData.StrToJson(scriptPlayer.GetValue("_UserInfoMsg").ToJson());
        string myPlayerId = userInfo.TryGet("userId").ToString();
        string myGuildName = userInfo.TryGet("playerGuildMsg", "guildName").ToString();
        string marchPlayerId = marchInfo.TryGet("playerId").ToString();

        if (marchState == MarchState.goTo || marchState == MarchState.back)
        {
            // A moving march starts at startPos; Update moves it along the route from the next
            // frame on.
            modelGo.transform.position = startPos;
            Singleton<MusicManager>.Instance.StereoMusic(marchInfo.TryGet("playerId").ToString(), modelGo, "SE/" + sound, true, 19.0f, 1.0f);
            LineRenderer lr = this.GetComponent<LineRenderer>();
            lr.enabled = true;
            lr.SetPosition(0, startPos);
            lr.SetPosition(1, endPos);
            Transform tranBox = this.transform.Find("Box");
            tranBox.gameObject.SetActive(true);
            // The box is centred on the route and stretched to its length, so a click anywhere on
            // the line hits it.
            tranBox.transform.localPosition = (startPos + endPos) / 2;
            BoxCollider bc = tranBox.GetComponent<BoxCollider>();
            tranBox.right = Vector3.Normalize(startToEnd);
            bc.size = new Vector3(startToEnd.magnitude, 0.5f, 0.5f);
            int lineColor = Convert.ToInt32(marchInfo.TryGet("marchLineColor"));
            string guildName = marchInfo.TryGet("guildName").ToString();

            // Blue means a guild-mate's march, but only when the guild name is non-empty. Green
            // means the player's own march with a matching guild name, which includes both names
            // being empty. Everything else is red.
            if (guildName == myGuildName && myPlayerId != marchPlayerId && guildName != string.Empty)
                lr.material.SetColor("_Color", Color.blue);
            else if (guildName == myGuildName && myPlayerId == marchPlayerId)
                lr.material.SetColor("_Color", Color.green);
            else
                lr.material.SetColor("_Color", Color.red);

            // Tiles the line texture by route length. A 3-unit route gives 3/0.6 = 5 segments,
            // times 1.5, which is 7.5 repeats.
            lr.material.SetTextureScale("_MainTex", new Vector2(Convert.ToInt32(bc.size.x / 0.6f) * 1.5f, 1.0f));
            bShow = true;
        }
        else if (marchState == MarchState.fight)
        {
            modelGo.transform.position = endPos;
            LineRenderer lr = this.GetComponent<LineRenderer>();
            lr.enabled = false;
            Transform tranBox = this.transform.Find("Box");
            tranBox.gameObject.SetActive(false);
            bShow = true;
        }

        if (myPlayerId == marchPlayerId)
            bSelfMarch = true;

        if (bShow)
        {
            // shipList is reset only when the march is shown; for other states it keeps whatever
            // an earlier call left in it.
            shipList = null;
            try
            {
                // shipSimpleMsg may arrive as a JsonArray or as a List<JsonObject>. If the cast
                // fails, the list is copied into a new JsonArray.
                shipList = (JsonArray)marchInfo.TryGet("shipSimpleMsg");
            }
            catch (Exception )
            {
                shipList = new JsonArray();
                List<JsonObject> tempList = (List<JsonObject>)marchInfo.TryGet("shipSimpleMsg");
                for (int i = 0; i < tempList.Count; i++)
                {
                    shipList.Add(tempList[i]);
                }
            }
        }
        GameObject uiHome = Singleton<UIManager>.Instance.GetUI("HomeUI");
        if (uiHome != null)
        {
            homeUI = uiHome.GetComponent<ScriptComponent>();
        }

        // Puts this object's whole hierarchy on the "March" layer; spawned models are moved to the
        // same layer again once they load.
        Util.ChangeLayerRecursively(this.transform, LayerMask.NameToLayer("March"));

    }

    /// <summary>
    /// Places or loads the leader ship, the target placeholder and the escorts. Models that load
    /// later are built inside PreLoadUnit callbacks, so ship and pirate may still be empty when
    /// this returns, and Update checks for that.
    /// </summary>
    void InitShip(JsonArray shipList)
    {
        // Only the first entry of shipList is used; it gives both the leader's model id and the
        // escort counts.
        shipId = Convert.ToInt32(((JsonObject)shipList[0]).TryGet("id"));

        // A child named after the ship id means an earlier call already built it, so it is only
        // moved and turned to face the new route.
        Transform shipGo = modelGo.transform.Find(shipId.ToString());
        if (shipGo != null)
        {
            Vector3 shipPos = GetPos(0, pirateCnt + 1, false);
            shipGo.localPosition = shipPos;
            ship = shipGo.GetComponent<Entity>();
            if (marchState != MarchState.fight)
                ship.SetTransformDir(Vector3.Normalize(endPos - startPos), true);
            else
                ship.SetTransformDir(Vector3.Normalize(endPos - shipGo.position), true);
            ship.IsMarchHero(marchInfo);
        }
        else
        {
            // Fresh load path. shipOutFight and shipOutTalk are filled only here, once the unit's
            // Entity is found.
            string modelName = Singleton<StaticDataManager>.Instance.GetString("Ship", shipId, "animation");
            Singleton<ResManager>.Instance.PreLoadUnit(modelName, () =>
            {
                GameObject newShip = GameObject.Instantiate<GameObject>(Singleton<ResManager>.Instance.GetUnit(modelName));
                newShip.name = shipId.ToString();
                newShip.transform.parent = modelGo.transform;
                // The leader is drawn at 0.6 scale and escorts at 0.35, each with its own shadow
                // child.
                newShip.transform.localScale = Vector3.one * 0.6f;
                Vector3 shipPos = GetPos(0, pirateCnt + 1, false);
                newShip.transform.localPosition = shipPos;

                GameObject goShadow = GameObject.Instantiate<GameObject>(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                Util.AddChild(newShip, goShadow);
                goShadow.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
                goShadow.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);


                ship = newShip.GetComponent<Entity>();
                if (ship != null)
                {
                    ship.InitComponent();

                    if (marchState != MarchState.fight)
                        ship.SetTransformDir(Vector3.Normalize(endPos - startPos), true);
                    else
                        ship.SetTransformDir(Vector3.Normalize(endPos - newShip.transform.position), true);
                    ship.IsMarchHero(marchInfo);

                    shipOutFight = Singleton<StaticDataManager>.Instance.GetArray("Ship", shipId.ToString(), "outFight");
                    shipOutTalk = Singleton<StaticDataManager>.Instance.GetArray("Ship", shipId.ToString(), "outTalk");
                }
                Util.ChangeLayerRecursively(newShip.transform, LayerMask.NameToLayer("March"));
            });
        }

        // The target is a tiny (0.01 scale) monster at endPos. It gives the fight something to
        // face and pass to skills, and it is loaded only once.
        Transform ft = modelGo.transform.Find("Target");
        if (ft == null)
        {
            Singleton<ResManager>.Instance.PreLoadUnit("Monster/Monster_Farmer_01_d", () =>
            {
                GameObject newTarget = GameObject.Instantiate<GameObject>(Singleton<ResManager>.Instance.GetUnit("Monster/Monster_Farmer_01_d"));
                newTarget.transform.parent = modelGo.transform;
                newTarget.transform.localScale = Vector3.one * 0.01f;
                newTarget.transform.position = endPos;
                newTarget.name = "Target";
                Entity entity = newTarget.GetComponent<Entity>();
                if (entity != null)
                {
                    entity.InitComponent();
                    entity.IsMarchHero(marchInfo);
                    targets.Add(entity);
                }

                Util.ChangeLayerRecursively(this.transform, LayerMask.NameToLayer("March"));
            });
        }
        else
        {
            ft.position = endPos;
        }

        // The escort model is the pirate type with the largest num. A tie keeps the earlier entry,
        // and if no num is above zero pirateId stays empty.
        JsonObject firstShip = (JsonObject)shipList[0];
        List<JsonObject> pirateNums = (List<JsonObject>)firstShip.TryGet("pirateNums");
        int maxNum = 0;
        string pirateId = string.Empty;
        for (int i = 0; i < pirateNums.Count; i++)
        {
            JsonObject obj = pirateNums[i];
            if (Convert.ToInt32(obj["num"]) > maxNum)
            {
                maxNum = Convert.ToInt32(obj["num"]);
                pirateId = obj["id"].ToString();
            }
        }

        // Existing escorts are reused and moved to their slots. The first destroyed entry stops
        // the loop and forces a full rebuild, as does an empty list.
        bool reCreate = pirate.Count == 0;
        for (int i = 0; i < pirate.Count; i++)
        {
            if (pirate[i] == null)
            {
                reCreate = true;
                break;
            }
            Vector3 pos = GetPos(i + 1, pirateCnt + 1, false);
            pirate[i].transform.localPosition = pos;

            if (marchState != MarchState.fight)
                pirate[i].SetTransformDir(Vector3.Normalize(endPos - startPos), true);
            else
                pirate[i].SetTransformDir(Vector3.Normalize(endPos - shipGo.position), true);
            pirate[i].IsMarchHero(marchInfo);
        }

        if (reCreate)
        {
            // A rebuild destroys the survivors at once, so no old escorts remain beside the
            // pirateCnt new ones.
            for (int i = 0; i < pirate.Count; i++)
            {
                if (pirate[i] != null)
                    GameObject.DestroyImmediate(pirate[i].gameObject);
            }
            pirate.Clear();
            string pModelName = Singleton<StaticDataManager>.Instance.GetString("Pirate", pirateId, "model") + "_d";
            // An empty pirate id falls back to the same monster model used for the target.
            if (pirateId == string.Empty)
                pModelName = "Monster/Monster_Farmer_01_d";

            Singleton<ResManager>.Instance.PreLoadUnit(pModelName, () =>
            {
                for (int i = 0; i < pirateCnt; i++)
                {
                    // Each escort is named pirateId_i and placed at formation slot i + 1, behind
                    // the leader at slot 0.
                    GameObject newShip = GameObject.Instantiate<GameObject>(Singleton<ResManager>.Instance.GetUnit(pModelName));
                    newShip.name = pirateId + "_" + i;
                    newShip.transform.parent = modelGo.transform;
                    newShip.transform.localScale = Vector3.one * 0.35f;
                    Vector3 shipPos = GetPos(i + 1, pirateCnt + 1, false);
                    newShip.transform.localPosition = shipPos;

                    GameObject goShadow = GameObject.Instantiate<GameObject>(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                    Util.AddChild(newShip, goShadow);
                    goShadow.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
                    goShadow.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);


                    Entity entity = newShip.GetComponent<Entity>();
                    if (entity != null)
                    {
                        entity.InitComponent();

                        if (marchState != MarchState.fight)
                            entity.SetTransformDir(Vector3.Normalize(endPos - startPos), true);
                        else
                            entity.SetTransformDir(Vector3.Normalize(endPos - newShip.transform.position), true);
                        entity.IsMarchHero(marchInfo);
                        pirate.Add(entity);
                    }
                    Util.ChangeLayerRecursively(newShip.transform, LayerMask.NameToLayer("March"));
                }
            });
        }

        // Starts the loads queued by the PreLoadUnit calls above; the callbacks build their models
        // when their units arrive.
        Singleton<ResManager>.Instance.BeginLoad(true);

        // Set right away, before the async loads finish, so Update does not call InitShip every
        // frame while they are pending.
        modelInited = true;
    }

    /// <summary>
    /// Reads the state, then converts both ends from grid cells plus pixel offsets into world
    /// positions. Each end is cell * GRID_SIZE + pixelOffset / PIXEL_SCALE on x and z.
    /// </summary>
    void ParsePosAndState()
    {
        marchState = (MarchState)Convert.ToInt32(marchInfo.TryGet("state"));

        Vector3 startTempPos = Vector3.zero;
        Vector3 endTempPos = Vector3.zero;

        int startX = Convert.ToInt32(marchInfo.TryGet("startX"));
        int startY = Convert.ToInt32(marchInfo.TryGet("startY"));
        string startUnitId = marchInfo.TryGet("startUnitId").ToString();
        // The start end is always looked up as a player island.
        object[] startLocationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "playerIsland" + startUnitId, "location");

        startTempPos.x = startX * MapConfig.GRID_SIZE + float.Parse(startLocationArray[0].ToString()) / MapConfig.PIXEL_SCALE;
        startTempPos.z = startY * MapConfig.GRID_SIZE + float.Parse(startLocationArray[1].ToString()) / MapConfig.PIXEL_SCALE;

        int x = Convert.ToInt32(marchInfo.TryGet("x"));
        int y = Convert.ToInt32(marchInfo.TryGet("y"));
        MarchType type = (MarchType)Convert.ToInt32(marchInfo.TryGet("type"));
        string unitID = marchInfo.TryGet("unitId").ToString();
        object[] locationArray = null;

        // The end's island table is picked by march type. Types with no case leave locationArray
        // null.
        switch (type)
        {
            case MarchType.food:
            case MarchType.wood:
            case MarchType.mineral:
                locationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "resouceIsland" + unitID, "location");
                break;
            case MarchType.player:
            case MarchType.suport:
            case MarchType.massPlayer:
            case MarchType.concentrate:
            case MarchType.suportCenter:
            case MarchType.suportGuardCity:
                locationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "playerIsland" + unitID, "location");
                break;
            case MarchType.GuildBoss:
            case MarchType.GuildBossDie:
                locationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "guildBossIsland" + unitID, "location");
                break;
            case MarchType.shipTreasure:
            case MarchType.sinkShip:
                locationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "treasureShipIsland" + unitID, "location");
                break;
            case MarchType.monster:
                locationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "monsterIsland" + unitID, "location");
                break;
            case MarchType.pearlIsland:
            case MarchType.pearlIslandDie:
                locationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "pearlIsland" + unitID, "location");
                break;
            case MarchType.guardCity:
            case MarchType.massGuardCity:
            case MarchType.massFightGuardCity:
                locationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "guardCityIsland" + unitID, "location");
                break;
            case MarchType.center:
            case MarchType.massCenter:
            case MarchType.massFightCenter:
                locationArray = Singleton<StaticDataManager>.Instance.GetArray("WorldIsland", "centerIsland" + unitID, "location");
                break;
            default:
                break;
        }

        // With no location, the method returns early: marchState is updated but startPos, endPos
        // and shipDir keep their old values.
        if (locationArray == null || locationArray.Length == 0)
        {
            return;
        }
        endTempPos.x = x * MapConfig.GRID_SIZE + float.Parse(locationArray[0].ToString()) / MapConfig.PIXEL_SCALE;
        endTempPos.z = y * MapConfig.GRID_SIZE + float.Parse(locationArray[1].ToString()) / MapConfig.PIXEL_SCALE;

        // A returning march travels from the target back to home, so the ends are swapped before
        // the offset is applied.
        if (marchState == MarchState.back)
        {
            Vector3 tempPos = startTempPos;
            startTempPos = endTempPos;
            endTempPos = tempPos;
        }

        Vector3 temp = Vector3.Normalize(startTempPos - endTempPos);
        // Turns the route direction by about 90 degrees around the vertical axis and moves both
        // ends 0.2 units sideways. Because the direction flips for a return trip, outbound and
        // returning lines sit on opposite sides.
        Quaternion real = new Quaternion(0, 0.7f, 0, 0.7f);
        temp = real * temp * 0.2f;
        startTempPos += temp;
        endTempPos += temp;

        startPos = startTempPos;
        endPos = endTempPos;

        shipDir = (startPos - endPos).normalized;
    }

    /// <summary>
    /// Opens MarchInfoUI and, once it exists, passes the current country id and this march's JSON
    /// to its ShowMarch script function.
    /// </summary>
    public void TouchMe()
    {
        Debug.Log("TouchMe");
        ResManager.comDelegate onInit = (go, com) =>
        {
            ScriptComponent scriptUI = go.GetComponent<ScriptComponent>();
            scriptUI.CallScorpioScriptFunction("ShowMarch", world.curCountryId, marchInfo);
        };
        Singleton<UIManager>.Instance.Push("MarchInfoUI", onInit);
    }

    // Update is called once per frame
    void Update()
    {
        // Seconds since the server stamp. If cdTime - timeStamp is 0.1 or less, the march has
        // arrived or expired.
        float timeStamp = (float)(GameTime.GetCurServerScecond() - timer);
        if (cdTime - timeStamp > 0.1f)
        {
            if (marchState == MarchState.goTo || marchState == MarchState.back)
            {
                // The lerp runs from endPos to startPos by time left over totalTime. For example,
                // totalTime 100, cdTime 60 and 10 seconds elapsed leave 50, giving t = 0.5, the
                // route midpoint.
                modelGo.transform.position = Vector3.Lerp(endPos, startPos, (cdTime - timeStamp) / totalTime);
                Camera camera = GameData.cameraMain;
                // The view window grows with the camera's field of view; scale is 1 at 50 degrees,
                // and 2 when there is no main camera.
                float scale = camera != null ? camera.fieldOfView / 50.0f : 2.0f;
                // The window around world.centerPos is ±6.11*scale on x and -10*scale to +24*scale
                // on z. Leaving it on any side destroys the head icon.
                if (modelGo.transform.position.x > world.centerPos.x - 6.11f * scale)
                    if (modelGo.transform.position.x < world.centerPos.x + 6.11f * scale)
                        if (modelGo.transform.position.z > world.centerPos.z - 10f * scale)
                            if (modelGo.transform.position.z < world.centerPos.z + 24f * scale)
                            {
                                if (myUIGo == null)
                                {
                                    myUIGo = Singleton<UIManager>.Instance.CreateIcon("IslandHeadUI");
                                    Util.SetActive(myUIGo, true);
                                    myUIGo.GetComponent<ScriptComponent>().CallScorpioScriptFunction("InitParams", marchInfo, myUIGo, "InitMarch");
                                }
                                myUIGo.transform.localPosition = Util.WorldToUIPosition(modelGo.transform.position);
                                if (!modelInited)
                                {
                                    // Models are loaded only once the march first enters the
                                    // window.
                                    InitShip(shipList);
                                }
                                talkTime += Time.deltaTime;
                                // Every 10 seconds on the player's own march, a random line from
                                // shipOutTalk is sent to the HomeUI's MarchText for this march id.
                                if (talkTime > 10f && bSelfMarch)
                                {
                                    talkTime = 0f;
                                    if (shipOutTalk.Length > 0)
                                    {
                                        int index = UnityEngine.Random.Range(0, shipOutTalk.Length);
                                        string talk = shipOutTalk[index].ToString();
                                        if (homeUI != null)
                                        {
                                            string marchId = marchInfo.TryGet("marchId").ToString();
                                            homeUI.CallScorpioScriptFunction("MarchText", marchId, talk);
                                        }
                                    }
                                }
                                if (marchState == MarchState.back)
                                {
                                    MarchType type = (MarchType)Convert.ToInt32(marchInfo.TryGet("type"));
                                    // On the way back from a monster, its entity is turned to a
                                    // fixed -40 degree yaw once; setting targetFireTime to 0.1
                                    // stops this from repeating.
                                    if (type == MarchType.monster && targetFireTime == 0)
                                    {
                                        if (targetEntity == null)
                                        {
                                            WorldUnit wu = world.GetUnit(marchInfo.TryGet("mapId").ToString(), Convert.ToInt32(marchInfo.TryGet("islandId")));
                                            if (wu != null)
                                                targetEntity = wu.GetMonsterEntity();
                                        }
                                        if (targetEntity != null)
                                        {
                                            targetEntity.transform.localEulerAngles = new Vector3(0f, -40f, 0f);
                                            targetFireTime = 0.1f;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (myUIGo != null)
                                {
                                    world.DestroyIcon(myUIGo);
                                    myUIGo = null;
                                }
                            }
                        else
                        {
                            if (myUIGo != null)
                            {
                                world.DestroyIcon(myUIGo);
                                myUIGo = null;
                            }
                        }
                    else
                    {
                        if (myUIGo != null)
                        {
                            world.DestroyIcon(myUIGo);
                            myUIGo = null;
                        }
                    }
                else
                {
                    if (myUIGo != null)
                    {
                        world.DestroyIcon(myUIGo);
                        myUIGo = null;
                    }
                }
                intoFight = false;
            }
            else if (marchState == MarchState.fight)
            {
                // Fight uses the same window test, but with no else branch, so leaving it changes
                // nothing.
                Camera camera = GameData.cameraMain;
                float scale = camera != null ? camera.fieldOfView / 50.0f : 2.0f;
                if (modelGo.transform.position.x > world.centerPos.x - 6.11f * scale)
                    if (modelGo.transform.position.x < world.centerPos.x + 6.11f * scale)
                        if (modelGo.transform.position.z > world.centerPos.z - 10f * scale)
                            if (modelGo.transform.position.z < world.centerPos.z + 24f * scale)
                            {
                                if (!modelInited)
                                {
                                    InitShip(shipList);
                                }
                                if (ship == null)
                                {
                                    return;
                                }
                                // Each frame the leader moves 5% of the way to its attack slot,
                                // then faces targets[0] and turns 180 degrees.
                                ship.transform.localPosition = Vector3.Lerp(ship.transform.localPosition, GetPos(0, pirateCnt + 1, true), 0.05f);
                                ship.transform.LookAt(targets[0].transform.position);
                                ship.transform.Rotate(0f, 180f, 0f);

                                for (int i = 0; i < pirate.Count; i++)
                                {
                                    pirate[i].transform.localPosition = Vector3.Lerp(pirate[i].transform.localPosition, GetPos(i + 1, pirateCnt + 1, true), 0.05f);
                                    pirate[i].transform.LookAt(targets[0].transform.position);
                                    pirate[i].transform.Rotate(0f, 180f, 0f);
                                }

                                if (fireTime < Time.realtimeSinceStartup)
                                {
                                    ship.SetState("Attack");
                                    // Picks a random entry of the ship's outFight list. Skill
                                    // index 0 reads the "skills" column, and index n reads
                                    // "skillsn", for example "skills2".
                                    int index = UnityEngine.Random.Range(0, shipOutFight.Length);
                                    int realSkillIndex = Convert.ToInt32(shipOutFight[index]);
                                    ship.entitySkill.UseSkillByIndex(realSkillIndex, targets[0], targets, isMarchShow);
                                    string skillKey = "skills";
                                    if (realSkillIndex != 0)
                                        skillKey = "skills" + realSkillIndex;
                                    int skillId = Singleton<StaticDataManager>.Instance.GetInt("Ship", shipId.ToString(), skillKey);
                                    string sound = Singleton<StaticDataManager>.Instance.GetString("Skill", skillId.ToString(), "fireSound");
                                    Singleton<MusicManager>.Instance.StereoMusic(marchInfo.TryGet("playerId").ToString(), modelGo, "SE/" + sound, false, 19.0f, 1f);

                                    float animationLength = ship.entityAni.GetAnimationLength(ship.entitySkill.skillInfos[realSkillIndex].fireAnim);
                                    // The next volley waits for the fire animation of the chosen
                                    // skill to finish.
                                    fireTime = Time.realtimeSinceStartup + animationLength;
                                }

                                if (pirateTime < Time.realtimeSinceStartup)
                                {
                                    float animationLength = 0f;
                                    for (int i = 0; i < pirate.Count; i++)
                                    {
                                        if (pirate[i] == null)
                                            continue;
                                        pirate[i].SetState("Attack");
                                        // Every live escort casts a random skill from 0 to 3; the
                                        // next volley waits for the Attack animation length of the
                                        // last escort processed.
                                        pirate[i].entitySkill.UseSkillByIndex(UnityEngine.Random.Range(0, 4), targets[0], targets, isMarchShow);
                                        animationLength = pirate[i].entityAni.GetAnimationLength("Attack");
                                    }
                                    pirateTime = Time.realtimeSinceStartup + animationLength;
                                }

                                MarchType type = (MarchType)Convert.ToInt32(marchInfo.TryGet("type"));
                                // A monster target hits back at the leader every
                                // worldBossBattleTime seconds, once its entity is found through
                                // the map unit.
                                if (type == MarchType.monster && targetFireTime < Time.realtimeSinceStartup)
                                {
                                    if (targetEntity == null)
                                    {
                                        WorldUnit wu = world.GetUnit(marchInfo.TryGet("mapId").ToString(), Convert.ToInt32(marchInfo.TryGet("islandId")));
                                        if (wu != null)
                                            targetEntity = wu.GetMonsterEntity();
                                    }
                                    if (targetEntity != null)
                                    {
                                        targetEntity.SetState("Attack");
                                        targetEntity.entitySkill.UseSkillByIndex(0, ship, startPos, endPos);
                                        targetFireTime = Time.realtimeSinceStartup + Singleton<StaticDataManager>.Instance.GetFloat("GameParams", "worldBossBattleTime");
                                    }
                                }
                            }
            }
            else if (marchState == MarchState.concentrate || marchState == MarchState.guardCity)
            {
                // Arriving at a concentrate or guard-city state takes the march off the map list.
                // ReadyDestroy destroys it only if its time is also up; otherwise it is parked far
                // out of view.
                world.marchInfoList.Remove(marchInfo.TryGet("marchId").ToString());
                ReadyDestroy();
                this.transform.localPosition = Vector3.one * 99999f;
            }
        }
        else
        {
            // Time is up: the march is removed from the list, destroyed through ReadyDestroy, and
            // moved away for the rest of this frame, since Destroy takes effect later.
            world.marchInfoList.Remove(marchInfo.TryGet("marchId").ToString());
            ReadyDestroy();
            this.transform.localPosition = Vector3.one * 99999f;
        }
    }

    /// <summary>
    /// Recomputes the time left from marchInfo rather than from the cached fields, and destroys
    /// this object only when 0.1 seconds or less remain.
    /// </summary>
    void ReadyDestroy()
    {
        float cdTime = float.Parse(marchInfo.TryGet("cdTime").ToString());
        float totalTime = float.Parse(marchInfo.TryGet("totalTime").ToString());
        double timer = double.Parse(marchInfo.TryGet("timer").ToString());

        float timeStamp = (float)(GameTime.GetCurServerScecond() - timer);
        if (cdTime - timeStamp <= 0.1f)
        {
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Destroys the icon directly rather than through world.DestroyIcon. It also stops the sound
    /// started on modelGo under the march owner's id before destroying the models.
    /// </summary>
    void OnDestroy()
    {
        if (myUIGo != null)
        {
            GameObject.Destroy(myUIGo);
            myUIGo = null;
        }

        if (modelGo != null)
        {
            Singleton<MusicManager>.Instance.StopStereoMusic(marchInfo.TryGet("playerId").ToString(), modelGo);
            GameObject.Destroy(modelGo);
            modelInited = false;
        }
    }
}
