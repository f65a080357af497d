/*
 * Runs the upgrades popup, which has a Cash tab and an Investors tab. Each tab has a grid of
 * upgrade items, filled in batches by ProgressGameBase.FillInList, plus one shared button that
 * buys every affordable upgrade at once. OnLink finds the scroll views, grids, labels and button
 * by name and registers the persistence callbacks. ChangeToList switches tabs. Twice a second
 * ChildUpdate re-reads which tab is visible and reconfigures the shared button for that tab's
 * currency. A cloud restore or an investor claim tears down the cash grid and rebuilds it from the
 * first upgrade.
 */
using System.Linq;
using GameUtils;
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// UpgradesController is attached to the gameEngine prefab containing code to track and manage all upgrades within the game
/// It contains UI elements to display all the purchasable upgrades within the game
/// </summary>
public class UpgradesController : ProgressGamePopupBase
{
    //elements in the grid are the upgrade buttons for all of the upgrades
    //this is a list of all of the upgrades that are displayed in the window
    //so that when they get updated, then get moved to the right place in the popup list
    public UIGrid m_upgradesGrid;
    public UIScrollView m_upgradesScrollView;
    //special upgrades gameobjects

    public UIGrid m_investorUpgradesGrid;
    public UIScrollView m_investorsScrollView;

    /// <summary>
    /// Both assets are replaced in OnLink by the ones ProgressGameBase returns, so values set in
    /// the inspector are overwritten.
    /// </summary>
    public AssetUpgrades m_upgradeData;
    public AssetUpgrades m_investorUpgradesData;

    public GameObject m_upgradesTitleContainer;
    public GameObject m_investorUpgradesTitleContainer;
    public GameObject m_goldUpgradesTitleContainer;

    public UIDragScrollView m_bgScrollView;

    public UIButton m_ezUpgradeButton;
    public UILabel m_ezUpgradeCost;
    public UILabel m_ezUpgradeCostDenom;

    /// <summary>
    /// Passed to FillInList as the length argument on every fill of either grid.
    /// </summary>
    public int m_listLength = 15;

    /// <summary>
    /// Cursors that FillInList advances through its ref parameter, so each fill continues from
    /// where the last one stopped; they are reset to 0 whenever the grid is rebuilt.
    /// </summary>
    private int m_lastUpgradeAdded = 0;
    private int m_lastInvestorUpgradeAdded = 0;
    private int m_frame = 0;    // for debug

    /// <summary>
    /// Currency of the last ConfigureEZUpgradeButton call, which OnEzUpgrade reuses.
    /// </summary>
    private ProgressGameBase.UpgradeCurrency m_upgCurrency;

    /// <summary>
    /// Time of the last throttled button refresh in ChildUpdate.
    /// </summary>
    private DateTime m_last = DateTime.Now;
    private UnityEngine.Object m_upgradePrefab;

    /// <summary>
    /// Sort key for the cash grid. It is installed only in OnAwakeLoadComplete. Children without an
    /// UpgradeItem, such as title containers, get -1 and so sort first. EasyUpgrade items get 0.
    /// Every other item gets cost plus group id, so cost 1000 with group 2 gives 1002.
    /// </summary>
    private int Compare(Transform x, Transform y)
    {
        double[] values = new double[2];

        UpgradeItem[] ui = {
            (x.gameObject).GetComponent<UpgradeItem>(),
            (y.gameObject).GetComponent<UpgradeItem>()
        };

        for (int i = 0; i < 2; i++)
        {
            if (ui[i] == null)
                values[i] = -1;
            else
                if (ui[i].GetUpgradeType() != ProgressGameBase.UpgradeType.EasyUpgrade)
                values[i] = ui[i].m_cost + ui[i].m_upgradeData.m_groupId;
                else
                values[i] = 0;
        }
        return (values[0].CompareTo(values[1]));
    }
	public override void ChildAwake ()
	{
        // Loads the item prefab before the base awake runs; the fill methods also load it lazily
        // if it is still null.
        m_upgradePrefab = Resources.Load("prefab_UpgradeItem");
        base.ChildAwake();
	}

