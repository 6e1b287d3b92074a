using System.Collections.Generic;

/// <summary>
/// Registry of the spawn pools in play, found by name.
/// </summary>
public class PoolManager
{
    /// <summary>
    /// What a pool does beyond spawning and despawning; NONE means nothing more.
    /// </summary>
    [System.Flags]
    public enum ACTION_FLAG
    {
        NONE = 0
    }

    private static PoolManager m_pInstance;

    protected Dictionary<string, IPool> m_dPools = new Dictionary<string, IPool>();

    public static PoolManager GetInstance()
    {
        if (m_pInstance == null)
        {
            m_pInstance = new PoolManager();
        }
        return m_pInstance;
    }

    /// <summary>
    /// Registers the pool under its name. Refused when another live pool already has that name.
    /// </summary>
    public bool Add(IPool pPool)
    {
        IPool pExisting;
        string sName = pPool.GetName();
        if (m_dPools.TryGetValue(sName, out pExisting) && pExisting != pPool && !IsDestroyed(pExisting))
        {
            return false;
        }
        m_dPools[sName] = pPool;
        return true;
    }

    public void Remove(IPool pPool)
    {
        IPool pExisting;
        string sName = pPool.GetName();
        if (m_dPools.TryGetValue(sName, out pExisting) && pExisting == pPool)
        {
            m_dPools.Remove(sName);
        }
    }

    /// <summary>
    /// The pool of that name as T, or null.
    /// </summary>
    public T GetPool<T>(string sName) where T : class, IPool
    {
        IPool pPool;
        if (m_dPools.TryGetValue(sName, out pPool) && !IsDestroyed(pPool))
        {
            return pPool as T;
        }
        return null;
    }

    private static bool IsDestroyed(IPool pPool)
    {
        // A destroyed component still exists as a C# object but compares equal to null.
        UnityEngine.Object pObject = pPool as UnityEngine.Object;
        return (object)pObject != null ? pObject == null : pPool == null;
    }
}
