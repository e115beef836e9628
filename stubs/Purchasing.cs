// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initializes and answers every purchase unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined }

    public enum InitializationFailureReason { }

    public interface IPurchasingModule { }

    public interface IStoreConfiguration { }

    public interface IStoreExtension { }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        bool canMakePayments { get; }
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RefreshAppReceipt(Action<string> successCallback, Action errorCallback);
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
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

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, ProductType> Products = new Dictionary<string, ProductType>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(object)new Store(null, this);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products[id] = type;
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static Store current;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            current = new Store(listener, builder);
            // Initializes at once inside the call; Unity IAP reports OnInitialized later.
            listener.OnInitialized(current, current);
        }

        /// <summary>For tests only: the next purchase of this product on the current store is paid, so ProcessPurchase runs.</summary>
        public static void TestPurchasePaid(string productId)
        {
            current.paidProductId = productId;
        }
    }

    // One store session: controller, extensions and Apple configuration at once.
    class Store : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration
    {
        readonly IStoreListener listener;
        readonly ConfigurationBuilder builder;
        internal string paidProductId;

        public Store(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            this.builder = builder;
        }

        public bool canMakePayments
        {
            get { return true; }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RefreshAppReceipt(Action<string> successCallback, Action errorCallback)
        {
            // The receipt refresh always fails here.
            errorCallback();
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Store: nothing to restore");
            callback(true);
        }

        public void InitiatePurchase(string productId)
        {
            ProductType type;
            // An unknown id is still bought as Consumable here, whereas Unity IAP fails it as
            // unavailable.
            builder.Products.TryGetValue(productId, out type);
            Product product = new Product { definition = new ProductDefinition { id = productId, type = type } };
            if (productId == paidProductId)
            {
                paidProductId = null;
                Debug.Log("Store: " + productId + " paid");
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                return;
            }
            Debug.Log("Store: " + productId + " not paid");
            // Any purchase not flagged by TestPurchasePaid is declined, and nothing is charged.
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
}
