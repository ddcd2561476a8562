/* Stand-in for UnityEngine.PlayerPrefs (Unity engine saved preferences): int, float and string values by key,
 * kept in a JSON file at FilePath. The file is read on first use and written on Save and on every change. */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        enum Kind { Int, Float, String }

        struct Entry
        {
            public Kind Kind;
            public long Int;
            public double Float;
            public string String;
        }

        static readonly object s_Lock = new object();
        /// <summary>
        /// Preferences live in this JSON file, relative to the working directory, whereas Unity
        /// keeps them in a platform store such as the Windows registry or a plist file on macOS.
        /// </summary>
        static string s_FilePath = "prefs.json";
        static Dictionary<string, Entry> s_Entries;

        // Where the preferences live; setting it drops what was loaded so the new file is read on next use.
        public static string FilePath
        {
            get { return s_FilePath; }
            set { lock (s_Lock) { s_FilePath = value; s_Entries = null; } }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock) return Entries.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock)
            {
                Entry e;
                return Entries.TryGetValue(key, out e) && e.Kind == Kind.String ? e.String : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, new Entry { Kind = Kind.Int, Int = value }); }
        public static void SetString(string key, string value) { Set(key, new Entry { Kind = Kind.String, String = value ?? string.Empty }); }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                if (Entries.Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Entries.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock) Write();
        }

        static void Set(string key, Entry entry)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (s_Lock)
            {
                Entries[key] = entry;
                // Every change rewrites the whole file at once, whereas Unity keeps changes in
                // memory and writes them to disk on Save or when the application quits.
                Write();
            }
        }

        static Dictionary<string, Entry> Entries
        {
            get
            {
                if (s_Entries == null) s_Entries = Read();
                return s_Entries;
            }
        }

        // File layout: { "ints": { key: n }, "floats": { key: x }, "strings": { key: "s" } }.
        static Dictionary<string, Entry> Read()
        {
            var result = new Dictionary<string, Entry>();
            if (string.IsNullOrEmpty(s_FilePath) || !File.Exists(s_FilePath)) return result;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_FilePath)))
                {
                    JsonElement section;
                    if (doc.RootElement.TryGetProperty("ints", out section))
                        foreach (JsonProperty p in section.EnumerateObject())
                            result[p.Name] = new Entry { Kind = Kind.Int, Int = p.Value.GetInt64() };
                    if (doc.RootElement.TryGetProperty("floats", out section))
                        foreach (JsonProperty p in section.EnumerateObject())
                            result[p.Name] = new Entry { Kind = Kind.Float, Float = p.Value.GetDouble() };
                    if (doc.RootElement.TryGetProperty("strings", out section))
                        foreach (JsonProperty p in section.EnumerateObject())
                            result[p.Name] = new Entry { Kind = Kind.String, String = p.Value.GetString() };
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: cannot read " + s_FilePath + ": " + e.Message);
            }
            return result;
        }

        static void Write()
        {
            if (string.IsNullOrEmpty(s_FilePath)) return;
            var ints = new SortedDictionary<string, long>(StringComparer.Ordinal);
            var floats = new SortedDictionary<string, double>(StringComparer.Ordinal);
            var strings = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, Entry> pair in Entries)
            {
                switch (pair.Value.Kind)
                {
                    case Kind.Int: ints[pair.Key] = pair.Value.Int; break;
                    case Kind.Float: floats[pair.Key] = pair.Value.Float; break;
                    default: strings[pair.Key] = pair.Value.String; break;
                }
            }
            var root = new Dictionary<string, object> { { "ints", ints }, { "floats", floats }, { "strings", strings } };
            string json = JsonSerializer.Serialize(root, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            string dir = Path.GetDirectoryName(Path.GetFullPath(s_FilePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string temp = s_FilePath + ".tmp";
            File.WriteAllText(temp, json);
            File.Move(temp, s_FilePath, true);
        }
    }
}
