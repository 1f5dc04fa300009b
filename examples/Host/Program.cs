using System;
using System.IO;
using UnityEngine;

// The engine's part: points the engine stand-in at the shipped Assets/ folder and runs frames.
class Program
{
    static void Main(string[] args)
    {
        string assets = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../Assets"));
        PlayerLoop.ResourcesPath = Path.Combine(assets, "Resources");
        PlayerLoop.DataPath = assets;
        PlayerLoop.StreamingAssetsPath = Path.Combine(assets, "StreamingAssets");
        PlayerLoop.PersistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-persistent")).FullName;
        int frames = args.Length > 0 ? int.Parse(args[0]) : 10;
        for (int i = 0; i < frames; i++) PlayerLoop.RunFrame(1f / 30f);
        Console.WriteLine("ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s");
    }
}
