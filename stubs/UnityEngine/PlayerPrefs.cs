// Stand-in for the Unity engine: PlayerPrefs, kept in a file (Host.PrefsPath, or the UNITY_PREFS_PATH
// environment variable) so that saves survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        // Each line: kind (i, f, s), key and value, the key and value Base64-encoded.
        internal static void LoadFrom(string path)
        {
            _values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split(' ');
                if (parts.Length != 3) continue;
                _values[Decode(parts[1])] = parts[0] + Decode(parts[2]);
            }
        }

        public static void Save()
        {
            string path = Host.PrefsPath;
            if (path == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in _values)
                sb.Append(pair.Value[0]).Append(' ').Append(Encode(pair.Key)).Append(' ').Append(Encode(pair.Value.Substring(1))).Append('\n');
            File.WriteAllText(path, sb.ToString());
        }

        private static string Encode(string s)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        }

        private static string Decode(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        private static void Set(string key, char kind, string value)
        {
            _values[key] = kind + value;
            // Every Set, DeleteKey and DeleteAll rewrites the whole file at once in this stub,
            // while Unity keeps changes in memory and writes them to disk only on Save or when the
            // application quits.
            Save();
        }

        private static string Get(string key, char kind)
        {
            string v;
            if (!_values.TryGetValue(key, out v) || v[0] != kind) return null;
            return v.Substring(1);
        }

        public static bool HasKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            _values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            _values.Clear();
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value ?? "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string v = Get(key, 's');
            return v ?? defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }
    }
}
