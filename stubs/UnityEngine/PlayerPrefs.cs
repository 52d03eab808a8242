// Stand-in for the Unity engine: PlayerPrefs, kept in a plain text file in persistentDataPath
// ("key=value" lines; %, =, CR and LF escaped as in URIs), read on first use and written by Save().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_Keys;

        static PlayerPrefs()
        {
            // A reset drops the cached keys, so unsaved changes are lost and the file is read
            // again on next use.
            Frames.Resetting += () => s_Keys = null;
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, string> Keys
        {
            get
            {
                if (s_Keys == null)
                {
                    s_Keys = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0)
                            {
                                s_Keys[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                            }
                        }
                    }
                }
                return s_Keys;
            }
        }

        public static bool HasKey(string key)
        {
            return Keys.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Keys.Remove(key);
        }

        public static int GetInt(string key)
        {
            string value;
            return Keys.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
        }

        public static void SetInt(string key, int value)
        {
            Keys[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetString(string key)
        {
            string value;
            return Keys.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Keys[key] = value;
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Keys)
            {
                lines.Add(Escape(pair.Key) + "=" + Escape(pair.Value));
            }
            // Prefs reach the file only here, while Unity also writes them when the application
            // quits.
            File.WriteAllLines(FilePath, lines);
        }

        // Only what would break a line is escaped, so the file stays readable.
        private static string Escape(string text)
        {
            return text.Replace("%", "%25").Replace("=", "%3D").Replace("\r", "%0D").Replace("\n", "%0A");
        }
    }
}
