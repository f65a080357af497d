/*
 * Covers buying cash, investor and manager upgrades through the upgrade UI, the bonus appliers on
 * ProgressGameBase, and the UpgradeProgression calculator. Tests set funds or investors on the
 * shared static state and open a screen by tapping. They buy a row by sending OnClick to its
 * button and running one frame so the lists refresh. They then check the currency left, the mine
 * bonuses, the unlocked upgrade ids and how many rows remain. Bought upgrades leave their list,
 * and jumping claims brings them back.
 */
using System.Linq;
using GameUtils;
using UnityEngine;
using Xunit;

public class UpgradesTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    static ProgressController.PCState Mine(string id)
    {
        return State.m_progressControllerState[id];
    }

    static UpgradeItem[] Rows(string list)
    {
        // Sorts rows by m_indexID so row 0 is the first upgrade whatever the hierarchy order.
        return Find(list).GetComponentsInChildren<UpgradeItem>().OrderBy(row => row.m_indexID).ToArray();
    }

    static void Buy(UpgradeItem row)
    {
        // SendMessage reaches the button's OnClick as a tap would, and the frame after it lets the
        // list rebuild.
        row.m_buyButton.gameObject.SendMessage("OnClick");
        EngineLoop.RunFrame();
    }

    [Fact]
    public void OneRowBuysItsUpgradeWhenTheFundsAllow()
    {
        StartGame();
        State.Funds = 300;
        Tap("Button Upgrades");
        UpgradeItem[] rows = Rows("ScrollView Cash Upgrades");
        Assert.Equal(15, rows.Length);
        Assert.Equal("Virtual Coin profit x3", rows[0].GetComponentInChildren<UILabel>().text);

        // Row 1 costs more than the 300 in funds, so nothing is spent; row 0 costs 250, leaving
        // 50.
        Buy(rows[1]);
        Assert.Equal(300, State.Funds);
        Buy(rows[0]);
        Assert.Equal(50, State.Funds);
        Assert.Equal(3, Mine("0").m_profitBonus);
        Assert.True(State.GetIsUpgradeUnlocked(UpgradeModel.UpgradeModelType.Cash, "u0"));
        // The bought row leaves the list, which goes from 15 rows to 14.
        Assert.Equal(14, Rows("ScrollView Cash Upgrades").Length);
    }

    [Fact]
    public void AnInvestorUpgradeRowSpendsInvestors()
    {
        StartGame();
        State.Investors = 60;
        Tap("Button Upgrades");
        Tap("Button Tab Investors");
        UpgradeItem[] rows = Rows("ScrollView Investor Upgrades");
        Assert.Equal(3, rows.Length);

        // Row 2 is unaffordable with 60 investors; row 0 costs 10 and sets mine 1's profit bonus
        // to 3.
        Buy(rows[2]);
        Assert.Equal(60, State.Investors);
        Buy(rows[0]);
        Assert.Equal(50, State.Investors);
        Assert.Equal(3, Mine("1").m_profitBonus);
        Assert.True(State.GetIsUpgradeUnlocked(UpgradeModel.UpgradeModelType.Investor, "i0"));
        Assert.Equal(2, Rows("ScrollView Investor Upgrades").Length);
    }

    [Fact]
    public void BuyAllStopsAtTheFirstUnaffordableAndChargesTheSumOnce()
    {
        StartGame();
        State.Funds = 1200;
        Tap("Button Upgrades");
        // The buy-all button shows the summed price of the upgrades it will take, here 750 out of
        // 1200. It is expected to leave 450 after one charge, with mines 0 and 1 at bonus 3 and u2
        // still locked.
        Assert.Equal("$750", Find("Button Upgrade Buy").FindChildComponent<UILabel>("Label Upgrade Cost").text);
        Tap("Button Upgrade Buy");
        Assert.Equal(450, State.Funds);
        Assert.Equal(3, Mine("0").m_profitBonus);
        Assert.Equal(3, Mine("1").m_profitBonus);
        Assert.False(State.GetIsUpgradeUnlocked(UpgradeModel.UpgradeModelType.Cash, "u2"));
        EngineLoop.RunFrame();
        Assert.Equal(13, Rows("ScrollView Cash Upgrades").Length);
    }

    [Fact]
    public void EachBonusTypeChangesTheMinesAndSurvivesASave()
    {
        StartGame();
        double cycle = Mine("0").CycleSeconds(), cost = Mine("1").Cost(1), profit = Mine("2").m_profitBonus;
        // Time bonus 2 halves mine 0's cycle and cost bonus 0.1 cuts mine 1's price by 10%.
        // Because the add comes before the multiply, mine 2 ends at (profit + 1) * 3.
        ProgressGameBase.ApplyProgressControllerTimeBonus("0", 2);
        ProgressGameBase.ApplyProgressControllerCostBonus("all", 0.1);
        ProgressGameBase.ApplyProgressControllerAddBonus("2", 1);
        ProgressGameBase.ApplyProgressControllerProfitBonus("all", 3);
        Assert.Equal(cycle / 2, Mine("0").CycleSeconds(), 6);
        Assert.Equal(cost * 0.9, Mine("1").Cost(1), 6);
        Assert.Equal((profit + 1) * 3, Mine("2").m_profitBonus);
        // The all id reaches mine 9 as well, which got no other bonus.
        Assert.Equal(3, Mine("9").m_profitBonus);

        // Saving and then restarting must bring back the same three effects.
        ProgressGameBase.SaveGame();
        Restart();
        Assert.Equal(cycle / 2, Mine("0").CycleSeconds(), 6);
        Assert.Equal(cost * 0.9, Mine("1").Cost(1), 6);
        Assert.Equal((profit + 1) * 3, Mine("2").m_profitBonus);
    }

    [Fact]
    public void HiredManagerKeepsTheMineWorking()
    {
        StartGame();
        State.Funds = 1000;
        Tap("Button Miners");
        // The first manager costs all 1000, turns on mine 0's auto restart and leaves nothing to
        // afford another.
        Buy(Rows("ScrollView Managers")[0]);
        Assert.True(Mine("0").m_autoRestart);
        Assert.Equal(0, State.Funds);
        Assert.False(UpgradeMonitor.CanAffordAtLeastOne(ProgressGameBase.GetManagerAsset(), ProgressGameBase.UpgradeCurrency.Cash));
    }

    [Fact]
    public void BoughtUpgradesAreListedAgainAfterAClaim()
    {
        StartGame();
        State.Funds = 1200;
        Tap("Button Upgrades");
        Tap("Button Upgrade Buy");
        EngineLoop.RunFrame();
        Assert.Equal(13, Rows("ScrollView Cash Upgrades").Length);

        // These session earnings allow a claim. Jumping claims clears the unlocked upgrades,
        // resets mine 0's bonus to 1 and restores all 15 rows.
        State.m_sessionEarnings = 1e13;
        Tap("Button Claim Jumpers");
        Tap("Button Jump Claims");
        EngineLoop.RunFrame();
        Assert.Empty(State.m_upgradesUnlocked);
        Assert.Equal(1, Mine("0").m_profitBonus);
        Assert.Equal(15, Rows("ScrollView Cash Upgrades").Length);
    }

    [Fact]
    public void UpgradeProgressionMultipliesTheUpgradesBelowTheFunds()
    {
        var progression = new UpgradeProgression();
        // A fresh State keeps this calculation apart from the running game.
        progression.Init(new ProgressGameBase.State());
        var multiplier = new Scienmetic();
        // With 2000 in funds the qualifying upgrades give 3, and with 2e6 they give 9.
        progression.GetUpgradeMultiplier(new Scienmetic(2000), "0", UpgradeModel.BonusType.Profit, UpgradeModel.UpgradeCategory.UPGRADE, ref multiplier);
        Assert.Equal(3, multiplier.ToDecimal(), 6);
        progression.GetUpgradeMultiplier(new Scienmetic(2e6), "0", UpgradeModel.BonusType.Profit, UpgradeModel.UpgradeCategory.UPGRADE, ref multiplier);
        Assert.Equal(9, multiplier.ToDecimal(), 6);
        // The drop from 9 to 1 shows that the ref value is replaced on each call, not multiplied
        // into.
        progression.GetUpgradeMultiplier(new Scienmetic(2e6), "1", UpgradeModel.BonusType.Time, UpgradeModel.UpgradeCategory.UPGRADE, ref multiplier);
        Assert.Equal(1, multiplier.ToDecimal(), 6);

        var graph = new DebugGraphs.DebugGraph();
        // Two points are expected, at x 2 and 6, both with y 0.
        progression.GraphMultiplierProgression(graph, "0", UpgradeModel.BonusType.Profit, UpgradeModel.UpgradeCategory.UPGRADE);
        Assert.Equal(2, graph.GetValuesCount());
        Assert.Equal(new[] { 2f, 6f }, new[] { graph.GetValue(0).x, graph.GetValue(1).x });
        Assert.Equal(new[] { 0f, 0f }, new[] { graph.GetValue(0).y, graph.GetValue(1).y });
    }
}
