using System;
using GameUtils;
using UnityEngine;

/// <summary>
/// One mine on the main screen. "Sprite Work" starts a work cycle that pays the mine's profit when it completes
/// (and starts again by itself once a manager is hired); "Button_BuyProgressLevel" buys levels. Time is taken
/// from the clock, so a cycle goes on while the mine is hidden.
/// </summary>
public class ProgressController : ProgressGameBase
{
    /// <summary> An unlock reward waiting to be shown by UnlockRewardDisplay; m_type 0 is speed, 1 profit, other duo. </summary>
    public class UnlockDisplayData
    {
        public double m_multiplier;
        public int m_type;
        public UnlockRewardDisplay.OnFinished m_onFinished;
    }

    /// <summary> The saved state of one mine, and the rules of its levels, unlocks and work cycles. </summary>
    [Serializable]
    public class PCState
    {
        public string m_progressId;
        public double m_numberOwned;
        public bool m_running;
        public bool m_autoRestart;
        public double m_secondsToComplete;
        public double m_profitBonus = 1.0;
        public double m_timeBonus = 1.0;
        /// <summary> What is left of the cost of a level after the cost upgrades. </summary>
        public double m_costBonus = 1.0;
        public double m_profitPerSec;
        /// <summary> What the levels still to buy up to the mine's last unlock step cost; 0 once it is reached. </summary>
        public double m_fundsLeft;
        [NonSerialized]
        public MineConfigModel m_config;
        private ProgressGameBase.State m_state;
        private AssetUnlock m_unlocks;

        public void SetProgressId(string id)
        {
            m_progressId = id;
        }

        public void SetConfig(MineConfigModel config, ref ProgressGameBase.State state)
        {
            m_config = config;
            m_state = state;
            UpdateProfitPerSec();
        }

        public void SetUnlockData(AssetUnlock unlockData)
        {
            m_unlocks = unlockData;
        }

        /// <summary> The product of the bonuses of the unlock steps earned, this mine's and all mines'. </summary>
        private double UnlockBonus()
        {
            return EarnedBonus(m_unlocks, m_progressId) * EarnedBonus(GetUnlockAllAsset(), "all");
        }

        private double EarnedBonus(AssetUnlock unlocks, string id)
        {
            int earned;
            m_state.m_lastUnlockPerID.TryGetValue(id, out earned);
            double bonus = 1.0;
            for (int i = 0; i < earned && unlocks != null && i < unlocks.AssetData.Count; i++)
            {
                bonus *= unlocks.AssetData[i].m_bonusMult;
            }
            return bonus;
        }

        /// <summary> Earns each unlock step whose level the mine has reached, once, and queues it to be shown. </summary>
        private void CheckUnlocks()
        {
            int earned;
            m_state.m_lastUnlockPerID.TryGetValue(m_progressId, out earned);
            while (m_unlocks != null && earned < m_unlocks.AssetData.Count && m_numberOwned >= m_unlocks.AssetData[earned].m_level)
            {
                s_pendingUnlocks.Enqueue(new UnlockDisplayData { m_multiplier = m_unlocks.AssetData[earned].m_bonusMult, m_type = 1 });
                m_state.m_lastUnlockPerID[m_progressId] = ++earned;
            }
            UpdateProfitPerSec();
        }

        private double LastUnlockLevel()
        {
            return m_unlocks != null && m_unlocks.AssetData.Count > 0 ? m_unlocks.AssetData[m_unlocks.AssetData.Count - 1].m_level : m_numberOwned;
        }

        /// <summary> The share, 0 to 1, of the levels up to the mine's last unlock step that it owns. </summary>
        public double TotalProgress()
        {
            double last = LastUnlockLevel();
            return last <= 0 ? 1 : Math.Min(1, m_numberOwned / last);
        }

        public void UpdateFundsLeft()
        {
            m_fundsLeft = Cost(Math.Max(0, LastUnlockLevel() - m_numberOwned));
        }

