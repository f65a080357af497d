/*
 * Drives the rewarded-ad flow through the running game. OpenAds starts the game, taps the watch
 * button and runs frames until the popup exists, so every test calls it first. Watch then clicks
 * the popup's own button. The tests check how each finished ad raises the bonus multiplier and the
 * bonus timer, and that both survive a save and restart. They also check that an ad closed early
 * grants nothing, and how the first provider is chosen from the ISO week and replaced after a
 * failed load.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class AdsTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    static WatchAdController OpenAds()
    {
        StartGame();
        Tap("Button Watch");
        EngineLoop.Run(0.2f);
        return Find("popup_ads").GetComponent<WatchAdController>();
    }

    static void Watch()
    {
        GameUtils.JALDALIXUtil.FindGameObject(Find("popup_ads"), "Button Watch").SendMessage("OnClick");
        EngineLoop.Run(0.2f);
    }

    [Fact]
    public void FinishedAdsStartAndExtendTheBonusUpToNineHours()
    {
        OpenAds();
        double profit = State.m_progressControllerState["0"].m_profitPerSec;
        Watch();
        // A moment has passed since the ad ended, so the timer reads just under three hours. That
        // is also why the label checked below starts with 2h:59m.
        Assert.InRange((State.m_adWatchDueDT - DateTime.UtcNow).TotalHours, 2.99, 3);
        State.m_progressControllerState["0"].UpdateProfitPerSec();
        Assert.Equal(2 * profit, State.m_progressControllerState["0"].m_profitPerSec, 6);
        Assert.Equal(1, State.m_adsWatched);
        Assert.StartsWith("2h:59m:", Find("Timer Label").GetComponent<UILabel>().text);

        Watch();
        Assert.Equal(3, State.AdBonus());
        Watch();
        Assert.Equal(5, State.AdBonus());
        string log = Capture(Watch);
        Assert.InRange((State.m_adWatchDueDT - DateTime.UtcNow).TotalHours, 8.99, 9);
        Assert.Contains("renew your 5x bonus", log);

        ProgressGameBase.SaveGame();
        Restart();
        // Dividing by 3600000 turns the remaining time into hours. This shows that TimeRemaining
        // counts milliseconds.
        Assert.InRange(State.GetAdBonusTimer().TimeRemaining / 3600000, 8.98, 9);
        Assert.Equal(5 * profit, State.m_progressControllerState["0"].m_profitPerSec, 6);
    }

    [Fact]
    public void SkippedAdGrantsNothing()
    {
        OpenAds();
        RewardBasedVideoAd.CloseNextAdEarly();
        Watch();
        Assert.Null(State.GetAdBonusTimer());
        Assert.Equal(1, State.AdBonus());
        Assert.Contains(Find("UI Root").GetComponentsInChildren<DialogController>(), dialog => dialog.m_messageLabel.text.StartsWith("Rewards are great!"));
    }

    [Fact]
    public void ProvidersFollowTheWeekAndRotateAfterAFailedLoad()
    {
        int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(DateTime.UtcNow, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        // When (week + 2) % 3 comes out as 2, the next index is expected instead, so provider 2 is
        // never expected first. For week 9, (9+2)%3 is 2, so first is (9+3)%3 = 0.
        int first = (week + 2) % 3 == 2 ? (week + 3) % 3 : (week + 2) % 3;
        WatchAdController ads = null;
        Assert.Contains("Ads id selected " + first, Capture(() => ads = OpenAds()));

        // The offset is set so that the week plus the offset is a multiple of 3. For week 10 it is
        // (3-1)%3 = 2. The provider order is rebuilt from that offset before a load failure is
        // forced.
        typeof(WatchAdController).GetField("m_adProviderOffset", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ads, (3 - week % 3) % 3);
        ads.ResetProviderOrder();
        RewardBasedVideoAd.FailNextLoad();
        ads.FetchAd();
        string log = Capture(() => EngineLoop.Run(0.2f));
        Assert.Contains("AdMob Reward video failed", log);
        Assert.Contains("Ads showing AdProviderUnity", log);
    }
}
