using System.Collections.Generic;
using UnityEngine;

/// <summary> The investor formula (Resources/InvestorFormula.json); the game uses its first row. </summary>
public class AssetInvestorFormula : ScriptableObject
{
    public List<InvestorFormulaModel> AssetData = new List<InvestorFormulaModel>();
}
