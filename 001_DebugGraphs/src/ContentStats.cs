using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's content for the progression simulation (on the "ContentStats" debug object): the mines and their unlock
/// steps; and snapshots of what each mine's profit is made of.
/// </summary>
public class ContentStats : ProgressGameBase
{
    public AssetMineConfig m_progressBars;
    public Dictionary<string, AssetUnlock> m_unlockDictionary = new Dictionary<string, AssetUnlock>();
    public ProfitSnapshot m_profitSnapshot;

    public void SetupStatsData()
    {
        m_progressBars = GetMineConfigAsset();
        m_unlockDictionary.Clear();
        foreach (MineConfigModel config in m_progressBars.AssetData)
        {
            m_unlockDictionary[config.m_id] = GetUnlockAsset(config.m_id);
        }
    }

    /// <summary> Adds to m_profitSnapshot the profit components of each mine of the game now. </summary>
    [ContextMenu("Profit Snapshot")]
    public void TakeProfitSnapshot()
    {
        ProfitSnapshot.MineEntry entry = new ProfitSnapshot.MineEntry();
        int index = 0;
        foreach (ProgressController.PCState mine in s_gameState.m_progressControllerState.Values)
        {
            entry.mines[index].m_mineId = mine.m_progressId;
            entry.mines[index++].Set(mine);
        }
        m_profitSnapshot.m_upgradesCount = s_gameState.m_upgradesUnlocked.Count;
        m_profitSnapshot.m_dataList.Add(entry);
    }
}
