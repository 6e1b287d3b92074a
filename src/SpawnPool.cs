/*
 * Keeps a list of instances of one prefab; an instance counts as available while it is inactive.
 * Start runs once, registers the pool with PoolManager (destroying this object if that fails), and
 * preloads. Every public entry point calls Start first, so the pool works even before Unity starts
 * it. Spawn reuses the first available instance or creates m_AllocSize new ones within
 * m_LimitInstances. Despawn deactivates an instance and tells any IPoolObject on it. The
 * m_bChanged flag marks the cached available count as stale, so it is recomputed only on the next
 * read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
* Attach this to some object in every scene you want to have
* a spawn pool or use as the pool for manual management.
**/

[AddComponentMenu("Clb/Pool Manager/Spawn Pool")]
public class SpawnPool : MonoBehaviour, IPool
{
    public string m_PoolName;

    [SerializeField]
    protected GameObject m_Prefab;
    /// <summary>
    /// Guards Start, which both Unity and most public methods call, so setup runs only once.
    /// </summary>
    protected bool m_bStarted;

    public bool m_PreloadInstances = true;
    public int m_PreloadAmount;

    /// <summary>
    /// Zero or less means no limit; see HasLimit.
    /// </summary>
    public int m_LimitInstances;
    public int m_AllocSize = 1;

    public bool m_Persistent;

    public bool m_DisablePrefab;

    /// <summary>
    /// A cached value, valid only while m_bChanged is false.
    /// </summary>
    protected int m_iAvailableCount;
    int m_iTotalCount;

    protected readonly List<GameObject> m_lInstances = new List<GameObject>();

    protected PoolManager.ACTION_FLAG m_actionFlags;
    /// <summary>
    /// Set by every change to the list or to an instance's state, and by NotNullInstance when it
    /// sees a destroyed instance, so the next count read rescans the list.
    /// </summary>
    protected bool m_bChanged = false;

    protected bool m_bPrefabHasPoolObject = false;

    protected Transform m_tTransform;

    /////////////////////////////////////////////////////////////////////////////

    ////////// PROPERTIES //////////

    public int AvailableCount
    {
        get
        {
            // Rescans the instances only when m_bChanged is set; otherwise the cached number is
            // returned.
            RecalcCounters();
            return m_iAvailableCount;
        }
    }

    public int ActiveCount
    {
        get
        {
            RecalcCounters();
            // Every instance that is not available counts as active. Example: 5 instances with 2
            // available gives 3.
            return Count - m_iAvailableCount;
        }
    }

    public int Count
    {
        get
        {
            return m_lInstances.Count;
        }
    }

    #region Unity events

    protected virtual void Awake()
    {
        if (m_DisablePrefab && m_Prefab != null)
        {
            m_Prefab.gameObject.SetActive(false);
        }
    }

