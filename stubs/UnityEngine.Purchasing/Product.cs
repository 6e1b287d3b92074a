// Stand-in for Unity IAP's product and listener types (outside service, not available here): products, their definitions and metadata, and the listener contract.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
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
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined,
        UserCancelled
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        internal ProductDefinition(string sId, string sStoreSpecificId, ProductType eType)
        {
            id = sId;
            storeSpecificId = sStoreSpecificId;
            type = eType;
        }
    }

    /// <summary>
    /// What the store tells about a product: the title is the product id; the price and currency are
    /// those of the store's catalogue (LocalStore), 0 and none for a product it does not price.
    /// </summary>
    public class ProductMetadata
    {
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(string sTitle, decimal dPrice, string sCurrency)
        {
            localizedTitle = sTitle;
            localizedDescription = string.Empty;
            localizedPrice = dPrice;
            isoCurrencyCode = sCurrency;
            // As the store writes it for an English device: $0.99 (else the currency's code before the amount).
            localizedPriceString = sCurrency == string.Empty ? string.Empty : (sCurrency == "USD" ? "$" : sCurrency + " ") + dPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal Product(ProductDefinition pDefinition, ProductMetadata pMetadata)
        {
            definition = pDefinition;
            metadata = pMetadata;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly Product[] m_vProducts;

        internal ProductCollection(Product[] vProducts)
        {
            m_vProducts = vProducts;
        }

        public Product[] all
        {
            get { return m_vProducts; }
        }

        /// <summary>
        /// Finds a product by its id or its store-specific id; null when unknown.
        /// </summary>
        public Product WithID(string id)
        {
            foreach (Product pProduct in m_vProducts)
            {
                if (pProduct.definition.id == id || pProduct.definition.storeSpecificId == id)
                    return pProduct;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product pProduct)
        {
            purchasedProduct = pProduct;
        }
    }
}
