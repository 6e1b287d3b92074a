/*
 * Fills a ScrollRect on the same GameObject with purchasable products. Initialize runs once: it
 * configures the file system and builds a store config that lists four consumable packs under both
 * the "UnityIAP" and "UnityEditorStore" keys. It also adds a RenrenorUnityIAPPurchaseValidator to
 * this GameObject and starts a coroutine. That coroutine waits until the store manager reports
 * initialized, gathers products from every available store, and spawns one pooled ProductUI per
 * product into the scroll content, one per frame.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Collections;
using Solmevio.Patterns;
using UnityEngine.UI;
using Solmevio.Spawnpool;
using Solmevio.Store;
using Solmevio.FileSystem;

public class SetProducts : MonoBehaviour
{
	[SerializeField]
	private RenrenorStoreManager m_pRenrenorStoreManager;
	[SerializeField]
	private RenrenorFileSystem m_pRenrenorFileSystem;
	[SerializeField]
	private SpawnPool m_pProductPool;

	private ScrollRect m_pScrollRect;
	private RenrenorFileSystemConfig m_pFileSystemConfig;
	private RenrenorStoreConfig m_pStoreConfig;
	private bool m_bInitialized;

	public void Initialize()
	{
		if ( !m_bInitialized )
		{
			// Get the ScrollRect component
			if ( m_pScrollRect == null )
			{
				m_pScrollRect = GetComponent<ScrollRect>();
			}

			// Check Managers
			if ( m_pRenrenorFileSystem != null )
			{
				m_pFileSystemConfig = GenerateFileSystemConfig();
				m_pRenrenorFileSystem.Initialize( m_pFileSystemConfig );
			}

			// Check Store
			if ( m_pRenrenorStoreManager != null )
			{
				m_pStoreConfig = GenerateRenrenorStoreConfig();
				// Store initialization finishes asynchronously; WaitForStoreInit polls for it.
				m_pRenrenorStoreManager.Initialize( m_pStoreConfig, null );
				StartCoroutine( WaitForStoreInit() );
			}

			// Set even when both managers are missing, so a later call does nothing.
			m_bInitialized = true;
		}
	}

	private RenrenorStoreConfig GenerateRenrenorStoreConfig()
	{
		RenrenorStoreConfig dConfig = new RenrenorStoreConfig();

		// ---------------------------------------------------
		// set Unity IAP products for OS stores
		// ---------------------------------------------------

		dConfig.ProductDictionary.Add("UnityIAP", new List<RenrenorStoreProduct>());
		// Both lists use the same identifiers; Unity IAP entries carry the Google Play store name.
		dConfig.ProductDictionary["UnityIAP"].Add(GenerateWithId("Pack 1", RenrenorUnityIAP.StoreName, "oktmovile.coins.pack1"));
		dConfig.ProductDictionary["UnityIAP"].Add(GenerateWithId("Pack 2", RenrenorUnityIAP.StoreName, "oktmovile.coins.pack2"));
		dConfig.ProductDictionary["UnityIAP"].Add(GenerateWithId("Pack 3", RenrenorUnityIAP.StoreName, "oktmovile.coins.pack3"));
		dConfig.ProductDictionary["UnityIAP"].Add(GenerateWithId("Pack 4", RenrenorUnityIAP.StoreName, "oktmovile.coins.pack4"));

		// ---------------------------------------------------
		// Set Editor Store Products
		// ---------------------------------------------------

		dConfig.ProductDictionary.Add("UnityEditorStore", new List<RenrenorStoreProduct>());
		dConfig.ProductDictionary["UnityEditorStore"].Add(GenerateWithId("Pack 1", "UnityEditorStore", "oktmovile.coins.pack1"));
		dConfig.ProductDictionary["UnityEditorStore"].Add(GenerateWithId("Pack 2", "UnityEditorStore", "oktmovile.coins.pack2"));
		dConfig.ProductDictionary["UnityEditorStore"].Add(GenerateWithId("Pack 3", "UnityEditorStore", "oktmovile.coins.pack3"));
		dConfig.ProductDictionary["UnityEditorStore"].Add(GenerateWithId("Pack 4", "UnityEditorStore", "oktmovile.coins.pack4"));

        // ---------------------------------------------------
        // Purchase Validator Configuration
        // ---------------------------------------------------

        RenrenorUnityIAPPurchaseValidator pUnityIAPPurchaseValidator = gameObject.AddComponent<RenrenorUnityIAPPurchaseValidator>();
        dConfig.PurchaseValidator = pUnityIAPPurchaseValidator;

        return dConfig;
	}

	private RenrenorStoreProduct GenerateWithId(string sName, string sStore, string sProdId)
	{
		RenrenorStoreProduct pProduct = new RenrenorStoreProduct();
		// Every pack is registered as consumable.
		pProduct.SetProductHeader(sName, sStore, sProdId, RenrenorProductType.Consumable);
        return pProduct;
	}

	private RenrenorFileSystemConfig GenerateFileSystemConfig()
	{
		RenrenorFileSystemConfig pFSConfig = new RenrenorFileSystemConfig( true, "FILE_SYSTEM_PASSWORD_PLACEHOLDER", CompressionType.NONE, HashType.NONE, "meta/" );

		return pFSConfig;
	}

	private IEnumerator WaitForStoreInit()
	{
		// Polled each frame; if the store never initializes, no products appear and the coroutine
		// keeps waiting.
		yield return new WaitUntil( () => { return ( m_pRenrenorStoreManager != null && m_pRenrenorStoreManager.IsInitialized ); } );

		List<RenrenorStoreProduct> lProducts = new List<RenrenorStoreProduct>();
		// A product offered by two available stores is added twice.
		foreach ( var pStore in m_pRenrenorStoreManager.Stores )
		{
			if ( pStore.IsAvailable )
			{
				foreach ( var pProduct in pStore.AvailableProducts )
				{
					lProducts.Add( pProduct );
				}
			}
		}

		foreach ( var pItem in lProducts )
		{
			ProductUI pProductUI = m_pProductPool.Spawn<ProductUI>();
			pProductUI.LoadProduct( pItem );
			RectTransform pRectTransform = pProductUI.GetComponent<RectTransform>();
			// SetParent keeps world position, which can change the local scale, so the scale is
			// reset to one.
			pRectTransform.SetParent( m_pScrollRect.content );
			pRectTransform.localScale = Vector3.one;

            // Yielding after each product spreads spawning over frames.
            yield return null;
		}
	}
}