    public virtual void Start()
    {
        if (m_bStarted)
        {
            return;
        }
        m_bStarted = true;

        // if the user set this to zero, silently change it to 1 behind-the-scenes
        m_AllocSize = Mathf.Max(m_AllocSize, 1);

        // If PoolManager rejects the pool, this whole game object is destroyed and no preload
        // happens.
        if (PoolManager.GetInstance().Add(this))
        {
            if (m_Persistent)
            {
                // Detaching from the parent is needed because DontDestroyOnLoad applies only to
                // root objects.
                transform.parent = null;
                DontDestroyOnLoad(gameObject);
                DontDestroyOnLoad(this);
            }
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        if (m_Prefab)
        {
            // Checked once on the prefab, so GetPoolObject can skip component lookups for prefabs
            // without IPoolObject.
            if (m_Prefab.GetComponent(typeof(IPoolObject)) != null)
            {
                m_bPrefabHasPoolObject = true;
            }
            else
            {
                m_bPrefabHasPoolObject = false;
            }
        }

        if (m_PreloadInstances)
        {
            InitPreload();
        }
    }

    protected virtual void OnDestroy()
    {
        Clear(false);
        if (PoolManager.GetInstance() != null)
        {
            PoolManager.GetInstance().Remove(this);
        }
        m_lInstances.Clear();
    }

    #endregion

    #region Basic methods

    public GameObject GetPrefab()
    {
        return m_Prefab;
    }

    protected virtual void InitPreload()
    {
        if (m_Prefab != null)
        {
            // Starts at the current Count, so a repeated preload only tops up to m_PreloadAmount.
            for (int i = Count; i < m_PreloadAmount; ++i)
            {
                if (IsFull())
                {
                    break;
                }
                CreateInstance();
            }
        }
    }

    public string GetName()
    {
        // A blank or whitespace-only name falls back to the game object's name.
        if (m_PoolName.Trim().Equals(string.Empty))
        {
            return gameObject.name;
        }
        return m_PoolName;
    }

    protected virtual GameObject GetFirstAvailable()
    {
        // A full pool, at the limit with nothing free, returns null and Spawn does nothing.
        if (IsFull())
        {
            return null;
        }
        GameObject obj = null;
        for (int i = 0; i < m_lInstances.Count; ++i)
        {
            obj = m_lInstances[i];
            if (IsInstanceAvailable(obj))
            {
                return obj;
            }
        }

        // Allocates a batch and returns its first instance; the rest stay available for later
        // spawns. Example: with AllocSize 3 and no limit, three instances are created and one is
        // returned. With limit 10 and Count 9, the loop stops after one.
        m_AllocSize = Mathf.Max(m_AllocSize, 1);
        obj = null;
        for (int i = 0; i < m_AllocSize; ++i)
        {
            if (obj == null)
            {
                obj = CreateInstance();
            }
            else
            {
                CreateInstance();
            }
            if (HasLimit() && Count >= m_LimitInstances)
            {
                break;
            }
        }
        return obj;
    }

    public virtual bool IsInstanceAvailable(GameObject instance)
    {
        // Only inactive instances are free. Subclasses such as ManagedSpawnPool replace this test.
        return NotNullInstance(instance) && !instance.activeSelf;
    }

    protected bool NotNullInstance(GameObject instance)
    {
        if (instance == null)
        {
            // Flags the list for a rescan, which removes destroyed entries in CalcAvailableCount.
            m_bChanged = true;
            return false;
        }
        return true;
    }

    protected virtual bool IsInPool(GameObject instance)
    {
        if (instance == null)
        {
            return false;
        }
        return m_lInstances.Contains(instance);
    }

    protected bool HasLimit()
    {
        return m_LimitInstances > 0;
    }

    protected bool IsFull()
    {
        // Needs all three conditions, so reaching the limit alone does not block reuse of free
        // instances.
        return HasLimit() && Count >= m_LimitInstances && AvailableCount == 0;
    }

    protected virtual bool IsFree()
    {
        // Used by ClearExcess as its target: the pool is trimmed until it holds no more than the
        // preload amount.
        return Count <= m_PreloadAmount;
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////

    #region Public methods

    public PoolManager.ACTION_FLAG ActionFlag
    {
        get
        {
            return m_actionFlags;
        }
        set
        {
            m_actionFlags = value;
        }
    }

    public void Reset(bool bMaintainSpawned)
    {
        Start();
        // Iterates backwards so that RemoveAt keeps the remaining indices valid.
        for (int iCounter = Count - 1; iCounter >= 0; --iCounter)
        {
            GameObject obj = m_lInstances[iCounter];
            if (NotNullInstance(obj))
            {
                // Destroys every instance, or only free ones when bMaintainSpawned is set. Spawned
                // instances are kept but moved back under the pool and despawned.
                if (!bMaintainSpawned || (bMaintainSpawned && IsInstanceAvailable(obj)))
                {
                    m_lInstances.RemoveAt(iCounter);
                    RemoveInstance(obj);
                }
                else if (bMaintainSpawned)
                {
                    ResetParent(obj);
                    Despawn(obj);
                }
            }
        }
        // Refills the pool up to the preload amount after the removals.
        InitPreload();
    }

    public void Clear(bool bMaintainSpawned)
    {
        Start();
        // Backwards iteration keeps the indices valid while RemoveInstance shrinks the list.
        for (int iCounter = Count - 1; iCounter >= 0; --iCounter)
        {
            GameObject obj = m_lInstances[iCounter];
            if (NotNullInstance(obj))
            {
                bool bRemove = true;
                if (bMaintainSpawned)
                {
                    bRemove = IsInstanceAvailable(obj);
                }
                if (bRemove)
                {
                    RemoveInstance(obj);
                }
            }
        }
    }

    public void ClearExcess(bool bMaintainSpawned)
    {
        Start();
        if (IsFree())
        {
            return;
        }

        // First pass destroys only free instances, newest first, stopping once Count is at most
        // m_PreloadAmount.
        for (int iCounter = Count - 1; iCounter >= 0; --iCounter)
        {
            GameObject instance = m_lInstances[iCounter];
            if (IsInstanceAvailable(instance))
            {
                RemoveInstance(instance);
                if (IsFree())
                {
                    break;
                }
            }
        }
        if (bMaintainSpawned || IsFree())
        {
            return;
        }
        // Second pass also destroys spawned instances. Example: preload 2, Count 5, one free. The
        // first pass leaves 4, and this pass removes two more to reach 2.
        for (int iCounter = Count - 1; iCounter >= 0; --iCounter)
        {
            RemoveInstance(m_lInstances[iCounter]);
            if (IsFree())
            {
                break;
            }
        }
    }

    public virtual void ResetParent(GameObject instance)
    {
        if (NotNullInstance(instance))
        {
            Transform tTransform = instance.transform;
            // Puts the instance back under the pool's own transform.
            tTransform.parent = GetTransform();
        }
    }

    public bool IsStarted()
    {
        return m_bStarted;
    }

    public Transform GetTransform()
    {
        if (m_tTransform == null)
        {
            m_tTransform = gameObject.transform;
        }
        return m_tTransform;
    }

    public virtual GameObject[] GetAllInstances()
    {
        Start();
        return m_lInstances.ToArray();
    }

    public virtual GameObject[] GetAllActiveInstances()
    {
        Start();
        // Returns null, not an empty array, when nothing is spawned.
        if (ActiveCount <= 0)
        {
            return null;
        }
        if (ActiveCount == Count)
        {
            return GetAllInstances();
        }
        // Sized from ActiveCount, which must match the number of instances that fail
        // IsInstanceAvailable in the loop.
        GameObject[] aInstances = new GameObject[ActiveCount];
        GameObject go;
        int iCount = 0;
        for (int iIndex = 0; iIndex < m_lInstances.Count; ++iIndex)
        {
            go = m_lInstances[iIndex];
            if (!IsInstanceAvailable(go))
            {
                aInstances[iCount++] = go;
            }
        }
        return aInstances;
    }

    public virtual T[] GetAllActiveInstances<T>() where T : Component
    {
        Start();
        if (ActiveCount <= 0)
        {
            return null;
        }
        // Returns null when the prefab lacks T, because no instance can then supply it.
        if (m_Prefab.GetComponent<T>() == null)
        {
            return null;
        }
        T[] aInstances = new T[ActiveCount];
        GameObject go;
        int iCount = 0;
        for (int iIndex = 0; iIndex < m_lInstances.Count; ++iIndex)
        {
            go = m_lInstances[iIndex];
            if (!IsInstanceAvailable(go))
            {
                aInstances[iCount++] = go.GetComponent<T>();
            }
        }
        return aInstances;
    }

    public GameObject Spawn(Vector3? vInitPos = null, Quaternion? qRotation = null)
    {
        Start();
        GameObject obj = GetFirstAvailable();
        if (NotNullInstance(obj))
        {
            // Position and rotation are applied as local values, relative to the instance's
            // current parent, before it is activated.
            if (vInitPos.HasValue || qRotation.HasValue)
            {
                Transform t = obj.transform;
                if (vInitPos.HasValue) t.localPosition = vInitPos.Value;
                if (qRotation.HasValue) t.localRotation = qRotation.Value;
            }

            InitSpawn(obj);
            m_bChanged = true;

            // Runs after activation, so IPoolObject.OnSpawn sees the object already active.
            OnSpawn(obj);
        }

        return obj;
    }

    public T Spawn<T>(Vector3? vInitPos = null, Quaternion? qRotation = null) where T : Component
    {
        GameObject obj = Spawn(vInitPos, qRotation);
        if (obj != null)
        {
            return obj.GetComponent<T>();
        }
        return null;
    }

    protected virtual void InitSpawn(GameObject instance)
    {
        instance.SetActive(true);
    }

    public virtual GameObject CreateInstance()
    {
        Start();
        if (m_Prefab == null)
        {
            Debug.LogWarning(name + " needs a valid prefab reference!", gameObject);
            return null;
        }

        ++m_iTotalCount;
        // OnCreate gives the instance's IPoolObject its owner. CompleteDespawn then deactivates
        // it, so a new instance starts out available.
        GameObject obj = (GameObject)GameObject.Instantiate(m_Prefab);
        OnCreate(obj);
        CompleteDespawn(obj);
        ResetParent(obj);
        m_lInstances.Add(obj);
        m_bChanged = true;

        return obj;
    }

    public virtual void RemoveInstance(GameObject instance)
    {
        // Destroying also drops the instance from the list, so the counts stay in step with it.
        m_lInstances.Remove(instance);
        Destroy(instance);
        m_bChanged = true;
    }

    public void Despawn(GameObject instance, bool bResetParent)
    {
        Start();
        // Ignores objects from other pools and ones already despawned, so a repeated Despawn has
        // no effect.
        if (MayDespawn(instance))
        {
            CompleteDespawn(instance);
            if (bResetParent)
            {
                ResetParent(instance);
            }
            OnDespawn(instance);
            m_bChanged = true;
        }
    }

    public virtual void Despawn(GameObject instance)
    {
        Despawn(instance, false);
    }

    protected virtual bool MayDespawn(GameObject instance)
    {
        return IsInPool(instance) && !IsInstanceAvailable(instance);
    }

    protected virtual void CompleteDespawn(GameObject instance)
    {
        instance.SetActive(false);
    }

    public void Despawn(GameObject instance, float fDelay, bool bResetParent)
    {
        // A delay of 0 or less despawns at once. With a positive delay, only instances in this
        // pool are scheduled, and IPoolObject.OnDespawnIn is told first.
        if (fDelay > 0f)
        {
            if (IsInPool(instance))
            {
                OnDespawnIn(instance, fDelay);
                StartCoroutine(DespawnAfter(instance, fDelay, bResetParent));
            }
        }
        else
        {
            Despawn(instance, bResetParent);
        }
    }

    public void Despawn(GameObject instance, float fDelay)
    {
        Despawn(instance, fDelay, false);
    }

    protected virtual IEnumerator DespawnAfter(GameObject instance, float fDelay, bool bResetParent)
    {
        yield return new WaitForSeconds(fDelay);
        Despawn(instance, bResetParent);
    }

    public void DespawnAll()
    {
        GameObject instance;
        for (int iIndex = 0; iIndex < m_lInstances.Count; ++iIndex)
        {
            instance = m_lInstances[iIndex];
            // Already-free instances are skipped by Despawn, but every instance is still moved
            // back under the pool.
            Despawn(instance);
            ResetParent(instance);
        }
    }

    public void DespawnAll(float fDelay)
    {
        // Invoke schedules the method by name on this component after fDelay seconds.
        Invoke("DespawnAll", fDelay);
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////

    #region Protected methods

    protected virtual void RecalcCounters()
    {
        if (m_bChanged)
        {
            m_bChanged = false;
            CalcAvailableCount();
        }
    }

    protected virtual void CalcAvailableCount()
    {
        m_iAvailableCount = 0;
        // Backwards iteration lets destroyed entries be removed in place. A removed null entry
        // fails IsInstanceAvailable and is not counted.
        for (int iCounter = m_lInstances.Count - 1; iCounter >= 0; --iCounter)
        {
            GameObject instance = m_lInstances[iCounter];
            if (instance == null)
            {
                m_lInstances.RemoveAt(iCounter);
            }
            if (IsInstanceAvailable(instance))
            {
                ++m_iAvailableCount;
            }
        }
    }

    protected virtual void OnSpawn(GameObject instance)
    {
        IPoolObject poolObj = GetPoolObject(instance);
        if (poolObj != null)
        {
            poolObj.OnSpawn();
        }
    }

    protected virtual void OnDespawn(GameObject instance)
    {
        IPoolObject poolObj = GetPoolObject(instance);
        if (poolObj != null)
        {
            poolObj.OnDespawn();
        }
    }

    protected virtual void OnDespawnIn(GameObject instance, float fTime)
    {
        IPoolObject poolObj = GetPoolObject(instance);
        if (poolObj != null)
        {
            poolObj.OnDespawnIn(fTime);
        }
    }

    protected virtual void OnCreate(GameObject instance)
    {
        IPoolObject poolObj = GetPoolObject(instance);
        if (poolObj != null)
        {
            poolObj.PoolOwner = this;
        }
    }

    protected virtual IPoolObject GetPoolObject(GameObject instance)
    {
        if (m_bPrefabHasPoolObject)
        {
            // Looks up the component only when the prefab had one at Start.
            return (IPoolObject)instance.GetComponent(typeof(IPoolObject));
        }
        return null;
    }

    #endregion

    /////////////////////////////////////////////////////////////////////////////

    #region Static methods

    public static T Create<T>(GameObject prefab, string sName,
                                    bool bPreload, int iPreloadAmount,
                                    int iLimitInstances) where T : SpawnPool
    {
        GameObject go = new GameObject(sName);
        // Fields are assigned right after AddComponent. Start, which reads them for registration
        // and preloading, runs later unless a public method is called first.
        T pool = go.AddComponent<T>();
        pool.m_Prefab = prefab;
        pool.m_PoolName = sName;
        pool.m_PreloadInstances = bPreload;
        pool.m_PreloadAmount = iPreloadAmount;
        pool.m_LimitInstances = iLimitInstances;
        return pool;
    }

    public static SpawnPool Create(GameObject prefab, string sName,
                                    bool bPreload, int iPreloadAmount,
                                    int iLimitInstances)
    {
        return Create<SpawnPool>(prefab, sName, bPreload, iPreloadAmount, iLimitInstances);
    }

    public static SpawnPool Create(GameObject prefab, int iPreloadAmount, int iLimitInstances)
    {
        // Names the pool after the prefab with "Pool" added, and turns preloading on only for a
        // positive amount.
        return Create(prefab,
            prefab.name + "Pool",
            (iPreloadAmount > 0),
            iPreloadAmount,
            iLimitInstances);
    }

    public static SpawnPool Create(GameObject prefab, int iPreloadAmount)
    {
        // A limit of 0 means the pool can grow without bound.
        return Create(prefab,
            prefab.name + "Pool",
            (iPreloadAmount > 0),
            iPreloadAmount,
            0);
    }

    #endregion
}
