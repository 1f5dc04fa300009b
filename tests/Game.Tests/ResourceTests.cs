/*
 * Tests ResManager's loading in two modes. Local mode reads assets from the Resources folder by
 * short names once BeginLoad runs. Bundle mode reads kind~name zip bundles from StreamingAssets,
 * together with the dependencies listed in the manifest. Further tests cover duplicate preloads,
 * an update with nothing to do, script texts handed to ScriptCache and the click sound setting.
 * They also cover the payment helper calls and the file helpers.
 */
using System.IO;
using System.Linq;
using System.Text;
using Scorpio;
using UnityEngine;
using Xunit;

public class ResourceTests : ResTest
{
    /// <summary>
    /// Gives the path of a bundle file in StreamingAssets.
    /// </summary>
    string Streaming(string bundle) => Path.Combine(PlayerLoop.StreamingAssetsPath, bundle);

    [Fact]
    public void LocalModeLoadsAssetsFromResourcesAfterBeginLoad()
    {
        Resource("Unit/Monster/Ship_01.prefab", "{\"name\":\"Ship_01\"}");
        Resource("Sound/Boom.wav", "");
        Resource("Icon/CN/Flag.png", "");
        Resource("UI/FX/Spark.prefab", "{\"name\":\"Spark\"}");
        Resource("Proto/msg.bytes", "pb");
        Resource("TxtScript/battle/ai.lua.txt", "return 1");
        // Each kind sits in its own Resources subfolder, and the getters below find it by a
        // shorter name.
        Resource("StaticData/drops.csv", "id,item");
        RunStart();
        int calls = 0;

        Res.PreLoadUnit("Monster/Ship_01", () => calls++);
        Res.PreLoadSound("Boom", () => calls++);
        Res.PreLoadIcon("Flag", () => calls++);
        Frames(1);
        // Preloads only queue their work: a frame alone does not call the callbacks.
        Assert.Equal(0, calls);
        Res.BeginLoad(true);
        Frames(1);

        // After BeginLoad(true) and one frame, all three callbacks have run.
        Assert.Equal(3, calls);
        Assert.Equal("Ship_01", Res.GetUnit("Monster/Ship_01").name);
        Assert.Equal("Boom", Res.GetSound("Boom").name);
        // The icon is found by its name alone, although it sits in Icon/CN.
        Assert.Equal("Flag", Res.GetIcon("Flag").name);
        Assert.Equal("Spark", Res.GetUIObj("Spark").name);
        Assert.Equal("pb", Encoding.UTF8.GetString(Res.GetPB("Proto/msg")));
        // A dot in the script name stands for a folder, so battle.ai is
        // TxtScript/battle/ai.lua.txt.
        Assert.Equal("return 1", Res.GetScript("battle.ai").text);
        Assert.Equal("id,item", Res.GetCSV("drops").text);
        Res.ClearCache();
        Assert.Null(Res.GetIcon("Flag"));
        // ClearCache drops icons but keeps sounds.
        Assert.NotNull(Res.GetSound("Boom"));
    }

    [Fact]
    public void AFreshInstallPlaysTheClickSoundUntilASavedValueTurnsItOff()
    {
        Resource("Sound/sound_menu/common_click_feedback.wav", "");
        RunStart();
        GameObject btn = new GameObject("Btn");
        // A button with onClick set plays the click sound when it is clicked.
        UIEventListener.Get(btn).onClick = go => { };
        var sounds = Singleton<MusicManager>.Instance.sounds;

        Frames(3);
        btn.SendMessage("OnClick");
        Frames(1);
        // The sound is keyed by its path under Sound, without the extension.
        Assert.Equal(new[] { "sound_menu/common_click_feedback" }, sounds.Keys);
        Write("Persistent/" + DBManager.FileName, "{\"sound\":\"1\"}");
        // Re-reading the DB file, which now holds sound 1, stops the click sound.
        Singleton<DBManager>.Instance.Init();
        sounds.Clear();
        Frames(3);
        btn.SendMessage("OnClick");
        Assert.Empty(sounds);
    }

