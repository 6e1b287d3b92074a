/*
 * Carries the setup RenrenorStoreManager reads: the products for each store type, keyed by
 * StoreType, and the validator used for saved receipts.
 */
using System.Collections.Generic;

namespace Solmevio.Store
{
    public class RenrenorStoreConfig
    {
        //key: store type name
        public Dictionary<string, List<RenrenorStoreProduct>> ProductDictionary;

        public RenrenorStoreConfig()
        {
            ProductDictionary = new Dictionary<string, List<RenrenorStoreProduct>>();
        }

        public IPurchaseValidator PurchaseValidator { get; set; }
    }
}
