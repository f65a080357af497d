using System;

/// <summary> One mine: its id and codename, what its levels cost, what a level earns per work cycle, and the cycle. </summary>
[Serializable]
public class MineConfigModel
{
    public string m_id;
    public string m_codename;
    public string m_title;
    /// <summary> Cost of the first level; each level after costs m_costGrowth times the one before. </summary>
    public double m_costBase;
    public double m_costGrowth;
    /// <summary> What one level earns per work cycle. </summary>
    public double m_profit;
    public double m_seconds;
}
