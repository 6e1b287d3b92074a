using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

using Solmevio.FileSystem;
using Solmevio.Exceptions;
using Solmevio.Exceptions.Store;
using Solmevio.Utils;
using Solmevio.JSON;


namespace Solmevio.Store
{
    /// <summary>
    /// Base for every store backend. Keeps the catalogue, the callbacks of the single purchase in
    /// progress and the request-product callbacks. Subclasses call OnPurchaseSuccess,
    /// OnPurchaseFail or OnPurchaseCancel when the native result arrives.
    /// </summary>
    public abstract class RenrenorBaseStore : MonoBehaviour, IRenrenorStore
    {
        #region Constants
        /// <summary>
        /// These keys name the fields of a saved PurchaseValidationData. Renaming one makes
        /// receipts already saved on disk unreadable under the new name.
        /// </summary>
        [ValidationDataKey] public const string SAVE_PRODUCT_IDENTIFIER = "Store_ProductIdentifier";

        [ValidationDataKey] public const string SAVE_TRANSACTION_RECEIPT = "Store_TransactionReceipt";

        [ValidationDataKey] public const string SAVE_TRANSACTION_IDENTIFIER = "Store_TransactionIdentifier";

        [ValidationDataKey] public const string SAVE_PRODUCT_QUANTITY = "Store_Quantity";

        /// <summary>
        /// Receipts are kept as a JSON array in this file, and RenrenorStoreManager reads and
        /// rewrites the same file.
        /// </summary>
        public const string ValidationDataFileName = "validation_data";
        #endregion

        protected OnRequestProductCallback m_pOnRequestProduct;

        /// <summary>
        /// Only one set of purchase callbacks is held. A second Purchase before the first finishes
        /// overwrites them, so the first result reaches the second caller's callbacks.
        /// </summary>
        protected Action<String> m_pOnPurchaseSuccessfulCallback;
        protected Action<String> m_pOnPurchaseCancelledCallback;
        protected Action<String> m_pOnPurchaseFailedCallback;

        protected RenrenorStoreProduct m_pPurchasingProduct;

        protected bool m_bRequestingItemList = false;
        protected bool m_bProductDataReceived = false;

        // To check if there is a purchase in progress
        protected bool m_bIsPurchasing = false;

        protected List<RenrenorStoreProduct> m_pStoreProducts;

        // cache FileSystem
        protected RenrenorFileSystem m_pFileSystem;
        /// <summary>
        /// Found lazily with FindObjectOfType on first use and then cached. It stays null until an
        /// RenrenorFileSystem exists in the scene.
        /// </summary>
        protected RenrenorFileSystem FileSystem
        {
            get
            {
                if (m_pFileSystem == null)
                {
                    m_pFileSystem = GameObject.FindObjectOfType<RenrenorFileSystem>();
                }
                return m_pFileSystem;
            }
        }

        public abstract string StoreType { get; }
        public abstract bool IsInitialized { get; set; }
        public abstract bool IsAvailable { get; }

        public List<RenrenorStoreProduct> AvailableProducts { get { return m_pStoreProducts; } }

        protected RenrenorBaseStore() { }

        public bool IsPurchasing
        {
            set { m_bIsPurchasing = value; }
            get { return m_bIsPurchasing; }
        }

        public RenrenorStoreProduct PurchasingProduct
        {
            get { return m_pPurchasingProduct; }
            set { m_pPurchasingProduct = value; }
        }

        public virtual bool IsRestorePurchasesAvailable { get { return false; } }

        #region Abstract Members
        /// <summary>
        /// Method for validation sending process send finish. Responsibility of the specific store
        /// </summary>
        public abstract void OnValidationFinished();

        /// <summary>
        /// Method for validation send success. Responsibility of the specific store
        /// </summary>
        /// <param name="dPurchaseData"></param>
        public abstract void OnPurchaseValidated(PurchaseValidationData dPurchaseData);

        /// <summary>
        /// Method for validation send failed. Responsibility of the specific store
        /// </summary>
        /// <param name="dPurchaseData"></param>
        public abstract void OnPurchaseNotValidated(PurchaseValidationData dPurchaseData);
        #endregion

