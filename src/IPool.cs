/*
 * Contract for a named object pool built around a prefab. It spawns instances at an optional
 * position and rotation, takes them back at once or after a delay, and can clear, reset or trim
 * them.
 */
using UnityEngine;


public interface IPool
{
    string GetName();
    int AvailableCount      { get; }
    int Count               { get; }
    PoolManager.ACTION_FLAG ActionFlag { get; set; }


    GameObject GetPrefab();

    GameObject Spawn(
        Vector3?    vInitPos        = null,
        Quaternion? qRotation       = null
        );

    void Despawn(GameObject instance, float fDelay);
    void Despawn(GameObject instance);

    void Clear(bool bMaintainSpawned);
    void Reset(bool bMaintainSpawned);
    void ClearExcess(bool bMaintainSpawned);
}
