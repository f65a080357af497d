/*
 * Runs the eight-step first-play tutorial as a chain of overlays, keyed by the saved stage number
 * s_gameState.m_tutorialStage. After a load or cloud restore, StartTutorial maps the stage either
 * to the welcome setup or to a listener delegate stored in m_testForTutorial. ChildUpdate polls
 * that delegate while the main screen is up and the welcome-back popup is hidden, and drops it
 * once it returns true. A listener that fires calls its Setup method, which fades an overlay in
 * and wires a button tap and a timeout to a one-shot advance action; that action fades the overlay
 * out, bumps the stage and installs the next listener. Stage numbers do not follow overlay
 * numbering: stage 2 shows the buy-amount overlay, stage 3 the purchase overlay, stage 4 the miner
 * overlay and stage 5 the upgrades overlay.
 */
using System;
using UnityEngine;
using GameUtils;
using Firebase.Analytics;

public class TutorialManager : ProgressGameBase
{
    /// <summary>
    /// Signature of a stage test: it returns true once its condition is met and its overlay has
    /// been started, which tells ChildUpdate to stop polling it.
    /// </summary>
    public delegate bool TestForStageDelegate();
    /// <summary>
    /// The single pending stage test, and null means nothing is polled. Each stage replaces it
    /// rather than chaining, so only the latest assignment is ever checked.
    /// </summary>
    public TestForStageDelegate m_testForTutorial;
    public GameObject m_tut01_welcome;
    public GameObject m_tut01a_mineLvl;
    public GameObject m_tut02_upgrades;
    public GameObject m_tut03_minePurchase;
    public GameObject m_tut04_buyAmount;
    public GameObject m_tut05_miner;
    public GameObject m_tut06_ads;
    public GameObject m_tut07_claimJumpers;
    public ProgressController m_virtualCoin;
    public UIButton m_virtCoinWorkButton;
    public GameObject m_virtCoinWorkMine;
    public UIPanel m_workVirtCoinPanel;
    public UIPanel m_virtCoinBuyPanel;
    public UIButton m_virtCoinBuyBtn;
    public UIButton m_dummyUpgradesButton;
    public UIButton m_upgradesButton;
    public UIButton m_upgradesBackButton;
    public GameObject m_mainMenu;
    public GameObject m_welcomeBackScreen;
    public UIButton m_tut3_buyMineButton;
    public UIButton m_tut3_panningBuyBtn;
    public ProgressController m_panning;
    public UIPanel m_buyCountPanel;
    public UIButton m_dummyMinerButton;
    public UIButton m_minerButton;
    public UIButton m_minerBackButton;
    public UIButton m_dummyAdsButton;
    public UIButton m_adsButton;
    public UIButton m_dummyClaimJumpersButton;
    public UIButton m_claimJumpersButton;
    public UISprite m_claimJumperSprite;
    public UILabel m_claimJumperTimeLabel;
    /// <summary>
    /// Fade length passed to every alpha tween, both fade-in and fade-out.
    /// </summary>
    public float m_tweenDuration = .15f;
    /// <summary>
    /// Seconds after which each overlay advances by itself if the player never taps. The welcome
    /// overlay adds 7 more, which is 16 seconds with this default.
    /// </summary>
    public float m_tutTimeOut = 9f;
    /// <summary>
    /// Upper bound on the stage numbers StartTutorial accepts; it matches the eight entries of
    /// m_gos.
    /// </summary>
    int m_totalTutorials = 8;
    int m_tutStage = 0;
    /// <summary>
    /// True only while the claim-jumpers overlay is up; ChildUpdate then mirrors the claim timer
    /// onto the dummy button.
    /// </summary>
    bool m_claimJumpersTutActive = false;
    /// <summary>
    /// All overlay roots, filled in OnLink. Its order follows overlay numbers, not stages, so it is
    /// only used to hide every overlay on cloud restore and, through its length, to stop
    /// ChildUpdate once all stages are done.
    /// </summary>
    public GameObject[] m_gos;
    /// <summary>
    /// Set when an overlay is shown and cleared in each fade-out completion.
    /// </summary>
    bool m_isVisible = false;
    public bool Visible { get { return m_isVisible; } }

    /// <summary>
    /// Editor menu action that rewinds the saved stage to zero. A test already held in
    /// m_testForTutorial stays in place until StartTutorial runs again.
    /// </summary>
    [ContextMenu("Restart Tutorials")]
    void RestartTurorials()
    {
        s_gameState.m_tutorialStage = 0;
    }

