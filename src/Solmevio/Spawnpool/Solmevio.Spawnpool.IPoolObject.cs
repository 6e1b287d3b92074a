/*
 * Pooled object that holds its owning IPool and gets spawn and despawn hooks.
 */
namespace Solmevio.Spawnpool
{
    public interface IPoolObject
    {
        IPool PoolOwner
        {
            get;
            set;
        }

        void OnSpawn();

        void OnDespawn();

        void OnDespawnIn(float fTime);
    }
}
