/*
 * Keeps a user's id, display name and registration token. ToDictionary writes only the version, id
 * and token, under keys matching the field names.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserData
{
    public string m_userId;
    public string m_displayName;
    public string m_regToken;
    public long m_version = 2;

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();

        result.Add("m_version", m_version);
        result.Add("m_userId", m_userId);
        result.Add("m_regToken", m_regToken);

        return result;
    }
}
