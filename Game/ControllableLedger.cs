/*
 * Drives a scrollable ledger panel on top of the side-menu controllable, so the stack push and pop
 * and the NavigationActions come from ControllableSideMenu. Its own ActionUpdate keeps Select,
 * Back, Left and Right triggered on release. Held Up and Down instead scroll the ledger scroll
 * view continuously without changing focus.
 */
using UnityEngine;
using GameUtils;
using InControl;

public class ControllableLedger : ControllableSideMenu
{
    #region Static Data
#endregion
#region Member Data
    public UIScrollView m_ledgerScrollView;
#endregion
#region Private Member Data
    private const string kLedgerScrollView = "ScrollView Number Names";
    private const string kLedgerBack = "Button Ledger Back";
#endregion
#region Member Functions
    protected override void OnLink()
    {
        // Replaces the side-menu back-button search, so the Back action always clicks the ledger
        // back button.
        m_backButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, kLedgerBack);
        m_ledgerScrollView = JALDALIXUtil.FindGameObject<UIScrollView>(gameObject, kLedgerScrollView);
    }

    public override GameObject ActionUpdate()
    {
        NavigationActions navActions = m_actions as NavigationActions;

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

            if (navActions.Back.WasReleased)
            {
                newTarget = m_backButton.gameObject;
                m_backButton.SendMessage("OnClick");
            }

            if (navActions.Move.Left.WasReleased)
            {
                newTarget = HandleLeft();
            }

            if (navActions.Move.Right.WasReleased)
            {
                newTarget = HandleRight();
            }

            // IsPressed is true on every frame the direction is held, so the view scrolls one step
            // per frame until release, unlike the release-only checks above.
            if (navActions.Move.Up.IsPressed)
            {
                newTarget = HandleUp();
            }

            if (navActions.Move.Down.IsPressed)
            {
                newTarget = HandleDown();
            }
        }

        return newTarget;
    }

    public override void OnNavstopChanged(NavStop nav, NavStop last)
    {
        base.OnNavstopChanged(nav, last);
        // The side-menu base has already recentred using its direction flag, and this second call
        // passes false. It only runs when the selection actually changed, because returning the
        // current stop makes SetSelection do nothing.
        CurrentNavStop.Recenter(false);
    }

    protected override GameObject HandleLeft()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {
            // On the back button, Left and Right return the button itself, so focus stays on it.
            case kLedgerBack:
                newTarget = CurrentNavStop.gameObject;
                break;
            default:
                newTarget = CurrentNavStop.GetLeft();
                break;
        }

        return newTarget; 
    }

    protected override GameObject HandleRight()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {
            case kLedgerBack:
                newTarget = CurrentNavStop.gameObject;
                break;
            default:
                newTarget = CurrentNavStop.GetRight();
                break;
        }

        return newTarget;     
    }

    /// <summary>
    /// Returns the current stop, so focus stays put and OnNavstopChanged does not fire. Only the
    /// view scrolls: 0.1 per frame while Up is held, and -0.1 per frame for Down below.
    /// </summary>
    protected override GameObject HandleUp()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {            
            default:
                newTarget = CurrentNavStop.gameObject;
                m_ledgerScrollView.Scroll(0.1f);
                break;
        }

        return newTarget;      
    }

    protected override GameObject HandleDown()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {
            default:
                newTarget = CurrentNavStop.gameObject;
                m_ledgerScrollView.Scroll(-0.1f);
                break;
        }

        return newTarget;
    }

    /// <summary>
    /// Both arms click the current stop. Returning null keeps focus where it is.
    /// </summary>
    protected override GameObject HandleOnClick()
    {
        GameObject newDefault = null;

        switch (CurrentNavStop.name)
        {
            case kLedgerBack:
                CurrentNavStop.DoOnClick();
                break;
            default:
                CurrentNavStop.DoOnClick();
                break;
        }

        return newDefault;
    }
#endregion
}
