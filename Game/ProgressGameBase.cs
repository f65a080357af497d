using System;
using System.Collections.Generic;
using System.Linq;
using GameUtils;
using UnityEngine;

/// <summary>
/// Base of the game's scripts. On Awake it links (OnLink finds its children and hooks its buttons), then runs
/// ChildAwake; Start and Update run ChildStart and ChildUpdate. A subclass that declares one of those engine
/// messages itself takes it over, as the engine calls the most derived one.
/// </summary>
public class ProgressGameBase : MonoBehaviour
{
    public enum UpgradeCurrency
    {
        Cash,
        Investors
    }

    public enum UpgradeType
    {
        Upgrade,
        EasyUpgrade
    }

    /// <summary> A store multiplier of profit (or speed) that lasts until m_expires (local time). </summary>
    [Serializable]
    public class TempBonus
    {
        public string m_id;
        public double m_multiplier;
        public bool m_isTimeBonus;
        public DateTime m_expires;
    }

    /// <summary> The whole persistent game state: public fields, saved by the Binarizer and set by name by SetGameData. </summary>
    [Serializable]
    public class State
    {
        public int m_version = Versions.GameState.CLAIM_RESET_FIXUP_0;
        public DateTime m_lastSaved;
        public double m_funds;
        public Scienmetic m_sessionEarningsSci;
        public Scienmetic m_lifetimeEarningsSci;

        /// <summary> The session's earnings as a double: one value with m_sessionEarningsSci. </summary>
        public double m_sessionEarnings
        {
            get { return m_sessionEarningsSci.ToDecimal(); }
            set { m_sessionEarningsSci = new Scienmetic(value); }
        }

        /// <summary> The lifetime earnings as a double: one value with m_lifetimeEarningsSci. </summary>
        public double m_lifetimeEarnings
        {
            get { return m_lifetimeEarningsSci.ToDecimal(); }
            set { m_lifetimeEarningsSci = new Scienmetic(value); }
        }
        public double m_lastWeekEndEarnings;
        public int m_storeCurrency;
        public Dictionary<string, ProgressController.PCState> m_progressControllerState = new Dictionary<string, ProgressController.PCState>();
        /// <summary> Mine id ("all" for all mines) to the number of its unlock steps earned. </summary>
        public Dictionary<string, int> m_lastUnlockPerID = new Dictionary<string, int>();
        /// <summary> Levels a buy button buys: 1, 10, 100, or -1 for as many as the funds allow. </summary>
        public double m_buyCount = 1;
        public double m_musicVolume = 1;
        public double m_soundVolume = 1;
        public double m_purchasedProfitBonus = 1;
        public double m_purchasedTimeBonus = 1;
        /// <summary> The investors owned. </summary>
        public double m_investorsSci;
        public double m_investorBonus;
        public double m_newInvestors;
        public double m_resets;
        public double m_investorsSpent;
        public double m_adBonusMultiplier = 1;
        public DateTime m_adWatchStartDT;
        /// <summary> When the ad bonus ends (UTC). </summary>
        public DateTime m_adWatchDueDT;
        public int m_adsWatched;
        public int m_lastAdProvider;
        [NonSerialized]
        private TimerTask m_adBonusTimer;

        public int AdBonusMultiplier
        {
            set { m_adBonusMultiplier = value; }
        }

        /// <summary> The ad bonus timer while it runs; after a load, it is started again for the time left. </summary>
        public TimerTask GetAdBonusTimer()
        {
            if ((m_adBonusTimer == null || m_adBonusTimer.Canceled) && m_adWatchDueDT > DateTime.UtcNow)
            {
                m_adBonusTimer = Scheduler.ScheduleTask(m_adWatchDueDT.ToLocalTime(), DateTime.Now, 0);
            }
            return m_adBonusTimer != null && !m_adBonusTimer.Complete && !m_adBonusTimer.Canceled ? m_adBonusTimer : null;
        }

        public void SetAdBonusTimer(TimerTask timer)
        {
            m_adBonusTimer = timer;
        }

