using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Scorpio;
using UnityEngine;

/// <summary>
/// Base of the resource tests: the shipped Assets/ copied into the test's folders (so a test adds its own
/// data beside it), asset bundles made as zip files, the start run through Launch.
/// </summary>
public abstract class ResTest : EngineTest
{
    protected ResTest()
    {
        ScriptCache.Clear();
        GameData.isLoadVideo = false;
        GameData.PreLoadingStr = string.Empty;
        GameData.m_resLoad = false;
        CopyDir(Path.Combine(Assets, "Resources"), PlayerLoop.ResourcesPath);
        CopyDir(Path.Combine(Assets, "StreamingAssets"), PlayerLoop.StreamingAssetsPath);
    }

    protected static ResManager Res => Singleton<ResManager>.Instance;

    internal static string Assets
    {
        get
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources", "Start"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "Assets");
        }
    }

    protected string Persistent(string file) => Path.Combine(PlayerLoop.PersistentDataPath, file);

    /// <summary>The start has reached UIManager.Init.</summary>
    protected static bool Started()
    {
        UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
        return ui != null && ui.uiRoot != null;
    }

    /// <summary>Creates the start objects (Launch among them) and runs frames until the start is done.</summary>
    protected static void RunStart()
    {
        StartTests.CreateStartObjects();
        Xunit.Assert.True(FramesUntil(Started, 50), "the start did not reach UIManager.Init");
    }

    /// <summary>An asset bundle: a zip file of (entry name, text) pairs.</summary>
    protected static void Bundle(string path, params string[] entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.Delete(path);
        using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create);
        for (int i = 0; i < entries.Length; i += 2)
            using (var w = new StreamWriter(zip.CreateEntry(entries[i]).Open()))
                w.Write(entries[i + 1]);
    }

    /// <summary>The manifest bundle "StreamingAssets" with the bundles' dependencies (JSON).</summary>
    protected void Manifest(string dependencies)
    {
        Bundle(Path.Combine(PlayerLoop.StreamingAssetsPath, "StreamingAssets"), "AssetBundleManifest.json", dependencies);
    }

    /// <summary>Bundles "staticdata~name" of the shipped static data files, the list given, and extra (file, text) pairs.</summary>
    protected static void StaticDataBundles(string dir, string staticDataList, params string[] extra)
    {
        var files = Directory.GetFiles(Path.Combine(Assets, "Resources", "StaticData"))
            .Select(f => (Path.GetFileName(f), File.ReadAllText(f))).ToList();
        files.RemoveAll(f => f.Item1 == "staticDataList.json");
        files.Add(("staticDataList.json", staticDataList));
        for (int i = 0; i < extra.Length; i += 2) files.Add((extra[i], extra[i + 1]));
        foreach (var (file, text) in files)
            Bundle(Path.Combine(dir, "staticdata~" + Path.GetFileNameWithoutExtension(file).ToLowerInvariant()), file, text);
    }

    /// <summary>
    /// The start with GameData.usingLocalRes false: the shipped version.txt is the CDN's, the static data comes from
    /// bundles in StreamingAssets (with the script ScriptCalculation, whose table is given), the CDN answers packageVer.
    /// </summary>
    protected Cdn BundleStart(string packageVer, ScriptTable scriptCalculation)
    {
        Launch.Script.SetObject("ScriptCalculation", scriptCalculation);
        StaticDataBundles(PlayerLoop.StreamingAssetsPath, "{\"sd\":\"Text_1,Tips_1,Loading_1\",\"ss\":\"ScriptCalculation\"}",
            "ScriptCalculation.txt", "ScriptCalculation = { }");
        Write("cdn/android/version.txt", "{\"version\":0}");
        Write("cdn/android/packageVer.txt", packageVer);
        GameData.usingLocalRes = false;
        var cdn = new Cdn(Dir("cdn"));
        StartTests.CreateStartObjects();
        return cdn;
    }

    static void CopyDir(string from, string to)
    {
        foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(to + dir.Substring(from.Length));
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, to + file.Substring(from.Length), true);
    }
}

/// <summary>
/// The CDN stand-in: a static file server on 127.0.0.1 that serves a folder whatever the host in the request line
/// (the WWW stand-in reaches it through http_proxy, set while it runs). One request per connection.
/// </summary>
public sealed class Cdn : IDisposable
{
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly string root;
    readonly string oldProxy = Environment.GetEnvironmentVariable("http_proxy");
    readonly List<string> requests = new List<string>();

    public Cdn(string root)
    {
        this.root = root;
        listener.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>The request targets received, e.g. "http://cdn.game.example/android/version.txt?p=0.5".</summary>
    public string[] Requests { get { lock (requests) return requests.ToArray(); } }

    void Serve()
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { return; }
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string target = (reader.ReadLine() ?? "").Split(' ').ElementAtOrDefault(1) ?? "/";
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    lock (requests) requests.Add(target);
                    string file = Path.Combine(root, Uri.UnescapeDataString(new Uri(new Uri("http://cdn/"), target).AbsolutePath).TrimStart('/'));
                    byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                    string status = File.Exists(file) ? "200 OK" : "404 Not Found";
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
                    stream.Write(body);
                }
            }
            catch (IOException)
            {
                // the client went away; serve the next one
            }
        }
    }

    public void Dispose()
    {
        listener.Stop();
        Environment.SetEnvironmentVariable("http_proxy", oldProxy);
    }
}

/// <summary>
/// In a test's view: gives the view a ScriptComponent with the script global named in "script" (the game's
/// screens carry their Scorpio script; the Scorpio stand-in runs no script text, so the test sets the table).
/// </summary>
public class TestScript : MonoBehaviour
{
    public string script;

    void Awake()
    {
        Util.AddComponent(gameObject, (ScriptTable)Launch.Script.GetValue(script));
    }
}
