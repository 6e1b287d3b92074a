/*
 * Turns press input into tap or hold events: a press starts a stopwatch, Update fires the hold
 * delegates once the elapsed time exceeds m_fHoldDuration, and a release before that fires the tap
 * delegates. Firing either event clears the ready flag, and so does a drag start, so each press
 * yields at most one of the two.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

namespace Solmevio.NGUI
{
    public class UIRenrenorEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Holds the handling trigger only while OnPress runs; while it is non-null, any other
        /// OnPress call returns without acting.
        /// </summary>
        public static UIRenrenorEventTrigger current;

        [Tooltip("(seconds) Tap and hold for this duration to fire OnHold event. Fires OnTap if below this duration")]
        public float m_fHoldDuration = 0.75f;

        public List<EventDelegate> onTap = new List<EventDelegate>();
        public List<EventDelegate> onHold = new List<EventDelegate>();

        protected bool m_bEventReady = false;
        protected Solmevio.Utils.RenrenorStopwatch m_pTimer = null;

        protected void Update()
        {
            if (m_bEventReady && m_pTimer != null)
            {
                var fTimePast = m_pTimer.GetTimePast();
                // Strict comparison, so a hold of exactly m_fHoldDuration waits one more frame
                // before firing.
                if (fTimePast > m_fHoldDuration)
                {
                    OnHold();
                }
            }
        }

        void OnPress(bool pressed)
        {
            if (UIRenrenorEventTrigger.current != null)
            {
                return;
            }

            current = this;

            if (pressed)
            {
                m_bEventReady = true;
                m_pTimer = new Solmevio.Utils.RenrenorStopwatch();
                m_pTimer.Start();
            }
            else if(m_bEventReady)
            {
                EventDelegate.Execute(onTap);
                m_bEventReady = false;
            }

            current = null;
        }

        void OnDragStart()
        {
            // Cancels both tap and hold for this press; the stopwatch is left as is, but Update
            // ignores it without the ready flag.
            m_bEventReady = false;
        }

        protected void OnHold()
        {
            // Clearing the flag here keeps the later release from also firing onTap.
            m_pTimer = null;
            m_bEventReady = false;
            EventDelegate.Execute(onHold);
        }

    }
}
