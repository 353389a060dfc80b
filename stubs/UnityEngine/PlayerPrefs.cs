// Stand-in for UnityEngine's PlayerPrefs: typed key/value pairs kept in memory and, once FilePath
// is set, written through to a readable JSON file:
// {"key": {"type": "int|float|string", "value": ...}, ...}
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's PlayerPrefs also has Save and DeleteAll, which this stub lacks; Unity writes changes
    /// to disk on Save or on quit, not on each call.
    /// </summary>
    public static class PlayerPrefs
    {
        private enum Kind
        {
            Int,
            Float,
            String
        }

        private struct Entry
        {
            public Kind Kind;
            public object Value;
        }

        private static readonly Dictionary<string, Entry> Entries = new Dictionary<string, Entry>();
        private static string _filePath;

        // Stand-in only. Setting it loads that file (no file: empty prefs) and every Set/Delete
        // rewrites it at once; null keeps the prefs in memory only (and starts them empty).
        public static string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                Entries.Clear();
                if (value != null && File.Exists(value))
                {
                    Load(value);
                }
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, Kind.Int, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, Kind.Float, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, Kind.String, value ?? string.Empty);
        }

        // As Unity, a key stored as another type reads as the default.
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Entries.TryGetValue(key, out Entry e) && e.Kind == Kind.Int ? (int)e.Value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Entries.TryGetValue(key, out Entry e) && e.Kind == Kind.Float ? (float)e.Value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Entries.TryGetValue(key, out Entry e) && e.Kind == Kind.String ? (string)e.Value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Entries.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Entries.Remove(key))
            {
                Write();
            }
        }

        private static void Set(string key, Kind kind, object value)
        {
            Entries[key] = new Entry { Kind = kind, Value = value };
            Write();
        }

        private static void Write()
        {
            if (_filePath == null)
            {
                return;
            }
            using MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                writer.WriteStartObject();
                foreach (KeyValuePair<string, Entry> pair in Entries)
                {
                    writer.WriteStartObject(pair.Key);
                    switch (pair.Value.Kind)
                    {
                        case Kind.Int:
                            writer.WriteString("type", "int");
                            writer.WriteNumber("value", (int)pair.Value.Value);
                            break;
                        case Kind.Float:
                            writer.WriteString("type", "float");
                            writer.WriteNumber("value", (float)pair.Value.Value);
                            break;
                        default:
                            writer.WriteString("type", "string");
                            writer.WriteString("value", (string)pair.Value.Value);
                            break;
                    }
                    writer.WriteEndObject();
                }
                writer.WriteEndObject();
            }
            string directory = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            Directory.CreateDirectory(directory);
            File.WriteAllBytes(_filePath, stream.ToArray());
        }

        private static void Load(string path)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path, Encoding.UTF8));
                foreach (JsonProperty property in document.RootElement.EnumerateObject())
                {
                    JsonElement value = property.Value.GetProperty("value");
                    switch (property.Value.GetProperty("type").GetString())
                    {
                        case "int":
                            Entries[property.Name] = new Entry { Kind = Kind.Int, Value = value.GetInt32() };
                            break;
                        case "float":
                            Entries[property.Name] = new Entry { Kind = Kind.Float, Value = value.GetSingle() };
                            break;
                        case "string":
                            Entries[property.Name] = new Entry { Kind = Kind.String, Value = value.GetString() };
                            break;
                        default:
                            Debug.LogError("PlayerPrefs: " + path + ": unknown type for key \"" + property.Name + "\"");
                            break;
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException)
            {
                Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
        }
    }
}
