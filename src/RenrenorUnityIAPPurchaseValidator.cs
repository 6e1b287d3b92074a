/*
 * Checks completed store purchases against the game server and grants what the server returns.
 * Each validation first sends CallProcessPreOrder for the product. When that reply arrives,
 * OnUpdateShopDataResponse sends the receipt in the form the current platform needs, and
 * OnPurchaseValidationResponse turns the server answer into gifts and then calls dDone with Pass
 * or Fail. Android relies on the RECEIPT and SIGNATURE entries that
 * RenrenorUnityIAP.SavePurchaseValidationData adds. A separate timeout coroutine can report
 * Timeout regardless of the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Solmevio.Store;
using Solmevio.Patterns;
using Solmevio.JSON;
using Solmevio.Web;

public class RenrenorUnityIAPPurchaseValidator : MonoBehaviour, IPurchaseValidator
{
    #region SubClasses
    [Serializable]
    private class RenrenorReceiptValidationResponse
    {
        public int passed;
        public float time;
        public string result;
    }
    #endregion

    #region Constants
    private const int PurchaseTimeout = 15;
    #endregion


    private Coroutine pTimeoutSc = null;

    #region IPurchaseValidator Methods

    public void ValidatePurchase( PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone = null )
    {
        SingleValidation( dPurchaseParameters, dDone );
    }

    public void ValidatePurchases( List<PurchaseValidationData> lPurchases, Action<PurchaseValidationResult, PurchaseValidationData> dStepFinished = null, System.Action dDone = null )
    {
        // Returns at once; the coroutine runs the list on this component.
        StartCoroutine( SequentialValidationCoroutine( lPurchases, dStepFinished, dDone ) );
    }

    private IEnumerator SequentialValidationCoroutine( List<PurchaseValidationData> lPurchases, Action<PurchaseValidationResult, PurchaseValidationData> dStepFinished = null, System.Action dDone = null )
    {
        Debug.Log( "Validating Purchases!! count[" + lPurchases.Count + "]" );

        // One-second delay before the first request.
        yield return new WaitForSeconds( 1 );

        // Starts each validation without waiting for its reply, so requests overlap and replies
        // can arrive in any order.
        for ( int i = 0; i < lPurchases.Count; ++i )
        {
            PurchaseValidationData pData = lPurchases[ i ];
            SingleValidation( pData, dStepFinished );
        }

        // dDone runs once all requests have been sent, before any reply has been handled.
        if ( dDone != null )
        {
            dDone();
        }

        yield break;
    }

    public void SingleValidation( PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone = null )
    {
        string sProductIdentifier = dPurchaseParameters.ProductIdentifier;

        RenrenorStoreProduct pProd = RenrenorDirect.Store.GetProductByIdentifier( sProductIdentifier );
        Debug.Log( "SingleValid: " + pProd.ToString() );

        // The pre-order reply's content is not examined; its arrival alone moves on to receipt
        // submission.
        GameWebService.GetInstance().CallProcessPreOrder( sProductIdentifier, ( RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse ) => {
            OnUpdateShopDataResponse( pRequest, pResponse, dPurchaseParameters, dDone );
        } );
    }

    private void OnUpdateShopDataResponse( RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse, PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone = null )
    {
        string sReceipt = dPurchaseParameters.TransactionReceipt;
        string sProductIdentifier = dPurchaseParameters.ProductIdentifier;

        switch ( Application.platform )
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:

                Hashtable pParams = new Hashtable();

                // In the editors the receipt is an MD5 of the identifier joined to the current UTC
                // tick count, with the tick string sent as time: identifier "pack1" and time
                // "12345" hash "pack112345".
                string sTime = DateTime.UtcNow.Ticks.ToString();
                pParams.Add( "product_id", sProductIdentifier );
                pParams.Add( "time", sTime );
                pParams.Add( "receipt", RenrenorCryptoUtility.ToMD5( sProductIdentifier + sTime ) );

                GameWebService.GetInstance().CallProcessPCReceipt(
                    MiniJSON.JsonEncode( pParams ),
                    ( RenrenorWebRequestData pRenrenorWebRequestData, RenrenorWebRequestResponse pRenrenorWebRequestResponse ) => {
                        OnPurchaseValidationResponse( pRenrenorWebRequestData, pRenrenorWebRequestResponse, dPurchaseParameters, dDone );
                    } );
                break;

            case RuntimePlatform.Android:

                string sGReceipt = dPurchaseParameters[ RenrenorUnityIAP.RECEIPT ];
                string sSignature = dPurchaseParameters[ RenrenorUnityIAP.SIGNATURE ];

                GameWebService.GetInstance().CallProcessGoogleReceipt(
                    sGReceipt, sSignature, string.Empty, ( RenrenorWebRequestData pRenrenorWebRequestData, RenrenorWebRequestResponse pRenrenorWebRequestResponse ) =>
                    {
                        OnPurchaseValidationResponse( pRenrenorWebRequestData, pRenrenorWebRequestResponse, dPurchaseParameters, dDone );
                    });
                break;

            case RuntimePlatform.IPhonePlayer:

                // Sends the Payload entry of the validation data together with the identifier.
                string sAppleReceipt = dPurchaseParameters[ "Payload" ];

                GameWebService.GetInstance().CallProcessAppleReceipt(
                    sAppleReceipt, sProductIdentifier,
                    ( RenrenorWebRequestData pRenrenorWebRequestData, RenrenorWebRequestResponse pRenrenorWebRequestResponse ) =>
                    {
                        OnPurchaseValidationResponse( pRenrenorWebRequestData, pRenrenorWebRequestResponse, dPurchaseParameters, dDone );
                    } );
                break;


            case RuntimePlatform.WSAPlayerARM:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerX86:

                // Windows Store sends the raw transaction receipt.
                GameWebService.GetInstance().CallProcessWindowsStoreReceipt(
                    sReceipt, ( RenrenorWebRequestData pRenrenorWebRequestData, RenrenorWebRequestResponse pRenrenorWebRequestResponse ) =>
                    {
                        OnPurchaseValidationResponse( pRenrenorWebRequestData, pRenrenorWebRequestResponse, dPurchaseParameters, dDone );
                    } );
                break;

            default:
                // On any other platform dDone is never called.
                Debug.LogError( "Platform not set: " + Application.platform );
                break;
        }
	}

    public void OnPurchaseValidationResponse( RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse, PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone )
    {
        // Success needs both a passed response and a parsed JSON body; a passed response whose
        // body has no result array calls neither TriggerSuccess nor TriggerFail, so dDone is not
        // invoked.
        if ( pResponse.Passed() )
        {
            JsonObjectHelper pJsonObject = GameWebService.GetJsonObjectResponse( pResponse );
            if ( pJsonObject.IsInitialized() )
            {
                string sProductIdentifier = dPurchaseParameters.ProductIdentifier;
                RenrenorStoreProduct pProd = RenrenorDirect.Store.GetProductByIdentifier( sProductIdentifier );

                bool bIsFreebeeCoinsNegative = false;
                if ( !bIsFreebeeCoinsNegative )
                {
                    // We give the gifts before we invoke the DONE callback
                    // because we need the PlayerData to be updated since the new grantings.....

                    ArrayList pResults = pJsonObject.ToArray( "result" );
                    if ( pResults != null )
                    {
                        // Each entry must be a Hashtable, and each one becomes a GiftData granted
                        // to the player.
                        foreach ( Hashtable item in pResults )
                        {
                            GiftData pGift = new GiftData( item );
                            PlayerDataManager.GetInstance().GiveGift( pGift );
                        }
						TriggerSuccess( pProd, dPurchaseParameters, dDone );
					}
                }
            }
            else
            {
                TriggerFail( "Unexpected Error", dPurchaseParameters, dDone );
            }
        }
        else
        {
            JsonObjectHelper pJsonObject = GameWebService.GetJsonObjectResponse( pResponse );
            // The server's result string, or null when absent, is handed to TriggerFail.
            TriggerFail( pJsonObject.GetString( "result", null ), dPurchaseParameters, dDone );
        }
    }
	#endregion

	protected void TriggerSuccess( RenrenorStoreProduct pProd, PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone )
	{
		// Current screen name, title-cased, is sent with the analytics event.
		string sScreen = Singleton<Screens>.Instance.ActualScreen.ToString().toTitleCase();
		string sPaymentMethod = "";

		// Fixed value on every platform.
		sPaymentMethod = "GoogleIAB";

		// The analytics event fires before the game event, and both fire before dDone.
		PooksRenrenorTriggerManager.TriggerEvent( PooksAnalyticsEvents.OnPurchaseComplete, new object[] { pProd, dPurchaseParameters, sScreen } );
		PooksRenrenorTriggerManager.TriggerEvent( PooksGameEvents.OnPurchasePack, new object[] { sPaymentMethod, pProd.ProductIdentifier } );

		if ( dDone != null )
		{
			dDone( PurchaseValidationResult.Pass, dPurchaseParameters );
		}
	}

	protected void TriggerFail( object pObject, PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone )
	{
		// Only the Fail result reaches dDone.
		if ( dDone != null )
		{
			dDone( PurchaseValidationResult.Fail, dPurchaseParameters );
		}
	}

	#region Debug / Extra code
	/// <summary>
	/// Calls to Log are removed at compile time unless RENRENOR_DEBUG is defined.
	/// </summary>
	[System.Diagnostics.Conditional( "RENRENOR_DEBUG" )]
    private void Log( string sLog )
    {
        Debug.Log( sLog );
    }

    public Coroutine StartTimeout(int iTime, PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone = null)
    {
        // Zero or negative time starts nothing and returns null.
        if (iTime > 0)
        {
            return StartCoroutine(ProcessTimeout(iTime, dPurchaseParameters, dDone));
        }
        return null;
    }

    private IEnumerator ProcessTimeout(int iTime, PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone = null)
    {
        // Reports Timeout after iTime seconds even if validation already finished; the caller must
        // stop the returned coroutine to prevent that.
        yield return new WaitForSeconds(iTime);
        if (dDone != null)
        {
            dDone( PurchaseValidationResult.Timeout, dPurchaseParameters );
        }
    }
	#endregion
}
