using System;

namespace Solmevio.Trigger
{
    /// <summary>
    /// One listener of the trigger bus. The same object is handed to its callback every time the
    /// event fires, carrying the name and the parameters of that firing; Cancel removes the
    /// listener.
    /// </summary>
    public class RenrenorTriggerEvent
    {
        /// <summary>
        /// Fire counts for AddEvent: a positive count removes the listener after that many firings,
        /// ALWAYS (or any count of zero or less) keeps it until it is removed.
        /// </summary>
        public static class MODE
        {
            public const int ALWAYS = 0;
        }

        protected string m_sEventName;
        protected Enum m_eEvent;
        protected Action<RenrenorTriggerEvent> m_pCallback;
        protected int m_iTimesLeft;
        protected bool m_bCancelled;
        protected object[] m_vParams;

        internal RenrenorTriggerEvent(string sEventName, Enum eEvent, Action<RenrenorTriggerEvent> pCallback, int iTimes)
        {
            m_sEventName = sEventName;
            m_eEvent = eEvent;
            m_pCallback = pCallback;
            m_iTimesLeft = iTimes;
        }

        internal Action<RenrenorTriggerEvent> Callback
        {
            get { return m_pCallback; }
        }

        internal bool IsCancelled
        {
            get { return m_bCancelled; }
        }

        /// <summary>
        /// Stores the parameters of this firing and counts it; returns false when this was the last
        /// firing the listener was added for.
        /// </summary>
        internal bool Fire(object[] vParams)
        {
            m_vParams = vParams;
            if (m_iTimesLeft > 0)
            {
                m_iTimesLeft--;
                return m_iTimesLeft > 0;
            }
            return true;
        }

        internal void MarkCancelled()
        {
            m_bCancelled = true;
        }

        public string GetEventName()
        {
            return m_sEventName;
        }

        /// <summary>
        /// The event as a value of T, parsed from its name when it was added or fired by name or as
        /// another enum; default(T) when T has no member of that name.
        /// </summary>
        public T GetEventEnum<T>() where T : struct
        {
            if (m_eEvent is T)
            {
                return (T)(object)m_eEvent;
            }
            T eResult;
            if (Enum.TryParse<T>(m_sEventName, out eResult))
            {
                return eResult;
            }
            return default(T);
        }

        public object[] GetParams()
        {
            return m_vParams;
        }

        public bool HasParam<T>(int iIndex = 0)
        {
            return m_vParams != null && iIndex >= 0 && iIndex < m_vParams.Length && m_vParams[iIndex] is T;
        }

        /// <summary>
        /// The parameter at iIndex as T. A number of another type is converted; a missing parameter
        /// or one of another kind gives default(T).
        /// </summary>
        public T GetParam<T>(int iIndex = 0)
        {
            if (m_vParams == null || iIndex < 0 || iIndex >= m_vParams.Length)
            {
                return default(T);
            }

            object pParam = m_vParams[iIndex];
            if (pParam is T)
            {
                return (T)pParam;
            }
            if (pParam is IConvertible && typeof(T).IsPrimitive)
            {
                return (T)Convert.ChangeType(pParam, typeof(T));
            }
            return default(T);
        }

        /// <summary>
        /// Removes this listener; it is not called again, even by a firing already under way.
        /// </summary>
        public void Cancel()
        {
            RenrenorTriggerManager.Remove(this);
        }
    }
}
