// Stand-in for Unity's UnityEngine (the engine is not rebuilt here): PlayerPrefs kept as JSON in EngineHost.PrefsFile, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;

        internal static void Load()
        {
            loadedFrom = EngineHost.PrefsFile;
            values = new Dictionary<string, object>();
            if (!File.Exists(loadedFrom)) return;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(loadedFrom));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
                    else if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out int i)) values[p.Name] = i;
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("PlayerPrefs file " + loadedFrom + " unreadable: " + e.Message);
            }
        }

        static Dictionary<string, object> Values
        {
            get { if (loadedFrom != EngineHost.PrefsFile) Load(); return values; }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save()
        {
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var pair in Values)
                {
                    if (pair.Value is string s) w.WriteString(pair.Key, s);
                    else w.WriteNumber(pair.Key, (int)pair.Value);
                }
                w.WriteEndObject();
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(loadedFrom));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(loadedFrom, stream.ToArray());
        }
    }
}
