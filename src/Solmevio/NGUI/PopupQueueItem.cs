namespace Solmevio.NGUI
{
    /// <summary>
    /// A popup waiting in the manager's queue, with the command to run when its turn comes.
    /// Higher priorities are shown first.
    /// </summary>
    public class PopupQueueItem
    {
        public UIPopup m_pPopup;
        public UIPopupManager.DelegateCommand m_delOnCall;
        public int m_iPriority;

        public PopupQueueItem(UIPopup pPopup, UIPopupManager.DelegateCommand delOnCall, int iPriority)
        {
            m_pPopup = pPopup;
            m_delOnCall = delOnCall;
            m_iPriority = iPriority;
        }

        /// <summary>
        /// Detaches the popup, so the manager skips this entry when its turn comes.
        /// </summary>
        public void Clear()
        {
            m_pPopup = null;
            m_delOnCall = null;
        }
    }
}
