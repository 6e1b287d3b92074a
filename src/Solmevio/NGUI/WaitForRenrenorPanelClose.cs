using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Waits while the panel is open, that is until it starts closing or is destroyed.
    /// </summary>
    public class WaitForRenrenorPanelClose : CustomYieldInstruction
    {
        private UIRenrenorPanel m_pPanel;

        public WaitForRenrenorPanelClose(UIRenrenorPanel pPanel)
        {
            m_pPanel = pPanel;
        }

        public override bool keepWaiting
        {
            get { return m_pPanel != null && m_pPanel.IsOpen(); }
        }
    }
}
