using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One card of the leaderboard (prefab "prefab_Score_Board_Entry"): the place, name and score of a board entry, a light
/// while its player is online; tapped, it shows that player's stats.
/// </summary>
public class EarningsCard : MonoBehaviour
{
    /// <summary> How long a player counts as online after their entry changed. </summary>
    public float m_onlineSeconds = 60f;

    public BoardEntry m_entryData;
    public UserRanks m_userRankHistory;

    private static int s_playerIndex = -1;
    private int m_index;
    private float m_onlineUntil = -1f;
    private GameObject m_onlineSprite;

    /// <summary> 1 for the top of the board. </summary>
    public int Rank
    {
        get { return m_index + 1; }
    }

    public static int GetPlayerIndex()
    {
        return s_playerIndex;
    }

    public static void SetPlayerIndex(int index)
    {
        s_playerIndex = index;
    }

    public int GetIndex()
    {
        return m_index;
    }

    public void SetIndex(int index)
    {
        m_index = index;
    }

    void Awake()
    {
        m_onlineSprite = gameObject.FindChild("Sprite Online");
    }

    private UILabel Label(string name)
    {
        return gameObject.FindChildComponent<UILabel>(name);
    }

    public void SetBoardEntry(BoardEntry entry)
    {
        m_entryData = entry;
        Label("Label Name").text = entry.m_displayName;
        Label("Label Score").text = ProgressGameBase.GetScoreValueText(entry.m_score);
    }

    /// <summary> The place, and how far it moved since the player first saw it. </summary>
    public void UpdatePlace()
    {
        int firstSeen;
        string move = "";
        if (ProgressGameBase.s_gameState.m_playerRanks.TryGetValue(m_entryData.m_userId, out firstSeen) && firstSeen != Rank)
        {
            move = firstSeen > Rank ? " [00FF00FF]+" + (firstSeen - Rank) + "[-]" : " [FF0000FF]-" + (Rank - firstSeen) + "[-]";
        }
        Label("Label Place").text = Rank + move;
    }

    public void StartOnlineTimer()
    {
        m_onlineUntil = Time.realtimeSinceStartup + m_onlineSeconds;
        m_onlineSprite.SetActive(true);
    }

    private bool IsOnline
    {
        get { return Time.realtimeSinceStartup < m_onlineUntil; }
    }

    void Update()
    {
        if (!IsOnline && m_onlineSprite.activeSelf)
        {
            m_onlineSprite.SetActive(false);
        }
    }

    public void RequestRankHistory()
    {
        string userId = m_entryData.m_userId;
        Locator.Instance.Locate<DatabaseController>().GetUserRanks(userId, delegate(object sender, EventArgs args)
        {
            DatabaseController.CommandFinishedEvent<UserRanks> evt = args as DatabaseController.CommandFinishedEvent<UserRanks>;
            if (this != null && !evt.m_error && m_entryData.m_userId == userId)
            {
                m_userRankHistory = evt.m_data;
            }
        });
    }

    /// <summary> The stats of this card's player, racing the one a place above. </summary>
    public void ShowStats()
    {
        EarningsReportController board = Locator.Instance.Locate<EarningsReportController>();
        List<BoardEntry> entries = board.Entries;
        BoardEntry nextPlace = m_index > 0 && m_index <= entries.Count ? entries[m_index - 1] : m_entryData;
        UserTrophies trophies;
        board.GetTrophiesForId(m_entryData.m_userId, out trophies);
        PlayerStatsController stats = TypeExtensions.GetNGUIRoot().GetComponentInChildren<PlayerStatsController>(true);
        stats.gameObject.SetActive(true);
        stats.ShowPopup(m_entryData, m_index, nextPlace, m_userRankHistory, trophies ?? new UserTrophies(), IsOnline);
    }
}
