using System;
using System.IO;
using UnityEngine;

// The engine's part: points the engine stand-in at the shipped Assets/ folder, creates the start objects
// as the start scene holds them, and runs frames until the start has reached UIManager.Init and parsed the static data.
class Program
{
    static void Main(string[] args)
    {
        string assets = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../Assets"));
        PlayerLoop.ResourcesPath = Path.Combine(assets, "Resources");
        PlayerLoop.DataPath = assets;
        PlayerLoop.StreamingAssetsPath = Path.Combine(assets, "StreamingAssets");
        PlayerLoop.PersistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-persistent")).FullName;

        UnityEngine.Object.Instantiate(Resources.Load("Start/Main Camera")).name = "Main Camera";
        UnityEngine.Object.Instantiate(Resources.Load("Start/UI Root")).name = "UI Root";
        // the start scene's ResManager: its net-error panel and the panel's restart button
        ResManager res = Singleton<ResManager>.Instance;
        res.netLintk = GameObject.Find("UI Root").transform.Find("NetLink").gameObject;
        res.onRestart = res.netLintk.transform.Find("RestartBtn").GetComponent<UIButton>();
        UIEventListener.Get(res.onRestart.gameObject).onClick = res.OnRestartBtn;
        new GameObject("Launch").AddComponent<Launch>();

        int limit = args.Length > 0 ? int.Parse(args[0]) : 300;
        UIManager ui = null;
        while (Time.frameCount < limit && (ui == null || ui.uiRoot == null || Singleton<StaticDataManager>.Instance.sdRes.Count > 0))
        {
            PlayerLoop.RunFrame(1f / 30f);
            ui = UnityEngine.Object.FindObjectOfType<UIManager>();
        }

        var data = Singleton<ResManager>.Instance.staticData;
        Console.WriteLine("frames run: " + Time.frameCount);
        Console.WriteLine("static data tables: " + string.Join(", ", data.Keys));
        Console.WriteLine("text 20000001: " + GameData.GetTextById(20000001));
        Console.WriteLine(ui != null && ui.uiRoot != null
            ? "UIManager.Init: UI Root sized " + ui.uiRoot.manualWidth + "x" + ui.uiRoot.manualHeight
            : "UIManager.Init not reached");
    }
}
