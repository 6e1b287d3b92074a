/*
 * A store backend is initialized with its product list and an optional product-info callback. It
 * then buys products by name or by product object, with separate success, fail and cancel
 * callbacks, restores purchases, and looks products up by name or identifier. Validation data is
 * saved per transaction, and outcomes arrive through the OnPurchase and OnValidation hooks.
 */
using System;
using System.Collections.Generic;

namespace Solmevio.Store
{
    public interface IRenrenorStore
    {
        void Initialize(List<RenrenorStoreProduct> lProducts, OnRequestProductCallback dRequestProductInfoHandler = null);

        bool IsInitialized
        {
            get;
            set;
        }

        bool IsAvailable
        {
            get;
        }

        bool IsPurchasing
        {
            get;
            set;
        }

        string StoreType
        {
            get;
        }

        bool IsRestorePurchasesAvailable
        {
            get;
        }

        void Purchase(string sProductName, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel);

        void Purchase(RenrenorStoreProduct pProduct, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel);

        void RestorePurchases(Action<bool> bHasPurchases);

        void Reset();

        List<RenrenorStoreProduct> AvailableProducts
        {
            get;
        }

        RenrenorStoreProduct PurchasingProduct
        {
            get;
        }

        RenrenorStoreProduct GetProductByName(string sName);

        RenrenorStoreProduct GetProductByIdentifier(string sIdentifier);

        PurchaseValidationData SavePurchaseValidationData(string sProductIdentifier, string sTransactionReceipt);

        void OnPurchaseValidated(PurchaseValidationData dPurchaseData);

        void OnPurchaseNotValidated(PurchaseValidationData dPurchaseData);

        /// <summary>
        /// Its parameterless shape matches Action, so it can serve as the dDone of
        /// IPurchaseValidator.ValidatePurchases.
        /// </summary>
        void OnValidationFinished();
    }
}
