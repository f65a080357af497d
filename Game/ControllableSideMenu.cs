/*
 * Handles controller navigation for side menus, which register on GameController's stack while
 * enabled. ActionUpdate filters the stick and then maps Select to a click handler chosen by the
 * current stop's name and Back to the back button found at link time. Each direction goes to a
 * virtual handler that subclasses override per stop name. The last vertical direction is
 * remembered so OnNavstopChanged can tell Recenter whether the direction of travel changed.
 */
using UnityEngine;
using GameUtils;
using InControl;

public class ControllableSideMenu : Controllable
{
    #region Static Data
    #endregion
    #region Member Data
    public UIButton m_backButton;
    #endregion
    #region Private Member Data
    /// <summary>
    /// These are the back-button and action-button names that HandleOnClick matches against the
    /// current NavStop's name.
    /// </summary>
    private const string kBackButtonAds = "Button No";
    private const string kBackButtonUpgrades = "Button Upgrades Back";
    private const string kBackButtonMiners = "Button Miners Back";
    private const string kBuyUpgradeButton = "Button Upgrade Buy";
    private const string kBackButtonCashOut = "Button Claim Jumpers Back";
    private const string kWatchAdButton = "Button Watch";
    private const string kButtonCashOut = "Button Jump Claims";
    #endregion
    #region Member Functions
    /// <summary>
    /// m_curDir is set by each Up or Down release, and m_lastDir catches up in OnNavstopChanged.
    /// Left and Right leave both alone.
    /// </summary>
    private Dir m_lastDir = Dir.None;
    private Dir m_curDir = Dir.None;

    public enum Dir
    {
        Up,
        Down,
        None
    }

    /// <summary>
    /// Tries the four back-button names in a fixed order and keeps the first one found.
    /// m_backButton stays null when none of them exists under this object.
    /// </summary>
    protected override void OnLink()
    {
        m_backButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, kBackButtonUpgrades);

        if (m_backButton == null)
        {
            m_backButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, kBackButtonMiners);
        }

        if (m_backButton == null)
        {
            m_backButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, kBackButtonAds);
        }

        if (m_backButton == null)
        {
            m_backButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, kBackButtonCashOut);
        }
    }

    protected override PlayerActions CreateActionInstance()
    {
        return new NavigationActions();
    }
    
    protected override void OnControllEnable()
    {
        GameController.PushControllable(this);
    }

    protected override void OnControllDisable()
    {
        GameController.PopControllable(this);
    }

    public override GameObject ActionUpdate()
    {
        NavigationActions navActions = m_actions as NavigationActions;

        //Update directions for frame
        InputDevice device = InputManager.ActiveDevice;
        // The stick direction is filtered into Move before any Move state below is read.
        navActions.Move.Filter(device.Direction, Time.deltaTime);

        GameObject newTarget = null;
        if (GameController.ControllerActive && CurrentNavStop != null)
        {
            if (navActions.Select.WasReleased)
            {
                newTarget = HandleOnClick();
            }
            else if (navActions.KbSelect.WasReleased)
            {
                newTarget = HandleOnClick();
            }

            // Back clicks whatever back button OnLink found and targets it. A direction handled
            // later in the same frame overwrites that target.
            if (navActions.Back.WasReleased)
            {
                newTarget = m_backButton.gameObject;
                m_backButton.SendMessage("OnClick");
            }

            // Each direction reacts to a release of either the filtered stick Move or the separate
            // direction action. When Up and Down both fire in one frame, Down is handled last, so
            // its target and its m_curDir win.
            if (navActions.Move.Left.WasReleased || navActions.Left.WasReleased)
            {
                newTarget = HandleLeft();
            }

            if (navActions.Move.Right.WasReleased || navActions.Right.WasReleased)
            {
                newTarget = HandleRight();
            }

            if (navActions.Move.Up.WasReleased || navActions.Up.WasReleased)
            {
                newTarget = HandleUp();
                m_curDir = Dir.Up;
            }

            if (navActions.Move.Down.WasReleased || navActions.Down.WasReleased)
            {
                newTarget = HandleDown();
                m_curDir = Dir.Down;
            }
        }

        return newTarget;
    }

    /// <summary>
    /// Recenter gets true only when the vertical direction differs from the one recorded at the
    /// previous selection change. Example: starting from None, a Down move gives true, a second
    /// Down gives false, and a following Up gives true.
    /// </summary>
    public override void OnNavstopChanged(NavStop nav, NavStop last)
    {
        base.OnNavstopChanged(nav, last);
        CurrentNavStop.Recenter(m_lastDir != m_curDir);
        m_lastDir = m_curDir;
    }

    /// <summary>
    /// The switch has only a default arm; subclasses override this method to add per-stop cases.
    /// </summary>
    protected virtual GameObject HandleLeft()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {
            default:
                newTarget = CurrentNavStop.GetLeft();
                break;
        }

        return newTarget; 
    }

    protected virtual GameObject HandleRight()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {
            default:
                newTarget = CurrentNavStop.GetRight();
                break;
        }

        return newTarget;     
    }

    protected virtual GameObject HandleUp()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {
            default:
                newTarget = CurrentNavStop.GetUp();
                break;
        }

        return newTarget;      
    }

    protected virtual GameObject HandleDown()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {
            default:
                newTarget = CurrentNavStop.GetDown();
                break;
        }

        return newTarget;
    }

    protected virtual GameObject HandleOnClick()
    {
        GameObject newDefault = null;

        switch (CurrentNavStop.name)
        {
            // Any of the back-button names clicks m_backButton, which may be a differently named
            // button that OnLink found first.
            case kBackButtonUpgrades:
            case kBackButtonMiners:
            case kBackButtonAds:
            case kBackButtonCashOut:
                {
                    m_backButton.SendMessage("OnClick");
                }
                break;
            case kBuyUpgradeButton:
                {
                    // The stop below is read before the click runs and is returned, so focus moves
                    // down after buying.
                    newDefault = CurrentNavStop.GetDown();
                    CurrentNavStop.DoOnClick();
                }
                break;
            case kWatchAdButton:
            case kButtonCashOut:
                CurrentNavStop.DoOnClick();
                break;
            default:
                // An unknown stop name only logs an error; nothing is clicked and focus stays.
                Debug.LogError("No Case to handle navstop named " + CurrentNavStop.name);
                break;
        }

        return newDefault;
    }
    #endregion
}
