using System.Collections.Generic;

namespace Solmevio.Utils
{
    /// <summary>
    /// A lock held by named keys: it is locked while any key that locked it has not unlocked it.
    /// </summary>
    public class RenrenorLocker
    {
        protected HashSet<string> m_pKeys = new HashSet<string>();

        public void Lock(string sKey)
        {
            m_pKeys.Add(sKey);
        }

        public void Unlock(string sKey)
        {
            m_pKeys.Remove(sKey);
        }

        public bool IsLocked()
        {
            return m_pKeys.Count > 0;
        }
    }
}
