// Stand-in for the engine's PlayerPrefs (engine not available here): typed key/values kept in a file in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, object> s_Values;

        private static string FilePath { get { return Path.Combine(EngineHost.DataFolder, FileName); } }

        // One line per key: type letter (i/f/s), key and value, tab-separated, key and string value in base64.
        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Decode(p[1]);
                        if (p[0] == "i") s_Values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                        else if (p[0] == "f") s_Values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                        else s_Values[key] = Decode(p[2]);
                    }
                }
                return s_Values;
            }
        }

        private static string Encode(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }
        private static string Decode(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }

        public static void Save()
        {
            if (s_Values == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in s_Values)
            {
                if (kv.Value is int) sb.Append("i\t").Append(Encode(kv.Key)).Append('\t').Append(((int)kv.Value).ToString(CultureInfo.InvariantCulture));
                else if (kv.Value is float) sb.Append("f\t").Append(Encode(kv.Key)).Append('\t').Append(((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
                else sb.Append("s\t").Append(Encode(kv.Key)).Append('\t').Append(Encode((string)kv.Value));
                sb.Append('\n');
            }
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllText(FilePath, sb.ToString());
        }

        internal static void Forget() { s_Values = null; }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Every set rewrites the whole file at once, whereas Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }
    }
}
