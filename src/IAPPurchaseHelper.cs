/*
 * Runs store-side validation of purchases for a given receipt and reports the outcome through a
 * result handler. VallidateAllPurchases can raise a loading popup, then asks RenrenorDirect.Store
 * to validate all purchases and hands each answer to OnPurchaseValidated together with the receipt
 * it was started for. That handler ignores answers whose transaction receipt differs, and reports
 * success, server-response failure or other failure to OnPurchaseFinish as a PURCHASE_ code. The
 * product and popup live in static fields, so every caller shares them.
 */
using UnityEngine;
using Solmevio.Analytics;
using Solmevio.Store;

public class IAPPurchaseHelper {
    /// <summary>
    /// Result codes passed to OnPurchaseFinish as iType.
    /// </summary>
    public const int PURCHASE_SUCCESSFUL = 1;
    public const int PURCHASE_CANCELLED = 0;
    public const int PURCHASE_FAILED = -1;
    public const int PURCHASE_TIMEOUT = 2;
	public const int PURCHASE_FAILED_BY_SERVERRESPONSE = 3;

	private static RenrenorStoreProduct m_pProduct = null;
    protected static PopUp m_pPurchaseProcessingPopUp;

	/// <summary>
	/// Does nothing when RenrenorDirect.Store is null. Otherwise it remembers the product and validates
	/// with the loading popup shown.
	/// </summary>
	public static void RestoreProduct(RenrenorStoreProduct pProduct, string sReceipt)
	{
		Debug.Log("---> RestoreProduct[" + pProduct.ToString() + "]");
		RenrenorStoreManager pStore = RenrenorDirect.Store;
		if (pStore != null) {
			m_pProduct = pProduct;

			// Restore always requests the loading popup, while a direct validation call shows it
			// only when asked to.
			VallidateAllPurchases(sReceipt, true);
		}
	}

	public static void VallidateAllPurchases(string sReceipt, bool bShowLoadingScreen = false){
        if (bShowLoadingScreen)
        {
            ShowLoadingScreen();
        }
        
		Debug.Log("---> VallidateAllPurchases");
		// The lambda captures sReceipt, so each validation answer can be matched against the
		// receipt this call was made for.
		RenrenorDirect.Store.ValidateAllPurchases("Sequential", ( bValidated, pValidationData ) => {
			OnPurchaseValidated( bValidated, sReceipt, pValidationData );
		});
	}



	private static void OnPurchaseValidated(PurchaseValidationResult ePurchaseResult, string sReceipt, PurchaseValidationData pData)
	{
		Debug.Log("---> OnPurchaseValidated ePurchaseResult[" + ePurchaseResult + "]");
		if( string.IsNullOrEmpty( sReceipt ) ){
			OnPurchaseFinish( PURCHASE_FAILED, "FATAL ERROR. Receipt null! This can never happen!" );
			return;
		}
		if( pData == null ){
			OnPurchaseFinish( PURCHASE_FAILED, "FATAL ERROR. PurchaseValidationData null! This can never happen!" );
			return;
		}

		// if transaction differs: ignore
		if( pData.TransactionReceipt == sReceipt ){
			if( ePurchaseResult == PurchaseValidationResult.SUCCESS ) {
                RenrenorStoreProduct pBoughtProduct = RenrenorDirect.Store.GetProductByIdentifier(pData.ProductIdentifier);

				if (pBoughtProduct.ProductType == RenrenorProductType.INAPPIAB)
				{
                    Debug.Log("product: " + pBoughtProduct.ToString());
                    if (pBoughtProduct.Name == "bikepowerup")
                    {
                        SaveRestoredBikeProduct();
                    }
                }

				OnPurchaseFinish( PURCHASE_SUCCESSFUL, sReceipt );
			} else if( ePurchaseResult == PurchaseValidationResult.FAILED_TRANSACTION || ePurchaseResult == PurchaseValidationResult.INVALID_VALIDATION ) {
			} else if( ePurchaseResult == PurchaseValidationResult.ERROR_IN_SERVER_RESPONSE ) {
				OnPurchaseFinish( PURCHASE_FAILED_BY_SERVERRESPONSE, sReceipt );
			} else {
				OnPurchaseFinish( PURCHASE_FAILED, "Purchase could not be validated!" );
			}
		}
	}

    protected static void SaveRestoredBikeProduct()
    {
    }
    
	protected static void OnPurchaseFinish( int iType, string sResult ){
	}

    private static void ShowLoadingScreen()
    {
        m_pPurchaseProcessingPopUp = Singleton<PopUpManager>.Instance.ShowMessagePopup(StringTable.GetText("shop_popup_title"), StringTable.GetText("purchase_loading"), string.Empty);
        // Keeps the popup open when the app loses focus, so it stays up while validation runs.
        m_pPurchaseProcessingPopUp.CloseOnUnfocus = false;
    }
}
