// Stand-in for UnityEngine.PlayerPrefs (Unity engine): saved to PlayerPrefs.json in $UNITY_PLAYERPREFS or the temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_dictValues;
        private static string s_strLoadedPath;

        private static string FilePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return Path.Combine(string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder, "PlayerPrefs.json");
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (s_dictValues == null || path != s_strLoadedPath)
                {
                    s_strLoadedPath = path;
                    s_dictValues = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        var saved = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
                        foreach (var pair in saved)
                        {
                            s_dictValues[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                        }
                    }
                }
                return s_dictValues;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int n ? n : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>
        /// Changes reach the file only through Save here. Unity also writes PlayerPrefs when the
        /// application quits, but this stub saves nothing on its own.
        /// </summary>
        public static void Save()
        {
            string path = FilePath;
            Dictionary<string, object> values = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}
