/*
 * Keeps one tab of m_Tabs selected and styles every other tab as unselected. Selecting before
 * OnStart has run only records the button as m_defaultTab; OnStart then sets the initialized flag
 * and passes the selection of that default, without callbacks, to Scheduler.Execute. Only
 * OnClickTab passes bNoCallback as false, so a click notifies subscribers with the new index, and
 * the two-argument form also gets the previous one, while selection from code stays silent.
 */
using UnityEngine;
using System;

namespace Solmevio.NGUI
{
    public class UIRenrenorTabManager : UIWidget
    {
        /// <summary>
        /// Multicast delegates; AddOntabChangeEvent ignores null handlers.
        /// </summary>
        Action<int> m_delOnTabChanged;
        Action<int, int> m_delOnTabChanged2;

        [SerializeField]
        UIRenrenorButton[] m_Tabs;

        [HideInInspector]
        public UIRenrenorButton m_defaultTab;

        [SerializeField]
        bool m_bDisableSelected = false;

        /// <summary>
        /// Stays false until OnStart; until then SetTabEnabled only stores m_defaultTab and
        /// GetSelectedIndex searches m_Tabs for it.
        /// </summary>
        protected bool m_bInitalizedDefaultTab = false;
        protected int m_iIndex = 0;
        
        protected override void OnStart()
        {
            base.OnStart();

            // The guard keeps a later OnStart from scheduling the default selection again.
            if(!m_bInitalizedDefaultTab)
            {
                m_bInitalizedDefaultTab = true;
                if (m_defaultTab != null)
                {
                    Solmevio.Utils.Scheduler.Execute(() =>
                    {
                        SetTabEnabled(m_defaultTab);
                    }, null);
                }
            }
        }

        public void SetTabEnabled(UIRenrenorButton btn, bool bNoCallback)
        {
            if (!m_bInitalizedDefaultTab)
            {
                m_defaultTab = btn;
                return;
            }

            for (int i = 0; i < m_Tabs.Length; ++i)
            {
                int iStyleIndex = 0;

                // Matches by reference; a null btn leaves every tab on the unselected path.
                if(btn != null && ReferenceEquals(m_Tabs[i], btn))
                {
                    // In this mode the selected tab is made non-interactive and the others are
                    // re-enabled; otherwise every tab stays interactive and only its button state
                    // and style index (0 selected, 3 unselected) change.
                    if(m_bDisableSelected)
                    {
                        btn.isEnabled = false;

                        iStyleIndex = 0;
                    }
                    else
                    {
                        m_Tabs[i].SetState(UIButtonColor.State.Normal, true);
                        m_Tabs[i].ApplyStyleIndex(0);

                        iStyleIndex = 0;
                    }

                    // Captured before the overwrite so the two-argument callback gets (new, old);
                    // going from tab 0 to tab 2 passes (2, 0), and reselecting a tab passes equal
                    // indices.
                    int iOldIndex = m_iIndex;

                    m_iIndex = i;

                    if (!bNoCallback)
                    {
                        if(m_delOnTabChanged != null)
                        {
                            m_delOnTabChanged(i);
                        }

                        if (m_delOnTabChanged2 != null)
                        {
                            m_delOnTabChanged2(i, iOldIndex);
                        }
                    }
                }
                else
                {
                    if (m_bDisableSelected)
                    {
                        m_Tabs[i].isEnabled = true;
                        iStyleIndex = 3;
                    }
                    else
                    {
                        m_Tabs[i].SetState(UIButtonColor.State.Disabled, true);
                        m_Tabs[i].ApplyStyleIndex(3);
                        iStyleIndex = 3;
                    }
                }

                // Every tab's label is styled from the style named by btn: if that style has a
                // sub-style for the index, the label switches to it and applies its index 0;
                // otherwise the label applies the index to its own current style.
                UIRenrenorLabel pTextLabel = m_Tabs[i].m_pTextLabel;
                if(pTextLabel != null)
                {
					var pStyle = SpriteStyleManager.GetInstance().GetStyle(btn.GetStyleName());
					if(pStyle != null && pStyle.HasSubStyle(iStyleIndex))
					{
						var pLabelStyle = pStyle.GetSubStyle(iStyleIndex);
						pTextLabel.SetStyle(pLabelStyle);
						
						pTextLabel.ApplyStyleIndex(0);
					}
					else
					{
                        pTextLabel.ApplyStyleIndex(iStyleIndex);
                    }
				}
            }
        }

        public void SetTabEnabled(int iIndex)
        {
            // Out-of-range indices are ignored and the selection is unchanged.
            if (iIndex >= 0 && iIndex < m_Tabs.Length)
            {
                SetTabEnabled(m_Tabs[iIndex]);
            }
        }

        public void SetTabEnabled(UIRenrenorButton btn)
        {
            SetTabEnabled(btn, true);
        }

        public void OnClickTab(UIRenrenorButton btn)
        {
            SetTabEnabled(btn, false);
        }

        public void AddOntabChangeEvent(Action<int> delOnChangeTab)
        {
            if (delOnChangeTab != null)
            {
                m_delOnTabChanged += delOnChangeTab;
            }
        }

        public void AddOntabChangeEvent(Action<int, int> delOnChangeTab)
        {
            if (delOnChangeTab != null)
            {
                m_delOnTabChanged2 += delOnChangeTab;
            }
        }

        public int GetSelectedIndex()
        {
            // Falls back to 0 when the default tab is null or not in m_Tabs.
            int iIndex = 0;

            if(m_bInitalizedDefaultTab)
            {
                iIndex = m_iIndex;
            }
            else
            {
                for (int i = 0; i < m_Tabs.Length; ++i)
                {
                    if (m_defaultTab == m_Tabs[i])
                    {
                        iIndex = i;
                        break;
                    }
                }
            }

            return iIndex;
        }

    }
}
