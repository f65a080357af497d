/*
 * Shows the game state's store currency in a label, writing it on start and again whenever it
 * differs from the last value seen or m_forceUpdate is set; the flag is cleared after one refresh.
 */
using UnityEngine;

public class StoreCurrencyDisplay
    : ProgressGameBase
{
    // public
    public UILabel  m_storeCurrencyValue = null;
    public bool m_forceUpdate = false;

    // protected

    // private
    private int m_lastCurrencyValue = 0;

    protected override void OnLink()
    {
        m_storeCurrencyValue = gameObject.FindGameObject<UILabel>("StoreCurrency Value Label");
    }

    public override void ChildStart()
    {
        m_storeCurrencyValue.text = string.Empty + s_gameState.StoreCurrency;
    }

    public override void ChildUpdate()
    {
        base.ChildUpdate();

        if (m_forceUpdate || s_gameState.StoreCurrency != m_lastCurrencyValue)
        {
            m_forceUpdate = false;
            m_lastCurrencyValue = s_gameState.StoreCurrency;
            m_storeCurrencyValue.text = string.Empty + s_gameState.StoreCurrency;
        }
    }

}
