/*
 * Callbacks a pooled instance receives on spawn and despawn, plus a settable link to its owning
 * pool.
 */
using UnityEngine;


public interface IPoolObject
{
    void OnSpawn();
    void OnDespawn();
    void OnDespawnIn(float fTime);
    

    IPool PoolOwner {get; set;}
}
