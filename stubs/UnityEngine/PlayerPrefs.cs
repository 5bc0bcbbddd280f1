// Stand-in for Unity's UnityEngine (the engine is not rebuilt here): PlayerPrefs kept as JSON in EngineHost.PrefsFile, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only string values are kept; Unity's PlayerPrefs also stores int and float values and offers
    /// DeleteAll.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string loadedFrom;

        internal static void Load()
        {
            loadedFrom = EngineHost.PrefsFile;
            values = new Dictionary<string, string>();
            if (!File.Exists(loadedFrom)) return;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(loadedFrom));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
            }
            catch (JsonException e)
            {
                Debug.LogError("PlayerPrefs file " + loadedFrom + " unreadable: " + e.Message);
            }
        }

        static Dictionary<string, string> Values
        {
            get { if (loadedFrom != EngineHost.PrefsFile) Load(); return values; }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save()
        {
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var pair in Values) w.WriteString(pair.Key, pair.Value);
                w.WriteEndObject();
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(loadedFrom));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(loadedFrom, stream.ToArray());
        }
    }
}
