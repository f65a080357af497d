// Stand-in for the Unity engine's PlayerPrefs and Application: preferences kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class Application
    {
        /// <summary> True when GAME_EDITOR is 1: the game runs as in the engine's editor. </summary>
        public static bool isEditor
        {
            get { return Environment.GetEnvironmentVariable("GAME_EDITOR") == "1"; }
        }

        public static string identifier
        {
            get { return "com.example.idlemines"; }
        }

        /// <summary> Hands the URL to the machine's handler for it: here it is logged. </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Open URL: " + url);
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary> GAME_DATA_PATH when set, else a folder of the user's local application data. </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IdleMines") : path;
            }
        }
    }

    /// <summary> Each value is stored with its type, so GetInt of a string key gives the default, as in the engine. </summary>
    public class PlayerPrefs
    {
        static readonly object s_lock = new object();
        static Dictionary<string, string> s_values;
        static string s_file;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values == null || file != s_file)
                {
                    s_file = file;
                    s_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        static string Get(string key, string type)
        {
            lock (s_lock)
            {
                string value;
                return Values.TryGetValue(key, out value) && value.StartsWith(type) ? value.Substring(type.Length) : null;
            }
        }

        static void Set(string key, string value)
        {
            lock (s_lock)
            {
                Values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(s_file));
                File.WriteAllText(s_file, JsonSerializer.Serialize(s_values));
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value = Get(key, "i:");
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s:" + value);
        }
    }
}
