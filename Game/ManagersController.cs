/*
 * Sets up the managers popup: OnLink finds its upgrade data and grid, swaps in the miners in and
 * out animations and registers the popup; each enable fills the grid from the data, and claiming
 * investors empties it.
 */
using UnityEngine;

/// <summary> The managers popup: hiring a mine's manager makes the mine start its work cycles by itself. </summary>
public class ManagersController : ProgressGamePopupBase
{
    public AssetUpgrades m_managersData;
    public UIGrid m_managersGrid;

    /// <summary>
    /// FillInList gets this by ref and may change it; it goes back to 0 with the emptied grid, so
    /// the next fill starts again from the first entry.
    /// </summary>
    private int m_lastManagerAdded = 0;

    protected override void OnLink()
    {
        base.OnLink();
        m_managersData = GetManagerAsset();
        m_managersGrid = GetComponentInChildren<UIGrid>();
        m_transitionAnims.Clear();
        m_transitionAnims.Add(new TransitionAnimation { m_type = TransitionAnimation.Type.In, m_animator = GetComponent<Animator>(), m_animStateName = "popup_miners_in" });
        m_transitionAnims.Add(new TransitionAnimation { m_type = TransitionAnimation.Type.Out, m_animator = GetComponent<Animator>(), m_animStateName = "popup_miners_out" });
        Locator.Instance.Register(this);
    }

    void OnEnable()
    {
        FillInList(m_managersData.AssetData.Count, m_managersData, ref m_lastManagerAdded, m_managersGrid, Resources.Load("prefab_UpgradeItem"), UpgradeCurrency.Cash, UpgradeType.Upgrade);
    }

    protected override void OnClaimInvestors()
    {
        m_managersGrid.gameObject.DetachChildrenAndDestroy();
        m_lastManagerAdded = 0;
    }
}
