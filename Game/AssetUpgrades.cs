using System.Collections.Generic;
using UnityEngine;

/// <summary> Upgrade rows in buying order: Resources/Upgrades.json, Managers.json, InvestorUpgrades.json. </summary>
public class AssetUpgrades : ScriptableObject
{
    public List<UpgradeModel> AssetData = new List<UpgradeModel>();
}
