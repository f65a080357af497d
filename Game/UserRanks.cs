/*
 * Tracks a player's past ranks and best rank. ToDictionary packs at most the last kMaxRankHistory
 * ranks into one underscore-joined string. FromDictionary reads the version, the best rank and
 * that string, then ParseRanks turns the string back into list entries. ParseRanks depends on
 * m_version, so FromDictionary must set the version before parsing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameUtils;

[System.Serializable]
public class UserRanks
{
    public List<int> m_rankHistory = new List<int>();//These no longer get saved
    /// <summary>
    /// Holds the last string read by FromDictionary. ToDictionary rebuilds its string from
    /// m_rankHistory instead of using this field.
    /// </summary>
    public string m_rankHistoryStr;
    public const int kMaxRankHistory = 10;
    public int m_topRank = int.MaxValue;
    public int m_version = 3;
    
    public Dictionary<string, object> ToDictionary()
    {
        string rankHistStr = string.Empty;
        // Writes at most the last ten ranks, newest index first, joined by "_": for a list of 5,
        // 8, 3 this gives "3_8_5".
        int oldest = Math.Max(0, m_rankHistory.Count - kMaxRankHistory);
        for(int i = m_rankHistory.Count - 1; i >= oldest; i--)
        {
            rankHistStr += m_rankHistory[i];
            if(i > oldest)
            {
                rankHistStr += "_";
            }
        }

        Dictionary<string, object> result = new Dictionary<string, object>();

        result.Add("m_rankHistoryStr", rankHistStr);
        result.Add("m_topRank", m_topRank);
        result.Add("m_version", m_version);

        return result;
    }

    /// <summary>
    /// A missing key throws KeyNotFoundException, which is logged. Fields read before the failure
    /// stay updated, and ParseRanks is not run. The list is not cleared first, so a second call
    /// appends to the ranks already held.
    /// </summary>
    public void FromDictionary(Dictionary<string, System.Object> dict)
    {
        try
        {
            m_version = Convert.ToInt32(dict["m_version"]);
            m_topRank = Convert.ToInt32(dict["m_topRank"]);
            m_rankHistoryStr = Convert.ToString(dict["m_rankHistoryStr"]);

            ParseRanks(m_rankHistoryStr);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
    }

    public bool ParseRanks(string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            // Strings from before version 2 are reversed character by character before splitting,
            // so "12_3" becomes "3_21".
            if (m_version < 2 && !String.IsNullOrEmpty(str))
            {

                char[] revStrArray = str.ToCharArray();
                Array.Reverse(revStrArray);
                str = new string(revStrArray);
            }

            string[] rankSplit = str.Split('_');
            // Fixed before the loop, so every token is inserted at the same index. Tokens that are
            // not integers are skipped, such as the empty token from "3__5".
            int count = m_rankHistory.Count;
            if (rankSplit.Length > 0)
            {
                foreach (string rankStr in rankSplit)
                {
                    try
                    {
                        int rank = -1;
                        // The newest comes first, so each rank goes before those of this string
                        // already read; together they follow any already in the list.
                        if (Int32.TryParse(rankStr, out rank))
                        {
                            m_rankHistory.Insert(count, rank);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Could not parse rank: " + e.Message);

                        //dont leave
                    }
                }
            }
            return true;
        }
        // Null or empty input returns false and leaves the list unchanged.
        return false;
    }
}
