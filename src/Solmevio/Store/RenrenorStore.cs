/*
 * Base Unity component for an in-app purchase store; platform subclasses override the virtual
 * methods. The defaults act as an iOS store that cannot fetch products. RequestProductData queues
 * a callback and starts the one-second StoreTimeout coroutine; OnFinishRequestProductData answers
 * the queued callbacks once, clears them and stops the timeout. OnPurchaseSuccess,
 * OnPurchaseCancel and OnPurchaseFail each call their callback, then OnPurchaseFinish turns
 * validation off and clears all three callbacks. The product list keeps only products of this
 * store's type, and pending transaction data lives in ObscuredPrefs under the SAVE_ keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;
using CodeStage.AntiCheat.ObscuredTypes;
using Solmevio.Web;

namespace Solmevio.Store
{
    public class RenrenorStore : Solmevio.SDK.BaseSDKBehaviour
    {

        public delegate void OnRequestProductCallback ( bool bError, string sMessage );
        public delegate void StoreValidationDelegate ( RenrenorWebRequestCallback callback, params object[] args ); 

        #region Variables

        public const string SAVE_PRODUCT_IDENTIFIER = "Store_ProductIdentifier";
        public const string SAVE_TRANSACTION_IDENTIFIER = "Store_TransactionIdentifier";
        public const string SAVE_TRANSACTION_RECEIPT = "Store_TransactionReceipt";
        public const string SAVE_PRODUCT_QUANTITY = "Store_Quantity";

        public string m_StoreName;

        #region Callbacks

        /// <summary>
        /// Multicast: RequestProductData adds to it with +=, so several callers can wait on one
        /// request. Each is told once, then the whole chain is cleared.
        /// </summary>
        public OnRequestProductCallback m_pOnRequestProduct;
        protected Action<string> m_pOnPurchaseSuccessfulCallback;
        protected Action<string> m_pOnPurchaseCancelledCallback;
        protected Action<string> m_pOnPurchaseFailedCallback;

        #endregion

        protected StoreProduct m_pPurchasingProduct;

        protected bool m_bRequestingItemList;
        protected bool m_bProductRequested;
        protected bool m_bProductsListFetched;

        #region Validation

        /// <summary>
        /// On only between SetValidationDelegate and the next OnPurchaseFinish; Awake also starts
        /// it off.
        /// </summary>
        protected bool m_bValidatePurchase;
        protected List<StoreProduct> m_pStoreProducts;
        protected StoreValidationDelegate m_delStoreValidationCallback; 

        #endregion
        #endregion

        #region virtual methods

        public virtual string GetStoreName()
        {
            // The enum name of the store type, for example IOS from the base GetStoreType.
            return GetStoreType().ToString();
        }
        
        public virtual AvailableStore GetStoreType ( )
        {
            return AvailableStore.IOS;
        }

        public virtual int GetIdentifierIndex()
        {
            return 1;
        }

        public virtual void Awake()
        {
            Initialize();

            m_bValidatePurchase = false;
            // Replaces the product list with an empty one, so products added before Awake runs are
            // discarded.
            m_pStoreProducts = new List<StoreProduct>();
        }

        public virtual void ClearCache()
        {
            m_pOnRequestProduct = null;
        }

        public virtual void Reset ( )
        {
            // Unity calls Reset when the component is added or reset in the editor; this fills the
            // name from the store type.
            m_StoreName = GetStoreName();
        }

        public virtual bool CanMakePayments()
        {
            return true;
        }

        public virtual bool IsRequestingItemList()
        {
            return m_bRequestingItemList;
        }

        public StoreProduct GetPurchasingProduct()
        {
            return m_pPurchasingProduct;
        }

        public virtual bool IsStoreAvailable()
        {
            // True only after a product request has finished without error through
            // OnFinishRequestProductData.
            return m_bProductRequested;
        }

        public void SetCallbacks ( Action<string> pPurchaseSuccess, Action<string> pPurchaseCancelled, Action<string> pPurchaseFailed )
        {
            m_pOnPurchaseSuccessfulCallback = pPurchaseSuccess;
            m_pOnPurchaseCancelledCallback = pPurchaseCancelled;
            m_pOnPurchaseFailedCallback = pPurchaseFailed;
        }

        public void SetValidationDelegate (StoreValidationDelegate delValidation)
        {
            // The flag lasts for one purchase: OnPurchaseFinish turns it off again, so it must be
            // set again before each purchase that needs validation.
            m_bValidatePurchase = true;
            m_delStoreValidationCallback = delValidation;
        }

        public virtual void OnPurchaseSuccess ( string sReceipt )
        {
            if (m_pOnPurchaseSuccessfulCallback != null)
                m_pOnPurchaseSuccessfulCallback(sReceipt);

            // The callback runs before OnPurchaseFinish clears the callbacks. Any callbacks a
            // handler sets here are therefore cleared as soon as it returns.
            OnPurchaseFinish();
        }

        public virtual void OnPurchaseCancel ( string sErrorMessage )
        {
            if (m_pOnPurchaseCancelledCallback != null)
                m_pOnPurchaseCancelledCallback(sErrorMessage);

            OnPurchaseFinish();
        }

        public virtual void OnPurchaseFail ( string sErrorMessage )
        {
            if (m_pOnPurchaseFailedCallback != null)
                m_pOnPurchaseFailedCallback(sErrorMessage);
                
            OnPurchaseFinish();
        }

        public virtual void OnPurchaseFinish()
        {
            m_bValidatePurchase = false;
            ClearDelegates();
        }

        public virtual void OnFinishRequestProductData ( bool bError, string sMessage )
        {
            //Send response to our delegate
            if (m_pOnRequestProduct != null)
                m_pOnRequestProduct(bError, sMessage);

            //reset the botch just in case
            m_pOnRequestProduct = null;
            m_bRequestingItemList = false;

            // A failed request leaves m_bProductRequested as it was, so an earlier success still
            // counts.
            if ( bError == false ) m_bProductRequested = true;
            // The string form matches StartCoroutine("StoreTimeout"), since Unity stops by name
            // only coroutines started by name. This stops the pending timeout so it cannot report
            // again.
            StopCoroutine("StoreTimeout");
        }

        public virtual void ValidatePurchase()
        {
            //Do nothing, each platform can handle it's own way
        }

        public virtual void StartPurchase ( StoreProduct pProduct, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail = null, Action<string> delOnCancel = null )
        {
            Debug.LogWarning("Not implemented method[StartPurchase]");
        }

        public virtual void PurchaseProduct ( StoreProduct pStoreProduct, int iAmount )
        {
            //Save the purchasing product
            m_pPurchasingProduct = pStoreProduct;
        }
        #endregion

        #region Helper methods

        public void RequestProductData ( string[] sProductsIdentifiers, OnRequestProductCallback pOnRequestProductCallback, bool bShouldChange )
        {
            // Callbacks queue up with += until the next OnFinishRequestProductData clears them.
            m_pOnRequestProduct += pOnRequestProductCallback;

            // With bShouldChange false, the queued callbacks hear success at once and the store
            // counts as available. The timeout and the platform request still start afterwards.
            if ( bShouldChange == false )
                OnFinishRequestProductData(false, "success");

            StartCoroutine("StoreTimeout");
            // The base version finishes with an error at once, which also stops the timeout just
            // started. A subclass that takes longer than one second is answered first by
            // StoreTimeout.
            RequestProductData(sProductsIdentifiers);
        }

        protected virtual void RequestProductData ( string[] sProductsIdentifiers )
        {
            OnFinishRequestProductData(true, "Is not working for this platform");
            m_bRequestingItemList = true;
        }

        public bool HasPendentPurchase()
        {
            // A non-empty saved transaction ID means SaveTransactionInfo stored a purchase that
            // ClearTransactionInfo has not yet cleared.
            string sTrName = ObscuredPrefs.GetString(SAVE_TRANSACTION_IDENTIFIER);
            if ( sTrName == null || sTrName == string.Empty )
                return false;

            return true;
        }

        public StoreProduct GetSavedProduct()
        {
            return GetProductByIdentifier(SAVE_PRODUCT_IDENTIFIER);
        }

        public virtual StoreProduct GetProductByIdentifier ( string sIdentifier )
        {
            foreach ( StoreProduct pProd in m_pStoreProducts )
            {
                if ( pProd.ProductIdentifier == sIdentifier )
                    return pProd;
            }

            return null;
        }

        public void AddProductHeader ( string sName, string sIdentifier )
        {
            if ( m_pStoreProducts == null )
                m_pStoreProducts = new List<StoreProduct>();


            StoreProduct pProduct = new StoreProduct();
            // Header only: the product stays disabled until SetProductBody fills its price data.
            pProduct.SetProductHeader(sName, GetStoreType(), sIdentifier);
            AddProduct(pProduct);
        }

        public void TryToAddProducts ( IEnumerable<StoreProduct> products )
        {
            // Skips other stores' products but, unlike AddProduct, does not check for duplicate
            // names.
            foreach ( var p in products )
            {
                if ( p.StoreType != this.GetStoreType() )
                    continue;

                if ( m_pStoreProducts == null )
                    m_pStoreProducts = new List<StoreProduct>();

                m_pStoreProducts.Add(p);
            }
        }

        public StoreProduct GetProductByName ( string sName )
        {
            foreach ( StoreProduct pProd in m_pStoreProducts )
            {
                if ( pProd.Name == sName )
                    return pProd;
            }

            return null;
        }

        private string GetResume()
        {
            // Builds a line such as "[Gold] [Gems] " with a trailing space; an empty list gives an
            // empty string.
            string resume = string.Empty;

            foreach ( var p in m_pStoreProducts )
            {
                resume += "[" + p.Name + "] ";
            }

            return resume;
        }

        public void AddProduct ( StoreProduct pProduct )
        {
            if ( pProduct.StoreType != GetStoreType() )
                return;

            // Duplicates are found by Name alone, so a same-named product with a different
            // identifier is not added.
            bool bAdd = true;
            for ( int i = 0; i < m_pStoreProducts.Count; i++ )
            {
                if ( pProduct.Name == m_pStoreProducts[i].Name )
                {
                    bAdd = false;//already added;
                    break;
                }
            }

            //Add it!
            if ( bAdd )
                m_pStoreProducts.Add(pProduct);
        }

        public List<StoreProduct> GetProducts()
        {
            return m_pStoreProducts;
        }

        public virtual void SaveTransactionInfo ( string sProductIdentifier, string sTransactionIdentifier, int iQuantity, string sTransactionReceipt ) 
        {
            ObscuredPrefs.SetString(SAVE_PRODUCT_IDENTIFIER, sProductIdentifier);
            ObscuredPrefs.SetString(SAVE_TRANSACTION_IDENTIFIER, sTransactionIdentifier);
            ObscuredPrefs.SetString(SAVE_TRANSACTION_RECEIPT, sTransactionReceipt);
            ObscuredPrefs.SetInt(SAVE_PRODUCT_QUANTITY, iQuantity);
        }

        /// <summary>
        /// Writes empty strings instead of deleting keys, and HasPendentPurchase reads an empty
        /// string as no pending purchase.
        /// </summary>
        public void ClearLocalSave ( params string[] pFlags )
        {
            for ( int i = 0; i < pFlags.Length; i++ )
                ObscuredPrefs.SetString(pFlags[i], string.Empty);
        }

        public virtual void ClearTransactionInfo()
        {
            ClearLocalSave(SAVE_PRODUCT_IDENTIFIER, SAVE_TRANSACTION_IDENTIFIER, SAVE_TRANSACTION_RECEIPT);
            // Quantity is stored as an int, so it is cleared with -1 instead of an empty string.
            ObscuredPrefs.SetInt(SAVE_PRODUCT_QUANTITY, -1);
        }

        public IEnumerator StoreTimeout()
        {
            // Runs one second after RequestProductData. It reports an error unless a request has
            // already succeeded, so with nothing arrived the callbacks get true and "internal time
            // out".
            yield return new WaitForSeconds(1.0f);
            OnFinishRequestProductData(!m_bProductRequested, "internal time out");
        }

        #endregion

        #region Dependency Kills

        protected virtual void OnDestroy()
        {
            m_pOnPurchaseSuccessfulCallback = null;
            m_pOnPurchaseCancelledCallback = null;
            m_pOnPurchaseFailedCallback = null;
        }

        protected void ClearDelegates()
        {
            m_pOnPurchaseSuccessfulCallback = null;
            m_pOnPurchaseCancelledCallback = null;
            m_pOnPurchaseFailedCallback = null;
        }

        #endregion

        #region Fake product

        private StoreProduct GetFakeProduct()
        {
            string[] choices = {
                "0.99",
                "1.99",
                "4.99",
                "9.99",
                "19.99",
                "49.99",
                "99.99"
            };

            // Random.Range with int bounds excludes the maximum, so any of the seven prices can be
            // picked.
            string price = choices[UnityEngine.Random.Range(0, choices.Length)];

            StoreProduct pProduct = new StoreProduct();
            pProduct.SetProduct("SampleProduct", GetStoreType(), "com.antsarmies.pack10", "SampleProduct $" + price, "A fake product with price $" + price, price, "$", "USD", "$" + price);
            return pProduct;
        }

        /// <summary>
        /// Calls compile away unless RENRENOR_DEBUG is defined.
        /// </summary>
        [ConditionalAttribute("RENRENOR_DEBUG")]
        public void Log(string s)
        {
        }

        #endregion
    }
}
