// Stand-in for the Unity IAP store (UnityEngine.Purchasing), which is not rebuilt: it knows the
// products that were added, each with a price, and answers every purchase unpaid. Only a test's own
// call may set it paid; then it hands the purchase to ProcessPurchase with a receipt that no store signed.
// The receipt validator (UnityEngine.Purchasing.Security) has no store key and refuses every receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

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

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
        public string receipt;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // Every product gets the same fixed price string and is available at once. Unity IAP
            // instead fills price and availability from the store's answer.
            products.all.Add(new Product
            {
                definition = new ProductDefinition { id = id, storeSpecificId = id },
                metadata = new ProductMetadata { localizedPriceString = "$0.99" },
                availableToPurchase = true
            });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore { listener = listener, products = builder.products };
            // OnInitialized runs synchronously inside Initialize here, whereas Unity IAP reports
            // initialization later, once the store has answered.
            listener.OnInitialized(store, store);
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Unpaid unless a test sets it.
        public static bool paid;

        internal IStoreListener listener;

        public ProductCollection products { get; internal set; }

        public void InitiatePurchase(Product product)
        {
            Console.WriteLine("[store stand-in] purchase of " + product.definition.id + (paid ? ": paid" : ": unpaid"));
            if (!paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + Guid.NewGuid() + "\",\"Payload\":\"\"}";
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(IStoreExtension)this;
        }

        /// <summary>
        /// Reports success at once without calling ProcessPurchase for anything. Unity IAP's Apple
        /// restore calls ProcessPurchase for each restored purchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Console.WriteLine("[store stand-in] no purchases to restore");
            callback(true);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    // The store keys that Unity IAP's obfuscator generates; this project has none.
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        // Without a store key no signature can be checked: every receipt is refused.
        public IPurchaseReceipt[] Validate(string receipt)
        {
            throw new IAPSecurityException("no store key to check the receipt's signature");
        }
    }
}
