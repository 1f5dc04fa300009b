// Stand-in for the Unity engine (UnityEngine): AssetBundle, a zip file whose entries are asset files
// (read as Resources reads its files); the entry "AssetBundleManifest.*" holds an AssetBundleManifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<(string name, byte[] bytes)> entries = new List<(string, byte[])>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        bool unloaded;

        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            string file = PlayerLoop.MapPath(path);
            return File.Exists(file) ? FromBytes(File.ReadAllBytes(file), Path.GetFileName(file)) : null;
        }

        /// <summary>
        /// The request is already complete when it is returned, because the bundle is read
        /// synchronously here; Unity loads it in the background and sets isDone on a later frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));

        // also used by WWW.assetBundle; null when the bytes are not a zip, as the engine gives null for a broken bundle
        internal static AssetBundle FromBytes(byte[] bytes, string name)
        {
            var bundle = new AssetBundle { name = name };
            try
            {
                using var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read);
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => !e.FullName.EndsWith("/")))
                {
                    using var data = new MemoryStream();
                    using (Stream s = entry.Open())
                        s.CopyTo(data);
                    bundle.entries.Add((entry.FullName, data.ToArray()));
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            return bundle;
        }

        public Object mainAsset => entries.Count == 0 ? null : Asset(entries[0].name);

        public string[] GetAllAssetNames() => unloaded ? new string[0] : entries.Select(e => e.name.ToLowerInvariant()).ToArray();

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        // by entry name without case, with or without its extension and folder
        public Object LoadAsset(string name, Type type)
        {
            foreach (var (entry, _) in entries)
            {
                string file = Path.GetFileName(entry);
                if (Same(entry, name) || Same(StripExtension(entry), name) || Same(file, name) || Same(Path.GetFileNameWithoutExtension(file), name))
                {
                    Object asset = Asset(entry);
                    if (type.IsInstanceOfType(asset))
                        return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// This request is also complete on return, because the asset is loaded at once here,
        /// whereas Unity finishes an async asset load over later frames.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest(LoadAsset(name));

        // unloadAllLoadedObjects: the assets loaded from it are destroyed too
        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
            if (unloadAllLoadedObjects)
                foreach (Object asset in loaded.Values)
                    DestroyImmediate(asset, true);
            loaded.Clear();
        }

        Object Asset(string entry)
        {
            if (unloaded)
                return null;
            if (!loaded.TryGetValue(entry, out Object asset))
            {
                byte[] bytes = entries.First(e => e.name == entry).bytes;
                loaded[entry] = asset = Same(Path.GetFileNameWithoutExtension(entry), "AssetBundleManifest")
                    ? AssetBundleManifest.FromJson(bytes)
                    : AssetFile.FromBytes(entry, bytes);
            }
            return asset;
        }

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        static string StripExtension(string path) => path.Substring(0, path.Length - Path.GetExtension(path).Length);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; done = true; }

        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; done = true; }

        public Object asset { get; }
    }
}
