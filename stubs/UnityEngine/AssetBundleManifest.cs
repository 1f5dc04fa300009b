// Stand-in for the Unity engine (UnityEngine): AssetBundleManifest, the bundles' dependencies, read from the
// manifest bundle's JSON entry {"bundleName":["dependency", ...], ...}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        AssetBundleManifest() { }

        internal static AssetBundleManifest FromJson(byte[] json)
        {
            var manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
            using var doc = JsonDocument.Parse(json);
            foreach (JsonProperty bundle in doc.RootElement.EnumerateObject())
                manifest.dependencies[bundle.Name] = bundle.Value.EnumerateArray().Select(d => d.GetString()).ToArray();
            return manifest;
        }

        // every bundle the named one needs, directly or through others
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var pending = new Stack<string>(new[] { assetBundleName });
            while (pending.Count > 0)
                if (dependencies.TryGetValue(pending.Pop(), out string[] direct))
                    foreach (string d in direct)
                        if (!all.Contains(d, StringComparer.OrdinalIgnoreCase) && !string.Equals(d, assetBundleName, StringComparison.OrdinalIgnoreCase))
                        {
                            all.Add(d);
                            pending.Push(d);
                        }
            return all.ToArray();
        }
    }
}
