/*
 * Runs the rewarded-ad popup: it picks an ad provider, waits for connectivity and a loaded ad,
 * shows the ad, and on completion extends the shared ad bonus timer, sets the bonus multiplier and
 * schedules expiry notifications. Providers sit in a linked list whose head is the only one
 * fetched, shown and polled; ResetProviderOrder rebuilds that list from the week number and
 * NextAdProvider rotates it. OnEnable starts the WaitForInternet coroutine, the watch button
 * starts ShowAdWhenReady, and each ChildUpdate call refreshes the timer display and consumes the
 * head provider's result. The flags m_startedWatching, m_startedFetching, m_startAnAd and
 * m_canceledWatching are shared by these coroutines, the dialog and scheduler callbacks, and
 * ChildUpdate, and decide which step may run next.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;

using Firebase.Analytics;
using Firebase.Auth;
using GameUtils;
using System.Text;
using System;
using UTNotifications;

public class WatchAdController : ProgressGamePopupBase
{
    /// <summary>
    /// Analytics event names, logged through FirebaseWrapper.LogEvent when the popup opens, when an
    /// ad finishes and when it is skipped.
    /// </summary>
    private const string kWatchAdStart = "ad_watch_started";
    private const string kWatchAdComplete = "ad_watch_complete";
    private const string kWatchAdSkipped = "ad_watch_skipped";


    public UIButton m_buttonWatch;
    public UILabel m_buttonLabel;
    public UILabel m_timerLabel;
    public UISprite m_progressBar;
    /// <summary>
    /// Overwritten in OnLink with the prefab label's text; restored onto the button on enable and
    /// after each handled result.
    /// </summary>
    public string m_textSave = "Watch Ad";
    /// <summary>
    /// Hours added to the remaining bonus per finished ad, with the total capped at 9 hours in
    /// HandleShowAdResult.
    /// </summary>
    public double m_bonusHours = 3;

    public bool watchRealAdsOnDevice = true;
    /// <summary>
    /// Shown only for testers or in the editor; its three buttons pin the lead provider through
    /// m_forceAdProvider.
    /// </summary>
    public GameObject m_debugUI;
    public UIButton m_admobForce;
    public UIButton m_unityForce;
    public UIButton m_applovinForce;

    public AnimationCurve m_progBarFillCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    public AdsRewardController m_adsRewardController;

    /// <summary>
    /// Target fill for the progress bar; m_currentFillAmount is the displayed value that eases
    /// toward it.
    /// </summary>
    float m_lastFillAmount = -1;
    float m_currentFillAmount = 0;

    bool m_hide = false;
    /// <summary>
    /// Blocks OnWatchAd from starting a second show; cleared by HandleShowAdResult, by a Closed
    /// result, or by the 3-second check after ShowAd.
    /// </summary>
    bool m_startedWatching = false;
    /// <summary>
    /// Set when the popup is deactivated so ShowAdWhenReady stops waiting and does not show the ad.
    /// </summary>
    bool m_canceledWatching = false;
    /// <summary>
    /// A deferred watch request, consumed by the next ChildUpdate call, which then calls OnWatchAd;
    /// set by the skip dialog's first choice and by the 3-second check when the ad did not start.
    /// </summary>
    bool m_startAnAd = false;

    /// <summary>
    /// Makes the Firebase auth StateChanged subscription happen at most once, on the first report
    /// of a signed-in user.
    /// </summary>
    private bool m_authSetup = false;

    /// <summary>
    /// Rotation queue of providers; the head is the active one and is the only one Init is called
    /// on.
    /// </summary>
    LinkedList<IAdProvider> m_adProviders = new LinkedList<IAdProvider>();
    StringBuilder m_timerSB = new StringBuilder();

    bool m_testMode = false;
    /// <summary>
    /// Lets Init run its body only on its first call.
    /// </summary>
    bool m_didInit = false;

    /// <summary>
    /// The 3-second "did the ad start" check scheduled after ShowAd; cancelled if a result arrives
    /// first, so it cannot rotate providers afterwards.
    /// </summary>
    TimerTask m_startedCheckTimer;

    /// <summary>
    /// Fixed notification ids, one per multiplier tier, passed to ScheduleNotification for the 5x,
    /// 3x and 2x expiry messages.
    /// </summary>
    int m_5xid = "5x".GetHashCode();
    int m_3xid = "3x".GetHashCode();
    int m_2xid = "2x".GetHashCode();

    /// <summary>
    /// Finds child widgets by name and rebinds the click handlers. Each list is cleared before
    /// adding so relinking does not stack handlers. NGUI EventDelegate binds by method name, so
    /// renaming OnWatchAd, ToggleGameObject or the Force methods requires changing these strings.
    /// </summary>
    protected override void OnLink()
    {
        base.OnLink();
        m_buttonWatch = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Watch");
        m_buttonLabel = JALDALIXUtil.FindGameObject<UILabel>(m_buttonWatch.gameObject, "Label");

        var buttonCancel = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button No");
        m_timerLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Timer Label");
        m_progressBar = JALDALIXUtil.FindGameObject<UISprite>(gameObject, "Ads_ProgressBar");
        
        m_textSave = m_buttonLabel.text;
        // Searches under the parent, including inactive objects because of the true argument.
        m_adsRewardController = transform.parent.transform.GetComponentInChildren<AdsRewardController>(true);
        m_buttonWatch.onClick.Clear();
        m_buttonWatch.onClick.Add(new EventDelegate(this, "OnWatchAd"));

        buttonCancel.onClick.Clear();
        buttonCancel.onClick.Add(new EventDelegate(this, "ToggleGameObject"));

        m_debugUI = JALDALIXUtil.FindGameObject(gameObject, "Debug", true);
        m_admobForce = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Sprite AdMob");
        m_unityForce = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Sprite Unity");
        m_applovinForce = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Sprite App Lovin");

        m_admobForce.onClick.Clear();
        m_admobForce.onClick.Add(new EventDelegate(this, "ForceAdMob"));
        m_unityForce.onClick.Clear();
        m_unityForce.onClick.Add(new EventDelegate(this, "ForceUnity"));
        m_applovinForce.onClick.Clear();
        m_applovinForce.onClick.Add(new EventDelegate(this, "ForceAppLovin"));

        Locator.Instance.Register(this);

    }

    /// <summary>
    /// Calls after the first return at once; the first call builds the provider order while keeping
    /// AppLovin out of the lead slot.
    /// </summary>
    public void Init()
    {
        if (m_didInit)
        {
            return;
        }
        m_didInit = true;
        ResetProviderOrder(AdProviderFilter.AppLovin);
    }

    /// <summary>
    /// Each Force method highlights its own button in yellow and the others in white, and stores
    /// the provider index that overrides the weekly choice on the next ResetProviderOrder. For
    /// non-testers OnEnable sets the override back to -1.
    /// </summary>
    void ForceAdMob()
    {
        m_admobForce.defaultColor = Color.yellow;
        m_unityForce.defaultColor = Color.white;
        m_applovinForce.defaultColor = Color.white;

        m_forceAdProvider = (int)AdProvider.AdProviders.AdMob;
    }

    void ForceUnity()
    {
        m_admobForce.defaultColor = Color.white;
        m_unityForce.defaultColor = Color.yellow;
        m_applovinForce.defaultColor = Color.white;
        m_forceAdProvider = (int)AdProvider.AdProviders.Unity;
    }

    void ForceAppLovin()
    {
        m_admobForce.defaultColor = Color.white;
        m_unityForce.defaultColor = Color.white;
        m_applovinForce.defaultColor = Color.yellow;
        m_forceAdProvider = (int)AdProvider.AdProviders.AppLovin;
    }

    /// <summary>
    /// AppLovin means AppLovin may not be chosen as the lead provider; None allows any.
    /// </summary>
    public enum AdProviderFilter
    {
        None,
        AppLovin
    }
    /// <summary>
    /// Added to the week number; raised by one on each FailedLoad, which shifts the rotation one
    /// step for the rest of this object's life.
    /// </summary>
    int m_adProviderOffset = 2;
    /// <summary>
    /// -1 means no override; otherwise an AdProvider.AdProviders index set by the debug buttons.
    /// </summary>
    int m_forceAdProvider = -1;

    /// <summary>
    /// Chooses the lead provider as (week + offset) % 3 and then appends the following indices,
    /// wrapping, until Count instances exist. For example, week 10 with offset 2 gives 12 % 3 = 0,
    /// so when Count is 3 the order is 0, 1, 2. Because fresh instances replace the old ones, any
    /// pending result or TestMode value on the old list is dropped.
    /// </summary>
    public void ResetProviderOrder(AdProviderFilter filter = AdProviderFilter.None)
    {
        int lastAdProvider = ProgressGameBase.s_gameState.m_lastAdProvider;
        // Week of year in UTC, with Monday as the first day and FirstFourDayWeek as the rule, so
        // the lead provider changes once a week.
        int week = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(System.DateTime.UtcNow, System.Globalization.CalendarWeekRule.FirstFourDayWeek, System.DayOfWeek.Monday);
        Debug.Log("Ads week " + week);
        int adProvider = (week + m_adProviderOffset) % 3;

        // When the filter excludes AppLovin and the weekly pick lands on it, the next index is
        // used instead.
        if (adProvider == (int)AdProvider.AdProviders.AppLovin && filter == AdProviderFilter.AppLovin)
        {
            adProvider = (1 + week + m_adProviderOffset) % 3;
        }
        // The debug override wins over both the weekly pick and the filter.
        if (m_forceAdProvider >= 0)
        {
            adProvider = m_forceAdProvider;
        }
        Debug.Log("Ads id selected " + adProvider);
        m_adProviders.Clear();
        for (int i = 0; i < (int)AdProvider.AdProviders.Count; ++i)
        {
            m_adProviders.AddLast(AdProvider.InstantiateAdProvider(adProvider));
            adProvider = (adProvider + 1) % (int)AdProvider.AdProviders.Count;
        }
        // Only the head provider is initialized; the others are initialized when NextAdProvider
        // brings them to the front.
        m_adProviders.First.Value.Init();
        Debug.Log("Ads showing " + m_adProviders.First.Value.GetType().Name);

    }


    //Moves the current provider to the back and inits the next one
    public void NextAdProvider()
    {
        // Needs the list that ResetProviderOrder filled; on an empty list First is null.
        var first = m_adProviders.First.Value;
        m_adProviders.RemoveFirst();
        m_adProviders.AddLast(first);
        m_adProviders.First.Value.Init();
        Debug.Log("Ad provider: " + m_adProviders.First.Value.GetType().Name);
    }

    /// <summary>
    /// Re-subscribes to the sign-in callback; removing it first keeps repeated enables from adding
    /// duplicates. Each time the popup opens, it rebuilds the provider order and resets the label
    /// and the fetch and watch flags before it starts waiting for connectivity.
    /// </summary>
    public void OnEnable()
    {
        GooglePlayLogin.s_signInCallback -= this.OnSignIn;
        GooglePlayLogin.s_signInCallback += this.OnSignIn;
        ResetProviderOrder(AdProviderFilter.AppLovin);
        m_buttonLabel.text = m_textSave;
        m_startedFetching = false;

        m_startedWatching = false;
        Crosstales.BWF.Tool.InternetCheck.Refresh();
        StartCoroutine(WaitForInternet());
        StartCoroutine(LogFirebaseEventWatchStart());
        
        if (FirebaseWrapper.s_tester || Application.isEditor)
        {
            m_debugUI.SetActive(true);
        }
        else
        {
            m_forceAdProvider = -1;
            m_debugUI.SetActive(false);
        }
    }


    /// <summary>
    /// Polls every 0.2 s. While offline, it shows "Waiting for Internet" with dots that shrink
    /// every 5 polls, about one second. Once online, it starts a single fetch and the waiting
    /// animation, then exits. The watch button stays disabled until ChildUpdate sees a ready ad.
    /// m_waitForInternet keeps ChildUpdate from starting a second copy.
    /// </summary>
    IEnumerator WaitForInternet()
    {
        m_waitForInternet = true;
        var wfs = new WaitForSeconds(0.2f);
        int count = 0;
        bool run = true;
        m_buttonWatch.isEnabled = false;
        int stateId = 0;
        // Six frames indexed by stateId % 6, so after the empty string the label wraps back to
        // five dots.
        string[] anim_dots = new string[] { ".....", "....", "...", "..", ".", string.Empty };
        while (run)
        {
            if (Crosstales.BWF.Tool.InternetCheck.isInternetAvailable)
            {
                run = false;
                if (!IsAdReady() && !m_startedFetching)
                {
                    FetchAd();
                    m_startedFetching = true;
                    StartCoroutine(RunWaitingForAdAnim());
                }                
            }
            else
            {
                m_buttonLabel.text = "Waiting for Internet"+ anim_dots[stateId%anim_dots.Length];

            }
            if ((++count)%5 == 0)
            {
                stateId++;
            }
            yield return wfs;
        }
        m_waitForInternet = false;
        yield return 0;
    }

    bool m_startedFetching = false;

    bool m_waitingForAdAnim = false;
    /// <summary>
    /// Cycles the dot frames every 1.2 s until IsAdReady clears m_waitingForAdAnim; the loop exits
    /// on its next wake without writing again.
    /// </summary>
    IEnumerator RunWaitingForAdAnim()
    {
        WaitForSeconds wfs = new WaitForSeconds(1.2f);
        m_waitingForAdAnim = true;
        string[] dots = new string[] { ".....", "....", "...", "..", ".", string.Empty };
        m_buttonLabel.text = "Waiting for Ad" + dots[0];
        int count = 0;
        while (m_waitingForAdAnim)
        {
            m_buttonLabel.text = "Waiting for Ad"+dots[count++%dots.Length];
            yield return wfs;
        }
        yield return 0;
    }


    bool m_waitForInternet = false;

    IEnumerator LogFirebaseEventWatchStart()
    {
        FirebaseWrapper.LogEvent(kWatchAdStart);
        yield return 0;
    }



    /// <summary>
    /// Checks only the head provider; as a side effect it stops the "Waiting for Ad" animation once
    /// that provider is ready.
    /// </summary>
    bool IsAdReady()
    {
        if (m_adProviders.First.Value.IsAdReady())
        {
            m_waitingForAdAnim = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reached from the watch button and, through m_startAnAd, from ChildUpdate. It fetches only
    /// when nothing is ready or already fetching, and then waits for the ad in ShowAdWhenReady.
    /// </summary>
    public void OnWatchAd()
    {
        Debug.Log("Start ad");
        if (!m_startedWatching)
        {
            if (!IsAdReady() && !m_startedFetching)
            {
                FetchAd();
                m_startedFetching = true;
            }
            m_canceledWatching = false;
            m_startedWatching = true;
            StartCoroutine(ShowAdWhenReady());
        }
    }

    /// <summary>
    /// Raising the cancel flag before deactivating ends the ShowAdWhenReady loop without showing
    /// the ad.
    /// </summary>
    public override void DeactivateGameObject()
    {
        m_canceledWatching = true;
        base.DeactivateGameObject();
    }

    /// <summary>
    /// Runs OnSignIn first so TestMode is pushed onto the provider instances, which
    /// ResetProviderOrder may just have recreated, before the head provider's fetch request.
    /// </summary>
    public void FetchAd()
    {
        var gpl = Locator.Instance.Locate<GooglePlayLogin>();

        OnSignIn(gpl.User != null);
        m_adProviders.First.Value.FetchAd();
    }

    /// <summary>
    /// Subscribes to Firebase auth state changes once, the first time a signed-in user is reported.
    /// It always runs AuthStateChanged right away to sync test mode. Exceptions are logged and
    /// swallowed, so a failure here does not stop FetchAd from fetching.
    /// </summary>
    void OnSignIn(bool signedIn)
    {
        try
        {
            if (!m_authSetup)
            {
                if (signedIn)
                {
                    m_authSetup = true;
                    FirebaseAuth auth = FirebaseAuth.DefaultInstance;

                    if (auth != null)
                    {
                        auth.StateChanged -= this.AuthStateChanged;
                        auth.StateChanged += this.AuthStateChanged;
                    }
                }
            }
            AuthStateChanged(this, null);
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Test mode comes from FirebaseWrapper.s_tester, not from the event arguments, and is applied
    /// to every provider in the list, including ones not yet initialized.
    /// </summary>
    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        var gpl = Locator.Instance.Locate<GooglePlayLogin>();



        if (FirebaseWrapper.s_tester)
        {
            Debug.Log("Ads Test Mode On");
            m_testMode = true;
            //test account
        }
        else
        {
            m_testMode = false;
            Debug.Log("Ads Test Mode Off");
            //rest accounts
        }
        foreach (var ap in m_adProviders)
        {
            ap.TestMode = m_testMode;
        }
    }

    /// <summary>
    /// Editor context-menu action; it cancels the current bonus timer and drops the target fill to
    /// zero.
    /// </summary>
    [ContextMenu("Reset Timer")]
    void ResetTimer()
    {
        ProgressGameBase.s_gameState.GetAdBonusTimer().Canceled = true;
        m_lastFillAmount = 0f;
    }

    /// <summary>
    /// Offline, it only makes sure WaitForInternet is running and skips everything else, including
    /// result handling. Online, it services a deferred watch request, refreshes the timer and
    /// progress bar, enables the button once an ad is ready, and consumes the head provider's
    /// result.
    /// </summary>
    public override void ChildUpdate()
    {
        if (!Crosstales.BWF.Tool.InternetCheck.isInternetAvailable)
        {
            if (!m_waitForInternet)
            {
                StartCoroutine(WaitForInternet());
            }
            return;
        }

        if (m_startAnAd)
        {
            m_startAnAd = false;
            OnWatchAd();
        }

        if (m_hide)
        {
            m_hide = false;
            gameObject.SetActive(false);
            return;
        }


        if (ProgressGameBase.s_gameState.GetAdBonusTimer() != null)
        {

            var ms = ProgressGameBase.s_gameState.GetAdBonusTimer().TimeRemaining;
            var ts = TimeSpan.FromMilliseconds(ms);
            m_timerSB.Length = 0;
            ProgressGameBase.PrettyPrintTimeDuration(ts, ref m_timerSB);
            
            m_timerLabel.text = m_timerSB.ToString();
            
            // Fill is remaining time over 9 hours. For example, 4.5 h left is 16,200,000 ms /
            // 32,400,000 ms = 0.5.
            float f = (float)(ms / (3600f * 1000f * 9f));//max is 9 hours
            if (m_lastFillAmount != f)
            {
                m_lastFillAmount = f;
            }
            // Eases the displayed fill toward the target; at 60 fps the factor is about 0.083 per
            // call.
            m_currentFillAmount = Mathf.Lerp(m_currentFillAmount, m_lastFillAmount, Time.deltaTime*5f);
            m_progressBar.fillAmount = m_currentFillAmount;
        }
        else
        {
            m_timerLabel.text = "0h:0m:0s";
            m_progressBar.fillAmount = 0;
            m_currentFillAmount = 0f;
            m_lastFillAmount = 0f;
        }
        if (!m_startedWatching && IsAdReady())
        {
            m_buttonLabel.text = "Watch Ad";
            m_buttonWatch.isEnabled = true;
        }
        // Any result clears m_startedFetching so a new fetch can begin. A Closed result only
        // resets m_startedWatching; its result is dropped when ResetProviderOrder replaces the
        // provider instances below.
        if (m_adProviders.First.Value.ResultReady)
        {
            var result = m_adProviders.First.Value.GetAdResults();

            bool failedLoadState = false;
            this.m_startedFetching = false;
            switch (result)
            {
                case AdProvider.AdStates.Finished:
                    Debug.Log("Finished Case");
                    HandleShowAdResult(AdProvider.AdStates.Finished);
                    break;
                case AdProvider.AdStates.Skipped:
                    Debug.Log("Skipped Case");
                    HandleShowAdResult(AdProvider.AdStates.Skipped);
                    break;
                case AdProvider.AdStates.Closed:
                    Debug.Log("Closed Case");
                    m_startedWatching = false;
                    break;
                case AdProvider.AdStates.Failed:
                    HandleShowAdResult(AdProvider.AdStates.Failed);
                    break;
                case AdProvider.AdStates.FailedLoad:
                    failedLoadState = true;
                    break;
                default:
                    Debug.Log("Unhandled Case");
                    break;
            }
            if (m_startedCheckTimer != null && !m_startedCheckTimer.Complete)
            {
                m_startedCheckTimer.Canceled = true;
                m_startedCheckTimer = null;
            }
            // After a normal result the weekly order is restored, undoing any NextAdProvider
            // rotation. After FailedLoad the offset moves one step, AppLovin is allowed as lead,
            // and a fetch starts at once from the new head.
            if (!failedLoadState)
                ResetProviderOrder(AdProviderFilter.AppLovin);
            else
            {
                m_adProviderOffset++;
                ResetProviderOrder(AdProviderFilter.None);
                FetchAd();
            }
            
        }
    }

    /// <summary>
    /// Forwards the event string to the first AppLovin provider in the list and ignores the others.
    /// </summary>
    void onAppLovinEventReceived(string ev)
    {
        foreach (var adp in m_adProviders)
        {
            if (adp is AdProviderAppLovin)
            {
                var pal = adp as AdProviderAppLovin;
                if (pal != null)
                    pal.onAppLovinEventReceived(ev);
                break;
            }

        }
    }
    
    /// <summary>
    /// Restores the button, then handles the result. A finished ad extends the bonus, a skip offers
    /// a retry dialog, and anything else shows an error dialog; each branch clears the head
    /// provider's result. m_startedWatching is always reset at the end.
    /// </summary>
    void HandleShowAdResult(AdProvider.AdStates result)
    {
        m_buttonLabel.text = m_textSave;
        m_buttonWatch.isEnabled = true;
        switch (result)
        {
            case AdProvider.AdStates.Finished:
                {
                    var ss = Locator.Instance.Locate<SoundController>();
                    ss.PlaySound("AdsRewardTaDa");

                    UpdateProgressControllerLabels("all");

                    TimerTask offlineBonusTimer = ProgressGameBase.s_gameState.GetAdBonusTimer();
                    double cur_time_ms = 0;
                    if (offlineBonusTimer != null && offlineBonusTimer.TimeRemaining > 0)
                    {
                        // This value is in seconds: TimeRemaining in milliseconds divided by 1000.
                        cur_time_ms = offlineBonusTimer.TimeRemaining / 1000;
                    }
                    ProgressGameBase.s_gameState.m_adWatchStartDT = DateTime.UtcNow;

                    const double max_time = 3600 * 9;
                    // Adds the bonus and caps the total at 9 hours. For example, 7 h left plus 3 h
                    // gives 36,000 s, which is capped to 32,400 s.
                    cur_time_ms = Math.Min(cur_time_ms + m_bonusHours * 60 * 60, max_time);
                    var due = DateTime.Now + TimeSpan.FromSeconds(cur_time_ms);
                    ProgressGameBase.s_gameState.m_adWatchDueDT = due.ToUniversalTime();
                    
                    // The scheduler gets local times, while the saved due time is kept in UTC.
                    var newTimer = Scheduler.ScheduleTask(due, DateTime.Now, 0);
                    newTimer.Pause = false;
                    ProgressGameBase.s_gameState.SetAdBonusTimer(newTimer);

                    // A nonzero notification setting selects the silent profile.
                    string profile = ProgressGameBase.s_gameState.m_notiSettings != 0 ? kSilentNotiProfile : kMainNotiProfile;
                    
                    // The multiplier is set from the remaining time at this moment: over 6 h gives
                    // 5x, over 3 h gives 3x, else 2x. Exactly 3 h from an empty timer gives 2x and
                    // a single notification. The notifications fire where the remaining time drops
                    // past 6 h, 3 h and 0.
                    var timeLeftS = newTimer.TimeRemaining / 1000d;
                    if (timeLeftS > 6 * 3600)
                    {
                        ProgressGameBase.s_gameState.AdBonusMultiplier = 5;
                        UTNotifications.Manager.Instance.ScheduleNotification(due - TimeSpan.FromSeconds(6 * 3600), "Bonus Expiring!", "Quick! Login now to renew your 5x bonus", m_5xid, null, profile);
                        UTNotifications.Manager.Instance.ScheduleNotification(due - TimeSpan.FromSeconds(3 * 3600), "Bonus Expiring!", "Quick! Login now to renew your 3x bonus", m_3xid, null, profile);
                        UTNotifications.Manager.Instance.ScheduleNotification(due, "Bonus Expiring!", "Quick! Login now to renew your 2x bonus", m_2xid, null, profile);
                    }
                    else if (timeLeftS > 3 * 3600)
                    {
                        ProgressGameBase.s_gameState.AdBonusMultiplier = 3;
                        UTNotifications.Manager.Instance.ScheduleNotification(due - TimeSpan.FromSeconds(3 * 3600), "Bonus Expiring!", "Quick! Login now to renew your 3x bonus", m_3xid, null, profile);
                        UTNotifications.Manager.Instance.ScheduleNotification(due, "Bonus Expiring!", "Quick! Login now to renew your 2x bonus", m_2xid, null, profile);
                    }
                    else
                    {
                        ProgressGameBase.s_gameState.AdBonusMultiplier = 2;
                        UTNotifications.Manager.Instance.ScheduleNotification(due, "Bonus Expiring!", "Quick! Login now to renew your 2x bonus", m_2xid, null, profile);
                    }

                    FirebaseWrapper.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventViewItem);
                    FirebaseWrapper.LogEvent(kWatchAdComplete);
                    string rank_metrics;
                    // Also logs a rank-group-prefixed copy of the completion event when a group is
                    // available.
                    if (ProgressGameBase.Metrics_PlayerRankGroup(out rank_metrics))
                    {
                        FirebaseWrapper.LogEvent(rank_metrics + kWatchAdComplete);

                    }

                    m_adProviders.First.Value.ClearResult();
                }
                break;
            case AdProvider.AdStates.Skipped:
                {
                    FirebaseWrapper.LogEvent(kWatchAdSkipped);
                    //if skip try again
                    DialogController.ShowDialog("Rewards are great! Scratch my back, and I'll scratch yours!",
                        "Yes Please!", "No Thanks",
                        (DialogController.Choice choice, DialogController controller) =>
                        {
                            if (choice == DialogController.Choice.One)
                            {
                                m_startAnAd = true;
                            }
                        });
                    m_adProviders.First.Value.ClearResult();
                }
                break;
            default:
                {
                    DialogController.ShowDialog1Btn("Looks like there was a problem watching the ad",
                        "OK");
                    m_adProviders.First.Value.ClearResult();
                }
                break;
        }
        m_startedWatching = false;
    }

    enum AdShowResults
    {
        Finished,
        Skipped,
        Closed,
        Failed,
        None
    }

    /// <summary>
    /// Disables the button and waits one frame. It then polls each frame until the head provider is
    /// ready or the popup is cancelled. The label updates every 22 frames with 3, 0, 1, 2, 3… dots,
    /// because dotCount starts at 3 and is taken modulo 4.
    /// </summary>
    IEnumerator ShowAdWhenReady()
    {
        Debug.Log("Launching Ad");
        m_buttonWatch.isEnabled = false;
        m_buttonLabel.text = "Launching Ad...";
        int frame = 0;
        int dotCount = 3;
        yield return 1;
        while (!IsAdReady() && !m_canceledWatching)
        {
            ++frame;
            if (frame > 21)
            {
                frame = 0;
                var l = "Launching Ad";
                int dots = (dotCount++) % 4;
                for (int i = 0; i < dots; ++i)
                {
                    l += ".";
                }
                m_buttonLabel.text = l;
            }
            yield return null;
        }
        if (!m_canceledWatching)
        {
            m_buttonLabel.text = m_textSave;
            m_adProviders.First.Value.ShowAd();

            // Counts ads shown, not ads completed.
            ProgressGameBase.s_gameState.m_adsWatched++;

            // Three seconds after ShowAd the check always clears m_startedWatching. If the
            // provider never reported AdStarted, it rotates to the next provider and queues a
            // retry through m_startAnAd.
            m_startedCheckTimer = GameUtils.Scheduler.ScheduleTask(
                System.DateTime.Now + TimeSpan.FromSeconds(3),
                null,
                delegate(System.Object data, GameUtils.ITask timer)
                {
                    if (this.gameObject != null)
                    {
                        if (m_adProviders.First.Value != null)
                        {
                            this.m_startedWatching = false;
                            if (!m_adProviders.First.Value.AdStarted)
                            {
                                this.m_startedFetching = false;
                                NextAdProvider();
                                m_startAnAd = true;
                            }
                        }
                    }
                    
                });
        }        
        yield return 0;
    }

    
}
