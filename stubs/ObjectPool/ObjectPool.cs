// Stand-in for the static ObjectPool pooling script (outside library, not available here): reuses instances made with Object.Instantiate, deactivating them on Recycle.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    // Per prefab, its recycled (inactive) instances; per spawned instance, its prefab.
    private static readonly Dictionary<GameObject, List<GameObject>> s_pooled = new Dictionary<GameObject, List<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> s_spawned = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Registers the prefab so FindPoolPrefab knows it before its first Spawn.
    /// </summary>
    public static void CreatePool(GameObject prefab)
    {
        if (prefab != null && !s_pooled.ContainsKey(prefab))
        {
            s_pooled.Add(prefab, new List<GameObject>());
        }
    }

    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, null, Vector3.zero, Quaternion.identity);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position)
    {
        return Spawn(prefab, null, position, Quaternion.identity);
    }

    public static GameObject Spawn(GameObject prefab, Transform parent)
    {
        return Spawn(prefab, parent, Vector3.zero, Quaternion.identity);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Spawn(prefab, null, position, rotation);
    }

    public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position)
    {
        return Spawn(prefab, parent, position, Quaternion.identity);
    }

    /// <summary>
    /// A recycled instance of the prefab, or a new one, placed under parent at position and rotation
    /// (local to parent when there is one) and active.
    /// </summary>
    public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        CreatePool(prefab);
        List<GameObject> pooled = s_pooled[prefab];
        GameObject instance = null;
        // Recycled instances destroyed since (with their parent, or on a scene change) are dropped.
        while (instance == null && pooled.Count > 0)
        {
            instance = pooled[pooled.Count - 1];
            pooled.RemoveAt(pooled.Count - 1);
        }
        if (instance == null)
        {
            instance = Object.Instantiate(prefab);
        }

        Transform transform = instance.transform;
        transform.SetParent(parent, false);
        transform.localPosition = position;
        transform.localRotation = rotation;
        s_spawned[instance] = prefab;
        instance.SetActive(true);
        return instance;
    }

    /// <summary>
    /// Spawn for a prefab given as a GameObject or as one of its components; returns the same kind.
    /// </summary>
    public static T Spawn<T>(T prefab, Transform parent, Vector3 position, Quaternion rotation) where T : Object
    {
        GameObject prefabObject = prefab as GameObject;
        if (prefabObject == null)
        {
            prefabObject = ((Component)(Object)prefab).gameObject;
        }
        GameObject instance = Spawn(prefabObject, parent, position, rotation);
        if (prefab is GameObject)
        {
            return instance as T;
        }
        return instance.GetComponent(typeof(T)) as T;
    }

    /// <summary>
    /// Deactivates a spawned instance and keeps it for the next Spawn; an object that did not come
    /// from the pool is destroyed.
    /// </summary>
    public static void Recycle(GameObject instance)
    {
        if (instance == null)
        {
            return;
        }
        GameObject prefab;
        if (s_spawned.TryGetValue(instance, out prefab))
        {
            s_spawned.Remove(instance);
            s_pooled[prefab].Add(instance);
            instance.SetActive(false);
        }
        else if (!IsPooled(instance))
        {
            Object.Destroy(instance);
        }
    }

    /// <summary>
    /// Recycles every spawned instance of the prefab.
    /// </summary>
    public static void RecycleAll(GameObject prefab)
    {
        List<GameObject> instances = new List<GameObject>();
        foreach (KeyValuePair<GameObject, GameObject> spawned in s_spawned)
        {
            if (spawned.Value == prefab)
            {
                instances.Add(spawned.Key);
            }
        }
        foreach (GameObject instance in instances)
        {
            Recycle(instance);
        }
    }

    /// <summary>
    /// The pooled prefab with this name, or null.
    /// </summary>
    public static GameObject FindPoolPrefab(string name)
    {
        foreach (GameObject prefab in s_pooled.Keys)
        {
            if (prefab != null && prefab.name == name)
            {
                return prefab;
            }
        }
        return null;
    }

    private static bool IsPooled(GameObject instance)
    {
        foreach (List<GameObject> pooled in s_pooled.Values)
        {
            if (pooled.Contains(instance))
            {
                return true;
            }
        }
        return false;
    }
}
