// Stand-in for Unity IAP's UnityPurchasing, ConfigurationBuilder and module (outside service, not available here): a local store that knows the configured products and never takes a payment.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Answers at once: the configured products make up the catalogue, or the listener hears
        /// NoProductsAvailable when none was configured.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            LocalStore pStore = new LocalStore(listener, builder.products);
            listener.OnInitialized(pStore, pStore);
        }
    }

    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule m_pInstance;

        public static StandardPurchasingModule Instance()
        {
            if (m_pInstance == null)
                m_pInstance = new StandardPurchasingModule();
            return m_pInstance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The store-specific id is the one given for this store (GooglePlay), or the product id.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string sStoreId = id;
            if (storeIDs != null)
            {
                string sFound;
                if (storeIDs.TryGet(GooglePlay.Name, out sFound))
                    sStoreId = sFound;
            }
            products.Add(new ProductDefinition(id, sStoreId, type));
            return this;
        }
    }

    /// <summary>
    /// Product ids per store, written as a collection initializer: { { "id", new[] { "GooglePlay" } } }.
    /// </summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_dIds = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string sStore in stores)
                m_dIds[sStore] = id;
        }

        internal bool TryGet(string sStore, out string sId)
        {
            return m_dIds.TryGetValue(sStore, out sId);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_dIds.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }
}
