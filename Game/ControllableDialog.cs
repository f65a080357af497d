/*
 * Drives a dialog from controller or keyboard input. Enabling the component pushes it onto
 * GameController's controllable stack, and disabling pops it, so the dialog gets input only while
 * it is active. Each frame ActionUpdate reads the NavigationActions created here and returns the
 * GameObject to focus; the base ControllableUpdate then hovers it, selects it and makes it the
 * current NavStop.
 */
using UnityEngine;
using GameUtils;
using InControl;

public class ControllableDialog : Controllable
{
    #region Static Data
    #endregion
    #region Member Data
    public UIButton m_okButton;
    public UIButton m_cancelButton;
    public DialogController m_controller;
    #endregion
    #region Private Member Data
    private const string kOk = "ok";
    private const string kCancel = "cancel";
    #endregion
    #region Member Functions
    protected override void OnLink()
    {
        // Both buttons are found by child name when linked. The cancel button is the one the Back
        // action clicks.
        m_okButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, kOk);
        m_cancelButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, kCancel);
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

    /// <summary>
    /// The checks run in a fixed order and each one overwrites newTarget, so when several fire in
    /// one frame the last one wins: a Down release beats Up, Right, Left, Back and Select. The
    /// method returns null, leaving the selection unchanged, when the controller is inactive or no
    /// NavStop is current.
    /// </summary>
    public override GameObject ActionUpdate()
    {
        NavigationActions navs = m_actions as NavigationActions;

        GameObject newTarget = null;
        if (GameController.ControllerActive && CurrentNavStop != null)
        {
            if (navs.Select.WasReleased)
            {
                newTarget = HandleOnClick();
            }
            else if (navs.KbSelect.WasReleased)
            {
                newTarget = HandleOnClick();
            }

            if (navs.Back.WasReleased)
            {
                // Targeting the cancel button moves focus to it as the click is sent.
                newTarget = m_cancelButton.gameObject;
                m_cancelButton.SendMessage("OnClick");
            }

            if (navs.Move.Left.WasReleased)
            {
                newTarget = CurrentNavStop.GetLeft();
            }

            if (navs.Move.Right.WasReleased)
            {
                newTarget = CurrentNavStop.GetRight();
            }

            if (navs.Move.Up.WasReleased)
            {
                newTarget = CurrentNavStop.GetUp();
            }

            if (navs.Move.Down.WasReleased)
            {
                newTarget = CurrentNavStop.GetDown();
            }

        }

        return newTarget;
    }

    /// <summary>
    /// Both switch arms run the current stop's click. Null is returned, so a click never moves
    /// focus.
    /// </summary>
    protected virtual GameObject HandleOnClick()
    {
        GameObject newDefault = null;

        switch (CurrentNavStop.name)
        {
            case kOk:
            default:
                CurrentNavStop.DoOnClick();
                break;
        }

        return newDefault;
    }
    #endregion
}
