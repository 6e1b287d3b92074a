/*
 * Connects the shared store layer to Unity IAP. Initialize registers each configured product with
 * a ConfigurationBuilder under the Google Play store name and starts UnityPurchasing. The store
 * then calls back OnInitialized or OnInitializeFailed, and only OnInitialized sets the controller
 * and extension provider that IsInitialized checks. A purchase goes PurchaseProduct, then
 * InitiatePurchase, then ProcessPurchase or OnPurchaseFailed, which report through the base's
 * OnPurchaseSuccess, OnPurchaseFail and OnPurchaseCancel. ProcessPurchase confirms consumables
 * after reporting, and two flags shared with RestorePurchases record whether a restore is running
 * and whether it delivered any purchase.
 */
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using UnityEngine;

using Solmevio.Store;

public class RenrenorUnityIAP : RenrenorBaseStore, IStoreListener
{
	// constants
	public const string RECEIPT = "Receipt";
    public const string SIGNATURE = "Signature";
    public const string STORE_TYPE = "UnityIAP";

    // members
    private IStoreController m_pStoreController;
	private IExtensionProvider m_pExtensionProvider;

    /// <summary>
    /// True only while an Apple restore is running; ProcessPurchase uses it to tell restored
    /// transactions from new ones.
    /// </summary>
    private bool m_bRestoringPurchases = false;
    /// <summary>
    /// Set by ProcessPurchase during a restore and passed to the RestorePurchases callback;
    /// PurchaseProduct clears it.
    /// </summary>
    private bool m_bFoundAIAPToRestore = false;

    /// <summary>
    /// Saved by Initialize and handed on in OnInitialized, because product data can only be
    /// requested once the store has answered.
    /// </summary>
    private OnRequestProductCallback m_pRequestProductInfoHandler;

    public override bool IsAvailable
	{
		// Also needs the product list, which OnInitializeFailed sets to null.
		get { return ( IsInitialized && m_pStoreProducts != null ); }
	}

	public override bool IsInitialized
	{
		get { return ( m_pStoreController != null && m_pExtensionProvider != null ); }
		// Assigning true has no effect; the state only becomes true through OnInitialized.
		set
		{
			if ( value == false )
			{
				m_pStoreController = null;
				m_pExtensionProvider = null;
			}
		}
	}

	public override string StoreType
	{
		get{ return "GoogleIAB"; }
	}

	public static string StoreName
	{
		// Every product is registered under this one store name in Initialize, so its
		// store-specific id is the product identifier itself.
		get { return GooglePlay.Name; }
	}

	public override void Initialize( List<RenrenorStoreProduct> lProducts, OnRequestProductCallback dRequestProductInfoHandler = null )
	{
		// Only a completed OnInitialized stops a second run; a call made while the first
		// initialization is still pending builds and starts again.
		if ( IsInitialized )
		{
			return;
		}

		m_pStoreProducts = lProducts;
        m_pRequestProductInfoHandler = dRequestProductInfoHandler;

        var pBuilder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );

