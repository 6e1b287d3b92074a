using System.Collections.Generic;
using UnityEngine;

namespace LanteNo
{
    /// <summary>
    /// Delivers telegrams to entities. A telegram with no delay is handed to its receiver at once;
    /// a delayed one waits in a time ordered queue until DispatchDelayedMessages finds it due.
    /// </summary>
    public class MessageDispatcher
    {
        private static MessageDispatcher sInstance = new MessageDispatcher();

        public static MessageDispatcher Instance()
        {
            return sInstance;
        }

        // Delayed telegrams, earliest first; telegrams due at the same time keep their send order.
        private List<Telegram> mPriorityQ = new List<Telegram>();
        private TelegramComparer<Telegram> mComparer = new TelegramComparer<Telegram>();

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

            Send(delay, new Telegram(0, sender, receiver, msg, extraInfo), pReceiver);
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

                Send(delay, new Telegram(0, sender, pReceiver.ID, msg, extraInfo), pReceiver);
            }
        }

        /// <summary>
        /// Hands out every delayed telegram whose time has come. Must be called once per frame.
        /// </summary>
        public void DispatchDelayedMessages()
        {
            double currentTime = Time.time;

            while (mPriorityQ.Count > 0 && mPriorityQ[0].DispatchTime <= currentTime)
            {
                Telegram telegram = mPriorityQ[0];
                mPriorityQ.RemoveAt(0);

                BaseGameEntity pReceiver = EntityManager.Instance().GetEntityFromID(telegram.Receiver);
                if (pReceiver != null)
                {
                    Discharge(pReceiver, telegram);
                }
            }
        }

        private void Send(double delay, Telegram telegram, BaseGameEntity pReceiver)
        {
            if (delay <= 0.0)
            {
                Discharge(pReceiver, telegram);
                return;
            }

            Telegram delayed = new Telegram(Time.time + delay, telegram.Sender, telegram.Receiver, telegram.Message, telegram.ExtraInfo);

            int index = mPriorityQ.Count;
            while (index > 0 && mComparer.Compare(mPriorityQ[index - 1], delayed) > 0)
            {
                index--;
            }
            mPriorityQ.Insert(index, delayed);
        }

        private void Discharge(BaseGameEntity pReceiver, Telegram telegram)
        {
            pReceiver.HandleMessage(telegram);
        }
    }
}
