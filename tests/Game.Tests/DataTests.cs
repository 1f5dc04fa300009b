/*
 * Drives the static data, settings and event managers through the frame loop of EngineTest. Tables
 * are queued as JSON text and become lookups either on the first query or after a frame. Settings
 * react to measured frame times by opening a confirm view, and dispatched events wait for the next
 * frame before their handlers run.
 */
using Scorpio;
using SimpleJson;
using UnityEngine;
using Xunit;

public class DataTests : EngineTest
{
    static StaticDataManager Sd => Singleton<StaticDataManager>.Instance;

    [Fact]
    public void StaticDataIsParsedOnDemandOrInUpdateAndLookedUp()
    {
        // One string holds table names and JSON lines in pairs. Ship uses the newExport form,
        // where keys maps a column name to its index in each row array.
        Sd.ReadStaticData("Hero\n{\"1\":{\"name\":\"Ann\",\"hp\":\"120.5\",\"lv\":\"3.9\",\"tags\":[4,5],\"stats\":{\"atk\":7}}}\n" +
            "Ship\n{\"newExport\":1,\"keys\":{\"name\":0,\"speed\":1},\"5\":[\"Brig\",12]}");
        Data("Text", "{\"9\":{\"text\":\"hi\"}}");

        // This lookup runs before any frame: name maps to index 0 of row 5, so the table is parsed
        // on demand.
        Assert.Equal("Brig", Sd.GetString("Ship", 5, "name"));
        // ResManager's staticData holds Hero only after a frame has run.
        Assert.Null(Singleton<ResManager>.Instance.staticData.TryGet("Hero"));
        Frames(1);
        // After one frame the pending queue sdRes is empty.
        Assert.Empty(Sd.sdRes);
        Assert.NotNull(Singleton<ResManager>.Instance.staticData.TryGet("Hero"));

        // speed maps to index 1 of the row, which holds 12.
        Assert.Equal(12, Sd.GetInt("Ship", 5, "speed"));
        Assert.Equal(120.5f, Sd.GetFloat("Hero", "1", "hp"));
        // The text 3.9 becomes 3, so the fraction is dropped rather than rounded.
        Assert.Equal(3u, Sd.GetUInt("Hero", "1", "lv"));
        // Numbers inside nested JSON come back as long.
        Assert.Equal(7L, Sd.GetJson("Hero", "1", "stats")["atk"]);
        Assert.Equal(new object[] { 4L, 5L }, Sd.GetArray("Hero", "1", "tags"));
        Assert.Equal(2, Sd.GetJsonArray("Hero", "1", "tags").Count);
        Assert.True(Sd.GetTable("Hero").ContainsKey("1"));
        Assert.Equal("hi", GameData.GetTextById(9));
    }

    [Fact]
    public void MissingOrMistypedValuesGiveEmptyResults()
    {
        Data("Hero", "{\"1\":{\"stats\":{\"atk\":7},\"name\":\"Ann\"}}");
        Data("Ship", "{\"newExport\":1,\"keys\":{\"name\":0},\"5\":[\"Brig\"]}");

        // crew is not among Ship's keys, so the lookup gives null.
        Assert.Null(Sd.Get("Ship", 5, "crew"));
        // Each mismatch gives an empty result: an object asked for as a string, a name as an int,
        // a missing row, a string as JSON, an unknown table, and an object as an array.
        Assert.Equal("", Sd.GetString("Hero", "1", "stats"));
        Assert.Equal(0, Sd.GetInt("Hero", "1", "name"));
        Assert.Equal(0, Sd.GetInt("Hero", "2", "lv"));
        Assert.Empty(Sd.GetJson("Hero", "1", "name"));
        Assert.Empty(Sd.GetTable("Nope"));
        Assert.Empty(Sd.GetArray("Hero", "1", "stats"));
    }

