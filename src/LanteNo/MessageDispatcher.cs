using UnityEngine;

namespace LanteNo
{
    /// <summary>
    /// Delivers telegrams to entities: each is handed to its receiver at once (every sender gives
    /// no delay).
    /// </summary>
    public class MessageDispatcher
    {
        private static MessageDispatcher sInstance = new MessageDispatcher();

        public static MessageDispatcher Instance()
        {
            return sInstance;
        }

        private MessageDispatcher() { }

        /// <summary>
        /// Sends a message to one entity, found by ID on the broadcast channel. An unknown receiver
        /// gets nothing.
        /// </summary>
        public void DispatchMessage(double delay, int sender, int receiver, MessageType msg, object extraInfo)
        {
            BaseGameEntity pReceiver = EntityManager.Instance().GetEntityFromID(receiver);
            if (pReceiver == null)
            {
                Debug.LogWarning("MessageDispatcher: no receiver with ID " + receiver + " for " + msg);
                return;
            }

            Discharge(pReceiver, new Telegram(0, sender, receiver, msg, extraInfo));
        }

        /// <summary>
        /// Sends a message to every entity of a channel; with bOnlyTagged, only to the tagged ones.
        /// </summary>
        public void DispatchMessage(double delay, int sender, MessageType msg, object extraInfo, bool bOnlyTagged, MessageChannel channel)
        {
            foreach (BaseGameEntity pReceiver in EntityManager.Instance().GetListOfEntities(channel))
            {
                if (bOnlyTagged && !pReceiver.Tagged)
                {
                    continue;
                }

                Discharge(pReceiver, new Telegram(0, sender, pReceiver.ID, msg, extraInfo));
            }
        }

        private void Discharge(BaseGameEntity pReceiver, Telegram telegram)
        {
            pReceiver.HandleMessage(telegram);
        }
    }
}
