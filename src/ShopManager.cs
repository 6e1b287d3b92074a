/*
 * Runs a store purchase from start to server validation and shows its progress and outcome in one
 * processing popup. Purchase opens the popup and asks the store to buy one unit, optionally
 * through a named store. On success the receipt goes to ValidateAllPurchases, whose result is
 * matched to that receipt and turned into a finish code. Failure, cancellation and any
 * unsuccessful finish reuse the same popup for the failure text and raise analytics events with
 * the store type and product identifier. Each Purchase call resets the retry counter and sets the
 * product name.
 */
using UnityEngine;
using Solmevio.JSON;
using Solmevio.Localization;
using Solmevio.Utils;

using Solmevio.Patterns;
using Solmevio.Store;

public class ShopManager : SingletonComponent<ShopManager>
{
    /// <summary>
    /// Result codes passed to OnPurchaseFinish; any value other than PURCHASE_SUCCESSFUL is handled
    /// there as a failure.
    /// </summary>
    public const int PURCHASE_SUCCESSFUL = 1;
    public const int PURCHASE_CANCELLED = 0;
    public const int PURCHASE_FAILED = -1;
    public const int PURCHASE_TIMEOUT = 2;
    public const int PURCHASE_FAILED_BY_SERVERRESPONSE = 3;

    public static int IAPINFO_VERSION = 1;
    public static int SHOPPINGINFO_VERSION = 1;

    /// <summary>
    /// Static, so all instances share it; Purchase resets it to zero.
    /// </summary>
    private static int m_RetryCounter = 0;

    protected PopUp m_pPurchaseProcessingPopUp;
    protected string m_sProductName;

    private string GetStoreType()
    {
        string sStoreType = string.Empty;

        // The store type reported to analytics is always GoogleIAB.
        sStoreType = "GoogleIAB";

        return sStoreType;
    }

    public virtual void Purchase(string sProductName, string sStore = "")
    {
        m_RetryCounter = 0;

        m_sProductName = sProductName;

        RenrenorStoreProduct pProduct = RenrenorDirect.Store.GetProductByName(sProductName);

        if (pProduct != null)
        {
            Debug.Log("Product found & purchasing: " + pProduct.ToString());

            // The popup is created here and when validation is retried with the loading flag. The
            // cancel, fail and finish handlers call Init on it, so they need it to exist.
            ShowLoadingScreen();

            if (string.IsNullOrEmpty(sStore))
            {
                RenrenorDirect.Store.PurchaseProductByProductName(sProductName, 1, OnBuySuccess, OnBuyFail, OnBuyCancel);
            }
            else
            {
                RenrenorDirect.Store.PurchaseProductByStore(sStore, sProductName, 1, OnBuySuccess, OnBuyFail, OnBuyCancel);
            }            
        }
        else
        {
            Debug.LogError("No pack data");
        }
    }

    protected virtual void OnBuySuccess(string sReceipt)
    {
        VallidateAllPurchases(sReceipt);
    }    

    protected virtual void OnBuyCancel(string sCancelMessage)
    {
        m_pPurchaseProcessingPopUp.Init(StringTable.GetText("shop_popup_title"), StringTable.GetText("shop_popup_fail"), "OK", null, string.Empty);

        RenrenorStoreProduct pProduct = RenrenorDirect.Store.GetProductByName(m_sProductName);

        if (pProduct != null)
        {
            PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnPurchaseCancel, new object[] { GetStoreType(), pProduct.ProductIdentifier });
        }
    }

    protected virtual void OnBuyFail(string sFailMessage)
    {
        m_pPurchaseProcessingPopUp.Init(StringTable.GetText("shop_popup_title"), StringTable.GetText("shop_popup_fail"), "OK", null, string.Empty);

        RenrenorStoreProduct pProduct = RenrenorDirect.Store.GetProductByName(m_sProductName);

        if (pProduct != null)
        {
            PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnPurchaseFail, new object[] { GetStoreType(), pProduct.ProductIdentifier });
        }
    }

    public void VallidateAllPurchases(string sReceipt, bool bShowLoadingScreen = false)
    {
        if (bShowLoadingScreen)
        {
            ShowLoadingScreen();
        }

        Debug.Log("---> VallidateAllPurchases");

        // The callback captures the receipt so the validation result can be compared with the
        // purchase that started it.
        RenrenorDirect.Store.ValidateAllPurchases("Sequential", (bValidated, pValidationData) => { OnPurchaseValidated(bValidated, sReceipt, pValidationData); });
    }

    private void OnPurchaseValidated(PurchaseValidationResult ePurchaseResult, string sReceipt, PurchaseValidationData pData)
    {
        Debug.Log("---> OnPurchaseValidated ePurchaseResult[" + ePurchaseResult + "]");

        if (string.IsNullOrEmpty(sReceipt))
        {
            OnPurchaseFinish(PURCHASE_FAILED, "FATAL ERROR. Receipt null! This can never happen!");
            return;
        }

        if (pData == null)
        {
            OnPurchaseFinish(PURCHASE_FAILED, "FATAL ERROR. PurchaseValidationData null! This can never happen!");
            return;
        }

        // A result for a different transaction receipt is ignored without calling any finish
        // handler.
        if (pData.TransactionReceipt == sReceipt)
        {
            if (ePurchaseResult == PurchaseValidationResult.SUCCES)
            {
                RenrenorStoreProduct pProduct = RenrenorDirect.Store.GetProductByIdentifier(pData.ProductIdentifier);

                OnPurchaseFinish(PURCHASE_SUCCESSFUL, sReceipt);
            }
            else if (ePurchaseResult == PurchaseValidationResult.ITEM_NOT_OWNED || ePurchaseResult == PurchaseValidationResult.NO_ENTRIES)
            {
                // Post-increment means counter values 0 through 4 pass, so up to five
                // re-validations run, each showing the loading popup again. On the sixth such
                // result no further call is made.
                if (m_RetryCounter++ < 5)
                {
                    VallidateAllPurchases(sReceipt, true);
                }
            }
            else if (ePurchaseResult == PurchaseValidationResult.INVALID)
            {
                // A server INVALID result gets its own code, but OnPurchaseFinish handles it like
                // any other failure.
                OnPurchaseFinish(PURCHASE_FAILED_BY_SERVERRESPONSE, sReceipt);
            }
            else
            {
                OnPurchaseFinish(PURCHASE_FAILED, "Purchase could not be validated!");
            }
        }
    }

    protected void OnPurchaseFinish(int iType, string sResult)
    {
        Debug.Log(">>> OnPurchaseFinish!!! iType[" + iType + "] sResult[" + sResult + "]");

        if (iType == PURCHASE_SUCCESSFUL)
        {
            m_pPurchaseProcessingPopUp.Init(StringTable.GetText("shop_popup_title"), StringTable.GetText("shop_popup_success"), "OK", null, string.Empty);
        }
        else
        {
            // Failures reuse OnBuyFail, so they show the same failure text and raise the
            // purchase-fail analytics event.
            OnBuyFail("validation failed");
        }
    }

    private void ShowLoadingScreen()
    {
        m_pPurchaseProcessingPopUp = Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("shop_popup_title"), StringTable.GetText("purchase_loading"), string.Empty);
        // Keeps the popup open if focus moves away while the purchase is pending.
        m_pPurchaseProcessingPopUp.CloseOnUnfocus = false;
    }
}
