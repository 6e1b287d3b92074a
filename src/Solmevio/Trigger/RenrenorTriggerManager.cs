using System;
using System.Collections.Generic;

using UnityEngine;

namespace Solmevio.Trigger
{
    /// <summary>
    /// Event bus keyed by name. An enum event is keyed by its member name (EnumToName), so
    /// PooksGameEvents.OnGameBoardInit, any other enum member named OnGameBoardInit and the string
    /// "OnGameBoardInit" are the same event.
    /// </summary>
    public static class RenrenorTriggerManager
    {
        private static readonly Dictionary<string, List<RenrenorTriggerEvent>> m_dEvents = new Dictionary<string, List<RenrenorTriggerEvent>>();

        public static string EnumToName(Enum eEvent)
        {
            return eEvent.ToString();
        }

        #region AddEvent
        /// <summary>
        /// Adds a listener that is called iTimes times (RenrenorTriggerEvent.MODE.ALWAYS: until it
        /// is removed). The returned listener can be cancelled.
        /// </summary>
        public static RenrenorTriggerEvent AddEvent(Enum eEvent, Action<RenrenorTriggerEvent> pCallback, int iTimes = RenrenorTriggerEvent.MODE.ALWAYS)
        {
            return Add(EnumToName(eEvent), eEvent, pCallback, iTimes);
        }

        public static RenrenorTriggerEvent AddEvent(string sEvent, Action<RenrenorTriggerEvent> pCallback, int iTimes = RenrenorTriggerEvent.MODE.ALWAYS)
        {
            return Add(sEvent, null, pCallback, iTimes);
        }

        private static RenrenorTriggerEvent Add(string sEvent, Enum eEvent, Action<RenrenorTriggerEvent> pCallback, int iTimes)
        {
            RenrenorTriggerEvent pListener = new RenrenorTriggerEvent(sEvent, eEvent, pCallback, iTimes);

            List<RenrenorTriggerEvent> lListeners;
            if (!m_dEvents.TryGetValue(sEvent, out lListeners))
            {
                lListeners = new List<RenrenorTriggerEvent>();
                m_dEvents[sEvent] = lListeners;
            }
            lListeners.Add(pListener);

            return pListener;
        }
        #endregion

        #region TriggerEvent
        /// <summary>
        /// Calls every listener of the event, in the order they were added, with vParams, and
        /// returns how many were called. Listeners added while it runs wait for the next firing;
        /// an exception in one listener is logged and the others still run.
        /// </summary>
        public static int TriggerEvent(Enum eEvent, params object[] vParams)
        {
            return TriggerEvent(EnumToName(eEvent), vParams);
        }

        public static int TriggerEvent(string sEvent, params object[] vParams)
        {
            List<RenrenorTriggerEvent> lListeners;
            if (sEvent == null || !m_dEvents.TryGetValue(sEvent, out lListeners))
            {
                return 0;
            }

            int iCalled = 0;
            RenrenorTriggerEvent[] vListeners = lListeners.ToArray();
            for (int i = 0; i < vListeners.Length; i++)
            {
                RenrenorTriggerEvent pListener = vListeners[i];
                if (pListener.IsCancelled)
                {
                    continue;
                }

                if (!pListener.Fire(vParams))
                {
                    Remove(pListener);
                }
                iCalled++;

                try
                {
                    if (pListener.Callback != null)
                    {
                        pListener.Callback(pListener);
                    }
                }
                catch (Exception pException)
                {
                    Debug.LogException(pException);
                }
            }
            return iCalled;
        }
        #endregion

        #region RemoveEvent
        public static void RemoveEvent(Enum eEvent, Action<RenrenorTriggerEvent> pCallback)
        {
            RemoveEvent(EnumToName(eEvent), pCallback);
        }

        public static void RemoveEvent(string sEvent, Action<RenrenorTriggerEvent> pCallback)
        {
            List<RenrenorTriggerEvent> lListeners;
            if (sEvent != null && m_dEvents.TryGetValue(sEvent, out lListeners))
            {
                RemoveWhere(lListeners, p => p.Callback == pCallback);
            }
        }

        /// <summary>
        /// Removes the callback from every event it listens to.
        /// </summary>
        public static void RemoveEvent(Action<RenrenorTriggerEvent> pCallback)
        {
            foreach (List<RenrenorTriggerEvent> lListeners in m_dEvents.Values)
            {
                RemoveWhere(lListeners, p => p.Callback == pCallback);
            }
        }

        /// <summary>
        /// Removes every listener whose callback belongs to pOwner (a method or a lambda of that
        /// object).
        /// </summary>
        public static void RemoveEvent(object pOwner)
        {
            foreach (List<RenrenorTriggerEvent> lListeners in m_dEvents.Values)
            {
                RemoveWhere(lListeners, p => p.Callback != null && ReferenceEquals(p.Callback.Target, pOwner));
            }
        }

        internal static void Remove(RenrenorTriggerEvent pListener)
        {
            pListener.MarkCancelled();
            List<RenrenorTriggerEvent> lListeners;
            if (m_dEvents.TryGetValue(pListener.GetEventName(), out lListeners))
            {
                lListeners.Remove(pListener);
            }
        }

        private static void RemoveWhere(List<RenrenorTriggerEvent> lListeners, Predicate<RenrenorTriggerEvent> pMatch)
        {
            for (int i = lListeners.Count - 1; i >= 0; i--)
            {
                if (pMatch(lListeners[i]))
                {
                    lListeners[i].MarkCancelled();
                    lListeners.RemoveAt(i);
                }
            }
        }
        #endregion
    }
}
