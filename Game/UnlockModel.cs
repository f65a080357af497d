using System;

/// <summary> One unlock step: at level m_level of mine m_id ("all": of every mine) profit is multiplied by m_bonusMult. </summary>
[Serializable]
public class UnlockModel
{
    public string m_id;
    public int m_level;
    public double m_bonusMult;
    public string m_title;
    public string m_description;
}
