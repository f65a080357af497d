/*
 * Walks the tutorial hints held by the TutorialManager on the UI root. Each test reaches an
 * m_tutorialStage, either from a fresh start or by saving a stage and funds and restarting, then
 * checks which hint objects are active and how the stage advances. Stages move on through taps,
 * funds, session earnings and the chosen buy amount.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    static bool Shown(string hint)
    {
        return Find(hint).activeSelf;
    }

    /// <summary> Runs the game until the tutorial starts: it looks for the main screen every two seconds. </summary>
    static void UntilTutorialStarts()
    {
        EngineLoop.Run(2.1f);
    }

    /// <summary> Restarts the game at that stage with those funds, once the tutorial has started it. </summary>
    static void RestartAtStage(int stage, double funds)
    {
        StartGame();
        State.m_tutorialStage = stage;
        State.Funds = funds;
        ProgressGameBase.SaveGame();
        Restart();
        EngineLoop.Run(1.2f);
        // When the restart shows the welcome-back popup, it is collected before the hints are
        // checked.
        if (Shown("popup_WelcomeBack"))
        {
            Tap("Button Collect");
        }
        EngineLoop.Run(0.9f);
    }

    [Fact]
    public void TheWelcomeHintAdvancesByATapOnTheMine()
    {
        StartGame();
        UntilTutorialStarts();
        Assert.True(Shown("Tutorial01_Welcome"));
        // Tapping the mine's work sprite moves the stage from 0 to 1 at once, and the welcome hint
        // is hidden 0.3 seconds later.
        Find("prefab_Asset_Container_virtualCoin").FindChildComponent<UIButton>("Sprite Work").gameObject.SendMessage("OnClick");
        Assert.Equal(1, State.m_tutorialStage);
        EngineLoop.Run(0.3f);
        Assert.False(Shown("Tutorial01_Welcome"));

        State.Funds = 100;
        EngineLoop.Run(0.2f);
        // At stage 1, funds of 100 bring up the mine level hint.
        Assert.True(Shown("Tutorial01a-MineLVL"));
    }

    [Fact]
    public void TheWelcomeHintAdvancesByItsTimeout()
    {
        GameScenes.Register();
        SceneManager.LoadScene("Game");
        // With this negative timeout, the welcome hint advances to stage 1 within one more second
        // and needs no tap.
        Find("UI Root").GetComponent<TutorialManager>().m_tutTimeOut = -6.5f;
        UntilTutorialStarts();
        Assert.True(Shown("Tutorial01_Welcome"));
        EngineLoop.Run(1f);
        Assert.Equal(1, State.m_tutorialStage);
        Assert.False(Shown("Tutorial01_Welcome"));
    }

    [Fact]
    public void TheManagerHintOpensWhenAffordableAndItsButtonOpensTheManagers()
    {
        RestartAtStage(4, 0);
        Assert.False(Shown("Tutorial05-Miner"));
        State.Funds = 1e6;
        EngineLoop.Run(0.4f);
        Assert.True(Shown("Tutorial05-Miner"));
        // While the manager hint shows, the regular Miners button is disabled and the "(1)" button
        // opens the manager popup. Closing that popup moves the stage from 4 to 5.
        Assert.False(Find("Button Miners").GetComponent<UIButton>().isEnabled);

        Tap("Button Miners (1)");
        EngineLoop.Run(0.3f);
        Assert.True(Find("popup_miners").activeSelf);
        Assert.False(Shown("Tutorial05-Miner"));
        Tap("Button Miners Back");
        Assert.Equal(5, State.m_tutorialStage);
    }

    [Fact]
    public void TheClaimJumpersHintOpensOnceTheSessionHasEarnedEnough()
    {
        RestartAtStage(7, 0);
        // Session earnings of 1.1e12 leave the hint hidden, while 0.02e12 more, for 1.12e12, shows
        // it, so the threshold lies between the two.
        State.m_sessionEarnings = State.m_lifetimeEarnings = 1.1e12;
        EngineLoop.Run(0.4f);
        Assert.False(Shown("Tutorial07-ClaimJumpers"));
        State.Earn(0.02e12);
        EngineLoop.Run(0.4f);
        Assert.True(Shown("Tutorial07-ClaimJumpers"));
    }

    [Fact]
    public void TheBuyAmountHintClosesWhenTheAmountChanges()
    {
        StartGame();
        // Mine "0" gets 12 levels before the stage 2 save, and the buy amount hint shows after the
        // restart.
        State.m_progressControllerState["0"].m_numberOwned = 12;
        RestartAtStage(2, 0);
        Assert.True(Shown("Tutorial04-1_10_100_MAX"));
        EngineLoop.Run(0.3f);
        Tap("Button x10");
        // Choosing x10 sets m_buyCount and the mine's label, and the stage moves to 3 once the
        // hint closes.
        Assert.Equal(10, State.m_buyCount);
        Assert.Equal("x10", Find("prefab_Asset_Container_virtualCoin").FindChildComponent<UILabel>("Label Number To Buy").text);
        EngineLoop.Run(0.3f);
        Assert.Equal(3, State.m_tutorialStage);
        Assert.False(Shown("Tutorial04-1_10_100_MAX"));
    }

    [Fact]
    public void TheSavedStageRestartsItsHintAndAFinishedTutorialShowsNothing()
    {
        RestartAtStage(3, 1e6);
        Assert.True(Shown("Tutorial03-Mine_Purchase"));
        // At stage 3 the buy count is -1, the setting that buys as many levels as funds allow.
        Assert.Equal(-1, State.m_buyCount);
        double owned = State.m_progressControllerState["1"].m_numberOwned;
        EngineLoop.Run(0.3f);
        // Buying levels of mine "1" moves the stage from 3 to 4.
        Tap("Button_BuyProgressLevel (1)");
        Assert.True(State.m_progressControllerState["1"].m_numberOwned > owned);
        Assert.Equal(4, State.m_tutorialStage);

        // At stage 8 with large funds, none of the hints in m_gos is active, and each is asserted
        // by name.
        RestartAtStage(8, 1e30);
        EngineLoop.Run(0.3f);
        foreach (GameObject hint in Find("UI Root").GetComponent<TutorialManager>().m_gos)
        {
            Assert.False(hint.activeSelf, hint.name);
        }
    }
}
