/*
 * Turns taps on this object's button into charge seconds, capped at one hour, and publishes the
 * charge as a progress fraction from 0 to 1.
 */
using UnityEngine;
using GameUtils;

public class TapBonusController : ProgressGameBase
{
    public UIButton m_tapButton;
    public ChargeBotController m_chargeBot;

    public float m_progress = 0f;
    const float m_maxChargeSeconds = 3600.0f;
    float m_charge = 0f;

    protected override void OnLink()
    {
        m_tapButton = GetComponent<UIButton>();
        m_chargeBot = GetComponentInChildren<ChargeBotController>();
        // Clearing first means a repeated link leaves only one BonusTapped handler on the button.
        m_tapButton.onClick.Clear();
        m_tapButton.onClick.Add(new EventDelegate(this, "BonusTapped"));
        Locator.Instance.Register(this);
        PersistenceController.Instance.AddOnRestoredCallback(OnRestored);
    }
    public void OnRestored()
    {
    }
    // Called when the tap button has been tapped
    public void BonusTapped()
    {
        // Each tap adds six seconds, so 600 taps fill the charge; for example, 3597 plus 6 clamps
        // to 3600, which gives progress 1.
        m_charge = Mathf.Min(m_charge + 6.0f, m_maxChargeSeconds);
        m_progress = m_charge / m_maxChargeSeconds;
    }
}
