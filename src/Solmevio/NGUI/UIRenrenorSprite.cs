/*
 * NGUI sprite whose offset, color and sprite name come from a named SpriteStyle looked up in
 * SpriteStyleManager. SetStyle stores the name and applies a state index: in play mode the last
 * applied index, otherwise 0. ApplyStyleIndex does nothing when no style name is set or when the
 * index equals the last one applied, so SetStyle clears m_iLatestState first to force the apply.
 * In the editor outside play mode, Start applies the stored style so the sprite shows it.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Solmevio.NGUI
{
    public class UIRenrenorSprite : UISprite, IStyledSprite
    {
        [HideInInspector][SerializeField] private string m_sStyleName = null;
        [SerializeField] private UIRenrenorLabel m_pTextLabel = null;

        Vector3 m_vPosOffset = Vector3.zero;
        /// <summary>
        /// Last state index applied; null means none, which lets the next ApplyStyleIndex run for
        /// any index.
        /// </summary>
        protected int? m_iLatestState = null;

        void Start()
        {
            base.Start();

            if (Application.isEditor && !Application.isPlaying)
            {
                SetStyle(GetStyleName());
            }
        }

        #region Style 

        public bool HasStyleName()
        {
            return !string.IsNullOrEmpty(GetStyleName());
        }

        public string GetStyleName()
        {
            return m_sStyleName;
        }

        public void SetStyle(string sName)
        {
            m_sStyleName = sName;

            if (Application.isPlaying)
            {
                // Example: after ApplyStyleIndex(2), changing the style applies index 2 from the
                // new style instead of dropping back to 0.
                if (m_iLatestState.HasValue)
                {
                    int iState = m_iLatestState.Value;
                    m_iLatestState = null;
                    ApplyStyleIndex(iState);
                }
                else
                {
                    m_iLatestState = null;
                    ApplyStyleIndex(0);
                }
            }
            else
            {
                m_iLatestState = null;
                ApplyStyleIndex(0);
            }
        }

        protected SpriteStyle GetSpriteStyle()
        {
            if (SpriteStyleManager.HasInstance())
            {
                var pStyle = SpriteStyleManager.GetInstance().GetStyle(m_sStyleName);
                return pStyle;
            }

            return null;
        }

        public virtual void ApplyStyleIndex(int iIndex)
        {
            if (string.IsNullOrEmpty(m_sStyleName))
            {
                return;
            }

            if (m_iLatestState.HasValue && m_iLatestState.Value == iIndex)
            {
                return;
            }

            // Recorded before the lookup, so even with no manager or no matching style, the same
            // index is not retried until m_iLatestState is cleared.
            m_iLatestState = iIndex;

            SpriteStyle pStyle = GetSpriteStyle();
            if (pStyle != null)
            {
                // Each property is optional per index; any the style lacks keeps its current
                // value.
                if (pStyle.HasOffset(iIndex))
                {
                        SetOffset(pStyle.GetOffset(iIndex));
                }
                if (pStyle.HasColor(iIndex))
                {
                    SetColor(pStyle.GetColor(iIndex));
                }
                if (pStyle.HasSpriteName(iIndex))
                {
                    this.spriteName = pStyle.GetSpriteName(iIndex);
                    // Marks the widget changed so NGUI rebuilds it with the new sprite.
                    this.MarkAsChanged();
                }
            }
        }

        #endregion Style

        #region Color
        void SetColor(Color pColor)
        {
            color = pColor;
        }

        #endregion Color

        #region Position

        public void SetOffset(Vector3 vPos)
        {
            m_vPosOffset = vPos;
            // The offset replaces localPosition outright rather than being added to it.
            transform.localPosition = m_vPosOffset;
        }

        #endregion Position

        public string SpriteStyleName
        {
            get
            {
                return m_sStyleName;
            }
            // Goes through SetStyle, so assigning a name also applies the style.
            set
            {
                SetStyle(value);
            }
        }
    }
}
