/*
 * Shows a player profile and options popup with money figures, audio and notification settings, a
 * denomination ledger, Google sign-in, display-name changes, and cloud load and save. OnLink finds
 * each widget by name, binds click and change events to methods on this component, and sets the in
 * and out animations. ChildStart loads stored settings from ProgressGameBase.s_gameState and picks
 * the signed-in or signed-out layout. ChildUpdate refreshes the money labels and moves the ledger
 * scroll that ShowLedger set up. The sign-in, name, load, save and reset flows run through nested
 * dialogs whose callbacks write back to the shared game state; OnLoggedIn and OnLoggedOut both end
 * in SetupDisplayName.
 */
using UnityEngine;
using GameUtils;
using LitJson;
using Firebase.Auth;
using Firebase.Storage;

/// <summary>
/// OnLink overwrites the public widget fields with name lookups, so any value assigned in the
/// inspector is replaced each time OnLink runs.
/// </summary>
public class StatsController : ProgressGamePopupBase {
    #region links
    public UILabel m_badges;
    public UILabel m_cash;
    public UILabel m_sessionEarnings;
    public UILabel m_lifetimeEarnings;
    public UILabel m_totalClaimsBonus;
    public UILabel m_investorsSacrificed;
    public UIButton m_viewLeaderBoard;
    public UIButton m_viewAchievments;
    public UIButton m_resetGame;
    public UIButton m_loadSave;
    public UIButton m_saveGame;
    public UIButton m_backButton;
    public UIButton m_sendFeedback;
    /// <summary>
    /// Found on the same child object as m_sendFeedback; SendFeedback hands it the text the player
    /// typed.
    /// </summary>
    public SendData m_sendFeebackHandler;

    public UIButton m_ledgerButton;
    public UIButton m_ledgerBackButton;
    public UIScrollView m_ledgerScrollView;
    public GameObject m_ledger;
    public UILabel m_ledgerLabel;
    public UILabel m_ledgerValueLabel;

    public UILabel m_signInLabel;
    // Multiplayer stuff
    public UIButton m_loginButton;
    public UILabel m_loginLabel;

    public UISlider m_music;
    public UISlider m_sound;
    public UIButton m_notificationSoundOn;
    public UIButton m_notificationSoundOff;
    public UIButton m_notificationSettings;
    public UITable m_notificationTable;

    public UIButton m_displayNameChange;
    public UILabel m_displayNameLabel;
    public UILabel m_displayButtonLabel;

    /// <summary>
    /// Filled lazily: ChildStart and SetupDisplayName take it from the "CoreServices" object,
    /// LoginToGoogle takes it from the Locator, and the cloud load and save flows call it without a
    /// null check.
    /// </summary>
    private GooglePlayLogin m_playLogin;

    #endregion

    #region local vars
    /// <summary>
    /// Target local position for the ledger scroll view; ShowLedger sets it and
    /// ScrollToLedgerUpdate moves toward it.
    /// </summary>
    private Vector3 m_ledgerScrollPosition = Vector3.zero;
    /// <summary>
    /// True while the ledger is easing toward its target; ScrollToLedgerUpdate clears it once the
    /// remaining y distance drops below 5.
    /// </summary>
    private bool m_scrollToLedgerValue = false;
    /// <summary>
    /// Four line heights; it shifts the point where ScrollToLedgerUpdate stops by that amount.
    /// </summary>
    private Vector3 m_scrollViewOffset = Vector3.zero;
    /// <summary>
    /// ShowLedger divides the ledger label's height by this to get the height of one row.
    /// </summary>
    private float m_lineCount = 295.0f;
    /// <summary>
    /// Shared exit callback for both sign-in spinners; it cancels the spinner's timer when there is
    /// one, so the animation stops once the dialog closes.
    /// </summary>
    private static DialogSpinner.OnExitSpinnerCallback sm_cancelSpinTimerCallback = delegate (DialogController.Choice choice, DialogController controller, TimerTask spinTimer) {
        if (spinTimer != null) {
            spinTimer.Canceled = true;
        }
    };
    private string kNotInSyncMsg = "Game is not in sync with server, make sure your online, your time is correct, and try again.";
    #endregion

