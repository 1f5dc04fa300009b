/*
 * Runs the game's start-up headless and checks what it left behind. The engine's resource, data
 * and streaming paths are pointed at the shipped Assets folder first, because CreateStartObjects
 * loads its views through Resources. The camera, UI root and a Launch object are then created as
 * the start scene holds them. After three frames the test checks the loaded text and static data,
 * the hidden hot-update panel, the UI root's sizing, the web protocol table and the url data.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    /// <summary>Points the engine at the shipped Assets/ folder, as the host does.</summary>
    public static void UseShippedAssets()
    {
        string assets = ResTest.Assets;
        PlayerLoop.ResourcesPath = Path.Combine(assets, "Resources");
        PlayerLoop.DataPath = assets;
        PlayerLoop.StreamingAssetsPath = Path.Combine(assets, "StreamingAssets");
    }

    /// <summary>Creates the start scene's objects from the shipped views and the Launch object.</summary>
    public static void CreateStartObjects()
    {
        Object.Instantiate(Resources.Load("Start/Main Camera")).name = "Main Camera";
        Object.Instantiate(Resources.Load("Start/UI Root")).name = "UI Root";
        // the start scene's ResManager: its net-error panel and the panel's restart button
        ResManager res = Singleton<ResManager>.Instance;
        // Transform.Find with a plain name looks only at direct children, so NetLink must sit
        // right under UI Root.
        res.netLintk = GameObject.Find("UI Root").transform.Find("NetLink").gameObject;
        res.onRestart = res.netLintk.transform.Find("RestartBtn").GetComponent<UIButton>();
        UIEventListener.Get(res.onRestart.gameObject).onClick = res.OnRestartBtn;
        // Launch is added last, so the ResManager fields above are already wired when its start-up
        // runs.
        new GameObject("Launch").AddComponent<Launch>();
    }

    [Fact]
    public void LaunchRunsTheStartUpToTheUi()
    {
        UseShippedAssets();
        CreateStartObjects();

        // Three frames give Launch's start-up time to run; every assert below relies on it having
        // finished by then.
        Frames(3);

        Assert.Equal("Sail together and win the sea.", GameData.GetTextById(20000001));
        // The Tips table stores a text id, the same one the line above resolves through
        // GetTextById.
        Assert.Equal("20000001", Singleton<StaticDataManager>.Instance.GetString("Tips", 1, "Tip"));
        Assert.False(GameObject.Find("UI Root").transform.Find("HotUpdateUI").gameObject.activeSelf);
        UIRoot root = Object.FindObjectOfType<UIManager>().uiRoot;
        Assert.Equal(660, root.manualHeight);
        Assert.True(root.fitHeight);
        Assert.Equal(1001L, Singleton<WebManager>.Instance.protocol["CS_loadWorldMapMsg"]);
        Assert.Equal(new[] { "1" }, ((SimpleJson.JsonObject)Singleton<ResManager>.Instance.staticData["url"]).Keys);
    }
}
