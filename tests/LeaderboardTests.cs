/*
 * Tests the weekly leaderboard end to end against the game's database controller and the Firebase
 * database client. It covers buying in, listing and ranking entries as they change, signing out,
 * the week-end summary, and the data classes' dictionary and string forms. Post writes an entry
 * into bucket 0 for the current ISO week, and most tests then run a couple of frames so the board
 * picks up the change before Board reads the card order. RestartBoughtIn saves the unlocked and
 * agreed flags and restarts, so the game connects on start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class LeaderboardTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    /// <summary>
    /// The week number is part of each entry's path, leaderboard/0/&lt;week&gt;/&lt;user&gt;, as
    /// the direct removal below shows.
    /// </summary>
    static int Week { get { return ISOWeek.GetWeekOfYear(DateTime.UtcNow); } }

    static string PlayerId { get { return Locator.Instance.Locate<GooglePlayLogin>().UserId; } }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.RunFrame();
        }
    }

    static DialogController Dialog(string message)
    {
        // Several dialogs may be open under the UI root, so this picks the newest one whose
        // message starts with the given text.
        return Find("UI Root").GetComponentsInChildren<DialogController>().Last(dialog => dialog.m_messageLabel.text.StartsWith(message));
    }

    static void Post(string id, double score)
    {
        // Weekly earnings are the score times 1e10 against a start-of-week of 1e12, so a score of
        // 50 means 5e11, which is the 50.0% checked later.
        Locator.Instance.Locate<DatabaseController>().SetBoardEntry(0, Week, new BoardEntry { m_userId = id, m_displayName = "Player " + id, m_score = score, m_startOfWeekEarnings = 1e12, m_weeklyEarnings = score * 1e10 });
    }

    /// <summary> A player who bought in starts the game again: it connects. </summary>
    static void RestartBoughtIn()
    {
        State.m_leaderboardUnlocked = true;
        State.m_ladderAgreement = true;
        ProgressGameBase.SaveGame();
        Restart();
        Frames(2);
    }

    static void OpenLeaderboard()
    {
        Tap("Button Stats");
        EngineLoop.RunFrame();
        Tap("Button Leaderboard");
        EngineLoop.RunFrame();
    }

    /// <summary> The places of the board's cards, top first, as their user ids. </summary>
    static string[] Board()
    {
        // Cards are ordered by their index rather than by their order in the hierarchy.
        return Find("Table ScoreBoard").GetComponentsInChildren<EarningsCard>().OrderBy(card => card.GetIndex()).Select(card => card.m_entryData.m_userId).ToArray();
    }

    [Fact]
    public void BuyInConnectsListsTheBoardAndACardShowsItsPlayer()
    {
        StartGame();
        // The buy-in leaves 2e12 of these 3e12 funds, a cost of 1e12; the next test shows that
        // 4e11 is not enough.
        State.Funds = 3e12;
        State.m_lifetimeEarnings = 5e12;
        Post("rival", 50);
        // The rival's rank history and top rank, which the stats popup reads back later.
        Locator.Instance.Locate<DatabaseController>().SetUserRanks("rival", new UserRanks { m_rankHistory = { 7, 2 }, m_topRank = 4 });
        Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("trophies/rival").SetValueAsync(new UserTrophies { m_count = 3 }.ToDictionary());
        OpenLeaderboard();
        Dialog("[b]Play With Others").m_okButton.gameObject.SendMessage("OnClick");
        Assert.True(State.m_leaderboardUnlocked);
        Assert.Equal(2e12, State.Funds);
        Assert.Equal(EarningsCompetionConnect.ConnState.Connecting, Locator.Instance.Locate<EarningsCompetionConnect>().CurrentState);
        Frames(3);
        // The rival's score of 50 puts them first and the player second, and that place is stored
        // as the last rank.
        Assert.Equal(new[] { "rival", PlayerId }, Board());
        Assert.Equal(2, State.m_lastRank);
        Assert.Equal("[FF6400FF]Copper Claim[-]", Find("Label Header Ladder").GetComponent<UILabel>().text);
        Assert.StartsWith("Week ends in ", Find("Label Footer").GetComponent<UILabel>().text);
        Assert.Null(Find("prefab_Dialog"));

        Find("Table ScoreBoard").GetComponentsInChildren<EarningsCard>().First(card => card.m_entryData.m_userId == "rival").gameObject.SendMessage("OnClick");
        // Tapping a card opens the rival's stats popup once its animation has run.
        EngineLoop.Run(2.5f);
        Assert.True(Find("popup_PlayerStats").activeSelf);
        Assert.Equal("Player rival", Find("popup_PlayerStats").FindChildComponent<UILabel>("Label Name").text);
        Assert.Equal("50.0%", Find("Label Current Week percentage").GetComponent<UILabel>().text);
        Assert.Equal("1", Find("popup_PlayerStats").FindChildComponent<UILabel>("Label Rank").text);
        Assert.Equal("3", Find("Label Trophies Value").GetComponent<UILabel>().text);
        Assert.Equal("2", Find("Label Previous Rank Value").GetComponent<UILabel>().text);
        Assert.Equal("2", Find("Label Best Rank Value").GetComponent<UILabel>().text);
    }

    [Fact]
    public void BuyInIsRefusedWithoutTheCash()
    {
        StartGame();
        State.Funds = 4e11;
        OpenLeaderboard();
        DialogController dialog = Dialog("[b]Play With Others");
        dialog.m_okButton.gameObject.SendMessage("OnClick");
        Assert.False(State.m_leaderboardUnlocked);
        Assert.Equal(4e11, State.Funds);
        // Cancelling the dialog also closes the leaderboard panel.
        dialog.m_cancelButton.gameObject.SendMessage("OnClick");
        EngineLoop.Run(0.5f);
        Assert.False(Find("UI Root").GetComponentInChildren<EarningsReportController>(true).gameObject.activeSelf);
    }

    [Fact]
    public void TheBoardSortsAndRanksEntriesAsTheyAreAddedChangedAndRemoved()
    {
        StartGame();
        State.m_lifetimeEarnings = 5e12;
        RestartBoughtIn();
        State.m_bestRank = 0;
        Post("a", 50);
        OpenLeaderboard();
        Frames(2);
        Assert.Equal(new[] { "a", PlayerId }, Board());

        Post("b", 10);
        Frames(2);
        Assert.Equal(new[] { "a", "b", PlayerId }, Board());
        Assert.Equal(3, State.m_lastRank);

        // Raising b's score moves it above a; a's place label then shows 2 with a red -1 for the
        // one place lost.
        Post("b", 100);
        Frames(2);
        Assert.Equal(new[] { "b", "a", PlayerId }, Board());
        Assert.Equal("2 [FF0000FF]-1[-]", Find("Table ScoreBoard").GetComponentsInChildren<EarningsCard>().First(card => card.m_entryData.m_userId == "a").gameObject.FindChildComponent<UILabel>("Label Place").text);

        // Deleting the node directly in the database removes a's card and moves the player up to
        // rank 2.
        Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("leaderboard/0/" + Week + "/a").SetValueAsync(null);
        Frames(2);
        Assert.Equal(new[] { "b", PlayerId }, Board());
        Assert.Equal(2, State.m_lastRank);
        Assert.Equal(1, State.m_bestRank);

        Post("c", 5);
        Frames(2);
        Assert.Equal(new[] { "b", "c", PlayerId }, Board());

        // With the list cut to two and the player now at 50, c at 5 and d at 1 fall below the cut.
        Find("UI Root").GetComponentInChildren<EarningsReportController>().m_listLength = 2;
        Post(PlayerId, 50);
        Frames(2);
        Post("d", 1);
        Frames(2);
        Assert.Equal(new[] { "b", PlayerId }, Board());
    }

    [Fact]
    public void SigningOutLeavesTheOtherPlayersEntries()
    {
        StartGame();
        State.m_lifetimeEarnings = 5e12;
        RestartBoughtIn();
        Post("a", 50);
        Tap("Button Stats");
        EngineLoop.RunFrame();
        Tap("Button Connect");
        Tap("Button Connect");
        // After the two taps no user is signed in.
        Assert.Null(PlayerId);
        Locator.Instance.Locate<EarningsCompetionConnect>().StartLeaderboard(null);
        Frames(2);
        // Starting the board while signed out must leave other players' entries in the database.
        Assert.NotNull(Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("leaderboard/0/" + Week + "/a").GetValueAsync().Result.Value);
    }

    [Fact]
    public void TheWeeksEndCommitsTheRankOnceAndShowsTheSummary()
    {
        StartGame();
        // Any week other than the current one, so that start-up treats the stored week as over.
        State.m_weekOfYear = Week == 1 ? 2 : Week - 1;
        State.m_lastRank = 2;
        State.m_bestRank = 2;
        State.m_lastWeekEndEarnings = 1e12;
        State.m_lifetimeEarnings = 3e12;
        RestartBoughtIn();
        OpenLeaderboard();
        Frames(2);

        Assert.True(Find("Week Summary").activeSelf);
        Assert.Equal("Final rank: 2", Find("Label Summary Rank").GetComponent<UILabel>().text);
        // Earnings for the week are lifetime 3e12 minus last week-end 1e12, which is 2e12, or 200%
        // of the 1e12 start.
        Assert.Equal("Earned: $2.000 Trillion (200.0%)", Find("Label Summary Earnings").GetComponent<UILabel>().text);
        Assert.False(State.m_weekEndRankUpdate);
        Assert.Equal(1, State.m_trophyCount);
        // The new week starts from the current lifetime earnings.
        Assert.Equal(3e12, EarningsCompetionConnect.StartOfWeekEarnings);

        UserRanks ranks = null;
        EventHandler read = (sender, args) => ranks = ((DatabaseController.CommandFinishedEvent<UserRanks>)args).m_data;
        Locator.Instance.Locate<DatabaseController>().GetUserRanks(PlayerId, read);
        // The handler has already run when GetUserRanks returns, so ranks can be checked at once.
        Assert.Equal(new List<int> { 2 }, ranks.m_rankHistory);
        Assert.Equal(2, ranks.m_topRank);

        // Committing again leaves the history with its single entry, so the rank is recorded only
        // once.
        Find("UI Root").GetComponentInChildren<EarningsReportController>().CommitPersonalRank();
        Locator.Instance.Locate<DatabaseController>().GetUserRanks(PlayerId, read);
        Assert.Equal(new List<int> { 2 }, ranks.m_rankHistory);
    }

    [Fact]
    public void BoardEntryWinAndUserRanksReadWhatTheyWrite()
    {
        var entry = new BoardEntry { m_userId = "u1", m_displayName = "Digger", m_score = 12.5, m_bucket = 2, m_pps = 3, m_startOfWeekEarnings = 4, m_weeklyEarnings = 5, m_lifetimeEarnings = 6, m_purchBonus = 7, m_tapTime = 8, m_resets = 9 };
        var read = new BoardEntry();
        Assert.True(read.FromDictionary(entry.ToDictionary()));
        Assert.Equal(System.Text.Json.JsonSerializer.Serialize(entry, new System.Text.Json.JsonSerializerOptions { IncludeFields = true }),
            System.Text.Json.JsonSerializer.Serialize(read, new System.Text.Json.JsonSerializerOptions { IncludeFields = true }));
        Dictionary<string, object> anonymous = entry.ToDictionary();
        anonymous["m_displayName"] = "Anonymous";
        read.FromDictionary(anonymous);
        // An entry named Anonymous has its display name replaced by the one generated from its
        // user id.
        Assert.Equal(GooglePlayLogin.GenerateAnonymousName("u1"), read.m_displayName);
        anonymous.Remove("m_resets");
        // A missing key, here m_resets, makes reading fail.
        Assert.False(new BoardEntry().FromDictionary(anonymous));

        var win = new Win();
        // Underscore-separated tag and value pairs after ww give the version, place, week, year
        // and bucket; a missing or non-numeric value fails.
        Assert.True(win.FromString("ww_2_p_1_w_50_y_2026_b_3"));
        Assert.Equal(new[] { 2, 1, 50, 2026, 3 }, new[] { win.m_version, win.m_place, win.m_week, win.m_year, win.m_bucket });
        Assert.False(new Win().FromString("ww_2_p_1_w"));
        Assert.False(new Win().FromString("ww_2_p_1_w_x_y_2026_b_3"));

        var ranks = new UserRanks();
        ranks.m_rankHistory.AddRange(Enumerable.Range(1, 12));
        var readRanks = new UserRanks();
        readRanks.FromDictionary(ranks.ToDictionary());
        // Only the last ten of the twelve ranks survive the round trip, 3 through 12.
        Assert.Equal(Enumerable.Range(3, 10), readRanks.m_rankHistory);
    }
}