        /// <summary> While the ad bonus runs: its multiplier, at most 5 over six hours left, 3 over three, else 2. </summary>
        public double AdBonus()
        {
            double hoursLeft = (m_adWatchDueDT - DateTime.UtcNow).TotalHours;
            return hoursLeft <= 0 ? 1 : Math.Min(m_adBonusMultiplier, hoursLeft > 6 ? 5 : hoursLeft > 3 ? 3 : 2);
        }
        public List<TempBonus> m_tempBonuses = new List<TempBonus>();
        /// <summary> Gold subscriptions held: product id to the gold they bring. </summary>
        public Dictionary<string, int> m_goldSubscriptions = new Dictionary<string, int>();
        /// <summary> The name chosen for the leaderboard; empty for the account's own. </summary>
        public string m_displayName = "";
        public int m_nameChangesLeft = 3;
        /// <summary> Notifications: 0 with sound, 1 silenced. </summary>
        public int m_notiSettings;
        public bool m_didLoginToGPGS;
        public bool m_stayAnonymous;
        /// <summary> The tutorial's hints shown so far, 0 to 8 (done). </summary>
        public int m_tutorialStage;
        /// <summary> The rank on the leaderboard, 1 the best; 0 for none. Kept through the week, so after its end it is last week's final rank. </summary>
        public int m_lastRank;
        public int m_bestRank = int.MaxValue;
        public bool m_leaderboardUnlocked;
        /// <summary> The ladder's tutorial has been shown. </summary>
        public bool m_ladderAgreement;
        /// <summary> The competition week these numbers belong to; 0 before the first connection. </summary>
        public int m_weekOfYear;
        /// <summary> The week ended since the leaderboard was last shown: its summary waits. </summary>
        public bool m_weekChanged;
        /// <summary> Last week's final rank waits to be committed to the player's rank history. </summary>
        public bool m_weekEndRankUpdate;
        /// <summary> Lifetime earnings when last week started, and when it ended (this week's start). </summary>
        public double m_lastWeekStartEarnings;
        public double m_trophyCount;
        /// <summary> User id to the rank first seen for them on the board. </summary>
        public Dictionary<string, int> m_playerRanks = new Dictionary<string, int>();
        /// <summary> The upgrades bought, as "type/unique id". </summary>
        public List<string> m_upgradesUnlocked = new List<string>();
        public bool m_easyUpgradesUnlocked = true;

        public bool EasyUpgradesUnlocked
        {
            get { return m_easyUpgradesUnlocked; }
        }

        /// <summary> The product of the store bonuses of that kind that have not expired. </summary>
        public double TempBonusMultiplier(bool timeBonus)
        {
            double multiplier = 1;
            foreach (TempBonus bonus in m_tempBonuses)
            {
                if (bonus.m_isTimeBonus == timeBonus && bonus.m_expires > DateTime.Now)
                {
                    multiplier *= bonus.m_multiplier;
                }
            }
            return multiplier;
        }

        /// <summary> Drops the store bonuses that have expired and gives the mines their new profit. </summary>
        public void UpdateTempBonus()
        {
            m_tempBonuses.RemoveAll(bonus => bonus.m_expires <= DateTime.Now);
            foreach (ProgressController.PCState mine in m_progressControllerState.Values)
            {
                mine.UpdateProfitPerSec();
            }
        }

        public bool GetIsUpgradeUnlocked(UpgradeModel.UpgradeModelType type, string uniqueId)
        {
            return m_upgradesUnlocked.Contains(type + "/" + uniqueId);
        }

        public void SetIsUpgradeUnlocked(UpgradeModel.UpgradeModelType type, string uniqueId, bool unlocked)
        {
            m_upgradesUnlocked.Remove(type + "/" + uniqueId);
            if (unlocked)
            {
                m_upgradesUnlocked.Add(type + "/" + uniqueId);
            }
        }

