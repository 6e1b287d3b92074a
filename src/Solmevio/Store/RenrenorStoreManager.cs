/*
 * Discovers the store components under this object, hands each one the products configured for its
 * store type, and counts product data completions until every registered store has answered before
 * reporting to the caller. Purchases are routed to one store by product name or store type, and
 * that store is remembered as the last used. Receipts that stores save to the shared validation
 * file are read back here, sent to the configured IPurchaseValidator one after another or all at
 * once, and removed from the file when the result allows. Awake must have run before Initialize,
 * since store discovery returns early while the list is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Solmevio.Exceptions;
using Solmevio.Exceptions.Store;
using Solmevio.FileSystem;
using Solmevio.JSON;

namespace Solmevio.Store {
	public class RenrenorStoreManager : MonoBehaviour {
        public const string SEQUENTIAL_VALIDATION = "Sequential";
        public const string PARALLEL_VALIDATION = "Parallel";
        public const string UNVALIDATED_PURCHASES_KEY = "UnvalidatedPurchases";

        protected List<IRenrenorStore> m_lStores;
		/// <summary>
		/// Stores that had at least one successful validation during a sequential run; each gets
		/// OnValidationFinished once when the run ends, then the list is emptied.
		/// </summary>
		protected List<IRenrenorStore> m_lValidatingStores = new List<IRenrenorStore>();

		// IAP configuration
		protected RenrenorStoreConfig m_pConfiguration;

        /// <summary>
        /// Counts product data completions and is compared with m_lStores.Count; only
        /// RequestProductData resets it, UpdateExistingStores does not.
        /// </summary>
        private int m_iReceivedProductDataCounter = 0;

        /// <summary>
        /// Caller's callback, invoked once when the counter reaches the store count; each
        /// UpdateExistingStores or RequestProductData call replaces it.
        /// </summary>
        private OnRequestProductCallback m_pOnRequestProduct;

		// get the last used store for on purchase validation comparison
		private IRenrenorStore m_pLastStore;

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

        #region Properties Queries
        public RenrenorStoreConfig CurrentRenrenorStoreConfig { get {  return m_pConfiguration; } }

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Returns a new array on each read, so changing it does not change the registered list;
        /// null only before Awake.
        /// </summary>
        public IRenrenorStore[] Stores
        {
            get
            {
                if (m_lStores != null)
                {
                    return m_lStores.ToArray();
                }
                return null;
            }
        }
        #endregion

        #region MonoBehaviour Methods
        private void Awake() {
			IsInitialized = false;
			m_lStores = new List<IRenrenorStore>();
		}
		#endregion

		/// <summary>
		/// Method to initialize the store prefab
		/// </summary>
		/// <param name="pConfig">Store config object with products</param>
		public void Initialize(RenrenorStoreConfig pConfig, OnRequestProductCallback dRequestProductDataHandler = null) {
			// IsInitialized turns true only when every registered store has answered its product
			// request, so a second call made before that point still goes through and replaces the
			// configuration.
			if (IsInitialized) {
				Log("[RenrenorStoreManager] Already Initialized the RenrenorStoreManager. If you want to reinitialize the implementations see RenrenorStoreManager::InitializeStores.");
				return;
			}

			m_pConfiguration = pConfig;

			// Initialize Stores with products
			UpdateExistingStores(true, dRequestProductDataHandler);
		}

		public void UpdateExistingStores(bool bShouldReplace, OnRequestProductCallback dRequestProductDataHandler) {
			if (m_lStores == null) {
				return;
			}

			// Reset on a RenrenorBaseStore sets its IsInitialized to false; after Clear every
			// child store counts as new and is initialized again below.
			if (bShouldReplace) {
				for (int i = 0; i < m_lStores.Count; i++) {
					m_lStores[i].Reset();
				}

				m_lStores.Clear();
			}

			// Replaced even when null, which drops any callback set by an earlier call.
			m_pOnRequestProduct = dRequestProductDataHandler;

			// Unity's GetComponentsInChildren also returns components on this object itself and,
			// by default, skips inactive children.
			IRenrenorStore[] pStores = this.GetComponentsInChildren<IRenrenorStore>();

			if (pStores != null) {
				foreach (IRenrenorStore s in pStores) {
					// With bShouldReplace false this skips stores already registered, so only
					// stores added to the hierarchy since the last call are initialized.
					if (m_lStores.Contains(s)) {
						continue;
					}

					m_lStores.Add(s);

					// The store is registered before this block, so if the configuration is
					// missing or the lookup throws, the error is only logged and the store stays
					// in m_lStores without being initialized.
					try {
						if (m_pConfiguration.ProductDictionary.ContainsKey(s.StoreType)) {
							List<RenrenorStoreProduct> lProducts = m_pConfiguration.ProductDictionary[s.StoreType];
							// For a RenrenorBaseStore, Initialize keeps the list and issues a
							// product request that later calls back into
							// OnFinishRequestProductData here.
							s.Initialize(lProducts, new OnRequestProductCallback(OnFinishRequestProductData));
							Log("initializing " + s.StoreType);
						} else {
							// This store still counts toward m_lStores.Count, which
							// OnFinishRequestProductData compares its counter against, yet gets no
							// request from here.
							Debug.LogWarning("Store [" + s.StoreType + "] not presented in ProductDictionary");
						}
					} catch (Exception err) {
						Debug.LogError("UpdateExistingStores.Error getting lProducts from storetype: " + s.StoreType + " Full Error: " + err);
					}
				}
			}
		}
		#region Queries/Getters
		//-----------------------------------------------------------------------------
		// Getters
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Check if a store of the given type exists
		/// </summary>
		/// <returns>true if the store exists</returns>
		public bool ContainsStore(string eStore) {
			// VerifyStoresIntegrity only logs for an empty list; the match below is an exact,
			// case-sensitive StoreType comparison.
			VerifyStoresIntegrity();
			foreach (IRenrenorStore s in m_lStores) {
				if (s != null) {
					if (s.StoreType == eStore)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns last used store
		/// </summary>
		public IRenrenorStore GetLastStore() {
			return m_pLastStore;
		}

		/// <summary>
		/// Get Store by type
		/// </summary>
		/// <param name="eStore">Type name</param>
		/// <returns>Return Store</returns>
		public IRenrenorStore GetStoreByType(string eStore) {
			// Returns the first registered store with that StoreType, in discovery order.
			if (m_lStores != null) {
				foreach (IRenrenorStore s in m_lStores) {
					if (s != null) {
						if (s.StoreType == eStore) {
							return s;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first store whose own product list holds this name; when two stores list the
		/// same name, list order decides which one handles a purchase.
		/// </summary>
		public IRenrenorStore GetStoreByProductName(string sName) {
			if (m_lStores != null) {
				for (int i = 0; i < m_lStores.Count; i++) {
					if (m_lStores[i] != null) {
						if (m_lStores[i].GetProductByName(sName) != null) {
							return m_lStores[i];
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Get all available products
		/// </summary>
		/// <returns>return products available</returns>
		public List<RenrenorStoreProduct> GetAvailableProducts() {
			List<RenrenorStoreProduct> lProducts = new List<RenrenorStoreProduct>();
			// Products are concatenated in store order without removing duplicates; stores with
			// IsAvailable false contribute nothing.
			foreach (IRenrenorStore s in Stores) {
				if (s != null && s.IsAvailable) {
					lProducts.AddRange(s.AvailableProducts);
				}
			}

			return lProducts;
		}

		/// <summary>
		/// Get product identifiers by store type
		/// </summary>
		/// <param name="eStore">Store Type Name</param>
		public string[] GetIdentifiersByStore(string eStore) {
			List<string> lIds = new List<string>();

			IRenrenorStore s = GetStoreByType(eStore);

			if (s != null && s.AvailableProducts != null) {
				foreach (RenrenorStoreProduct p in s.AvailableProducts) {
					// Keeps only products whose own StoreType matches, so a product tagged "B"
					// inside store "A"'s list is left out of store "A"'s identifiers.
					if (p.StoreType == eStore)
						lIds.Add(p.ProductIdentifier);
				}
			}
			return lIds.ToArray();
		}

		/// <summary>
		/// Check if product is available in any store we have
		/// </summary>
		/// <param name="sName">Name of product</param>
		/// <returns>true if is available</returns>
		public bool IsProductAvailable(string sName) {
			return GetStoreByProductName(sName) != null;
		}

		/// <summary>
		/// Get a product by name
		/// </summary>
		/// <param name="sName">Name of product</param>
		/// <returns>product</returns>
		public RenrenorStoreProduct GetProductByName(string sName) {
			if (m_lStores != null) {
				for (int i = 0; i < m_lStores.Count; i++) {
					if (m_lStores[i] != null) {
						RenrenorStoreProduct p = m_lStores[i].GetProductByName(sName);
						if (p != null) {
							return p;
						}
					}
				}
			}

			return null;
		}

		public RenrenorStoreProduct GetProductByIdentifier(string sName) {
			if (m_lStores != null) {
				for (int i = 0; i < m_lStores.Count; i++) {
					if (m_lStores[i] != null) {
						RenrenorStoreProduct p = m_lStores[i].GetProductByIdentifier(sName);
						if (p != null) {
							return p;
						}
					}
				}
			}

			return null;
		}
		#endregion

		#region RequestProductData
		public void RequestProductData(OnRequestProductCallback pOnRequestProductCallback, bool bShouldChange) {
			// Both the callback and the counter are reset, so completions from an earlier request
			// that arrive later count toward this one.
			m_pOnRequestProduct = pOnRequestProductCallback;
			m_iReceivedProductDataCounter = 0;

			VerifyStoresIntegrity();

			#region Request product data in each store
			// Each entry is cast to RenrenorBaseStore, so an IRenrenorStore that is not derived from
			// it throws an InvalidCastException.
			foreach (RenrenorBaseStore eSt in m_lStores) {
				if (eSt == null) {
					Log("eSt == null!!");
					continue;
				}

				// With bShouldChange false, RenrenorBaseStore calls
				// OnFinishRequestProductData(false, "success") at once and clears its callback
				// before starting the native request, so each such store counts here immediately.
				eSt.RequestProductData(GetIdentifiersByStore(eSt.StoreType), new OnRequestProductCallback(OnFinishRequestProductData), bShouldChange);
			}
			#endregion
		}

		/// <summary>
		/// Method to check if all product data was downloaded from stores
		/// </summary>
		/// <param name="bError">Indicates if any errors ocurred.</param>
		/// <param name="sMessage">Error message, when $Error is true.</param>
		private void OnFinishRequestProductData(bool bError, string sMessage) {
			// Only the call that makes the counter equal m_lStores.Count reports, forwarding that
			// last store's values. Example: two stores, the first answers (true, "timeout"), the
			// second (false, "success"); the caller sees (false, "success") and IsInitialized
			// becomes true. Calls past the count never report again.
			m_iReceivedProductDataCounter++;

			Log("OnFinishRequestProductData bError[" + bError + "] sMessage[" + sMessage + "] count[" + m_iReceivedProductDataCounter + "/" + m_lStores.Count + "]");
			if (m_iReceivedProductDataCounter == m_lStores.Count) {
                IsInitialized = true;
				if (m_pOnRequestProduct != null)
                    m_pOnRequestProduct(bError, sMessage);
			}
		}
        #endregion

        #region Purchase Methods
        public void PurchaseProductByProductName(string sName, int iAmount, Action<string> pPurchaseSuccess, Action<string> pPurchaseFailed, Action<string> pPurchaseCancelled)
        {
            IRenrenorStore pStore = GetStoreByProductName(sName);

			if (pStore == null) {
				Debug.LogError("No store found for this product:" + sName);
				// pPurchaseFailed is invoked without a null check here and below, so callers must
				// always supply it.
				pPurchaseFailed("NO STORE FOUND");
				return;
			} else {
				PurchaseProductByStore(pStore.StoreType, sName, iAmount, pPurchaseSuccess, pPurchaseFailed, pPurchaseCancelled);
			}
        }

        public void PurchaseProductByStore(string sStore, string sName, int iAmount, Action<string> pPurchaseSuccess, Action<string> pPurchaseFailed, Action<string> pPurchaseCancelled)
		{
			IRenrenorStore pStore = GetStoreByType(sStore);
			if(pStore == null)
			{
				pPurchaseFailed("Store " + sStore + " not found.");
				return;
			}
			// When the store has no product with this name, only an error is logged and none of
			// the three callbacks fire.
			RenrenorStoreProduct pProduct = pStore.GetProductByName(sName);

			if (pStore != null && pProduct != null) {
				// Remembered before the purchase starts, so GetLastStore returns this store even
				// if the purchase later fails or is cancelled.
				m_pLastStore = pStore;
				pStore.Purchase(pProduct, iAmount, pPurchaseSuccess, pPurchaseFailed, pPurchaseCancelled);
			} else {
				Debug.LogError("Invalid Identifier");
			}
		}
        #endregion

        #region Restore Purchases
        /// <summary>
        /// Indicates if all stores are available
        /// </summary>
        /// <returns>true if all stores have IsAvailable set to true</returns>
        public bool IsStoreAvailable()
        {
            if (m_lStores == null)
                return false;

            // An empty list passes the loop and returns true.
            foreach (IRenrenorStore s in m_lStores)
            {
                if (!s.IsAvailable)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Indicates if one store has IsRestorePurchasesAvailable property set to true
        /// </summary>
        /// <returns>true if one store may proceed with Restore Purchases operation</returns>
        public bool IsRestorePurchasesAvailable()
		{
			if (m_lStores == null)
				return false;

			foreach (IRenrenorStore s in m_lStores)
			{
                if (s != null && s.IsRestorePurchasesAvailable)
                {
                    return true;
                }
			}

			return false;
		}

		public void RestorePurchases(Action<bool> bHasPurchases)
		{
            // The callback goes to every available store, so with two available stores it can be
            // called twice; the default RenrenorBaseStore implementation calls it with false.
            foreach (IRenrenorStore s in m_lStores)
			{
				if (s != null && s.IsAvailable) {
					s.RestorePurchases(bHasPurchases);
				}
			}
		}
        #endregion

        #region Validation Methods
        /// <summary>
        /// Verifies that there is saved data for unvalidated purchases
        /// </summary>
        /// <returns>True if there is any saved purchase data which has not been validated</returns>
        public bool HasUnvalidatedPurchases()
        {
            if (FileSystem == null)
            {
				throw new NotInitializedException("[RenrenorStoreManager] No RenrenorFileSystem found. Failure load local purchase data. " +
					"Please ensure that an RenrenorFileSystem object exists and is initialized in the scene.");
            }

            string data = string.Empty;

            // True only when the file loads and parses to at least one entry; a missing or
            // unreadable file yields false.
            if (FileSystem.TryLoadFileStringContent(RenrenorBaseStore.ValidationDataFileName, "json", out data))
            {
                PurchaseValidationData[] purchases = JsonObjectHelper.ParseJsonArray
                    <PurchaseValidationData>(data);

                return (purchases.Length > 0);
            }

            return false;
        }

        /// <summary>
        /// Obtains a list of all unvalidated purchases
        /// </summary>
        /// <returns>A list of PurchaseValidationData instances with local purchase data</returns>
        protected List<PurchaseValidationData> GetUnvalidatedPurchasesData()
        {
            // This check throws NotInitializedException when no RenrenorFileSystem exists; the
            // file is then read a second time below, and a load failure there yields an empty
            // list.
            if (!HasUnvalidatedPurchases())
            {
                return new List<PurchaseValidationData>();
            }

            string data = null;

            try
            {
                data = FileSystem.LoadFileStringContent(RenrenorBaseStore.ValidationDataFileName, "json");
            }
            catch
            {
                return new List<PurchaseValidationData>();
            }

            List<PurchaseValidationData> loadedPurchase = new List<PurchaseValidationData>
                (JsonObjectHelper.ParseJsonArray<PurchaseValidationData>(data));

            return loadedPurchase;
        }

        /// <summary>
        /// Sends validation requests for all unvalidated purchases
        /// </summary>
        public void ValidateAllPurchases(string sValidationType = SEQUENTIAL_VALIDATION, 
			Action<PurchaseValidationResult, PurchaseValidationData> OnPurchaseValidationResult = null)
        {
            Log("ValidateAllPurchases sValidationType["+sValidationType+"]");
            // Get the validator instance ready
            IPurchaseValidator pValidator = m_pConfiguration.PurchaseValidator;
            // Checked before any file access, so a missing validator throws even when there is
            // nothing to validate.
            if (pValidator == null)
            {
				throw new NoValidatorDefinedException("[RenrenorStoreManager] No IPurchaseValidator configured! "+
					"Check the creation of the RenrenorStoreConfig object and ensure that it has a IPurchaseValidator "+
					"set if you wish the validation to function.");
            }

            // Load existing data
            List<PurchaseValidationData> lPurchases = GetUnvalidatedPurchasesData();

            // Returning here means the completion callback never runs, so no store gets
            // OnValidationFinished.
            if (lPurchases.Count == 0)
            {
                Log("No purchases to validate were found.");
                return;
            }

            Log("ValidateAllPurchases will validate["+ lPurchases.Count+"]");

            // Plain case-sensitive string comparison: "sequential" falls through to the final else
            // branch.
            if(sValidationType == SEQUENTIAL_VALIDATION)
            {
                pValidator.ValidatePurchases(lPurchases, (eResult, pData) =>
                {
                    Log("ValidatePurchases Validated: eResult["+eResult+"]");
                    string sStoreType = null;
                    IRenrenorStore pStore = null;
                    // If pData or its store type cannot be read, pStore stays null and the result
                    // is still handled and reported.
                    try
                    {
                        sStoreType = pData.SellerStoreType;
                        pStore = GetStoreByType(sStoreType);
                    }
                    catch (Exception)
                    {
                        // Just catch it.
                    }

                    switch (eResult)
                    {
                        case PurchaseValidationResult.RequestSuccessful:
                            {
                                Log("case RequestSuccessful:");
                                if (pStore != null)
                                {
                                    pStore.OnPurchaseValidated(pData);
                                    // check if store has already been registered
                                    if (!m_lValidatingStores.Contains(pStore))
                                    {
                                        m_lValidatingStores.Add(pStore);
                                        Log("Added store: " + pStore.StoreType);
                                    }
                                }
                                // Removal rereads and rewrites the validation file for each
                                // successful result.
                                CleanValidatedPurchase(pData);
                            } break;
                        case PurchaseValidationResult.RequestTampered:
                            {
                                Log("case RequestTampered:");
                                if (pStore != null)
                                {
                                    pStore.OnPurchaseNotValidated(pData);
                                }
                                // A tampered receipt is dropped from the file as well, so it is
                                // never sent again.
                                CleanValidatedPurchase(pData);
                            } break;
                        case PurchaseValidationResult.ResponseInvalid:
                        case PurchaseValidationResult.RequestTimeout:
                        default:
                            {
                                // Invalid responses, timeouts and any other result leave the
                                // purchase in the file, so the next ValidateAllPurchases sends it
                                // again.
                                Log("case default eResult["+ eResult + "]:");
                                if (pStore != null)
                                {
                                    pStore.OnPurchaseNotValidated(pData);
                                }
                                Log("Failed validation for: " + pData);
                            } break;
                    }

                    if (OnPurchaseValidationResult != null)
                    {
                        OnPurchaseValidationResult(eResult, pData);
                    }
                }, () =>
                {
                    Log("Done validating all purchases!" + m_lValidatingStores.Count);
                    // Runs once after all purchases; only stores with a successful validation in
                    // this run are told, each once.
                    for (int i = 0; i < m_lValidatingStores.Count; i++)
                    {
                        Log("Validating for store: " + m_lValidatingStores[i].StoreType);
                        m_lValidatingStores[i].OnValidationFinished();
                    }

                    m_lValidatingStores.Clear();
                });
            }
            else if(sValidationType == PARALLEL_VALIDATION)
            {
                // Validate all existing purchases
                for (int i = 0; i < lPurchases.Count; i++)
                {
                    // Each purchase is sent on its own and no shared completion callback is
                    // passed.
                    pValidator.ValidatePurchase(lPurchases[i], (eResult, pData) =>
                    {
                        Log("ValidatePurchase eResult[" + eResult + "]");
                        switch (eResult)
                        {
                            case PurchaseValidationResult.RequestSuccessful:
                                {
                                    Log("case RequestSuccessful");

                                    string sStoreType = pData.SellerStoreType;
                                    IRenrenorStore pStore = GetStoreByType(sStoreType);
                                    if (pStore != null)
                                    {
                                        pStore.OnPurchaseValidated(pData);
                                        // Unlike the sequential path, the store is told the run
                                        // finished after every single successful purchase.
                                        pStore.OnValidationFinished();
                                    }

                                    CleanValidatedPurchase(pData);
                                } break;
                            case PurchaseValidationResult.RequestTampered:
                                {
                                    // Tampered and other results here neither notify the store nor
                                    // remove the purchase, so it stays in the file.
                                    Log("case RequestSuccessful RequestTampered");
                                } break;
                            default:
                                {
                                    Log("case RequestSuccessful default");
                                    Log("Failed validation for: " + pData);
                                } break;
                        }

                        // The caller's callback receives every result, whatever the branch.
                        if (OnPurchaseValidationResult != null)
                        {
                            OnPurchaseValidationResult(eResult, pData);
                        }
                    });
                }
            }
            else
            {
                // An unrecognised type returns without contacting the validator.
                Log("ValidationType ["+ sValidationType + "] not found. Accepted types are: Sequential and Parallel.");
                return;
            }
        }

        /// <summary>
        /// Removes one purchase from the saved data
        /// </summary>
        /// <param name="pValidationData"></param>
        public void CleanValidatedPurchase(PurchaseValidationData pValidationData)
        {
            Log("----> CleanValidatedPurchase!!!");
            List<PurchaseValidationData> lPurchases = GetUnvalidatedPurchasesData();
            // List.Remove matches through PurchaseValidationData's equality against entries just
            // parsed from the file, removing only the first match; with no match the file is
            // rewritten unchanged.
            lPurchases.Remove(pValidationData);

            string json = JsonObjectHelper.EncodeJsonArray(lPurchases.ToArray());

            Log("----> will save");
            FileSystem.SaveFile(RenrenorBaseStore.ValidationDataFileName, "json", json, true, true);
            Log("----> saved. should be ok!");
        }

        /// <summary>
        /// Empty body: every Log call in this class writes nothing, though its message string is
        /// still built.
        /// </summary>
        public static void Log(string sLog) {
        }

        private void VerifyStoresIntegrity() {
            if (m_lStores == null)
                return;

            // Only logs; nothing is thrown, and a null list is passed over silently.
            if (m_lStores.Count <= 0) {
                Debug.LogError("RenrenorStoreManager has no stores in instance. Just call Reset to fix");
            }
        }
        #endregion
    }
}
