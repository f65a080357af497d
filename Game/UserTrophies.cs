/*
 * Keeps a trophy count with a record version and copies both to and from a dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserTrophies
{
    public double m_count;
    public int m_version = 3;
    
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        result.Add("m_count", m_count);
        result.Add("m_version", m_version);

        return result;
    }

    /// <summary>
    /// A missing or unconvertible entry is logged, not thrown. m_version may already be updated
    /// while m_count keeps its previous value.
    /// </summary>
    public void FromDictionary(Dictionary<string, System.Object> dict)
    {
        try
        {
            m_version = Convert.ToInt32(dict["m_version"]);
            m_count = Convert.ToDouble(dict["m_count"]);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
    }
}
