// Stand-in for the Unity engine: PlayerPrefs (ints) kept in memory, read lazily from and saved to persistentDataPath/PlayerPrefs.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> s_Values = new Dictionary<string, int>();
        static bool s_Loaded;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                if (!s_Loaded)
                {
                    s_Loaded = true;
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.LastIndexOf('\t'), v;
                            if (tab > 0 && int.TryParse(line.Substring(tab + 1), out v)) s_Values[line.Substring(0, tab)] = v;
                        }
                }
                return s_Values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        /// <summary>Writes "key\tvalue" lines and traces "prefs" as "key=value, ..." (keys in ordinal order).</summary>
        public static void Save()
        {
            var pairs = Values.OrderBy(p => p.Key, StringComparer.Ordinal).ToList();
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, pairs.Select(p => p.Key + "\t" + p.Value));
            EngineHost.Emit("prefs", string.Join(", ", pairs.Select(p => p.Key + "=" + p.Value)));
        }

        /// <summary>For EngineHost.Reset: forget every value and do not read the disk again.</summary>
        internal static void ResetForHost() { s_Values.Clear(); s_Loaded = true; }
    }
}
