/*
 * Sets up the store once game data is available. Start launches a coroutine that asks the game
 * manager to set up its data reader, waits for the downloader to finish, and then builds the store
 * configuration from the downloaded files. With a config, the store is initialized with a product
 * callback, and purchases are validated at once if the web service is already ready. A null config
 * is only logged.
 */
using System.Collections;
using System.Collections.Generic;
using Solmevio.Store;
using Solmevio.Patterns;
using UnityEngine;

/// <summary>
/// Shop initializer. Waits for the game data, then initializes the store.
/// </summary>
public class ShopInitializer : MonoBehaviour
{
    void Start()
    {
        StartCoroutine( Initialize() );
    }

    IEnumerator Initialize()
    {
        SingletonClass<GameManager>.GetInstance().SetupGameDataReader();
        // Yielding null resumes the loop on the next frame, so it polls without blocking; it never
        // ends if the download never completes.
        while (!GameDataDownloader.GetInstance().IsDownloadComplete())
        {
            yield return null;
        }
        SetupStoreProducts();                
    }
    
    public void SetupStoreProducts()
    {
        RenrenorStoreConfig storeConfig =  RenrenorStoreConfigHelper.GenerateRenrenorStoreConfig();
        if (storeConfig != null)
        {
			RenrenorDirect.Store.Initialize(storeConfig, OnRequestProductCallback);
            
            // retry validation if web is ready.
            if(GameWebService.GetInstance().IsReady())
            {
                RenrenorDirect.Store.ValidateAllPurchases("Sequential", null);
            }
        }
        else
        {
            Debug.LogError("null Store Config...");
        }
    }


    void OnRequestProductCallback(bool bError, string sMessage)
    {
        bool bRestored = false;
        bool bHasPurchased = false;

        Debug.Log("result: bRestored["+bRestored + "] bHasPurchased["+bHasPurchased+"]" );
    }
}
