/*
 * Object pool for one prefab: it spawns and despawns instances, reports counts, and has several
 * clearing modes.
 */
using Solmevio.Wrappers;
using UnityEngine;

namespace Solmevio.Spawnpool
{
    public interface IPool
    {
        string GetName();

        int AvailableCount
        {
            get;
        }

        int Count
        {
            get;
        }

        PoolManager.ACTION_FLAG ActionFlag
        {
            get;
            set;
        }

        GameObject GetPrefab();

        GameObject Spawn(Vector3? vInitPos = null, Quaternion? qRotation = null, Transform pParent = null);

        void Despawn(GameObject instance, float fDelay);

        void Despawn(GameObject instance);

        /// <summary>
        /// Despawn(go, 1) binds to the float overload, since int converts to float but not to bool;
        /// pass true or false to reach this one.
        /// </summary>
        void Despawn(GameObject instance, bool resetParent);

        void Clear(bool bMaintainSpawned);

        void Reset(bool bMaintainSpawned);

        void ClearExcess(bool bMaintainSpawned);
    }
}