    /// <summary>
    /// Each event list is cleared before its handler is added, so calling OnLink again leaves
    /// exactly one handler per event. Only the reset, leaderboard and achievements buttons are
    /// null-checked; the other widgets are expected to exist.
    /// </summary>
    protected override void OnLink() {
        base.OnLink();

        m_badges = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Badges Value");
        m_cash = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Cash Value");
        m_sessionEarnings = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Session Earnings Value");
        m_lifetimeEarnings = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Lifetime Earnings Value");
        m_totalClaimsBonus = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Total Bonus Value");
        m_investorsSacrificed = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Investors Sacrificed Value");
        m_viewLeaderBoard = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Leaderboard");
        m_viewAchievments = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Achievments");
        m_resetGame = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Reset Game");
        m_loadSave = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Load");
        m_saveGame = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Save");
        // The back button is looked up under the "ButtonUI" object, not under this popup.
        m_backButton = JALDALIXUtil.FindGameObject<UIButton>(GameObject.Find("ButtonUI"), "Button Stats");
        m_loginButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Connect");
        m_loginLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "SignInWithGoogle");
        m_signInLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Sign In");
        m_displayNameLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Display Name Value");
        m_displayButtonLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Display Button");

        m_music = JALDALIXUtil.FindGameObject<UISlider>(gameObject, "Slider Music");
        m_sound = JALDALIXUtil.FindGameObject<UISlider>(gameObject, "Slider Sound");

        m_ledgerButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Ledger");
        m_ledgerBackButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Ledger Back");

        m_ledger = gameObject.FindChild("ScrollView Ledger Anchor");
        m_ledgerValueLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Number Values");
        m_ledgerLabel = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Number Names");
        m_ledgerScrollView = JALDALIXUtil.FindGameObject<UIScrollView>(gameObject, "ScrollView Number Names");

        m_music.onChange.Clear();
        m_music.onChange.Add(new EventDelegate(this, "SetMusicVolume"));
        m_sound.onChange.Clear();
        m_sound.onChange.Add(new EventDelegate(this, "SetSoundVolume"));

        if (m_resetGame != null) {
            m_resetGame.onClick.Clear();
            m_resetGame.onClick.Add(new EventDelegate(this, "DoResetGame"));
        }

        if (m_viewLeaderBoard != null) {
            m_viewLeaderBoard.onClick.Clear();
            m_viewLeaderBoard.onClick.Add(new EventDelegate(this, "ShowLeaderboard"));
        }

        if (m_viewAchievments != null) {
            m_viewAchievments.onClick.Clear();
            m_viewAchievments.onClick.Add(new EventDelegate(this, "ShowAchievments"));
        }

        // Both transition entries drive the Animator on this object, one state for showing and one
        // for hiding.
        m_transitionAnims.Clear();

        ProgressGamePopupBase.TransitionAnimation transIn = new TransitionAnimation();
        transIn.m_type = ProgressGamePopupBase.TransitionAnimation.Type.In;
        transIn.m_animator = GetComponent<Animator>();
        transIn.m_animStateName = "popup_profile_in";
        m_transitionAnims.Add(transIn);

        ProgressGamePopupBase.TransitionAnimation transOut = new TransitionAnimation();
        transOut.m_type = ProgressGamePopupBase.TransitionAnimation.Type.Out;
        transOut.m_animator = GetComponent<Animator>();
        transOut.m_animStateName = "popup_profile_out";
        m_transitionAnims.Add(transOut);

        m_loadSave.onClick.Clear();
        m_loadSave.onClick.Add(new EventDelegate(this, "LoadFromCloudSave"));
        m_saveGame.onClick.Clear();
        m_saveGame.onClick.Add(new EventDelegate(this, "SaveToCloud"));
        m_loginButton.onClick.Clear();
        m_loginButton.onClick.Add(new EventDelegate(this, "LoginToGoogle"));
        m_ledgerButton.onClick.Clear();
        m_ledgerButton.onClick.Add(new EventDelegate(this, "ShowLedger"));
        m_ledgerBackButton.onClick.Clear();
        m_ledgerBackButton.onClick.Add(new EventDelegate(this, "HideLedger"));

        m_notificationSoundOn = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Noti On");
        m_notificationSoundOn.onClick.Clear();
        m_notificationSoundOn.onClick.Add(new EventDelegate(this, "NotificationSoundOn"));
        m_notificationSoundOff = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Noti Off");
        m_notificationSoundOff.onClick.Clear();
        m_notificationSoundOff.onClick.Add(new EventDelegate(this, "NotificationSoundOff"));
        m_notificationSettings = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Noti Settings");
        m_notificationSettings.onClick.Clear();
        m_notificationSettings.onClick.Add(new EventDelegate(this, "ShowNotificationSettings"));
        m_notificationTable = JALDALIXUtil.FindGameObject<UITable>(gameObject, "Notification Table");

