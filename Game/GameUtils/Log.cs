/*
 * Writes tagged messages to the Unity console, cutting each to its first 1024 characters and
 * filtering by tag. The first time a tag is used, UpdateTags reads its filter value from
 * PlayerPrefs through AddTagPrefs, storing 1 when none exists, and caches it in the static filters
 * dictionary. Only tags whose value is 1 are printed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameUtils
{
    /// <summary>
    /// Key prefixes for PlayerPrefs; a tag name or a counter is appended to form each full key.
    /// </summary>
    public class Tags
    {
        public static string prefKey_tags = "TagKey";
        public static string prefKey_tagCount = "TagCount";
        public static string prefKey_tagLookup = "TagLookup";
    }

    public class Log
    {
        /// <summary>
        /// The default tag is preloaded with 1, so it prints without a PlayerPrefs lookup; any
        /// other value silences a tag.
        /// </summary>
        public static SortedDictionary<string, int> filters = new SortedDictionary<string, int>() { { "JALDALIX", 1 } };
        private static string TAG = "JALDALIX";    
        private static bool IsLogging
        {
            get { return true; }
        }

        public static void Info(string str)
        {
            Info(TAG, str);
        }

        public static void Warning(string str)
        {
            Warning(TAG, str);
        }

        public static void Error(string str)
        {
            Error(TAG, str);
        }

        public static void Info(string TAG, string str)
        {    
            if (!IsLogging) return;

            UpdateTags(TAG);

            // UpdateTags has just run, so the indexer always finds the tag here.
            if (filters[TAG] != 1) return;

            // A 3000-character message prints only its first 1024 characters.
            int strLength = str.Length;
            Debug.Log(TAG + ": " + str.Substring(0, strLength < 1024 ? strLength : 1024));
        }

        public static void Warning(string TAG, string str)
        {
            if (!IsLogging) return;

            UpdateTags(TAG);

            if (filters[TAG] != 1) return;

            int strLength = str.Length;
            Debug.LogWarning(TAG + ": " + str.Substring(0, strLength < 1024 ? strLength : 1024));
        }

        public static void Error(string TAG, string str)
        {
            if (!IsLogging) return;

            UpdateTags(TAG);

            if (filters[TAG] != 1) return;

            int strLength = str.Length;
            Debug.LogError(TAG + ": " + str.Substring(0, strLength<1024 ? strLength : 1024));
        }

        public static void Assert(bool condtn, string msg)
        {
            if (!IsLogging) return;
            
            if (!condtn)
            {
                Debug.LogError(TAG + " : ASSERTED: " + msg);
                // Pauses the editor after logging the failure; Assert does not consult the tag
                // filters.
                Debug.Break();
            }
        }
    

        public static void AddTagPrefs(string tag)
        {
            // -1 marks a tag with no stored value, which is then saved as 1 (enabled).
            int res = PlayerPrefs.GetInt(Tags.prefKey_tags + tag , -1);

            if (res == -1)
            {
                res = 1;
                PlayerPrefs.SetInt(Tags.prefKey_tags + tag, res);
            }

  
            // Appends the tag under TagLookup0, TagLookup1 and so on, then bumps the count; this
            // happens on every call, whether or not the tag already had a stored value.
            int count = PlayerPrefs.GetInt(Tags.prefKey_tagCount, 0);
            PlayerPrefs.SetString(Tags.prefKey_tagLookup + count, tag);
            PlayerPrefs.SetInt(Tags.prefKey_tagCount, count + 1);      
        }

        private static void UpdateTags(string tag)
        {
            // Runs the PlayerPrefs work only the first time a tag is seen in this run.
            if (!filters.ContainsKey(tag))
            {
                AddTagPrefs(tag);
                int res = PlayerPrefs.GetInt(Tags.prefKey_tags + tag, -1);
                filters.Add(tag, res);
            }
        }
    }
}
