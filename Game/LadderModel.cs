using System;

/// <summary> One leaderboard bucket: its name, and the lifetime earnings a week must start with to race in it. </summary>
[Serializable]
public class LadderModel
{
    public string m_bucketName;
    public double m_minEarnings;
}