        /// <summary> The public fields as one tab-separated line, after a line of their names when asked. </summary>
        public string CreateTSVEntry(bool writeHeader)
        {
            return (writeHeader ? Tile.GetTSVRowHeader<PCState>(Tile.s_exclusions) : "") + Tile.CreateTSVEntry(this, Tile.s_exclusions);
        }

        public double CycleSeconds()
        {
            return m_config.m_seconds / (m_timeBonus * m_state.PurchasedTimeBonus * m_state.TempBonusMultiplier(true));
        }

        /// <summary> Profit per cycle is the product of these, in this order; profitPerSec is that over the cycle. </summary>
        public void GetProfitComponents(ref double mineCount, ref double baseProfit, ref double profitBonus, ref double unlockProfitBonus, ref double upgradeProfitBonus, ref double purchasedProfitBonus, ref double claimCount, ref double claimBonus, ref double profitPerSec, ref double adBonus)
        {
            mineCount = m_numberOwned;
            baseProfit = m_config.m_profit;
            profitBonus = m_profitBonus;
            unlockProfitBonus = UnlockBonus();
            upgradeProfitBonus = 1.0;
            purchasedProfitBonus = m_state.m_purchasedProfitBonus * m_state.TempBonusMultiplier(false);
            claimCount = m_state.Investors;
            claimBonus = m_state.InvestorBonus;
            adBonus = m_state.AdBonus();
            profitPerSec = mineCount * baseProfit * profitBonus * unlockProfitBonus * upgradeProfitBonus * purchasedProfitBonus
                * Math.Max(1.0, claimCount * claimBonus) * adBonus / CycleSeconds();
        }

        public double ProfitPerCycle()
        {
            UpdateProfitPerSec();
            return m_profitPerSec * CycleSeconds();
        }

        public void UpdateProfitPerSec()
        {
            double a = 0, b = 0, c = 0, d = 0, e = 0, f = 0, g = 0, h = 0, i = 0;
            GetProfitComponents(ref a, ref b, ref c, ref d, ref e, ref f, ref g, ref h, ref m_profitPerSec, ref i);
        }

        /// <summary> What the next count levels cost together. </summary>
        public double Cost(double count)
        {
            double growth = m_config.m_costGrowth;
            return m_costBonus * m_config.m_costBase * Math.Pow(growth, m_numberOwned) * (Math.Pow(growth, count) - 1) / (growth - 1);
        }

        /// <summary> How many levels the funds buy at once. </summary>
        public double MaxAffordable()
        {
            double growth = m_config.m_costGrowth;
            double first = m_costBonus * m_config.m_costBase * Math.Pow(growth, m_numberOwned);
            return Math.Max(0, Math.Floor(Math.Log(m_state.Funds * (growth - 1) / first + 1) / Math.Log(growth) + 1e-9));
        }

        /// <summary> The levels a buy gets now at buyOption (below 0: the current option; an option of -1: all the funds allow), 0 when unaffordable. </summary>
        public double GetBuyCount(float buyOption)
        {
            double option = buyOption < 0 ? m_state.m_buyCount : buyOption;
            double count = option < 0 ? MaxAffordable() : option;
            return count > 0 && m_state.Funds >= Cost(count) ? count : 0;
        }

        public void Buy(double count)
        {
            m_state.Funds -= Cost(count);
            m_numberOwned += count;
            CheckUnlocks();
        }

        /// <summary> Back to the start of the game: mine "0" with one level, the others with none, no manager, no bonuses. </summary>
        public void ResetProgress()
        {
            m_numberOwned = m_progressId == "0" ? 1 : 0;
            m_running = m_autoRestart = false;
            m_secondsToComplete = 0;
            m_profitBonus = m_timeBonus = m_costBonus = 1.0;
        }

        public void StartWork()
        {
            if (m_numberOwned > 0 && !m_running)
            {
                m_running = true;
                m_secondsToComplete = CycleSeconds();
            }
        }

