/*
 * Drives mine progress through the test engine. Each test starts the game, acts on mine "0"
 * through the UI or its ProgressController, advances simulated time with EngineLoop, and then
 * checks the shared static ProgressGameBase.s_gameState and the labels that show it. Mine looks up
 * a mine's per-controller state by id on each call, so every assertion reads the current record.
 */
using UnityEngine;
using Xunit;

public class MinesTests : EngineTest
{
    static ProgressController.PCState Mine(string id)
    {
        return ProgressGameBase.s_gameState.m_progressControllerState[id];
    }

    [Fact]
    public void WorkedMinePaysItsProfitAfterItsCycle()
    {
        StartGame();
        // Clicking the work sprite starts one cycle. At 0.5 seconds nothing has been paid, and by
        // 1.2 seconds the single payment of 5 has landed and the mine has stopped, so the cycle
        // ends between those two times.
        GameUtils.JALDALIXUtil.FindGameObject(Find("prefab_Asset_Container_virtualCoin"), "Sprite Work").SendMessage("OnClick");
        Assert.True(Mine("0").m_running);
        EngineLoop.Run(0.5f);
        Assert.Equal(0, ProgressGameBase.s_gameState.Funds);

        EngineLoop.Run(0.7f);
        Assert.Equal(5, ProgressGameBase.s_gameState.Funds, 6);
        Assert.Equal(5, ProgressGameBase.s_gameState.m_lifetimeEarnings, 6);
        Assert.Equal(5, ProgressGameBase.s_gameState.m_sessionEarningsSci.ToDecimal(), 6);
        Assert.False(Mine("0").m_running);
        Assert.Equal("$5", Find("Label Funds").GetComponent<UILabel>().text);
    }

    [Fact]
    public void ManagedMineRestartsAndPaysEveryCycle()
    {
        StartGame();
        Mine("0").m_autoRestart = true;
        // With auto restart on, 2.2 seconds covers two full cycles (2 × 5 = 10), and the third
        // cycle is already running.
        EngineLoop.Run(2.2f);
        Assert.Equal(10, ProgressGameBase.s_gameState.Funds, 6);
        Assert.True(Mine("0").m_running);
    }

    [Fact]
    public void LevelIsBoughtOnlyWithEnoughFundsAndTheCostRises()
    {
        StartGame();
        var virtualCoin = Find("prefab_Asset_Container_virtualCoin").GetComponent<ProgressController>();
        // Funds of 4 are below the next level's cost, so the buy leaves the starting count of 1
        // and the funds unchanged.
        ProgressGameBase.s_gameState.Funds = 4;
        virtualCoin.OnBuyLevelUp();
        Assert.Equal(1, Mine("0").m_numberOwned);
        Assert.Equal(4, ProgressGameBase.s_gameState.Funds);

        ProgressGameBase.s_gameState.Funds = 10;
        double firstCost = Mine("0").Cost(1);
        virtualCoin.OnBuyLevelUp();
        Assert.Equal(2, Mine("0").m_numberOwned);
        Assert.Equal(10 - firstCost, ProgressGameBase.s_gameState.Funds, 6);
        Assert.True(Mine("0").Cost(1) > firstCost);
        Assert.Equal("2", Find("prefab_Asset_Container_virtualCoin").GetComponentsInChildren<UILabel>()[1].text);

        ProgressGameBase.s_gameState.Funds = 1000;
        // An m_buyCount of -1 makes GetBuyCount return the most levels the funds can pay for,
        // pinned so that one more would cost over 1000. A fixed count of 10 comes back as is for
        // mine "0", while mine "1" gives 0.
        ProgressGameBase.s_gameState.m_buyCount = -1;
        double max = Mine("0").GetBuyCount(-1f);
        Assert.True(max > 10 && Mine("0").Cost(max) <= 1000 && Mine("0").Cost(max + 1) > 1000);
        ProgressGameBase.s_gameState.m_buyCount = 10;
        Assert.Equal(10, Mine("0").GetBuyCount(-1f));
        Assert.Equal(0, Mine("1").GetBuyCount(-1f));
    }
}