        m_sendFeedback = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Send Feedback Button");
        m_sendFeebackHandler = JALDALIXUtil.FindGameObject<SendData>(gameObject, "Send Feedback Button");
        m_sendFeedback.onClick.Clear();
        m_sendFeedback.onClick.Add(new EventDelegate(this, "SendFeedback"));

        m_displayNameChange = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Display Name");
        m_displayNameChange.onClick.Clear();
        m_displayNameChange.onClick.Add(new EventDelegate(this, "ChangeDisplayName"));

        m_inAnim = "SwipeIn";
        m_outAnim = "SwipeOut";

        // Registering here lets other code reach this controller through Locator.Instance.Locate.
        Locator.Instance.Register(this);

        // Refreshes the display name after a save is restored, because the stored name may have
        // changed.
        PersistenceController.Instance.AddOnRestoredCallback(OnRestored);
    }

    public override void ChildStart() {

        GameObject debugEmail = JALDALIXUtil.FindGameObject(this.gameObject, "Email Debug", true);

        m_music.value = (float)(ProgressGameBase.s_gameState.m_musicVolume);
        m_sound.value = (float)(ProgressGameBase.s_gameState.m_soundVolume);

        // In m_notiSettings, 0 means notification sound on and 1 means off. The button for the
        // current state is disabled, so only the other choice can be clicked. Any other value
        // leaves both buttons as they were.
        if (ProgressGameBase.s_gameState.m_notiSettings == 0) {
            m_notificationSoundOn.isEnabled = false;
            m_notificationSoundOff.isEnabled = true;
        }

        if (ProgressGameBase.s_gameState.m_notiSettings == 1) {
            m_notificationSoundOn.isEnabled = true;
            m_notificationSoundOff.isEnabled = false;
        }

        GameObject debugStuff = this.gameObject.FindChild("DebugStuff");

        // The debug panel is shown only to Firebase testers or in the editor, and hidden
        // otherwise.
        if (debugStuff) {
            if (FirebaseWrapper.s_tester || Application.isEditor) {
                debugStuff.SetActive(true);
            } else {
                debugStuff.SetActive(false);
            }
        }


        if (m_playLogin == null) {
            GameObject core = GameObject.Find("CoreServices");

            m_playLogin = core.GetComponent<GooglePlayLogin>();
        }

        // An anonymous user counts as signed out. The signed-in layout needs auth to be complete,
        // a user, and a user who is not anonymous.
        if (GooglePlayLogin.s_authComplete && m_playLogin.GetUser() != null && !m_playLogin.GetUser().IsAnonymous) {
            OnLoggedIn();
        } else {
            OnLoggedOut();
        }
    }

    /// <summary>
    /// Unity calls this each time the object becomes active, so the name is refreshed and the open
    /// event is logged on every showing.
    /// </summary>
    public void OnEnable() {
        SetupDisplayName();

		FirebaseWrapper.LogEvent("StatsAndOptions_Open");
    }


    public void OnRestored() {
        SetupDisplayName();
    }

    /// <summary>
    /// A saved display name wins over the account's display name. Without a non-anonymous user (and
    /// outside the editor), the change button is disabled and a sign-in prompt is shown instead.
    /// </summary>
    public void SetupDisplayName() {
        if (m_playLogin == null) {
            GameObject core = GameObject.Find("CoreServices");

            m_playLogin = core.GetComponent<GooglePlayLogin>();
        }

        if (Application.isEditor || (m_playLogin != null && m_playLogin.User != null && !m_playLogin.User.IsAnonymous)) {
            if (string.IsNullOrEmpty(ProgressGameBase.s_gameState.m_displayName)) {
                m_displayNameChange.isEnabled = true;
                m_displayNameLabel.text = m_playLogin.DisplayName;
            } else {
                m_displayNameChange.isEnabled = true;
                m_displayNameLabel.text = ProgressGameBase.s_gameState.m_displayName;
            }
        } else {
            m_displayNameChange.isEnabled = false;
            m_displayNameLabel.text = "Sign In To Set Name";
        }


        // This runs last, so it overrides the enabling above. With m_nameChangesLeft at 0 the
        // button stays disabled even when signed in.
        if (ProgressGameBase.s_gameState.m_nameChangesLeft <= 0) {
            m_displayNameChange.isEnabled = false;
            m_displayButtonLabel.text = "No Changes Left";
        }
    }

    public void ShowLedger() {
        m_ledger.SetActive(true);
        m_ledgerBackButton.gameObject.SetActive(true);
        m_ledgerButton.isEnabled = false;

        double money = ProgressGameBase.s_gameState.Funds;
        // Adding 10 keeps the logarithm at 1 or more, so zero funds still give a finite value.
        // Dividing by 3 counts groups of three digits. For example, 2,500,000 funds gives
        // log10(2,500,010) ≈ 6.40, so nSets is 2 and the "1,000,000" row is highlighted. Zero
        // funds give log10(10) = 1, so nSets is 0.
        double log10 = System.Math.Log10(money + 10);
        int nSets = (int)(log10 / 3);


        string leftLines = string.Empty;
        string rightLines = string.Empty;

        // Builds two parallel newline-separated columns with one row per denomination. Rows 0 to 4
        // spell out the number; later rows use a power of ten, for example row 5 becomes "10^15".
        for (int i = 0, len = Currency.m_denominations.Count; i < len; i++) {

            string value = string.Empty;
            if (i == 0) {
                value = "1";
            } else if (i == 1) {
                value = "1,000";
            } else if (i == 2) {
                value = "1,000,000";
            } else if (i == 3) {
                value = "1,000,000,000";
            } else if (i == 4) {
                value = "1,000,000,000,000";
            } else {
                value = "10^" + (i * 3);
            }

            // [FD8326]...[-] is NGUI colour markup; it tints the row whose index matches nSets.
            if (i == nSets) {
                leftLines += "[FD8326]" + Currency.m_denominations[i] + "[-]";
                rightLines += "[FD8326]" + value + "[-]";
            } else {
                leftLines += Currency.m_denominations[i];
                rightLines += value;
            }

            // No newline goes after the last row, so both columns have the same number of lines.
            if (i + 1 < len) {
                leftLines += "\n";
                rightLines += "\n";
            }
        }

        m_ledgerLabel.text = leftLines;
        m_ledgerValueLabel.text = rightLines;



        // The view only scrolls automatically for rows past index 9; for smaller rows the position
        // is left alone. For example, a label height of 2950 gives a line height of 10, so nSets
        // 12 gives a target y of 120 and an offset of 40.
        if (nSets > 9) {
            m_scrollToLedgerValue = true;

            float lineHeight = m_ledgerLabel.height / m_lineCount;
            float valueY = lineHeight * nSets;

            // Copying the current position keeps x and z; only y is replaced.
            m_ledgerScrollPosition = m_ledgerScrollView.transform.localPosition;
            m_ledgerScrollPosition.y = valueY;
            m_scrollViewOffset = new Vector3(0, lineHeight * 4, 0);
        }

		FirebaseWrapper.LogEvent("Ledger_Open");
    }

    /// <summary>
    /// DeactivateGameObject also calls this, so the ledger is closed whenever the popup is hidden.
    /// </summary>
    public void HideLedger() {
        m_ledger.SetActive(false);
        m_ledgerBackButton.gameObject.SetActive(false);
        m_ledgerButton.isEnabled = true;
    }

    /// <summary>
    /// Called from ChildUpdate. Each frame it moves 5 × deltaTime of the remaining distance, so the
    /// motion slows as it nears the target. For example, a gap of 100 with deltaTime 0.02 moves 10
    /// this frame.
    /// </summary>
    public void ScrollToLedgerUpdate() {
        if (m_scrollToLedgerValue) {
            Vector3 delta = m_ledgerScrollPosition - (m_ledgerScrollView.transform.localPosition - m_scrollViewOffset);
            m_ledgerScrollView.MoveRelative(delta * Time.deltaTime * 5);

            // Only the y distance decides when to stop; once it is under 5 units the scroll is
            // handed back to the player.
            if (Mathf.Abs(delta.y) < 5) {
                m_scrollToLedgerValue = false;
            }
        }
    }

    /// <summary>
    /// Bound to the slider's onChange in OnLink. The value is stored in the game state and also
    /// applied to the SoundController at once.
    /// </summary>
    public void SetMusicVolume() {
        ProgressGameBase.s_gameState.m_musicVolume = m_music.value;
        Locator.Instance.Locate<SoundController>().SetMusicVolume(m_music.value);
    }

    public void SetSoundVolume() {
        ProgressGameBase.s_gameState.m_soundVolume = m_sound.value;
        Locator.Instance.Locate<SoundController>().SetSoundVolume(m_sound.value);
    }

    /// <summary>
    /// Uses the same 0 = on, 1 = off mapping as ChildStart, and flips which button is clickable.
    /// </summary>
    public void NotificationSoundOn() {
        ProgressGameBase.s_gameState.m_notiSettings = 0;
        m_notificationSoundOff.isEnabled = true;
        m_notificationSoundOn.isEnabled = false;
    }

    public void NotificationSoundOff() {
        ProgressGameBase.s_gameState.m_notiSettings = 1;
        DialogController.ShowDialog1Btn("New notifications will be silenced", "ok", null, null, 7);
        m_notificationSoundOff.isEnabled = false;
        m_notificationSoundOn.isEnabled = true;
    }

    /// <summary>
    /// Does nothing when FragmentClass is null; otherwise it calls the static
    /// LaunchNotificationSettings method on it.
    /// </summary>
    public void ShowNotificationSettings() {

        if (ProgressGameBase.FragmentClass != null) {
            Debug.Log("LaunchNotificationSettings");
            ProgressGameBase.FragmentClass.CallStatic("LaunchNotificationSettings");
        }

    }

    /// <summary>
    /// Only Choice.ONE, the "Email Feedback" button, sends the text. The setup callback sets
    /// characterLimit to 0, which in NGUI's UIInput means no length limit.
    /// </summary>
    public void SendFeedback() {
        DialogController.ShowInputDialog("What would you like to tell us?", "Enter Message:", "Email Feedback", "Cancel", delegate (DialogController.Choice choice, string inputText, DialogController controller) {
            if (choice == DialogController.Choice.ONE) {
                m_sendFeebackHandler.SendDataEmail(inputText);
            }
        },
        delegate (DialogController controller) {
            controller.m_input.characterLimit = 0;
        });
    }

    #region Multiplayer
    /// <summary>
    /// Holds the spinner dialog opened by LoginToGoogle so that CancelSignIn can close it.
    /// </summary>
    private DialogController m_signInDialog;

    /// <summary>
    /// Besides dismissing the spinner, this clears s_authComplete, so the next LoginToGoogle call
    /// goes down the sign-in branch.
    /// </summary>
    public void CancelSignIn() {
        if (m_signInDialog != null) {
            m_signInDialog.Dismiss();
            m_signInDialog = null;
            GooglePlayLogin.s_authComplete = false;
        }
    }

    /// <summary>
    /// Works as a toggle. When auth is incomplete, there is no user, or the user is anonymous, it
    /// starts sign-in; otherwise it signs out.
    /// </summary>
    public void LoginToGoogle() {
        if (m_playLogin == null) {
            m_playLogin = Locator.Instance.Locate<GooglePlayLogin>();
        }

        if (m_playLogin != null && (!GooglePlayLogin.s_authComplete || m_playLogin.User == null || m_playLogin.User.IsAnonymous)) {

            m_signInDialog = DialogSpinner.ShowDialog(
                "Signing in", "Cancel", string.Empty,
                sm_cancelSpinTimerCallback,
                delegate (DialogController controller, TimerTask spinTimer) {

                    // The result callback re-enables the dialog's OK button and cancels the
                    // spinner timer before dismissing it. On success it clears m_stayAnonymous
                    // before switching to the signed-in layout.
                    m_playLogin.SignInToGoogle(delegate (bool success, FirebaseUser user) {
                        controller.m_okButton.isEnabled = true;
                        spinTimer.Canceled = true;

                        if (success) {
                            ProgressGameBase.s_gameState.m_stayAnonymous = false;

                            OnLoggedIn();
                            controller.Dismiss();
                            DialogController.ShowDialog1Btn("Signed In!", "ok", null, null, 7);
                        } else {
                            controller.Dismiss();
                            DialogController.ShowDialog1Btn("Could Not Sign In", "ok", null, null, 7);
                            OnLoggedOut();
                        }
                    });
            });
            // The analytics event is logged only when Firebase reports its dependencies as
            // available.
            if (FirebaseWrapper.s_firebaseDepStatus == Firebase.DependencyStatus.Available) {
				FirebaseWrapper.LogEvent("SignInFromStats");
			}
        } else {
            // The "Signed Out" message and the signed-out layout appear even when m_playLogin is
            // null; only the SignOut call is skipped.
            DialogController.ShowDialog1Btn("Signed Out", "ok", null, null, 7);

            if (m_playLogin != null) {
                ProgressGameBase.s_gameState.m_stayAnonymous = false;
                m_playLogin.SignOut();
            }

            OnLoggedOut();
        }
    }

    /// <summary>
    /// Same shape as LoginToGoogle, but it decides from Social.localUser.authenticated and signs in
    /// through Init. It does not touch m_stayAnonymous or m_signInDialog.
    /// </summary>
    public void LoginToPlayServices() {

        if (!Social.localUser.authenticated && m_playLogin != null) {
            DialogSpinner.ShowDialog(
                "Signing in", "Cancel", string.Empty,
                sm_cancelSpinTimerCallback,
                delegate (DialogController controller, TimerTask spinTimer) {
                    
                    m_playLogin.Init(delegate (bool success, FirebaseUser user) {
                        controller.m_okButton.isEnabled = true;
                        spinTimer.Canceled = true;

                        if (success) {
                            OnLoggedIn();
                            controller.Dismiss();
                            DialogController.ShowDialog1Btn("Signed In!", "ok", null, null, 7);
                        } else {
                            controller.Dismiss();
                            DialogController.ShowDialog1Btn("Could Not Sign In", "ok", null, null, 7);
                            OnLoggedOut();
                        }
                    });
                });
        } else {
            DialogController.ShowDialog1Btn("Signed Out", "ok", null, null, 7);
            if (m_playLogin != null) {
                m_playLogin.SignOut();
            }
            OnLoggedOut();
        }

    }

    /// <summary>
    /// Enables the cloud buttons and records m_didLoginToGPGS. The email shown comes from the
    /// Locator's GooglePlayLogin, not from m_playLogin. SetupDisplayName runs last so the name row
    /// matches the new state.
    /// </summary>
    public void OnLoggedIn() {
        m_loginLabel.text = "Sign Out";
        m_loadSave.isEnabled = true;
        m_saveGame.isEnabled = true;
        ProgressGameBase.s_gameState.m_didLoginToGPGS = true;

        GooglePlayLogin playLogin = Locator.Instance.Locate<GooglePlayLogin>();

        if (playLogin.User != null) {
            m_signInLabel.text = "Signed in as " + playLogin.User.Email;
        }

        SetupDisplayName();
    }

    /// <summary>
    /// Mirror of OnLoggedIn: it disables the cloud buttons, clears the flag, resets the labels,
    /// then refreshes the name row.
    /// </summary>
    public void OnLoggedOut() {
        m_loginLabel.text = "Sign In With Google";
        m_loadSave.isEnabled = false;
        m_saveGame.isEnabled = false;
        ProgressGameBase.s_gameState.m_didLoginToGPGS = false;
        m_signInLabel.text = "Sign In";

        SetupDisplayName();
    }

    /// <summary>
    /// The flow runs input, then filtering and trimming, then confirmation, then applying the
    /// change. In the editor the confirmation dialog has no callback, so no name is changed there.
    /// </summary>
    public void ChangeDisplayName() {
        DialogController.ShowInputDialog(
            "Multiplayer Settings", "Set Display Name", "Ok", "Cancel",
            delegate (DialogController.Choice choice, string inputText, DialogController controller) {
                if (choice == DialogController.Choice.ONE) {
                    if (inputText.Length > 0) {
                        // Bad words are replaced before trimming. The trim covers spaces, newlines
                        // and tabs only. A name that was all whitespace ends up empty and is not
                        // offered for confirmation.
                        inputText = Crosstales.BWF.Manager.BadWordManager.ReplaceAll(inputText).Trim(new char[] { ' ', '\n', '\t' });
                        if (inputText.Length == 0) {
                            return;
                        }

                        if (Application.isEditor) {

                            DialogController.ShowDialog("(In Editor Test) Confirm your name change to\n[FE7003FF]"
                                + inputText + "\n [-]You have "
                                + ProgressGameBase.s_gameState.m_nameChangesLeft + " Changes Left."
                                , "Yes", "No", null, null, 0f);

                        } else {
                            DialogController.ShowDialog("Confirm your name change to\n[FE7003FF]"
                                + inputText + "\n [-]You have "
                                + ProgressGameBase.s_gameState.m_nameChangesLeft + " Changes Left."
                                , "Yes", "No",
                                delegate (DialogController.Choice choice1, DialogController controller1) {
                                    if (choice1 == DialogController.Choice.ONE) {
                                        // The name is sent to the login service and shown at once.
                                        // The counter is decremented and the game saved so the
                                        // lower count persists. SetupDisplayName then disables the
                                        // button once the count reaches 0.
                                        GooglePlayLogin playLogin = Locator.Instance.Locate<GooglePlayLogin>();
                                        playLogin.ChangeDisplayName(inputText);
                                        m_displayNameLabel.text = inputText;
                                        ProgressGameBase.s_gameState.m_nameChangesLeft--;
                                        ProgressGameBase.SaveGame(true);
                                        SetupDisplayName();
                                    }
                                }, null, 0f);
                        }
                    }
                }
            },
            delegate (DialogController controller) {
                // Names are capped at 64 characters, and Return submits the dialog.
                controller.m_input.characterLimit = 64;
                controller.m_input.onReturnKey = UIInput.OnReturnKey.Submit;
            });
    }

    public void LoadFromCloudAutoSave() {
        LoadFromCloudSave(true);
    }

    /// <summary>
    /// There are two stages: an overwrite confirmation, then a "LOADING" dialog whose setup
    /// callback starts both the animated label and the load. OK stays disabled until the load
    /// callback runs.
    /// </summary>
    public void LoadFromCloudSave(bool autosave = false) {
        DialogController.ShowDialog("OVERWRITE CURRENT GAME?", "OK", "CANCEL",
            delegate (DialogController.Choice outerChoice, DialogController cntrler) {
                if (outerChoice == DialogController.Choice.ONE) {
                    DialogController.ShowDialog("LOADING", "OK",
                        delegate (DialogController.Choice choice, DialogController innerCntrlr) {
                        },
                        delegate (DialogController controller) {
                            controller.m_backgroundBlur.isEnabled = true;
                            controller.m_okButton.isEnabled = false;
                            controller.m_messageLabel.alignment = NGUIText.Alignment.Left;
                            int count = 0;
                            string[] label = {
                                        "LOADING",
                                        "LOADING.",
                                        "LOADING..",
                                        "LOADING..."
                                    };

                            System.DateTime timerStart = System.DateTime.Now;
                            // Ticks every 250 ms from now and ends 30 seconds later. count++ % 4
                            // cycles the four strings, so tick 5 shows "LOADING.".
                            TimerTask tt = Scheduler.ScheduleIntervalTask(
                                                timerStart + System.TimeSpan.FromSeconds(30),
                                                timerStart,
                                                0,
                                                250,
                                                null,
                                                delegate (object data, ITask timer) {
                                                    controller.m_messageLabel.text = label[count++ % 4];
                                                },
                                                null);

                            // The load runs only with a signed-in user and outside the editor;
                            // otherwise a warning is logged.
                            if (m_playLogin.GetUser() != null && !Application.isEditor) {
                                // The flag is raised for the whole load and lowered in the
                                // callback whether the load succeeded or not.
                                ProgressGameBase.DisableNextOfflnFundsCalc = true;
                                PersistenceController.DoLoad(PersistenceController.SaveType.Firebase,
           delegate (bool success) {
               ProgressGameBase.DisableNextOfflnFundsCalc = false;
               controller.m_okButton.isEnabled = true;
               tt.Canceled = true;

               if (success) {
                   // After a successful load, three persistence hooks run in order:
                   // post-deserialize, restored, then cloud-restored.
                   GetPersistanceController().DoOnPostDeserialize();
                   GetPersistanceController().DoOnRestored();
                   GetPersistanceController().DoOnCloudRestored();
                   Log.Info("LOAD DONE");

                   controller.m_messageLabel.text = "GAME LOADED";
               } else {

                   controller.m_messageLabel.text = "LOAD FAILED";

                   Log.Info("LOAD FAIL");
               }
           }, m_playLogin.GetUser());
                            } else {
                                Log.Warning("LoadFromCloudSave - Not signed in");
                            }
                        },
                        30.0f);
                }
            }, null, 7f);
    }

    /// <summary>
    /// Same two-stage dialog as LoadFromCloudSave. Here the label animation is a never-ending task,
    /// so each path below must cancel it itself.
    /// </summary>
    public void SaveToCloud() {
        DialogController.ShowDialog("THIS WILL OVERWRITE CURRENT CLOUD SAVED GAME, CONTINUE?", "OK", "CANCEL",
            delegate (DialogController.Choice outerChoice, DialogController outerCntrlr) {
                if (outerChoice == DialogController.Choice.ONE) {
                    DialogController.ShowDialog("SAVING", "OK",
                        delegate (DialogController.Choice choice, DialogController innerCntrlr) {
                        },
                        delegate (DialogController controller) {
                            controller.m_backgroundBlur.isEnabled = true;
                            controller.m_okButton.isEnabled = false;
                            controller.m_messageLabel.alignment = NGUIText.Alignment.Left;
                            int count = 0;
                            string[] label = {
                                        "SAVING",
                                        "SAVING.",
                                        "SAVING..",
                                        "SAVING..."
                                    };

                            TimerTask tt = Scheduler.ScheduleNeverEndingTask(
                                                0,
                                                250,
                                                null,
                                                delegate (object data, ITask timer) {
                                                    controller.m_messageLabel.text = label[count++ % 4];
                                                },
                                                null);

                            if (m_playLogin.GetUser() != null) {
                                PersistenceController.DoSave(PersistenceController.SaveType.Firebase, null, m_playLogin.GetUser(),
           delegate (bool success, StorageMetadata metadata) {
               controller.m_okButton.isEnabled = true;
               tt.Canceled = true;

               if (success) {
                   Log.Info("SAVE DONE");
                   // On success, the save's storage bucket, name, path, size and creation time are
                   // written to the log.
                   Log.Info("Save Bucket: " + metadata.Bucket
                   + "\nName " + metadata.Name
                   + "\nPath " + metadata.Path
                   + "\nSize Bytes " + metadata.SizeBytes
                   + "\nCreation Time " + metadata.CreationTimeMillis.ToLocalTime().ToShortTimeString()
                   );

                   controller.m_messageLabel.text = "GAME SAVED";
               } else {
                   Log.Info("SAVE FAILED");

                   controller.m_messageLabel.text = "SAVE FAILED";
               }
           }, null);
                            } else {
                                // Without a user, OK is re-enabled and the animation stopped so
                                // the dialog can be closed.
                                controller.m_okButton.isEnabled = true;
                                tt.Canceled = true;
                                Log.Warning("SaveToCloud - Not signed in");
                            }
                        },
                        30.0f);
                }
            }, null, 7f);
    }

    public override void ActivateGameObject() {
        base.ActivateGameObject();
    }

    /// <summary>
    /// Hiding the popup also closes the ledger, so it starts collapsed the next time.
    /// </summary>
    public override void DeactivateGameObject() {
        base.DeactivateGameObject();

        HideLedger();
    }

    /// <summary>
    /// On each update, five figures are formatted as a Currency value plus its denomination, and
    /// then the ledger scroll is advanced.
    /// </summary>
    public override void ChildUpdate() {
        base.ChildUpdate();

        m_cash.text = Currency.Value(ProgressGameBase.s_gameState.Funds, false, 5, 3) + " " + Currency.GetDenomination(ProgressGameBase.s_gameState.Funds, 2);

        m_sessionEarnings.text = Currency.Value(ProgressGameBase.s_gameState.SessionEarnings, false, 5, 3) + " " + Currency.GetDenomination(ProgressGameBase.s_gameState.SessionEarnings, 2);

        double lifetimeEarnings = ProgressGameBase.s_gameState.m_lifetimeEarnings;
        m_lifetimeEarnings.text = Currency.Value(lifetimeEarnings, false, 5, 3) + " " + Currency.GetDenomination(lifetimeEarnings, 2);

        // The total bonus is the investor count times the per-investor bonus; for example, 200 ×
        // 0.02 = 4.
        double totalInvestorBonus = ProgressGameBase.s_gameState.Investors * ProgressGameBase.s_gameState.InvestorBonus;
        m_totalClaimsBonus.text = Currency.Value(totalInvestorBonus, false, 5, 3) + " " + Currency.GetDenomination(totalInvestorBonus, 2);

        m_investorsSacrificed.text = Currency.Value(ProgressGameBase.s_gameState.m_investorsSpent, false, 5, 3) + " " + Currency.GetDenomination(ProgressGameBase.s_gameState.m_investorsSpent, 2);

        ScrollToLedgerUpdate();
    }

    /// <summary>
    /// Only "YES" acts; it calls ResetGame and then DoClaimInvestors, in that order.
    /// </summary>
    public void DoResetGame() {
        DialogController.ShowDialog("This will destroy all local and cloud save data, are you sure?".ToUpper(), "YES", "NO",
            delegate (DialogController.Choice choice, DialogController controller) {
                if (choice == DialogController.Choice.ONE) {
                    ResetGame();
                    DoClaimInvestors();
                }
            }, null, 7f);
    }
    #endregion

    #region Game
    public void ShowAchievments() {
    }

    /// <summary>
    /// The true argument lets the search reach an inactive EarningsReportController under the NGUI
    /// root, which is then activated.
    /// </summary>
    public void ShowLeaderboard() {
        TypeExtensions.GetNGUIRoot().GetComponentInChildren<EarningsReportController>(true).ActivateGameObject();
    }
    #endregion
}