        #region MonoBehaviour Methods
        /// <summary>
        /// The list starts empty so the lookups work before Initialize. Initialize replaces it with
        /// the caller's list rather than copying it.
        /// </summary>
        public virtual void Awake()
        {
            m_pStoreProducts = new List<RenrenorStoreProduct>();
        }
        #endregion

        /// <summary>
        /// To avoid breaking classes which dont implement new overload of Initialize, we are leaving this default implementation
        /// and turning Initialize(List[RenrenorSToreProduct],OnRequestProductCallback) virtual so the classes can change the behaviour if they want
        /// </summary>
        /// <param name="lProducts">New list of RenrenorStoreProduct</param>
        /// <param name="dRequestProductInfoHandler">Callback</param>
        public virtual void Initialize(List<RenrenorStoreProduct> lProducts, OnRequestProductCallback dRequestProductInfoHandler = null)
        {
            // The caller's list is stored by reference, so later changes to it change this store's
            // catalogue.
            m_pStoreProducts = lProducts;
            // bShouldChange is true, so the native request always runs and the handler fires only
            // when the subclass reports completion.
            RequestProductData(GetStoreProductsIdentifiers(), dRequestProductInfoHandler, true);
        }

        public virtual void Reset()
        {
            IsInitialized = false;
        }

        #region Purchase Methods
        /// <summary>
        /// Method to purchase a product
        /// </summary>
        /// <param name="sProductName">Product name</param>
        /// <param name="iAmount">Amount of products to purchase</param>
        /// <param name="delOnSuccess">Callback for success</param>
        /// <param name="delOnFail">Callback for fail</param>
        /// <param name="delOnCancel">Callback for cancel</param>
        public void Purchase(string sProductName, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel)
        {
            // If no product has this name, pProduct is null. OnPurchaseSuccess then logs an error
            // and saves no receipt.
            RenrenorStoreProduct pProduct =  GetProductByName(sProductName);
            // Callbacks are stored before PurchaseProduct because a subclass may report the result
            // synchronously from inside it.
            m_pOnPurchaseSuccessfulCallback = delOnSuccess;
            m_pOnPurchaseCancelledCallback = delOnCancel;
            m_pOnPurchaseFailedCallback = delOnFail;
            PurchaseProduct(pProduct, iAmount);
        }

        /// <summary>
        /// Method to purchase a product
        /// </summary>
        /// <param name="pProduct">Product</param>
        /// <param name="iAmount">Amount of products to purchase</param>
        /// <param name="delOnSuccess">Callback for success</param>
        /// <param name="delOnFail">Callback for fail</param>
        /// <param name="delOnCancel">Callback for cancel</param>
        public void Purchase(RenrenorStoreProduct pProduct, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel)
        {
            m_pOnPurchaseSuccessfulCallback = delOnSuccess;
            m_pOnPurchaseCancelledCallback = delOnCancel;
            m_pOnPurchaseFailedCallback = delOnFail;
            PurchaseProduct(pProduct, iAmount);
        }
        #endregion

