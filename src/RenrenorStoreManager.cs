/*
 * Groups several RenrenorStore components and routes product setup, product-data requests,
 * purchases and status queries to them. Products go to the first store whose type matches.
 * Purchases go to the first store that knows the product name, and that store is remembered for
 * ClearTransactionInfo. RequestProductData counts completions across all stores and calls the
 * caller's callback once the count matches the store total. Status checks such as CanMakePayments
 * require every store to agree.
 */
using Solmevio.Store;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RenrenorStoreManager : MonoBehaviour, IPausable
{
    [SerializeField]
    protected RenrenorStore[] m_pStores;

    private int                             m_iReceivedProductDataCounter;
    private RenrenorStore.OnRequestProductCallback   m_pOnRequestProduct;
    private RenrenorStore                        m_pLastStore;
    
    public void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, so the array is
        // filled with every RenrenorStore found in the open scene.
        m_pStores = FindObjectsOfType<RenrenorStore>();
    }

    public bool ContainsStore(AvailableStore eStore)
    {
        // Only logs when the list is empty; the search below still runs.
        ValidateStores();
        foreach(RenrenorStore eSt in GetStores())
        {
            if(eSt != null && eSt.GetStoreType() == eStore)
            {
                return true;
            }
        }
        return false;
    }

    public RenrenorStore[] GetStores()
    {
        List<RenrenorStore> aStores = new List<RenrenorStore>();
        // Null slots are skipped, so Length here counts only live stores.
        // OnFinishRequestProductData relies on that count.
        for(int i = 0; i < m_pStores.Length; i++)
        {
            if(m_pStores[i] != null)
            {
                aStores.Add(m_pStores[i]);
            }
        }
        return aStores.ToArray();
    }

    public RenrenorStore GetLastStore()
    {
        return m_pLastStore;
    }

    public string GetDebugStores()
    {
        string sRes = string.Empty;
        foreach(RenrenorStore eSt in GetStores())
        {
            sRes += eSt.GetStoreName() + "   ";
        }
        return sRes;
    }
    
    public RenrenorStore GetStoreByType(AvailableStore eStore)
    {
        foreach(RenrenorStore eSt in GetStores())
        {
            if(eSt != null && eSt.GetStoreType() == eStore)
            {
                return eSt;
            }
        }
        return null;
    }

    public RenrenorStore GetStoreByProductName(string sName)
    {
        // Searches the raw array in order, so when two stores hold the same name the earlier slot
        // wins.
        for(int i = 0; i < m_pStores.Length; i++)
        {
            if(m_pStores[i] != null && m_pStores[i].GetProductByName(sName) != null)
            {
                return m_pStores[i];
            }
        }
        return null;
    }

    public StoreProduct GetProductByName(string sName)
    {
        for(int i = 0; i < m_pStores.Length; i++)
        {
            if(m_pStores[i] != null)
            {
                StoreProduct eProduct = m_pStores[i].GetProductByName(sName);
                if(eProduct != null)
                {
                    return eProduct;
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// Each product goes to the store whose type equals its StoreType. Null products and products
    /// for absent store types are logged and skipped, and the rest of the list continues.
    /// </summary>
    public void InitializeStores(List<StoreProduct> pProducts)
    {
        try
        {
            if(pProducts != null)
            {
                for(int i = 0; i < pProducts.Count; i++)
                {
                    if(pProducts[i] != null)
                    {
                        RenrenorStore eStore = GetStoreByType(pProducts[i].StoreType);
                        if(eStore != null)
                        {
                            Log("Adding product["+pProducts[i].Name+"]to:"+eStore.GetStoreType().ToString());
                            eStore.AddProduct(pProducts[i]);
                        }
                        else
                        {
                            Log("Store not available:" + pProducts[i].StoreType.ToString());
                        }
                    }
                    else
                    {
                        Debug.LogError("Trying to add a null product");
                    }
                }
            }
        }
        catch(Exception e)
        {
            // Any exception ends the loop, so products after the failing one are not added. Only
            // the stack trace is logged.
            Debug.LogError("Error while trying to initialize stores:" + e.StackTrace);
        }
    }
        
    public void AddProductHeader(string sName, AvailableStore eStore, string sIdentifier)
    {
        if(!ContainsStore(eStore))
        {
            return;   
        }
        RenrenorStore eSt = GetStoreByType(eStore);
        // ContainsStore succeeded, so GetStoreByType returns a store here.
        eSt.AddProductHeader(sName, sIdentifier);
    }

    public string[] GetIdentifiersByType(AvailableStore eStore)
    {
        RenrenorStore eSt = GetStoreByType(eStore);
        List<string> aIdentifiers = new List<string>();
        if(eSt != null && eSt.GetProducts() != null)
        {
            foreach(StoreProduct eItem in eSt.GetProducts())
            {
                // Keeps only products whose own StoreType matches, so mismatched entries in a
                // store's list send no identifier.
                if (eItem.StoreType == eStore)
                {
                    aIdentifiers.Add(eItem.ProductIdentifier);
                }
            }
        }
        return aIdentifiers.ToArray();
    }

    public bool IsProductAvailable(string sName)
    {
        return GetStoreByProductName(sName) != null;
    }

    public void RequestProductData(RenrenorStore.OnRequestProductCallback pOnRequestProductCallback, bool bShouldChange)
    {
        m_pOnRequestProduct = pOnRequestProductCallback;
        // The counter is shared across calls, so starting a new request before the previous one
        // finishes mixes both sets of completions.
        m_iReceivedProductDataCounter = 0;

        ValidateStores();
        foreach (RenrenorStore eSt in GetStores())
        {
            if (eSt == null)
            {
                Log("eSt == null!!");
                continue;
            }
            // Each store gets only the identifiers of its own type and reports back through
            // OnFinishRequestProductData.
            eSt.RequestProductData(GetIdentifiersByType(eSt.GetStoreType()),OnFinishRequestProductData , bShouldChange);
        }
    }

    private void OnFinishRequestProductData(bool Error, string sMessage)
    {
        m_iReceivedProductDataCounter++;
        Log("OnFinishRequestProductData bError[" + Error + "] sMessage[" + sMessage + "] count[" + m_iReceivedProductDataCounter + "/" + GetStores().Length + "]");
        // Only the arguments of the last report reach the caller. Example: with two stores, if the
        // first reports an error and the second succeeds, the callback gets the second's values.
        // With no live stores, nothing is requested and the callback never runs.
        if (m_iReceivedProductDataCounter == GetStores().Length)
        {
            if (m_pOnRequestProduct != null)
            {
                m_pOnRequestProduct(Error, sMessage);
            }
        }
    }

    public void PurchaseProductByProductName(string sName, int iAmount, System.Action<string> pPurchaseSuccess, System.Action<string> pPurchaseFailed, System.Action<string> pPurchaseCancelled){

        RenrenorStore store = GetStoreByProductName(sName);

        if(store == null)
        {
            Debug.LogError("No store found for this product:" + sName);
            // The failure callback is invoked directly, so the caller must pass a non-null one.
            pPurchaseFailed("NO STORE FOUND");
            return;
        }

        StoreProduct prod = store.GetProductByName(sName);

        if(store != null && prod != null)
        {
            // Set only when a purchase starts. ClearTransactionInfo needs at least one purchase
            // through this method first.
            m_pLastStore = store;
            store.StartPurchase(prod, iAmount, pPurchaseSuccess, pPurchaseFailed, pPurchaseCancelled);
        }
        else
        {
            Debug.LogError("Invalid Identifier");
        }

    }

    public bool HasPendentPurchase()
    {
        // Returns false unconditionally, with no store consulted.
        return false;
    }

    public void ClearTransactionInfo()
    {
        GetLastStore().ClearTransactionInfo();
    }

    public void ClearCallbacks()
    {
        foreach (RenrenorStore eSt in GetStores())
        {
            eSt.ClearLocalSave();
        }
    }
    
    public bool CanMakePayments()
    {
        // All stores must allow payments. With no live stores, the loop is empty and the result is
        // true.
        foreach(RenrenorStore eSt in GetStores())
        {
            if(!eSt.CanMakePayments())
            {
                return false;
            }
        }
        return true;
    }

    public bool IsStoreAvailable()
    {
        // Like CanMakePayments: one unavailable store makes the whole result false, and an empty
        // list gives true.
        foreach(RenrenorStore eSt in GetStores())
        {
            if(!eSt.IsStoreAvailable())
            {
                return false;
            }
        }
        return true;
    }

    public void Clear()
    {
        foreach (RenrenorStore eSt in GetStores())
        {
            eSt.ClearCache();
        }
    }

    public static void Log(string sLog)
    {
        Debug.Log(sLog);
    }



    public void InitializePausable()
    {
        // Registers this manager with the shared RenrenorPausable singleton, which can then query
        // IsExecuting.
        SingletonClass<RenrenorPausable>.GetInstance().AddPausable(this);
    }

    public bool IsExecuting()
    {
        // True while any single store is still requesting its item list.
        foreach (RenrenorStore eSt in GetStores())
        {
            if (eSt.IsRequestingItemList())
            {
                return true;
            }
        }
        return false;
    }


    #region Validation Methods

    public void ValidateStores()
    {
        // Only logs an error; callers continue with whatever GetStores returns.
        if (GetStores().Length <= 0)
        {
            Debug.LogError("RenrenorStoreManager has no stores in instance. Just call Reset to fix");
        }
    }

    #endregion
}