        // Iterate each product header and request information about them to the platform.
        string sDebugStr = string.Empty;
        foreach ( RenrenorStoreProduct pProduct in lProducts )
		{
			if ( pProduct == null )
			{
				continue;
			}

			string ProductIdentifier = pProduct.ProductIdentifier;
			// The cast relies on RenrenorProductType's numeric values lining up with Unity's
			// ProductType.
			ProductType pProductType = (ProductType)pProduct.ProductType;
			IDs idforMac = new IDs { { ProductIdentifier, new string[] { StoreName } } };
			pBuilder.AddProduct( ProductIdentifier, pProductType, idforMac );
			sDebugStr += ".id[" + ProductIdentifier + "] t[" + pProductType + "] st[" + StoreName + "]" + "\n";
		}
		// Asynchronous: the outcome arrives later in OnInitialized or OnInitializeFailed, not on
		// return.
		UnityPurchasing.Initialize( this, pBuilder );
	}

    protected override void RequestProductData( string[] sProductsIdentifiers )
    {
        if ( !IsInitialized )
        {
            OnFinishRequestProductData( true, "Store is not initialized!"  );
            return;
        }

        try
        {
			// A null identifier array reports nothing at all.
			if ( sProductsIdentifiers != null )
			{
				int iCount = 0;
				for ( int i = 0; i < sProductsIdentifiers.Length; i++ )
				{
					// WithID gives null for an unknown identifier, which is counted as
					// unavailable.
					Product pProduct = m_pStoreController.products.WithID( sProductsIdentifiers[ i ] );
					if ( pProduct != null && pProduct.availableToPurchase == true )
					{
						iCount++;
					}
				}

				// With four identifiers of which three are found and purchasable, iCount is 3 and
				// the middle branch runs; the first argument is true on each failure path and
				// false whenever at least one product can be bought.
				if ( iCount == 0 )
				{
					OnFinishRequestProductData( true, "No products available for purchase! Check the product identifiers!" );
				}
				else if ( sProductsIdentifiers.Length > iCount ) 
				{ 
					OnFinishRequestProductData( false, "Some products are available!" ); 
				}
				else
				{
					OnFinishRequestProductData( false, "All products are available!" );
				}
			}
		}
        catch ( Exception pException )
        {
            OnFinishRequestProductData( true, pException.Message );
        }
    }

	protected override void PurchaseProduct( RenrenorStoreProduct pStoreProduct, int iAmount )
	{
		// A purchase started here is never part of a restore, so both restore flags are reset.
		m_bRestoringPurchases = false;
        m_bFoundAIAPToRestore = false;

        try
		{
			Product pProduct = m_pStoreController.products.WithID( pStoreProduct.ProductIdentifier );
			if ( pProduct != null && 
				 pProduct.availableToPurchase == true )
			{
                // The base call runs before InitiatePurchase, so its bookkeeping is done before
                // the store can call back.
                base.PurchaseProduct( pStoreProduct, iAmount );
                m_pStoreController.InitiatePurchase( pProduct );
			}
			else
			{
				OnPurchaseFail( "Purchase failed. Not purchasing product, either is not found or is not available for purchase" );
			}
		}
		catch ( Exception pException )
		{
            // A lookup on a null controller before initialization also ends up here.
            OnPurchaseFail( "Store threw an exception: " + pException.Message );
		}
    }

    public override PurchaseValidationData SavePurchaseValidationData( string sProductIdentifier, string sTransactionReceipt )
    {
        Debug.Log( "Receipt: " + sTransactionReceipt );

        try
        {
            // Expects the Unity IAP receipt JSON whose Payload field is itself a JSON string
            // holding the Google Play purchase json and signature.
            System.Collections.Hashtable pWrapper = Solmevio.JSON.MiniJSON.JsonDecode( sTransactionReceipt ) as System.Collections.Hashtable;
            string sPayload = pWrapper[ "Payload" ].ToString();

            System.Collections.Hashtable pPayloadWrapper = Solmevio.JSON.MiniJSON.JsonDecode( sPayload ) as System.Collections.Hashtable;

            PurchaseValidationData pPDataWrapper = base.SavePurchaseValidationData( sProductIdentifier, sTransactionReceipt );
            pPDataWrapper.Add( RECEIPT, pPayloadWrapper[ "json" ].ToString() );
            pPDataWrapper.Add( SIGNATURE, pPayloadWrapper[ "signature" ].ToString() );

            return pPDataWrapper;
        }
        catch ( Exception pException )
        {
            Debug.LogError( "[RenrenorUnityIAP-1]: An exception was throw when trying to parse transaction receipt from Android: " + pException.Message );
        }
        // Any parse failure, such as a receipt without these fields, falls back to data from a
        // fresh base call, without RECEIPT and SIGNATURE entries.
        return base.SavePurchaseValidationData( sProductIdentifier, sTransactionReceipt );
    }

    private void ConsumeProduct( PurchaseValidationData dPurchaseData )
    {
        ConsumeProduct( dPurchaseData.ProductIdentifier );
    }

    public void ConsumeProduct( string sProductID )
    {
        // GetProductByID accepts either the store-specific id or the plain id.
        Product pProduct = GetProductByID( sProductID );
        // Only consumables are confirmed, which lets them be bought again; other product types are
        // left as they are.
        if ( pProduct != null && pProduct.definition.type == ProductType.Consumable )
        {
            m_pStoreController.ConfirmPendingPurchase( pProduct );
        }
    }

    protected override void OnPurchaseFinish()
    {
        base.OnPurchaseFinish();
    }

	public override void RestorePurchases(Action<bool> bHasPurchases)
	{
        // Restore runs only on iOS and macOS players; elsewhere nothing happens and bHasPurchases
        // is never called.
        if ( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            m_bRestoringPurchases = true;

            IAppleExtensions pApple = m_pExtensionProvider.GetExtension<IAppleExtensions>();
			// bResults is not used; the callback reports whether ProcessPurchase saw any restored
			// transaction while the flag was set.
			pApple.RestoreTransactions( ( bool bResults ) => {
                if(bHasPurchases != null)
                {
                    bHasPurchases(m_bFoundAIAPToRestore);
                }
                m_bRestoringPurchases = false;
            } );
        }
    }

    public override void OnPurchaseValidated(PurchaseValidationData dPurchaseData)
    {
        // Do Nothing
    }

    public override void OnPurchaseNotValidated(PurchaseValidationData dPurchaseData)
    {
        // Do Nothing
    }

    public override void OnValidationFinished()
    {
        // Do Nothing
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Setting these two fields is what makes IsInitialized true.
		m_pStoreController = controller;
		m_pExtensionProvider = extensions;


        List<RenrenorStoreProduct> sValidProducts = new List<RenrenorStoreProduct>();
		foreach ( Product pProduct in m_pStoreController.products.all )
		{
            string sName = string.Empty;
            string sStore = StoreType;
            string sIdentifier = pProduct.definition.id;
			string TitleProduct = pProduct.metadata.localizedTitle;
			string DescriptionProduct = pProduct.metadata.localizedDescription;
			decimal dPrice = pProduct.metadata.localizedPrice;
			string sCurrencyCode = pProduct.metadata.isoCurrencyCode;
			string sPrice = pProduct.metadata.localizedPriceString;
			// Removes the numeric price from the formatted string to leave the symbol: "$0.99"
			// with price 0.99 gives "$". If the formatted number differs from decimal.ToString,
			// for example in its decimal separator, more than the symbol remains.
			string CurrencySymbol = sPrice == null ? "$" : sPrice.Replace( dPrice.ToString(), "");

            // Store products missing from the configuration are dropped, and configured products
            // the store did not return are left out of the new list.
            RenrenorStoreProduct pSProduct = GetProductByIdentifier( sIdentifier );
            if ( pSProduct != null )
			{
                sName = pSProduct.Name;

                pSProduct.SetProduct( sName, sStore, sIdentifier, pSProduct.ProductType, TitleProduct, DescriptionProduct, dPrice.ToString(), CurrencySymbol, sCurrencyCode, sPrice );
                sValidProducts.Add( pSProduct );

				if ( pSProduct.ProductType == RenrenorProductType.Consumable )
				{
					// A consumable that still holds a receipt at startup is confirmed here so it
					// can be bought again.
					if ( pProduct.hasReceipt == true )
					{
						ConsumeProduct( sIdentifier );
					}
				}

				if ( pSProduct.ProductType == RenrenorProductType.NonConsumable )
				{
					if ( pProduct.hasReceipt == true )
					{
						// Ownership is taken from the receipt Unity IAP holds for the product.
						pSProduct.AlreadyPurchased = true;
					}
				}
			}
		}
        // The old list object is cleared before the filtered one replaces it, so any other holder
        // of that list sees it empty.
        m_pStoreProducts.Clear();
        m_pStoreProducts = sValidProducts;

        // Chain the public method to ask for specific product information.
        RequestProductData( GetStoreProductsIdentifiers(), m_pRequestProductInfoHandler, true );
	}

	public void OnInitializeFailed( InitializationFailureReason error )
	{
        Debug.LogError( "OnInitializeFailed! " + error.ToString() );

        // Set FAIL state of the managment layer...
        m_pStoreController = null;
		m_pExtensionProvider = null;

        if ( m_pStoreProducts != null )
        {
            m_pStoreProducts.Clear();
        }
        m_pStoreProducts = null;

        IsInitialized = false;
    }

	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
	{
        // During a restore, a restored product becomes PurchasingProduct when none is set, found
        // by its store-specific id, which equals the identifier given the registration in
        // Initialize.
        if(m_bRestoringPurchases)
        {
            m_bFoundAIAPToRestore = true;
            if(PurchasingProduct == null)
            {
                string sPurchaseSku = e.purchasedProduct.definition.storeSpecificId;
                string sPurchaseId = e.purchasedProduct.definition.id;
                PurchasingProduct = GetProductByIdentifier( e.purchasedProduct.definition.storeSpecificId );
            }
        }

        

        if ( e != null && e.purchasedProduct != null )
		{
			// A purchased product that is no longer purchasable is reported as a failure.
			if ( e.purchasedProduct.availableToPurchase == true )
			{
				string sReceipt = e.purchasedProduct.receipt;
				if ( !string.IsNullOrEmpty( sReceipt ) )
				{
					OnPurchaseSuccess( sReceipt );
				}
				else
				{
					OnPurchaseFail( "Product had no receipt!" );
				}
			}
			else
			{
				OnPurchaseFail( "Purchased Product not available for purchase!" );
			}
		}
		else
		{
			OnPurchaseFail( "Purchased Product was null!" );
		}

		// turns into available to buy again and can be consumed if necessary
		ConsumeProduct( e.purchasedProduct.definition.id );



        if (m_bRestoringPurchases)
        {
            PurchasingProduct = GetProductByIdentifier( e.purchasedProduct.definition.storeSpecificId );
            Debug.LogError( "do not know what should I do with this part of code... we have to check the flow. Runner dependency" );
        }
        else
        {
            PurchasingProduct = GetProductByIdentifier(e.purchasedProduct.definition.storeSpecificId);
        }

        // mandatory if done withPurchaseProcessingResult.Pending  // https://docs.unity3d.com/Manual/UnityIAPProcessingPurchases.html
        return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed( Product i, PurchaseFailureReason p )
	{
        Debug.LogError("OnPurchaseFailed!");

        string sFullReason = "Purchase with Transaction ID: [" + i.transactionID + "] failed. Reason: [" + p.ToString() + "]";
        // A user cancel goes to OnPurchaseCancel; every other reason counts as a failure.
        if ( p != PurchaseFailureReason.UserCancelled )
        {
            OnPurchaseFail( sFullReason );
        }
		else
		{
			OnPurchaseCancel( sFullReason );
		}
	}

    #region GET

    protected Product GetProductByID( string sID )
    {
        // Linear scan returning the first product whose store-specific id or plain id matches, or
        // null when none does.
        foreach ( Product pProduct in m_pStoreController.products.all )
        {
            if ( pProduct.definition.storeSpecificId == sID || pProduct.definition.id == sID )
            {
                return pProduct;
            }
        }
        return null;
    }

    public override RenrenorStoreProduct GetProductByIdentifier(string sIdentifier)
    {
        return base.GetProductByIdentifier(sIdentifier);
    }
    #endregion
    private string ProductToString( Product pProd )
    {
        // Builds a one-line dump of a product's availability, definition, metadata and receipt for
        // logging.
        string sResult = 
               " availableToPurchase[" + pProd.availableToPurchase + "]" +
               " d.id[" + pProd.definition.id + "]" +
               " d.storeSpecificId[" + pProd.definition.storeSpecificId + "]" +
               " d.type[" + pProd.definition.type + "]" +
               " hasReceipt[" + pProd.hasReceipt + "]" +

               " met.isoCurrencyCode[" + pProd.metadata.isoCurrencyCode + "]" +
               " met.localizedDescription[" + pProd.metadata.localizedDescription + "]" +
               " met.localizedPrice[" + pProd.metadata.localizedPrice + "]" +
               " met.localizedPriceString[" + pProd.metadata.localizedPriceString + "]" +
               " met.localizedTitle[" + pProd.metadata.localizedTitle + "]" +

               " receipt[" + pProd.receipt + "]" +
               " transactionID[" + pProd.transactionID + "]";
        return sResult;
    }
}