        /// <summary>
        /// Completion, 0 to 1, as CalculateProgress works it out: of the mines' unlock steps, of each kind of upgrade, and
        /// of those four together; and the investors owned.
        /// </summary>
        public double m_unlockProgress;
        public double m_upgradeProgress;
        public double m_managerUpgradeProgress;
        public double m_investorUpgradeProgress;
        public double m_totalUpgradeProgress;
        public double m_investorProgress;
        /// <summary> What CostOfAllMines came to last. </summary>
        public static double s_costOfAllMines;

        public void CalculateProgress()
        {
            int earned = 0, steps = 0, mineEarned;
            foreach (ProgressController.PCState mine in m_progressControllerState.Values)
            {
                m_lastUnlockPerID.TryGetValue(mine.m_progressId, out mineEarned);
                earned += mineEarned;
                steps += GetUnlockAsset(mine.m_progressId).AssetData.Count;
                mine.UpdateFundsLeft();
            }
            m_unlockProgress = steps == 0 ? 0 : (double)earned / steps;
            m_upgradeProgress = BoughtShare(GetUpgradesAsset());
            m_managerUpgradeProgress = BoughtShare(GetManagerAsset());
            m_investorUpgradeProgress = BoughtShare(GetInvestorAsset());
            m_totalUpgradeProgress = (m_unlockProgress + m_upgradeProgress + m_managerUpgradeProgress + m_investorUpgradeProgress) / 4;
            m_investorProgress = m_investorsSci;
        }

        private double BoughtShare(AssetUpgrades upgrades)
        {
            return upgrades.AssetData.Count == 0 ? 0 : (double)upgrades.AssetData.Count(upgrade => GetIsUpgradeUnlocked(upgrade.m_type, upgrade.m_uniqueId)) / upgrades.AssetData.Count;
        }

        /// <summary> What the mines' levels up to their last unlock steps still cost, as CalculateProgress found. </summary>
        public static double CostOfAllMines(State state)
        {
            s_costOfAllMines = state.m_progressControllerState.Values.Sum(mine => mine.m_fundsLeft);
            return s_costOfAllMines;
        }

        /// <summary> The numbers are those of the competition's current week. </summary>
        public bool InSync()
        {
            return m_weekOfYear == EarningsCompetionConnect.s_weekOfYear;
        }

        public void ClearAllUpgrades()
        {
            m_upgradesUnlocked.Clear();
        }

        public double Funds
        {
            get { return m_funds; }
            set { m_funds = value; }
        }

        public double SessionEarnings
        {
            get { return m_sessionEarnings; }
        }

        /// <summary> Earnings since last week ended. </summary>
        public double WeeklyEarnings
        {
            get { return m_lifetimeEarnings - m_lastWeekEndEarnings; }
        }

        public int StoreCurrency
        {
            get { return m_storeCurrency; }
            set { m_storeCurrency = value; }
        }

        public double PurchasedTimeBonus
        {
            get { return m_purchasedTimeBonus; }
            set { m_purchasedTimeBonus = value; }
        }

        public double Investors
        {
            get { return m_investorsSci; }
            set { m_investorsSci = value; }
        }

        /// <summary> The investors a claim would bring now. </summary>
        public double NewInvestors
        {
            set { m_newInvestors = value; }
        }

        public Scienmetic GetInvestorsSci()
        {
            return new Scienmetic(m_investorsSci);
        }

        public void SetInvestors(Scienmetic investors)
        {
            m_investorsSci = investors.ToDecimal();
        }

        /// <summary>
        /// The claimable investors join the owned ones and the session starts again; with a reset the mines, their
        /// unlocks and the funds start again too.
        /// </summary>
        public void ClaimInvestors(bool doReset)
        {
            m_investorsSci += InvestorsController.NewInvestorsClaimable(this);
            m_investorBonus = InvestorsController.CalculateBonusPerentage(this);
            m_newInvestors = 0;
            m_sessionEarningsSci = new Scienmetic();
            if (doReset)
            {
                m_resets++;
                m_funds = 0;
                m_lastUnlockPerID.Clear();
                ClearAllUpgrades();
                foreach (ProgressController.PCState mine in m_progressControllerState.Values)
                {
                    mine.ResetProgress();
                }
            }
            foreach (ProgressController.PCState mine in m_progressControllerState.Values)
            {
                mine.UpdateProfitPerSec();
            }
        }

