/*
 * Round-trips the saved game. A test edits the shared state, saves it to gamestate.sav under the
 * test data path, clears the engine, and starts again so the load path rebuilds the state from the
 * file. The second test makes the save's timestamp older to check offline earnings and the
 * welcome-back popup that reports them.
 */
using System;
using UnityEngine;
using Xunit;

public class PersistenceTests : EngineTest
{
    [Fact]
    public void SavedStateComesBackOnTheNextStart()
    {
        StartGame();
        ProgressGameBase.State state = ProgressGameBase.s_gameState;
        state.Funds = 123.5;
        state.StoreCurrency = 7;
        state.m_progressControllerState["1"].m_numberOwned = 3;
        state.m_lifetimeEarningsSci = new GameUtils.Scienmetic(4.5, 300);
        ProgressGameBase.SaveGame(true);

        EngineLoop.Reset();
        // Replacing the static state along with the engine reset means the next start can only get
        // these values from the file.
        ProgressGameBase.s_gameState = new ProgressGameBase.State();
        StartGame();

        ProgressGameBase.State restored = ProgressGameBase.s_gameState;
        Assert.NotSame(state, restored);
        Assert.Equal(123.5, restored.Funds);
        Assert.Equal(7, restored.StoreCurrency);
        Assert.Equal(3, restored.m_progressControllerState["1"].m_numberOwned);
        // Mine "0" was never touched and comes back with its starting count of 1.
        Assert.Equal(1, restored.m_progressControllerState["0"].m_numberOwned);
        Assert.True(restored.m_lifetimeEarningsSci == new GameUtils.Scienmetic(4.5, 300));
        Assert.Equal("7", Find("StoreCurrency Value Label").GetComponent<UILabel>().text);
    }

    [Fact]
    public void ManagedMinesEarnWhileAwayAndWelcomeBackShowsIt()
    {
        StartGame();
        ProgressController.PCState mine = ProgressGameBase.s_gameState.m_progressControllerState["0"];
        mine.m_autoRestart = true;
        ProgressGameBase.SaveGame();
        EngineLoop.Reset();
        // The file is edited directly to move m_lastSaved 100 seconds back, so the next start
        // counts 100 seconds away.
        var saved = GameUtils.Binarizer.FromBinaryBytes<ProgressGameBase.State>(System.IO.File.ReadAllBytes(System.IO.Path.Combine(m_dataPath, "gamestate.sav")));
        saved.m_lastSaved = DateTime.UtcNow.AddSeconds(-100);
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(m_dataPath, "gamestate.sav"), GameUtils.Binarizer.ToBinaryBytes(saved));

        StartGame();
        PersistenceController persistence = PersistenceController.Instance;
        // One managed mine paying 5 a cycle earns about 500 in 100 seconds. The range of 495 to
        // 505 allows one second either way, and all of it goes into funds.
        Assert.InRange(persistence.m_offlineEarnings, 99 * 5, 101 * 5);
        Assert.Equal(persistence.m_offlineEarnings, ProgressGameBase.s_gameState.Funds, 6);

        var welcome = Find("popup_WelcomeBack").GetComponent<WelcomBackController>();
        Assert.False(welcome.Visible);
        // The popup stays hidden until its countdown ends, so 1.6 seconds run past the 0.1 second
        // countdown before it is checked.
        welcome.StartCountdown(0.1f);
        EngineLoop.Run(1.6f);
        Assert.True(welcome.Visible);
        // The away time is shown as hours:minutes:seconds, so a 100 second gap (1 minute 40)
        // starts "00:01:4".
        Assert.StartsWith("00:01:4", Find("Label Away Time").GetComponent<UILabel>().text);
        Assert.Equal(Currency.Value(persistence.m_offlineEarnings) + " ", Find("Label Earnings Value").GetComponent<UILabel>().text);
        Tap("Button Collect");
        Assert.False(welcome.Visible);
    }
}
