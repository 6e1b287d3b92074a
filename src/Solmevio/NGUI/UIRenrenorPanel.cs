using Solmevio.Trigger;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Base of popups and windows: one NGUI panel whose life runs OnWake (opening starts),
    /// AfterWake (opened), OnClose (closing starts) and OnSleep (closed). Each step is announced
    /// with this panel as the first event parameter.
    /// </summary>
    [RequireComponent(typeof(UIPanel))]
    public abstract class UIRenrenorPanel : MonoBehaviour
    {
        private UIPanel m_pPanel;

        public UIPanel GetPanel()
        {
            if (m_pPanel == null)
            {
                m_pPanel = GetComponent<UIPanel>();
            }
            return m_pPanel;
        }

        public abstract void Open();

        public abstract bool Close();

        public abstract bool IsOpen();

        public abstract bool IsAnimating();

        protected virtual void OnWake()
        {
            RenrenorTriggerManager.TriggerEvent(NGUI_EVENT.OnPanelOnWake, this);
        }

        protected virtual void AfterWake()
        {
            RenrenorTriggerManager.TriggerEvent(NGUI_EVENT.OnPanelAfterWake, this);
        }

        protected virtual void OnClose()
        {
            RenrenorTriggerManager.TriggerEvent(NGUI_EVENT.OnPanelOnClose, this);
        }

        protected virtual void OnSleep()
        {
            RenrenorTriggerManager.TriggerEvent(NGUI_EVENT.OnPanelOnSleep, this);
        }

        /// <summary>
        /// Only an open panel that is not in a transition takes the back button.
        /// </summary>
        protected virtual bool IsBackInputEnabled()
        {
            return IsOpen() && !IsAnimating();
        }

        protected virtual void OnInputBack()
        {
        }
    }
}
