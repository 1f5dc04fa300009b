/*
 * Checks that SDKManager forwards account, level, payment and achievement events to the analytics
 * services. It also checks that SDKLoginManager's login and bind calls reach Lua UI callbacks.
 * Every call is observed through SdkLog.Events. LoginScripts installs Lua callbacks that append
 * what they read back from the manager to the Lua global got.
 */
using UnityEngine;
using XLua;
using Xunit;

public class SdkTests : EngineTest
{
    /// <summary>
    /// Prefix of logged calls made on the Android current activity.
    /// </summary>
    const string Activity = "AndroidJavaObject.Call:com.unity3d.player.UnityPlayer.currentActivity:";
    readonly LuaEnv lua = new LuaEnv();

    [Fact]
    public void AnalyticsCallsReachTheServices()
    {
        SDKManager sdk = Singleton<SDKManager>.Instance;
        // Set before Init; the expected log holds no event for this name.
        sdk.SDKSetAccountName("early");
        sdk.Init();
        sdk.SDKSetAccount("acc9");
        sdk.SDKSetAccountLevel("hero1", 12);
        sdk.SDKPayRequest("o1", "gems", 30, 300);
        sdk.SDKAchievement("a8");
        // Level and payment events carry the values given. The achievement event also carries the
        // account and the last level set.
        Assert.Equal(new[]
        {
            "FB.LogAppEvent:fb_mobile_activate_app::",
            Activity + "SetTDGAAccount:acc9",
            "Kochava.Tracker.SendEvent:level_up:{\"character\":\"hero1\",\"level\":12}",
            "FB.LogAppEvent:fb_mobile_level_achieved:12:{character=hero1,fb_level=12}",
            "FirebaseAnalytics.LogEvent:level_up:level=12",
            Activity + "SetTDGALevel:12",
            Activity + "onTDGAChargeRequest:o1:gems:30:TWD:300:goolgle",
            "FB.LogAppEvent:fb_mobile_add_payment_info:30:{name=gems,fb_currency=TWD,purchase=300}",
            "FirebaseAnalytics.LogEvent:add_payment_info:value=30:name=gems:currency=TWD",
            "Kochava.Tracker.SendEvent:unlock_achievement:{\"achievement_id\":\"a8\"}",
            "FB.LogAppEvent:fb_mobile_achievement_unlocked::{achievement_id=a8,character=acc9,level=12}",
            "FirebaseAnalytics.LogEvent:unlock_achievement:achievement_id=a8",
        }, SdkLog.Events);
    }

    /// <summary>The Lua UI scripts' callbacks, which read the result back through the manager (the global sdk).</summary>
    SDKLoginManager LoginScripts()
    {
        GameData.scriptEnv = lua.Global;
        // Exposes the manager as the global sdk, so the callbacks can read back its channel, user
        // id and token.
        lua.Global.Set("sdk", SDKLoginManager.Instance);
        lua.DoString(@"
            got = ''
            local function result(kind) got = got .. kind .. ' ' .. sdk:GetSDKChannel() .. ':' .. sdk:GetSDKUserId() .. ':' .. sdk:GetSDKToken() .. ';' end
            ui = { sdkLoginUI = { sdkSDKLoginSend = function() result('login') end },
                   sdkBindUI = { sdkBindSend = function() result('bind') end } }");
        // Init runs after the Lua tables exist; the first test expects it to initialise the
        // services in the order logged.
        SDKLoginManager.Instance.Init();
        return SDKLoginManager.Instance;
    }

    string Got()
    {
        lua.Global.Get("got", out string got);
        return got;
    }

    [Fact]
    public void FacebookAndGoogleLoginAndBindReachTheLuaCallbacks()
    {
        SDKLoginManager login = LoginScripts();
        Assert.Equal(new[] { "FB.Init", "FB.ActivateApp", "PlayGamesPlatform.Activate" }, SdkLog.Events);
        Facebook.Unity.FB.SetAccountForTest("fb-42", "fbtoken");
        // Each successful call appends "kind channel:user:token;" to got, in call order.
        login.CallFBLogin();
        login.CallFBBind();
        Social.SetAccountForTest("g-7", "Ann");
        login.CallGoogleBind();
        // SdkQuit is expected to log FB.LogOut.
        login.SdkQuit();
        login.CallGoogleLogin();
        // The Google results carry the same fixed token for both bind and login.
        Assert.Equal("login facebook:fb-42:fbtoken;bind facebook:fb-42:fbtoken;bind google:g-7:googleTokenTemp;login google:g-7:googleTokenTemp;", Got());
        Assert.Contains("FB.LogOut", SdkLog.Events);
    }

    [Fact]
    public void NoAccountMeansNoLogin()
    {
        SDKLoginManager login = LoginScripts();
        // With no account set, the token read before any attempt must be unchanged afterwards.
        string token = login.GetSDKToken();
        login.CallFBLogin();
        login.CallFBBind();
        login.CallGoogleLogin();
        login.CallGoogleBind();
        Assert.Equal("", Got());
        Assert.Equal(token, login.GetSDKToken());
        // Each Google attempt without an account logs a failed authentication, once for login and
        // once for bind.
        Assert.Equal(2, SdkLog.Events.FindAll(e => e == "Social.localUser.Authenticate:False").Count);
    }
}
