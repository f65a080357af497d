/*
 * Exercises the gold store popup. OpenStore taps the store button and gives it a second to open,
 * Item finds a StoreItem by m_itemIndex, BuyItem clicks that item's Buy button, and Dialog returns
 * the first DialogController under the UI root. The tests cover gold-priced profit and timed
 * multipliers, their confirm and refusal dialogs, real-money gold packs through UnityPurchasing,
 * and subscriptions rebuilt from receipts on restart.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : EngineTest
{
    static ProgressGameBase.State State { get { return ProgressGameBase.s_gameState; } }

    static void OpenStore()
    {
        Tap("Button Store");
        EngineLoop.Run(1f);
    }

    static StoreItem Item(int index)
    {
        // Array.Find returns null when no item has that index, and BuyItem would then throw.
        return Array.Find(Find("popup_storeNew").GetComponentsInChildren<StoreItem>(), item => item.m_itemIndex == index);
    }

    static void BuyItem(int index)
    {
        GameUtils.JALDALIXUtil.FindGameObject(Item(index).gameObject, "Button Buy").SendMessage("OnClick");
    }

    static DialogController Dialog()
    {
        return Find("UI Root").GetComponentInChildren<DialogController>();
    }

    [Fact]
    public void ProfitMultiplierIsBoughtWithGoldAfterConfirmation()
    {
        StartGame();
        double profit = State.m_progressControllerState["0"].m_profitPerSec;
        State.StoreCurrency = 100;
        OpenStore();
        BuyItem(2);
        DialogController confirm = Dialog();
        Assert.IsType<StoreDialogController>(confirm);
        // Item 2 is charged only after confirmation. The bonus rises from 1 to 4, so the 3x is
        // added to the existing bonus, and profit is four times its starting value.
        Assert.Equal("Get an 3x Profit Multiplier", confirm.m_messageLabel.text);
        Assert.Equal(100, State.StoreCurrency);

        confirm.m_okButton.gameObject.SendMessage("OnClick");
        Assert.Equal(50, State.StoreCurrency);
        Assert.Equal(4, State.m_purchasedProfitBonus);
        Assert.Equal(4 * profit, State.m_progressControllerState["0"].m_profitPerSec, 6);
        EngineLoop.Run(2f);
        // Two seconds later the confirmation object has been destroyed, which Unity's null
        // comparison detects.
        Assert.True(confirm == null);
        Assert.Equal("4", Find("Label profitMultiplyerValue").GetComponent<UILabel>().text);
    }

    [Fact]
    public void WithTooLittleGoldTheStoreOffersGoldPacks()
    {
        StartGame();
        State.StoreCurrency = 10;
        OpenStore();
        BuyItem(2);
        DialogController dialog = Dialog();
        Assert.Equal("NOT ENOUGH GOLD, WOULD YOU LIKE TO BUY SOME MORE?", dialog.m_messageLabel.text);
        // OK on the not-enough-gold dialog closes it without charging gold or granting the bonus.
        dialog.m_okButton.gameObject.SendMessage("OnClick");
        EngineLoop.RunFrame();
        Assert.True(dialog == null);
        Assert.Equal(10, State.StoreCurrency);
        Assert.Equal(1, State.m_purchasedProfitBonus);

        State.StoreCurrency = 100;
        // A bonus of 1e51 makes the store refuse with a maxed-out message, and the gold is kept.
        State.m_purchasedProfitBonus = 1e51;
        BuyItem(2);
        Assert.Equal("BONUS PURCHASES MAXED OUT", Dialog().m_messageLabel.text);
        Assert.Equal(100, State.StoreCurrency);
    }

    [Fact]
    public void TimedMultiplierLastsItsHoursAndSurvivesASave()
    {
        StartGame();
        double profit = State.m_progressControllerState["0"].m_profitPerSec;
        State.StoreCurrency = 100;
        OpenStore();
        BuyItem(1);
        Dialog().m_okButton.gameObject.SendMessage("OnClick");
        Assert.Equal(90, State.StoreCurrency);
        // Item 1 costs 10 gold and adds a temporary bonus to m_tempBonuses that expires 4 hours
        // out. The 3.99 lower bound allows for the time since purchase.
        Assert.InRange((State.m_tempBonuses[0].m_expires - DateTime.Now).TotalHours, 3.99, 4);
        Assert.Equal(2 * profit, State.m_progressControllerState["0"].m_profitPerSec, 6);

        ProgressGameBase.SaveGame();
        Restart();
        // The doubled profit survives a save and restart, so temporary bonuses are stored with the
        // game.
        Assert.Equal(2 * profit, State.m_progressControllerState["0"].m_profitPerSec, 6);

        // The profit bonus is re-armed to end in 0.3 seconds, and a 2x speed bonus halves the
        // cycle from 1 to 0.5 seconds. After 0.6 seconds both have expired and been removed, which
        // restores profit and cycle.
        ProgressGameBase.SetupTempBonusAndTimer(State.m_tempBonuses[0].m_id, 2, false, DateTime.Now.AddSeconds(0.3));
        ProgressGameBase.SetupTempBonusAndTimer("speed", 2, true, DateTime.Now.AddSeconds(0.3));
        Assert.Equal(0.5, State.m_progressControllerState["0"].CycleSeconds(), 6);
        EngineLoop.Run(0.6f);
        Assert.Empty(State.m_tempBonuses);
        Assert.Equal(profit, State.m_progressControllerState["0"].m_profitPerSec, 6);
        Assert.Equal(1, State.m_progressControllerState["0"].CycleSeconds(), 6);
    }

    [Fact]
    public void OnlyAPaidPurchaseGrantsItsGold()
    {
        StartGame();
        // Item 5 completes and grants 100 gold once "gold_100" is marked paid, while item 6 ends
        // as canceled and grants nothing.
        UnityPurchasing.MarkPaid("gold_100");
        OpenStore();
        BuyItem(5);
        EngineLoop.RunFrame();
        Assert.Equal(100, State.StoreCurrency);
        Assert.Equal("Item Purchased!", Dialog().m_messageLabel.text);
        // The first message is dismissed so that Dialog cannot return it for the second purchase.
        Dialog().Dismiss();
        EngineLoop.RunFrame();

        BuyItem(6);
        EngineLoop.RunFrame();
        Assert.Equal(100, State.StoreCurrency);
        Assert.Equal("Purchase Canceled", Dialog().m_messageLabel.text);
    }

    [Fact]
    public void SubscriptionsFollowTheReceipts()
    {
        StartGame();
        // A subscription in the save with no paid receipt is dropped on restart. Once the receipt
        // is marked paid, the next restart restores it with its value of 200, and only that
        // product counts as purchased.
        ProgressGameBase.SetupGoldSubscription(State, "gold_subscription", 200);
        ProgressGameBase.SaveGame();
        Restart();
        Assert.Empty(State.m_goldSubscriptions);

        UnityPurchasing.MarkPaid("gold_subscription");
        Restart();
        Assert.Equal(200, State.m_goldSubscriptions["gold_subscription"]);
        Assert.Equal(Purchaser.PurchaseStatus.Purchased, Locator.Instance.Locate<Purchaser>().IsPurchased("gold_subscription"));
        Assert.Equal(Purchaser.PurchaseStatus.NotPurchased, Locator.Instance.Locate<Purchaser>().IsPurchased("gold_100"));
    }
}