        /// <summary> Runs the mine for that many seconds and pays what its completed cycles earned; returns it. </summary>
        public double Advance(double seconds)
        {
            if (m_autoRestart)
            {
                StartWork();
            }
            if (!m_running || seconds < m_secondsToComplete)
            {
                m_secondsToComplete -= m_running ? seconds : 0;
                return 0;
            }
            seconds -= m_secondsToComplete;
            double cycles = 1, cycle = CycleSeconds();
            if (m_autoRestart)
            {
                cycles += Math.Floor(seconds / cycle);
                m_secondsToComplete = cycle - seconds % cycle;
            }
            else
            {
                m_running = false;
                m_secondsToComplete = 0;
            }
            double earned = cycles * ProfitPerCycle();
            m_state.Earn(earned);
            return earned;
        }
    }

    public string m_progressId = "0";

    private UILabel m_titleLabel;
    private UILabel m_levelLabel;
    private UILabel m_profitLabel;
    private UILabel m_timeLabel;
    private UILabel m_costLabel;
    private UILabel m_denominationLabel;
    private UILabel m_numberToBuyLabel;
    private DateTime m_lastTick;

    protected override void OnLink()
    {
        base.OnLink();
        m_titleLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Title");
        m_levelLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Level");
        m_profitLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Profit");
        m_timeLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Time");
        m_costLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Cost");
        m_denominationLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Denomination");
        m_numberToBuyLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Number To Buy");
        JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Sprite Work").onClick.Add(new EventDelegate(this, "OnWork"));
        JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button_BuyProgressLevel").onClick.Add(new EventDelegate(this, "OnBuyLevelUp"));
        if (!s_progressControllers.Contains(this))
        {
            s_progressControllers.Add(this);
        }
    }

    /// <summary> Creates the mine's state when the save has none. </summary>
    public override void ChildStart()
    {
        PCState mine;
        if (!s_gameState.m_progressControllerState.TryGetValue(m_progressId, out mine))
        {
            mine = new PCState();
            mine.SetProgressId(m_progressId);
            mine.ResetProgress();
            s_gameState.m_progressControllerState.Add(m_progressId, mine);
        }
        SetupMine(mine);
        m_lastTick = DateTime.UtcNow;
        UpdateLabels();
    }

    private PCState Mine()
    {
        PCState mine;
        if (!s_gameState.m_progressControllerState.TryGetValue(m_progressId, out mine) || mine.m_config == null)
        {
            ChildStart();
            mine = s_gameState.m_progressControllerState[m_progressId];
        }
        return mine;
    }

    public override void ChildUpdate()
    {
        DateTime now = DateTime.UtcNow;
        Mine().Advance((now - m_lastTick).TotalSeconds);
        m_lastTick = now;
        UpdateLabels();
    }

    public void OnWork()
    {
        Mine().StartWork();
        UpdateLabels();
    }

    /// <summary> Buys as many levels as the buy option gives, when the funds allow. </summary>
    public void OnBuyLevelUp()
    {
        PCState mine = Mine();
        double count = mine.GetBuyCount(-1.0f);
        if (count > 0)
        {
            mine.Buy(count);
            SignleBonusDisplayCheck();
        }
        UpdateLabels();
    }

    public void UpdateLabels()
    {
        PCState mine = Mine();
        double profit = mine.ProfitPerCycle();
        double toBuy = s_gameState.m_buyCount > 0 ? s_gameState.m_buyCount : Math.Max(1, mine.MaxAffordable());
        double cost = mine.Cost(toBuy);
        m_titleLabel.text = mine.m_config.m_title;
        m_levelLabel.text = string.Format("{0:N0}", mine.m_numberOwned);
        m_profitLabel.text = (Currency.FormatCurrency(profit) + " " + Currency.GetDenomination(profit)).TrimEnd();
        m_timeLabel.text = TimeSpan.FromSeconds(Math.Ceiling(mine.m_running ? mine.m_secondsToComplete : mine.CycleSeconds())).ToString();
        m_costLabel.text = Currency.FormatCurrency(cost);
        m_denominationLabel.text = Currency.GetDenomination(cost);
        m_numberToBuyLabel.text = "x" + toBuy;
    }

    void OnDestroy()
    {
        s_progressControllers.Remove(this);
    }
}
