/*
 * Runs one battle scene from setup to the reported result. StartFight stores both sides' JSON data
 * and the time limit, then EnterBattleField places every ship through CalculateStartPos and
 * requests its model; each model callback adds an Entity to liveFriends or liveEnemies. Update
 * does nothing but CheckReady until every expected entity exists, then runs the clock, camera,
 * pause countdown, tutorial polling and fake-fight release. HeroDead moves ships to deadEntities,
 * brings in reserve enemies and calls FightEnd, which fills fightResult and sends ships to muster
 * slots; UpdateCamera later hands the result to BattleUI. ClearData must run before the next fight
 * reuses this instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class FightManager : SceneSingleton<FightManager>
{
    /// <summary>
    /// StartFight overwrites this default with the fight's time limit. Update compares against it
    /// to detect the first running frame, and FightEnd subtracts the remaining time from it to get
    /// the elapsed time.
    /// </summary>
    float fightTimeMax = 540;

    int _fightPower;
    /// <summary>
    /// Only stored here; GetAttScale divides by it, so it must hold the player's power before
    /// StartFight runs.
    /// </summary>
    public int fightPower
    {
        get { return _fightPower; }
        set
        {
            _fightPower = value;
        }
    }

    /// <summary>
    /// ClearData puts this back to 2; nothing else in this class reads it.
    /// </summary>
    public int maxTargetCount = 2;
    /// <summary>
    /// liveFriends and liveEnemies fill only when model callbacks run, not during the
    /// EnterBattleField call itself, so their counts can lag behind the info arrays.
    /// </summary>
    public List<Entity> liveFriends = new List<Entity>();
    public List<Entity> liveEnemies = new List<Entity>();
    /// <summary>
    /// HeroDead adds each dying entity once; CheckReady counts them, and FightEnd reports the
    /// friendly ones.
    /// </summary>
    public List<Entity> deadEntities = new List<Entity>();
    /// <summary>
    /// Entities created by InitFakeFight wait in these two lists, outside the live lists, until
    /// Update releases them into battle.
    /// </summary>
    public List<Entity> tempFriendList = new List<Entity>();
    public List<Entity> tempEnemyList = new List<Entity>();
    /// <summary>
    /// 999 means no tutorial is running; any other value selects a branch in UsePowerSkill,
    /// UpdateNewUserStep and DoNewUserStep.
    /// </summary>
    public int newUserStep = 999;
    /// <summary>
    /// Base z of the enemy formation; CalculateStartPos adds each enemy's location value / 100 to
    /// it. HeroDead also spawns reserves at this z.
    /// </summary>
    public float enemyStartZ = 38;
    /// <summary>
    /// Base z of the friendly formation; friendly location values are subtracted from it, so
    /// friends spread toward lower z.
    /// </summary>
    public float friendStartZ;

    /// <summary>
    /// FightEnd sets endlessFightOver only for a win when instanceType is 4, and fightOver in every
    /// other case, so exactly one of the two becomes true at the end.
    /// </summary>
    public bool fightOver;
    public bool endlessFightOver;

    /// <summary>
    /// Gates UpdateCamera completely; FightEnd sets it so the camera can frame the end and send the
    /// result, and ClearData clears it.
    /// </summary>
    public bool cameraRepositionNow;

    /// <summary>
    /// Row key into the Instance or EndlessTask table read by GetAttScale.
    /// </summary>
    int instanceId;
    /// <summary>
    /// fightTime counts down in scaled seconds; oldFightTime holds its value from the start of the
    /// frame so Update can detect crossings of fightTimeMax and zero.
    /// </summary>
    float fightTime;
    float oldFightTime;
    public bool autoFight = true;
    /// <summary>
    /// Next per-fight entity id; each placed or spawned entry takes the current value and then
    /// increments it, starting from 1 after ClearData.
    /// </summary>
    int entityId = 1;

    /// <summary>
    /// friendInfo and enemyInfo keep the caller's arrays; this class writes entityId, x, z and
    /// deadShip into their objects.
    /// </summary>
    SimpleJson.JsonArray friendInfo;
    SimpleJson.JsonArray enemyInfo;
    /// <summary>
    /// Enemy entries beyond the first five wait here; HeroDead or tutorial step 14 brings them onto
    /// the field.
    /// </summary>
    SimpleJson.JsonArray substituteEnemyInfo = new SimpleJson.JsonArray();

    /// <summary>
    /// -1 until the first UpdateHP call; the timeout decision in Update compares these two totals.
    /// </summary>
    float friendTotalHP = -1;
    float enemyTotalHP = -1;

    /// <summary>
    /// Set by InitFakeFight; Update clears it after releasing the temporary lists, so the release
    /// happens once.
    /// </summary>
    bool isFake;
    /// <summary>
    /// False until CheckReady sees every expected entity; until then Update runs nothing else.
    /// </summary>
    bool checkOver;

    /// <summary>
    /// A large value that CheckReady cannot match until EnterBattleField stores the real entry
    /// count.
    /// </summary>
    int totalCount = 9999;

    /// <summary>
    /// HeroArrival fills this; after a normal fight end, UpdateCamera waits until it holds as many
    /// entries as liveFriends.
    /// </summary>
    List<Entity> arrivalFriends = new List<Entity>();

    /// <summary>
    /// A value too large to reach in practice, so no pause happens until PauseDelay sets a real
    /// countdown and callback.
    /// </summary>
    float pauseCountdown = 99999;
    ResManager.voidDelegate pauseCallback;

    /// <summary>
    /// Vector3.zero means no target yet, and UpdateCamera does not move the camera while it is
    /// zero.
    /// </summary>
    Vector3 cameraTargetPosition = Vector3.zero;
    /// <summary>
    /// SmoothDamp velocity state; it must persist between frames, so it lives in a field and
    /// ClearData zeroes it.
    /// </summary>
    public Vector3 cameraMoveVec = Vector3.zero;
    Vector3 cameraRotateVec = Vector3.zero;

    /// <summary>
    /// When true, UpdateNewUserStep polls conditions for the current tutorial step each frame.
    /// </summary>
    public bool newUserCheckUpdate;

    /// <summary>
    /// Created fresh by StartFight and set to null by ClearData; FightEnd and UpdateCamera expect
    /// it to exist.
    /// </summary>
    FightResult fightResult;

    /// <summary>
    /// 4 selects the EndlessTask table in GetAttScale and the endless win handling in FightEnd and
    /// UpdateCamera.
    /// </summary>
    int instanceType;

    /// <summary>
    /// Set once per fight by StartFight from GetAttScale.
    /// </summary>
    public float instancePowerCoefficient = 1;

    void Start()
    {
    }

    /// <summary>
    /// Builds two scripted groups for a fake opening: entries are placed at the normal slots but
    /// friends 20 units further back and enemies 20 units further forward, and their entities go
    /// into tempFriendList and tempEnemyList instead of the live lists. Update moves them into the
    /// live lists later. Positions are read back by each entry's index in its array, so the key "i"
    /// matches the i-th array element.
    /// </summary>
    public void InitFakeFight(SimpleJson.JsonArray tempHeroArray, SimpleJson.JsonArray tempEnemyArray)
    {
        isFake = true;

        #region 我方
        List<float> shipLocationArr = new List<float>();
        for (int i = 0; i < tempHeroArray.Count; i++)
        {
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)tempHeroArray[i];
            // Only Hero entries give a location value and a model; the z offset below is applied
            // to every entry.
            if (objInfo.TryGet("entityType").ToString() == "Hero")
            {
                int sId = Convert.ToInt32(objInfo.TryGet("shipId"));
                float x = Singleton<StaticDataManager>.Instance.GetFloat("Ship", sId, "shipLocationType");
                shipLocationArr.Add(x);
            }
        }
        SimpleJson.JsonObject startPosJson = CalculateStartPos(shipLocationArr.ToArray(), "Friend");
        for (int i = 0; i < tempHeroArray.Count; i++)
        {
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)tempHeroArray[i];
            objInfo.TrySet("entityId", entityId);
            objInfo.TrySet("x", startPosJson.TryGet(i.ToString(), "x"));
            // Friendly z decreases away from the enemy, so subtracting 20 places the ship farther
            // back. Example: slot z -2.5 becomes -22.5.
            objInfo.TrySet("z", Convert.ToSingle(startPosJson.TryGet(i.ToString(), "z")) - 20);
            entityId++;
            if (objInfo.TryGet("entityType").ToString() == "Hero")
            {
                ResManager.goDelegate d = delegate (GameObject go)
                {
                    Entity hero = go.GetComponent<Hero>();
                    if (hero == null)
                    {
                        hero = go.AddComponent<Hero>();
                    }
                    hero.Init(objInfo);
                    tempFriendList.Add(hero);
                    //添加阴影
                    GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                    Util.AddChild(go, shadow);
                    shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                    shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                };
                // d receives the model's GameObject, attaches or reuses the Hero component,
                // initialises it with this entry and gives it a flattened shadow child.
                SceneSingleton<ModelManager>.Instance.CreateHeroModel(objInfo.TryGet("shipId"), d, false, string.Empty);
            }
        }
        #endregion

        #region 敌方
        List<float> shipLocationArr1 = new List<float>();
        for (int i = 0; i < tempEnemyArray.Count; i++)
        {
            // Every enemy entry here is treated as a Monster, with no entityType check, and its
            // location comes from the Monster table.
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)tempEnemyArray[i];
            {
                int sId = Convert.ToInt32(objInfo.TryGet("shipId"));
                string shipLocationType = Singleton<StaticDataManager>.Instance.GetString("Monster", sId, "shipLocationType");
                // A value such as "200~400" is a range; a random float in it is drawn, so the same
                // monster can land in a different row on each fight.
                if (shipLocationType.Contains("~"))
                {
                    float minLocation = float.Parse(shipLocationType.Split('~')[0]);
                    float maxLocation = float.Parse(shipLocationType.Split('~')[1]);
                    float locationType = Random.Range(minLocation, maxLocation);
                    shipLocationArr1.Add(locationType);
                }
                else
                {
                    shipLocationArr1.Add(float.Parse(shipLocationType));
                }
            }
        }
        SimpleJson.JsonObject startPosJson1 = CalculateStartPos(shipLocationArr1.ToArray(), "Enemy");
        for (int i = 0; i < tempEnemyArray.Count; i++)
        {
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)tempEnemyArray[i];
            objInfo.TrySet("entityId", entityId);
            objInfo.TrySet("x", startPosJson1.TryGet(i.ToString(), "x"));
            // Enemy z grows away from the friendly side, so adding 20 places the ship farther out.
            // Example: slot z 40.5 becomes 60.5.
            objInfo.TrySet("z", Convert.ToSingle(startPosJson1.TryGet(i.ToString(), "z")) + 20);
            entityId++;
            {
                ResManager.goDelegate d = delegate (GameObject go)
                {
                    Entity hero = go.GetComponent<Monster>();
                    if (hero == null)
                    {
                        hero = go.AddComponent<Monster>();
                    }
                    hero.Init(objInfo);
                    tempEnemyList.Add(hero);
                    //添加阴影
                    GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                    Util.AddChild(go, shadow);
                    shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                    shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                };
                SceneSingleton<ModelManager>.Instance.CreateMonsterModel(objInfo.TryGet("shipId"), d, false);
            }
        }
        #endregion
    }

    /// <summary>
    /// Turns one location value per ship into an {x, z} slot, keyed by the ship's array index as a
    /// string. Values under 300 form the front row, 300 to under 600 the middle row, the rest the
    /// back row. Each row is sorted by value, and its k-th ship takes the column
    /// pointArr[posList.IndexOf(k)]. z is startZ plus value / 100 in the side's direction, after
    /// empty lower rows are skipped. A row can hold at most five ships, because posList has five
    /// entries.
    /// </summary>
    SimpleJson.JsonObject CalculateStartPos(float[] shipLocationArr, string type)
    {
        SimpleJson.JsonObject startPosJson = new SimpleJson.JsonObject();
        List<string> shipLocationArr1 = new List<string>();
        List<string> shipLocationArr2 = new List<string>();
        List<string> shipLocationArr3 = new List<string>();
        for (int i = 0; i < shipLocationArr.Length; i++)
        {
            if (shipLocationArr[i] < 300)
            {
                // Packing "index$value" keeps each ship's original index attached through the
                // sort.
                shipLocationArr1.Add(i + "$" + shipLocationArr[i]);
            }
            else if (shipLocationArr[i] >= 300 && shipLocationArr[i] < 600)
            {
                shipLocationArr2.Add(i + "$" + shipLocationArr[i]);
            }
            else
            {
                shipLocationArr3.Add(i + "$" + shipLocationArr[i]);
            }
        }
        shipLocationArr1 = BubbleSort(shipLocationArr1);
        shipLocationArr2 = BubbleSort(shipLocationArr2);
        shipLocationArr3 = BubbleSort(shipLocationArr3);


        // IndexOf maps sort rank to column: rank 0 goes to column 2 (centre), rank 1 to column 0,
        // rank 2 to column 4, rank 3 to column 1 and rank 4 to column 3. For friends this gives x
        // 0, -3.2, 3.2, -1.6, 1.6.
        List<int> posList1 = new List<int> { 1, 3, 0, 4, 2 };
        List<int> posList2 = new List<int> { 1, 3, 0, 4, 2 };
        List<int> posList3 = new List<int> { 1, 3, 0, 4, 2 };

        //不用改变的点，用来改变计算起始Z坐标的
        float offsetValue = 1.6f;
        float[] pointArr = new float[] { -2 * offsetValue, -1 * offsetValue, 0, 1 * offsetValue, 2 * offsetValue };
        float startZ = friendStartZ;
        int zValue = -1;
        if (type == "Enemy")
        {
            // Enemies use mirrored columns, start from enemyStartZ and move toward higher z, so
            // rank 1 sits at x 3.2 instead of -3.2.
            pointArr = new float[] { 2 * offsetValue, 1 * offsetValue, 0, -1 * offsetValue, -2 * offsetValue };
            startZ = enemyStartZ;
            zValue = 1;
        }

        for (int i = 0; i < shipLocationArr1.Count; i++)
        {
            int posIndex = int.Parse(shipLocationArr1[i].Split('$')[0]);
            float zDis = float.Parse(shipLocationArr1[i].Split('$')[1]);
            SimpleJson.JsonObject posJson = new SimpleJson.JsonObject();
            posJson.TrySet("x", pointArr[posList1.IndexOf(i)]);
            // Example: a friend with value 250 gets z = friendStartZ - 2.5; an enemy with value
            // 250 gets 38 + 2.5 = 40.5 with the default enemyStartZ.
            posJson.TrySet("z", startZ + (zDis / 100) * zValue);
            startPosJson.TrySet(posIndex.ToString(), posJson);
        }
        for (int i = 0; i < shipLocationArr2.Count; i++)
        {
            int posIndex = int.Parse(shipLocationArr2[i].Split('$')[0]);
            float zDis = float.Parse(shipLocationArr2[i].Split('$')[1]);
            // Example: with no front-row ships, a middle value of 450 becomes 150, so the ship
            // sits 1.5 units from startZ instead of 4.5.
            if (shipLocationArr1.Count == 0)
            {
                //shipLocationArr1这个数组里若没有数据，则要把大于300的点归为小于三百的点
                zDis = zDis - 300;
            }
            SimpleJson.JsonObject posJson = new SimpleJson.JsonObject();
            posJson.TrySet("x", pointArr[posList2.IndexOf(i)]);
            posJson.TrySet("z", startZ + (zDis / 100) * zValue);
            startPosJson.TrySet(posIndex.ToString(), posJson);
        }
        for (int i = 0; i < shipLocationArr3.Count; i++)
        {
            int posIndex = int.Parse(shipLocationArr3[i].Split('$')[0]);
            float zDis = float.Parse(shipLocationArr3[i].Split('$')[1]);
            if (shipLocationArr1.Count == 0)
            {
                //shipLocationArr1这个数组里若没有数据，则要把大于300的点归为小于三百的点
                zDis = zDis - 300;
            }
            // Combined with the front-row check, a back value of 700 with both lower rows empty
            // becomes 100, a distance of 1 unit.
            if (shipLocationArr2.Count == 0)
            {
                //shipLocationArr2这个数组里若没有数据，则要把该点再前移300
                zDis = zDis - 300;
            }
            SimpleJson.JsonObject posJson = new SimpleJson.JsonObject();
            posJson.TrySet("x", pointArr[posList3.IndexOf(i)]);
            posJson.TrySet("z", startZ + (zDis / 100) * zValue);
            startPosJson.TrySet(posIndex.ToString(), posJson);
        }
        Debug.Log("posJson:" + startPosJson);
        return startPosJson;
    }

    //数组冒泡排序
    List<string> BubbleSort(List<string> arr)
    {
        if (arr.Count <= 1)
        { //如果小于等于1，那么无需排列,原样返回
            return arr;
        }
        // Sorts the list in place by the number after '$', ascending, by comparing each slot with
        // every later slot and swapping when the earlier value is larger. Example:
        // ["0$450","1$320","2$500"] becomes ["1$320","0$450","2$500"]. Equal values are not
        // guaranteed to keep their order. The same list object is returned.
        for (int i = 0; i < arr.Count - 1; i++)
        {
            for (int j = i + 1; j < arr.Count; j++)
            {
                float x = float.Parse(arr[i].Split('$')[1]);
                float y = float.Parse(arr[j].Split('$')[1]);
                if (x > y)
                {//交换两数位置
                    string temp = arr[i];
                    arr[i] = arr[j];
                    arr[j] = temp;
                }
            }
        }
        return arr;
    }

    /// <summary>
    /// Order matters here: instanceId and instanceType must be stored before GetAttScale reads
    /// them. The stored arrays are modified later by EnterBattleField and HeroDead.
    /// </summary>
    public void StartFight(int insId, SimpleJson.JsonArray friendHeroArray, SimpleJson.JsonArray enemyHeroArray, float timeLimit, int iType)
    {
        fightResult = new FightResult();

        instanceId = insId;
        friendInfo = friendHeroArray;
        enemyInfo = enemyHeroArray;
        // fightTime starts equal to fightTimeMax, so the clock shows the full limit until
        // CheckReady resets it and the first tick falls below it.
        fightTime = fightTimeMax = timeLimit;
        instanceType = iType;
        instancePowerCoefficient = GetAttScale();

        ResManager.goDelegate d = delegate (GameObject go)
        {
            GameObject bg = (GameObject)GameObject.Instantiate(go);
            bg.transform.parent = transform;
            bg.transform.localPosition = new Vector3(-20, 0, -10);
        };

        int r = Random.Range(1, 3);

        // Every ship callback instantiates GetUnit("Shadow"), so the Shadow unit is requested
        // before EnterBattleField creates any model.
        Singleton<UnitManager>.Instance.LoadUnit("Shadow", null);
        Singleton<ResManager>.Instance.BeginLoad(true);

        EnterBattleField();
    }

    /// <summary>
    /// Clears the live and dead lists, places all friendly entries and the first five enemy
    /// entries, and requests their models; enemy entries from index 5 on become reserves. It sets
    /// totalCount for CheckReady, and then tells the entities already added to go to Ready.
    /// </summary>
    public void EnterBattleField()
    {
        liveFriends.Clear();
        liveEnemies.Clear();
        deadEntities.Clear();

        //出生点计算
        List<float> shipLocationArr = new List<float>();
        // Only friendly Hero entries add a location value, but slots are looked up by each entry's
        // index below.
        for (int i = 0; i < friendInfo.Count; i++)
        {
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)friendInfo[i];
            if (objInfo.TryGet("entityType").ToString() == "Hero")
            {
                int sId = Convert.ToInt32(objInfo.TryGet("shipId"));
                float x = Singleton<StaticDataManager>.Instance.GetFloat("Ship", sId, "shipLocationType");
                shipLocationArr.Add(x);
            }
        }
        SimpleJson.JsonObject startPosJson = CalculateStartPos(shipLocationArr.ToArray(), "Friend");
        for (int i = 0; i < friendInfo.Count; i++)
        {
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)friendInfo[i];
            objInfo.TrySet("entityId", entityId);
            objInfo.TrySet("x", startPosJson.TryGet(i.ToString(), "x"));
            objInfo.TrySet("z", startPosJson.TryGet(i.ToString(), "z"));
            entityId++;
            if (objInfo.TryGet("entityType").ToString() == "Hero")
            {
                ResManager.goDelegate d = delegate (GameObject go)
                {
                    Entity hero = go.GetComponent<Hero>();
                    if (hero == null)
                    {
                        hero = go.AddComponent<Hero>();
                    }
                    hero.Init(objInfo);
                    liveFriends.Add(hero);
                    //添加阴影
                    GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                    Util.AddChild(go, shadow);
                    shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                    shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                };
                SceneSingleton<ModelManager>.Instance.CreateHeroModel(objInfo.TryGet("shipId"), d, false, string.Empty);
            }
        }

        List<float> shipLocationArr1 = new List<float>();
        for (int i = 0; i < enemyInfo.Count; i++)
        {
            // Only the first five enemies get slots, which keeps CalculateStartPos within its five
            // columns per row.
            if (i >= 5)
            {
                continue;
            }
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)enemyInfo[i];
            if (objInfo.TryGet("entityType").ToString() == "Hero")
            {
                int sId = Convert.ToInt32(objInfo.TryGet("shipId"));
                float x = Singleton<StaticDataManager>.Instance.GetFloat("Ship", sId, "shipLocationType");
                shipLocationArr1.Add(x);
            }
            else if (objInfo.TryGet("entityType").ToString() == "Monster")
            {
                int sId = Convert.ToInt32(objInfo.TryGet("shipId"));
                string shipLocationType = Singleton<StaticDataManager>.Instance.GetString("Monster", sId, "shipLocationType");
                if (shipLocationType.Contains("~"))
                {
                    float minLocation = float.Parse(shipLocationType.Split('~')[0]);
                    float maxLocation = float.Parse(shipLocationType.Split('~')[1]);
                    float locationType = Random.Range(minLocation, maxLocation);
                    shipLocationArr1.Add(locationType);
                }
                else
                {
                    shipLocationArr1.Add(float.Parse(shipLocationType));
                }
            }
        }
        // Counts down as enemy models finish loading; UsePassiveSkill runs after the last of up to
        // five enemies is live.
        int eCount = Mathf.Min(enemyInfo.Count, 5);
        SimpleJson.JsonObject startPosJson1 = CalculateStartPos(shipLocationArr1.ToArray(), "Enemy");
        // Enemies at indices 0 to 4 are placed now; the rest are stored as reserves without an
        // entityId or position.
        for (int i = 0; i < enemyInfo.Count; i++)
        {
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)enemyInfo[i];
            if (i < 5)
            {
                objInfo.TrySet("entityId", entityId);
                objInfo.TrySet("x", startPosJson1.TryGet(i.ToString(), "x"));
                objInfo.TrySet("z", startPosJson1.TryGet(i.ToString(), "z"));
                entityId++;
                if (objInfo.TryGet("entityType").ToString() == "Hero")
                {
                    ResManager.goDelegate d = delegate (GameObject go)
                    {
                        Entity hero = go.GetComponent<Hero>();
                        if (hero == null)
                        {
                            hero = go.AddComponent<Hero>();
                        }
                        hero.Init(objInfo);
                        liveEnemies.Add(hero);
                        //添加阴影
                        GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                        Util.AddChild(go, shadow);
                        shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                        shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                        // This runs once for each enemy whose model finishes, so the last of the
                        // first five to finish triggers UsePassiveSkill.
                        eCount--;
                        if (eCount == 0)
                        {
                            UsePassiveSkill();
                        }
                    };
                    SceneSingleton<ModelManager>.Instance.CreateHeroModel(objInfo.TryGet("shipId"), d, false, string.Empty);
                }
                else if (objInfo.TryGet("entityType").ToString() == "Monster")
                {
                    ResManager.goDelegate d = delegate (GameObject go)
                    {
                        Entity hero = go.GetComponent<Monster>();
                        if (hero == null)
                        {
                            hero = go.AddComponent<Monster>();
                        }
                        hero.Init(objInfo);
                        liveEnemies.Add(hero);
                        //添加阴影
                        GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                        Util.AddChild(go, shadow);
                        shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                        shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                        eCount--;
                        if (eCount == 0)
                        {
                            UsePassiveSkill();
                        }
                    };
                    SceneSingleton<ModelManager>.Instance.CreateMonsterModel(objInfo.TryGet("shipId"), d, false);
                }
            }
            else
            {
                substituteEnemyInfo.Add(objInfo);
            }
        }
        // Starts loading the queued requests in one go, after every model request has been made.
        Singleton<ResManager>.Instance.BeginLoad(true);

        // Example: 4 friends and 7 enemies give 11; CheckReady passes when 4 live friends, 5 live
        // enemies and 2 reserves are counted.
        totalCount = friendInfo.Count + enemyInfo.Count;

        // At this point this reaches only entities whose callbacks have already run.
        SetAllState("Ready");
    }

    void UsePassiveSkill()
    {
        // Casts nothing: Hero and Monster put their passives in startSkills, and each unit casts
        // them once through Entity.UseStartSkill.
    }

    /// <summary>
    /// Places a batch of enemies in a fresh formation with the same slot rules as EnterBattleField,
    /// but without the five-ship cap. It sets each one to Normal as soon as its model exists, so it
    /// joins a running fight. Tutorial step 14 uses it for the reserves.
    /// </summary>
    void EnemyEnterBattleField(SimpleJson.JsonArray infoArray)
    {
        //出生点计算
        List<float> shipLocationArr = new List<float>();
        for (int i = 0; i < infoArray.Count; i++)
        {
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)infoArray[i];
            if (objInfo.TryGet("entityType").ToString() == "Hero")
            {
                int sId = Convert.ToInt32(objInfo.TryGet("shipId"));
                float x = Singleton<StaticDataManager>.Instance.GetFloat("Ship", sId, "shipLocationType");
                shipLocationArr.Add(x);
            }
            else if (objInfo.TryGet("entityType").ToString() == "Monster")
            {
                int sId = Convert.ToInt32(objInfo.TryGet("shipId"));
                string shipLocationType = Singleton<StaticDataManager>.Instance.GetString("Monster", sId, "shipLocationType");
                if (shipLocationType.Contains("~"))
                {
                    float minLocation = float.Parse(shipLocationType.Split('~')[0]);
                    float maxLocation = float.Parse(shipLocationType.Split('~')[1]);
                    float locationType = Random.Range(minLocation, maxLocation);
                    shipLocationArr.Add(locationType);
                }
                else
                {
                    shipLocationArr.Add(float.Parse(shipLocationType));
                }
            }
        }

        SimpleJson.JsonObject startPosJson = CalculateStartPos(shipLocationArr.ToArray(), "Enemy");
        for (int i = 0; i < infoArray.Count; i++)
        {
            SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)infoArray[i];
            objInfo.TrySet("entityId", entityId);
            objInfo.TrySet("x", startPosJson.TryGet(i.ToString(), "x"));
            objInfo.TrySet("z", startPosJson.TryGet(i.ToString(), "z"));
            entityId++;
            if (objInfo.TryGet("entityType").ToString() == "Hero")
            {
                ResManager.goDelegate d = delegate (GameObject go)
                {
                    Entity hero = go.GetComponent<Hero>();
                    if (hero == null)
                    {
                        hero = go.AddComponent<Hero>();
                    }
                    hero.Init(objInfo);
                    hero.SetState("Normal");
                    liveEnemies.Add(hero);
                    //添加阴影
                    GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                    Util.AddChild(go, shadow);
                    shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                    shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                };
                SceneSingleton<ModelManager>.Instance.CreateHeroModel(objInfo.TryGet("shipId"), d, false, string.Empty);
            }
            else if (objInfo.TryGet("entityType").ToString() == "Monster")
            {
                ResManager.goDelegate d = delegate (GameObject go)
                {
                    Entity hero = go.GetComponent<Monster>();
                    if (hero == null)
                    {
                        hero = go.AddComponent<Monster>();
                    }
                    hero.Init(objInfo);
                    hero.SetState("Normal");
                    liveEnemies.Add(hero);
                    //添加阴影
                    GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                    Util.AddChild(go, shadow);
                    shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                    shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                };
                SceneSingleton<ModelManager>.Instance.CreateMonsterModel(objInfo.TryGet("shipId"), d, false);
            }
        }
        Singleton<ResManager>.Instance.BeginLoad(true);
    }

    /// <summary>
    /// Outside the tutorial (step 999) the skill always goes through; during the tutorial it goes
    /// through only while UIManager has a NewUserUI. At steps 4, 6, 8, 10 and 15 the skill is
    /// forced, time resumes, the prompt closes and the next step is scheduled. The hero is then
    /// found by Entity.id, the value FightEnd reports as shipId, not the per-fight entityId; the
    /// first match casts.
    /// </summary>
    public void UsePowerSkill(int heroId, bool force = false)
    {
        bool doIt = newUserStep == 999; //用户刚刚通过新手引导
        if (!doIt && Singleton<UIManager>.Instance.NewUserUI != null)
        {
            doIt = true;
        }
        if (!doIt)
        {
            return;
        }
        if (newUserStep == 4)
        {
            force = true;
            Time.timeScale = 1;
            Singleton<UIManager>.Instance.CloseUI("NewUserUI", true);
            // Step 4 goes on to 12 after 2 s, while 6, 8 and 10 chain 6→8→10→12; step 15 below
            // switches to polling for step 17.
            SetNewUserStep(12, 2);
        }
        else if (newUserStep == 6)
        {
            force = true;
            Time.timeScale = 1;
            Singleton<UIManager>.Instance.CloseUI("NewUserUI", true);
            SetNewUserStep(8, 2);
        }
        else if (newUserStep == 8)
        {
            force = true;
            Time.timeScale = 1;
            Singleton<UIManager>.Instance.CloseUI("NewUserUI", true);
            SetNewUserStep(10, 2);
        }
        else if (newUserStep == 10)
        {
            force = true;
            Time.timeScale = 1;
            Singleton<UIManager>.Instance.CloseUI("NewUserUI", true);
            SetNewUserStep(12, 2);
        }
        else if (newUserStep == 15)
        {
            force = true;
            Time.timeScale = 1;
            Singleton<UIManager>.Instance.CloseUI("NewUserUI", true);
            SetNewUserStep(17, -1);
        }
        for (int i = 0; i < liveFriends.Count; i++)
        {
            if (liveFriends[i].id == heroId)
            {
                liveFriends[i].UsePowerSkill(force);
                break;
            }
        }
    }

    /// <summary>
    /// Order per frame: readiness gate, camera, clock and HP, start and timeout checks, pause
    /// countdown, tutorial polling, then fake-fight release.
    /// </summary>
    void Update()
    {
        if (!checkOver)
        {
            CheckReady();
            return;
        }
        UpdateCamera();
        oldFightTime = fightTime;
        if (fightTime > 0)
        {
            fightTime -= Time.deltaTime;
            UpdateHP();
        }
        // True only on the first running frame: CheckReady set fightTime to fightTimeMax, so
        // oldFightTime equals it once. Example: limit 90 and a 0.02 s frame give 90 → 89.98, which
        // switches everyone to Normal.
        if (fightTime < fightTimeMax && oldFightTime >= fightTimeMax)
        {
            SetAllState("Normal");
        }
        // Timeout fires once, on the frame the clock crosses zero, unless the fight has already
        // ended; the side with more total remaining life wins, and a tie goes to the enemy.
        if (fightTime <= 0 && oldFightTime > 0 && !fightOver && !endlessFightOver)
        {
            // Totals come from UpdateHP, which ran earlier in this same frame.
            bool win = friendTotalHP > enemyTotalHP;
            SetAllState("Ready");
            FightEnd(win, "Timeout");
        }

        // Time.deltaTime is 0 while timeScale is 0, so this countdown only runs while the game
        // runs. When it fires, it pauses the game, puts the countdown back out of reach and calls
        // the callback once; PauseDelay must have supplied that callback.
        pauseCountdown -= Time.deltaTime;
        if (pauseCountdown <= 0)
        {
            Time.timeScale = 0;
            pauseCountdown = 999999;
            pauseCallback();
            pauseCallback = null;
        }

        UpdateNewUserStep();

        // Releases the fake groups once the first live enemy drops below half its maxLife. The
        // released entities are flagged isfake, which keeps them out of FightEnd's result, and
        // they start moving. A dialogue (script id 2002) then pauses the game until its callback
        // restores GameData.timeScale.
        if (isFake)
        {
            if (liveEnemies.Count == 0)
            {
                return;
            }
            if (liveEnemies[0].life < liveEnemies[0].maxLife / 2)
            {
                for (int i = 0; i < tempEnemyList.Count; i++)
                {
                    tempEnemyList[i].isfake = true;
                    liveEnemies.Add(tempEnemyList[i]);
                    tempEnemyList[i].SetState("Move");
                }
                for (int i = 0; i < tempFriendList.Count; i++)
                {
                    tempFriendList[i].isfake = true;
                    liveFriends.Add(tempFriendList[i]);
                    tempFriendList[i].SetState("Move");
                }
                isFake = false;
                ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
                {
                    Time.timeScale = 0;
                    ScriptComponent c = go.GetComponent<ScriptComponent>();
                    ResManager.voidDelegate callback = delegate ()
                    {
                        Time.timeScale = GameData.timeScale;
                    };
                    c.CallScorpioScriptFunction("Init", 2002, callback);
                };
                Singleton<UIManager>.Instance.Push("DialogueUI", d);
            }
        }
    }

    /// <summary>
    /// During the fight the target follows the average z of all live ships minus 1, and the camera
    /// is never pulled back: z only rises to that average. The target changes only when no ship is
    /// in Move state, or after an endless win. After a normal end the camera moves to the ships'
    /// average z, waits for every friend to arrive, and once within 0.1 units sends the result.
    /// </summary>
    void UpdateCamera()
    {
        if (!cameraRepositionNow)
        {
            return;
        }
        if (GameData.cameraMain == null)
        {
            return;
        }
        if (!fightOver)
        {
            bool stop = true;
            float zSum = 0;
            for (int i = 0; i < liveFriends.Count; i++)
            {
                zSum += liveFriends[i].transform.position.z;
                if (liveFriends[i].state == "Move")
                {
                    stop = false;
                }
            }
            for (int i = 0; i < liveEnemies.Count; i++)
            {
                zSum += liveEnemies[i].transform.position.z;
                if (liveEnemies[i].state == "Move")
                {
                    stop = false;
                }
            }
            float shipCount = liveFriends.Count + liveEnemies.Count;
            zSum = zSum / shipCount;
            // Example: ships at z 0, 2, 4 and 38 average 11, so the camera is not allowed behind z
            // 10.
            zSum -= 1.0f;
            Vector3 currCamPos = GameData.cameraMain.transform.parent.position;
            if (currCamPos.z < zSum)
            {
                currCamPos.z = zSum;
            }

            if (!stop && !endlessFightOver)
            {
                return;
            }
            currCamPos.x = 0.0f;
            cameraTargetPosition = currCamPos;
        }
        else
        {
            float avgZ = 0;
            for (int i = 0; i < liveFriends.Count; i++)
            {
                avgZ += liveFriends[i].transform.position.z;
            }
            for (int i = 0; i < liveEnemies.Count; i++)
            {
                avgZ += liveEnemies[i].transform.position.z;
            }
            avgZ = avgZ / (liveFriends.Count + liveEnemies.Count);
            // With no ship left on the field the camera keeps FightEnd's target.
            if (GameData.cameraMain && liveFriends.Count + liveEnemies.Count > 0)
            {
                Vector3 currCamPos1 = GameData.cameraMain.transform.parent.position;
                currCamPos1.z = avgZ;
                currCamPos1.y = -2.5f;
                cameraTargetPosition = currCamPos1;
            }
        }

        // After a normal end, the camera stays put until HeroArrival has been called for each
        // remaining friend.
        if (fightOver && arrivalFriends.Count < liveFriends.Count && !endlessFightOver)
        {
            return;
        }
        if (cameraTargetPosition == Vector3.zero)
        {
            return;
        }
        if (!GameData.cameraMain)
        {
            return;
        }
        // After an endless win this branch runs every call, so the result is sent at once and the
        // camera does not move. postOver makes sure the result is sent only once; a normal end
        // waits 1 s. Invoke finds SendFightResult by name, so the method must keep that name.
        if (Vector3.Distance(GameData.cameraMain.transform.parent.position, cameraTargetPosition) < 0.1f || (endlessFightOver))
        {
            if (fightOver || endlessFightOver)
            {
                if (!fightResult.postOver)
                {
                    fightResult.postOver = true;
                    if (endlessFightOver)
                    {
                        SendFightResult();
                    }
                    else
                    {
                        Invoke("SendFightResult", 1f);
                    }
                }
            }
            return;
        }
        // While returning after a normal end, the camera rig rotates toward (45, 360, 0) and the
        // field of view moves 0.5 per frame toward 70. Example: from 60 this takes 20 frames.
        if (fightOver)
        {
            GameData.cameraMain.transform.parent.eulerAngles = Vector3.SmoothDamp(GameData.cameraMain.transform.parent.eulerAngles, new Vector3(45, 360, 0), ref cameraRotateVec, 1f);
            if (GameData.cameraMain.fieldOfView > 70)
            {
                GameData.cameraMain.fieldOfView -= 0.5f;
            }
            else if (GameData.cameraMain.fieldOfView < 70)
            {
                GameData.cameraMain.fieldOfView += 0.5f;
            }
        }
        // SmoothDamp with a smooth time of 1 s; cameraMoveVec carries its velocity between frames.
        GameData.cameraMain.transform.parent.position = Vector3.SmoothDamp(GameData.cameraMain.transform.parent.position, cameraTargetPosition, ref cameraMoveVec, 1f);
    }

    /// <summary>
    /// Polled each frame only while a tutorial step is active and polling is on. Step 4 waits for
    /// the first friend's power to be full and then runs the step 1 s later with polling off. Step
    /// 18 runs as soon as no live friend has id 1004.
    /// </summary>
    void UpdateNewUserStep()
    {
        if (newUserStep == 999)
        {
            return;
        }
        if (!newUserCheckUpdate)
        {
            return;
        }
        if (newUserStep == 4)
        {
            if (liveFriends.Count > 0 && liveFriends[0].power >= liveFriends[0].maxPower)
            {
                newUserCheckUpdate = false;
                Invoke("DoNewUserStep", 1);
            }
        }
        else if (newUserStep == 18)
        {
            bool check = true;
            for (int i = 0; i < liveFriends.Count; i++)
            {
                if (liveFriends[i].id == 1004)
                {
                    check = false;
                    break;
                }
            }
            if (check)
            {
                DoNewUserStep();
            }
        }
    }

    /// <summary>
    /// doTime picks how the step starts: above 0 runs DoNewUserStep after that many seconds, 0 runs
    /// it now, and -1 turns on polling in UpdateNewUserStep. Any other negative value only stores
    /// the step. Example: SetNewUserStep(12, 2) shows dialogue 1006 two seconds later.
    /// </summary>
    public void SetNewUserStep(int step, float doTime)
    {
        newUserStep = step;
        if (doTime > 0)
        {
            newUserCheckUpdate = false;
            Invoke("DoNewUserStep", doTime);
        }
        else if (doTime == 0)
        {
            newUserCheckUpdate = false;
            DoNewUserStep();
        }
        else if (doTime == -1)
        {
            newUserCheckUpdate = true;
        }
    }

    /// <summary>
    /// Each branch pushes DialogueUI, pauses time while dialogue script Init runs with a fixed id,
    /// and in the callback resumes time and advances the tutorial. Steps 6, 8, 10 and 15 show a
    /// NewUserUI prompt at a fixed screen position and leave time at 0; UsePowerSkill's branch for
    /// that step sets it back to 1. Polling is turned off first so a polled condition cannot start
    /// the same step twice.
    /// </summary>
    public void DoNewUserStep()
    {
        newUserCheckUpdate = false;
        if (newUserStep == 1)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    // After the first dialogue the tutorial waits, by polling, for the first
                    // friend's power to fill.
                    SetNewUserStep(4, -1);
                };
                c.CallScorpioScriptFunction("Init", 1001, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 4)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    GameObject newUserUI = Singleton<UIManager>.Instance.CreateIcon("NewUserUI");
                    Time.timeScale = 0;
                    // newUserStep is still 4 here, so once the tutorial gate in UsePowerSkill
                    // passes it takes its step-4 branch: forced skill, time resumes, prompt closes
                    // and step 12 follows.
                    UsePowerSkill(1001);
                };
                c.CallScorpioScriptFunction("Init", 1002, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 6)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    GameObject newUserUI = Singleton<UIManager>.Instance.CreateIcon("NewUserUI");
                    Time.timeScale = 0;
                    ScriptComponent s = newUserUI.GetComponent<ScriptComponent>();
                    Vector3 p = new Vector3(-135, -510, 0);
                    s.CallScorpioScriptFunction("InitPosition", p);
                };
                c.CallScorpioScriptFunction("Init", 1003, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 8)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    GameObject newUserUI = Singleton<UIManager>.Instance.CreateIcon("NewUserUI");
                    Time.timeScale = 0;
                    ScriptComponent s = newUserUI.GetComponent<ScriptComponent>();
                    Vector3 p = new Vector3(0, -510, 0);
                    s.CallScorpioScriptFunction("InitPosition", p);
                };
                c.CallScorpioScriptFunction("Init", 1004, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 10)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    GameObject newUserUI = Singleton<UIManager>.Instance.CreateIcon("NewUserUI");
                    Time.timeScale = 0;
                    ScriptComponent s = newUserUI.GetComponent<ScriptComponent>();
                    Vector3 p = new Vector3(135, -510, 0);
                    s.CallScorpioScriptFunction("InitPosition", p);
                };
                c.CallScorpioScriptFunction("Init", 1005, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 12)
        {
            ResManager.comDelegate d = delegate (GameObject go1, Scorpio.ScriptObject com1)
            {
                Time.timeScale = 0;
                ScriptComponent c = go1.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    SetNewUserStep(14, 2);
                };
                c.CallScorpioScriptFunction("Init", 1006, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 14)
        {
            // The reserves enter all at once instead of one per enemy death, because HeroDead
            // returns before bringing in reserves while a tutorial is running.
            EnemyEnterBattleField(substituteEnemyInfo);
            substituteEnemyInfo.Clear();
            SetNewUserStep(20, -1);
        }
        else if (newUserStep == 15)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    GameObject newUserUI = Singleton<UIManager>.Instance.CreateIcon("NewUserUI");
                    Time.timeScale = 0;
                    ScriptComponent s = newUserUI.GetComponent<ScriptComponent>();
                    Vector3 p = new Vector3(270, -510, 0);
                    s.CallScorpioScriptFunction("InitPosition", p);
                };
                c.CallScorpioScriptFunction("Init", 1007, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 17)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    // If no live enemy has id 10008, nothing casts and the tutorial does not
                    // advance past this step; steps 18 and 20 behave the same with their ids.
                    for (int i = 0; i < liveEnemies.Count; i++)
                    {
                        if (liveEnemies[i].id == 10008)
                        {
                            liveEnemies[i].UsePowerSkill(true);
                            SetNewUserStep(18, 1);
                            break;
                        }
                    }
                };
                c.CallScorpioScriptFunction("Init", 1008, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 18)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    for (int i = 0; i < liveEnemies.Count; i++)
                    {
                        if (liveEnemies[i].id == 10009)
                        {
                            liveEnemies[i].UsePowerSkill(true);
                            SetNewUserStep(20, 2);
                            break;
                        }
                    }
                };
                c.CallScorpioScriptFunction("Init", 1009, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 20)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    for (int i = 0; i < liveEnemies.Count; i++)
                    {
                        if (liveEnemies[i].id == 10007)
                        {
                            liveEnemies[i].UsePowerSkill(true);
                            SetNewUserStep(21, 5);
                            break;
                        }
                    }
                };
                c.CallScorpioScriptFunction("Init", 1010, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
        else if (newUserStep == 21)
        {
            ResManager.comDelegate d = delegate (GameObject go, Scorpio.ScriptObject com)
            {
                Time.timeScale = 0;
                ScriptComponent c = go.GetComponent<ScriptComponent>();
                ResManager.voidDelegate callback = delegate ()
                {
                    Time.timeScale = 1;
                    for (int i = 0; i < liveFriends.Count; i++)
                    {
                        liveFriends[i].Flee();
                    }
                    // The friends flee, and 2 s later NewUserFightEnd leaves the battle scene
                    // without going through FightEnd.
                    Invoke("NewUserFightEnd", 2);
                };
                c.CallScorpioScriptFunction("Init", 1011, callback);
            };
            Singleton<UIManager>.Instance.Push("DialogueUI", d);
        }
    }

    /// <summary>
    /// Stores a step, a countdown in scaled seconds and the callback that Update calls when the
    /// countdown runs out, pausing the game at that moment.
    /// </summary>
    public void PauseDelay(int step, float time, ResManager.voidDelegate callback)
    {
        newUserStep = step;
        pauseCountdown = time;
        pauseCallback = callback;
    }

    /// <summary>
    /// Reaches only entities currently in the live lists; dead ones, reserves and ships whose
    /// models are still loading keep their state.
    /// </summary>
    public void SetAllState(string s)
    {
        for (int i = 0; i < liveFriends.Count; i++)
        {
            liveFriends[i].SetState(s);
        }
        for (int i = 0; i < liveEnemies.Count; i++)
        {
            liveEnemies[i].SetState(s);
        }
    }

    void CheckReady()
    {
        // Reserves count as present, so the fight can start without them. Resetting fightTime here
        // keeps loading time off the clock; once checkOver is true, only ClearData sets it back.
        int checkCount = liveEnemies.Count + liveFriends.Count + deadEntities.Count + substituteEnemyInfo.Count;
        if (checkCount == totalCount)
        {
            fightTime = fightTimeMax;
            checkOver = true;
            return;
        }
    }

    /// <summary>
    /// Rejects pos when it lies within twice the combined modelSize of any other ship in Attack
    /// state. Example: sizes 1 and 1.5 reject points closer than 5 units. Among friends, h's own
    /// mainTarget is ignored; among enemies it is not. Distances use localPosition, so pos must be
    /// in the same local space.
    /// </summary>
    public bool CheckVacantPos(Vector3 pos, Entity h)
    {
        for (int i = 0; i < liveFriends.Count; i++)
        {
            if (h == liveFriends[i])
            {
                continue;
            }
            if (h.mainTarget == liveFriends[i])
            {
                continue;
            }
            if (liveFriends[i].state != "Attack")
            {
                continue;
            }
            float dis = h.modelSize + liveFriends[i].modelSize;
            if (Vector3.Distance(pos, liveFriends[i].transform.localPosition) < dis * 2.0f)
            {
                return false;
            }
        }
        for (int i = 0; i < liveEnemies.Count; i++)
        {
            if (h == liveEnemies[i])
            {
                continue;
            }
            if (liveEnemies[i].state != "Attack")
            {
                continue;
            }
            float dis = h.modelSize + liveEnemies[i].modelSize;
            if (Vector3.Distance(pos, liveEnemies[i].transform.localPosition) < dis * 2.0f)
            {
                return false;
            }
        }
        return true;
    }

    public void HeroDead(Entity hero)
    {
        // Guarded so a second call for the same entity does not list it twice.
        if (!deadEntities.Contains(hero))
        {
            deadEntities.Add(hero);
        }

        if (liveFriends.Contains(hero))
        {
            liveFriends.Remove(hero);
        }
        bool subFlag = false;
        if (liveEnemies.Contains(hero))
        {
            liveEnemies.Remove(hero);
            // During the tutorial an enemy death only removes the enemy: no reserve spawns, no
            // tail is removed, no deadShip is marked and no win check runs.
            if (newUserStep != 999)
            {
                return;
            }
            // Outside the tutorial the oldest reserve takes the enemy's place at x 0 and z
            // enemyStartZ and starts in Normal. subFlag blocks the Win check below while its model
            // may still be loading, so an empty liveEnemies does not end the fight.
            if (substituteEnemyInfo.Count > 0)
            {
                subFlag = true;
                SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)substituteEnemyInfo[0];
                substituteEnemyInfo.RemoveAt(0);
                objInfo.TrySet("entityId", entityId);
                objInfo.TrySet("x", 0);
                objInfo.TrySet("z", enemyStartZ);
                entityId++;
                if (objInfo.TryGet("entityType").ToString() == "Hero")
                {
                    ResManager.goDelegate d = delegate (GameObject go)
                    {
                        Entity hero1 = go.GetComponent<Hero>();
                        if (hero1 == null)
                        {
                            hero1 = go.AddComponent<Hero>();
                        }
                        hero1.Init(objInfo);
                        hero1.SetState("Normal");
                        liveEnemies.Add(hero1);
                        //添加阴影
                        GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                        Util.AddChild(go, shadow);
                        shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                        shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                    };
                    SceneSingleton<ModelManager>.Instance.CreateHeroModel(objInfo.TryGet("shipId"), d, false, string.Empty);
                }
                else if (objInfo.TryGet("entityType").ToString() == "Monster")
                {
                    ResManager.goDelegate d = delegate (GameObject go)
                    {
                        Entity hero1 = go.GetComponent<Monster>();
                        if (hero1 == null)
                        {
                            hero1 = go.AddComponent<Monster>();
                        }
                        hero1.Init(objInfo);
                        hero1.SetState("Normal");
                        liveEnemies.Add(hero1);
                        //添加阴影
                        GameObject shadow = (GameObject)GameObject.Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                        Util.AddChild(go, shadow);
                        shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                        shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        shadow.transform.localPosition = new Vector3(0, 0.2f, 0);
                    };
                    SceneSingleton<ModelManager>.Instance.CreateMonsterModel(objInfo.TryGet("shipId"), d, false);
                }
            }
        }
        // The killer side's entities drop any tail pointing at the dead ship, and the matching
        // info entry is marked for the server result.
        if (hero.type == "Friend")
        {
            for (int i = 0; i < liveEnemies.Count; i++)
            {
                liveEnemies[i].RemoveTail(hero);
            }
            for (int j = 0; j < friendInfo.Count; j++)
            {
                SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)friendInfo[j];
                // Matched by entityId (reserves not yet entered have none), so only this ship's
                // entry is marked dead.
                if (Convert.ToString(objInfo.TryGet("entityId")) == hero.entityId.ToString())
                {
                    objInfo.TrySet("deadShip", 1);
                }
            }
        }
        else if (hero.type == "Enemy")
        {
            for (int i = 0; i < liveFriends.Count; i++)
            {
                liveFriends[i].RemoveTail(hero);
            }
            for (int j = 0; j < enemyInfo.Count; j++)
            {
                SimpleJson.JsonObject objInfo = (SimpleJson.JsonObject)enemyInfo[j];
                if (Convert.ToString(objInfo.TryGet("entityId")) == hero.entityId.ToString())
                {
                    objInfo.TrySet("deadShip", 1);
                }
            }
        }
        // The loss check comes first, so if both sides are empty the result is Lose.
        if (liveFriends.Count == 0)
        {
            FightEnd(false, "Lose");
            return;
        }
        if ((liveEnemies.Count == 0 && !subFlag))
        {
            FightEnd(true, "Win");
            return;
        }

    }

    /// <summary>
    /// Ends the fight once: it marks the end flag, records win, flag and elapsed time, tidies the
    /// friendly list and sends survivors to muster slots. It fills fightResult.jsonArr with
    /// survivors and dead friends. Example: limit 90 with 30.5 s left gives lastTime 59.5.
    /// </summary>
    void FightEnd(bool win, string flag)
    {
        if (win && instanceType == 4)
        {
            endlessFightOver = true;
        }
        else
        {
            fightOver = true;
        }
        isFake = false;
        // The camera frames the end and sends the result even if no cast has started it yet.
        cameraRepositionNow = true;

        fightResult.win = win;
        fightResult.flag = flag;
        fightResult.lastTime = (fightTimeMax - fightTime);

        for (int j = 0; j < liveFriends.Count; j++)
        {
            // Revived and child ships are removed from the list here, so the index steps back and
            // the loop goes on with the ship that moved into this place.
            if (liveFriends[j].revived)
            {
                liveFriends[j].RemoveRevivedHero();
                j--;
                continue;
            }
            if (liveFriends[j].type == "FriendChild")
            {
                liveFriends[j].RemoveRevivedHero();
                j--;
                continue;
            }
            liveFriends[j].HideHpBar();
        }
        for (int j = 0; j < liveEnemies.Count; j++)
        {
            liveEnemies[j].HideHpBar();
        }

        List<Vector3> posList = new List<Vector3>();

        // Five muster slots are prepared, with separate layouts for an even and an odd number of
        // survivors and one far line for endless wins. At most five friends can be placed, because
        // posList has five entries.
        if (!endlessFightOver)
        {
            if (liveFriends.Count % 2 == 0)
            {
                posList.Add(new Vector3(0, 0, 17));
                posList.Add(new Vector3(-3, 0, 19));
                posList.Add(new Vector3(3, 0, 19));
                posList.Add(new Vector3(0, 0, 20));
                posList.Add(new Vector3(0, 0, 20));
            }
            else
            {
                posList.Add(new Vector3(0, 0, 18));
                posList.Add(new Vector3(-3, 0, 18));
                posList.Add(new Vector3(3, 0, 18));
                posList.Add(new Vector3(-1.5f, 0, 20));
                posList.Add(new Vector3(1.5f, 0, 20));
            }
        }
        else
        {
            posList.Add(new Vector3(0, 0, 40));
            posList.Add(new Vector3(-3, 0, 40));
            posList.Add(new Vector3(3, 0, 40));
            posList.Add(new Vector3(-1.5f, 0, 40));
            posList.Add(new Vector3(1.5f, 0, 40));
        }

        List<string> rankList = new List<string>();
        for (int j = 0; j < liveFriends.Count; j++)
        {
            // Fake entities get a muster slot but no entry in the result.
            if (!liveFriends[j].isfake)
            {
                SimpleJson.JsonObject jsonResult = new SimpleJson.JsonObject();
                jsonResult.TrySet("shipId", liveFriends[j].id);
                // Example: maxLife 1000 with life 250 gives 0.75.
                jsonResult.TrySet("lostLifeRatio", (liveFriends[j].maxLife - liveFriends[j].life) / liveFriends[j].maxLife);
                jsonResult.TrySet("deadShip", 0);
                jsonResult.TrySet("life", liveFriends[j].life);
                jsonResult.TrySet("power", liveFriends[j].power);
                fightResult.jsonArr.Add(jsonResult);
            }
            rankList.Add(j + "$" + liveFriends[j].modelHeight);
        }

        // For normal fights UpdateCamera replaces this target with the ships' average position
        // while any ship remains.
        if (instanceType != 4)
        {
            cameraTargetPosition = new Vector3(0, 7, 7);
        }
        // Sorted by modelHeight ascending, so the shortest ship takes posList[0]. Example: heights
        // 2.0, 1.2, 3.1 send friend 1 to (0,0,18), friend 0 to (-3,0,18) and friend 2 to (3,0,18)
        // when three remain.
        rankList = BubbleSort(rankList);
        for (int i = 0; i < rankList.Count; i++)
        {
            int index = int.Parse(rankList[i].Split('$')[0]);
            liveFriends[index].SetEndMusterPos(posList[i]);
        }

        // Only dead friendly, non-fake entities are reported, always with lostLifeRatio 1, life 0
        // and power 0; dead enemies are left out.
        for (int i = 0; i < deadEntities.Count; i++)
        {
            if (deadEntities[i].type == "Friend" && !deadEntities[i].isfake)
            {
                SimpleJson.JsonObject jsonResult = new SimpleJson.JsonObject();
                jsonResult.TrySet("shipId", deadEntities[i].id);
                jsonResult.TrySet("lostLifeRatio", 1);
                jsonResult.TrySet("deadShip", 1);
                jsonResult.TrySet("life", 0);
                jsonResult.TrySet("power", 0);
                fightResult.jsonArr.Add(jsonResult);
            }
        }
    }

    /// <summary>
    /// Reached from tutorial step 21 through Invoke by name. It asks the game-info script for the
    /// main scene name, switches to it, and then pushes "popall" and HomeUI.
    /// </summary>
    public void NewUserFightEnd()
    {
        Scorpio.ScriptTable gameInfo = Singleton<ResManager>.Instance.GetStaticScript("ScriptGameInfo");
        string sceneName = gameInfo.GetValue("GetMainSceneName").Call().ToString();
        Singleton<ResManager>.Instance.SwitchScene(sceneName, delegate()
        {
            Singleton<UIManager>.Instance.Push("popall");
            Singleton<UIManager>.Instance.Push("HomeUI");
        });
    }

    public void HeroArrival(Entity e)
    {
        // Duplicate arrivals are ignored, because UpdateCamera compares this count with
        // liveFriends.Count.
        if (!arrivalFriends.Contains(e))
        {
            arrivalFriends.Add(e);
        }
    }

    /// <summary>
    /// Destroys every entity in the live and dead lists and puts the fight fields back to their
    /// initial values. It leaves newUserStep, isFake, fightTimeMax, fightPower,
    /// instancePowerCoefficient and the two temp lists unchanged.
    /// </summary>
    public void ClearData()
    {
        maxTargetCount = 2;
        for (int i = 0; i < liveFriends.Count; i++)
        {
            liveFriends[i].DestroyHero();
        }
        liveFriends.Clear();
        for (int i = 0; i < liveEnemies.Count; i++)
        {
            liveEnemies[i].DestroyHero();
        }
        liveEnemies.Clear();
        for (int i = 0; i < deadEntities.Count; i++)
        {
            deadEntities[i].DestroyHero();
        }
        deadEntities.Clear();
        cameraRepositionNow = false;
        newUserCheckUpdate = false;
        friendStartZ = 0;
        enemyStartZ = 38;
        autoFight = true;
        instanceId = 0;
        fightTime = 0;
        oldFightTime = 0;
        entityId = 1;
        friendInfo = null;
        enemyInfo = null;
        substituteEnemyInfo = new SimpleJson.JsonArray();
        friendTotalHP = -1;
        enemyTotalHP = -1;
        checkOver = false;
        totalCount = 9999;
        arrivalFriends.Clear();
        pauseCountdown = 99999;
        pauseCallback = null;
        cameraTargetPosition = Vector3.zero;
        cameraMoveVec = Vector3.zero;
        cameraRotateVec = Vector3.zero;
        fightOver = false;
        endlessFightOver = false;
        fightResult = null;
        instanceType = 0;
    }

    void SendFightResult()
    {
        // Does nothing if BattleUI is not open; otherwise the UI script's FightEnd receives win,
        // flag, the per-ship results and the elapsed time.
        GameObject battleUI = Singleton<UIManager>.Instance.GetUI("BattleUI");
        if (battleUI != null)
        {
            ScriptComponent script = battleUI.GetComponent<ScriptComponent>();
            script.CallScorpioScriptFunction("FightEnd", fightResult.win, fightResult.flag, fightResult.jsonArr, fightResult.lastTime);
        }
    }

    /// <summary>
    /// Sums current life over live ships only, so dead ships add 0; the timeout check uses these
    /// totals.
    /// </summary>
    void UpdateHP()
    {
        float f = 0;
        float maxF = 0;
        for (int i = 0; i < liveFriends.Count; i++)
        {
            f += liveFriends[i].life;
            maxF += liveFriends[i].maxLife;
        }
        float e = 0;
        float maxE = 0;
        for (int i = 0; i < liveEnemies.Count; i++)
        {
            e += liveEnemies[i].life;
            maxE += liveEnemies[i].maxLife;
        }
        if (f != friendTotalHP || e != enemyTotalHP)
        {
            friendTotalHP = f;
            enemyTotalHP = e;
        }
    }

    public int GetDeadEnemyCount()
    {
        // Counts every enemy entry not currently live, which includes waiting reserves and enemies
        // whose models have not loaded. Example: 7 entries with 5 live and none dead returns 2.
        return enemyInfo.Count - liveEnemies.Count;
    }

    /// <summary>
    /// Scales by how far the player's power is from the table power, relative to the player's
    /// power: stronger players get 1 - diff² and weaker ones 1 + diff². Example: 1000 vs 800 gives
    /// diff 0.2 and 0.96; 800 vs 1000 gives -0.25 and 1.0625. Endless fights (type 4) read the
    /// EndlessTask table, others the Instance table.
    /// </summary>
    float GetAttScale()
    {
        int dataFightPower = 0;
        int numType = 0;
        if (instanceType == 4)
        {
            dataFightPower = Singleton<StaticDataManager>.Instance.GetInt("EndlessTask", instanceId, "power");
            numType = Singleton<StaticDataManager>.Instance.GetInt("EndlessTask", instanceId, "powerCoefficient");
        }
        else
        {
            dataFightPower = Singleton<StaticDataManager>.Instance.GetInt("Instance", instanceId, "instancePower");
            numType = Singleton<StaticDataManager>.Instance.GetInt("Instance", instanceId, "instancePowerCoefficient");
        }
        int numIndex = 2;

        float fightPowerDiff = ((SceneSingleton<FightManager>.Instance.fightPower - dataFightPower) * 1.0f) / SceneSingleton<FightManager>.Instance.fightPower;
        if (fightPowerDiff > 0)
        {
            return 1 - fightPowerDiff * fightPowerDiff;
        }
        else
        {
            return (1 + fightPowerDiff * fightPowerDiff);
        }
    }
}
