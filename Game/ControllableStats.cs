/*
 * Drives the settings and stats page on top of the side-menu controllable. It links two sliders
 * and its own back button. When a slider's control is focused, Left and Right step that music or
 * sound slider; otherwise they fall back to grid movement. Up and Down keep the side-menu
 * behaviour.
 */
using UnityEngine;
using GameUtils;
using InControl;

/// <summary>
/// Controllable For Stats Page
/// </summary>
public class ControllableStats : ControllableSideMenu
{
    #region Static Data
    #endregion
    #region Member Data
    public UISlider m_musicSlider;
    public UISlider m_sfxlider;

    public UIScrollView m_ledgerScrollView;
    #endregion
    #region Private Member Data
    private const string kMusicSlider = "Slider Music";
    private const string kSFXSlider = "Slider Sound";
    private const string kLedgerScrollView = "ScrollView Number Names";
    private const string kMusicControl = "Music Control";
    private const string kSFXControl = "SFX Control";
    private const string kBackButton = "Button Profile Back";
    private const string kLedgerBack = "Button Ledger Back";
    #endregion

    #region Member Functions
    /// <summary>
    /// Replaces the side-menu lookup, so Back always clicks the profile back button.
    /// </summary>
    protected override void OnLink()
    {
        m_musicSlider = JALDALIXUtil.FindGameObject<UISlider>(gameObject, kMusicSlider);
        m_sfxlider = JALDALIXUtil.FindGameObject<UISlider>(gameObject, kSFXSlider);

        m_backButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, kBackButton);

        m_ledgerScrollView = JALDALIXUtil.FindGameObject<UIScrollView>(gameObject, kLedgerScrollView);
    }

    public override void OnNavstopChanged(NavStop nav, NavStop last)
    {
        base.OnNavstopChanged(nav, last);
        // Runs after the side-menu recentre that used the direction flag, and calls Recenter again
        // with false.
        CurrentNavStop.Recenter(false);
    }

    protected override GameObject HandleLeft()
    {
        GameObject newTarget = null;
        switch (CurrentNavStop.name)
        {
            case kMusicControl:
                // Each step is 1 / max(10, numberOfSteps), clamped at 0. Example: with 0 steps the
                // step is 0.1, so a value of 0.05 drops to 0; with 20 steps the step is 0.05.
                m_musicSlider.value = Mathf.Max(0.0f, m_musicSlider.value - (1.0f / Mathf.Max(10, m_musicSlider.numberOfSteps)));
                // Returning the current stop keeps focus on the control, so SetSelection makes no
                // change.
                newTarget = CurrentNavStop.gameObject;
                break;
            case kSFXControl:
                m_sfxlider.value = Mathf.Max(0.0f, m_sfxlider.value - (1.0f / Mathf.Max(10, m_sfxlider.numberOfSteps)));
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
            case kMusicControl:
                // The step size is the same, but the value is clamped at 1: a value of 0.95 with a
                // 0.1 step goes to 1.
                m_musicSlider.value = Mathf.Min(1.0f, m_musicSlider.value + (1.0f/Mathf.Max(10, m_musicSlider.numberOfSteps)));
                newTarget = CurrentNavStop.gameObject;
                break;
            case kSFXControl:
                m_sfxlider.value = Mathf.Min(1.0f, m_sfxlider.value + (1.0f / Mathf.Max(10, m_sfxlider.numberOfSteps)));
                newTarget = CurrentNavStop.gameObject;
                break;
            default:
                newTarget = CurrentNavStop.GetRight();
                break;
        }

        return newTarget;       
    }

    /// <summary>
    /// Both arms click the current stop and return null, so a click never moves focus.
    /// </summary>
    protected override GameObject HandleOnClick()
    {
        GameObject newDefault = null;

        switch (CurrentNavStop.name)
        {
            case kBackButton:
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
