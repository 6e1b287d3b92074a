using System.Collections.Generic;

namespace Solmevio.NGUI
{
    /// <summary>
    /// History of the windows shown. Showing a window closes the one before it; going back closes
    /// the current window and opens the previous one again.
    /// </summary>
    public static class UIWindowManager
    {
        // The current window last.
        private static List<UIWindow> m_lHistory = new List<UIWindow>();

        public static UIWindow GetCurrentWindow()
        {
            m_lHistory.RemoveAll(w => w == null);
            return m_lHistory.Count > 0 ? m_lHistory[m_lHistory.Count - 1] : null;
        }

        /// <summary>
        /// Makes the window current. The previous one is closed after the change, so its Close
        /// does not go back.
        /// </summary>
        public static void Show(UIWindow pWindow)
        {
            UIWindow pPrevious = GetCurrentWindow();

            m_lHistory.Remove(pWindow);
            m_lHistory.Add(pWindow);

            if (pPrevious != null && pPrevious != pWindow && pPrevious.IsOpen())
            {
                pPrevious.Close();
            }
        }

        /// <summary>
        /// Drops the current window from the history, closing it if still open, and opens the
        /// previous one.
        /// </summary>
        public static void GoBack()
        {
            UIWindow pCurrent = GetCurrentWindow();
            if (pCurrent == null)
            {
                return;
            }

            m_lHistory.RemoveAt(m_lHistory.Count - 1);
            if (pCurrent.IsOpen())
            {
                pCurrent.Close();
            }

            UIWindow pPrevious = GetCurrentWindow();
            if (pPrevious != null && !pPrevious.IsOpen())
            {
                pPrevious.Open();
            }
        }
    }
}
