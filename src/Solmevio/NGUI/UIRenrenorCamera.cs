using System.Collections.Generic;
using Solmevio.Patterns;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Keeps the input locks of the UI by key. While any lock is held, input is locked and the
    /// NGUI camera on this object takes no events.
    /// </summary>
    public class UIRenrenorCamera : SingletonComponent<UIRenrenorCamera>
    {
        // One entry per LockInput call, so a key locked twice needs two unlocks.
        private List<string> m_lLocks = new List<string>();

        public void LockInput(string sKey)
        {
            m_lLocks.Add(sKey);
            UpdateCamera();
        }

        /// <summary>
        /// Removes one lock of the key, or every lock of it with bAllOfKey. Unlocking a key that
        /// holds no lock does nothing.
        /// </summary>
        public void UnlockInput(string sKey, bool bAllOfKey)
        {
            if (bAllOfKey)
            {
                m_lLocks.RemoveAll(s => s == sKey);
            }
            else
            {
                m_lLocks.Remove(sKey);
            }
            UpdateCamera();
        }

        public bool IsInputLocked()
        {
            return m_lLocks.Count > 0;
        }

        private void UpdateCamera()
        {
            UICamera pCamera = GetComponent<UICamera>();
            if (pCamera != null)
            {
                pCamera.enabled = !IsInputLocked();
            }
        }
    }
}
