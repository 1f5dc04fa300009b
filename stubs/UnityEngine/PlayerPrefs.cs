// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in <persistentDataPath>/PlayerPrefs.json
// (read on first use, written on each Set and on Save).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps int, float and string preferences in one JSON file under the persistent data path,
    /// rather than the platform store Unity uses.
    /// </summary>
    public class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static readonly object gate = new object();

        static string FilePath => PlayerLoop.PersistentDataPath == null ? null : Path.Combine(PlayerLoop.PersistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    string file = FilePath;
                    store = file != null && File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return store;
            }
        }

        /// <summary>
        /// Every Set writes the whole file, whereas Unity writes to disk only on Save or when the
        /// application quits.
        /// </summary>
        public static void SetInt(string key, int value) { lock (gate) { Remove(key); Data.ints[key] = value; Save(); } }
        public static void SetFloat(string key, float value) { lock (gate) { Remove(key); Data.floats[key] = value; Save(); } }
        public static void SetString(string key, string value) { lock (gate) { Remove(key); Data.strings[key] = value ?? ""; Save(); } }

        public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { lock (gate) return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (gate) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static bool HasKey(string key)
        {
            lock (gate)
                return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void Save()
        {
            lock (gate)
            {
                string file = FilePath;
                if (file == null || store == null)
                    return;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonSerializer.Serialize(store));
            }
        }

        internal static void Reset() { lock (gate) store = null; }
    }
}
