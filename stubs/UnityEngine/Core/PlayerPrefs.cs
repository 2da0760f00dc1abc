// Stand-in for the engine's PlayerPrefs: int/float/string values kept in a JSON file (EngineHost.PlayerPrefsFile),
// read on first use and written on every change, so settings and saves survive a restart.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(EngineHost.PlayerPrefsFile))
                    foreach (var p in JObject.Parse(File.ReadAllText(EngineHost.PlayerPrefsFile)).Properties())
                        values[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                            : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(EngineHost.PlayerPrefsFile));
            Directory.CreateDirectory(dir);
            File.WriteAllText(EngineHost.PlayerPrefsFile, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        // Forget what was read, so the next use loads the file again (as after a restart).
        internal static void Unload() => values = null;
    }
}