    public void OnEnable()
    {
        // Caches the total cost of the affordable cash upgrades before the list is built.
        ProgressGameBase.s_lastUpgradeCost = UpgradeMonitor.GetAffordableUpgradesCost(m_upgradeData, ProgressGameBase.UpgradeCurrency.Cash);
        // The background drag area must point at the scroll view of the visible tab, and the popup
        // always opens on the Cash tab.
        m_bgScrollView.scrollView = m_upgradesScrollView;
        FillInUpgradesList();
        m_upgradesScrollView.ResetPosition();
        ConfigureEZUpgradeButton(ProgressGameBase.UpgradeCurrency.Cash);
        FirebaseWrapper.LogEvent("Upgrades_Open");
    }

    [ContextMenu("Test Scienmetic")]
    public void TestScienmetic()
    {
        string message = string.Empty;
        // Fills message by reference and then logs it; this is reachable only from the inspector
        // context menu.
        Scienmetic.Test(ref message);
        Debug.Log(message);
    }

	protected override void OnLink ()
	{
		base.OnLink ();

		m_upgradeData = ProgressGameBase.GetUpgradesAsset();
        m_investorUpgradesData = ProgressGameBase.GetInvestorAsset();
    
        // The scroll views have to be found before the grids, because the grids are looked up
        // among their children.
        m_upgradesScrollView = JALDALIXUtil.FindGameObject<UIScrollView>(gameObject, "ScrollView Cash Upgrades");
        m_investorsScrollView = JALDALIXUtil.FindGameObject<UIScrollView>(gameObject, "ScrollView Investor Upgrades");

        m_ezUpgradeButton = JALDALIXUtil.FindGameObject<UIButton>(gameObject, "Button Upgrade Buy");
        m_ezUpgradeCost = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Upgrade Cost");
        m_ezUpgradeCostDenom = JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Upgrade Denomination");

        m_upgradesGrid = m_upgradesScrollView.GetComponentInChildren<UIGrid>();
        m_investorUpgradesGrid = m_investorsScrollView.GetComponentInChildren<UIGrid>();
        
        m_bgScrollView = JALDALIXUtil.FindGameObject<UIDragScrollView>(gameObject, "BG");

        //Local Copies of containers of the "gold" items
        m_upgradesTitleContainer = m_upgradesGrid.gameObject.FindChild("Container");
        m_investorUpgradesTitleContainer = m_investorUpgradesGrid.gameObject.FindChild("Container");

        // Override Transition Anims
        m_transitionAnims.Clear();
        m_transitionAnims.Add(new TransitionAnimation
        {
            m_type = TransitionAnimation.Type.In,
            m_animator = GetComponent<Animator>(),
            m_animStateName = "popup_upgrades_in"
            
        });

        m_transitionAnims.Add(new TransitionAnimation
        {
            m_type = TransitionAnimation.Type.Out,
            m_animator = GetComponent<Animator>(),
            m_animStateName = "popup_upgrades_out"
        });

        m_inAnim = "SwipeIn";
        m_outAnim = "SwipeOut";

        //inject
        Locator.Instance.Register(this);
		// Delays installing the custom sort until the local state is loaded, and rebuilds the list
		// after a cloud restore.
		PersistenceController.Instance.AddOnRestoredCallback( OnAwakeLoadComplete ); // when we have awake loaded the local game state (PersistenceController)
		PersistenceController.Instance.AddOnCloudRestoredCallback( OnCloudRestored );
	}
	
	public override void ActivateGameObject() 
	{
        base.ActivateGameObject();
        RefreshEZUpgradeButton();
    }
	
	public override void DeactivateGameObject() 
	{
        base.DeactivateGameObject();
        SignleBonusDisplayCheck();
	}

