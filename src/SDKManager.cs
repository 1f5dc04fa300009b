/*
 * Sends game analytics to Facebook app events, Firebase Analytics, the Kochava tracker and Java
 * methods on the current Android activity. Each public method maps one game event to the calls it
 * sends. Kochava receives parameters as a JSON string built with JsonFx, Facebook a dictionary and
 * Firebase Parameter objects. Init must run first for the Java calls, which are skipped while the
 * activity handle is null; the other SDKs are called regardless. The account id and level cached
 * by SDKSetAccount and SDKSetAccountLevel are attached to later achievement, share, VIP and
 * tutorial events.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Firebase.Analytics;
using JsonFx.Json;
public class SDKManager : Singleton<SDKManager>
{
    /// <summary>
    /// Current Android activity, set only by Init. Every Java call checks it for null.
    /// </summary>
    AndroidJavaObject jo;

    /// <summary>
    /// Empty until SDKSetAccount runs, so events sent earlier carry an empty account id.
    /// </summary>
    string _accountId = string.Empty;
    /// <summary>
    /// Starts at 1 and follows the last SDKSetAccountLevel call.
    /// </summary>
    int _level = 1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    //设置角色Id
    public void SDKSetAccount(string accountId)
    {
        _accountId = accountId;

        // Every account change also logs an ActivatedApp event to Facebook.
        FB.LogAppEvent(AppEventName.ActivatedApp);

        if (jo != null)
        {
            jo.Call("SetTDGAAccount", _accountId);
        }

    }

    //注册角色
    public void SDKRegisterPlayer(string userid)
    {
        Debug.Log("SDKRegisterPlayer" + userid);

        var parameters = new Dictionary<string, object>();
        // The Facebook parameter takes the cached _accountId. The userid argument only goes to the
        // debug log.
        parameters["userid"] = _accountId;
        FB.LogAppEvent(AppEventName.CompletedRegistration, null, parameters);

        // The sign-up method is recorded as the fixed string google.
        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventSignUp,
            new Parameter(
                FirebaseAnalytics.ParameterSignUpMethod, "google"));

    }


    //设置玩家等级
    public void SDKSetAccountLevel(string characterId, int lv)
    {
        _level = lv;

        var parameters = new Dictionary<string, object>();
        parameters.Add("character", characterId);
        parameters.Add("level", lv);
        // Kochava takes the parameters as one serialized JSON object string.
        var jsonString = JsonWriter.Serialize(parameters);
        Kochava.Tracker.SendEvent("level_up", jsonString);

        var parameters1 = new Dictionary<string, object>();
        parameters1.Add("character", characterId);
        parameters1.Add(AppEventParameterName.Level, lv);

        // The level doubles as Facebook's value-to-sum for this event.
        FB.LogAppEvent(
            AppEventName.AchievedLevel,
            lv,
            parameters1
        );

        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventLevelUp,
            new Parameter(
                FirebaseAnalytics.ParameterLevel, lv));


        if (jo != null)
        {
            jo.Call("SetTDGALevel", lv);
        }
    }


    //设置玩家信息
    public void SDKSetAccountInfo(string name, string serverName)
    {
        if (jo != null)
        {
            jo.Call("SetTDGAAccountInfo", name, serverName);
        }
    }

    //设置玩家昵称
    public void SDKSetAccountName(string name)
    {
        if (jo != null)
        {
            jo.Call("SetTDGAAccountName", name);
        }
    }


    //进入充值请求
    public void SDKPayRequest(string orderId, string name, int rmb, int diamond)
    {
        if (jo != null)
        {
            // Arguments are passed by position: order id, item name, amount, the TWD currency
            // code, diamonds and a fixed channel string.
            jo.Call("onTDGAChargeRequest", orderId, name, rmb, "TWD", diamond, "goolgle");
        }

        var parameters = new Dictionary<string, object>();
        parameters.Add("name", name);
        // Amounts are labelled TWD. rmb is the value summed by Facebook and Firebase.
        parameters.Add(AppEventParameterName.Currency, "TWD");
        parameters.Add("purchase", diamond);

        // Log an event with FB
        FB.LogAppEvent(
            AppEventName.AddedPaymentInfo,
            rmb,
            parameters);

        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventAddPaymentInfo,
            new Parameter(FirebaseAnalytics.ParameterValue, rmb),
            new Parameter("name", name),
            new Parameter(FirebaseAnalytics.ParameterCurrency, "TWD"));
    }


    //充值成功
    public void SDKPaySuccess(string orderId, int rmb, string name)
    {
        var parameters = new Dictionary<string, object>();
        parameters["mygame_packagename"] = orderId;

        // The amount is cast to float for Facebook. The order id travels under the
        // mygame_packagename key.
        FB.LogPurchase(
            (float)rmb,
            "TWD",
            parameters
        );



        // This Firebase overload sends one parameter named TWD whose value is the amount.
        FirebaseAnalytics.LogEvent("in_app_purchase", "TWD", rmb);
        if (jo != null)
        {
            jo.Call("onTDGAChargeSuccess", orderId);
        }
    }

    public void SDKItemPurchase(string name, int num, int itemGold)
    {
        var parameters = new Dictionary<string, object>();
        parameters.Add("virtual_currency_name", name);
        parameters.Add("value", num);
        var jsonString = JsonWriter.Serialize(parameters);

        Kochava.Tracker.SendEvent("earn_virtual_currency", jsonString);

        // Firebase gets the count and the currency name in its checkout step and checkout option
        // parameters.
        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventEarnVirtualCurrency,
            new Parameter(FirebaseAnalytics.ParameterCheckoutStep, num),
            new Parameter(FirebaseAnalytics.ParameterCheckoutOption, name));
    }

    //购买道具
    public void SDKItemConsumption(string item_name, string virtual_currency_name, int value)
    {

    }

    //任务开始
    public void SDKMissionBegin(string type, string name)
    {

    }

    //任务完成
    public void SDKMissionCompleted(string name)
    {
    }

    //任务失败
    public void SDKMissionFailed(string name)
    {
    }

    //领取成就
    public void SDKAchievementReceive(string type, string name)
    {
        Debug.Log("fuck:" + type + ":name:" + name);
        // Sent as an unlock_achievement event with a single parameter whose name is the type and
        // whose value is the name.
        FirebaseAnalytics.LogEvent("unlock_achievement", type, name);

        var parameters = new Dictionary<string, object>();
        parameters.Add("achievement_type", type);
        parameters.Add("achievement_id", name);
        parameters.Add("character", _accountId);
        parameters.Add("level", _level);

        // Log an event with FB
        FB.LogAppEvent(
            AppEventName.UnlockedAchievement,
            null,
            parameters
        );
    }

    //成就
    public void SDKAchievement(string achievement_id)
    {
        var parameters = new Dictionary<string, object>();
        parameters.Add("achievement_id", achievement_id);
        // The dictionary is serialized before character and level are added. Kochava therefore
        // receives only achievement_id, while Facebook gets all three keys.
        var jsonString = JsonWriter.Serialize(parameters);
        Kochava.Tracker.SendEvent("unlock_achievement", jsonString);

        parameters.Add("character", _accountId);
        parameters.Add("level", _level);

        // Log an event with FB
        FB.LogAppEvent(
            AppEventName.UnlockedAchievement,
            null,
            parameters
        );

        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventUnlockAchievement,
            FirebaseAnalytics.ParameterAchievementId, achievement_id);
    }

    //离线统计
    public void SDKJoinGroup(string group_id)
    {
        var parameters = new Dictionary<string, object>();
        parameters.Add("group_id", group_id);
        var jsonString = JsonWriter.Serialize(parameters);
        Kochava.Tracker.SendEvent("join_group", jsonString);


        FirebaseAnalytics.LogEvent(
            FirebaseAnalytics.EventJoinGroup,
            FirebaseAnalytics.ParameterGroupId, group_id);
    }

    public void SDKShare(int level, string character, int score)
    {
        // Score is reported with the cached _level and _accountId. The level and character
        // arguments are not read.
        FirebaseAnalytics.LogEvent(
          FirebaseAnalytics.EventPostScore,
          new Parameter(FirebaseAnalytics.ParameterScore, (long)score),
          new Parameter(FirebaseAnalytics.ParameterLevel, (long)_level),
          new Parameter(FirebaseAnalytics.ParameterCharacter, _accountId));
    }

    //升星
    public void SDKSetHeroUpStar(string name)
    {

    }


    //设置VIP等级
    public void SDKSetVIPLevel(int level)
    {
        Debug.Log("SDKSetVIPLevel:" + level);
        // Firebase receives an earn_virtual_currency event whose parameter name carries the level;
        // for example, level 3 gives VIP3 = 1.
        FirebaseAnalytics.LogEvent(
            "earn_virtual_currency",
            "VIP" + level,
            1);

        var parameters = new Dictionary<string, object>();
        parameters.Add("character", _accountId);
        parameters.Add("VIP_level", level);

        FB.LogAppEvent(
            AppEventName.UnlockedAchievement,
            null,
            parameters
        );
    }
    public void SDKOnEvent(string eventStr)
    {
        var parameters = new Dictionary<string, object>();
        parameters.Add("event", eventStr);

        // Any free-form event string is reported to Facebook as ViewedContent.
        FB.LogAppEvent(
            AppEventName.ViewedContent,
            null,
            parameters
        );
    }

    //新手教程开始
    public void SDKNewUserStart()
    {
        Kochava.Tracker.SendEvent("tutorial_begin");
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialBegin);
    }

    //新手教程完成
    public void SDKNewUserEnd()
    {
        Kochava.Tracker.SendEvent("tutorial_complete");

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);

        var parameters = new Dictionary<string, object>();
        // Facebook's tutorial completion uses the account id as content id and 1 as the success
        // flag.
        parameters["fb_content_id"] = _accountId;
        parameters["fb_success"] = "1";

        FB.LogAppEvent(
            "fb_mobile_tutorial_completion",
            null,
            parameters
        );
    }
}
