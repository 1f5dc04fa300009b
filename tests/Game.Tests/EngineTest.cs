using System;
using System.IO;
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
