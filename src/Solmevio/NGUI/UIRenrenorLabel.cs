using System;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Label whose offset and color come from a named SpriteStyle by state index, and whose text
    /// can come from a localization key through GetLocalizedText.
    /// </summary>
    public class UIRenrenorLabel : UILabel, IStyledSprite
    {
        /// <summary>
        /// Turns a localization key into text; the game sets it once its string table is ready.
        /// </summary>
        public static Func<string, string> GetLocalizedText;

        [HideInInspector][SerializeField] private string m_sStyleName = null;

        [Tooltip("Localization key of the text; left empty, the text is kept as it is")]
        [SerializeField] private string m_sTextKey = null;

        protected int? m_iLatestState = null;

        protected override void OnStart()
        {
            base.OnStart();

            if (!string.IsNullOrEmpty(m_sTextKey) && GetLocalizedText != null)
            {
                text = GetLocalizedText(m_sTextKey);
            }
        }

        public string GetStyleName()
        {
            return m_sStyleName;
        }

        /// <summary>
        /// Forgets the last applied index, so the new style applies even for the same index.
        /// </summary>
        public void SetStyle(string sName)
        {
            m_sStyleName = sName;
            int iState = m_iLatestState.HasValue ? m_iLatestState.Value : 0;
            m_iLatestState = null;
            ApplyStyleIndex(iState);
        }

        public void ApplyStyleIndex(int iIndex)
        {
            if (string.IsNullOrEmpty(m_sStyleName) || (m_iLatestState.HasValue && m_iLatestState.Value == iIndex))
            {
                return;
            }

            m_iLatestState = iIndex;

            SpriteStyle pStyle = SpriteStyleManager.HasInstance() ? SpriteStyleManager.GetInstance().GetStyle(m_sStyleName) : null;
            if (pStyle != null)
            {
                if (pStyle.HasOffset(iIndex))
                {
                    cachedTransform.localPosition = pStyle.GetOffset(iIndex);
                }
                if (pStyle.HasColor(iIndex))
                {
                    color = pStyle.GetColor(iIndex);
                }
            }
        }
    }
}
