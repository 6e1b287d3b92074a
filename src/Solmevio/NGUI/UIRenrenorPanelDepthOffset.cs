/*
 * Keeps a target panel's depth at the parent UIRenrenorPanel's depth plus m_iDepthOffset. On
 * enable it sets the depth one frame later through a coroutine and subscribes to the parent
 * panel's onChangeDepth, which reapplies the depth at once; disable unsubscribes. Reset fills in
 * the parent and the panel of the first child scroll view when the component is added or reset in
 * the editor.
 */
using UnityEngine;

using System.Collections;

namespace Solmevio.NGUI
{
	public class UIRenrenorPanelDepthOffset : MonoBehaviour 
	{
        public UIRenrenorPanel m_pParent = null;
        public UIPanel m_pPanelTarget = null;
        public int m_iDepthOffset = 1;

        protected void OnEnable()
        {
            if (m_pParent != null)
            {
                AdjustScrollViewDepth(m_pPanelTarget, m_iDepthOffset);
                // Subscribes under the same m_pParent check as OnDisable, so each subscription is
                // paired with its removal.
                m_pParent.GetPanel().onChangeDepth += OnChangeDepth;
            }
        }

        protected void OnDisable()
        {
            if (m_pParent != null)
            {
                m_pParent.GetPanel().onChangeDepth -= OnChangeDepth;
            }
        }

        protected void Reset()
        {
            m_pParent = GetComponentInParent<UIRenrenorPanel>();
            var pScrollView = GetComponentInChildren<UIScrollView>();
            if (pScrollView != null)
            {
                m_pPanelTarget = pScrollView.panel;
            }
        }

        protected void AdjustScrollViewDepth(UIPanel pScrollView, int iOffset = 1)
        {
            if (pScrollView != null)
            {
                StartCoroutine(_AdjustScrollViewDepth(pScrollView, iOffset));
            }
        }

        IEnumerator _AdjustScrollViewDepth(UIPanel pScrollView, int iOffset = 1)
        {
            // Defers the write by one frame; the null check after it covers a panel destroyed
            // during that frame.
            yield return null;
            if (pScrollView != null)
            {
                _AdjustScrollViewDepthInternal(pScrollView, iOffset);
            }
        }

        void _AdjustScrollViewDepthInternal(UIPanel pPanel, int iOffset)
        {
            if (pPanel != null && m_pParent != null && m_pParent.GetPanel() != null)
            {
                // Example: parent depth 10 with offset 1 gives 11, keeping the target drawn just
                // above the parent.
                var iDesiredPanelDepth = m_pParent.GetPanel().depth + iOffset;
                pPanel.depth = iDesiredPanelDepth;
            }
        }

        protected void OnChangeDepth(UIPanel pPanel)
        {
            // The panel argument is ignored; the stored target and offset are always used.
            _AdjustScrollViewDepthInternal(m_pPanelTarget, m_iDepthOffset);
        }

    }
}
