/*
 * Shows a loading screen that survives the scene switch, drives its progress bar while a scene
 * loads asynchronously, and destroys itself when loading is finished. Init either waits for the
 * opening video to preload or starts LoadLevel at once; LoadLevel moves the bar toward the load
 * progress, activates the scene, runs the caller's callback and fills the bar, and Update closes
 * the screen once the bar is full and the scene is done. On Start it shows a random tip and the
 * background chosen last time, then picks and preloads the next background from player data and
 * the Loading table.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Scorpio;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    private AsyncOperation op = new AsyncOperation();

    private UISlider loadingBar;
#pragma warning disable 414
    private bool loading = false;
    private ResManager.voidDelegate callBack;
    private string scName;
    private float progress;
    private float deltaAdd;

    private int CreateDays;
    private int PlayerLevel;
    private int firstRecharge;
    private Scorpio.ScriptTable scriptPlayer;
    private SimpleJson.JsonObject userInfoMsg;
    private SimpleJson.JsonObject activityMsg;
    private UITexture LoadingTex;
    private string Loadingstr = "Loading_Login01";
    private string PreLoadingstr = string.Empty;

    void Start()
    {
        PreLoadingstr = GameData.PreLoadingStr;
        // Random.Range with ints excludes the maximum, so this picks a tip row from 1 to the
        // table's count.
        int rowSize = Singleton<StaticDataManager>.Instance.GetTable("Tips").Count+1;
        int random = UnityEngine.Random.Range(1, rowSize);
        string tip = Singleton<StaticDataManager>.Instance.GetString(new object[] { "Tips", random, "Tip" });
        transform.Find("TextLabel").GetComponent<UILabel>().SetTextById(tip);
        LoadingTex = transform.Find("BgTexture").GetComponent<UITexture>();

        // Keeps the screen alive while the old scene unloads; CloseLoadingUI destroys it.
        DontDestroyOnLoad(this.gameObject);
        // Shows the background picked during the previous load; ChangeLoadingTex then chooses the
        // one for the next load.
        Singleton<UIManager>.Instance.SetUITexture(LoadingTex, PreLoadingstr);
        ChangeLoadingTex();
    }

    void Update()
    {
        if (!loading)
            return;
        // The "NewWorldS" scene must also report GameData.sceneComplete before closing; other
        // scenes close as soon as the bar is full and the load is done.
        bool isMainLoading = Application.loadedLevelName == "NewWorldS";
        if (progress >= 1 && op != null && op.isDone && isMainLoading && GameData.sceneComplete 
            || progress >= 1 && op != null && op.isDone && !isMainLoading)
        {
            CloseLoadingUI();
        }
    }

    public void Init(string sceneName, ResManager.voidDelegate affterSwitch)
    {
        callBack = affterSwitch;
        scName = sceneName;
        progress = 0;
        Setpercentage(progress);
        // The first load waits for the opening video to preload and starts from its callback
        // unless a reconnect is under way; later loads start right away.
        if (!GameData.isLoadVideo)
        {
            Singleton<ResManager>.Instance.PreLoadVideo("OpeningMovie", () =>
            {
                if (!Singleton<WebManager>.Instance.reconnect)
                {
                    StartCoroutine(LoadLevel(scName, callBack));
                }
                GameData.isLoadVideo = true;
            });
            Singleton<ResManager>.Instance.BeginLoad(true);
        }
        else
        {
            StartCoroutine(LoadLevel(scName, callBack));
        }
    }
    private void CloseLoadingUI()
    {
        Destroy(this.gameObject);
        loading = false;
    }
    IEnumerator LoadLevel(string scene, ResManager.voidDelegate affterSwitch)
    {
        progress = 0;
        loading = true;
        // With activation held back, Unity stops the load's progress at 0.9, which ends the loop
        // below.
        op = SceneManager.LoadSceneAsync(scene);
        op.allowSceneActivation = false;
        while (op.progress < 0.9f)
        {
            while (progress < op.progress)
            {
                // The bar trails the reported progress, climbing 0.02 per frame.
                progress += 0.02f;
                Setpercentage(progress);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
        }
        // Lets the scene switch finish; isDone turns true only after activation.
        op.allowSceneActivation = true;
        while (!op.isDone)
        {

            yield return new WaitForEndOfFrame();
        }
        while (progress < 1 && op.isDone)
        {
            // The callback runs once, on the first frame after the scene is done, and is cleared
            // so later frames skip it.
            if (callBack != null)
            {
                callBack();
                callBack = null;
            }
            // Fills the rest of the bar at 0.01 per frame; once it reaches 1, Update closes the
            // screen.
            progress += 0.01f;
            Setpercentage(progress);
            yield return new WaitForEndOfFrame();
        }
    }
    private void Setpercentage(float v)
    {
        if (loadingBar == null)
        {
            loadingBar = transform.Find("LoginBar").GetComponent<UISlider>();
        }
        loadingBar.value = v;
    }

    /// <summary>
    /// Whole days between the given epoch-second time and current server time; 200000 seconds ago
    /// gives 3333 minutes, 55 hours, 2 days.
    /// </summary>
    int UseDays(int sec)
    {
        int curServerTime = Convert.ToInt32(GameTime.GetCurServerScecond());
        sec = curServerTime - sec;
        int hour = 0;
        int minute = 0;
        if (sec >= 60)
        {
            minute = sec / 60;
        }
        if (minute >= 60)
        {
            hour = minute / 60;
        }
        int day = 0;
        if (hour >= 24)
        {
            day = hour / 24;
        }
        return day;
    }

    public void ChangeLoadingTex()
    {
        scriptPlayer = Singleton<ResManager>.Instance.GetStaticScript("ScriptPlayer");
        userInfoMsg = GameData.StrToJson(scriptPlayer.GetValue("_UserInfoMsg").ToJson());
        PlayerLevel = Convert.ToInt32(userInfoMsg.TryGet("level"));
        CreateDays = UseDays(Convert.ToInt32(userInfoMsg.TryGet("createTime")));
        activityMsg = GameData.StrToJson(scriptPlayer.GetValue("_ActivityMsg").ToJson());
        if (activityMsg!=null)
        {
            // Without activity data firstRecharge keeps its previous value, 0 on first use.
            firstRecharge = Convert.ToInt32(activityMsg.TryGet("firstRecharge"));
        }
        SimpleJson.JsonObject loadingTable = (SimpleJson.JsonObject)Singleton<StaticDataManager>.Instance.Get("Loading");
        int rowCount = loadingTable.Count;
        int priority = 1;
        int conditionType = 1;
        int ID = 1;
        List<string> randList = new List<string>();
        List<string> prioList = new List<string>();
        int randIndex = 0;
        // The default background is always in the random list, so the random list is never empty;
        // when priority-2 rows match, the pick is made among them instead.
        randList.Add(Loadingstr);
        // Each Loading row gives a condition type, a value pair, a resource name and a priority,
        // read by key i + 1, from 1 to the row count.
        for (int i = 0; i < rowCount; i++)
        {
            ID =Singleton<StaticDataManager>.Instance.GetInt( new object[] { "Loading", i, "id" });
            conditionType = Singleton<StaticDataManager>.Instance.GetInt(new object[] { "Loading", i + 1, "condition_type" });
            SimpleJson.JsonArray value = Singleton<StaticDataManager>.Instance.GetJsonArray(new object[] { "Loading", i + 1, "condition_value" });
            string resName = Singleton<StaticDataManager>.Instance.GetString(new object[] { "Loading", i + 1, "resname" });
            priority = Singleton<StaticDataManager>.Instance.GetInt(new object[] { "Loading", i + 1, "priority" });
            // Type 1 rows always qualify.
            if (conditionType == 1)
            {
                if (priority == 2)
                {
                    prioList.Add(resName);
                }
                else
                {
                    randList.Add(resName);
                }
            }

            else if (conditionType == 2)
            {
                // Type 2: days since createTime within value[0] to value[1], both ends included.
                if (CreateDays >= Convert.ToInt32(value[0]) && CreateDays <= Convert.ToInt32(value[1]))
                {
                    if (priority == 2)
                    {
                        prioList.Add(resName);
                    }
                    else
                    {
                        randList.Add(resName);
                    }
                }
            }
            else if (conditionType == 3)
            {
                // Type 3: player level within value[0] to value[1], both ends included.
                if (PlayerLevel >= Convert.ToInt32(value[0]) && PlayerLevel <= Convert.ToInt32(value[1]))
                {
                    if (priority == 2)
                    {
                        prioList.Add(resName);
                    }
                    else
                    {
                        randList.Add(resName);
                    }
                }
            }
            else if (conditionType == 4)
            {
                // Type 4: firstRecharge equal to value[0].
                if (firstRecharge == Convert.ToInt32(value[0]))
                {
                    if (priority == 2)
                    {
                        prioList.Add(resName);
                    }
                    else
                    {
                        randList.Add(resName);
                    }
                }
            }
            else if (conditionType == 5)
            {
                // Type 5: qualifies when any Activity row has a type equal to value[0]. Condition
                // types outside 1 to 5 add nothing.
                bool hasActivity = false;
                SimpleJson.JsonObject activityTable = (SimpleJson.JsonObject)Singleton<StaticDataManager>.Instance.Get("Activity");
                int activityCount = activityTable.Count;
                for (int j = 0; j < activityCount; j++)
                {
                    int type = Singleton<StaticDataManager>.Instance.GetInt(new object[] { "Activity", j + 1, "type" });
                    if (Convert.ToInt32(value[0]) == type)
                    {
                        hasActivity = true;
                    }
                }
                if (hasActivity)
                {
                    if (priority == 2)
                    {
                        prioList.Add(resName);
                    }
                    else
                    {
                        randList.Add(resName);
                    }
                }
            }
        }
        // Any matching priority-2 row wins; otherwise the pick is random among the default and the
        // matching rows.
        if (prioList.Count == 0)
        {
            randIndex = UnityEngine.Random.Range(0, randList.Count);
            Loadingstr = randList[randIndex];
        }
        else
        {
            randIndex = UnityEngine.Random.Range(0, prioList.Count);
            Loadingstr = prioList[randIndex];
        }
        // Saved so the next loading screen shows it on Start, and preloaded so it is ready by
        // then.
        GameData.PreLoadingStr = Loadingstr;
        Singleton<ResManager>.Instance.PreLoadIcon(Loadingstr);
    }
}
