// Part of the stand-in for the Unity engine: PlayerPrefs, kept in a JSON file in the user's folder
// (ApplicationData/UnityPlayerPrefs.json), or in the file that UNITY_PLAYERPREFS_FILE names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE") is string p && p.Length > 0
            ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UnityPlayerPrefs.json");

        // Values are stored with a type mark: "i:" for int, "s:" for string.
        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static string Get(string key, string mark) => Values.TryGetValue(key, out string v) && v.StartsWith(mark) ? v.Substring(2) : null;
        static void Set(string key, string value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, "i:") is string v ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static string GetString(string key, string defaultValue = "") => Get(key, "s:") ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, "s:" + value);

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }
}
