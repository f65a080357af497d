using System.Collections.Generic;

/// <summary>
/// The game's content for the progression simulation (on the "ContentStats" debug object): the mines and their unlock
/// steps.
/// </summary>
public class ContentStats : ProgressGameBase
{
    public AssetMineConfig m_progressBars;
    public Dictionary<string, AssetUnlock> m_unlockDictionary = new Dictionary<string, AssetUnlock>();

    public void SetupStatsData()
    {
        m_progressBars = GetMineConfigAsset();
        m_unlockDictionary.Clear();
        foreach (MineConfigModel config in m_progressBars.AssetData)
        {
            m_unlockDictionary[config.m_id] = GetUnlockAsset(config.m_id);
        }
    }
}
