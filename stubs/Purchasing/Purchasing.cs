// Stand-in for Unity IAP (UnityEngine.Purchasing): a Google Play-like store that answers unpaid (every purchase fails)
// unless a test sets UnityPurchasing.Paid; callbacks arrive on the next frame, as a store's do.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// UnityPurchasing.Initialize always reports success one frame later, through the queue that
    /// Engine.Updating drains. Each InitiatePurchase is recorded in Purchases and answered a frame
    /// later: with OnPurchaseFailed(PaymentDeclined) unless Paid is set, otherwise with
    /// ProcessPurchase on a product that has a new transaction ID and a Google Play-shaped receipt.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; set; } = "";
        public decimal localizedPrice { get; set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; set; } = new ProductMetadata();
        public bool availableToPurchase { get; set; } = true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] all) { this.all = all; }

        public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public static class UnityPurchasing
    {
        public const string StoreName = "GooglePlay";

        static readonly Queue<Action> Pending = new Queue<Action>();

        // Unpaid by default; only a test sets it to true.
        public static bool Paid { get; set; }
        public static readonly List<string> Purchases = new List<string>();
        internal static readonly Dictionary<string, (string productId, DateTime date)> Transactions = new Dictionary<string, (string, DateTime)>();

        static UnityPurchasing()
        {
            Engine.Updating += () =>
            {
                // Taking the count first means a callback queued by a running callback waits for
                // the next update.
                var count = Pending.Count;
                for (var index = 0; index < count; index++) Engine.Guard(Pending.Dequeue());
            };
            Engine.Resetting += () =>
            {
                Pending.Clear();
                Paid = false;
                Purchases.Clear();
                Transactions.Clear();
            };
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener, builder.products.ConvertAll(d => new Product(d)).ToArray());
            Pending.Enqueue(() => listener.OnInitialized(controller, controller));
        }

        sealed class StoreController : IStoreController, IExtensionProvider
        {
            readonly IStoreListener _listener;

            internal StoreController(IStoreListener listener, Product[] products)
            {
                _listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                Purchases.Add(product.definition.id);
                if (!Paid)
                {
                    Pending.Enqueue(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                var transactionId = "GPA." + Guid.NewGuid().ToString("N");
                var date = DateTime.UtcNow;
                // CrossPlatformValidator accepts only receipts whose transaction ID is in
                // Transactions, and an Engine reset clears them.
                Transactions[transactionId] = (product.definition.id, date);
                var payload = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    ["json"] = JsonSerializer.Serialize(new Dictionary<string, object>
                    {
                        ["orderId"] = transactionId,
                        ["productId"] = product.definition.id,
                        ["purchaseTime"] = new DateTimeOffset(date).ToUnixTimeMilliseconds(),
                        ["purchaseState"] = 0,
                        ["purchaseToken"] = Guid.NewGuid().ToString("N"),
                    }),
                });
                product.transactionID = transactionId;
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    ["Store"] = StoreName,
                    ["TransactionID"] = transactionId,
                    ["Payload"] = payload,
                });
                Pending.Enqueue(() => _listener.ProcessPurchase(new PurchaseEventArgs(product)));
            }
        }
    }
}
