/*
 * Tests the investors feature: how many investors can be claimed from session earnings, claiming
 * with and without a reset, the claim countdown and slider, and a load-time step keyed on the
 * state's version. Values are set directly on the static game state, and results are read from it
 * or from the claims popup labels. OpenClaims opens that popup and gives it two frames to fill in.
 */
using System;
using UnityEngine;
using Xunit;

public class InvestorsTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    /// <summary> Session earnings that make the formula (150 * sqrt(E / 1e13)) give that many investors. </summary>
    static double EarningsFor(double investors)
    {
        // This inverts the formula; for 100 investors it gives 1e13 * (100 / 150)^2 ≈ 4.44e12.
        return 1e13 * Math.Pow(investors / 150, 2);
    }

    static void OpenClaims()
    {
        Tap("Button Claim Jumpers");
        EngineLoop.RunFrame();
        EngineLoop.RunFrame();
    }

    [Fact]
    public void ClaimableInvestorsFollowTheFormula()
    {
        StartGame();
        // 12.5 is rounded down to 12 and 0.9 down to 0, so only whole investors are claimable.
        State.m_sessionEarnings = EarningsFor(12.5);
        Assert.Equal(12, InvestorsController.NewInvestorsClaimable(State));
        State.m_sessionEarnings = EarningsFor(0.9);
        Assert.Equal(0, InvestorsController.NewInvestorsClaimable(State));
        State.m_lifetimeEarnings = 1e16;
        Assert.Equal(0.03, InvestorsController.CalculateBonusPerentage(State));
    }

    [Fact]
    public void ClaimWithResetRestartsTheMinesForMoreProfit()
    {
        StartGame();
        State.m_progressControllerState["1"].m_numberOwned = 30;
        State.m_lastUnlockPerID["1"] = 1;
        State.Funds = 500;
        State.m_sessionEarnings = EarningsFor(100.5);
        OpenClaims();
        // Earnings worth 100.5 investors show as a 2.00x multiplier in the popup.
        Assert.Equal("2.00x", Find("Label Progress Claims Value").GetComponent<UILabel>().text);

        // A reset claim adds the investors, clears funds, session earnings, owned mines and unlock
        // records, and counts one reset.
        Tap("Button Jump Claims");
        Assert.Equal(100, State.Investors);
        Assert.Equal(0, State.Funds);
        Assert.Equal(0, State.SessionEarnings);
        Assert.Equal(1, State.m_resets);
        Assert.Equal(0, State.m_progressControllerState["1"].m_numberOwned);
        Assert.Empty(State.m_lastUnlockPerID);
        // Mine 0 starts at 5 per second, the rate the countdowns below also rely on, and the claim
        // doubles it to 10.
        Assert.Equal(2 * 5, State.m_progressControllerState["0"].m_profitPerSec, 6);
        EngineLoop.Run(1f);
        Assert.False(Find("popup_claimjumpers").activeSelf);
    }

    [Fact]
    public void ClaimWithoutResetCostsGold()
    {
        StartGame();
        State.m_progressControllerState["1"].m_numberOwned = 30;
        State.Funds = 500;
        State.m_sessionEarnings = EarningsFor(100.5);
        State.StoreCurrency = 49;
        OpenClaims();
        // With 49 gold the no-reset claim does nothing; with 60 it costs 50, leaving 10, and keeps
        // both funds and mines.
        Tap("Button Claim No Reset");
        Assert.Equal(0, State.Investors);
        Assert.Equal(49, State.StoreCurrency);

        State.StoreCurrency = 60;
        Tap("Button Claim No Reset");
        Assert.Equal(100, State.Investors);
        Assert.Equal(10, State.StoreCurrency);
        Assert.Equal(500, State.Funds);
        Assert.Equal(30, State.m_progressControllerState["1"].m_numberOwned);
    }

    [Fact]
    public void CountdownAndSliderInBothStates()
    {
        StartGame();
        InvestorsController.ClaimState state;
        string text;
        float fill, slider;
        double needed = InvestorsController.FundsToXMultiplier(InvestorsController.kMinMultiple);
        // The result is the seconds left until the minimum multiplier is reached, which is the
        // funds needed divided by the 5 earned per second.
        Assert.Equal(needed / 5, InvestorsController.UpdateClaimsValue(out state, out text, out fill, out slider), 3);
        Assert.Equal(InvestorsController.ClaimState.Time, state);
        Assert.EndsWith(" Million hrs", text);
        Assert.Equal(0f, slider);

        // Leaving 3661 s of earnings at 5 per second shows 1h 1m 1s. The slider is the part of a
        // 172800 s (48 h) window already past, scaled into the first 0.213 of its range.
        State.m_sessionEarnings = needed - 3661 * 5;
        InvestorsController.UpdateClaimsValue(out state, out text, out fill, out slider);
        Assert.Equal("1h 1m 1s", text);
        Assert.Equal((172800 - 3661) / 172800.0 * 0.213, slider, 4);

        // With no mines owned nothing is earned, so the countdown reads Infinite.
        State.m_progressControllerState["0"].m_numberOwned = 0;
        State.m_progressControllerState["0"].UpdateProfitPerSec();
        InvestorsController.UpdateClaimsValue(out state, out text, out fill, out slider);
        Assert.Equal("Infinite", text);

        // Past the minimum the state switches to Mult: 250 investors show 5.00x, and a fill of 0.5
        // maps into the upper 0.787 of the slider, counted from a fill of 0.1.
        State.m_sessionEarnings = EarningsFor(250.5);
        InvestorsController.UpdateClaimsValue(out state, out text, out fill, out slider);
        Assert.Equal(InvestorsController.ClaimState.Mult, state);
        Assert.Equal("5.00x", text);
        Assert.Equal(0.5f, fill, 4);
        Assert.Equal(0.213 + (0.5 - 0.1) / 0.9 * 0.787, slider, 4);
    }

    [Fact]
    public void TheCountdownFallsAsTheMinesEarn()
    {
        StartGame();
        // These are the earnings for 1.001 / 0.02, about 50 investors; being 3661.5 s short at 5
        // per second first shows 1h 1m 1s.
        double needed = 1e13 * Math.Pow(1.001 / (0.02 * 150), 2);
        State.m_sessionEarnings = State.m_lifetimeEarnings = needed - 3661.5 * 5;
        State.m_progressControllerState["0"].m_autoRestart = true;
        OpenClaims();
        Assert.Equal("1h 1m 1s", Find("Label Progress Claims Value").GetComponent<UILabel>().text);
        Tap("Button Claim Jumpers Back");
        // With auto-restart on, about 2.2 s of mining lowers the displayed countdown by two
        // seconds.
        EngineLoop.Run(2.2f);
        OpenClaims();
        Assert.Equal("1h 0m 59s", Find("Label Progress Claims Value").GetComponent<UILabel>().text);
    }

    [Fact]
    public void SaveVersionFixUpRunsOnce()
    {
        StartGame();
        // Version 0 with lifetime earnings of 100 is saved and reloaded, so the load-time step
        // runs; it sets session earnings to 1000 and records the new version.
        State.m_version = 0;
        State.m_lifetimeEarnings = 100;
        ProgressGameBase.SaveGame();
        Restart();
        OpenClaims();
        Assert.Equal(Versions.GameState.CLAIM_RESET_FIXUP_0, State.m_version);
        Assert.Equal(1000, State.SessionEarnings);

        State.m_lifetimeEarnings = 200;
        // Running the post-deserialize step again with the version already recorded leaves session
        // earnings at 1000.
        PersistenceController.Instance.DoOnPostDeserialize();
        Assert.Equal(1000, State.SessionEarnings);
    }
}
