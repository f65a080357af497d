/*
 * A Unity ScriptableObject asset that stores profit breakdowns alongside an upgrade count. It
 * keeps a list of entries, and each entry holds ten per-mine Data records whose numbers are filled
 * from a ProgressController.PCState through Data.Set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfitSnapshot : ScriptableObject {

    [Serializable]
    public class Data {
        public string m_mineId = String.Empty;
        public double mineCount;
        public double baseProfit;
        public double profitBonus;
        public double unlockProfitBonus;
        public double upgradeProfitBonus;
        public double purchasedProfirBonus;
        public double claimCount;
        public double claimBonus;
        public double adBonus;
        public double profitPerSec;
        /// <summary>
        /// Passes every numeric field by ref to GetProfitComponents, so whatever that method writes
        /// lands directly in this record; profitPerSec comes before adBonus here, so the order must
        /// match that method's parameters.
        /// </summary>
        public void Set(ProgressController.PCState state) {
            state.GetProfitComponents(
                ref mineCount,
                ref baseProfit,
                ref profitBonus,
                ref unlockProfitBonus,
                ref upgradeProfitBonus,
                ref purchasedProfirBonus,
                ref claimCount,
                ref claimBonus,
                ref profitPerSec,
                ref adBonus
                );
        }
    }

    [Serializable]
    public class MineEntry {
        /// <summary>
        /// A new entry starts with ten non-null records, so indexes 0 to 9 can be used without
        /// creating them first.
        /// </summary>
        public Data[] mines = new Data[] {
            new Data(),
            new Data(),
            new Data(),
            new Data(),
            new Data(),
            new Data(),
            new Data(),
            new Data(),
            new Data(),
            new Data(),
        };
    }

    public int m_upgradesCount;
    /// <summary>
    /// Initialized so a freshly created asset starts with an empty, non-null list.
    /// </summary>
    public List<MineEntry> m_dataList = new List<MineEntry>();
}
