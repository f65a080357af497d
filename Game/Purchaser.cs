/*
 * Connects the game's store catalogue to Unity IAP and turns completed store transactions into
 * in-game currency and subscriptions. Post-deserialize persistence triggers initialization, which
 * registers every Gold and Subscription item with the store builder and stores a handler per
 * product id. Unity IAP then calls back into OnInitialized, ProcessPurchase and OnPurchaseFailed,
 * which dismiss progress dialogs, validate receipts locally and dispatch to the stored handler.
 * After initialization, subscription flags in the shared game state are re-derived from each
 * product's receipt.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Firebase.Database;
using Firebase;
using Firebase.Auth;
using Firebase.Analytics;

/// <summary>
/// Acts as the Unity IAP store listener; the store controller and extension provider it receives
/// are static, so every instance shares the same initialized store.
/// </summary>
public class Purchaser : ProgressGameBase, IStoreListener
{
	/// <summary>
	/// Store-specific ids are the generic product id plus this suffix, registered for this store
	/// name; a product id "coins" is sent to the store as "coins.googleplay".
	/// </summary>
	private string m_storeSuffix = ".googleplay";
	private string m_storeName = "GooglePlay";

    public delegate void OnInitCompleteDelegate(bool success);
    /// <summary>
    /// Public so callers can add handlers before initialization finishes; each is called with true
    /// from OnInitialized or false from OnInitializeFailed, and the list is never cleared.
    /// </summary>
    public List<OnInitCompleteDelegate> m_onInitCompleteCallbacks = new List<OnInitCompleteDelegate>();


    /// <summary>
    /// Both of these are set only in OnInitialized, and IsInitialized requires both to be non-null.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    /// <summary>
    /// Kept from the configuration builder so ValidateAppleReceipts can read the app receipt later.
    /// </summary>
    private static IAppleConfiguration m_appleConfig;

  

    /// <summary>
    /// StartingNotReady means initialization has started but not completed; NotReady means it never
    /// completed or the receipt check threw.
    /// </summary>
    public enum PurchaseStatus
    {
        Purchased = 0,
        NotPurchased = 1,
        StartingNotReady = 2,
        NotReady = 3
    }

    public AssetStoreData m_storeData;

    public delegate void OnPurchaseDelegate(PurchaseEventArgs args);
    /// <summary>
    /// Keyed by the generic product id, not the store-specific id; filled in InitializePurchasing
    /// and looked up by the purchased product's definition id in ProcessPurchase.
    /// </summary>
    private Dictionary<string, OnPurchaseDelegate> m_onPurchaseCallbacks;

    /// <summary>
    /// Non-null while a user-started purchase is pending; ProcessPurchase and OnPurchaseFailed use
    /// it to tell a purchase from a restore.
    /// </summary>
    private DialogController m_processPurchaseSpinner;
    private DialogController m_restorePurchDialog;
    /// <summary>
    /// Counts RestoreTransactions completions and appears in the restore dialog texts.
    /// </summary>
    private int m_purchasesRestored;


  


    /// <summary>
    /// Set true when initialization starts and false only in OnInitialized; a failed initialization
    /// leaves it true, so IsPurchased keeps returning StartingNotReady.
    /// </summary>
    volatile private bool m_initializing = false;


    /// <summary>
    /// Initialization starts from the post-deserialize callback rather than here, so the store is
    /// set up only after persisted data has been loaded.
    /// </summary>
    protected override void OnLink()
    {
		Locator.Instance.Register(this);
        PersistenceController.Instance.AddOnPostDeserializeCallback(OnDeserialize);
    }

    public void OnDeserialize()
    {
        ChildStart();
    }

    public override void ChildStart()
    {
        InitializePurchasing();

    }

    /// <summary>
    /// A restore dialog still open when this object is activated again is dismissed and forgotten.
    /// </summary>
    override public void ActivateGameObject()
    {
        base.ActivateGameObject();

        if (m_restorePurchDialog != null)
        {
            m_restorePurchDialog.Dismiss();
            m_restorePurchDialog = null;
        }

    }

    /// <summary>
    /// Rebuilt on each ValidateAppleReceipts call; when several receipts share a product id, only
    /// the first one is kept.
    /// </summary>
    private Dictionary<string, AppleInAppPurchaseReceipt> m_appleProdCache = new Dictionary<string, AppleInAppPurchaseReceipt>();
    /// <summary>
    /// Counts how often each exact failure message has been shown, so repeats display a running
    /// total.
    /// </summary>
    private Dictionary<string, int> m_messageCount = new Dictionary<string, int>();


    /// <summary>
    /// Returns at once if the store is already initialized; otherwise it registers products and
    /// handlers and starts the asynchronous Unity IAP setup.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        m_initializing = true;
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        m_appleConfig = builder.Configure<IAppleConfiguration>();

        // A fresh dictionary on every call; Dictionary.Add throws if AssetData holds two items
        // with the same product id.
        m_onPurchaseCallbacks = new Dictionary<string, OnPurchaseDelegate>();

        // Only Gold and Subscription items are registered; items of any other type are not sold
        // through the store.
        foreach (ItemModel item in m_storeData.AssetData)
        {
            if (item.m_type == ItemModel.ItemType.Gold)
            {
                builder.AddProduct(item.m_productId, UnityEngine.Purchasing.ProductType.Consumable, new IDs
                {
                    { item.m_productId + m_storeSuffix, m_storeName }
                });

                // Gold is consumable: the handler finds the item by the purchased id and adds its
                // multiplier to StoreCurrency, so a multiplier of 500 adds 500 currency per
                // purchase.
                m_onPurchaseCallbacks.Add(item.m_productId, (args) =>
                {
                    Locator.Instance.Locate<SoundController>().PlaySound("BuyStoreItem");
                    ItemModel itemModel = m_storeData.AssetData.Find(delegate (ItemModel obj) { return obj.m_productId == args.purchasedProduct.definition.id; });
                    ProgressGameBase.s_gameState.StoreCurrency += (int)itemModel.m_multiplier;
                    Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                });
            }
            else if(item.m_type == ItemModel.ItemType.Subscription)
            {
                builder.AddProduct(item.m_productId, UnityEngine.Purchasing.ProductType.Subscription, new IDs
                {
                    { item.m_productId + m_storeSuffix, m_storeName }
                });

                // A subscription purchase both sets up the gold subscription and grants the
                // multiplier as currency at once; item is the loop variable captured for this
                // iteration.
                m_onPurchaseCallbacks.Add(item.m_productId, (args) =>
                {
                    Locator.Instance.Locate<SoundController>().PlaySound("BuyStoreItem");
                    ItemModel itemModel = m_storeData.AssetData.Find(delegate (ItemModel obj) { return obj.m_productId == args.purchasedProduct.definition.id; });
                    ProgressGameBase.SetupGoldSubscription(ProgressGameBase.s_gameState, item.m_productId, (int)itemModel.m_multiplier);
                    ProgressGameBase.s_gameState.StoreCurrency += (int)itemModel.m_multiplier;
                    Debug.Log(string.Format("ProcessSubscription: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                });
            }
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);

        GameUtils.Log.Info("InitializePurchasing started");
    }


    /// <summary>
    /// Gives a result only after OnInitialized has run; before that, or after a failure, it is
    /// false.
    /// </summary>
    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public bool IsInitializing()
    {
        return m_initializing;
    }

    /// <summary>
    /// Shows a "Processing" dialog before starting the purchase; the asynchronous result arrives in
    /// ProcessPurchase or OnPurchaseFailed, which close it.
    /// </summary>
    public void BuyProductID(string productId)
    {
        try
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    m_processPurchaseSpinner = DialogController.ShowDialog("Processing", "ok", string.Empty, null, null, 0f);
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

	/// <summary>
	/// Returns the literal "error" when the product or its metadata is missing; m_StoreController
	/// must already be set, because it is read without a check.
	/// </summary>
	public string GetPriceStr(string productId)
    {
	GameUtils.Log.Info ("GetPriceStr");
       

	 Product product = m_StoreController.products.WithID(productId);


	if (product == null) {
            GameUtils.Log.Error("Product is null");
            return "error";
        }
		else if (product.metadata == null){
            GameUtils.Log.Error("Metadata is null");
	        return "error";
        }
		else 
		{
			
                GameUtils.Log.Info("Desription: " + product.metadata.localizedDescription);

		}
 
    return product.metadata.localizedPriceString;

	
    }

	/// <summary>
	/// Like the three getters below, this reads the product and its metadata directly, so the store
	/// must be initialized and the id must be registered.
	/// </summary>
	public decimal GetPrice(string productId)
    {
	
	Product product = m_StoreController.products.WithID(productId);
	
			return product.metadata.localizedPrice;
	
	}

	public string GetTitle(string productId)
    {
	
	Product product = m_StoreController.products.WithID(productId);
	
			return product.metadata.localizedTitle;
	
	}

	public string GetDescription(string productId)
    {
	
	Product product = m_StoreController.products.WithID(productId);
	
			return product.metadata.localizedDescription;
	
	}

	public bool GetPurchaseable(string productId)
    {
	
	Product product = m_StoreController.products.WithID(productId);
	
			return product.availableToPurchase;
	
	}


	/// <summary>
	/// Checks in a fixed order: still initializing gives StartingNotReady, not initialized gives
	/// NotReady, then only a product with a receipt can be Purchased.
	/// </summary>
	public PurchaseStatus IsPurchased(string productId)
    {
        GameUtils.Log.Warning("IS PURCHASED CHECK " + productId);
		if(IsInitializing())
		{
                GameUtils.Log.Warning("Purchaser still initializing");
	        return PurchaseStatus.StartingNotReady;
		}
		if(!IsInitialized())
		{
                GameUtils.Log.Warning("Purchaser Not Initialized");
	        return PurchaseStatus.NotReady;
		}
		try{
        Product product = m_StoreController.products.WithID(productId);

        if(product.hasReceipt)
        {
            
            GameUtils.Log.Info ("has receipt");
            // Validates the receipt locally with the bundled store keys and the app's bundle
            // identifier; an invalid receipt throws and ends in the catch below.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            bool purchased = false;
            IPurchaseReceipt[] result = validator.Validate(product.receipt);
            GameUtils.Log.Info("Receipt is valid, " + result.Length + " receipts. Contents:");
            // purchased is overwritten for each Google or Apple receipt, so the last such receipt
            // in the array decides the result.
            foreach (IPurchaseReceipt receipt in result)
            {
                GameUtils.Log.Info("IAP ID " + receipt.productID);
                GameUtils.Log.Info("IAP date " + receipt.purchaseDate);
                GameUtils.Log.Info("IAP transacID " + receipt.transactionID);

                GooglePlayReceipt google = receipt as GooglePlayReceipt;
                if (null != google)
                {
                    purchased = google.purchaseState == GooglePurchaseState.Purchased;
                }

                AppleInAppPurchaseReceipt apple = receipt as AppleInAppPurchaseReceipt;
                if (null != apple)
                {
                    GameUtils.Log.Info("originalTransactionIdentifier " + apple.originalTransactionIdentifier);
                    GameUtils.Log.Info("Cancel date " + apple.cancellationDate.ToLocalTime().ToString());
                    GameUtils.Log.Info("Quantity " + apple.quantity);
                    // For an Apple receipt, the item counts as purchased only when its quantity is
                    // above zero and its cancellation date lies after the current UTC time.
                    purchased = apple.quantity > 0 && apple.cancellationDate.ToUniversalTime() > DateTime.UtcNow;
                }
            }

           return purchased ? PurchaseStatus.Purchased : PurchaseStatus.NotPurchased;
        }
        else
        {
           // A product without a receipt falls through to NotPurchased after the try block.
           GameUtils.Log.Info("NO RECEIPT for " + productId);
			
        }
		} catch (Exception e)
        {
            GameUtils.Log.Error("Product id: " + productId);
            GameUtils.Log.Error("Error message: " + e.Message);
            GameUtils.Log.Error("Stack Trace: " + e.StackTrace);
			// Any exception gives NotReady, which makes UpdateSubscriptions leave the subscription
			// unchanged instead of removing it.
			return PurchaseStatus.NotReady;
        }

		
		
        return PurchaseStatus.NotPurchased;

    }


    /// <summary>
    /// Restores only on iPhone and macOS players; on other platforms it just logs, and restored
    /// transactions from the store arrive through ProcessPurchase.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");
            // This dialog marks the restore flow; ProcessPurchase and OnPurchaseFailed replace it
            // with result dialogs while no purchase spinner is set.
            m_restorePurchDialog = DialogController.ShowDialog1Btn("Restoring Purchases", "ok", null, null, 7f);
            m_purchasesRestored = 0;
            
            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                // Counts completion callbacks, not restored items; the number appears in the
                // restore dialog texts.
                m_purchasesRestored++;
            });
       

          
        }
        // Otherwise ...
        else
        {
            // ... we are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// References are stored and the initializing flag cleared before the callbacks run, so
    /// callbacks already see IsInitialized as true; subscriptions are then rechecked against
    /// receipts.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        m_initializing = false;
        foreach (OnInitCompleteDelegate callback in m_onInitCompleteCallbacks)
        {
            callback(true);
        }
        UpdateSubscriptions();


    }

	
	  /// <summary>
	  /// Asks the Apple extension to refresh the app receipt; success and failure are only logged,
	  /// and m_StoreExtensionProvider must already be set.
	  /// </summary>
	  public void RefreshReceipts()
    {
        m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RefreshAppReceipt(result => {
            // 'result' may be an error message.
            GameUtils.Log.Info("Apple Receipts Refreshed: ");
           
        }, () => {
            // Optional failure handler, called if call fails.
            GameUtils.Log.Info("Apple Receipts Failed to Refresh");
            
        });
    }
	
	/// <summary>
	/// Decodes the Base64 app receipt from the Apple configuration, validates it and caches one
	/// in-app receipt per product; the given id gets the store suffix before the lookup.
	/// </summary>
	public PurchaseStatus ValidateAppleReceipts(string productID) 
	{
		productID = productID + m_storeSuffix;
		Debug.Log("-=Validate Apple Receipts=-");
		Debug.Log("Trying to validate: " + productID);
		bool purchased = false;
        byte[] data = null;
        try
        {
	
            data = Convert.FromBase64String(m_appleConfig.appReceipt);
            var validator = new AppleValidator(AppleTangle.Data());
            var result = validator.Validate(data);
            m_appleProdCache.Clear();
            foreach (AppleInAppPurchaseReceipt iap in result.inAppPurchaseReceipts)
            {
                if (m_appleProdCache.ContainsKey(iap.productID))
                    continue;

                m_appleProdCache.Add(iap.productID, iap);
            }

            if (m_appleProdCache.ContainsKey(productID))
            {
                AppleInAppPurchaseReceipt productReceipt = m_appleProdCache[productID];
                Debug.Log("Did purchase: " + productID + " quant " + productReceipt.quantity + " cancelation date " + productReceipt.cancellationDate.ToLongDateString());
                // Only quantity is checked here; the cancellation date is logged but does not
                // affect the result.
                purchased = productReceipt.quantity > 0;
            }
           
        }
        catch (Exception e)
        {
            // A decode or validation failure leaves purchased false, so the method returns
            // NotPurchased rather than a not-ready status.
            Debug.LogError(e.Message);
            data = new byte[0];
        }
        Debug.Log("-=End Apple Receipts=-");
		

		return purchased ? PurchaseStatus.Purchased : PurchaseStatus.NotPurchased;
	}
    /// <summary>
    /// Callbacks are told false, but m_initializing stays true, so IsPurchased keeps reporting
    /// StartingNotReady.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        foreach (OnInitCompleteDelegate callback in m_onInitCompleteCallbacks)
        {
            callback(false);
        }
    }


    /// <summary>
    /// Validates the receipt, updates whichever dialog is open, runs the product's handler if the
    /// receipt is valid, and reports Complete to the store in every case, including a failed
    /// validation.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool handledPurchase = true;
        string errorMsg = string.Empty;
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");

            foreach (IPurchaseReceipt receipt in result)
            {
                Debug.Log(receipt.productID);
                Debug.Log(receipt.purchaseDate);
                Debug.Log(receipt.transactionID);
            }
        }
        catch (IAPSecurityException e)
        {
            Debug.Log("Invalid receipt, not unlocking content. Err: " + e.Message);

            handledPurchase = false;
            errorMsg = e.Message;
        }

        if (handledPurchase)
        {
            // A purchase spinner means a user-started purchase: show success and log an analytics
            // purchase event, which the restore path never logs.
            if (m_processPurchaseSpinner != null)
            {
                m_processPurchaseSpinner.Dismiss();
                DialogController.ShowDialog1Btn("Item Purchased!", "ok", null, null, 7f);

                // The currency parameter carries the localized price string, or the text "null" if
                // metadata is missing.
                FirebaseWrapper.LogEvent(FirebaseAnalytics.EventEcommercePurchase, new Parameter[]{
			new Parameter(FirebaseAnalytics.ParameterItemId, args.purchasedProduct.definition.id),
			new Parameter(FirebaseAnalytics.ParameterCurrency, args.purchasedProduct.metadata == null ? "null" : args.purchasedProduct.metadata.localizedPriceString)});
            }
          else if(m_restorePurchDialog != null)
            {
                m_restorePurchDialog.Dismiss();
                m_restorePurchDialog = DialogController.ShowDialog1Btn("Restored Purchase " + m_purchasesRestored, "ok", null, null, 0f);
            }
            

           // The handler grants the content; a product id that InitializePurchasing did not
           // register is only logged as an error.
           if(m_onPurchaseCallbacks.ContainsKey(args.purchasedProduct.definition.id))
           {
               m_onPurchaseCallbacks[args.purchasedProduct.definition.id](args);
           }
            else
           {
              GameUtils.Log.Error("product id purchase callback not found");
           }
        }
        else
        {
            // On failed validation, the open dialog is closed, and an error dialog with the
            // validator message is shown in any case.
            if(m_processPurchaseSpinner != null)
            {
                m_processPurchaseSpinner.Dismiss();
                m_processPurchaseSpinner = null;
            }
          else if(m_restorePurchDialog != null)
            {
                m_restorePurchDialog.Dismiss();
                m_restorePurchDialog = DialogController.ShowDialog1Btn("Restore Purchase " + m_purchasesRestored + " Not Valid", "ok", null, null, 0f);
            }

            DialogController.ShowDialog1Btn("Uh-oh!: " + args.purchasedProduct.definition.id + " Validator failed, msg: " + errorMsg, "ok", null, null, 0f);
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Closes the pending purchase spinner and turns an open restore dialog into a failure dialog,
    /// then tells the user why the purchase failed.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
			
        if (m_processPurchaseSpinner != null)
        {
            m_processPurchaseSpinner.Dismiss();
            m_processPurchaseSpinner = null;
			
        }
        if(m_restorePurchDialog != null)
        {
            m_restorePurchDialog.Dismiss();
            m_restorePurchDialog = DialogController.ShowDialog1Btn("Restore Purchase " + m_purchasesRestored + " Failed", "ok", null, null, 7f);
        }

        // A user cancel gets a plain notice; every other reason shows a message with a repeat
        // count.
        if (failureReason != PurchaseFailureReason.UserCancelled)
        {
            string message = "Uh-oh! " + string.Format("OnPurchaseFailed: Product: '{0}', Reason: {1}"
            , product.definition.storeSpecificId, failureReason);
            // The count is kept per exact message text: the first failure shows "(1x)", and the
            // same product and reason again shows "(2x)".
            int messageTotal = 1;
            if (m_messageCount.ContainsKey(message))
            {
                m_messageCount[message] += 1;
                messageTotal = m_messageCount[message];
            }
            else
            {
                m_messageCount.Add(message, messageTotal);
            }

            DialogController.ShowDialog1Btn(message + " (" + messageTotal + "x)", "ok", null, null, 7f);

        }
        else
        {
            DialogController.ShowDialog1Btn("Purchase Canceled", "ok", null, null, 0f);
        }
                }

    /// <summary>
    /// Runs after initialization and maps each subscription's receipt status onto the game state:
    /// Purchased sets up the subscription, NotPurchased removes it, and any not-ready status leaves
    /// it unchanged.
    /// </summary>
    public void UpdateSubscriptions()
    {
        foreach (ItemModel item in m_storeData.AssetData)
        {
            if (item.m_type == ItemModel.ItemType.Subscription)
            {
                PurchaseStatus subStatus = IsPurchased(item.m_productId);
                if (subStatus == PurchaseStatus.Purchased)
                {
                    ProgressGameBase.SetupGoldSubscription(s_gameState, item.m_productId, (int)item.m_multiplier );
                }
                else if (subStatus == PurchaseStatus.NotPurchased)
                {
                    GameUtils.Log.Info("Removing subscription: " + item.m_productId);
                    ProgressGameBase.RemoveGoldSubscription(s_gameState, item.m_productId);
                }
                else
                {
                    GameUtils.Log.Info("Purchaser not read ready, will try again to test: " + item.m_productId);
                }
            }
        }
    }
}
