using System.Collections.Generic;

/// <summary>
/// Cache of values keyed by name and signature: a value is found again only with the signature it
/// was stored under. Names in the ignore list are never cached; they change data on the other
/// side, so using one clears the whole cache (CheckClearCacheTriggers). Nothing is cached while the
/// cache is off (SetStatus).
/// </summary>
public class RenrenorCachedSignedTypeManager<T> : IRenrenorCachedSignedString<T>
{
    protected class Entry
    {
        public string m_sSignature;
        public T m_pValue;
    }

    protected bool m_bEnabled = false;
    protected Dictionary<string, Entry> m_dCache = new Dictionary<string, Entry>();
    protected HashSet<string> m_pIgnoreList = new HashSet<string>();

    public void SetStatus(bool bEnabled)
    {
        m_bEnabled = bEnabled;
        if (!bEnabled)
        {
            ClearCache();
        }
    }

    public void AddToIgnoreList(string sKey)
    {
        m_pIgnoreList.Add(sKey);
    }

    public bool CacheIt(string sKey, string sSig, T value)
    {
        if (!m_bEnabled || sKey == null || m_pIgnoreList.Contains(sKey))
        {
            return false;
        }
        Entry pEntry = new Entry();
        pEntry.m_sSignature = sSig;
        pEntry.m_pValue = value;
        m_dCache[sKey] = pEntry;
        return true;
    }

    public bool IsCached(string sKey, string sSig)
    {
        T value;
        return TryGetValue(sKey, sSig, out value);
    }

    public bool TryGetValue(string sKey, string sSig, out T value)
    {
        value = default(T);
        Entry pEntry;
        if (!m_bEnabled || sKey == null || !m_dCache.TryGetValue(sKey, out pEntry) || pEntry.m_sSignature != sSig)
        {
            return false;
        }
        value = pEntry.m_pValue;
        return true;
    }

    /// <summary>
    /// A name from the ignore list clears every cached value.
    /// </summary>
    public void CheckClearCacheTriggers(string sKey)
    {
        if (sKey != null && m_pIgnoreList.Contains(sKey))
        {
            ClearCache();
        }
    }

    public bool ClearCache()
    {
        bool bHadValues = m_dCache.Count > 0;
        m_dCache.Clear();
        return bHadValues;
    }

    public bool ClearCache(string sKey)
    {
        return sKey != null && m_dCache.Remove(sKey);
    }
}
