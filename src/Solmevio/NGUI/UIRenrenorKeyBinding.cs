/*
 * Key binding that accepts input only when the base binding allows it, the camera input is not
 * locked, and, if it sits under a UIRenrenorPanel, that panel is the current one.
 */
namespace Solmevio.NGUI
{
    public class UIRenrenorKeyBinding : UIKeyBinding
    {
        protected UIRenrenorPanel m_pParentPanel;

        protected void OnEnable()
        {
            // Cached on enable, so a reparent while enabled is not seen until the component is
            // enabled again.
            m_pParentPanel = NGUITools.FindInParents<UIRenrenorPanel>(gameObject);
        }
        
        protected override bool MayProcessInput()
        {
            bool bMayprocess = base.MayProcessInput();
            
            if (bMayprocess && UIRenrenorCamera.GetInstance().IsInputLocked())
            {
                bMayprocess = false;
            }

            // With no parent panel, only the base check and the input lock apply.
            if(bMayprocess && m_pParentPanel != null)
            {
                UIRenrenorPanel pCurrentPanel = RenrenorNGUITools.GetCurrentPanel();
                if (m_pParentPanel == pCurrentPanel)
                {
                    if (!m_pParentPanel.IsAnimating())
                    {
                        bMayprocess = true;
                    }
                }
                else
                {
                    bMayprocess = false;
                }
            }

            return bMayprocess;
        }
    }
}
