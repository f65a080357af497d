/*
 * Drives the game's debug and diagnostic features through its UI: the tap bonus, the editor-only
 * level setter, the free-form game data setter, log upload and the simulation planner. Enter opens
 * the profile popup if it is closed, taps a button and fills in the newest dialog, so calls can
 * follow one another without reopening the popup. Each test starts the game fresh and reads its
 * results from the static game state.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class DebugToolsTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    /// <summary> Opens the profile, whose debug buttons ask for their input, types it and confirms. </summary>
    static void Enter(string button, string text)
    {
        if (!Find("popup_profile").activeSelf)
        {
            Tap("Button Stats");
            EngineLoop.RunFrame();
        }
        Tap(button);
        // The dialog that the button just opened is taken to be the last DialogController under
        // the UI root.
        DialogController dialog = Find("UI Root").GetComponentsInChildren<DialogController>().Last();
        dialog.m_input.value = text;
        dialog.m_okButton.gameObject.SendMessage("OnClick");
        EngineLoop.RunFrame();
    }

    [Fact]
    public void EachTapOnTheTapBonusChargesSixSecondsUpToAnHour()
    {
        StartGame();
        TapBonusController bonus = Find("Button TapBonus").GetComponent<TapBonusController>();
        Tap("Button TapBonus");
        // One tap adds 6 s to a one-hour charge, 6 / 3600 ≈ 0.001667; 600 taps would fill it, so
        // 701 taps check that it is capped at 1.
        Assert.Equal(6f / 3600f, bonus.m_progress, 6);
        for (int i = 0; i < 700; i++)
        {
            Tap("Button TapBonus");
        }
        Assert.Equal(1f, bonus.m_progress);
    }

    [Fact]
    public void AsInTheEditorSetLevelSetsTheEarningsThatTheGameReads()
    {
        // Set before StartGame so the game starts as in the editor, which the next lines check by
        // the DebugStuff panel being visible; the base constructor clears it for other tests.
        Environment.SetEnvironmentVariable("GAME_EDITOR", "1");
        StartGame();
        Tap("Button Stats");
        EngineLoop.RunFrame();
        Assert.True(Find("DebugStuff").activeSelf);
        Enter("Button Set Level", "1e32");
        Assert.Equal(1e32, State.m_lifetimeEarnings, 1e20);
        Assert.Equal(1e32, State.SessionEarnings, 1e20);
        // Investors follow 150 * sqrt(earnings / 1e13), so 1e32 gives 150 * sqrt(1e19) ≈ 4.74e11.
        Assert.Equal(Math.Floor(150 * Math.Sqrt(1e32 / 1e13)), State.Investors);
        Assert.Equal("100.00 Nonillion", Find("Label Lifetime Earnings Value").GetComponent<UILabel>().text);
    }

    [Fact]
    public void SetGameDataSetsTheNamedFieldsOfEachPairAndSaves()
    {
        StartGame();
        // Pairs are split on ';'. An unknown name logs a message, and m_displayName ends up empty
        // after both its bare entry and its entry holding a second '='.
        string log = Capture(() => Enter("SetBonus", "m_funds=1e6;m_tutorialStage=3;m_nothing=1;m_displayName;m_displayName=a=b;m_lifetimeEarningsSci=2e40"));
        Assert.Equal(1e6, State.m_funds);
        Assert.Equal(3, State.m_tutorialStage);
        Assert.Equal("", State.m_displayName);
        Assert.Equal(2e40, State.m_lifetimeEarningsSci.ToDecimal(), 1e28);
        Assert.Contains("Field m_nothing not found", log);
        // The change is also saved, since the save file decodes with Binarizer to the new funds.
        Assert.Equal(1e6, GameUtils.Binarizer.FromBinaryBytes<ProgressGameBase.State>(File.ReadAllBytes(Path.Combine(m_dataPath, "gamestate.sav"))).m_funds);

        // Setting lifetime earnings to zero leaves them unchanged, while 5e20 replaces them.
        Enter("SetLifeEarnings", "0");
        Assert.Equal(2e40, State.m_lifetimeEarningsSci.ToDecimal(), 1e28);
        Enter("SetLifeEarnings", "5e20");
        Assert.Equal(5e20, State.m_lifetimeEarningsSci.ToDecimal(), 1e8);
    }

    [Fact]
    public void TheLogCaptureUploadsAFile()
    {
        StartGame();
        LogCapture.LogToFirebase(1);
        EngineLoop.Run(1.5f);
        string[] files = Directory.GetFiles(Path.Combine(m_dataPath, "cloud"), "*", SearchOption.AllDirectories);
        // Exactly one file is uploaded, in a log_capture folder named after the signed-in user's
        // id, and it begins with the device information section.
        Assert.Contains(Path.Combine("log_capture", Locator.Instance.Locate<GooglePlayLogin>().UserId), Assert.Single(files));
        Assert.StartsWith("Device Info\n Model: Desktop stand-in", File.ReadAllText(files[0]));
    }

    [Fact]
    public void TheSimulationRunsAStepAndReportsItsProgress()
    {
        StartGame();
        SimulationControllerBase planner = Find("Simulation Planner").GetComponent<SimulationControllerBase>();
        planner.StartSimulation();
        // The simulation runs on its own thread, so the test polls until it ends and then runs a
        // frame so that the label shows the report.
        while (planner.ThreadRunning)
        {
            Thread.Sleep(10);
        }
        EngineLoop.RunFrame();
        string report = Find("progress label").GetComponent<UILabel>().text;
        Assert.Contains("Completion Stats:", report);
        Assert.Contains("Mines Owned: 1", report);
        Assert.Contains("Mine9:\t0\tProg 0.0", report);
    }
}
