// Stand-in for the Unity engine (UnityEngine): Resources, loading assets from the resources folder the host sets
// (PlayerLoop.ResourcesPath); a path names a file by its name without extension, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static Resources() { PlayerLoop.Resetting += () => loaded.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string file in Files(path))
            {
                if (!loaded.TryGetValue(file, out Object asset) || asset == null)
                    loaded[file] = asset = AssetFile.FromBytes(file, File.ReadAllBytes(file));
                if (systemTypeInstance.IsInstanceOfType(asset))
                    return asset;
            }
            return null;
        }

        /// <summary>
        /// The asset is loaded at once and the request is already done; in Unity the request is not
        /// done at first and finishes in a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Only cache entries whose asset has been destroyed are dropped, and the returned
            // operation is done at once; Unity also frees loaded assets that nothing references.
            foreach (string file in loaded.Where(p => p.Value == null).Select(p => p.Key).ToList())
                loaded.Remove(file);
            return new AsyncOperation { done = true };
        }

        // the files "<ResourcesPath>/<path>.*" (names compared without case, as the engine does)
        static IEnumerable<string> Files(string path)
        {
            string dir = PlayerLoop.ResourcesPath;
            string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (dir == null || parts.Length == 0)
                yield break;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = Directory.Exists(dir) ? Directory.EnumerateDirectories(dir)
                    .OrderBy(d => Path.GetFileName(d) == parts[i] ? 0 : 1)
                    .FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
                if (dir == null)
                    yield break;
            }
            string last = parts[parts.Length - 1];
            if (!Directory.Exists(dir))
                yield break;
            foreach (string file in Directory.EnumerateFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (string.Equals(Path.GetFileNameWithoutExtension(file), last, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(file), last, StringComparison.OrdinalIgnoreCase))
                    yield return file;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; done = true; }

        public Object asset { get; }
    }
}
