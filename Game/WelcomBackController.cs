using System;
using GameUtils;
using UnityEngine;

/// <summary>
/// The welcome-back popup ("popup_WelcomeBack"): for a returning player, shows the time away and what the mines
/// earned meanwhile (counted up), until "Button Collect" closes it.
/// </summary>
public class WelcomBackController : MonoBehaviour
{
    private UILabel m_awayLabel;
    private Counter m_earnings;

    public bool Visible
    {
        get { return gameObject.activeSelf; }
    }

    void Awake()
    {
        Locator.Instance.Register(this);
        m_awayLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Away Time");
        m_earnings = JALDALIXUtil.FindGameObject<Counter>(gameObject, "Label Earnings Value");
        JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Collect").onClick.Add(new EventDelegate(this, "Close"));
        gameObject.SetActive(false);
    }

    /// <summary> The countdown ends as the loading screen has faded: then the popup shows. </summary>
    public void StartCountdown(float seconds)
    {
        SetupDisplayTimer(seconds);
    }

    public void SetupDisplayTimer(float delaySeconds)
    {
        Scheduler.ScheduleTask(DateTime.Now + TimeSpan.FromSeconds(delaySeconds), null, delegate(object data, ITask timer)
        {
            Show();
        });
    }

    private void Show()
    {
        PersistenceController persistence = PersistenceController.Instance;
        if (!persistence.m_returning)
        {
            return;
        }
        persistence.m_returning = false;
        gameObject.SetActive(true);
        m_awayLabel.text = TimeSpan.FromSeconds(Math.Floor(persistence.m_secondsAway)).ToString();
        m_earnings.m_counterTarget = persistence.m_offlineEarnings;
        m_earnings.StartCounting();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
