using System;

/// <summary> From earnings of magnitude m_activateAtMagnitude (log10) on, each investor adds m_bonus to profit. </summary>
[Serializable]
public class InvestorBonusModel
{
    public int m_activateAtMagnitude;
    public double m_bonus;
}