        #region OnPurchaseFinished
        /// <summary>
        /// Method for purchase success
        /// </summary>
        /// <param name="sReceipt">Full Receipt for purchase Validation</param>
        protected virtual void OnPurchaseSuccess(string sReceipt)
        {
            // The receipt is written to disk before the success callback runs. The game therefore
            // grants the item only after a receipt exists for later validation.
            if (FileSystem != null)
            {
                if (PurchasingProduct == null)
                {
                    Debug.LogError("[RenrenorBaseStore] No Product found. Please ensure that is calling PurchaseProduct(RenrenorStoreProduct pStoreProduct, int iAmount)");
                }
                else
                {
                    // This needs PurchasingProduct, which only PurchaseProduct sets. A subclass
                    // override that skips base.PurchaseProduct reaches the error branch instead.
                    PurchaseValidationData newValidationData = SavePurchaseValidationData(PurchasingProduct.ProductIdentifier, sReceipt);
                    string sData = string.Empty;
                    List<PurchaseValidationData> loadedPurchase = new List<PurchaseValidationData>();

                    // Get existing purchases if any
                    if (FileSystem.TryLoadFileStringContent(ValidationDataFileName, "json", out sData))
                    {
                        // The whole file is read, one entry is appended and the whole file is
                        // written back. Two stores finishing at once can each overwrite the
                        // other's entry.
                        loadedPurchase = new List<PurchaseValidationData>(JsonObjectHelper.ParseJsonArray<PurchaseValidationData>(sData));
                    }

                    // Add new validation data
                    loadedPurchase.Add(newValidationData);

                    // Encode and save data
                    string json = JsonObjectHelper.EncodeJsonArray(loadedPurchase.ToArray());
                    FileSystem.SaveFile(ValidationDataFileName, "json", json, true, true);
                }
            }
            else
            {
				// This throws before the callbacks and OnPurchaseFinish run, so IsPurchasing stays
				// true and the purchase callbacks are kept.
				throw new NotInitializedException("[RenrenorBaseStore] No RenrenorFileSystem found." +
					"Failure to store purchase data locally. Please ensure that an RenrenorFileSystem " +
					"object exists and is initialized in the scene.");
			}

            if (m_pOnPurchaseSuccessfulCallback != null)
                m_pOnPurchaseSuccessfulCallback(sReceipt);

            // This runs after the callback, so the callback can still read PurchasingProduct and
            // IsPurchasing.
            OnPurchaseFinish();
        }

        /// <summary>
        /// Method for purchase cancel. Implementations should call OnPurchaseCancel(string sErrorMessage) after receiving a cancellation from the native code.
        /// </summary>
        /// <param name="sErrorMessage">Error Message that went bad</param>
        protected virtual void OnPurchaseCancel (string sErrorMessage)
        {
            if (m_pOnPurchaseCancelledCallback != null)
                m_pOnPurchaseCancelledCallback(sErrorMessage);

            OnPurchaseFinish();
        }

        /// <summary>
        /// Method for purchase fail. Implementations should call OnPurchaseFail(string sErrorMessage) after receiving a failure from the native code.
        /// </summary>
        /// <param name="sErrorMessage">Error Message that went bad</param>
        protected virtual void OnPurchaseFail(string sErrorMessage)
        {
            if (m_pOnPurchaseFailedCallback != null)
                m_pOnPurchaseFailedCallback(sErrorMessage);

            OnPurchaseFinish();
        }

        /// <summary>
        /// Method to start a purchase. Marks the purchase as in progress and keeps the product being purchased.
        /// </summary>
        protected virtual void PurchaseProduct(RenrenorStoreProduct pStoreProduct, int iAmount)
        {
            // To avoid purchase in progress conflict
            IsPurchasing = true;
            PurchasingProduct = pStoreProduct;
        }

        /// <summary>
        /// Method to do finalization (after success or fail).
        /// </summary>
        protected virtual void OnPurchaseFinish()
        {
            // Clears the callbacks so a late native event after finishing cannot reach the
            // previous caller.
            ClearDelegates();
            PurchasingProduct = null;
            IsPurchasing = false;
        }
        #endregion  // end OnPurchaseFinished

        #region RequestProductData
        /// <summary>
        /// Handler for request product data callback
        /// </summary>
        /// <param name="sProductsIdentifiers">List of products identifiers</param>
        /// <param name="pOnRequestProductCallback">Callback</param>
        public void RequestProductData(string[] sProductsIdentifiers, OnRequestProductCallback pOnRequestProductCallback, bool bShouldChange)
        {
            // Handlers are combined rather than replaced, so callers that ask before completion
            // are all notified once.
            m_pOnRequestProduct = m_pOnRequestProduct + pOnRequestProductCallback;

            // With bShouldChange false, the pending handlers are told "success" at once, but the
            // native request below still runs. The manager's counter can therefore receive two
            // completions from one store.
            if (!bShouldChange)
            {
                OnFinishRequestProductData(false, "success");
            }

            RequestProductData(sProductsIdentifiers);
        }

