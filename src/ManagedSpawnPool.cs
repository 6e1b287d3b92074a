/*
 * Tracks whether each pooled instance is spawned in a dictionary keyed by instance ID, instead of
 * reading its active flag. InitSpawn marks an entry spawned. CompleteDespawn marks it free and
 * increments its spawn count, and delayed despawns compare that count so an old timer does
 * nothing. GetInstanceData creates entries the first time they are needed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
* Attach this to some object in every scene you want to have
* a spawn pool or use as the pool for manual management.
**/

[AddComponentMenu("Clb/Pool Manager/Managed Spawn Pool")]
public class ManagedSpawnPool : SpawnPool
{
    protected class InstanceData
    {
        public bool m_bIsSpawned;
        public int m_iSpawnCount;

        public InstanceData() : this(false, -1) { }
        public InstanceData(bool bIsSpawned, int iSpawnCount)
        {
            this.m_bIsSpawned = bIsSpawned;
            this.m_iSpawnCount = iSpawnCount;
        }
    }

    protected Dictionary<int, InstanceData> m_lAvailable = new Dictionary<int, InstanceData>();

    public override bool IsInstanceAvailable(GameObject instance)
    {
        InstanceData data;
        if (NotNullInstance(instance) && m_lAvailable.TryGetValue(instance.GetInstanceID(), out data))
        {
            // An instance with no entry yet is reported as not available.
            return !data.m_bIsSpawned;
        }
        return false;
    }

    protected override void InitSpawn(GameObject instance)
    {
        base.InitSpawn(instance);
        InstanceData data = GetInstanceData(instance.GetInstanceID());
        data.m_bIsSpawned = true;
    }

    protected override void CompleteDespawn(GameObject instance)
    {
        base.CompleteDespawn(instance);
        InstanceData data = GetInstanceData(instance.GetInstanceID());
        data.m_bIsSpawned = false;
        // CreateInstance also calls CompleteDespawn, so a new instance's count goes from -1 to 0
        // before its first spawn.
        ++data.m_iSpawnCount;
    }

    protected override IEnumerator DespawnAfter(GameObject instance, float fDelay, bool bResetParent)
    {
        InstanceData data;
        if (m_lAvailable.TryGetValue(instance.GetInstanceID(), out data))
        {
            int iStartingSpawnCount = data.m_iSpawnCount;
            yield return new WaitForSeconds(fDelay);
            // Example: the count is 0 when the timer starts, and the object is despawned (count 1)
            // and respawned before the delay ends. Then 1 != 0, so the new spawn is left alone.
            // Instances without an entry never get a delayed despawn here.
            if (iStartingSpawnCount == data.m_iSpawnCount)
            {
                Despawn(instance, bResetParent);
            }
        }
    }

    protected InstanceData GetInstanceData(int iInstanceID)
    {
        InstanceData data;
        if (m_lAvailable.TryGetValue(iInstanceID, out data))
        {
        }
        else
        {
            data = new InstanceData();
            m_lAvailable.Add(iInstanceID, data);
        }
        return data;
    }
}
