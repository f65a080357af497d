/*
 * Fills the week-end summary's labels from last week's figures and keeps the close callback, which
 * Close runs after hiding the panel, so InitSummary must run before Close.
 */
using System;
using UnityEngine;

/// <summary> The week's summary on the leaderboard: last week's rank, growth and rank history; closing it runs onClose. </summary>
public class LadderSummaryController : MonoBehaviour
{
    private Action m_onClose;

    public void InitSummary(BoardEntry entry, int lastRank, UserRanks rankHistory, double lastWeekStartEarnings, double lastWeekEndEarnings, double startOfWeekEarnings, Action onClose)
    {
        m_onClose = onClose;
        double earned = lastWeekEndEarnings - lastWeekStartEarnings;
        gameObject.FindChildComponent<UILabel>("Label Summary Title").text = "The week is over, " + entry.m_displayName + "!";
        gameObject.FindChildComponent<UILabel>("Label Summary Rank").text = "Final rank: " + lastRank;
        // Growth is earned over start earnings times 100: a start of 200 and an end of 500 give
        // 300 earned and 150. With no start earnings the bracket is left off instead of dividing
        // by zero.
        gameObject.FindChildComponent<UILabel>("Label Summary Earnings").text = "Earned: " + Currency.FormatCurrency(earned) + " " + Currency.GetDenomination(earned)
            + (lastWeekStartEarnings > 0 ? " (" + ProgressGameBase.GetScoreValueText(earned / lastWeekStartEarnings * 100) + ")" : "");
        gameObject.FindChildComponent<UILabel>("Label Summary History").text = "Past ranks: "
            + (rankHistory != null && rankHistory.m_rankHistory.Count > 0 ? string.Join(", ", rankHistory.m_rankHistory) : "--");
    }

    public void Close()
    {
        gameObject.SetActive(false);
        if (m_onClose != null)
        {
            m_onClose();
        }
    }
}
