using UnityEngine;

/// <summary> The funds on the main screen ("Label Funds" and "Label Funds Denomination"), on a panel of its own. </summary>
public class CurrencyDisplay : MonoBehaviour
{
    private UILabel m_funds;
    private UILabel m_denomination;

    void Awake()
    {
        Locator.Instance.Register(this);
        m_funds = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Funds");
        m_denomination = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Funds Denomination");
    }

    void Update()
    {
        double funds = ProgressGameBase.s_gameState.Funds;
        m_funds.text = Currency.FormatCurrency(funds);
        m_denomination.text = Currency.GetDenomination(funds);
    }
}