    [Fact]
    public void SettingsKeepFlagsAndSlowFramesOfferToTurnShadowsOff()
    {
        Resource("UI/HomeUI.prefab", "{\"name\":\"HomeUI\"}");
        Resource("UI/ConfirmUI.prefab", "{\"name\":\"ConfirmUI\",\"components\":[{\"type\":\"ScriptComponent\",\"fields\":{\"package\":\"ConfirmUI\"}}]}");
        object[] confirm = null;
        // The ConfirmUI table's Init stores whatever arguments it receives in confirm.
        Launch.Script.SetObject("ConfirmUI", Table("Init", new ScorpioFunction(args => confirm = args)));
        var ui = Singleton<UIManager>.Instance;
        ui.uiRoot = new GameObject("UI Root").AddComponent<UIRoot>();
        var light = new GameObject("Sun").AddComponent<Light>();
        Frames(1);
        GameSettings.SetDirectionalLight(light);
        // With no saved Shadow setting, the light gets hard shadows.
        Assert.Equal(LightShadows.Hard, light.shadows);
        ui.ShowUI("HomeUI");

        GameSettings.BeginCheckFPS();
        // 240 frames of 1/40 s, which is 40 fps for six seconds, do not open the confirm view.
        Frames(240, 1 / 40f);
        Assert.Null(confirm);

        GameSettings.BeginCheckFPS();
        // At the default 0.1 s per frame, which is 10 fps, the confirm view's Init is called
        // within 100 frames.
        Assert.True(FramesUntil(() => confirm != null, 100));
        Assert.Equal(new object[] { "162511", "162512", null, "162491" }, confirm[..4]);
        ((ResManager.voidDelegate)confirm[4])();
        Assert.Equal(LightShadows.None, light.shadows);
        Assert.Equal(0, PlayerPrefs.GetInt("Shadow"));

        // Shadow 1 brings hard shadows back. InitSettings then reads Music back as 0, and Sound,
        // which was not given, as 1.
        GameSettings.ChangeSettings(new JsonObject { { "Music", 0 }, { "Shadow", 1 } });
        Assert.Equal(LightShadows.Hard, light.shadows);
        GameSettings.InitSettings();
        Assert.Equal((0, 1, 1), (GameSettings.MusicOn, GameSettings.SoundOn, GameSettings.ShadowOn));
    }

    [Fact]
    public void ScriptEventsReachTheirHandlersInUpdateUntilRemoved()
    {
        var events = Singleton<old.GameEventManager>.Instance;
        var got = new System.Collections.Generic.List<string>();
        var script = new ScriptFunction(Launch.Script, args => { got.Add("script " + ((JsonObject)args[0])["n"]); return null; });
        ResManager.jsonDelegate native = json => got.Add("native " + json["n"]);
        events.AddEventHandler("Gold", "HomeUI", script);
        events.AddEventHandler("Gold", "HomeUI", native);
        events.AddEventHandler("Gold", "ShopUI", native);

        events.DispatchEvent("Gold", new JsonObject { { "n", 1 } });
        // Dispatching only queues the event; the handlers run in the next frame.
        Assert.Empty(got);
        Frames(1);
        // The native delegate, added under both HomeUI and ShopUI, ran only once for the one
        // event.
        Assert.Equal(new[] { "script 1", "native 1" }, got);

        events.RemoveEventHandler("Gold", script);
        // With the script handler removed, n=2 reaches only the native delegate.
        events.DispatchEvent("Gold", new JsonObject { { "n", 2 } });
        events.RemoveEventHandler("Shop");
        events.DispatchEvent("Gold", new JsonObject { { "n", 3 } });
        events.DispatchEvent("Silver", new JsonObject { { "n", 4 } });
        Frames(1);
        // Only the n=2 entry is added; nothing appears for n=3, or for Silver, which has no
        // handlers.
        Assert.Equal(new[] { "script 1", "native 1", "native 2" }, got);
    }
}
