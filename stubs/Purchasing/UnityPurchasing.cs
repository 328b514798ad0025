// Stands in for Unity IAP (UnityEngine.Purchasing), the billing service: a stand-in; it initializes with
// the products it is given and answers every purchase unpaid (OnPurchaseFailed); see PurchasingStandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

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
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) byStore[store] = id;
        }

        internal string For(string store) => byStore.TryGetValue(store, out string id) ? id : null;
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The store-specific id is always the GooglePlay entry, or the product id when there
            // is none, whereas Unity IAP takes the entry for the store in use.
            products.Add(new Product(new ProductDefinition { id = id, storeSpecificId = storeIDs?.For(GooglePlay.Name) ?? id, type = type }));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        /// <summary>
        /// Every product has a fixed price string and is always available to buy, whereas Unity IAP
        /// fills these from the store's answer.
        /// </summary>
        public ProductMetadata metadata { get; } = new ProductMetadata { localizedPriceString = "$0.99" };
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        readonly List<Product> all;
        internal ProductCollection(List<Product> all) { this.all = all; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        /// Reports OnInitialized on the next frame with a controller holding the builder's products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Initialization never fails in this stub, so OnInitializeFailed is never called,
            // while Unity IAP calls it when the store cannot be reached or has no products.
            var store = new PurchasingStandIn.Store(listener, new ProductCollection(builder.products.ToList()));
            PurchasingStandIn.store = store;
            Engine.Schedule(() => listener.OnInitialized(store, store));
        }
    }
}
