/*
 * Represents one store entry built from a row of asset data. Profit and time items are paid with
 * in-game store currency through a confirmation dialog that animates the multiplier counter on
 * StoreController, while any other type is passed to the Purchaser as a product. Its properties
 * read and write the underlying ItemModel.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using GameUtils;
using Firebase.Analytics;
using System.Collections;

public class StoreItem
    : ProgressGameBase
{
    // public
    public AssetStoreData m_storeAsset;
    public int m_itemIndex;
    public string m_uniqueId;


    public ItemModel m_def;

    public Purchaser m_purchaser;

    public StoreController m_storeController = null;

    public ConfiguratorStoreDialogFXCounter m_counterFxConfig = null;

    // protected

    // private

    public void Init(AssetStoreData storeData, int itemIndex, StoreController storeController, ConfiguratorStoreDialogFXCounter counterFxConfig)
    {
        m_storeController = storeController;
        m_storeAsset = storeData;
        m_itemIndex = itemIndex;
        m_def = m_storeAsset.AssetData[itemIndex];
        // Joins type, cost, multiplier, hours and product id with underscores, e.g.
        // Profit_100_2_0_ then the product id; it is not recomputed if properties change later.
        m_uniqueId = string.Empty + ItemType + "_" + Cost + "_" + Multiplier + "_" + ActiveHours + "_" + m_def.m_productId;
        m_counterFxConfig = counterFxConfig;
    }

    /// <summary>
    /// Re-reads the definition from m_storeAsset, so the asset and index must already be set when
    /// the component wakes.
    /// </summary>
    public void Awake()
    {
        m_def = m_storeAsset.AssetData[m_itemIndex];
    }

    public void OnBuy()
    {
        if (m_def.m_type == ItemModel.ItemType.Profit || m_def.m_type == ItemModel.ItemType.Time)
        {
            DoBuyItem(Cost);
            string rankPrefix;
            Metrics_PlayerRankGroup(out rankPrefix);
            // Spending is logged in a coroutine started on the Scheduler instance.
            Scheduler.Instance().StartCoroutine(LogSpending(Cost, rankPrefix));
        }
        else
        {
            Purchaser purchaser = Locator.Instance.Locate<Purchaser>();
            purchaser.BuyProductID(m_def.m_productId);
        }
    }

    /// <summary>
    /// Logs the spend event with the item cost as currency parameter, plus a rank-prefixed event
    /// when a prefix exists, then yields once.
    /// </summary>
    IEnumerator LogSpending(double cost, string rankPrefix)
    {
        FirebaseWrapper.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, new Parameter(FirebaseAnalytics.ParameterCurrency, Cost));
        if (!string.IsNullOrEmpty(rankPrefix))
            FirebaseWrapper.LogEvent(rankPrefix + FirebaseAnalytics.EventSpendVirtualCurrency);
        yield return 0;
    }

    void DoBuyItem(int cost)
    {
        // Profit purchases stop once the bonus exceeds 10^50, its log10 being above 50, and a
        // maxed-out dialog is shown instead.
        if (ItemType == ItemModel.ItemType.Profit && System.Math.Log10(s_gameState.m_purchasedProfitBonus) > 50d)
        {
            DialogController.ShowDialog1Btn("BONUS PURCHASES MAXED OUT", "OK", null, null, 7f);
            return;
        }
        if (cost <= s_gameState.StoreCurrency)
        {
            // Only profit items open the confirmation; the dialog index is the item index and the
            // counter counts up to the multiplier truncated to int.
            if (m_def.m_type == ItemModel.ItemType.Profit)
            {
                StoreDialogController.ShowMultiplierConfirmation(GetComponent<CounterFX>(), (int)Multiplier, m_itemIndex, "Get an " + Multiplier + "x Profit Multiplier", string.Empty + Cost,
                    delegate(DialogController.Choice choice, DialogController controller)
                    {
                        if (choice == DialogController.Choice.Ok)
                        {
                            // Currency is deducted only when the player confirms; hours above zero
                            // make the bonus temporary, expiring that many hours from now.
                            s_gameState.StoreCurrency -= cost;
							if (ActiveHours > 0)
							{
                                SetupTempBonusAndTimer(m_uniqueId, Multiplier, ItemType == ItemModel.ItemType.Time, System.DateTime.Now + System.TimeSpan.FromHours(ActiveHours));
                                s_gameState.UpdateTempBonus();
                            }
							else if (ItemType == ItemModel.ItemType.Profit)
							{
								s_gameState.m_purchasedProfitBonus += Multiplier;
							}
							else
							{
								s_gameState.PurchasedTimeBonus += Multiplier;
							}
							UpdateProgressControllerLabels("all");
                            Locator.Instance.Locate<SoundController>().PlaySound("BuyStoreItem");
						}
                    },
                    null,
                    delegate()
                    {
                        // When the counter deactivates, the displayed value is set to the full
                        // profit bonus even if counter steps stopped short.
                        m_storeController.SetCounterMultiplierValue((int)s_gameState.m_purchasedProfitBonus);
                    }
                );
            }
        }
        else
        {
            // Choosing the OK option scrolls the store to the gold section.
            DialogController.ShowDialog("NOT ENOUGH GOLD, WOULD YOU LIKE TO BUY SOME MORE?", "YES PLEASE!", "NO THANKS!",
                delegate(DialogController.Choice choice, DialogController controller)
                {
                    if (choice == DialogController.Choice.Ok)
                    {
                        m_storeController.ScrollToGold();
                    }
                },
                null, 7f
            );
        }
    }

    #region data


    /// <summary>
    /// These setters write straight into m_def.
    /// </summary>
    public ItemModel.ItemType ItemType
    {
        get
        {
            return m_def.m_type;
        }
        set { m_def.m_type = value; }
    }
    public int Cost
    {
        get
        {
            return m_def.m_cost;
        }
        set { m_def.m_cost = value; }
    }
    public double Multiplier
    {
        get
        {
            return m_def.m_multiplier;
        }
        set { m_def.m_multiplier = value; }
    }

    public int ActiveHours
    {
        get
        {
            return m_def.m_hours;
        }
        set { m_def.m_hours = value; }
    }

    #endregion
}
