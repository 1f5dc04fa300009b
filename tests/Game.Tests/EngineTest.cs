using System;
using System.IO;
using Scorpio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Clears the engine stand-in before each test and gives it fresh folders under a temp directory.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string Temp = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        PlayerLoop.Reset();
        PlayerLoop.ResourcesPath = Dir("Resources");
        PlayerLoop.DataPath = Dir("Data");
        PlayerLoop.StreamingAssetsPath = Dir("StreamingAssets");
        PlayerLoop.PersistentDataPath = Dir("Persistent");
        GameData.usingLocalRes = true;
        Launch.Script = new Script();
    }

    /// <summary>A Scorpio table standing for one of the game's scripts: key/value pairs, functions as ScorpioFunction.</summary>
    protected static ScriptTable Table(params object[] keyValues)
    {
        var table = new ScriptTable(Launch.Script);
        for (int i = 0; i < keyValues.Length; i += 2) table.SetValue(keyValues[i], keyValues[i + 1]);
        return table;
    }

    /// <summary>Queues a static data table (JSON text) the way ResManager hands tables on.</summary>
    protected static void Data(string table, string json)
    {
        Singleton<StaticDataManager>.Instance.ReadStaticData(table, json);
    }

    /// <summary>Writes a file under the engine's Resources folder (a view is a .prefab JSON file).</summary>
    protected string Resource(string path, string text)
    {
        return Write(Path.Combine("Resources", path), text);
    }

    /// <summary>Copies files that ship in Assets/Resources into the test's Resources folder.</summary>
    protected void Shipped(params string[] paths)
    {
        foreach (string path in paths) Resource(path, File.ReadAllText(Path.Combine(ResTest.Assets, "Resources", path)));
    }

    protected string Dir(string name)
    {
        return Directory.CreateDirectory(Path.Combine(Temp, name)).FullName;
    }

    /// <summary>Writes a file under the test's folder and returns its path.</summary>
    protected string Write(string relative, string text)
    {
        string path = Path.Combine(Temp, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    protected static void Frames(int count, float dt = 0.1f)
    {
        for (int i = 0; i < count; i++) PlayerLoop.RunFrame(dt);
    }

    /// <summary>Runs frames until the condition holds (at most limit frames) and returns whether it did.</summary>
    protected static bool FramesUntil(Func<bool> done, int limit = 2000, float dt = 0.1f)
    {
        for (int i = 0; i < limit && !done(); i++) PlayerLoop.RunFrame(dt);
        return done();
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(Temp, true); } catch (IOException) { }
    }
}
