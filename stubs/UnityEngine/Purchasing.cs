// Part of the Unity engine stand-in: Unity IAP (billing) answering unpaid. Initialisation succeeds with the caller's
// products; every purchase fails unless a test's own call (UnityEngine.StandIn.Store.ApproveNextPurchase) lets the next one through.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
    public enum PurchaseProcessingResult { Complete, Pending }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) m_Ids[s] = id; }
        internal string For(string store, string fallback) { string id; return m_Ids.TryGetValue(store, out id) ? id : fallback; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Ids.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }
    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
    }
    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; internal set; } = true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }
    public class ProductCollection
    {
        readonly List<Product> m_Products;
        internal ProductCollection(List<Product> products) { m_Products = products; }
        public Product[] all { get { return m_Products.ToArray(); } }
        public Product WithID(string id) { return m_Products.FirstOrDefault(p => p.definition.id == id) ?? m_Products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IExtensionProvider { }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }
    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }

    public class StandardPurchasingModule
    {
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        /// <summary>
        /// The module argument is ignored in this stub; in Unity IAP the module decides which
        /// stores the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.RemoveAll(p => p.id == id);
            // Only the Google Play ID becomes the store-specific ID here, whatever the platform,
            // while Unity IAP takes the ID for the store in use.
            m_Products.Add(new ProductDefinition(id, storeIDs == null ? id : storeIDs.For(GooglePlay.Name, id)));
            return this;
        }
        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)new Configuration(); }
        class Configuration : IGooglePlayConfiguration { public void SetPublicKey(string key) { } }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new Store(listener, builder.m_Products.Select(d => new Product(d)).ToList());
            Runtime.NextFrame(() =>
            {
                if (builder.m_Products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller, controller);
            });
        }

        class Store : IStoreController, IExtensionProvider
        {
            static int s_Transactions;
            readonly IStoreListener m_Listener;
            public ProductCollection products { get; private set; }
            public Store(IStoreListener listener, List<Product> list) { m_Listener = listener; products = new ProductCollection(list); }

            public void InitiatePurchase(string productId, string payload) { InitiatePurchase(products.WithID(productId), payload); }
            public void InitiatePurchase(Product product, string payload)
            {
                Runtime.NextFrame(() =>
                {
                    if (product == null) { m_Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                    if (!StandIn.Store.TakeApproval()) { m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    // A Google Play style receipt: Payload holds the purchase json and an (empty) signature.
                    product.transactionID = "standin." + (++s_Transactions);
                    var purchase = JsonConvert.SerializeObject(new Dictionary<string, object>
                    {
                        { "orderId", product.transactionID }, { "packageName", Application.identifier },
                        { "productId", product.definition.storeSpecificId }, { "purchaseState", 0 },
                        { "developerPayload", payload ?? "" }, { "purchaseToken", product.transactionID },
                    });
                    var payloadJson = JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", purchase }, { "signature", "" } });
                    product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
                    {
                        { "Store", GooglePlay.Name }, { "TransactionID", product.transactionID }, { "Payload", payloadJson },
                    });
                    if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) ConfirmPendingPurchase(product);
                });
            }
            public void ConfirmPendingPurchase(Product product) { if (product != null) product.receipt = null; }
        }
    }
}
