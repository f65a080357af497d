using System.Collections.Generic;
using UnityEngine;

/// <summary> The leaderboard's buckets (Resources/Ladder.json), ascending: a player races in the last bucket whose m_minEarnings the week started above. </summary>
public class AssetLadder : ScriptableObject
{
    public List<LadderModel> m_assetData = new List<LadderModel>();
}
