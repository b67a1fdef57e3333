// Stand-in for the Unity engine: PlayerPrefs, kept in the file PlayerPrefs.txt in EngineHost.PrefsFolder
// (written by Save and when the program quits, as Unity does), so values survive a restart of the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Keeps int, float and string prefs in one in-memory dictionary that is read lazily from a
    /// tab-separated text file and written back only by Save or Forget(false), unlike Unity's
    /// platform stores such as the Windows registry.
    /// </summary>
    public class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(EngineHost.PrefsFolder, "PlayerPrefs.txt"); } }

        // One line per key: type letter, key, value (key and text escaped).
        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                // If EngineHost.PrefsFolder changes, values that were set but not saved are
                // dropped and the new folder's file is read instead; Unity's single store never
                // does this.
                if (values != null && loadedFrom == file) return values;
                values = new Dictionary<string, object>();
                loadedFrom = file;
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Uri.UnescapeDataString(p[1]);
                        if (p[0] == "i") values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                        else if (p[0] == "f") values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                        else values[key] = Uri.UnescapeDataString(p[2]);
                    }
                }
                return values;
            }
        }

        static void Write()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string key = Uri.EscapeDataString(kv.Key);
                if (kv.Value is int) lines.Add("i\t" + key + "\t" + ((int)kv.Value).ToString(CultureInfo.InvariantCulture));
                else if (kv.Value is float) lines.Add("f\t" + key + "\t" + ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
                else lines.Add("s\t" + key + "\t" + Uri.EscapeDataString((string)kv.Value));
            }
            Directory.CreateDirectory(EngineHost.PrefsFolder);
            File.WriteAllLines(FilePath, lines);
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
        }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save() { Write(); }

        // Host reset: erase deletes the saved file; otherwise the program quits, which saves the
        // values, and the next use reads them back as after a restart.
        internal static void Forget(bool erase)
        {
            if (erase)
            {
                if (File.Exists(FilePath)) File.Delete(FilePath);
            }
            else if (values != null && loadedFrom == FilePath)
            {
                Write();
            }
            values = null;
        }
    }
}
