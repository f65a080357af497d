// Stand-in for Unity Purchasing (IAP): a store of the products the game configures, in which nothing is paid. A purchase
// fails as cancelled by the user; only a test's call to UnityPurchasing.MarkPaid makes one go through, with a receipt
// that the validators below accept (they accept no other receipt and hold no key).
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
    public interface IStoreExtension { }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        string appReceipt { get; }
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RefreshAppReceipt(Action<string> successCallback, Action errorCallback);
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    /// <summary> Store-specific ids of a product, by store name. </summary>
    public class IDs : Dictionary<string, string>
    {
        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                this[store] = id;
            }
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> m_products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary> Apple's configuration: this store issues no app receipt. </summary>
        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(object)new Store();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Keeps whichever store id the dictionary enumerates last, not the id for the running
            // store as Unity IAP picks.
            string specific = null;
            foreach (string storeId in storeIDs.Values)
            {
                specific = storeId;
            }
            m_products.Add(new Product(new ProductDefinition(id, specific ?? id)));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string title)
        {
            localizedTitle = title;
        }

        /// <summary>
        /// Fixed price, and the title and description are the product id; in Unity IAP the metadata
        /// comes from the store.
        /// </summary>
        public string localizedPriceString { get { return "$0.99"; } }
        public decimal localizedPrice { get { return 0.99m; } }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get { return localizedTitle; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_all;

        internal ProductCollection(List<Product> all)
        {
            m_all = all;
        }

        public Product WithID(string id)
        {
            return m_all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; private set; }
    }

    /// <summary> The stand-in store: the controller, its extensions and Apple's configuration at once. </summary>
    internal class Store : IStoreController, IExtensionProvider, IAppleConfiguration, IAppleExtensions
    {
        internal IStoreListener m_listener;
        internal ProductCollection m_products;

        public ProductCollection products { get { return m_products; } }
        public string appReceipt { get { return ""; } }

        /// <summary>
        /// Answers within the call rather than later, and ignores what ProcessPurchase returns, so
        /// a Pending purchase is never delivered again as Unity IAP would.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (UnityPurchasing.s_paid.Contains(product.definition.id))
            {
                product.receipt = UnityPurchasing.Issue(product.definition.id);
                m_listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RefreshAppReceipt(Action<string> successCallback, Action errorCallback)
        {
            // Always fails, unlike Unity IAP, which hands the refreshed receipt to
            // successCallback.
            errorCallback();
        }

        /// <summary> Nothing was ever bought here, so there is nothing to restore. </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }

    public class UnityPurchasing
    {
        internal static readonly HashSet<string> s_paid = new HashSet<string>();
        internal static readonly Dictionary<string, string> s_issued = new Dictionary<string, string>();

        /// <summary> For tests only: the store takes the product as paid from now on. </summary>
        public static void MarkPaid(string productId)
        {
            s_paid.Add(productId);
        }

        internal static string Issue(string productId)
        {
            string receipt = "stand-in-receipt-" + Guid.NewGuid().ToString("N");
            s_issued[receipt] = productId;
            return receipt;
        }

        /// <summary> The store starts at once; a product marked paid already holds its receipt, as a bought subscription does. </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            foreach (Product product in builder.m_products)
            {
                if (s_paid.Contains(product.definition.id))
                {
                    product.receipt = Issue(product.definition.id);
                }
            }
            var store = new Store { m_listener = listener, m_products = new ProductCollection(builder.m_products) };
            // Called before Initialize returns; Unity IAP answers asynchronously.
            listener.OnInitialized(store, store);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        internal GooglePlayReceipt(string productID, string transactionID)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            purchaseDate = DateTime.UtcNow;
        }

        public string productID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public string transactionID { get; private set; }
        public GooglePurchaseState purchaseState { get { return GooglePurchaseState.Purchased; } }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public int quantity { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
    }

    public class AppleReceipt
    {
        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts;
    }

    /// <summary> No key is kept here. </summary>
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary> Accepts only the receipts the stand-in store issued. </summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            string productId;
            if (unityIAPReceipt == null || !UnityPurchasing.s_issued.TryGetValue(unityIAPReceipt, out productId))
            {
                throw new IAPSecurityException("Receipt not issued by this store");
            }
            // A Google Play receipt on every platform, dated now; Unity IAP parses and checks the
            // signed receipt and gives Apple receipts on Apple stores.
            return new IPurchaseReceipt[] { new GooglePlayReceipt(productId, unityIAPReceipt) };
        }
    }

    /// <summary> The stand-in store issues no Apple receipts, so none validates. </summary>
    public class AppleValidator
    {
        public AppleValidator(byte[] appleRootCertificate)
        {
        }

        public AppleReceipt Validate(byte[] receiptData)
        {
            throw new IAPSecurityException("No Apple receipt was issued by this store");
        }
    }
}
