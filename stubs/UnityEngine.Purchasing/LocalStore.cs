// Stand-in for the store behind Unity IAP (outside billing service, not available here): every purchase is declined as unpaid unless a test has called TestStore.SetPaid for that product; its catalogue prices the products as the project's product data does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The only way to make a purchase succeed: a test's own call. Each call pays for one purchase
    /// of that product (by id or store-specific id).
    /// </summary>
    public static class TestStore
    {
        private static readonly Dictionary<string, int> m_dPaid = new Dictionary<string, int>();

        public static void SetPaid(string productId)
        {
            int iCount;
            m_dPaid.TryGetValue(productId, out iCount);
            m_dPaid[productId] = iCount + 1;
        }

        internal static bool TakePayment(ProductDefinition pDefinition)
        {
            return Take(pDefinition.id) || Take(pDefinition.storeSpecificId);
        }

        private static bool Take(string sId)
        {
            int iCount;
            if (sId == null || !m_dPaid.TryGetValue(sId, out iCount) || iCount <= 0)
                return false;
            if (iCount == 1)
                m_dPaid.Remove(sId);
            else
                m_dPaid[sId] = iCount - 1;
            return true;
        }
    }

    internal class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener m_pListener;
        private readonly ProductCollection m_pProducts;

        internal LocalStore(IStoreListener pListener, List<ProductDefinition> lDefinitions)
        {
            m_pListener = pListener;
            Product[] vProducts = new Product[lDefinitions.Count];
            XElement pIAPInfo = Settings("IAPInfo");
            XElement pShoppingInfo = Settings("ShoppingInfo");
            for (int i = 0; i < vProducts.Length; i++)
                vProducts[i] = new Product(lDefinitions[i], Catalogue(lDefinitions[i].id, pIAPInfo, pShoppingInfo));
            m_pProducts = new ProductCollection(vProducts);
        }

        /// <summary>
        /// The store's catalogue holds the prices the developer gave the products: here the project's own product
        /// data, IAPInfo (the name of an identifier) and ShoppingInfo (the price and currency of that name).
        /// </summary>
        private static ProductMetadata Catalogue(string sId, XElement pIAPInfo, XElement pShoppingInfo)
        {
            string sName = null;
            foreach (XElement pProduct in pIAPInfo.Elements("Product"))
            {
                if ((string)pProduct.Attribute("identifier") == sId)
                    sName = (string)pProduct.Attribute("name");
            }
            foreach (XElement pItem in pShoppingInfo.Elements("item"))
            {
                if (sName != null && (string)pItem.Attribute("product_name") == sName)
                    return new ProductMetadata(sId, decimal.Parse((string)pItem.Attribute("price"), CultureInfo.InvariantCulture), (string)pItem.Attribute("currency"));
            }
            return new ProductMetadata(sId, 0m, string.Empty);
        }

        private static XElement Settings(string sFile)
        {
            TextAsset pText = Resources.Load<TextAsset>("GameSettings/" + sFile);
            return pText != null ? XElement.Parse(pText.text) : new XElement(sFile);
        }

        public ProductCollection products
        {
            get { return m_pProducts; }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || m_pProducts.WithID(product.definition.id) != product)
            {
                m_pListener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!TestStore.TakePayment(product.definition))
            {
                m_pListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = MakeReceipt(product);
            m_pListener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>
        /// ProcessPurchase only ever answers Complete here, so no purchase is left pending.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        /// <summary>
        /// Hands every owned non-consumable to ProcessPurchase again, then reports success.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product pProduct in m_pProducts.all)
            {
                if (pProduct.hasReceipt && pProduct.definition.type == ProductType.NonConsumable)
                    m_pListener.ProcessPurchase(new PurchaseEventArgs(pProduct));
            }
            if (callback != null)
                callback(true);
        }

        /// <summary>
        /// The unified receipt: Store, TransactionID and a Payload holding the purchase json and
        /// its signature. Nothing signs here, so the signature is empty.
        /// </summary>
        private static string MakeReceipt(Product pProduct)
        {
            long lTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            string sPurchase = Json(new Dictionary<string, object>
            {
                { "orderId", pProduct.transactionID },
                { "productId", pProduct.definition.storeSpecificId },
                { "purchaseTime", lTime },
                { "purchaseState", 0 },
                { "purchaseToken", pProduct.transactionID }
            });
            string sPayload = Json(new Dictionary<string, object> { { "json", sPurchase }, { "signature", string.Empty } });
            return Json(new Dictionary<string, object>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", pProduct.transactionID },
                { "Payload", sPayload }
            });
        }

        private static string Json(Dictionary<string, object> dValue)
        {
            return JsonSerializer.Serialize(dValue, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }
    }
}
