/*
 * Drives the unlock system through a started game. Tests set mine counts, funds and earned-unlock
 * counts directly on the shared static game state. They then call controller methods, tap buttons
 * or run the loop, and check profit rates, the reward popup and the bonus labels. Earned reads how
 * many unlocks a mine id has, treating an absent id as 0, and Text reads a named label under a
 * parent object.
 */
using UnityEngine;
using Xunit;

public class UnlocksTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    static int Earned(string id)
    {
        int earned;
        State.m_lastUnlockPerID.TryGetValue(id, out earned);
        return earned;
    }

    static string Text(GameObject parent, string name)
    {
        return GameUtils.JALDALIXUtil.FindGameObject<UILabel>(parent, name).text;
    }

    [Fact]
    public void ReachingAnUnlockLevelRaisesCountAndProfitOnce()
    {
        StartGame();
        var panning = Find("prefab_Asset_Container_Panning").GetComponent<ProgressController>();
        // The test holds the mine's state object itself, so later asserts see the updates made by
        // the controller.
        ProgressController.PCState mine = State.m_progressControllerState["1"];
        State.Funds = 1e9;
        // The buy count sets how many units OnBuyLevelUp buys; 24 stops one short of the first
        // unlock at 25, so the expected rate is a plain 24 * 20.
        State.m_buyCount = 24;
        panning.OnBuyLevelUp();
        Assert.Equal(0, Earned("1"));
        Assert.Equal(24 * 20, mine.m_profitPerSec, 6);

        State.m_buyCount = 1;
        // The 25th unit earns the first unlock, doubling the rate to 25 * 20 * 2 and showing the
        // reward with the value 2.
        panning.OnBuyLevelUp();
        Assert.Equal(1, Earned("1"));
        Assert.Equal(25 * 20 * 2, mine.m_profitPerSec, 6);
        GameObject reward = Find("UnlockReward");
        Assert.True(reward.activeSelf);
        Assert.Equal("2", Text(reward, "Label Value"));

        // A 26th unit earns nothing new, but the doubled rate still covers it: 26 * 20 * 2.
        panning.OnBuyLevelUp();
        Assert.Equal(1, Earned("1"));
        Assert.Equal(26 * 20 * 2, mine.m_profitPerSec, 6);
        // The reward popup is expected to hide itself within a second.
        EngineLoop.Run(1f);
        Assert.False(reward.activeSelf);
    }

    [Fact]
    public void BonusesPopupShowsEachMinesUnlocks()
    {
        StartGame();
        // Mine 0 has 1 unlock at 30 owned and mine 1 has 4 at 250, so the popup total is their
        // sum, 5.
        State.m_progressControllerState["0"].m_numberOwned = 30;
        State.m_lastUnlockPerID["0"] = 1;
        State.m_progressControllerState["1"].m_numberOwned = 250;
        State.m_lastUnlockPerID["1"] = 4;
        Tap("Button Bonuses");

        GameObject popup = Find("popup_Bonuses");
        Assert.True(popup.activeSelf);
        GameObject coin = GameUtils.JALDALIXUtil.FindGameObject(popup, "prefab_Asset_Container_virtualCoin");
        GameObject panning = GameUtils.JALDALIXUtil.FindGameObject(popup, "prefab_Asset_Container_Panning");
        Assert.Equal("Virtual Coin Profit x2", Text(coin, "Label Upgrade Amount"));
        Assert.Equal("30 of 200", Text(coin, "Label UpgradeAmount"));
        Assert.Equal("50", Text(coin, "Label NextUnlock"));
        Assert.Equal("ALL UNLOCKS ACQUIRED!", Text(panning, "Label Upgrade Amount"));
        Assert.Equal("5", Text(popup, "Label Total Bonuses Value"));
        // Raising mine 1 to 6 and refreshing the UI moves the total to 1 + 6 = 7.
        State.m_lastUnlockPerID["1"] = 6;
        popup.GetComponent<UnlocksController>().UpdateUnlocksUI();
        Assert.Equal("7", Text(popup, "Label Total Bonuses Value"));
        // The fill bar updates a frame later and shows 30 of 200 as 0.15.
        EngineLoop.RunFrame();
        Assert.Equal(0.15f, coin.GetComponentInChildren<UISprite>().fillAmount, 3);
    }

    [Fact]
    public void AllMinesUnlockIsEarnedWhenEveryMineReachesItsLevel()
    {
        StartGame();
        foreach (ProgressController.PCState mine in State.m_progressControllerState.Values)
        {
            mine.m_numberOwned = 25;
            mine.UpdateProfitPerSec();
        }
        // A single mine one short of 25 blocks the all-mines unlock.
        State.m_progressControllerState["9"].m_numberOwned = 24;
        Assert.False(State.CheckForAllUnlock());
        State.m_progressControllerState["9"].m_numberOwned = 25;
        // Mine 3's rate is sampled before the check so the doubling from the all unlock can be
        // compared.
        double before = State.m_progressControllerState["3"].m_profitPerSec;
        Assert.True(State.CheckForAllUnlock());
        Assert.Equal(1, Earned("all"));
        Assert.Equal(2 * before, State.m_progressControllerState["3"].m_profitPerSec, 6);

        EngineLoop.Run(0.2f);
        Assert.True(Find("UnlockReward").activeSelf);
        // A second check returns false and keeps the count at 1, so the all unlock is awarded only
        // once.
        Assert.False(State.CheckForAllUnlock());
        Assert.Equal(1, Earned("all"));
    }

    [Fact]
    public void FullUnlockListHasOneRowPerStep()
    {
        StartGame();
        Tap("Button Bonuses");
        UITable table = Find("Full Unlocks").GetComponentInChildren<UITable>();
        // The list is expected to hold 40 rows; row 0 shows a level of 25 and row 7 describes a
        // later step.
        Assert.Equal(40, table.transform.childCount);
        Assert.Equal("25", GameUtils.JALDALIXUtil.FindGameObject<UILabel>(table.transform.GetChild(0).gameObject, "Label Upgrade Cost").text);
        Assert.Equal("Gold Panning profit x3 at level 200", Text(table.transform.GetChild(7).gameObject, "Label Upgrade Description"));
    }
}