        public double InvestorBonus
        {
            get { return m_investorBonus; }
            set { m_investorBonus = value; }
        }

        /// <summary> Pays what a mine earned into funds and every earnings total. </summary>
        public void Earn(double amount)
        {
            m_funds += amount;
            m_sessionEarningsSci.opAdd(new Scienmetic(amount));
            m_lifetimeEarningsSci.opAdd(new Scienmetic(amount));
        }

        /// <summary> Earns the next all-mines unlock step once every mine has reached its level; true while a reward waits to be shown. </summary>
        public bool CheckForAllUnlock()
        {
            List<UnlockModel> steps = GetUnlockAllAsset().AssetData;
            int earned;
            m_lastUnlockPerID.TryGetValue("all", out earned);
            if (earned < steps.Count && GetMineConfigAsset().AssetData.TrueForAll(config =>
                m_progressControllerState.ContainsKey(config.m_id) && m_progressControllerState[config.m_id].m_numberOwned >= steps[earned].m_level))
            {
                m_lastUnlockPerID["all"] = earned + 1;
                s_pendingUnlocks.Enqueue(new ProgressController.UnlockDisplayData { m_multiplier = steps[earned].m_bonusMult, m_type = 1 });
                foreach (ProgressController.PCState mine in m_progressControllerState.Values)
                {
                    mine.UpdateProfitPerSec();
                }
            }
            return s_pendingUnlocks.Count > 0;
        }

        public static double TotalProfitPerSec(State state)
        {
            double total = 0;
            foreach (ProgressController.PCState mine in state.m_progressControllerState.Values)
            {
                total += mine.m_profitPerSec;
            }
            return total;
        }
    }

    public static State s_gameState = new State();

    /// <summary> The notification profiles: with sound, and silenced. </summary>
    protected const string kMainNotiProfile = "main";
    protected const string kSilentNotiProfile = "silent";

    /// <summary> Appends the duration as "2h:13m:5s". </summary>
    public static void PrettyPrintTimeDuration(TimeSpan ts, ref System.Text.StringBuilder sb)
    {
        sb.Append((int)ts.TotalHours).Append("h:").Append(ts.Minutes).Append("m:").Append(ts.Seconds).Append('s');
    }

    /// <summary> The content the progression simulation runs on. </summary>
    public static ContentStats s_contentStats;

    /// <summary> The device, at the head of a log capture. </summary>
    public static string PrintDeviceInfo()
    {
        return "Model: " + SystemInfo.deviceModel + "\nPlatform: " + Application.platform + "\nGraphics memory: " + SystemInfo.graphicsMemorySize
            + " MB\nScreen: " + Screen.width + "x" + Screen.height + " at " + Screen.dpi + " dpi";
    }

    /// <summary> The end-of-week test runs (saving stops); the leaderboard's week countdown runs. </summary>
    public static bool s_testEndOfWeek;
    public static bool s_weekEndTimer;

    public static AssetLadder GetLaddetAsset()
    {
        return Resources.Load<AssetLadder>("Ladder");
    }

    /// <summary> Leaves out the entries the board cannot rank: no user, or a score that is not a number. </summary>
    public static bool FilterBoardEntry(BoardEntry entry)
    {
        return !string.IsNullOrEmpty(entry.m_userId) && !double.IsNaN(entry.m_score) && !double.IsInfinity(entry.m_score);
    }

    /// <summary> The score is the week's growth in percent of the earnings the week started with. </summary>
    public static string GetScoreValueText(double score)
    {
        return score.ToString("N1") + "%";
    }

