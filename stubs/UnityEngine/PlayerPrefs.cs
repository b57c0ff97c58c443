// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, a key/value store kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;     // value stored as "i:<int>" or "s:<string>"
        static string loadedFrom;

        static string FilePath => Path.Combine(Engine.persistentDataPath ?? "", "PlayerPrefs.txt");
        static Dictionary<string, string> Data
        {
            get
            {
                string path = FilePath;
                if (data != null && loadedFrom == path) return data;
                data = new Dictionary<string, string>(); loadedFrom = path;
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) data[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return data;
            }
        }
        static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in data) sb.Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(kv.Value)).Append('\n');
            string dir = Path.GetDirectoryName(loadedFrom);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(loadedFrom, sb.ToString());
        }
        /// <summary>
        /// Each SetInt or SetString, and each DeleteKey that removes a key, rewrites the whole file
        /// at once. Unity keeps such changes in memory until PlayerPrefs.Save or application quit,
        /// and this stub has no public Save.
        /// </summary>
        static void Set(string key, string value) { Data[key] = value; Save(); }

        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static int GetInt(string key) =>
            Data.TryGetValue(key, out string v) && v.StartsWith("i:") && int.TryParse(v.Substring(2), out int r) ? r : 0;
        public static string GetString(string key, string defaultValue) =>
            Data.TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static void SetString(string key, string value) => Set(key, "s:" + (value ?? ""));

        internal static void ClearCache() { data = null; loadedFrom = null; }
    }
}
