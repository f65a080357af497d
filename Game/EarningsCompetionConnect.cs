using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Firebase.Database;
using UnityEngine;

/// <summary>
/// The weekly competition (on CoreServices): the server's time and week, the player's bucket and score. While connected
/// it writes the player's board entry every m_updateSeconds and watches for the week's end (Monday 00:00, server time),
/// which moves the state's week numbers on.
/// </summary>
public class EarningsCompetionConnect : MonoBehaviour
{
    public enum ConnState
    {
        Disconnected,
        Connecting,
        Connected
    }

    public static class LeaderKey
    {
        public const string kWeekWin = "ww";
    }

    public delegate void TimeRefreshed(DateTime serverWeekTime);

    public static TimeRefreshed s_timeRefreshCallback;
    /// <summary> The competition's week (ISO week of the server time), set on connecting. </summary>
    public static int s_weekOfYear;

    public float m_updateSeconds = 10f;

    private long m_serverTimeOffsetMs;
    private int m_connection;
    private bool m_testWeekEnded;

    public ConnState CurrentState { get; private set; }

    public DateTime ServerTime
    {
        get { return DateTime.UtcNow.AddMilliseconds(m_serverTimeOffsetMs); }
    }

    /// <summary> Lifetime earnings when this week started. </summary>
    public static double StartOfWeekEarnings
    {
        get { return ProgressGameBase.s_gameState.m_lastWeekEndEarnings; }
    }

    /// <summary> The last ladder bucket whose minimum the week started with. </summary>
    public static int EarningsBucket
    {
        get
        {
            List<LadderModel> buckets = ProgressGameBase.GetLaddetAsset().m_assetData;
            int bucket = 0;
            while (bucket + 1 < buckets.Count && buckets[bucket + 1].m_minEarnings <= StartOfWeekEarnings)
            {
                bucket++;
            }
            return bucket;
        }
    }

    /// <summary> This week's earnings in percent of the earnings it started with. </summary>
    public static double EarningsScore
    {
        get { return StartOfWeekEarnings > 0 ? ProgressGameBase.s_gameState.WeeklyEarnings / StartOfWeekEarnings * 100 : 0; }
    }

    /// <summary> A player who bought in connects as the game starts. </summary>
    void Start()
    {
        PersistenceController.Instance.AddOnRestoredCallback(delegate
        {
            if (ProgressGameBase.s_gameState.m_leaderboardUnlocked && CurrentState == ConnState.Disconnected)
            {
                StartLeaderboard(null);
            }
        });
    }

    public void StartLeaderboard(Action onConnected)
    {
        StopLeaderboard();
        CurrentState = ConnState.Connecting;
        StartCoroutine(Connect(m_connection, onConnected));
    }

    public void StopLeaderboard()
    {
        m_connection++;
        CurrentState = ConnState.Disconnected;
    }

    private IEnumerator Connect(int connection, Action onConnected)
    {
        yield return null;
        m_serverTimeOffsetMs = Convert.ToInt64(FirebaseDatabase.DefaultInstance.GetReference(".info/serverTimeOffset").GetValueAsync().Result.Value);
        if (s_timeRefreshCallback != null)
        {
            s_timeRefreshCallback(ServerTime);
        }
        while (connection == m_connection)
        {
            CheckWeek();
            WriteEntry();
            if (CurrentState != ConnState.Connected)
            {
                CurrentState = ConnState.Connected;
                if (onConnected != null)
                {
                    onConnected();
                }
            }
            yield return new WaitForSeconds(m_updateSeconds);
        }
    }

    /// <summary>
    /// The first connection starts the player's first week. At a week's end (or once in the end-of-week test) last week's
    /// earnings are kept, the summary and the rank commit wait, and a place on the podium is a trophy.
    /// </summary>
    private void CheckWeek()
    {
        ProgressGameBase.State state = ProgressGameBase.s_gameState;
        s_weekOfYear = ISOWeek.GetWeekOfYear(ServerTime);
        if (state.m_weekOfYear == 0)
        {
            state.m_lastWeekEndEarnings = state.m_lifetimeEarnings;
        }
        else if (state.m_weekOfYear != s_weekOfYear || ProgressGameBase.s_testEndOfWeek && !m_testWeekEnded)
        {
            m_testWeekEnded = ProgressGameBase.s_testEndOfWeek;
            state.m_lastWeekStartEarnings = state.m_lastWeekEndEarnings;
            state.m_lastWeekEndEarnings = state.m_lifetimeEarnings;
            state.m_weekChanged = true;
            state.m_weekEndRankUpdate = true;
            if (state.m_lastRank > 0 && state.m_lastRank <= 3)
            {
                state.m_trophyCount++;
            }
        }
        state.m_weekOfYear = s_weekOfYear;
    }

    /// <summary> Writes the player's entry; none while no user is signed in. </summary>
    private void WriteEntry()
    {
        GooglePlayLogin login = Locator.Instance.Locate<GooglePlayLogin>();
        if (login.UserId == null)
        {
            return;
        }
        ProgressGameBase.State state = ProgressGameBase.s_gameState;
        int bucket = EarningsBucket;
        BoardEntry entry = new BoardEntry();
        entry.m_userId = login.UserId;
        entry.m_displayName = string.IsNullOrEmpty(state.m_displayName) ? login.DisplayName : state.m_displayName;
        entry.m_score = EarningsScore;
        entry.m_bucket = bucket;
        entry.m_pps = ProgressGameBase.State.TotalProfitPerSec(state);
        entry.m_startOfWeekEarnings = StartOfWeekEarnings;
        entry.m_weeklyEarnings = state.WeeklyEarnings;
        entry.m_lifetimeEarnings = state.m_lifetimeEarnings;
        entry.m_purchBonus = state.m_purchasedProfitBonus;
        entry.m_resets = (long)state.m_resets;
        Locator.Instance.Locate<DatabaseController>().SetBoardEntry(bucket, s_weekOfYear, entry);
    }
}
