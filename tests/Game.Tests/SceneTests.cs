/*
 * Exercises scene switching and the UI of the resource manager Res: the loading screen and its
 * background choice from the Loading table, the cloud-cover transitions, the message box and the
 * network-error panel. LoadingData seeds the static data and a scripted player so the background
 * conditions can be evaluated. SceneLoaded creates the start objects a scene would hold, and
 * LoadingScreen finds the newest loading UI. Each test calls RunStart so the managers exist before
 * any switch.
 */
using System.Collections.Generic;
using System.Linq;
using Scorpio;
using UnityEngine;
using Xunit;

public class SceneTests : ResTest
{
    /// <summary>
    /// Every background a Loading row or the default can name; each gets an empty icon resource,
    /// and picked names are checked against this set.
    /// </summary>
    static readonly string[] Backgrounds = { "Loading_Login01", "Bg_Always", "Bg_Days", "Bg_Old", "Bg_Low", "Bg_Level", "Bg_Paid", "Bg_Event" };

    /// <summary>
    /// The static script ScriptPlayer (level 12, created 10 days ago, no first recharge), the Loading table with a
    /// row per condition, the Activity table, and the background images.
    /// </summary>
    void LoadingData()
    {
        Resource("StaticData/staticDataList.json", "{\"sd\":\"Text_1,Tips_1,Loading_1,Activity_1\",\"ss\":\"ScriptPlayer\"}");
        Resource("StaticData/ScriptPlayer.txt", "ScriptPlayer = { }");
        // The expected picks are the rows whose values fit the player. [5,20] covers 10 days,
        // [10,20] covers level 12 and [7] matches the Activity row's type, while [30,40], [1,9]
        // and the first-recharge row [1] do not.
        Resource("StaticData/Loading_1.json", "{" + string.Join(",", Row(1, 1, "[]", "Bg_Always"), Row(2, 2, "[5,20]", "Bg_Days"),
            Row(3, 2, "[30,40]", "Bg_Old"), Row(4, 3, "[1,9]", "Bg_Low"), Row(5, 3, "[10,20]", "Bg_Level"),
            Row(6, 4, "[1]", "Bg_Paid"), Row(7, 5, "[7]", "Bg_Event")) + "}");
        Resource("StaticData/Activity_1.json", "{\"1\":{\"id\":1,\"type\":7}}");
        foreach (string bg in Backgrounds) Resource("Icon/" + bg + ".png", "");
        // Creation is 10 days and one minute before the server's now, so a day count of 10 falls
        // inside [5,20] but not [30,40].
        long created = (long)GameTime.GetCurServerScecond() - 10 * 86400 - 60;
        Launch.Script.SetObject("ScriptPlayer", Table(
            "_UserInfoMsg", Table("level", 12, "createTime", created),
            "_ActivityMsg", Table("firstRecharge", 0)));
    }

    /// <summary>
    /// Builds one JSON entry keyed by id. value is inserted raw so it stays a JSON array, and every
    /// row gets priority 1.
    /// </summary>
    static string Row(int id, int type, string value, string name) =>
        $"\"{id}\":{{\"id\":{id},\"condition_type\":{type},\"condition_value\":{value},\"resname\":\"{name}\",\"priority\":1}}";

    /// <summary>Runs frames until the scene is loaded, then creates what the scene holds (scenes are not written).</summary>
    static void SceneLoaded(string scene, params string[] startObjects)
    {
        // Fails if the scene is not loaded within 10 frames. Each instantiated object is renamed
        // to drop Unity's "(Clone)" suffix, so GameObject.Find can locate it by its plain name.
        Assert.True(FramesUntil(() => Application.loadedLevelName == scene, 10));
        foreach (string name in startObjects) Object.Instantiate(Resources.Load("Start/" + name)).name = name;
    }

    /// <summary>
    /// Returns the most recently opened UI whose name starts with LoadingUI, skipping destroyed
    /// entries, or null when none is open.
    /// </summary>
    static GameObject LoadingScreen() => Singleton<UIManager>.Instance.AnotherUIs.LastOrDefault(go => go != null && go.name.StartsWith("LoadingUI"));

