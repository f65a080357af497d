/*
 * Holds one player's leaderboard row and converts it to and from a string-keyed dictionary.
 * ToDictionary writes the version and the stored fields. FromDictionary reads them back in tiers
 * keyed on the stored version, so an older record fills only the fields its version had and leaves
 * the rest untouched. Doubles are read through ReadDoubleFromDict, which yields 0 for a missing
 * key, while long fields use the dictionary indexer and throw when their key is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameUtils;

[System.Serializable]
public class BoardEntry
{
    public string m_userId;
    public string m_displayName;
    public double m_score;
    public long m_bucket;
    public double m_pps;
    public double m_startOfWeekEarnings;
    public double m_weeklyEarnings;
    public double m_lifetimeEarnings;
    public double m_claimBonus;
    public double m_purchBonus;//New in V3
    public double m_tapTime;//New in V3
    public long m_resets;//New in V3
    /// <summary>
    /// ToDictionary writes this version. FromDictionary replaces it with the stored record's
    /// version, so a loaded old entry keeps its old number and writes it again on the next save.
    /// </summary>
    public long m_version = 4;

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();

        result.Add("m_version", m_version);
        result.Add("m_userId", m_userId);
        result.Add("m_displayName", m_displayName);
        result.Add("m_score", m_score);
        result.Add("m_bucket", m_bucket);
        result.Add("m_pps", m_pps);
        result.Add("m_startOfWeekEarnings", m_startOfWeekEarnings);
        result.Add("m_weeklyEarnings", m_weeklyEarnings);
        result.Add("m_lifetimeEarnings", m_lifetimeEarnings);
        result.Add("m_resets", m_resets);
        result.Add("m_purchBonus", m_purchBonus);
        result.Add("m_tapTime", m_tapTime);

        return result;
    }

    /// <summary>
    /// Returns true only when every read for the stored version succeeded. On an exception it logs
    /// and returns false, but fields assigned before the failure keep their new values.
    /// </summary>
    public bool FromDictionary(Dictionary<string, System.Object> copyFrom)
    {
        bool retVal = false;
        if (copyFrom != null && copyFrom.ContainsKey("m_version"))
        {
            try
            {
                //V1
                m_version = Convert.ToInt64(copyFrom["m_version"]);
                if(m_version >= 1)
                {
                    m_userId = copyFrom["m_userId"] as string;
                    // A null name makes the StartsWith check below throw, which fails the whole
                    // load. A name starting with "Player " is regenerated from the user id only if
                    // it has at least 19 characters: the 7-character prefix plus 12 more.
                    m_displayName = copyFrom["m_displayName"] as string;
                    
                    //change anonymous name to match the generated one.
                    if(m_displayName.StartsWith("Player ") &&
                        m_displayName.Length > 18)
                    {
                        m_displayName = GooglePlayLogin.GenerateAnonymousName(m_userId);
                    }
                    else if(m_displayName.Equals("Anonymous"))
                    {
                        m_displayName = GooglePlayLogin.GenerateAnonymousName(m_userId);
                    }
                    m_score = copyFrom.ReadDoubleFromDict("m_score");
                    // Unlike the doubles, a missing m_bucket key throws KeyNotFoundException and
                    // fails the load.
                    m_bucket = Convert.ToInt64(copyFrom["m_bucket"]);
                }

                if (m_version >= 2)
                {
                    m_pps = copyFrom.ReadDoubleFromDict("m_pps");
                    m_startOfWeekEarnings = copyFrom.ReadDoubleFromDict("m_startOfWeekEarnings");
                    m_lifetimeEarnings = copyFrom.ReadDoubleFromDict("m_lifetimeEarnings");
                    m_weeklyEarnings = copyFrom.ReadDoubleFromDict("m_weeklyEarnings");
                }
                if(m_version >= 3)
                {
                    m_resets = Convert.ToInt64(copyFrom["m_resets"]);
                    m_purchBonus = copyFrom.ReadDoubleFromDict("m_purchBonus");
                    m_tapTime = copyFrom.ReadDoubleFromDict("m_tapTime");
                }
                else//Not reset, but make sure we can at least check for the Purchase Bonus.. It'll come in handy
                {
                    // Records older than version 3 may still carry m_purchBonus. A bad value there
                    // is ignored rather than failing the load.
                    try
                    {
                        if (copyFrom.ContainsKey("m_purchBonus"))
                        {
                            m_purchBonus = copyFrom.ReadDoubleFromDict("m_purchBonus");
                        }
                    }
                    catch (Exception)
                    {
                        //NO BIG DEAL, likely just don't have the bonus.
                    }
                    
                }

                retVal = true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            }
        }
        else
        {
            Debug.LogError("CopyFrom was null or does not contain correct data");
        }
        return retVal;
    }
}