    [Fact]
    public void BundleModeLoadsAssetsWithTheirDependenciesAndUnloadsThem()
    {
        // Bundle files are named in lowercase as kind~name.
        Bundle(Streaming("unit~ship_01"), "Ship_01.prefab", "{\"name\":\"Ship_01\"}");
        Bundle(Streaming("shared~hull"), "Hull.png", "");
        Bundle(Streaming("sound~boom"), "Boom.wav", "");
        Bundle(Streaming("icon~flag"), "Flag.png", "");
        Bundle(Streaming("ui~bagui"), "BagUI.prefab", "{\"name\":\"BagUI\"}");
        Bundle(Streaming("proto~msg"), "msg.bytes", "pb");
        Bundle(Streaming("char~hero.data"), "hero.data.bytes", "frames");
        Bundle(Streaming("char~hero.png"), "hero.png.bytes", "png");
        // The ! in the bundle name separates folders and is read back as battle.ai.
        Bundle(Streaming("txtscript~battle!ai"), "battle!ai.lua.txt", "return 2");
        Bundle(Streaming("staticdata~drops"), "drops.csv", "id,item");
        // Ship_01's bundle depends on shared~hull.
        Manifest("{\"unit~ship_01\":[\"shared~hull\"]}");
        using Cdn cdn = BundleStart("1", Table());
        Assert.True(FramesUntil(Started, 20));
        int calls = 0;

        Res.PreLoadUnit("Monster/Ship_01", () => calls++);
        Res.PreLoadSound("Sound/Boom", () => calls++);
        Res.PreLoadIcon("Icon/Flag", () => calls++);
        Res.PreLoadCharacter("hero", () => calls++);
        // The dependency is queued at once, before any frame runs.
        Assert.True(Res._abMap.ContainsKey("shared~hull"));
        Frames(3);

        // After three frames all four callbacks have run; the character comes from its .data and
        // .png bundles.
        Assert.Equal(4, calls);
        GameObject unit = Res.GetUnit("Monster/Ship_01");
        Assert.Equal("Ship_01", unit.name);
        Assert.Equal("Boom", Res.GetSound("Sound/Boom").name);
        Assert.Equal("Flag", Res.GetIcon("Icon/Flag").name);
        Assert.Equal("BagUI", Res.GetUIObj("BagUI").name);
        Assert.Equal("pb", Encoding.UTF8.GetString(Res.GetPB("Proto/msg")));
        Assert.Equal("frames", Encoding.UTF8.GetString(Res.GetCharData("hero")));
        Assert.Equal("png", Encoding.UTF8.GetString(Res.GetCharPNG("hero")));
        Assert.Equal("return 2", Res.GetScript("battle.ai").text);
        Assert.Equal("id,item", Res.GetCSV("drops").text);
        Res._UnLoadAsset("unit", "Ship_01", true);
        // Unloading with true destroys the instance, and Unity's == reports a destroyed object as
        // null.
        Assert.True(unit == null);
        GameObject again = Res.GetUnit("Monster/Ship_01");
        // Getting the unit again gives a fresh object.
        Assert.True(again != null && again != unit);
    }

    [Fact]
    public void PreloadingTheSameDataTwiceQueuesItOnce()
    {
        GameData.usingLocalRes = false;
        // The version info lists StaticData at version 2 with size 100 and TxtScript at version 3
        // with size 50.
        Res.ParseResVersion("{\"StaticData\":{\"StaticData\":{\"v\":2,\"p\":\"StaticData.unity3d\",\"s\":100}},"
            + "\"TxtScript\":{\"TxtScript\":{\"v\":3,\"p\":\"TxtScript.unity3d\",\"s\":50}}}");

        Res.PreLoadRes("staticData", 1);
        Res.PreLoadRes("staticData", 1);
        Res.PreLoadRes("script", 7);
        Res.PreLoadRes("script", 7);

        // Each repeat is ignored: two downloads, two loads, and 100 + 50 = 150 for the size.
        Assert.Equal(2, Res.downloadCnt);
        Assert.Equal(2, Res.loadMaxCnt);
        Assert.Equal(150, Res.loadSize);
    }

    [Fact]
    public void UpdateDataWithNothingNewFinishesWithOrWithoutACallback()
    {
        int done = 0;

        // With nothing new to download, the callback runs at once; the second call shows that a
        // missing callback is accepted.
        Res.UpdateData(() => done++);
        Res.UpdateData();

        Assert.Equal(1, done);
    }

