/*
 * Defines what RenrenorStoreManager needs from each store: its type and state flags, its product
 * list and lookups, two purchase entry points with success, fail and cancel callbacks, product
 * data requests, restore, and three hooks the manager calls while saved receipts are validated.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Solmevio.Store
{
    /// <summary>
    /// Common interface for all store implementations
    /// </summary>
    public interface IRenrenorStore
    {
        string StoreType { get; }

        /// <summary>
        /// Settable: RenrenorBaseStore sets it true after a product request ends without error and
        /// false on Reset.
        /// </summary>
        bool IsInitialized { set; get; }

        bool IsAvailable { get; }

        List<RenrenorStoreProduct> AvailableProducts { get; }

        /// <summary>
        /// In RenrenorBaseStore, set when a purchase starts and cleared, with PurchasingProduct,
        /// once it succeeds, fails or is cancelled.
        /// </summary>
        bool IsPurchasing { get; set; }

        RenrenorStoreProduct PurchasingProduct { get; set; }

        bool IsRestorePurchasesAvailable { get; }

        void Initialize(List<RenrenorStoreProduct> lProducts, OnRequestProductCallback dRequestProductInfoHandler = null);

        void Reset ();

        void Purchase(string sProductName, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel);

        void Purchase(RenrenorStoreProduct pProduct, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel);

        /// <summary>
        /// bShouldChange false reports success at once before the native request; see
        /// RenrenorBaseStore.
        /// </summary>
        void RequestProductData(string[] pProducts, OnRequestProductCallback pOnRequestProductCallback, bool bShouldChange);

        RenrenorStoreProduct GetProductByIdentifier(string sIdentifier);

        RenrenorStoreProduct GetProductByName(string sName);

        PurchaseValidationData SavePurchaseValidationData(string sProductIdentifier, string sTransactionReceipt);

        void RestorePurchases(Action<bool> bHasPurchases);

        void OnValidationFinished();

        void OnPurchaseValidated(PurchaseValidationData dPurchaseData);

        void OnPurchaseNotValidated(PurchaseValidationData dPurchaseData);
    }
}