    /// <summary> How long, at this profit, until the weekly earnings reach the score of the next place up. </summary>
    public static string TimeToOvertakeString(int place, double nextPlaceScore, double startOfWeekEarnings, double weeklyEarnings, double profitPerSec, bool shortFormat)
    {
        if (place <= 0)
        {
            return "In the lead!";
        }
        double seconds = (nextPlaceScore / 100 * startOfWeekEarnings - weeklyEarnings) / profitPerSec;
        return startOfWeekEarnings <= 0 || profitPerSec <= 0 ? "--" : seconds <= 0 ? "Overtaking!" : CountdownTimeDHMS(seconds);
    }

    /// <summary> True when the text has a character beyond ASCII, which the plain font lacks. </summary>
    public static bool ContainsUnicode(string text)
    {
        return text != null && text.Any(c => c > 127);
    }

    /// <summary> "05:04:03" </summary>
    public static string CountdownTimeHMS(double seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(Math.Max(0, seconds));
        return string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
    }

    /// <summary> "2d 05:04:03" </summary>
    public static string CountdownTimeDHMS(double seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(Math.Max(0, seconds));
        return string.Format("{0}d {1:00}:{2:00}:{3:00}", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
    }

    /// <summary> What "buy all" would pay for the cash upgrades, as the upgrades popup last opened. </summary>
    public static double s_lastUpgradeCost;

    /// <summary> Skips the offline earnings of the next restore (set around a cloud load). </summary>
    public static bool DisableNextOfflnFundsCalc { get; set; }

    /// <summary> The Android fragment of the game's native part: null, as there is no Android here. </summary>
    protected static AndroidJavaClass FragmentClass
    {
        get { return null; }
    }

    protected static PersistenceController GetPersistanceController()
    {
        return PersistenceController.Instance;
    }

    /// <summary> Wipes the local and cloud saves and starts again from a fresh state. </summary>
    protected static void ResetGame()
    {
        PersistenceController.DeleteSaves(Locator.Instance.Locate<GooglePlayLogin>().GetUser());
        s_gameState = new State();
        SaveGame(true);
    }

    protected static List<ProgressController> s_progressControllers = new List<ProgressController>();

    /// <summary> Unlock rewards earned and not yet shown. </summary>
    protected static Queue<ProgressController.UnlockDisplayData> s_pendingUnlocks = new Queue<ProgressController.UnlockDisplayData>();

    public static AssetMineConfig GetMineConfigAsset()
    {
        return Resources.Load<AssetMineConfig>("MineConfig");
    }

    public static MineConfigModel GetMineConfig(string id)
    {
        return GetMineConfigAsset().AssetData.Find(config => config.m_id == id);
    }

    public static AssetStoreData GetStoreAsset()
    {
        return Resources.Load<AssetStoreData>("StoreData");
    }

    /// <summary> A store bonus that multiplies profit (or speed) until it expires; buying the same one again renews it. </summary>
    public static void SetupTempBonusAndTimer(string id, double multiplier, bool isTimeBonus, DateTime expires)
    {
        s_gameState.m_tempBonuses.RemoveAll(bonus => bonus.m_id == id);
        s_gameState.m_tempBonuses.Add(new TempBonus { m_id = id, m_multiplier = multiplier, m_isTimeBonus = isTimeBonus, m_expires = expires });
        Scheduler.ScheduleTask(expires, null, delegate(object data, ITask timer)
        {
            s_gameState.UpdateTempBonus();
            UpdateProgressControllerLabels("all");
        });
    }

    public static void SetupGoldSubscription(State state, string productId, int multiplier)
    {
        state.m_goldSubscriptions[productId] = multiplier;
    }

    public static void RemoveGoldSubscription(State state, string productId)
    {
        state.m_goldSubscriptions.Remove(productId);
    }

    /// <summary> The analytics prefix of the player's rank group last week; false for a player without a rank. </summary>
    public static bool Metrics_PlayerRankGroup(out string prefix)
    {
        int rank = s_gameState.m_lastRank;
        prefix = rank <= 0 ? null : rank <= 10 ? "Top10_" : rank <= 100 ? "Top100_" : "Ranked_";
        return prefix != null;
    }

    public static AssetUpgrades GetUpgradesAsset()
    {
        return Resources.Load<AssetUpgrades>("Upgrades");
    }

    public static AssetUpgrades GetManagerAsset()
    {
        return Resources.Load<AssetUpgrades>("Managers");
    }

    public static AssetUpgrades GetInvestorAsset()
    {
        return Resources.Load<AssetUpgrades>("InvestorUpgrades");
    }

    private static IEnumerable<ProgressController.PCState> Mines(string id)
    {
        return s_gameState.m_progressControllerState.Values.Where(mine => id == "all" || mine.m_progressId == id).ToList();
    }

    /// <summary> Multiplies the profit of mine id (every mine for "all"). </summary>
    public static void ApplyProgressControllerProfitBonus(string id, double bonus)
    {
        foreach (ProgressController.PCState mine in Mines(id))
        {
            mine.m_profitBonus *= bonus;
            mine.UpdateProfitPerSec();
        }
    }

    /// <summary> Multiplies the speed of mine id: its cycle takes that many times less. </summary>
    public static void ApplyProgressControllerTimeBonus(string id, double bonus)
    {
        foreach (ProgressController.PCState mine in Mines(id))
        {
            mine.m_timeBonus *= bonus;
            mine.UpdateProfitPerSec();
        }
    }

    /// <summary> Cuts the cost of mine id's levels by that fraction. </summary>
    public static void ApplyProgressControllerCostBonus(string id, double bonus)
    {
        foreach (ProgressController.PCState mine in Mines(id))
        {
            mine.m_costBonus *= 1.0 - bonus;
        }
    }

    /// <summary> Adds to the profit multiplier of mine id. </summary>
    public static void ApplyProgressControllerAddBonus(string id, double bonus)
    {
        foreach (ProgressController.PCState mine in Mines(id))
        {
            mine.m_profitBonus += bonus;
            mine.UpdateProfitPerSec();
        }
    }

    /// <summary> Applies a bought upgrade's bonus; a manager also makes its mine work by itself. </summary>
    public static void ApplyUpgrade(UpgradeModel upgrade)
    {
        if (upgrade.m_bonusType == UpgradeModel.BonusType.Profit)
            ApplyProgressControllerProfitBonus(upgrade.m_id, upgrade.m_bonusMult);
        else if (upgrade.m_bonusType == UpgradeModel.BonusType.Time)
            ApplyProgressControllerTimeBonus(upgrade.m_id, upgrade.m_bonusMult);
        else if (upgrade.m_bonusType == UpgradeModel.BonusType.Cost)
            ApplyProgressControllerCostBonus(upgrade.m_id, upgrade.m_bonusMult / 100);
        else if (upgrade.m_bonusType == UpgradeModel.BonusType.Add)
            ApplyProgressControllerAddBonus(upgrade.m_id, upgrade.m_bonusMult);
        if (upgrade.GetCategory() == UpgradeModel.UpgradeCategory.MANAGER)
        {
            foreach (ProgressController.PCState mine in Mines(upgrade.m_id))
            {
                mine.m_autoRestart = true;
            }
        }
    }

    /// <summary>
    /// Adds the next upgrades not bought, from lastAdded on, until the grid holds listLength rows; returns every row
    /// the grid holds.
    /// </summary>
    public static List<UpgradeItem> FillInList(int listLength, AssetUpgrades data, ref int lastAdded, UIGrid grid, UnityEngine.Object prefab, UpgradeCurrency currency, UpgradeType type)
    {
        int rows = grid.GetComponentsInChildren<UpgradeItem>().Length;
        for (; lastAdded < data.AssetData.Count && rows < listLength; lastAdded++)
        {
            UpgradeModel upgrade = data.AssetData[lastAdded];
            if (!s_gameState.GetIsUpgradeUnlocked(upgrade.m_type, upgrade.m_uniqueId))
            {
                NGUITools.AddChild(grid.gameObject, prefab as GameObject).GetComponent<UpgradeItem>().Setup(upgrade, lastAdded, currency, type);
                rows++;
            }
        }
        grid.Reposition();
        return new List<UpgradeItem>(grid.GetComponentsInChildren<UpgradeItem>());
    }

    public static AssetInvestorFormula GetInvestorConfigAsset()
    {
        return Resources.Load<AssetInvestorFormula>("InvestorFormula");
    }

    /// <summary> The reset of a claim, through the scene: every script hears of it, and the mines relabel. </summary>
    protected void DoClaimInvestors()
    {
        foreach (ProgressGameBase script in Resources.FindObjectsOfTypeAll<ProgressGameBase>())
        {
            script.OnClaimInvestors();
        }
        UpdateProgressControllerLabels("all");
    }

    protected virtual void OnClaimInvestors()
    {
    }

    public static AssetUnlock GetUnlockAsset(string id)
    {
        return Resources.Load<AssetUnlock>("Unlock_" + id);
    }

    public static AssetUnlock GetUnlockAllAsset()
    {
        return GetUnlockAsset("all");
    }

    /// <summary> Gives a mine's state its configuration and unlock steps, and the game state it reads. </summary>
    public static void SetupMine(ProgressController.PCState mine)
    {
        mine.SetUnlockData(GetUnlockAsset(mine.m_progressId));
        mine.SetConfig(GetMineConfig(mine.m_progressId), ref s_gameState);
    }

    /// <summary> Shows the next unlock reward waiting, unless one is on screen. </summary>
    public static void SignleBonusDisplayCheck()
    {
        GameObject root = TypeExtensions.GetNGUIRoot();
        UnlockRewardDisplay display = root != null ? root.GetComponentInChildren<UnlockRewardDisplay>(true) : null;
        if (s_pendingUnlocks.Count > 0 && display != null && !display.gameObject.activeSelf)
        {
            display.DisplayUnlock(s_pendingUnlocks.Dequeue());
        }
    }

    /// <summary> The codename in the mine's object name: "0" is "virtualCoin", "1" is "Panning". </summary>
    public static string IdToCodenameMap(string id)
    {
        return GetMineConfig(id).m_codename;
    }

    public static List<ProgressController> GetProgressControllerList()
    {
        s_progressControllers.RemoveAll(controller => controller == null);
        return s_progressControllers;
    }

    public static float GetProgressControllerMineLevel(string id)
    {
        ProgressController.PCState mine;
        return s_gameState.m_progressControllerState.TryGetValue(id, out mine) ? (float)mine.m_numberOwned : 0f;
    }

    /// <summary> Refreshes the labels of mine id, or of every mine for "all". </summary>
    public static void UpdateProgressControllerLabels(string id)
    {
        foreach (ProgressController controller in GetProgressControllerList())
        {
            if (id == "all" || controller.m_progressId == id)
            {
                controller.UpdateLabels();
            }
        }
    }

    /// <summary> Saves the game state now; force is taken for the callers that ask for an immediate save. </summary>
    public static void SaveGame(bool force = false)
    {
        PersistenceController.Instance.SaveLocal();
    }

    void Awake()
    {
        Link();
        ChildAwake();
    }

    void Start()
    {
        ChildStart();
    }

    void Update()
    {
        ChildUpdate();
    }

    /// <summary> Puts the object and its children on the layer, when it is not there already. </summary>
    protected void CheckAndUpdateLayer(string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        if (gameObject.layer != layer)
        {
            foreach (Transform child in GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = layer;
            }
        }
    }

    public virtual void Link()
    {
        OnLink();
    }

    protected virtual void OnLink()
    {
    }

    public virtual void ChildAwake()
    {
    }

    public virtual void ChildStart()
    {
    }

    public virtual void ChildUpdate()
    {
    }

    public virtual void ActivateGameObject()
    {
        gameObject.SetActive(true);
    }

    public virtual void DeactivateGameObject()
    {
        gameObject.SetActive(false);
    }
}
