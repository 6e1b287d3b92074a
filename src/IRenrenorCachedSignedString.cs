/// <summary>
/// Typed cache where lookups need both a key and a signature; keys can also be put on an ignore
/// list.
/// </summary>
internal interface IRenrenorCachedSignedString<T>
{
    bool ClearCache();

    bool ClearCache(string sKey);

    void AddToIgnoreList(string sKey);

    bool CacheIt(string sKey, string sSig, T value);

    bool IsCached(string sKey, string sSig);

    bool TryGetValue(string sKey, string sSig, out T value);
}