    [Fact]
    public void SwitchSceneShowsTheLoadingScreenUntilTheSceneIsLoaded()
    {
        LoadingData();
        RunStart();
        // Counts completion callbacks; each switch must call back exactly once.
        int after = 0;

        Res.SwitchScene("Castle", () => after++);
        // The loading screen already exists when SwitchScene returns, before any frame runs.
        GameObject loading = LoadingScreen();
        var bar = loading.transform.Find("LoginBar").GetComponent<UISlider>();
        Frames(1);
        Assert.Equal("Sail together and win the sea.", loading.transform.Find("TextLabel").GetComponent<UILabel>().text);
        float full = 0;
        // Samples the bar each frame while the screen lives, so full ends up holding the last
        // value seen before the screen closed.
        Assert.True(FramesUntil(() => { if (loading != null) full = bar.value; return loading == null; }, 200));

        Assert.Equal(1, after);
        Assert.Equal("Castle", Application.loadedLevelName);
        Assert.True(full >= 0.99f);
        Assert.NotNull(GameObject.Find("UI Root"));
        // Loading the scene chose the background for the next loading screen and stored its name
        // in GameData.PreLoadingStr.
        string next = GameData.PreLoadingStr;
        Assert.Contains(next, Backgrounds);

        Object.Instantiate(Resources.Load("Start/Main Camera")).name = "Main Camera";
        Res.SwitchScene("Harbour", () => after++);
        loading = LoadingScreen();
        Frames(2);
        // The second loading screen shows the background chosen during the first switch.
        Assert.Equal(next, loading.transform.Find("BgTexture").GetComponent<UITexture>().mainTexture.name);
        Assert.True(FramesUntil(() => loading == null, 200));
        Assert.Equal(2, after);
    }

    [Fact]
    public void TheNextBackgroundIsPickedFromTheLoadingRowsWhoseConditionsHold()
    {
        LoadingData();
        RunStart();
        // A fixed seed keeps the 100 picks repeatable.
        Random.InitState(7);
        Singleton<UIManager>.Instance.CreateUI("LoadingUI");
        Frames(1);

        var picks = new HashSet<string>();
        for (int i = 0; i < 100; i++)
        {
            LoadingScreen().GetComponent<Loading>().ChangeLoadingTex();
            picks.Add(GameData.PreLoadingStr);
        }

        // each pick is among the rows that hold and the last pick (at first the default Loading_Login01)
        picks.Remove("Loading_Login01");
        // An ordinal sort gives the set a fixed order for comparison.
        Assert.Equal(new[] { "Bg_Always", "Bg_Days", "Bg_Event", "Bg_Level" }, picks.OrderBy(p => p, System.StringComparer.Ordinal));
    }

    [Fact]
    public void CloudCoverSwitchesCallBackAfterTheCloudOrTheScene()
    {
        // CloudCoverUI is backed by a script whose ShowCloud sends the named message with its
        // argument straight back to the given object, so the cloud step completes at once.
        Resource("UI/CloudCoverUI.prefab", "{\"name\":\"CloudCoverUI\",\"components\":[{\"type\":\"TestScript\",\"fields\":{\"script\":\"CloudCoverUI\"}}]}");
        Launch.Script.SetObject("CloudCoverUI", Table("ShowCloud",
            new ScorpioFunction(a => { ((GameObject)a[0]).SendMessage((string)a[1], a[2]); return null; })));
        RunStart();
        var calls = new List<string>();

        Res.SwitchWorld(() => calls.Add("world"));
        Res.SwitchCastle(() => calls.Add("castle"));
        Res.SwitchScene("World", () => calls.Add("World scene"));
        // The world and castle switches call back during the call, through the cloud cover; the
        // scene switch waits until the scene has loaded.
        Assert.Equal(new[] { "world", "castle" }, calls);
        SceneLoaded("World", "Main Camera");
        Frames(1);
        Assert.Equal(new[] { "world", "castle", "World scene" }, calls);
        Assert.True(Singleton<UIManager>.Instance.IsOpen("CloudCoverUI"));

        Res.SwitchLogin(() => calls.Add("login"));
        Frames(1);
        // Switching to login destroys the UI Root before the login scene loads.
        Assert.Null(GameObject.Find("UI Root"));
        SceneLoaded("LoginScene", "Main Camera", "UI Root");
        Frames(1);
        Assert.Equal("login", calls.Last());
        // Once the login scene's own UI Root exists, UIManager points at it.
        Assert.Same(GameObject.Find("UI Root").GetComponent<UIRoot>(), Singleton<UIManager>.Instance.uiRoot);
    }

