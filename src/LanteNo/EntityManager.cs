/*
 * Keeps one shared registry of entities grouped by message channel, with each channel holding its
 * entities keyed by ID. BaseGameEntity adds itself to the broadcast channel when it wakes. Lookups
 * by ID and the parameterless list read only that channel. The channel-taking overloads address a
 * single group, and the single-argument unregister sweeps every channel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanteNo
{
    public class EntityManager
    {
        // this map contains the channel ID as a key
        // and a map of entities. Each map has pairs
        // containing an entity ID and a reference to the entity
        private Dictionary<MessageChannel,
                 Dictionary<int, BaseGameEntity>> mEntityMap =
                 new Dictionary<MessageChannel, Dictionary<int, BaseGameEntity>>();

        private static EntityManager sInstance = new EntityManager();

        public static EntityManager Instance()
        {
            return sInstance;
        }

        public EntityManager() { }

        public void RegisterEntity(BaseGameEntity newEntity)
        {
            RegisterEntity(MessageChannel.BROADCAST_CHANNEL, newEntity);
        }

        public void RegisterEntity(MessageChannel channel, BaseGameEntity newEntity)
        {
            if (!mEntityMap.ContainsKey(channel))
            {
                mEntityMap.Add(channel, new Dictionary<int, BaseGameEntity>());
            }

            // A second entity whose ID is already present on the channel is ignored, and the first
            // one stays.
            if (!mEntityMap[channel].ContainsKey(newEntity.ID))
            {
                mEntityMap[channel].Add(newEntity.ID, newEntity);
            }
        }

        public BaseGameEntity GetEntityFromID(int id)
        {
            // The indexer throws KeyNotFoundException if nothing has been registered since startup
            // or since Reset(). Only a missing ID returns null.
            if (mEntityMap[MessageChannel.BROADCAST_CHANNEL].ContainsKey(id))
            {
                return mEntityMap[MessageChannel.BROADCAST_CHANNEL][id];
            }

            return null;
        }

        public void UnregisterEntity(BaseGameEntity pEntity)
        {
            foreach (var pair in mEntityMap.Values)
            {
                if (pair.ContainsKey(pEntity.ID))
                {
                    pair.Remove(pEntity.ID);
                }
            }
        }

        public void UnregisterEntity(MessageChannel channel, BaseGameEntity pEntity)
        {
            if (mEntityMap[channel].ContainsKey(pEntity.ID))
            {
                mEntityMap[channel].Remove(pEntity.ID);
            }
        }

        public void Reset()
        {
            // Removes the channel entries themselves. Reset(channel) instead keeps the channel
            // with an empty map, so later lookups on it still succeed.
            mEntityMap.Clear();
        }

        public void Reset(MessageChannel channel)
        {
            if (mEntityMap.ContainsKey(channel))
            {
                mEntityMap[channel].Clear();
            }
        }

        public List<BaseGameEntity> GetListOfEntities()
        {
            // Returns a copy, so registrations made afterwards do not change the list.
            return new List<BaseGameEntity>(mEntityMap[MessageChannel.BROADCAST_CHANNEL].Values);
        }

        public List<BaseGameEntity> GetListOfEntities(MessageChannel channel)
        {
            return new List<BaseGameEntity>(mEntityMap[channel].Values);
        }
    }
}
