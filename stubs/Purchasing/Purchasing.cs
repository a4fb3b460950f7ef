// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service the store code calls.
// It answers unpaid: products are listed (with no price or title, since no store was asked), every
// InitiatePurchase ends in OnPurchaseFailed and a restore finds nothing. The only way a purchase
// succeeds is a test's own call to StandInStore.CompletePurchaseForTest, which raises ProcessPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable }

    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }

    /// <summary>What the store reports about a product; this stand-in asks no store, so it is empty.</summary>
    public class ProductMetadata
    {
        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; } = string.Empty;
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> list = new List<Product>();

        internal ProductCollection(IEnumerable<Product> products) { list.AddRange(products); }

        public Product WithID(string id)
        {
            return list.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Lists the configured products and answers the listener at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StandInStore store = new StandInStore(listener, builder.products);
            StandInStore.current = store;
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store behind UnityPurchasing.Initialize: no billing, so nothing is ever paid by itself.</summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static StandInStore current;

        /// <summary>Product ids in the order purchases were asked for.</summary>
        public static readonly List<string> purchaseRequests = new List<string>();

        readonly IStoreListener listener;
        readonly ProductCollection productCollection;

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            productCollection = new ProductCollection(definitions.ConvertAll(d => new Product(d)));
        }

        public ProductCollection products { get { return productCollection; } }

        public void InitiatePurchase(Product product)
        {
            purchaseRequests.Add(product == null ? null : product.definition.id);
            bool known = product != null && productCollection.WithID(product.definition.id) != null;
            listener.OnPurchaseFailed(product, known ? PurchaseFailureReason.PurchasingUnavailable : PurchaseFailureReason.ProductUnavailable);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        /// <summary>No purchase was ever paid here, so the restore finishes with nothing to replay.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Test only: marks a purchase of productId paid and hands it to the listener's ProcessPurchase,
        /// as the store does when a payment goes through.
        /// </summary>
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
        {
            if (current == null)
            {
                throw new InvalidOperationException("UnityPurchasing.Initialize has not run");
            }
            Product product = current.productCollection.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException("No product with id " + productId, "productId");
            }
            return current.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
