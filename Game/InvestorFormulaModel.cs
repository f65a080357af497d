using System;
using System.Collections.Generic;

/// <summary>
/// The investor formula: claimable investors are m_multiplier * sqrt(session earnings / m_divisor); a claim
/// multiplies profit by at most m_maxMultiplePerSession; a claim without a reset costs m_noResetCost gold.
/// </summary>
[Serializable]
public class InvestorFormulaModel
{
    public double m_multiplier;
    public double m_divisor;
    public double m_maxMultiplePerSession;
    public int m_noResetCost;
    public List<InvestorBonusModel> m_bonusData = new List<InvestorBonusModel>();
}
