namespace Solmevio.Utils.Collections
{
    /// <summary>
    /// A namespaced copy of the global IRenrenorCachedSignedString; the two are separate types.
    /// </summary>
    internal interface IRenrenorCachedSignedString<T>
    {
        bool ClearCache();

        bool ClearCache(string sKey);

        void AddToIgnoreList(string sKey);

        /// <summary>
        /// A stored value is returned only when the same signature is passed again.
        /// </summary>
        bool CacheIt(string sKey, string sSig, T value);

        bool IsCached(string sKey, string sSig);

        bool TryGetValue(string sKey, string sSig, out T value);
    }
}
