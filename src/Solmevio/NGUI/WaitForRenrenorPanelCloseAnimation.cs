using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Waits while the panel plays its closing animation. A panel that is open, or already
    /// closed, does not hold it.
    /// </summary>
    public class WaitForRenrenorPanelCloseAnimation : CustomYieldInstruction
    {
        private UIRenrenorPanel m_pPanel;

        public WaitForRenrenorPanelCloseAnimation(UIRenrenorPanel pPanel)
        {
            m_pPanel = pPanel;
        }

        public override bool keepWaiting
        {
            get { return m_pPanel != null && !m_pPanel.IsOpen() && m_pPanel.IsAnimating(); }
        }
    }
}
