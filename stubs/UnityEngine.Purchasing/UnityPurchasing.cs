// Stand-in for Unity IAP (UnityEngine.Purchasing, billing): the store initializes on the frame loop
// and answers unpaid, every purchase ends in OnPurchaseFailed(PaymentDeclined), unless a test's own
// call to UnityPurchasing.ApproveNextPurchaseForTest() let the next one through with a receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
    public interface IExtensionProvider { }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class ProductDefinition { public string id { get; internal set; } }
    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
    }
    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }
    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { if (!ids.Contains(id)) ids.Add(id); return this; }
    }

    public static class UnityPurchasing
    {
        static bool approveNext;

        /// <summary>For tests only: the next purchase (that one only) is paid and delivered.</summary>
        public static void ApproveNextPurchaseForTest() => approveNext = true;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            store.products.all.AddRange(builder.ids.Select(id => new Product { definition = new ProductDefinition { id = id } }));
            PlayerLoop.Post(() =>
            {
                if (builder.ids.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }

        class Store : IStoreController, IExtensionProvider
        {
            internal IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                bool paid = approveNext;
                approveNext = false;
                PlayerLoop.Post(() =>
                {
                    if (!paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") +
                        "\",\"Payload\":\"{\\\"productId\\\":\\\"" + product.definition.id + "\\\"}\"}";
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                });
            }
        }
    }
}