    [Fact]
    public void MessageBoxShowsItsTextsAndCallsTheTappedButton()
    {
        RunStart();
        // Builds the message box, which stays hidden until shown.
        Res._InitMessageBox();
        Assert.False(Res._messageBox.activeSelf);
        int yes = 0, no = 0;

        Res.ShowMessageBox("Update", "A new version is out.", () => yes++, () => no++);
        Assert.True(Res._messageBox.activeSelf);
        Assert.Equal("Update", Res._messageTitle.text);
        Assert.Equal("A new version is out.", Res._messageContent.text);
        Frames(3);
        Res._messageNoBtn.SendMessage("OnClick");
        Assert.Equal((0, 1), (yes, no));

        Res.ShowMessageBox("Saved", "Your fleet is saved.", () => yes++);
        // With no cancel callback the No button is hidden and Yes moves to x 0.
        Assert.False(Res._messageNoBtn.gameObject.activeSelf);
        Assert.Equal(new Vector3(0f, -144f, 0f), Res._messageYesBtn.transform.localPosition);
        Frames(3);
        Res._messageYesBtn.SendMessage("OnClick");
        Assert.Equal((1, 1), (yes, no));
    }

    [Fact]
    public void NetErrorShowsThePanelAndRestartGoesBackToTheLoginScene()
    {
        Resource("UI/ConfirmUI.prefab", "{\"name\":\"ConfirmUI\",\"components\":[{\"type\":\"TestScript\",\"fields\":{\"script\":\"ConfirmUI\"}}]}");
        Resource("UI/LoginUI.prefab", "{\"name\":\"LoginUI\"}");
        object[] confirm = null;
        // ConfirmUI's Init keeps its arguments so the text ids passed by RestartGame can be
        // checked.
        Launch.Script.SetObject("ConfirmUI", Table("Init", new ScorpioFunction(a => confirm = a)));
        RunStart();
        Res.SwitchScene("Castle", () => { });
        SceneLoaded("Castle", "Main Camera");

        Res.ShowNetErrorUI("Cannot load cached AssetBundle unit~ship");
        Singleton<UIManager>.Instance.ShowUI("LoginUI");
        Res.ShowNetErrorUI("Connection refused");
        // Neither the cached AssetBundle error nor an error raised while LoginUI is open leaves
        // the panel active.
        Assert.False(Res.netLintk.activeSelf);
        Singleton<UIManager>.Instance.CloseUINoAni("LoginUI", true, null);
        Res.ShowNetErrorUI("Connection refused");
        // Once LoginUI is closed, the same error shows the NetLink panel under UI Root.
        Assert.True(GameObject.Find("UI Root/NetLink").activeSelf);
        Res.RestartGame();
        // Only the first four Init arguments are compared.
        Assert.Equal(new object[] { "160022", "160021", null, "160022" }, confirm.Take(4));

        // A unit load is started before the restart, and loadCnt is expected back at 0 afterwards.
        Res.PreLoadUnit("Monster/Ship_01");
        Frames(3);
        GameObject.Find("UI Root/NetLink/RestartBtn").SendMessage("OnClick");
        Frames(1);

        // The restart loads the login scene and destroys both the UI Root and the camera.
        Assert.Equal("LoginScene", Application.loadedLevelName);
        Assert.Null(GameObject.Find("UI Root"));
        Assert.Null(GameObject.Find("Main Camera"));
        Assert.Equal(0, Res.loadCnt);
    }
}
