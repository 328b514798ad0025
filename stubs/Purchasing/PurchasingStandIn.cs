// Stand-in-only control surface of the billing stand-in (for tests; src/ never calls it): a purchase is
// paid only through a test's own CompletePurchase; clears on Engine.Resetting.
using System;

namespace UnityEngine.Purchasing
{
    public static class PurchasingStandIn
    {
        internal static Store store;

        static PurchasingStandIn() { Engine.Resetting += Reset; }

        /// On the next frame, hands the initialized listener a paid purchase of that product (ProcessPurchase).
        public static void CompletePurchase(string productId)
        {
            Store current = store ?? throw new InvalidOperationException("UnityPurchasing.Initialize has not been called");
            Product product = current.products.WithID(productId) ?? throw new ArgumentException("No product " + productId);
            Engine.Schedule(() => current.listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public static void Reset() { store = null; }

        internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal readonly IStoreListener listener;
            internal Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public ProductCollection products { get; }

            /// Never paid: always ends in OnPurchaseFailed on the next frame.
            public void InitiatePurchase(Product product)
            {
                Engine.Schedule(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;
            public void RestoreTransactions(Action<bool> callback) { Engine.Schedule(() => callback(true)); }
        }
    }
}