    [Fact]
    public void ScriptTextsFromBundlesAreHandedToScorpioByName()
    {
        // The list bundle names the other textscript bundles, one per line, with CRLF line
        // endings.
        Bundle(Streaming("textscript~txtscriptlist"), "TxtScriptList.txt", "HomeUIScript\r\nBagUIScript");
        Bundle(Streaming("textscript~homeuiscript"), "HomeUIScript.txt", "home");
        Bundle(Streaming("textscript~baguiscript"), "BagUIScript.txt", "bag");
        // The Login, ResLoading and Loading scripts come from uiscript bundles.
        Bundle(Streaming("uiscript~loginuiscript"), "LoginUIScript.txt", "login");
        Bundle(Streaming("uiscript~resloadinguiscript"), "ResLoadingUIScript.txt", "res loading");
        Bundle(Streaming("uiscript~loadinguiscript"), "LoadingUIScript.txt", "loading");
        Bundle(Streaming("ui~bagui"), "BagUI.prefab", "{\"name\":\"BagUI\"}");
        ScriptTable calculation = Table();
        using Cdn cdn = BundleStart("1", calculation);
        Assert.True(FramesUntil(Started, 20));
        bool done = false;

        Res.PreLoadScript(() => done = true);
        Res.PreLoadUIScript("BagUI");
        Frames(2);

        // Both preloads finished within two frames.
        Assert.True(done && Res.scriptLoaded);
        Assert.Equal(new[] { "home", "bag", "login", "res loading", "loading" },
            new[] { "HomeUIScript", "BagUIScript", "LoginUIScript", "ResLoadingUIScript", "LoadingUIScript" }.Select(ScriptCache.Get));
        // ScriptCalculation's text comes from the static data bundles that BundleStart made.
        Assert.Equal("ScriptCalculation = { }", ScriptCache.Get("ScriptCalculation"));
        Assert.Same(calculation, Res.GetStaticScript("ScriptCalculation"));
        // The table given to BundleStart is both the one returned here and the one on Res's
        // ScriptComponent.
        Assert.Same(calculation, Res.GetComponent<ScriptComponent>().Table);
        // PreLoadUIScript also loaded the BagUI view bundle.
        Assert.Equal("BagUI", ((GameObject)Res._objMap["ui~bagui"]).name);
    }

    [Fact]
    public void ScriptTextsFromResourcesAreHandedToScorpioByName()
    {
        Resource("TxtScript/UI/TxtScriptList.txt", "HomeUIScript\r\nBagUIScript");
        Resource("TxtScript/UI/HomeUIScript.txt", "home");
        Resource("TxtScript/UI/BagUIScript.txt", "bag");
        Resource("UI/BagUI.prefab", "{\"name\":\"BagUI\"}");
        RunStart();
        bool done = false;

        // In local mode, script loading is queued under scripts and starts with BeginLoad.
        Res.PreLoadRes("scripts", 7, () => done = true);
        Res.BeginLoad(true);
        Frames(1);
        Assert.True(done && Res.scriptLoaded);
        Assert.Equal("bag", ScriptCache.Get("BagUIScript"));
        ScriptCache.Clear();
        // After the cache is cleared, LoadUIScript reads HomeUIScript's text again.
        Res.LoadUIScript("HomeUIScript");
        Res.PreLoadUIScript("BagUI");
        Frames(1);

        Assert.Equal("home", ScriptCache.Get("HomeUIScript"));
        Assert.Equal("BagUI", Res.GetUIObj("BagUI").name);
    }

    [Fact]
    public void PaymentCallsReachThePaymentHelperWhichAnswersUnpaid()
    {
        // A payment made before RegisterManagers leaves no Pay entry in the log.
        Res.YiJiePay("Gems", "gem_100", 1);

        Res.RegisterManagers();
        Res.SetUserData("OnPayResult");
        Res.LoginYiJie();
        Res.YiJiePay("Gems", "gem_100", 2);

        // Login is answered as not signed in and the payment as unpaid, with the name, product and
        // count in the entry.
        Assert.Equal(new[] { "APaymentHelperDemo.LoginYiJie:not signed in", "APaymentHelperDemo.SetUserData:OnPayResult",
            "APaymentHelperDemo.LoginYiJie:not signed in", "APaymentHelperDemo.Pay:Gems:gem_100:2:unpaid" }, SdkLog.Events.Where(e => e.StartsWith("APaymentHelperDemo")));
        // APay is the APaymentHelperDemo component on Res.
        Assert.Same(Res.GetComponent<APaymentHelperDemo>(), Res.APay);
        Assert.False(Res.APay.LastPayPaid);
    }

    [Fact]
    public void ResManagerFilesKeepTheirLinesAndLoseOldBytes()
    {
        string dir = Dir("files") + "/";
        // CreateFile adds a trailing newline, which ReadTextFile keeps.
        ResManager.CreateFile("a.json", dir, "{\"a\":\n1}");
        Res.WriteFile(dir + "b.txt", Encoding.UTF8.GetBytes("a longer text"));
        Res.WriteFile(dir + "b.txt", Encoding.UTF8.GetBytes("short"));

        Assert.Equal("{\"a\":\n1}\n", ResManager.ReadTextFile(dir + "a.json"));
        Assert.Equal(1, System.Convert.ToInt32(ResManager.ReadJson(dir + "a.json").TryGet("a")));
        // A missing file reads as {}.
        Assert.Equal("{}", ResManager.ReadTextFile(dir + "missing.txt"));
        // Writing shorter bytes leaves nothing of the longer text.
        Assert.Equal("short", File.ReadAllText(dir + "b.txt"));
    }
}