	public override void ChildUpdate ()
	{
        // Without this throttle the button would be reconfigured, and its click handler replaced,
        // on every frame.
        if ((DateTime.Now - m_last).TotalSeconds > 0.5)            // update the ez upgrade button 2x/second to switch between Cash and Investor
        {
            m_last = DateTime.Now;
            RefreshEZUpgradeButton();
        }
    }

    /// <summary>
    /// Shows the button only if easy upgrades are unlocked. It is clickable only when the
    /// affordable cost is above zero and the player holds at least that much of the chosen
    /// currency. Cash costs use FormatCurrency, while Investors costs use Value.
    /// </summary>
    public void ConfigureEZUpgradeButton(ProgressGameBase.UpgradeCurrency currency, bool configureButton = true)
    {
        m_upgCurrency = currency;

        bool enabled = ProgressGameBase.s_gameState.EasyUpgradesUnlocked;      // is the feature unlocked?

        AssetUpgrades upg = (currency == ProgressGameBase.UpgradeCurrency.Cash) ? m_upgradeData : m_investorUpgradesData;
        double affordable_cost = UpgradeMonitor.GetAffordableUpgradesCost(upg, currency);

        if (currency == ProgressGameBase.UpgradeCurrency.Cash)
        {
            m_ezUpgradeButton.gameObject.SetActive(enabled);
            m_ezUpgradeButton.isEnabled = enabled && ProgressGameBase.s_gameState.Funds >= affordable_cost && affordable_cost > 0;
            m_ezUpgradeCost.text = Currency.FormatCurrency(affordable_cost);
        }
        else
        {
            m_ezUpgradeButton.gameObject.SetActive(enabled);
            m_ezUpgradeButton.isEnabled = enabled && ProgressGameBase.s_gameState.Investors >= affordable_cost && affordable_cost > 0;
            m_ezUpgradeCost.text = Currency.Value(affordable_cost);
        }

        m_ezUpgradeCostDenom.text = Currency.GetDenomination(affordable_cost);

        // Only a configuring call replaces the click handler. The handler itself passes false, so
        // it refreshes the labels without clearing the handler list it is running from.
        if (configureButton)
        {
            m_ezUpgradeButton.onClick.Clear();
            m_ezUpgradeButton.onClick.Add(new EventDelegate(delegate() { BuyAllAffordableUpgrades(currency); ConfigureEZUpgradeButton(currency, false); }));
        }
    }

    /// <summary>
    /// Uses the currency stored by the most recent configure call.
    /// </summary>
    public void OnEzUpgrade()
    {
        BuyAllAffordableUpgrades(m_upgCurrency);
        ConfigureEZUpgradeButton(m_upgCurrency, false);
    }
    
	public void FillInUpgradesList()
	{
        if (m_upgradePrefab == null)
            m_upgradePrefab = Resources.Load("prefab_UpgradeItem");

        // Appends the next batch from m_upgradeData and returns only the newly added items.
        List<UpgradeItem> added = ProgressGameBase.FillInList(m_listLength, m_upgradeData, ref m_lastUpgradeAdded, m_upgradesGrid, m_upgradePrefab, ProgressGameBase.UpgradeCurrency.Cash, ProgressGameBase.UpgradeType.Upgrade);
        m_frame = 0;        

        foreach(UpgradeItem ui in added)
        {
            // Adds the refresh hook only if the item does not already have one, so an item is
            // never hooked twice.
            if (ui.m_buyButton.onClick.Find( ed => ed.methodName == "RefreshEZUpgradeButton" ) == null)
                ui.m_buyButton.onClick.Add(new EventDelegate(this, "RefreshEZUpgradeButton"));       // refresh the ez upgrade button
        }
	}

