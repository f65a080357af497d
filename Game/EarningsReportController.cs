/*
 * Runs the weekly earnings leaderboard page. It gates entry behind a one-time buy-in, connects to
 * the competition service and subscribes to database child events for the current earnings bucket
 * and week. Each event updates m_entries, the full list sorted by descending score, and then
 * rebuilds or refreshes a window of cards placed around the local player; UpdateRank then records
 * the player's current and best rank in the saved game state. A coroutine counts down to the end
 * of the week. When the week changes, ChildUpdate commits the last rank, shows a summary and
 * reconnects. LeaderboardStartup subscribes the listeners and sets m_leaderboardReady,
 * LeaderboardShutdown unsubscribes them and destroys the cards, and RefreshLeaderboard runs the
 * two in turn, with m_refreshing blocking overlapping refreshes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameUtils;
using Firebase;

/// <summary>
/// This is the Score Board Page
/// </summary>
public class EarningsReportController : ProgressGamePopupBase
{
    /// <summary>
    /// Price in game funds to unlock the leaderboard (1e12). OnEnable enables the Buy-In button
    /// only when funds reach it, and buying subtracts it with funds clamped at zero.
    /// </summary>
    public const double kBuyInCost = 1e12;

	/// <summary>
	/// The default is 8 * 60 * 60 = 28800 seconds. OnRestored refreshes only once the time since
	/// the last refresh is greater than this.
	/// </summary>
	[TooltipAttribute("Number of seconds until the leader is forced into full refresh")] 
    public int m_staleTimeSec = 8 * 60 * 60;

    /// <summary>
    /// Maximum number of cards kept in the window. RebuildScoreBoardWindow starts the window half
    /// this many places above the player and moves cards beyond this count to the cache.
    /// </summary>
    public int m_listLength = 20;
	public bool m_enableAnimatorInOut = true;

    public UIScrollView m_scoreBoardScrollView;
    public UITable m_scoreBoardTable;

    public UILabel m_headerLabel;
    public UILabel m_footerLabel;

    public GameObject m_tutorialLadder;
    public GameObject m_weekSummary;
    public UIButton m_testWeekEndButton;

    public AssetLadder m_ladderData;

    public Dictionary<string, List<Win>> m_idToWin = new Dictionary<string, List<Win>>();
    /// <summary>
    /// Trophy data per user id. An empty UserTrophies is added when a card is first built, and it
    /// is replaced by the server copy once a record of version 3 or later arrives.
    /// </summary>
    public Dictionary<string, UserTrophies> m_idToTrophies = new Dictionary<string, UserTrophies>();

    /// <summary>
    /// Static, so the time since the last refresh outlives any one instance. It starts at class
    /// initialisation and RefreshLeaderboard resets it.
    /// </summary>
    private static DateTime s_leaderboardUptime = DateTime.UtcNow;
    private int m_lastUpgradeAdded;

    /// <summary>
    /// Every accepted entry for the current bucket and week. It is re-sorted by descending score
    /// each time the window is rebuilt or updated.
    /// </summary>
    public List<BoardEntry> m_entries = new List<BoardEntry>();

    private  List<BoardEntry> m_winners = new List<BoardEntry>();
    /// <summary>
    /// Maps a user id to the card currently shown for it. Entries leave this map when their card is
    /// culled or removed, so a later rebuild builds or reuses a fresh card.
    /// </summary>
    private Dictionary<string, EarningsCard> m_idToCard = new Dictionary<string, EarningsCard>();
    private string m_earningsBucketName = "Undefined Claim";
    /// <summary>
    /// Cards currently shown. After a rebuild this holds at most m_listLength cards, sorted by
    /// score and then display name.
    /// </summary>
    private List<EarningsCard> m_entryWindow = new List<EarningsCard>();
    /// <summary>
    /// Card whose entry belongs to the signed-in user. It is set during a rebuild and cleared by
    /// LeaderboardShutdown.
    /// </summary>
    private EarningsCard m_playerCard;
    /// <summary>
    /// Makes ChildUpdate focus the player card only once per activation. ActivateGameObject clears
    /// it.
    /// </summary>
    private bool m_didFocus;
    private GameObject m_cardPrefab;
    /// <summary>
    /// True from the moment the tutorial is scheduled until it is shown. It keeps ChildUpdate from
    /// opening the week summary in that gap.
    /// </summary>
    private bool m_tutorialActivating;
    private bool m_summaryActivating;
    /// <summary>
    /// True between LeaderboardStartup and LeaderboardShutdown. OnDisable and OnRestored act only
    /// while it is set.
    /// </summary>
    private bool m_leaderboardReady;
    private bool m_doPersonalRankUpdate;
    /// <summary>
    /// Limits the Google sign-in prompt to one per instance.
    /// </summary>
    private bool m_signInstarted;
    // Card cache is to keep a list of cards to be cached, to avoid running out of texture memory
    private GameObject m_cardCache;
    /// <summary>
    /// Index in m_entries of the first card in the window.
    /// </summary>
    private int m_windowStart;
    /// <summary>
    /// Set by RefreshLeaderboard and cleared only when the restarted connection calls back, so
    /// refreshes requested in between are ignored.
    /// </summary>
    private bool m_refreshing;
    private bool m_doUpdatePersonalRank;
    /// <summary>
    /// When false, the countdown loop takes a new sample of server time. The time-refresh callback
    /// clears it.
    /// </summary>
    private bool m_timeSet;
    /// <summary>
    /// Server time as estimated by the countdown, advanced by the real time elapsed since gameTime.
    /// </summary>
    private DateTime serverTime;
    private float gameTime;
    /// <summary>
    /// Lets the week summary open at most once per instance.
    /// </summary>
    private bool m_summaryDisplayed;

    public List<BoardEntry> Entries { get { return m_entries; }}

    /// <summary>
    /// Finds the child widgets by name and wires the back and test buttons to methods by name. It
    /// also sets the transition animations, registers the controller with the Locator and hooks the
    /// persistence restore callbacks.
    /// </summary>
    protected override void OnLink()
    {
        base.OnLink();
        m_ladderData = ProgressGameBase.GetLaddetAsset();

        m_scoreBoardScrollView = JALDALIXUtil.FindGameObject(gameObject, "ScrollView ScoreBoard", true).GetComponentInChildren<UIScrollView>();
        m_scoreBoardTable = JALDALIXUtil.FindGameObject(gameObject, "Table ScoreBoard", true).GetComponentInChildren<UITable>();
        m_headerLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Header Ladder");
        m_footerLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Footer");
        m_tutorialLadder = NGUITools.GetRoot(gameObject).FindChild("Tutorial_Ladder");
        m_weekSummary = gameObject.FindChild("Week Summary");
        m_testWeekEndButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button TestEndOfWeek");

        UIButton leaderBackButton = gameObject.FindChild("Button Earnings Back").GetComponent<UIButton>();
        // Clearing onClick first keeps repeated linking from stacking duplicate handlers.
        leaderBackButton.onClick.Clear();
        leaderBackButton.onClick.Add( new EventDelegate(this, "DeactivateGameObject"));

        m_transitionAnims.Clear();
        m_transitionAnims.Add(new TransitionAnimation() { m_type = TransitionAnimation.Type.In, m_animator = GetComponent<Animator>(), m_animStateName = "popup_miners_in" });
        m_transitionAnims.Add(new TransitionAnimation() { m_type = TransitionAnimation.Type.Out, m_animator = GetComponent<Animator>(), m_animStateName = "popup_miners_out" });

        m_inAnim = "SwipeIn";
        m_outAnim = "SwipeOut";

        m_transitionAnims.Clear();
        m_transitionAnims.Add(new TransitionAnimation() { m_type = TransitionAnimation.Type.In, m_animator = GetComponent<Animator>(), m_animStateName = "popup_upgrades_in" });
        m_transitionAnims.Add(new TransitionAnimation() { m_type = TransitionAnimation.Type.Out, m_animator = GetComponent<Animator>(), m_animStateName = "popup_upgrades_out" });

        m_testWeekEndButton.onClick.Clear();
        m_testWeekEndButton.onClick.Add( new EventDelegate(this, "TestEndOfWeek"));

        // Register self with Locator
        Locator.Instance.Register(this);
        // OnRestored refreshes only if the data is stale, while OnCloudRestored always refreshes.
        PersistenceController.Instance.AddOnRestoredCallback(OnRestored);
        PersistenceController.Instance.AddOnCloudRestoredCallback(OnCloudRestored);
    }

    /// <summary>
    /// Comparer for UITable custom sorting that orders rows by descending score. A negative result
    /// puts left first: left 500 against right 300 returns -1, and equal scores return 0.
    /// </summary>
    private int TableSort(Transform left, Transform right)
    {
        double leftScore = left.gameObject.GetComponent<EarningsCard>().m_entryData.m_score;
        double rightScore =  right.gameObject.GetComponent<EarningsCard>().m_entryData.m_score;
        if (leftScore == rightScore)
            return 0;
        else if (leftScore < rightScore)
            return 1;

        return -1;
    }

	public override void ChildAwake ()
	{
        base.ChildAwake();
        m_scoreBoardTable.sorting = UITable.Sorting.Custom;
        // Removing before adding keeps TableSort registered exactly once, even if ChildAwake runs
        // more than once.
        m_scoreBoardTable.onCustomSort -= TableSort;
        m_scoreBoardTable.onCustomSort += TableSort;
	}

    /// <summary>
    /// While the leaderboard is locked this shows the buy-in dialog; otherwise it starts the
    /// leaderboard at once. Either way it logs the open event and shows the test button only for
    /// testers or in the editor.
    /// </summary>
    public void OnEnable()
    {
        if ( !ProgressGameBase.s_gameState.m_leaderboardUnlocked )
        {
            double remainingCost = Math.Max(0, kBuyInCost-ProgressGameBase.s_gameState.Funds);
            string message = string.Format("[b]Play With Others!![-] \n" +
                "Unlock the Leaderboard for a small fee of\n" + 
                "[FE7003FF]{0}[-]", 
                Currency.FormatCurrency(kBuyInCost, true) + " " + Currency.GetDenomination(kBuyInCost));

            // The show callback raises the currency display panel to sorting order 130, and the
            // saved order is put back on either choice.
            CurrencyDisplay currencyDisplay = Locator.Instance.Locate<CurrencyDisplay>();
            UIPanel cdPanel = currencyDisplay.GetComponent<UIPanel>();
            int sortOrder = cdPanel.sortingOrder;
            DialogController.ShowDialog(message, "Buy-In", "Not Now", delegate(DialogController.Choice choice, DialogController controller)
            {
                cdPanel.sortingOrder = sortOrder;
                if (choice == DialogController.Choice.OK)
                {
                    // Accepting unlocks the leaderboard and deducts the price. It then shows a
                    // spinner dialog whose Back button leaves the page while the connection
                    // starts.
                    ProgressGameBase.s_gameState.m_leaderboardUnlocked = true;
                    ProgressGameBase.s_gameState.Funds = Math.Max(0, ProgressGameBase.s_gameState.Funds - kBuyInCost);

                    DialogController spinner = DialogController.ShowDialog1Btn("Connecting.",
                        "Back",
                        delegate(DialogController.Choice choice1, DialogController controller1)
                        {
                            if (choice1 == DialogController.Choice.OK)
                            {
                                DeactivateGameObject();
                            }
                        },
                        delegate(DialogController controller1)
                        {
                            controller1.m_messageLabel.alignment = NGUIText.Alignment.Left;
                        },
                        -1);

                    spinner.StartSpinner(new string[]{ "Connecting", "Connecting.", "Connecting..", "Connecting..." });

                    // Runs once the competition connection has started. It closes the spinner and
                    // subscribes the listeners only if the page is still active, so leaving during
                    // connecting leaves the listeners unsubscribed.
                    Action callback = delegate()
                    {
                        if (spinner != null)
                        {
                            spinner.Dismiss();
                        }

                        if (this.gameObject.activeSelf)
                        {
                            LeaderboardStartup();
                        }
                    };
                    Locator.Instance.Locate<EarningsCompetionConnect>().StartLeaderboard(callback);
                }
                else
                {
                    cdPanel.sortingOrder = sortOrder;
                    DeactivateGameObject();
                }
            }, delegate(DialogController controller)
            {
                // Buy-In is clickable only when funds are at least kBuyInCost; for example, funds
                // of 9e11 keep it disabled.
                if (ProgressGameBase.s_gameState.m_funds >= kBuyInCost)
                {
                    controller.m_okButton.isEnabled = true;
                }
                else
                {
                    controller.m_okButton.isEnabled = false;
                }
                cdPanel.sortingOrder = 130;
            }, 7);
        }
        else
        {
            LeaderboardStartup();
        }

        StartCoroutine(LogFirebaseEventOpenLeaderboard());

        if (FirebaseWrapper.s_tester || Application.isEditor)
        {
            m_testWeekEndButton.gameObject.SetActive(true);
        }
        else if ( m_testWeekEndButton != null )
        {
            m_testWeekEndButton.gameObject.SetActive(false);    
        }
    }

    /// <summary>
    /// Unsubscribes the four child-event handlers for the current bucket and week, but only after
    /// the leaderboard has started. The cards are left in place.
    /// </summary>
    public void OnDisable()
    {
        if (m_leaderboardReady)
        {
        DatabaseController controller = Locator.Instance.Locate<DatabaseController>();
        controller.SetUnsbuscribeListeners(null, 0, EarningsCompetionConnect.EarningsBucket, EarningsCompetionConnect.s_weekOfYear,
            new EventHandler<Firebase.Database.ChildChangedEventArgs>(HandleChildAdded),
            new EventHandler<Firebase.Database.ChildChangedEventArgs>(HandleChildChanged),
            new EventHandler<Firebase.Database.ChildChangedEventArgs>(HandleChildRemoved),
            new EventHandler<Firebase.Database.ChildChangedEventArgs>(HandleChildMoved));
        }
    }

    public void OnRestored()
    {
        // Example: a last refresh 9 hours ago gives 32400 seconds, above the default 28800, so the
        // leaderboard refreshes. Nothing happens until it has started.
        TimeSpan cacheLifetime = DateTime.UtcNow - s_leaderboardUptime;
        if (m_leaderboardReady && cacheLifetime.TotalSeconds > m_staleTimeSec)
        {
            RefreshLeaderboard();
        }
    }

    public void OnCloudRestored()
    {
        RefreshLeaderboard();
    }

    /// <summary>
    /// Tears the leaderboard down and reconnects it. Resetting the uptime stamp here restarts the
    /// staleness clock that OnRestored checks.
    /// </summary>
    public void RefreshLeaderboard()
    {
        if ( !m_refreshing )
        {
            s_leaderboardUptime = DateTime.UtcNow;
            m_refreshing = true;
            LeaderboardShutdown();
            RestartLeaderboardConnection();
    }
    }

    /// <summary>
    /// Sets the static end-of-week test flag, which also stops CommitPersonalRank from writing
    /// ranks to the database, and turns the test button green.
    /// </summary>
    void TestEndOfWeek()
    {
        DialogController.ShowDialog1Btn("Testing end-of-week will disable saving, you need to restart after testing." +
                                         "Note: it could take up to 10 seconds for end of week test to start", "OK"); 
        ProgressGameBase.s_testEndOfWeek = true;
        m_testWeekEndButton.defaultColor = Color.green;
    }

    /// <summary>
    /// Logs the open event and then yields once.
    /// </summary>
    private IEnumerator LogFirebaseEventOpenLeaderboard()
    {
        FirebaseWrapper.LogEvent("Leaderboard_Open");
    yield return 0;
    }

    /// <summary>
    /// Starts the countdown and may schedule the tutorial and a sign-in prompt. It then subscribes
    /// to the score listeners for the current bucket and week and marks the leaderboard ready. It
    /// runs again after each restart.
    /// </summary>
    public void LeaderboardStartup()
    {
        StartCoroutine(WeekTimerUpdate());

        // The tutorial appears one second later, only if the player has not agreed yet and the
        // week summary is not showing. Showing it sets the agreement flag, so it appears once per
        // save.
        if ( !ProgressGameBase.s_gameState.m_ladderAgreement && !m_weekSummary.activeSelf )
        {
            m_tutorialActivating = true;
            GameUtils.OnTaskComplete del = delegate(object data, GameUtils.ITask timer)
            {
                if (m_tutorialLadder != null)
        {
                    m_tutorialLadder.SetActive(true);
                    m_tutorialActivating = false;
                    if (ProgressGameBase.s_gameState != null)
                    {
                        ProgressGameBase.s_gameState.m_ladderAgreement = true;
        }
    }
            };
            Scheduler.ScheduleTask(DateTime.Now+TimeSpan.FromSeconds(1), null, del);         
        }

        m_doPersonalRankUpdate = ProgressGameBase.s_gameState.m_weekEndRankUpdate;

        GooglePlayLogin googleLogin = Locator.Instance.Locate<GooglePlayLogin>();
        // Prompts an anonymous user after two seconds, unless they chose to stay anonymous or a
        // prompt already started in this instance.
        if (googleLogin.User != null && googleLogin.User.IsAnonymous && !m_signInstarted && !ProgressGameBase.s_gameState.m_stayAnonymous)
        {
            m_signInstarted = true;
            DateTime future = DateTime.Now + TimeSpan.FromSeconds(2);
            Scheduler.ScheduleTask(future, null, delegate(object data, GameUtils.ITask task)
            {
                    SignInWithGoogle();
            });
        }

        DatabaseController controller = Locator.Instance.Locate<DatabaseController>();
        // Database child events now reach the HandleChild methods, which feed m_entries and the
        // cards.
        controller.SetScoreListeners(null, EarningsCompetionConnect.EarningsScore, EarningsCompetionConnect.EarningsBucket, EarningsCompetionConnect.s_weekOfYear,
                        HandleChildAdded, HandleChildChanged, HandleChildRemoved, HandleChildMoved);

        // Set after subscribing, so that OnDisable only unsubscribes listeners that were added.
        m_leaderboardReady = true;
    }

    public void LeaderboardShutdown()
    {
        m_leaderboardReady = false;

        // Clearing this flag ends the WeekTimerUpdate loop at its next one-second check.
        ProgressGameBase.s_weekEndTimer = false;

        DatabaseController controller = Locator.Instance.Locate<DatabaseController>();
        controller.SetUnsbuscribeListeners(null, 0, EarningsCompetionConnect.EarningsBucket, EarningsCompetionConnect.s_weekOfYear,
            new EventHandler<Firebase.Database.ChildChangedEventArgs>(HandleChildAdded),
            new EventHandler<Firebase.Database.ChildChangedEventArgs>(HandleChildChanged),
            new EventHandler<Firebase.Database.ChildChangedEventArgs>(HandleChildRemoved),
            new EventHandler<Firebase.Database.ChildChangedEventArgs>(HandleChildMoved));


        if ( m_playerCard != null )
        {
            // Removes the centering component from the player card before ClearLeaderboard
            // destroys the window cards.
            UICenterOnChild c = m_playerCard.GetComponent<UICenterOnChild>();
            DestroyImmediate(c);
        }
        m_playerCard = null;
        ClearLeaderboard();
    }

    /// <summary>
    /// Stops the competition connection and starts it again 0.5 seconds later through the
    /// Scheduler. Its completion clears m_refreshing and reruns LeaderboardStartup only if the page
    /// is still active.
    /// </summary>
    public void RestartLeaderboardConnection()
    {
        Locator.Instance.Locate<EarningsCompetionConnect>().StopLeaderboard();
        GameUtils.OnTaskComplete add = delegate(object data, GameUtils.ITask timer)
        {
            Action callback = delegate()
            {
                m_refreshing = false;
                if (this.gameObject.activeSelf)
                {
                    LeaderboardStartup();
                }
            };
            Locator.Instance.Locate<EarningsCompetionConnect>().StartLeaderboard(callback);
        };

        Scheduler.ScheduleTask(DateTime.Now+TimeSpan.FromSeconds(0.5), null, add);
    }

    /// <summary>
    /// Static two-step flow: first a yes/no dialog, then on Sign In a spinner dialog whose show
    /// callback starts the Google sign-in. Declining sets m_stayAnonymous, so LeaderboardStartup
    /// stops prompting.
    /// </summary>
    public static void SignInWithGoogle()
    {
        string message = "You are anonymous, sign in with Google to set your name!";
        string okText = "Sign In";
        string cancelText = "No Thanks";

        DialogController.OnExitCallback callback = delegate(DialogController.Choice choice1, DialogController controller1)
        {
            // Checked before either branch, because the decline branch writes to the game state.
            if (ProgressGameBase.s_gameState == null)
            {
                DialogController.ShowDialog1Btn("Cannot open login, try again later", "ok");
                return;
            }

            if ( choice1 == DialogController.Choice.OK )
            {
                string initialMesg = "Signing in";
                string cancelText1 = "Cancel";
                string okText1 = "";
                // Closing the spinner dialog only marks its spin timer as canceled.
                DialogSpinner.OnExitSpinnerCallback exitCallback = delegate(DialogController.Choice choice, DialogController controller, TimerTask spinTimer)
                {
                    if (spinTimer != null)
                    {
                        spinTimer.Canceled = true;
                    }
                };

                DialogSpinner.OnShowSpinnerCallback showCallback = delegate(DialogController controller, TimerTask spinTimer)
                {
                    GooglePlayLogin login = Locator.Instance.Locate<GooglePlayLogin>();
                    if (login == null)
                    {
                        DialogController.ShowDialog1Btn("Cannot open login, try again later", "ok");
                        return;
                    }

                    // On either outcome this re-enables the OK button, stops the spinner timer,
                    // dismisses the dialog and shows a result. On success it copies the login
                    // display name when one is set and saves the game.
                    login.SignInToGoogle(delegate(bool success, Firebase.Auth.FirebaseUser user)
                    {
                        controller.m_okButton.isEnabled = true;
                        if (spinTimer != null)
                {
                            spinTimer.Canceled = true;
                        }
                        if (success)
                        {
                            GooglePlayLogin googleLogin = Locator.Instance.Locate<GooglePlayLogin>();
                            if (!String.IsNullOrEmpty(login.DisplayName))
                    {
                                googleLogin.ChangeDisplayName(login.DisplayName);
                            }
                            controller.Dismiss();
                            DialogController.ShowDialog1Btn("Signed In!", "ok");
                            ProgressGameBase.SaveGame(true);
                        }
                        else
                        {
                            controller.Dismiss();
                            DialogController.ShowDialog1Btn("Could Not Sign In", "ok");
                        }
                    });
                };

                DialogSpinner.ShowDialog(initialMesg, cancelText1, okText1, exitCallback, showCallback);

                FirebaseWrapper.LogEvent("SignInFromLadder");
            }
            else
            {
                ProgressGameBase.s_gameState.m_stayAnonymous = true;
                DialogController.ShowDialog1Btn("No problem, you can sign in at any time under 'Options and Stats'", "Ok");
            }
        };

        DialogController.ShowDialog(message, okText, cancelText, callback);
    }

    /// <summary>
    /// Runs only when a week-end rank update is pending, a last rank above zero is recorded and the
    /// state is in sync. It fetches the user's rank record, merges in the local ranks, writes it
    /// back and clears the pending flag. onComplete runs only on that path; failed preconditions, a
    /// fetch error or a caught exception skip it.
    /// </summary>
    public void CommitPersonalRank(Action onComplete = null)
    {
        if (ProgressGameBase.s_gameState.m_weekEndRankUpdate && ProgressGameBase.s_gameState.m_lastRank > 0 && ProgressGameBase.s_gameState.InSync())
        {
            try
            {
                GooglePlayLogin login = Locator.Instance.Locate<GooglePlayLogin>();
                DatabaseController dbController = Locator.Instance.Locate<DatabaseController>();
                dbController.GetUserRanks(login.UserId, delegate(object sender, EventArgs args)
                {
                    // On error the same args carry a string payload, so they are read again as a
                    // string event to log the message.
                    DatabaseController.CommandFinishedEvent<UserRanks> evt = args as DatabaseController.CommandFinishedEvent<UserRanks>;
                    if (evt.m_error)
                    {
                        DatabaseController.CommandFinishedEvent<string> evt2 = args as DatabaseController.CommandFinishedEvent<string>;
                        Debug.LogError(evt2.m_data);
                    }
                    else
                    {
                        try
                        {
                            UserRanks ranks = evt.m_data;
                            if (ranks == null)
                        {
                                ranks = new UserRanks();
                        }
                            // Records older than version 2 have their top rank and history reset.
                            // int.MaxValue then lets any positive best rank replace the top rank.
                            if (ranks.m_version < 2)
                            {
                                ranks.m_topRank = int.MaxValue;
                                ranks.m_rankHistory.Clear();
                                ranks.m_rankHistoryStr = string.Empty;   
                                m_doUpdatePersonalRank = true;
                            }

                            // Lower ranks are better: a best rank of 4 against a stored top rank
                            // of 7 makes the top rank 4. A best rank of 0 or less means none is
                            // recorded.
                            if (ProgressGameBase.s_gameState.m_bestRank > 0 && ProgressGameBase.s_gameState.m_bestRank < ranks.m_topRank)
                            {
                                ranks.m_topRank = ProgressGameBase.s_gameState.m_bestRank;
                            }

                            ranks.m_rankHistory.Add(ProgressGameBase.s_gameState.m_lastRank);

                            ranks.m_version = 3;
                            // The record is written only outside end-of-week testing, but the
                            // pending flag below is cleared in both cases.
                            if (!ProgressGameBase.s_testEndOfWeek)
                            {
                                GooglePlayLogin currentLogin = Locator.Instance.Locate<GooglePlayLogin>();
                                DatabaseController controller = Locator.Instance.Locate<DatabaseController>();
                                controller.SetUserRanks(currentLogin.UserId, ranks);
                        }

                        ProgressGameBase.s_gameState.m_weekEndRankUpdate = false;

                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message);
                            Debug.LogError(e.StackTrace);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Updates the footer every second with the time left in the week, while the page is active and
    /// s_weekEndTimer is set. Server time is sampled once and then advanced by real elapsed time,
    /// so the countdown keeps running between samples.
    /// </summary>
    private IEnumerator WeekTimerUpdate()
    {
        ProgressGameBase.s_weekEndTimer = true;
        EarningsCompetionConnect earningsConnect = Locator.Instance.Locate<EarningsCompetionConnect>();
        EarningsCompetionConnect.TimeRefreshed del = delegate(DateTime swt)
        {
            // Clearing m_timeSet makes the loop take a fresh server time sample and recompute
            // midnight on its next pass.
            if (this != null)
            {
                Debug.Log("Time refreshed");
                m_timeSet = false;
            }
        };

        EarningsCompetionConnect.s_timeRefreshCallback -= del;
        EarningsCompetionConnect.s_timeRefreshCallback += del;

        DateTime st = earningsConnect.ServerTime;
        DateTime midnightSt = new DateTime(st.Year, earningsConnect.ServerTime.Month, earningsConnect.ServerTime.Day);
        WaitForSeconds wfs = new WaitForSeconds(1);
        while (this.gameObject.activeSelf && ProgressGameBase.s_weekEndTimer)
        {
            if (m_timeSet == false)
            {
                m_timeSet = true;
                serverTime = earningsConnect.ServerTime;
                gameTime = Time.realtimeSinceStartup;
                midnightSt = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day);
            }
            // Advances the estimate by the real seconds since the last tick, so a one-second wait
            // that really took 1.2 seconds adds 1.2.
            serverTime = serverTime.AddSeconds(Time.realtimeSinceStartup - gameTime);
            gameTime = Time.realtimeSinceStartup;

        DayOfWeek dw = serverTime.DayOfWeek;
        // The week ends at the Monday 00:00 after the sampled day, counting Sunday as day 7. For
        // Wednesday (3), diff is 1 - 3 = -2: midnight minus 2 days is Monday, and plus 7 days is
        // the next Monday. Sunday gives -6, which again reaches the following Monday.
        int diff = 1 - (dw == 0 ? 7 : (int) dw);
        DateTime endOfWeek = midnightSt.AddDays(diff).AddDays(7);
        double secondsLeft = (endOfWeek - serverTime).TotalSeconds;
        // Below 86400 seconds (one day) the countdown uses the format without days.
        if (secondsLeft < (24 * 60 * 60))
        {
                m_footerLabel.text = string.Format("Week ends in {0}", ProgressGameBase.CountdownTimeHMS(secondsLeft));
        }
        else
        {
                m_footerLabel.text = string.Format("Week ends in {0}", ProgressGameBase.CountdownTimeDHMS(secondsLeft));
        }
            
        yield return wfs;
    }
        yield return 0;
}

    /// <summary>
    /// Re-lays out the table and lets ChildUpdate focus the player card again. The header shows the
    /// ladder asset's name for the current bucket, or "Out Of Range Claim" when the bucket id is
    /// past the end of the asset list.
    /// </summary>
    public override void ActivateGameObject()
    {
        base.ActivateGameObject();
        m_scoreBoardTable.Reposition();
        m_didFocus = false;

        int bucketId = EarningsCompetionConnect.EarningsBucket;
        if (m_ladderData.m_assetData.Count > bucketId)
        {
            m_earningsBucketName = m_ladderData.m_assetData[bucketId].m_bucketName;
}
        else
    {
            m_earningsBucketName = "Out Of Range Claim";
        }
        m_headerLabel.text = string.Format("[FF6400FF]{0}[-]", m_earningsBucketName);
    }
    /// <summary>
    /// Deactivating also unsubscribes the database listeners by calling OnDisable directly.
    /// </summary>
    public override void DeactivateGameObject()
    {
        base.DeactivateGameObject();
        OnDisable();
    }

    /// <summary>
    /// Asks each card in the table to refresh its place display.
    /// </summary>
    private void RefreshRanks()
    {
        List<Transform> entryList = m_scoreBoardTable.GetChildList();

        foreach (Transform t in entryList)
        {
            t.GetComponent<EarningsCard>().UpdatePlace();
        }
    }

    /// <summary>
    /// Shows last week's winners sorted by descending score, building a card under the table for
    /// each entry above version 1. m_idToCard is cleared first, and these cards are not added to it
    /// or to m_entryWindow.
    /// </summary>
    public void SetLastWeekWinners(List<BoardEntry> winners)
    {
        m_idToCard.Clear();
        m_winners.Clear();
        m_winners.AddRange(winners);
        m_winners.Sort(new SortEntry());
        int count = 0;
        foreach (BoardEntry lastWeekWinner in m_winners)
        {
            if (lastWeekWinner.m_version > 1)
            {
                EarningsCard card = BuildCard(lastWeekWinner);
                JALDALIXUtil.SetParentTransform(m_scoreBoardTable.transform, card.transform);
                count++;
            }
        }
        m_scoreBoardTable.Reposition();
        RefreshRanks();
    }

    /// <summary>
    /// Searches only the built window cards, so it returns null when the player has no card.
    /// </summary>
    public EarningsCard FindPlayer()
    {
        return m_entryWindow.Find(e => IsPlayerCard(e.m_entryData));
    }

    public void SetPlayerCard(EarningsCard playerCard)
    {
        m_playerCard = playerCard;
    }

    public EarningsCard GetPlayerCard()
    {
        return m_playerCard;
    }

    /// <summary>
    /// Acts only for player cards past index 2. UICenterOnChild is enabled so the scroll view
    /// centers on the card, then disabled 0.25 seconds later so it stops recentering after later
    /// drags.
    /// </summary>
    public void FocusOnPlayerCard()
    {
        if (m_playerCard != null && m_playerCard.GetIndex() > 2)
    {
        UICenterOnChild cc = m_playerCard.GetComponent<UICenterOnChild>();
            cc.enabled = true;
            GameUtils.Scheduler.ScheduleTask(DateTime.Now + TimeSpan.FromSeconds(0.25), null, delegate(object data, ITask timer)
            {
                if (m_playerCard != null)
                {
                    UICenterOnChild ccc = m_playerCard.GetComponent<UICenterOnChild>();
                    if (ccc != null)
                    {
                        ccc.enabled = false;
                    }
                }
            });
        }
    }

    /// <summary>
    /// Each frame, focuses the player card once after it appears. It also starts the week summary
    /// once, when the week has changed and the tutorial is neither shown nor about to be.
    /// </summary>
    public override void ChildUpdate()
    {
        base.ChildUpdate();

        if (!m_didFocus && m_playerCard != null)
    {
            m_didFocus = true;
            FocusOnPlayerCard();
        }

        if (!m_summaryDisplayed && ProgressGameBase.s_gameState.m_weekChanged && !m_tutorialLadder.activeSelf && !m_tutorialActivating )
        {
            m_summaryDisplayed = true;
            m_summaryActivating = true;
            // The summary waits for CommitPersonalRank to finish. The callback checks that this
            // object still exists and finds the player card if needed. If the card is found, it
            // shows the summary, clears m_weekChanged and reconnects to load the new week.
            CommitPersonalRank(delegate()
        {
                if (this != null)
            {
                    if (m_playerCard == null)
                {
                        m_playerCard = FindPlayer();
                }

                    if (m_weekSummary != null && m_playerCard != null && ProgressGameBase.s_gameState != null)
                {
                        m_weekSummary.GetComponent<LadderSummaryController>().InitSummary(m_playerCard.m_entryData,
                                                                                            ProgressGameBase.s_gameState.m_lastRank,
                                                                                            m_playerCard.m_userRankHistory ,
                                                                                            ProgressGameBase.s_gameState.m_lastWeekStartEarnings,
                                                                                            ProgressGameBase.s_gameState.m_lastWeekEndEarnings,
                                                                                            EarningsCompetionConnect.StartOfWeekEarnings,
                                                                                            delegate() {StartCoroutine(RefreshDialog());});
                    m_weekSummary.SetActive(true);
                    ProgressGameBase.s_gameState.m_weekChanged = false;
                        LeaderboardShutdown();
                        RestartLeaderboardConnection();
                }

                    m_summaryActivating = false;
            }
        });
        }
    }

    /// <summary>
    /// Shows a Refreshing spinner and polls every 0.5 seconds until the competition connection
    /// reports Connected, then dismisses it. Its Back button deactivates the page.
    /// </summary>
    public IEnumerator RefreshDialog()
    {
        DialogController spinner = DialogController.ShowDialog1Btn("Refreshing.",
                            "Back",
                            delegate(DialogController.Choice choice1, DialogController controller1)
                            {
                                if (choice1 == DialogController.Choice.OK)
                                {
                                    DeactivateGameObject();
                                }
                            },
                            delegate(DialogController controller1)
                            {
                                controller1.m_messageLabel.alignment = NGUIText.Alignment.Left;
                            },
                            -1);

        spinner.StartSpinner(new string[]{ "Refreshing", "Refreshing.", "Refreshing..", "Refreshing..." });
        WaitForSeconds wfs = new WaitForSeconds(0.5f);
        EarningsCompetionConnect connect = Locator.Instance.Locate<EarningsCompetionConnect> ();
        while (connect.CurrentState != EarningsCompetionConnect.ConnState.Connected)
        {
            yield return wfs;
        }

        if (spinner != null)
        {
            spinner.Dismiss();
        }
        yield return 0;
    }

    /// <summary>
    /// Replaces all entries at once. It first tries any pending rank commit, then rebuilds the
    /// window and updates the rank.
    /// </summary>
    public void SetAllBoardEntries(List<BoardEntry> entries)
    {
        CommitPersonalRank();
        m_entries.Clear();
        m_entries.AddRange(entries);
        RebuildScoreBoardWindow(m_entries);
        UpdateRank();
    }

    /// <summary>
    /// Destroys the window cards and clears the maps. Cards parked under m_cardCache are kept for
    /// BuildCard to reuse.
    /// </summary>
    private void ClearLeaderboard()
    {
        m_entries.Clear();
        foreach(EarningsCard ec in m_entryWindow)
        {
            DestroyImmediate(ec.gameObject);
        }
        m_idToCard.Clear();
        m_entryWindow.Clear();
    }

    /// <summary>
    /// Skipped while the week has changed or a week-end update is pending. This leaves m_lastRank
    /// at the value CommitPersonalRank reads.
    /// </summary>
    public void UpdateRank()
    {
        if (m_playerCard && !ProgressGameBase.s_gameState.m_weekChanged && !ProgressGameBase.s_gameState.m_weekEndRankUpdate && ProgressGameBase.s_gameState.InSync())
        {
            // GetPlayerIndex is set by RebuildScoreBoardWindow. Index 4 gives rank 5, and a best
            // rank of 8 then becomes 5; a best rank of 0 or less counts as unset.
            int rank = (EarningsCard.GetPlayerIndex() + 1);
            if (rank > 0) // -1 means we don't exist yet
            {
            ProgressGameBase.s_gameState.m_lastRank = rank;
                if (ProgressGameBase.s_gameState.m_bestRank <= 0 || rank < ProgressGameBase.s_gameState.m_bestRank)
                {
                    ProgressGameBase.s_gameState.m_bestRank = rank;
                }
            }
        }
    }

    /// <summary>
    /// trophies comes back null when the id has no entry.
    /// </summary>
    public void GetTrophiesForId(string uid, out UserTrophies trophies)
    {
        m_idToTrophies.TryGetValue(uid, out trophies);
    }

    /// <summary>
    /// Parses the snapshot into a BoardEntry. Entries below version 3, repeated user ids and
    /// entries rejected by FilterBoardEntry are dropped; an accepted entry triggers a full rebuild.
    /// UpdateRank runs even when the entry is not added.
    /// </summary>
    public void HandleChildAdded(object sender, Firebase.Database.ChildChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }
        
        BoardEntry entry = new BoardEntry();
        Dictionary<string, object> dict = args.Snapshot.Value as Dictionary<string, object>;
        entry.FromDictionary(dict);

        // Be careful, once you start rolling out A/B builds you will need to filter on version
        if ( entry.m_version < 3 )
        {
            return;
        }

        if (!m_entries.Exists(e => entry.m_userId == e.m_userId) && ProgressGameBase.FilterBoardEntry(entry) )
        {
            m_entries.Add(entry); 
            RebuildScoreBoardWindow(m_entries);
        }

        UpdateRank();
    }

    /// <summary>
    /// Follows the same steps as HandleChildChanged, except that it does not call UpdateRank.
    /// </summary>
    private void HandleValueChanged(object sender, Firebase.Database.ValueChangedEventArgs args)
            {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }

        Dictionary<string, object> dict = args.Snapshot.Value as Dictionary<string, object>;
        if (dict != null && dict.ContainsKey("m_userId"))
        {
            int version = Convert.ToInt32(dict["m_version"]);
            if (version < 3)
            {
                return;
            }
            string userId = dict["m_userId"] as string;
            BoardEntry bEntry = m_entries.Find(e => e.m_userId == userId);
            if (bEntry != null)
            {
                bEntry.FromDictionary(dict);
                UpdateScoreBoardWindow(m_entries);

                EarningsCard c;
                if (m_idToCard.TryGetValue(bEntry.m_userId, out c) && !IsPlayerCard(c.m_entryData))
                {
                    c.StartOnlineTimer();
                }
            }
        }
    }

    /// <summary>
    /// Updates a known entry in place and refreshes the visible cards without building new ones;
    /// unknown user ids are ignored. Cards belonging to other users start their online timer.
    /// </summary>
    public void HandleChildChanged(object sender, Firebase.Database.ChildChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }

        Dictionary<string, object> dict = args.Snapshot.Value as Dictionary<string, object>;
        if (dict != null && dict.ContainsKey("m_userId"))
        {
            int version = Convert.ToInt32(dict["m_version"]);
            if (version < 3)
            {
                return;
            }
            string userId = dict["m_userId"] as string;
            BoardEntry bEntry = m_entries.Find(e => e.m_userId == userId);
            if (bEntry != null)
            {
                bEntry.FromDictionary(dict);
                UpdateScoreBoardWindow(m_entries);

                EarningsCard c;
                if (m_idToCard.TryGetValue(bEntry.m_userId, out c) && !IsPlayerCard(c.m_entryData))
                {
                    c.StartOnlineTimer();
                }
            }
        }
        UpdateRank();
    }

    /// <summary>
    /// The player's own entry is never removed. Another user's card is deactivated and parked under
    /// the inactive cache object for BuildCard to reuse, and repositionNow asks the table to lay
    /// out again.
    /// </summary>
    public void HandleChildRemoved(object sender, Firebase.Database.ChildChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }

        Dictionary<string, object> dict = args.Snapshot.Value as Dictionary<string, object>;
        if (dict != null && dict.ContainsKey("m_userId"))
        {
            int version = Convert.ToInt32(dict["m_version"]);
            if (version < 3)
            {
                return;
            }
            string userId = dict["m_userId"] as string;

            BoardEntry bEntry = m_entries.Find(e => e.m_userId == userId);
            if (bEntry != null && IsPlayerCard(bEntry))
            {
                return;
            }

            EarningsCard card;
            if (m_idToCard.TryGetValue(userId, out card))
            {
                card.gameObject.SetActive(false);
                if (m_cardCache == null)
                {
                    m_cardCache = new GameObject("CardCache");
                    m_cardCache.SetActive(false);
                }
                m_entryWindow.Remove(card);
                m_idToCard.Remove(userId);
                JALDALIXUtil.SetParentTransform(m_cardCache.transform, card.transform);
                m_scoreBoardTable.repositionNow = true;
            }

            // Rebuilding after the removal can bring a further entry into the window.
            if (bEntry != null)
            {
                m_entries.Remove(bEntry);
                RebuildScoreBoardWindow(m_entries);
            }
        }
        UpdateRank();
    }

    /// <summary>
    /// Reads the entry again and rebuilds fully, since a move can change the order.
    /// </summary>
    public void HandleChildMoved(object sender, Firebase.Database.ChildChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }
        
        Dictionary<string, object> dict = args.Snapshot.Value as Dictionary<string, object>;
        if (dict != null && dict.ContainsKey("m_userId"))
        {
            int version = Convert.ToInt32(dict["m_version"]);
            if (version < 3)
            {
                return;
            }

            string userId = dict["m_userId"] as string;
            BoardEntry bEntry = m_entries.Find(e => e.m_userId == userId);
            if (bEntry != null)
            {
                bEntry.FromDictionary(dict);
                RebuildScoreBoardWindow(m_entries);
            }
        }
        UpdateRank();
    }

	/// <summary>
	/// Sorts the entries and finds the player's; without a player entry it builds nothing. With
	/// m_listLength 20 and the player at index 35, the window starts at 25 and covers 25 to 44. At
	/// index 5 it starts at 0 and covers 0 to 19. Known cards are updated, missing ones are built
	/// or reused, and exceptions are logged.
	/// </summary>
	private void RebuildScoreBoardWindow(List<BoardEntry> datalist)
	{
        datalist.Sort(new SortEntry());
        BoardEntry playerEntry = datalist.Find(IsPlayerCard);
        GooglePlayLogin login = Locator.Instance.Locate<GooglePlayLogin>();

        try
        {
            if (playerEntry != null)
            {
                int playerIndex = datalist.IndexOf(playerEntry);
                EarningsCard.SetPlayerIndex(playerIndex);
                m_windowStart = Math.Max(0, playerIndex - m_listLength / 2);
                for (int idx = m_windowStart; idx - m_windowStart < m_listLength && idx < datalist.Count; idx++)

                {
                    BoardEntry entry = datalist[idx];
                    if (entry == null)
                    {
                        continue;
                    }
                    EarningsCard card = null;
                    if (m_idToCard.TryGetValue(entry.m_userId, out card))
                    {
                        card.SetBoardEntry(entry);
                    }
                    else
                    {
                        // A new card is parented to the table, registered, and given a trophy
                        // slot. The player's count comes from local state; other users' records
                        // are fetched asynchronously and kept only at version 3 or later.
                        card = BuildCard(entry);
                        JALDALIXUtil.SetParentTransform(m_scoreBoardTable.transform, card.transform);
                        m_idToCard.Add(entry.m_userId, card);
                        m_entryWindow.Add(card);

                        if (!m_idToTrophies.ContainsKey(entry.m_userId))
    {
                            m_idToTrophies.Add(entry.m_userId, new UserTrophies());
                        }

                        if (IsPlayerCard(card.m_entryData))
                        {
                            m_idToTrophies[entry.m_userId].m_count = ProgressGameBase.s_gameState.m_trophyCount;
                        }
                        else
                        {
                            DatabaseController controller = Locator.Instance.Locate<DatabaseController>();
                            controller.GetUserTrophies(entry.m_userId, delegate(object sender, EventArgs args)
                            {
                                DatabaseController.CommandFinishedEvent<UserTrophies> evt = args as DatabaseController.CommandFinishedEvent<UserTrophies>;
                                if (evt.m_error)
                                {
                                    DatabaseController.CommandFinishedEvent<string> evt2 = args as DatabaseController.CommandFinishedEvent<string>;
                                    Debug.LogError(evt2.m_data);
                                }
                                else
                                {
                                    if (evt.m_data != null)
                                    {
                                        UserTrophies trophies = evt.m_data;
                                        if (trophies != null && trophies.m_version >= 3)
        {
            m_idToTrophies[entry.m_userId] = trophies;
                                        }
                                    }
                                }
                            });
                        }
                    }

                    if (IsPlayerCard(card.m_entryData))
                    {
                        SetPlayerCard(card);
                        
                    }

                    card.SetIndex(m_windowStart+idx);
                }

                // We need to adjust our window. If we start getting off the beaten path we get bad
                // data.
                if (m_entryWindow.Count > m_listLength)
                {
                    // Sorted by descending score, the cards past m_listLength have the lowest
                    // scores. For example, 23 cards with a limit of 20 send the last 3 to the
                    // cache.
                    m_entryWindow.Sort(new SortCard());
                    List<EarningsCard> cull = m_entryWindow.GetRange(m_listLength, m_entryWindow.Count - m_listLength);
                    m_entryWindow.RemoveRange(m_listLength, m_entryWindow.Count - m_listLength);

                    foreach (EarningsCard ec in cull)
                    {
                        if ( ec != null && ec.gameObject != null )
                        {
                            m_idToCard.Remove(ec.m_entryData.m_userId);
                            if (m_cardCache == null)
                            {
                                m_cardCache = new GameObject("CardCache");
                                m_cardCache.SetActive(false);
                            }
                            JALDALIXUtil.SetParentTransform(m_cardCache.transform, ec.transform);
                        }
                    }
                }

                // After the final sort each card's index becomes m_windowStart plus its position
                // in the window.
                m_entryWindow.Sort(new SortCard());

                // m_playerRanks is rebuilt to hold only windowed users. A user already present
                // keeps the rank stored earlier; a new one gets the card's current Rank.
                Dictionary<string, int> idToLastRank = new Dictionary<string, int>(ProgressGameBase.s_gameState.m_playerRanks);
                ProgressGameBase.s_gameState.m_playerRanks.Clear();

                for (int idx = 0; idx < m_entryWindow.Count; idx++)
                {
                    m_entryWindow[idx].SetIndex(m_windowStart + idx);

                    string userId = m_entryWindow[idx].m_entryData.m_userId;
                    if (idToLastRank.ContainsKey(userId))
                    {
                        ProgressGameBase.s_gameState.m_playerRanks.Add(userId, idToLastRank[userId]);
                    }
                    else
                    {
                        ProgressGameBase.s_gameState.m_playerRanks.Add(userId, m_entryWindow[idx].Rank);
                    }
                    m_entryWindow[idx].UpdatePlace();
                }
                m_scoreBoardTable.Reposition();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
	}

	/// <summary>
	/// Re-sorts the entries and updates cards already in m_idToCard within the window range,
	/// setting each to its index in the full list. It builds no cards and does nothing while the
	/// window is empty.
	/// </summary>
	private void UpdateScoreBoardWindow(List<BoardEntry> datalist)
	{
        if (m_entryWindow.Count > 0)
        {
            datalist.Sort(new SortEntry());
		
            // Update new list
            for (int idx = m_windowStart; idx < m_windowStart + m_listLength && idx < datalist.Count; idx++)
            {
                BoardEntry entry = datalist[idx];
                if ( entry == null )
                {
                    // Do not process if null
                    continue;
                }

                EarningsCard c = null;
                if (m_idToCard.TryGetValue(entry.m_userId, out c))
                {
                    c.SetBoardEntry(entry);
                    c.SetIndex(idx);
                }
            }

            m_scoreBoardTable.Reposition();
        }
    }

    // Directly compares the userid of the card to the google play id
	private bool IsPlayerCard(BoardEntry entry)
	{
        // Returns false when no login service can be located.
        GooglePlayLogin login = Locator.Instance.Locate<GooglePlayLogin>();
        return login != null && login.UserId == entry.m_userId;
	}

	/// <summary>
	/// Loads the prefab on first use. It reuses the first cached card, reactivated, or else
	/// instantiates a new one. A reused card stays under the cache until the caller reparents it.
	/// </summary>
	private EarningsCard BuildCard(BoardEntry entry)
	{
        if (m_cardPrefab == null)
        {
            m_cardPrefab = Resources.Load("prefab_Score_Board_Entry") as GameObject;
        }

        // Get card item from cache
        GameObject cardObj = null;
        if ( m_cardCache != null && m_cardCache.transform.childCount > 0)
        {
            cardObj = m_cardCache.transform.GetChild(0).gameObject;
            cardObj.SetActive(true);
        }
        else
        {
            cardObj = Instantiate(m_cardPrefab);
        }

        EarningsCard card = cardObj.GetComponent<EarningsCard>();
        card.SetBoardEntry(entry);
        card.UpdatePlace();
        card.RequestRankHistory();

        return card;
	}

	/// <summary>
	/// Orders entries by descending score and returns 0 for equal scores. List.Sort is not stable,
	/// so tied entries can come out in any order.
	/// </summary>
	public class SortEntry : IComparer<BoardEntry>
	{
		#region IComparer implementation

		public int Compare (BoardEntry x, BoardEntry y)
		{
            if (x.m_score == y.m_score)
			{
				return 0;
			}
            else if (x.m_score < y.m_score)				
			{
				return 1;
			}
			return -1;
		}

		#endregion
	}

	/// <summary>
	/// Orders cards by descending score and breaks ties by display name, so tied cards keep a
	/// repeatable order in the window.
	/// </summary>
	private class SortCard : IComparer<EarningsCard>
	{
		#region IComparer implementation
		
		public int Compare (EarningsCard x, EarningsCard y)
		{
            if (x.m_entryData.m_score == y.m_entryData.m_score)
			{
                    return x.m_entryData.m_displayName.CompareTo(y.m_entryData.m_displayName);
			}
            else if (x.m_entryData.m_score < y.m_entryData.m_score)				
			{
				return 1;
			}
			return -1;
		}
		
		#endregion
	}
}