    /// <summary>
    /// Editor "Link" action that resolves every reference by child name, so each name string here
    /// has to match the scene hierarchy.
    /// </summary>
    [ContextMenu("Link")]
    protected override void OnLink()
    {
        base.OnLink();
        GameObject root = NGUITools.GetRoot(gameObject);

        m_tut01_welcome = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "Tutorial01_Welcome");
        m_tut01a_mineLvl = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "Tutorial01a-MineLVL");
        m_tut02_upgrades = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "Tutorial02_Upgrades");
        m_tut03_minePurchase = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "Tutorial03-Mine_Purchase");
        m_tut04_buyAmount = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "Tutorial04-1_10_100_MAX");
        m_tut05_miner = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "Tutorial05-Miner");
        m_tut06_ads = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "Tutorial06-Ads");
        m_tut07_claimJumpers = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "Tutorial07-ClaimJumpers");
        
        m_virtualCoin = GameUtils.JALDALIXUtil.FindGameObject<ProgressController>(gameObject, "prefab_Asset_Container_virtualCoin");
        // The work and buy controls are searched under the virtual coin container instead of the
        // whole tree, because the panning container below has a child with the same
        // "Button_BuyProgressLevel" name.
        m_virtCoinWorkButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(m_virtualCoin.gameObject, "Sprite Work");
        m_virtCoinWorkMine = GameUtils.JALDALIXUtil.FindGameObject(m_virtualCoin.gameObject, "Button Work");
        m_workVirtCoinPanel = m_virtualCoin.gameObject.FindChild("Panel Work Button").GetComponent<UIPanel>();
        m_virtCoinBuyBtn = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(m_virtualCoin.gameObject, "Button_BuyProgressLevel");
        m_virtCoinBuyPanel = m_virtualCoin.gameObject.FindChild("Foreground Buy").GetComponent<UIPanel>();
        m_mainMenu = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "MainScreen");
        m_welcomeBackScreen = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "popup_WelcomeBack");

        m_dummyUpgradesButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(m_tut02_upgrades, "Button Upgrades (1)");
        m_upgradesButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Upgrades");
        m_upgradesBackButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Upgrades Back");
        // Each dummy button is hooked through SideButtonHookup to the controller type of its real
        // counterpart: UpgradesController here, and ManagersController and InvestorsController
        // below.
        SideButtonHookup.LinkButton<UpgradesController>(root, gameObject, "Button Upgrades (1)");

        m_panning = GameUtils.JALDALIXUtil.FindGameObject<ProgressController>(gameObject, "prefab_Asset_Container_Panning");
        m_tut3_panningBuyBtn = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(m_panning.gameObject, "Button_BuyProgressLevel");
        m_tut3_buyMineButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(m_tut03_minePurchase, "Button_BuyProgressLevel (1)");
        m_buyCountPanel = GameUtils.JALDALIXUtil.FindGameObject<UIPanel>(gameObject, "prefab_OptionMenu_BuyAmount");

        m_minerButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Miners");
        m_minerBackButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Miners Back");
        m_dummyMinerButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Miners (1)");
        SideButtonHookup.LinkButton<ManagersController>(root, gameObject, "Button Miners (1)");

        m_dummyAdsButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Watch Ad dummy");
        m_adsButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Watch");

        m_dummyClaimJumpersButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Claim Jumpers Dummy");
        SideButtonHookup.LinkButton<InvestorsController>(root, gameObject, "Button Claim Jumpers Dummy");
        m_claimJumpersButton = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Claim Jumpers");

        // Sprite and label of the claim-jumpers dummy button; ChildUpdate refreshes them from
        // InvestorsController while that overlay runs.
        m_claimJumperSprite = GameUtils.JALDALIXUtil.FindGameObject<UISprite>(gameObject, "Button Claim Jumpers Dummy");
        m_claimJumperTimeLabel = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Mult_Time Value Dummy");

        // Registering with Locator lets other code find this instance. The post-deserialize
        // callback is what starts the tutorial after a load.
        Locator.Instance.Register(this);
        PersistenceController.Instance.AddOnPostDeserializeCallback(OnAwakeLoadComplete);
        PersistenceController.Instance.AddOnCloudRestoredCallback(OnCloudRestored);

        m_gos = new GameObject[]
        {
            m_tut01_welcome,
            m_tut01a_mineLvl,
            m_tut02_upgrades,
            m_tut03_minePurchase,
            m_tut04_buyAmount,
            m_tut05_miner,
            m_tut06_ads,
            m_tut07_claimJumpers
        };
    }

    public override void ChildStart()
    {
        // Clears the flag before the base start so the claim-timer refresh in ChildUpdate begins
        // switched off.
        m_claimJumpersTutActive = false;
        base.ChildStart();
    }

    void OnEnable()
    {
        CheckAndUpdateLayer("UIAndLighting");
    }

    public void OnAwakeLoadComplete()
    {
        InitTutorial();
    }

    public void InitTutorial()
    {
        // A repeating scheduler task that checks on each run whether the main screen is showing
        // without the welcome-back popup. When it is, the task cancels itself and starts the saved
        // stage, so a load that lands on the welcome-back popup waits until that popup closes.
        var schedTask = Scheduler.ScheduleNeverEndingTask(
            0,
            2000,
            null,
            delegate (System.Object data, GameUtils.ITask task)
            {
                //if not 'intro' then keep checking
                if (!m_welcomeBackScreen.activeSelf && m_mainMenu.activeSelf)
                {
                    // Cancelled before starting so the stage is started once and not again on
                    // every later run.
                    task.Canceled = true;
                    StartTutorial(s_gameState.m_tutorialStage);
                }
            },
            null);
    }

    /// <summary>
    /// A cloud restore can bring a different saved stage, so every overlay is hidden and the
    /// pending test is dropped before restarting from the restored stage. Button handlers and
    /// timeouts added by an earlier overlay are not removed here.
    /// </summary>
    public void OnCloudRestored()
    {
        foreach(GameObject go in m_gos)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }
        m_testForTutorial = null;
        StartTutorial(s_gameState.m_tutorialStage);
    }

    public override void ChildUpdate()
    {
        base.ChildUpdate();
        // Stage 8 or higher means all overlays have run and nothing below executes. This includes
        // the claim timer refresh, which stops as soon as SetupTutorial07's advance bumps the
        // stage.
        if (s_gameState.m_tutorialStage >= m_gos.Length)
        {
            return;
        }

        CheckAndUpdateLayer("UIAndLighting");

        // Tests run only while the main screen is active and the welcome-back popup is hidden. The
        // field is nulled after a true result, so each listener fires at most once per
        // installation.
        if (m_testForTutorial != null && !m_welcomeBackScreen.activeSelf && m_mainMenu.activeSelf)
        {
            if (m_testForTutorial())
            {
                m_testForTutorial = null;
            }
        }

        if (m_claimJumpersTutActive)
        {
            InvestorsController.ClaimState state;
            float mult;
            float progress;
            string timeString;

            // Only the time text and the progress value are used; the state and multiplier outputs
            // are discarded.
            InvestorsController.UpdateClaimsValue(out state, out timeString, out progress, out mult);

            m_claimJumperTimeLabel.text = timeString;
            m_claimJumperSprite.fillAmount = progress;
        }
    }

    public void StartTutorial(int stage)
    {
        var wbCont = Locator.Instance.Locate<WelcomBackController>();
        // Nothing starts for stages at or past m_totalTutorials, or while the welcome-back
        // controller is visible. In either case m_testForTutorial is left as it was and this
        // method does not retry.
        if (stage < m_totalTutorials && !wbCont.Visible)
        {
            // Maps each stage to its listener. For example, a save at stage 3 resumes by waiting
            // for the panning state to have a positive buy count (Tutorial03Listener), not for the
            // miner condition.
            switch (stage)
            {
                case 0: SetupTutorial01(); break;
                case 1: m_testForTutorial = Tutorial01aListener; break;
                case 2: m_testForTutorial = Tutorial04Listener; break;
                case 3: m_testForTutorial = Tutorial03Listener; break;
                case 4: m_testForTutorial = Tutorial05Listener; break;
                case 5: m_testForTutorial = Tutorial02Listener; break;
                case 6: m_testForTutorial = Tutorial06Listener; break;
                case 7: m_testForTutorial = Tutorial07Listener; break;
                default: break;
            }
        }
    }

    public void SetupTutorial01()
    {
        // The begin event is sent only when Firebase dependencies resolved as available.
        if ( FirebaseWrapper.s_firebaseDepStatus == Firebase.DependencyStatus.Available )
		{
			FirebaseWrapper.LogEvent(FirebaseAnalytics.EventTutorialBegin);
		}
        // The lookup below needs the virtual coin state under key "0". On a save that lacks it,
        // ChildStart on that controller is called first so the entry exists.
        if (!s_gameState.m_progressControllerState.ContainsKey("0"))
        {
            m_virtualCoin.ChildStart();
        }
        ProgressController.PCState m_virtCoinState = s_gameState.m_progressControllerState["0"];

        // If auto restart is already on, the welcome overlay is skipped: the stage goes from 0 to
        // 1 and the buy-level test is installed directly.
        if (m_virtCoinState.m_autoRestart == false)
        {
            m_tut01_welcome.SetActive(true);
            m_isVisible = true;
            int saveSortOrder = m_workVirtCoinPanel.sortingOrder;
            // The work button panel is raised to order 145 while the welcome overlay is up; the
            // saved order is restored in the fade-out completion.
            m_workVirtCoinPanel.sortingOrder = 145;

            // One-shot guard. The timeout and every tap on the work button all call
            // doNextTutorial, and only the first call gets past this flag.
            bool transStarted = false;
            Action doNextTutorial = delegate ()
            {
                if (transStarted)
                {
                    return;
                }
                transStarted = true;
                // Advances only from stage 0, so a save that has already moved past this stage is
                // not bumped again.
                if (s_gameState.m_tutorialStage == 0)
                {
                    s_gameState.m_tutorialStage++;
                    TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut01_welcome.transform }, m_tweenDuration, (ta, index) =>
                    {
                        ta.method = UITweener.Method.EaseInOut;
                        ta.from = 1;
                        ta.to = 0;
                    },
                    () =>
                    {
                        m_tut01_welcome.SetActive(false);
                        m_isVisible = false;
                        m_workVirtCoinPanel.sortingOrder = saveSortOrder;
                        m_testForTutorial = Tutorial01aListener;
                    });
                }
            };

            // Timeout of m_tutTimeOut plus 7 seconds, 16 with the default of 9, after which the
            // welcome overlay advances by itself.
            Scheduler.ScheduleTask(DateTime.Now + System.TimeSpan.FromSeconds(m_tutTimeOut + 7f), null,
            delegate (object data, ITask timer)
            {
                if (doNextTutorial != null)
                {
                    doNextTutorial();
                }
                else if (m_tut01_welcome != null)
                {
                    m_tut01_welcome.SetActive(false);
                }
            });

            // The handler stays on the work button after this step ends; later taps hit the guard
            // and return.
            m_virtCoinWorkButton.onClick.Add(new EventDelegate(delegate ()
            {
                doNextTutorial();
            }));
        }
        else
        {
            m_testForTutorial = Tutorial01aListener;
            s_gameState.m_tutorialStage++;
        }
    }

    /// <summary>
    /// Stage 1 test: it fires once GetBuyCount(-1.0f) on the virtual coin state is positive.
    /// </summary>
    public bool Tutorial01aListener()
    {
        ProgressController.PCState m_virtCoinState = s_gameState.m_progressControllerState["0"];
        if (m_virtCoinState.GetBuyCount(-1.0f) > 0)
        {
            TutorialStage01a();
            return true;
        }
        return false;
    }

    public void TutorialStage01a()
    {
        m_tut01a_mineLvl.SetActive(true);
        m_isVisible = true;
        // Saved so the fade-out can restore the buy panel after this overlay lifts it to order
        // 130.
        int saveSortOrder = m_virtCoinBuyPanel.sortingOrder;

        m_virtCoinBuyPanel.enabled = false;
        m_virtCoinBuyPanel.enabled = true;
        m_virtCoinBuyPanel.sortingOrder = 130;

        bool transStarted = false;
        Action doNextTutorial = delegate ()
        {
            if (transStarted)
            {
                return;
            }
            transStarted = true;
            // Guarded on stage 1 so a save that has already advanced is not bumped twice.
            if (s_gameState.m_tutorialStage == 1)
            {
                s_gameState.m_tutorialStage++;
                TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut01a_mineLvl.transform }, m_tweenDuration, (ta, index) =>
                {
                    ta.method = UITweener.Method.EaseInOut;
                    ta.from = 1;
                    ta.to = 0;
                },
                () =>
                {
                    m_isVisible = false;
                    m_tut01a_mineLvl.SetActive(false);
                    m_virtCoinBuyPanel.sortingOrder = saveSortOrder;
                    m_testForTutorial = Tutorial04Listener;
                });
            }
        };
        // Advances after m_tutTimeOut seconds if no buy tap came first.
        Scheduler.ScheduleTask(DateTime.Now + System.TimeSpan.FromSeconds(m_tutTimeOut), null,
            delegate (object data, ITask timer)
            {
                if (doNextTutorial != null)
                {
                    doNextTutorial();
                }
                else if (m_tut01a_mineLvl != null)
                {
                    m_tut01a_mineLvl.SetActive(false);
                }
            });

        // Records a buy tap made during the fade-in. If one happened, the step advances as soon as
        // the fade ends; otherwise the buy button is wired to advance on its next tap.
        bool didBuyMine = false;
        m_virtCoinBuyBtn.onClick.Add(new EventDelegate(delegate ()
        {
            didBuyMine = true;
        }));

        TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut01a_mineLvl.transform }, m_tweenDuration, (ta, index) =>
        {
            ta.method = UITweener.Method.EaseInOut;
            ta.from = 0;
            ta.to = 1;
        },
        () =>
        {
            if (!didBuyMine)
            {
                m_virtCoinBuyBtn.onClick.Add(new EventDelegate(delegate ()
                {
                    doNextTutorial();
                }));
            }
            else
            {
                doNextTutorial();
            }
        });
    }

    /// <summary>
    /// Stage 5 test: it fires when at least one upgrade can be paid for in cash.
    /// </summary>
    public bool Tutorial02Listener()
    {
        if (UpgradeMonitor.CanAffordAtLeastOne(Locator.Instance.Locate<UpgradesController>().m_upgradeData, ProgressGameBase.UpgradeCurrency.Cash))
        {
            SetupTutorial02();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The real upgrades button is disabled, so only the overlay's dummy button can be tapped. The
    /// stage does not advance on that tap but on the first upgrades Back tap afterwards.
    /// </summary>
    public void SetupTutorial02()
    {
        m_isVisible = true;
        m_tut02_upgrades.SetActive(true);
        m_upgradesButton.isEnabled = false;
        // Captured so that only the first Back tap after this step advances the stage. Later taps
        // see a changed stage and do nothing, although their handlers stay attached.
        int enteringStage = s_gameState.m_tutorialStage;

        bool transStarted = false;
        Action doNextTutorial = delegate () {
            if (transStarted)
            {
                return;
            }
            transStarted = true;
            TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut02_upgrades.transform }, m_tweenDuration, (ta, index) =>
            {
                ta.method = UITweener.Method.EaseInOut;
                ta.from = 1;
                ta.to = 0;
            },
            () =>
            {
                m_isVisible = false;
                m_tut02_upgrades.SetActive(false);
                m_upgradesButton.isEnabled = true;
                // Added inside the fade-out completion, so a timeout with no tap still arms the
                // Back handler. The stage then waits for the player's next Back tap.
                m_upgradesBackButton.onClick.Add(new EventDelegate(delegate ()
                {
                    if (enteringStage == s_gameState.m_tutorialStage)
                    {
                        s_gameState.m_tutorialStage++;
                        m_testForTutorial = Tutorial06Listener;
                    }
                }));
            });
        };

        Scheduler.ScheduleTask(DateTime.Now + System.TimeSpan.FromSeconds(m_tutTimeOut), null,
            delegate (object data, ITask timer) 
            {
                if (doNextTutorial != null)
                {
                    doNextTutorial();
                }
                else if (m_tut02_upgrades != null)
                {
                    m_tut02_upgrades.SetActive(false);
                }
            });

        // The dummy button is wired only after the fade-in ends, so taps during the fade do not
        // advance this step.
        TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut02_upgrades.transform }, m_tweenDuration, (ta, index) =>
        {
            ta.method = UITweener.Method.EaseInOut;
            ta.from = 0;
            ta.to = 1;
        }, 
        () =>
        {
            m_dummyUpgradesButton.onClick.Add(new EventDelegate(delegate ()
            {
                doNextTutorial();
            }));
        });
    }

    /// <summary>
    /// Stage 3 test: the panning state under key "1" has a positive buy count.
    /// </summary>
    public bool Tutorial03Listener()
    {
        ProgressController.PCState pState = s_gameState.m_progressControllerState["1"];

        if (pState.GetBuyCount(-1.0f) > 0)
        {
            SetupTutorial03();
            return true;
        }
        return false;
    }

    public void SetupTutorial03()
    {
        // Switches the buy count option to -1 before the labels are copied from the real button.
        Locator.Instance.Locate<BuyCountController>().SetBuyCountOption(-1);
        m_isVisible = true;
        m_tut03_minePurchase.SetActive(true);
        int enteringStage = s_gameState.m_tutorialStage;

        ProgressController.PCState pState = s_gameState.m_progressControllerState["1"];
        
        // The overlay's buy button is made to mirror the real panning buy button: its four labels
        // are copied, and it is placed at the same world position.
        GameUtils.JALDALIXUtil.FindGameObject<UILabel>(m_tut3_buyMineButton.gameObject, "Label Cost").text = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(m_tut3_panningBuyBtn.gameObject, "Label Cost").text;
        GameUtils.JALDALIXUtil.FindGameObject<UILabel>(m_tut3_buyMineButton.gameObject, "Label Denomination").text = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(m_tut3_panningBuyBtn.gameObject, "Label Denomination").text;
        GameUtils.JALDALIXUtil.FindGameObject<UILabel>(m_tut3_buyMineButton.gameObject, "Label Buy").text = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(m_tut3_panningBuyBtn.gameObject, "Label Buy").text;
        GameUtils.JALDALIXUtil.FindGameObject<UILabel>(m_tut3_buyMineButton.gameObject, "Label Number To Buy").text = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(m_tut3_panningBuyBtn.gameObject, "Label Number To Buy").text;

        m_tut3_buyMineButton.transform.position = m_tut3_panningBuyBtn.transform.position;

        bool transStarted = false;
        Action doNextTutorial = delegate ()
        {
            if (transStarted)
            {
                return;
            }
            transStarted = true;
            // A tap on the overlay button, or the timeout, performs the panning level purchase
            // itself through OnBuyLevelUp. The timeout therefore buys as well.
            m_panning.OnBuyLevelUp();
            // The stage advances only if it is unchanged since this step began.
            if (enteringStage == s_gameState.m_tutorialStage)
            {
                s_gameState.m_tutorialStage++;
                TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut03_minePurchase.transform }, m_tweenDuration, (ta, index) =>
                {
                    ta.method = UITweener.Method.EaseInOut;
                    ta.from = 1;
                    ta.to = 0;
                },
                () =>
                {
                    m_isVisible = false;
                    m_tut03_minePurchase.SetActive(false);

                    // Trims the overlay button's click list back to its first entry, which drops
                    // the advance handler appended after the fade-in.
                    while(m_tut3_buyMineButton.onClick.Count > 1)
                    {
                        m_tut3_buyMineButton.onClick.RemoveAt(m_tut3_buyMineButton.onClick.Count - 1);
                    }

                    m_testForTutorial = Tutorial05Listener;
                });
            }
        };

        Scheduler.ScheduleTask(DateTime.Now + System.TimeSpan.FromSeconds(m_tutTimeOut), null,
            delegate (object data, ITask timer) 
            {
                if (doNextTutorial != null)
                {
                    doNextTutorial();
                }
                else if (m_tut03_minePurchase != null)
                {
                    m_tut03_minePurchase.SetActive(false);
                }
            });

        TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut03_minePurchase.transform }, m_tweenDuration, (ta, index) =>
        {
            ta.from = 0;
            ta.to = 1;
        },
        () =>
        {
            // This is the entry that the trim in the fade-out completion later removes.
            m_tut3_buyMineButton.onClick.Add(new EventDelegate(delegate ()
            {
                doNextTutorial();
            }));
        });
    }

    /// <summary>
    /// Stage 2 test: the virtual coin owned count is above 11, which means 12 or more.
    /// </summary>
    public bool Tutorial04Listener()
    {
        ProgressController.PCState pState = s_gameState.m_progressControllerState["0"];

        if (pState.m_numberOwned > 11)
        {
            SetupTutorial04();
            return true;
        }
        return false;
    }

    public void SetupTutorial04()
    {
        m_isVisible = true;
        m_tut04_buyAmount.SetActive(true);
        int saveSortOrder = m_buyCountPanel.sortingOrder;
        // The buy-amount panel is lifted to order 130 for this overlay and restored at fade-out.
        m_buyCountPanel.sortingOrder = 130;

        int enteringStage = s_gameState.m_tutorialStage;

        bool transStarted = false;
        Action doNextTutorial = delegate ()
        {
            if (transStarted)
            {
                return;
            }
            transStarted = true;
            // Advances unconditionally, unlike the stages that compare against a saved entering
            // stage.
            s_gameState.m_tutorialStage++;
            TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut04_buyAmount.transform }, m_tweenDuration, (ta, index) =>
            {
                ta.method = UITweener.Method.EaseInOut;
                ta.steeperCurves = true;
                ta.from = 1;
                ta.to = 0;
            },
            () =>
            {
                m_buyCountPanel.sortingOrder = saveSortOrder;
                m_isVisible = false;
                m_tut04_buyAmount.SetActive(false);
                m_virtCoinWorkButton.GetComponent<Collider>().enabled = true;
                m_testForTutorial = Tutorial03Listener;
            });
        };

        Scheduler.ScheduleTask(DateTime.Now + System.TimeSpan.FromSeconds(m_tutTimeOut), null,
            delegate (object data, ITask timer) 
            {
                if (doNextTutorial != null)
                {
                    doNextTutorial();
                }
                else if (m_tut04_buyAmount != null)
                {
                    m_tut04_buyAmount.SetActive(false);
                }
            });

        TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut04_buyAmount.transform }, m_tweenDuration, (ta, index) =>
        {
            ta.method = UITweener.Method.EaseInOut;
            ta.from = 0;
            ta.to = 1;
        },
        () =>
        {
            // The current buy amount is captured once the fade-in ends. The replacement test fires
            // on any change from that captured value and advances the step.
            double buyCount = s_gameState.m_buyCount;
            m_testForTutorial = delegate ()
            {
                if (s_gameState.m_buyCount != buyCount)
                {
                    doNextTutorial();
                    return true;
                }
                return false;
            };
        });
    }

    /// <summary>
    /// Stage 4 test: at least one manager can be paid for in cash.
    /// </summary>
    public bool Tutorial05Listener()
    {
        if (UpgradeMonitor.CanAffordAtLeastOne(Locator.Instance.Locate<ManagersController>().m_managersData, ProgressGameBase.UpgradeCurrency.Cash))
        {
            SetupTutorial05();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Follows the same pattern as the upgrades overlay. The real miners button is disabled, a
    /// dummy tap fades the overlay out and re-enables the button, and the first miners Back tap
    /// afterwards moves the stage from 4 to 5.
    /// </summary>
    public void SetupTutorial05()
    {
        m_isVisible = true;
        m_tut05_miner.SetActive(true);
        m_minerButton.isEnabled = false;
        int enteringStage = s_gameState.m_tutorialStage;

        bool transStarted = false;
        Action doNextTutorial = delegate ()
        {
            if (transStarted)
            {
                return;
            }
            transStarted = true;
            TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut05_miner.transform }, m_tweenDuration, (ta, index) =>
            {
                ta.method = UITweener.Method.EaseInOut;
                ta.from = 1;
                ta.to = 0;
            },
            () =>
            {
                m_isVisible = false;
                m_tut05_miner.SetActive(false);
                m_minerButton.isEnabled = true;
                m_minerBackButton.onClick.Add(new EventDelegate(delegate ()
                {
                    if (enteringStage == s_gameState.m_tutorialStage)
                    {
                        s_gameState.m_tutorialStage++;
                        m_testForTutorial = Tutorial02Listener;
                    }
                }));
            });
        };

        Scheduler.ScheduleTask(DateTime.Now + System.TimeSpan.FromSeconds(m_tutTimeOut), null,
            delegate (object data, ITask timer) 
            {
                if (doNextTutorial != null)
                {
                    doNextTutorial();
                }
                else if (m_tut05_miner != null)
                {
                    m_tut05_miner.SetActive(false);
                }
            });

        TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut05_miner.transform }, m_tweenDuration, (ta, index) =>
        {
            ta.method = UITweener.Method.EaseInOut;
            ta.from = 0;
            ta.to = 1;
        },
        () =>
        {
            m_dummyMinerButton.onClick.Add(new EventDelegate(delegate ()
            {
                doNextTutorial();
            }));
        });
    }

    public bool Tutorial06Listener()
    {
        if ( FirebaseWrapper.s_firebaseDepStatus == Firebase.DependencyStatus.Available )
		{
			FirebaseWrapper.LogEvent(FirebaseAnalytics.EventTutorialComplete);
		}

        // Stage 6 test: it fires once funds exceed 1500.
        if (s_gameState.Funds > 1500)
        {
            SetupTutorial06();
            return true;
        }
        return false;
    }

    public void SetupTutorial06()
    {
        m_isVisible = true;
        m_tut06_ads.SetActive(true);
        int enteringStage = s_gameState.m_tutorialStage;

        bool transStarted = false;
        Action doNextTutorial = delegate ()
        {
            if (transStarted)
            {
                return;
            }
            transStarted = true;
            s_gameState.m_tutorialStage++;
            TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut06_ads.transform }, m_tweenDuration, (ta, index) =>
            {
                ta.method = UITweener.Method.EaseInOut;
                ta.from = 1;
                ta.to = 0;
            },
            () =>
            {
                m_isVisible = false;
                m_tut06_ads.SetActive(false);
                m_dummyAdsButton.gameObject.SetActive(true);

                // The stage 7 test is installed one second after the fade-out ends, not
                // immediately.
                Scheduler.ScheduleTask(DateTime.Now + TimeSpan.FromSeconds(1), null,
                    delegate (System.Object data, ITask task)
                    {
                        m_testForTutorial = Tutorial07Listener;
                    });
            });
        };

        Scheduler.ScheduleTask(DateTime.Now + TimeSpan.FromSeconds(m_tutTimeOut), null,
            delegate (object data, ITask timer)
            {
                if (doNextTutorial != null)
                {
                    doNextTutorial();
                }
                else if (m_tut06_ads != null)
                {
                    m_tut06_ads.SetActive(false);
                }
            });

        TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut06_ads.transform }, m_tweenDuration, (ta, index) =>
        {
            ta.method = UITweener.Method.EaseInOut;
            ta.from = 0;
            ta.to = 1;
        },
        () =>
        {
            m_dummyAdsButton.onClick.Add(new EventDelegate(delegate ()
            {
                doNextTutorial();
            }));
        });
    }

    /// <summary>
    /// Stage 7 test. currentBank is FundsToXMultiplier(kMinMultiple) minus lifetime earnings. With
    /// 1,000,000 and 400,000, for example, session earnings must reach 600,000 while the main
    /// screen is active.
    /// </summary>
    public bool Tutorial07Listener()
    {
        double currentBank = InvestorsController.FundsToXMultiplier(InvestorsController.kMinMultiple) - s_gameState.m_lifetimeEarnings;
        if (s_gameState.m_sessionEarnings >= currentBank && m_mainMenu.activeSelf)
        {
            SetupTutorial07();
            return true;
        }
        return false;
    }

    public void SetupTutorial07()
    {
        // Turns on the per-frame claim timer refresh in ChildUpdate.
        m_claimJumpersTutActive = true;
        m_isVisible = true;
        m_tut07_claimJumpers.SetActive(true);
        m_claimJumpersButton.isEnabled = false;
        int enteringStage = s_gameState.m_tutorialStage;

        bool transStarted = false;
        Action doNextTutorial = delegate ()
        {
            if (transStarted)
            {
                return;
            }
            transStarted = true;
            // Moving to stage 8 ends ChildUpdate's work from its next call. The timer refresh
            // therefore stops before m_claimJumpersTutActive is cleared at the end of the fade.
            s_gameState.m_tutorialStage++;
            // The real button and the dummy sprite are enabled when the advance starts, not after
            // the fade.
            m_claimJumpersButton.isEnabled = true;
            m_claimJumperSprite.enabled = true;

            TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut07_claimJumpers.transform }, m_tweenDuration, (ta, index) =>
            {
                ta.method = UITweener.Method.EaseInOut;
                ta.from = 1;
                ta.to = 0;
            },
            () =>
            {
                m_claimJumpersTutActive = false;
                m_isVisible = false;
                m_tut07_claimJumpers.SetActive(false);
                m_dummyClaimJumpersButton.gameObject.SetActive(true);
            });
        };

        Scheduler.ScheduleTask(DateTime.Now + TimeSpan.FromSeconds(m_tutTimeOut), null,
            delegate (object data, ITask timer)
            {
                if (doNextTutorial != null)
                {
                    doNextTutorial();
                }
                else if (m_tut07_claimJumpers != null)
                {
                    m_tut07_claimJumpers.SetActive(false);
                }
            });

        TweenExtensions.Begin<TweenAlpha>(new Transform[] { m_tut07_claimJumpers.transform }, m_tweenDuration, (ta, index) =>
        {
            ta.method = UITweener.Method.EaseInOut;
            ta.from = 0;
            ta.to = 1;
        },
        () =>
        {
            m_dummyClaimJumpersButton.onClick.Add(new EventDelegate(delegate ()
            {
                doNextTutorial();
            }));
        });
    }
}