    public void FillInInvestorUpgradesList()
    {
        if (m_upgradePrefab == null)
            m_upgradePrefab = Resources.Load("prefab_UpgradeItem");

        List<UpgradeItem> added = ProgressGameBase.FillInList(m_listLength, m_investorUpgradesData, ref m_lastInvestorUpgradeAdded, m_investorUpgradesGrid, m_upgradePrefab, ProgressGameBase.UpgradeCurrency.Investors, ProgressGameBase.UpgradeType.Upgrade);

        foreach (UpgradeItem ui in added)
        {
            if (ui.m_buyButton.onClick.Find(ed => ed.methodName == "RefreshEZUpgradeButton") == null)
                ui.m_buyButton.onClick.Add(new EventDelegate(this, "RefreshEZUpgradeButton"));
        }
    }

    /// <summary>
    /// The Cash scroll view being active decides the currency; any other state counts as Investors.
    /// </summary>
    public void RefreshEZUpgradeButton()
    {
        if (m_upgradesScrollView.isActiveAndEnabled)
            ConfigureEZUpgradeButton(ProgressGameBase.UpgradeCurrency.Cash);
        else
            ConfigureEZUpgradeButton(ProgressGameBase.UpgradeCurrency.Investors);
    }

    /// <summary>
    /// Hides the grid's parent when value is false. A grid that matches neither tab is only shown,
    /// with the click sound.
    /// </summary>
    public void ChangeToList(bool value, UIGrid grid)
    {
        if (value)
        {
            Locator.Instance.Locate<SoundController>().PlaySound("UpgradeTabClick");
            grid.transform.parent.gameObject.SetActive(true);         // make it visible

            if (grid == m_upgradesGrid)
            {
                m_bgScrollView.scrollView = m_upgradesScrollView;
                FillInUpgradesList();
                m_upgradesScrollView.ResetPosition();
                ConfigureEZUpgradeButton(ProgressGameBase.UpgradeCurrency.Cash);
            }
            else if (grid == m_investorUpgradesGrid)
            {
                m_bgScrollView.scrollView = m_investorsScrollView;
                FillInInvestorUpgradesList();
                m_investorsScrollView.ResetPosition();
                ConfigureEZUpgradeButton(ProgressGameBase.UpgradeCurrency.Investors);
            }
        }
        else
            grid.transform.parent.gameObject.SetActive(false);       // make it invisible
    }

    /// <summary>
    /// Walks the asset's upgrades in order and skips ones already unlocked. It stops at the first
    /// upgrade that would push the running total past the player's balance, so later cheaper ones
    /// are not bought. With a balance of 100 and costs 30, 50, 40, the first two are bought for 80
    /// and the walk stops at 120.
    /// </summary>
    public void BuyAllAffordableUpgrades(ProgressGameBase.UpgradeCurrency type)
    {
        double currency = (type == ProgressGameBase.UpgradeCurrency.Cash) ? ProgressGameBase.s_gameState.Funds : ProgressGameBase.s_gameState.Investors; // how much currency the player has
        double funds_required = 0;
        List<UpgradeItem> activate = new List<UpgradeItem>();       // these are the upgrade buttons that should be removed from the UI for being unlocked

        List<UpgradeItem> upgrades_in_list;
        List<UpgradeModel> upgrades_to_evaluate;


        if (type == ProgressGameBase.UpgradeCurrency.Cash)
        {
            upgrades_in_list = new List<UpgradeItem>(m_upgradesGrid.GetComponentsInChildren<UpgradeItem>());
            upgrades_to_evaluate = m_upgradeData.AssetData;
        }
        else
        {
            upgrades_in_list = new List<UpgradeItem>(m_investorUpgradesGrid.GetComponentsInChildren<UpgradeItem>());
            upgrades_to_evaluate = m_investorUpgradesData.AssetData;
        }

        for (int i = 0, l = upgrades_to_evaluate.Count; i < l; ++i)
        {
            if (!ProgressGameBase.s_gameState.GetIsUpgradeUnlocked(upgrades_to_evaluate[i].m_type, upgrades_to_evaluate[i].m_uniqueId))
            {
                // Cost is base times ten to the exponent, so base 2.5 with exponent 3 gives 2500.
                double cost = upgrades_to_evaluate[i].m_costBase * Math.Pow(10, upgrades_to_evaluate[i].m_costExp);
            
                if ((funds_required + cost) > currency)
                    break;

                ApplyBonus(upgrades_to_evaluate[i].m_id, upgrades_to_evaluate[i].m_bonusType, upgrades_to_evaluate[i].m_bonusMult);
                //find and save the item found at this location in the list of upgrades
                UpgradeItem found = upgrades_in_list.Find(ui => ui.m_indexID == i);
                if(found!=null)
                    activate.Add(found);

                ProgressGameBase.s_gameState.SetIsUpgradeUnlocked(upgrades_to_evaluate[i].m_type, upgrades_to_evaluate[i].m_uniqueId, true);
                funds_required += cost;
            }
        }

        // Items are hidden only after the loop, so the search list stays complete while the loop
        // runs.
        foreach (UpgradeItem u in activate)
            u.OnHideObject();                       // hide all of the remaining items in the upgrades


        // The whole total is deducted once, after the loop.
        if (type == ProgressGameBase.UpgradeCurrency.Cash)
            ProgressGameBase.s_gameState.Funds -= funds_required;       // deduct the cost from the player's Funds
        else
            ProgressGameBase.s_gameState.Investors -= funds_required;       // deduct the cost from the player's Investors
        
        // The sound plays even when nothing was bought.
        Locator.Instance.Locate<SoundController>().PlaySoundStackable("BuyUpgradeAll");
    }

