/*
 * Drives the store popup: it finds its sections and buttons by child name when linked, and
 * staggers showing and hiding the time, profit, subscription and gold sections through scheduled
 * tasks. StoreItem instances call back into it to scroll to the gold section and to set the
 * displayed profit multiplier, which OnCounterUpdateMultiplier steps during a counter animation.
 * The subscription and gold sections appear, and prices are read, only when the Purchaser from
 * Locator is initialized. OnEnable hides the separate multiplier UI and OnDisable shows it again.
 */
using UnityEngine;
using GameUtils;
using System.Collections.Generic;

public class StoreController
    : ProgressGamePopupBase
{
    public List<EventDelegate> m_onUpdateMultiplierCallbacks = new List<EventDelegate>();

    // public
    public UIButton m_buyGoldButton = null;
    public GameObject m_timeMultipliers = null;
    public GameObject m_profitMultipliers = null;
    public GameObject m_subscription = null;
    public GameObject m_goldStore = null;
    public UIScrollView m_scrollView = null;
    public UITable m_mainTable = null;

    public UITable m_timeItemsTable = null;

    public UITable m_profitItemsTable = null;

    public UITable m_subscriptionItemsTable = null;

    public UIGrid m_goldStoreItemsTable = null;

    public GameObject m_multiplierUI = null;
    public UILabel m_multiplierLabelCopy = null;

    /// <summary>
    /// Subscription items; OnEnable writes each one's price or SOLD! label.
    /// </summary>
    public List<StoreItem> m_scripChildren = new List<StoreItem>();

    /// <summary>
    /// Gold items whose cost labels are filled from Purchaser price strings once, on the first open
    /// with an initialized Purchaser.
    /// </summary>
    public List<StoreItem> m_goldChildren = new List<StoreItem>();
    /// <summary>
    /// Particle objects toggled by OnEnable, DeactivateGameObject and OnDisable.
    /// </summary>
    public List<GameObject> m_subscripParticles = new List<GameObject>();

    public Animator[] m_subscripAnimators = null;

    /// <summary>
    /// Local scroll-view position that ChildUpdate eases toward after ScrollToGold.
    /// </summary>
    public Vector3 m_storePosition = Vector3.zero;

    public UIButton m_shopButton = null;

    public ConfiguratorStoreDialogFXCounter m_counterFxConfig = null;

    public UIButton m_restoreButton = null;

    // protected

    // private

    private List<StoreItem> m_timeChildren = new List<StoreItem>();
    private List<StoreItem> m_profitChildren = new List<StoreItem>();

    /// <summary>
    /// Set once the gold price labels are filled, so later opens skip re-reading prices.
    /// </summary>
    private bool m_priceStringsSet;

    /// <summary>
    /// Prefabs cached by InstantiateType, loaded from Resources only while still null.
    /// </summary>
    private Object m_timePrefab = null;

    private Object m_profitPrefab = null;

    private Object m_scripPrefab = null;

    private Object m_goldPrefab = null;

    /// <summary>
    /// Set by ScrollToGold and cleared by ChildUpdate once the view is within 5 units vertically of
    /// m_storePosition.
    /// </summary>
    private bool m_doScrollToStore = false;

    /// <summary>
    /// Multiplier shown in m_multiplierLabelCopy; it can lag behind the real bonus while a counter
    /// animation runs.
    /// </summary>
    private int m_purchasedMultiplierValue = 0;

    /// <summary>
    /// Counts counter updates in the current frame so the bounce sound plays at most once per
    /// frame.
    /// </summary>
    int rate = 0;

    /// <summary>
    /// Applies an item with no currency check: items with ActiveHours above zero become a timed
    /// bonus expiring that many hours from now, otherwise the multiplier is added to the permanent
    /// profit or time bonus. The game is then saved and every progress label refreshed.
    /// </summary>
    public void OnBuy(StoreItem item)
    {
        if(item.ActiveHours > 0)
        {
            SetupTempBonusAndTimer(item.m_uniqueId, item.Multiplier, item.ItemType == ItemModel.ItemType.Time, System.DateTime.Now + System.TimeSpan.FromHours(item.ActiveHours));
			s_gameState.UpdateTempBonus();
        }
         else if(item.ItemType == ItemModel.ItemType.Profit)
        {
            s_gameState.m_purchasedProfitBonus += item.Multiplier;
        }
        else
        {
            s_gameState.PurchasedTimeBonus += item.Multiplier;
        }
        SaveGame(true);
        UpdateProgressControllerLabels("all");
    }

    /// <summary>
    /// Resolves sections, tables, labels and buttons by child name, so these objects must keep
    /// these names. Button handlers are cleared before being added so linking again does not stack
    /// duplicate listeners.
    /// </summary>
    protected override void OnLink()
    {
        base.OnLink();
        Locator.Instance.Register(this);
        GameObject mainScreen = GameObject.Find("MainScreen");
        m_shopButton = gameObject.FindChild("Button Shop").GetComponent<UIButton>();
        m_scrollView = gameObject.FindChild("ScrollView Panel").GetComponent<UIScrollView>();
        m_timeMultipliers = gameObject.FindChild("Time Multipliers");
        m_profitMultipliers = gameObject.FindChild("Profit Multipliers");
        m_subscription = gameObject.FindChild("Gold Subscription");
        m_goldStore = gameObject.FindChild("Gold Store");
        m_mainTable = gameObject.FindChild("Table").GetComponent<UITable>();
        m_profitItemsTable = m_profitMultipliers.FindChild("Item Table").GetComponent<UITable>();
        m_subscriptionItemsTable = m_subscription.FindChild("Item Table").GetComponent<UITable>();
        m_goldStoreItemsTable = m_goldStore.FindChild("Item Table").GetComponent<UIGrid>();
        GameObject ngui = TypeExtensions.GetNGUIRoot();
        m_multiplierUI = ngui.FindChild("MultiplyerUI");
        m_multiplierLabelCopy = gameObject.FindChild("Label profitMultiplyerValue").GetComponent<UILabel>();
        m_counterFxConfig = GetComponent<ConfiguratorStoreDialogFXCounter>();
        m_shopButton.onClick.Clear();
        m_shopButton.onClick.Add(new EventDelegate(this, "ToggleGameObject"));

        m_restoreButton = gameObject.FindChild("Button Restore").GetComponent<UIButton>();
        m_restoreButton.onClick.Clear();
        m_restoreButton.onClick.Add(new EventDelegate(this, "RestorePurchases"));

        // Clears inherited transitions first so only these two animator states are used.
        m_transitionAnims.Clear();
        m_transitionAnims.Add(new TransitionAnimation
        {
            m_type = TransitionAnimation.Type.In,
            m_animator = GetComponent<Animator>(),
            m_animStateName = "popup_store_in"
        });
        m_transitionAnims.Add(new TransitionAnimation
        {
            m_type = TransitionAnimation.Type.Out,
            m_animator = GetComponent<Animator>(),
            m_animStateName = "popup_store_out"
        });
        m_inAnim = "SwipeIn";
        m_outAnim = "SwipeOut";
    }

    /// <summary>
    /// Anchors the bg sprite's left and top to the first child's BG object, its right to the last
    /// child of the first row and its bottom to the last child; e.g. 5 children in 3 columns use
    /// child 2 as corner and child 4 as end. It then wires each child's buy button to that child's
    /// OnBuy.
    /// </summary>
    void SetupBackground(GameObject bg, List<StoreItem> m_children, int columnCount)
    {
        int lastindex = 0;
        for (int i = 0; i < m_children.Count; i += Mathf.Min(m_children.Count - i, columnCount))
        {
            int topRightIndex = 0;
            int cornerRightIndex = Mathf.Min(m_children.Count, columnCount) - 1;
            int endRightIndex = m_children.Count - 1;

            Transform topRight = m_children[topRightIndex].gameObject.FindGameObject("BG", true).transform;
            Transform cornerRight = m_children[cornerRightIndex].gameObject.FindGameObject("BG", true).transform;
            Transform endRight = m_children[endRightIndex].gameObject.FindGameObject("BG", true).transform;

            UISprite sprite = bg.GetComponent<UISprite>();
            sprite.leftAnchor.target = topRight.transform;
            sprite.topAnchor.target = topRight.transform;
            sprite.rightAnchor.target = cornerRight;
            sprite.bottomAnchor.target = endRight;
            sprite.enabled = false;
            sprite.enabled = true;

            lastindex = endRightIndex;
        }
        for(int i = 0; i < m_children.Count; ++i)
        {
            // Uses the first UIButton under each child as its buy button; clearing first keeps a
            // repeat call from adding a second handler.
            UIButton buyButton = m_children[i].gameObject.GetComponentInChildren<UIButton>();
            buyButton.onClick.Clear();
            buyButton.onClick.Add(new EventDelegate(m_children[i].OnBuy));
        }
    }


    /// <summary>
    /// Returns a new instance of the named Resources prefab when prefabName is given; otherwise
    /// clones the cached prefab for the item type, or logs an error and returns null for any other
    /// type.
    /// </summary>
    public GameObject InstantiateType(ItemModel.ItemType type, string prefabName)
    {
        // All four type prefabs are loaded on the first call, even when prefabName is set.
        m_timePrefab = m_timePrefab == null ? Resources.Load("prefab_StoreItem_Time") : m_timePrefab;
        m_profitPrefab = m_profitPrefab == null ? Resources.Load("prefab_StoreItem_ProfitMultiply") : m_profitPrefab;
        m_scripPrefab = m_scripPrefab == null ? Resources.Load("prefab_StoreItem_Subscription") : m_scripPrefab;
        m_goldPrefab = m_goldPrefab == null ? Resources.Load("prefab_StoreItem_Gold") : m_goldPrefab;


        if(!string.IsNullOrEmpty(prefabName))
            return Instantiate(Resources.Load(prefabName)) as GameObject;
        switch (type)
        {
            case ItemModel.ItemType.Time:
                return Instantiate(m_timePrefab) as GameObject;
            case ItemModel.ItemType.Profit:
                return Instantiate(m_profitPrefab) as GameObject;
            case ItemModel.ItemType.Subscription:
                return Instantiate(m_scripPrefab) as GameObject;
            case ItemModel.ItemType.Gold:
                return Instantiate(m_goldPrefab) as GameObject;
            default:
                GameUtils.Log.Error("Unknown Type");
                return null;
        }
    }

    public override void ChildAwake()
    {
        base.ChildAwake();

        if (m_restoreButton != null)
        {
            m_restoreButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every section, then reveals them on a timeline from now: particles at 500 ms, profit
    /// section at 700 ms, subscription prices at 800 ms and gold section at 900 ms. Only the profit
    /// section appears when the Purchaser is not initialized.
    /// </summary>
    public void OnEnable()
    {
        m_profitMultipliers.SetActive(false);
        m_timeMultipliers.SetActive(false);
        m_subscription.SetActive(false);
        m_goldStore.SetActive(false);

        m_mainTable.enabled = true;
        foreach (GameObject obj in m_subscripParticles)
        {
            obj.SetActive(false);
        }

        m_multiplierUI.SetActive(false);
        int ms = 500;

        Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms + 200), null,
            delegate(object data, ITask timer)
            {
                m_profitMultipliers.SetActive(true);

                for (int i = 0; i < m_profitItemsTable.transform.childCount; ++i)
                {
                    m_profitItemsTable.transform.GetChild(i).gameObject.SetActive(true);
                }
            }
        );
        Purchaser purchaser = Locator.Instance.Locate<Purchaser>();
        if (purchaser.IsInitialized())
            {

                Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms + 300), null,
                    delegate(object data, ITask timer)
                    {
                        m_subscription.SetActive(true);
                        Debug.Log("Checking for Subscriptions");
                        foreach (StoreItem item in m_scripChildren)
                        {
                            Debug.Log("ID: " + item.m_def.m_productId);
                            // A subscription reads SOLD! unless the Purchaser reports NotPurchased
                            // and returns a non-empty price; an unpurchased product with no price
                            // also reads SOLD!.
                            string value = "SOLD!";
                            if (Locator.Instance.Locate<Purchaser>().IsPurchased(item.m_def.m_productId) == Purchaser.PurchaseStatus.NotPurchased)
                            {
                                string price = Locator.Instance.Locate<Purchaser>().GetPriceStr(item.m_def.m_productId);
                                value = !string.IsNullOrEmpty(price) ? price : value;
                            }

                            item.gameObject.FindGameObject<UILabel>("Label Value").text = value;
                        }
                    }
                );
                Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms), null,
                    delegate(object data, ITask timer)
                    {
                        foreach (GameObject obj in m_subscripParticles)
                        {
                            obj.SetActive(true);
                        }
                    }
                );
                Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms + 400), null,
                    delegate(object data, ITask timer)
                    {
                        m_goldStore.SetActive(true);
                        // Gold prices are written once per controller; later opens keep the
                        // labels.
                        if (!m_priceStringsSet)
                        {
                            foreach (StoreItem item in m_goldChildren)
                            {
                                string price = purchaser.GetPriceStr(item.m_def.m_productId);
                                item.gameObject.FindGameObject<UILabel>("Label Cost").text = price;
                            }
                            m_priceStringsSet = true;
                        }
                        // Repositions the main table after the last section appears so the layout
                        // covers all visible sections.
                        m_mainTable.Reposition();
                    }
                );
            }

		FirebaseWrapper.LogEvent ("Store_Open");

    }

    /// <summary>
    /// Seeds the displayed multiplier from the profit bonus truncated to int, e.g. 12.7 shows 12,
    /// so counter updates start from the current total.
    /// </summary>
    public override void ActivateGameObject()
    {
        base.ActivateGameObject();
        m_purchasedMultiplierValue = (int)s_gameState.m_purchasedProfitBonus;
        m_multiplierLabelCopy.text = string.Empty + (int)s_gameState.m_purchasedProfitBonus;
    }

    /// <summary>
    /// Plays the outro and hides sections roughly in reverse order of opening: particles at 0 ms,
    /// gold section and main-menu restore at 25 ms, subscriptions at 50 ms, profit at 100 ms, and
    /// the time section and main table at 150 ms.
    /// </summary>
    public override void DeactivateGameObject()
    {
        DoMecanimOutro();
        int ms = 0;
        Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms + 150), null,
            delegate(object data, ITask timer)
            {
                m_timeMultipliers.SetActive(false);
                m_mainTable.enabled = false;
            }
        );
        Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms + 100), null,
            delegate(object data, ITask timer)
            {
                m_profitMultipliers.SetActive(false);
            }
        );
        Purchaser purchaser = Locator.Instance.Locate<Purchaser>();
        if (purchaser.IsInitialized())
        {
            Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms + 50), null,
                delegate(object data, ITask timer)
                {
                    m_subscription.SetActive(false);
                }
            );
            Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms), null,
                    delegate(object data, ITask timer)
                    {
                        foreach (GameObject obj in m_subscripParticles)
                        {
                            obj.SetActive(false);
                        }
                    }
                );
            Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms + 25), null,
                delegate(object data, ITask timer)
                {
                    m_goldStore.SetActive(false);
                }
            );
        }
        Scheduler.ScheduleTask(System.DateTime.Now + System.TimeSpan.FromMilliseconds(ms + 25), null,
                    delegate(object data, ITask timer)
                    {
                        DoEnableMainMenu();
                        DoPostFxOutro();
                        Locator.Instance.Locate<SoundController>().PlaySound("SideMenuExit");
                    }
                );
    }

    /// <summary>
    /// Hides all sections at once, apart from the scheduled hides, and restores the multiplier UI
    /// that OnEnable hid.
    /// </summary>
    public void OnDisable()
    {
        m_profitMultipliers.SetActive(false);
        m_timeMultipliers.SetActive(false);
        m_subscription.SetActive(false);
        m_goldStore.SetActive(false);
        foreach (GameObject obj in m_subscripParticles)
        {
            obj.SetActive(false);
        }
        m_multiplierUI.SetActive(true);
    }

    /// <summary>
    /// Each frame moves the view by 5 × deltaTime of the remaining offset, so it slows near the
    /// target; e.g. 100 units away at deltaTime 0.02 moves 10. Only vertical distance decides when
    /// to stop.
    /// </summary>
    public override void ChildUpdate()
    {
        base.ChildUpdate();

        if (m_doScrollToStore)
        {
            Vector3 delta = m_storePosition - m_scrollView.transform.localPosition;
            m_scrollView.MoveRelative(delta * Time.deltaTime * 5f);

            if (Mathf.Abs(m_scrollView.transform.localPosition.y - m_storePosition.y) < 5f)
            {
                m_doScrollToStore = false;
            }
        }
        // Reset every frame, which limits the bounce sound in OnCounterUpdateMultiplier to once
        // per frame.
        rate = 0;
    }

    public void ScrollToGold()
    {
        m_doScrollToStore = true;
    }

    /// <summary>
    /// Adds a counter step to the displayed value but never past the int-truncated profit bonus;
    /// e.g. shown 10, step 3, bonus 12 gives 12.
    /// </summary>
    public void OnCounterUpdateMultiplier(int value)
    {
        m_purchasedMultiplierValue += value;
        m_purchasedMultiplierValue = m_purchasedMultiplierValue <= (int)s_gameState.m_purchasedProfitBonus ? m_purchasedMultiplierValue : (int)s_gameState.m_purchasedProfitBonus;
        SetCounterMultiplierValue(m_purchasedMultiplierValue);
        if (rate < 1)
        {
            Locator.Instance.Locate<SoundController>().PlaySoundStackable("ProfitMultiplierBounce");
        }
        rate++;
    }

    public void SetCounterMultiplierValue(int value)
    {
        m_purchasedMultiplierValue = value;
        m_multiplierLabelCopy.text = string.Empty + value;
    }
    /// <summary>
    /// Delegates restoring to the located Purchaser; wired to the restore button in OnLink.
    /// </summary>
    public void RestorePurchases()
    {
        Locator.Instance.Locate<Purchaser>().RestorePurchases();
    }

    private void SetParticleState(UIButton profitButton, bool active)
    {
        profitButton.gameObject.FindChild("Active").SetActive(active);
        profitButton.gameObject.FindChild("Deactivated").SetActive(!active);
    }
}
