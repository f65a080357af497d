using System.Collections.Generic;
using UnityEngine;

/// <summary> The mines, "0" to "9": Resources/MineConfig.json. </summary>
public class AssetMineConfig : ScriptableObject
{
    public List<MineConfigModel> AssetData = new List<MineConfigModel>();
}