    /// <summary>
    /// Cost bonuses are given as percentages and converted, so 25 becomes 0.25; bonus types not
    /// listed here are ignored.
    /// </summary>
    private void ApplyBonus(string id, UpgradeModel.BonusType type, double bonus)
    {
        if (type == UpgradeModel.BonusType.Profit)
            ProgressGameBase.ApplyProgressControllerProfitBonus(id, bonus);
        else if (type == UpgradeModel.BonusType.Time)
            ProgressGameBase.ApplyProgressControllerTimeBonus(id, bonus);
        else if (type == UpgradeModel.BonusType.Cost)
            ProgressGameBase.ApplyProgressControllerCostBonus(id, bonus/100);
        else if (type == UpgradeModel.BonusType.Add)
            ProgressGameBase.ApplyProgressControllerAddBonus(id, bonus);
    }

	public void OnAwakeLoadComplete()
	{
        m_upgradesGrid.onCustomSort = Compare;
	}

	public void OnCloudRestored()
	{
		List<GameObject> exceptionList = new List<GameObject>();
		exceptionList.Add(m_investorUpgradesTitleContainer);
		exceptionList.Add(m_upgradesTitleContainer);
        exceptionList.Add(m_goldUpgradesTitleContainer);
		// Only the cash grid is cleared, yet both cursors are reset, and only the cash list is
		// refilled here.
		m_upgradesGrid.gameObject.DetachChildrenAndDestroy(exceptionList);
		
		m_lastUpgradeAdded = 0;
		m_lastInvestorUpgradeAdded = 0;

		FillInUpgradesList();
	}

    protected override void OnClaimInvestors()
    {
        List<GameObject> exceptionList = new List<GameObject>();
        exceptionList.Add(m_investorUpgradesTitleContainer);
        exceptionList.Add(m_upgradesTitleContainer);
        exceptionList.Add(m_goldUpgradesTitleContainer);
        m_upgradesGrid.gameObject.DetachChildrenAndDestroy(exceptionList);

        m_lastUpgradeAdded = 0;
        m_lastInvestorUpgradeAdded = 0;

        // The upgrade state is cleared before the refill, so the rebuilt list starts from cursor 0
        // against the cleared state.
        ProgressGameBase.s_gameState.ClearAllUpgrades();

        FillInUpgradesList();
    }

    private void RemoveListChildren(UIGrid grid)
    {
        // The count is read once, and the first child is removed on each pass until that many
        // children are gone.
        for (int i = 0, l = grid.GetChildList().Count; i < l; ++i)
            grid.RemoveChild(grid.GetChild(0));
    }


}
