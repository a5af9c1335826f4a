// Stand-in for the app store's billing service (UnityEngine.Purchasing). It answers unpaid: a purchase ends
// in a failure and a restore finds nothing bought. Only a test's own call (AnswerPaidForTests) makes it answer paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }

    public enum ProductType { Consumable, NonConsumable }

    public class ProductMetadata
    {
        public decimal localizedPrice;
        public string isoCurrencyCode;
    }

    public class Product
    {
        public string id;
        public ProductType type;
        public ProductMetadata metadata;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        /// <summary>A product was bought, or is owned and was restored.</summary>
        void ProcessPurchase(Product product);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        Product WithID(string id);
        void InitiatePurchase(string id);
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        private static bool paid;
        private static readonly HashSet<string> owned = new HashSet<string>();

        static UnityPurchasing() { Engine.ResetWork += () => { paid = false; owned.Clear(); }; }

        /// <summary>Test only: the store answers paid from now on.</summary>
        public static void AnswerPaidForTests() { paid = true; }

        /// <summary>Registers the products; next frame the listener gets the store, then the owned products as restored.</summary>
        public static void Initialize(IStoreListener listener, IEnumerable<KeyValuePair<string, ProductType>> products)
        {
            // Prices here are fixed: 0.99 USD for a consumable and 2.99 USD for anything else. The
            // real store reports each product's localized price and currency from the store
            // listing.
            var controller = new Controller(listener, products.ToDictionary(p => p.Key, p => new Product
            {
                id = p.Key,
                type = p.Value,
                metadata = new ProductMetadata { localizedPrice = p.Value == ProductType.Consumable ? 0.99m : 2.99m, isoCurrencyCode = "USD" }
            }));
            Engine.Schedule(0f, () =>
            {
                listener.OnInitialized(controller);
                // Owned products come back on every start. Only non-consumables are ever added to
                // owned, and that happens only in a paid purchase; any restored id that was not
                // registered in this call is skipped.
                foreach (var id in owned.Where(controller.products.ContainsKey)) listener.ProcessPurchase(controller.products[id]);
            });
        }

        private sealed class Controller : IStoreController
        {
            private readonly IStoreListener listener;
            internal readonly Dictionary<string, Product> products;

            public Controller(IStoreListener listener, Dictionary<string, Product> products)
            {
                this.listener = listener;
                this.products = products;
            }

            public Product WithID(string id) { return products.TryGetValue(id, out var p) ? p : null; }

            public void InitiatePurchase(string id)
            {
                var product = WithID(id);
                Engine.Print("[billing] purchase asked: " + id + (paid ? " (paid)" : " (unpaid)"));
                Engine.Schedule(0.5f, () =>
                {
                    if (paid && product != null)
                    {
                        if (product.type == ProductType.NonConsumable) owned.Add(id);
                        listener.ProcessPurchase(product);
                    }
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Engine.Print("[billing] restore asked: " + owned.Count + " owned");
                Engine.Schedule(0.5f, () =>
                {
                    foreach (var id in owned.Where(products.ContainsKey)) listener.ProcessPurchase(products[id]);
                    callback(owned.Count > 0);
                });
            }
        }
    }
}
