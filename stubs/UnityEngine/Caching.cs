// Stand-in for the Unity engine (UnityEngine): Caching, which bundle versions WWW.LoadFromCacheOrDownload has
// fetched in this run (the URL without its query, as the cache keys it).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Caching
    {
        static readonly HashSet<string> cached = new HashSet<string>();

        static Caching() { PlayerLoop.Resetting += () => { lock (cached) cached.Clear(); }; }

        public static bool IsVersionCached(string url, int version)
        {
            lock (cached)
                return cached.Contains(Key(url, version));
        }

        // called by WWW, also from its download task
        internal static void Remember(string url, int version)
        {
            lock (cached)
                cached.Add(Key(url, version));
        }

        static string Key(string url, int version) => url.Split('?')[0] + "#" + version;
    }
}
