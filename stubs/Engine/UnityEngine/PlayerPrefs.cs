// Stand-in for Unity's PlayerPrefs: int/float/string keys kept in a JSON file ($UNITY_PLAYERPREFS_PATH or ~/.local/share/unity-standin/playerprefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static Store store;
        static string loadedPath;

        public static string path
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH");
                if (!string.IsNullOrEmpty(p)) return p;
                var dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(dir)) dir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return Path.Combine(dir, "unity-standin", "playerprefs.json");
            }
        }

        // Loaded on first use, and again whenever the path changes.
        static Store Prefs
        {
            get
            {
                var p = path;
                if (store != null && p == loadedPath) return store;
                loadedPath = p;
                try { store = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p), options) : null; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + p + ": " + e.Message); store = null; }
                return store ??= new Store();
            }
        }

        static void Set<T>(Func<Store, Dictionary<string, T>> pick, string key, T value)
        {
            lock (gate)
            {
                var s = Prefs;
                s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key);
                pick(s)[key] = value;
                // Every set rewrites the whole file at once in this stub, through a temporary file
                // moved over the old one, whereas Unity keeps changes in memory until Save or the
                // application quits.
                Write();
            }
        }

        static T Get<T>(Func<Store, Dictionary<string, T>> pick, string key, T defaultValue)
        {
            lock (gate) return pick(Prefs).TryGetValue(key, out var v) ? v : defaultValue;
        }

        static void Write()
        {
            var p = Prefs; var file = loadedPath;
            var dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            var tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(p, options));
            File.Move(tmp, file, true);
        }

        public static void SetInt(string key, int value) => Set(s => s.ints, key, value);
        public static void SetFloat(string key, float value) => Set(s => s.floats, key, value);
        public static void SetString(string key, string value) => Set(s => s.strings, key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(s => s.ints, key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(s => s.floats, key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(s => s.strings, key, defaultValue);

        public static bool HasKey(string key)
        {
            lock (gate) { var s = Prefs; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); }
        }
        public static void DeleteAll()
        {
            lock (gate) { var s = Prefs; s.ints.Clear(); s.floats.Clear(); s.strings.Clear(); Write(); }
        }
        public static void Save() { lock (gate) Write(); }
    }
}
