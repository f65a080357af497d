/*
 * Binds one upgrade row: Setup fills its labels, keeps the cost, currency and type, and wires the
 * buy button. A click runs OnBuy, which pays from funds or investors, applies and records the
 * upgrade, then removes the row from its grid.
 */
using UnityEngine;

/// <summary> One row of an upgrades list ("prefab_UpgradeItem"): its buy button buys the upgrade when the currency allows. </summary>
public class UpgradeItem : MonoBehaviour
{
    public UIButton m_buyButton;
    public double m_cost;
    public int m_indexID;
    public UpgradeModel m_upgradeData;

    private ProgressGameBase.UpgradeCurrency m_currency;
    private ProgressGameBase.UpgradeType m_type;

    public void Setup(UpgradeModel upgrade, int index, ProgressGameBase.UpgradeCurrency currency, ProgressGameBase.UpgradeType type)
    {
        m_upgradeData = upgrade;
        m_indexID = index;
        // The cost is fixed at setup; for example, m_costBase 2.5 with m_costExp 3 gives 2500.
        m_cost = upgrade.GetCost();
        m_currency = currency;
        m_type = type;
        gameObject.FindChildComponent<UILabel>("Label Upgrade Title").text = upgrade.m_title;
        gameObject.FindChildComponent<UILabel>("Label Upgrade Cost").text = currency == ProgressGameBase.UpgradeCurrency.Cash ? Currency.FormatCurrency(m_cost) : Currency.Value(m_cost, false);
        gameObject.FindChildComponent<UILabel>("Label Upgrade Denomination").text = Currency.GetDenomination(m_cost);
        m_buyButton = gameObject.FindChildComponent<UIButton>("Button Buy");
        // Run Setup once per row: each call adds one more OnBuy handler to the button.
        m_buyButton.onClick.Add(new EventDelegate(this, "OnBuy"));
    }

    public ProgressGameBase.UpgradeType GetUpgradeType()
    {
        return m_type;
    }

    public void OnBuy()
    {
        ProgressGameBase.State state = ProgressGameBase.s_gameState;
        // A balance equal to the cost is enough: with 100 funds and a cost of 100 the purchase
        // goes through and leaves 0.
        if (m_currency == ProgressGameBase.UpgradeCurrency.Cash ? state.Funds < m_cost : state.Investors < m_cost)
        {
            return;
        }
        if (m_currency == ProgressGameBase.UpgradeCurrency.Cash)
        {
            state.Funds -= m_cost;
        }
        else
        {
            state.Investors -= m_cost;
        }
        ProgressGameBase.ApplyUpgrade(m_upgradeData);
        // Recording the upgrade as unlocked is what makes UpgradeMonitor skip it in later totals.
        state.SetIsUpgradeUnlocked(m_upgradeData.m_type, m_upgradeData.m_uniqueId, true);
        Locator.Instance.Locate<SoundController>().PlaySound("BuyUpgrade");
        OnHideObject();
    }

    /// <summary> Takes the bought row out of its list. </summary>
    public void OnHideObject()
    {
        UIGrid grid = GetComponentInParent<UIGrid>();
        // Destroy only takes effect at the end of the frame, so the row is deactivated first and
        // the grid repositions with it already hidden.
        gameObject.SetActive(false);
        if (grid != null)
        {
            grid.Reposition();
        }
        Destroy(gameObject);
    }
}