        /// <summary>
        /// Notify $OnRequestProduct callbacks with $Error and $Message
        /// </summary>
        /// <param name="bError">Indicates if there was an error.</param>
        /// <param name="sMessage">Error message when bError is true.</param>
		protected virtual void OnFinishRequestProductData(bool bError, string sMessage) {
			// All combined handlers are invoked and then dropped, so each registration fires at
			// most once.
			if(m_pOnRequestProduct != null)
                m_pOnRequestProduct(bError, sMessage);

			m_pOnRequestProduct = null;
			m_bRequestingItemList = false;

			// A failed request leaves IsInitialized unchanged, so a store reset beforehand stays
			// uninitialised.
			if (!bError)  // Ensure product data is available if request was successful
			{
				m_bProductDataReceived = true;
                IsInitialized = true;
			}
		}

        /// <summary>
        /// Native Request Method to implementations. Not recommended to be used externaly directly.
        /// </summary>
        /// <param name="sProductsIdentifiers"></param>
		protected virtual void RequestProductData(string[] sProductsIdentifiers) { m_bRequestingItemList = true;}
        #endregion

        #region GetQueries
        /// <summary>
        /// Returns the first match in catalogue order, or null. Duplicate identifiers hide all but
        /// the first.
        /// </summary>
        public virtual RenrenorStoreProduct GetProductByIdentifier(string sIdentifier)
        {
            if (m_pStoreProducts != null)
            {
                foreach (RenrenorStoreProduct p in m_pStoreProducts)
                {
                    if (p.ProductIdentifier == sIdentifier)
                    {
                        return p;
                    }
                }
            }
			return null;
        }

        /// <summary>
        /// Returns the first product whose Name matches, or null.
        /// </summary>
        public RenrenorStoreProduct GetProductByName(string sName)
        {
            if (m_pStoreProducts != null)
            {
                foreach (RenrenorStoreProduct p in m_pStoreProducts)
                {
                    if (p.Name == sName)
                    {
                        return p;
                    }
                }
            }
            return null;
        }

        string GetResume()
        {
            string resume = string.Empty;
            foreach(var product in m_pStoreProducts){
                resume += "[" + product.Name + "] ";
            }
            return resume;
        }
        #endregion

        #region Local Data
        /// <summary>
        /// Only the store type, product identifier and receipt are filled in. The
        /// transaction-identifier and quantity keys are left unset here.
        /// </summary>
        public virtual PurchaseValidationData SavePurchaseValidationData(string sProductIdentifier, string sTransactionReceipt)
        {
            PurchaseValidationData pValidationData = new PurchaseValidationData();

            pValidationData.Add("StoreType", this.StoreType);
            pValidationData.Add(SAVE_PRODUCT_IDENTIFIER, sProductIdentifier);
            pValidationData.Add(SAVE_TRANSACTION_RECEIPT, sTransactionReceipt);

            return pValidationData;
        }
        #endregion

        #region Restore Purchases
        /// <summary>
        /// Default implementation for Restore Purchases. Implementation should define property IsRestorePurchasesAvailable and Override this method call
        /// </summary>
        /// <param name="bHasPurchases"></param>
        public virtual void RestorePurchases(Action<bool> bHasPurchases)
        {
            if (bHasPurchases != null)
                bHasPurchases(false);
        }
        #endregion

        /// <summary>
        /// Empty array when there is no catalogue.
        /// </summary>
        public string[] GetStoreProductsIdentifiers()
        {
            List<string> pProducts = new List<string>();

            if (AvailableProducts != null)
            {
                foreach (RenrenorStoreProduct p in AvailableProducts)
                {
                    pProducts.Add(p.ProductIdentifier);
                }
            }

            return pProducts.ToArray();
        }

		#region OnDestroy
		protected virtual void OnDestroy() {
			ClearDelegates();
		}

		/// <summary>
		/// Unsubscribes the purchase callbacks so a destroyed store does not keep its callers alive
		/// or call them back.
		/// </summary>
		protected void ClearDelegates() {
			m_pOnPurchaseSuccessfulCallback = null;
			m_pOnPurchaseCancelledCallback = null;
			m_pOnPurchaseFailedCallback = null;
		}
		#endregion

		#region Debug Methods
		/// <summary>
		/// With RENRENOR_DEBUG undefined, the compiler removes calls to this method, including
		/// evaluation of their arguments.
		/// </summary>
		[Conditional("RENRENOR_DEBUG")]
		public void Log(string s){}
		#endregion
    }
}
