using Solmevio.Trigger;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Button styled through the UIRenrenorSprite of its target, with an optional label that
    /// follows its state. Each click is announced as NGUI_EVENT.OnClickButton.
    /// </summary>
    public class UIRenrenorButton : UIButton
    {
        public UIRenrenorLabel m_pTextLabel;

        public string GetStyleName()
        {
            UIRenrenorSprite pSprite = GetStyledSprite();
            return pSprite != null ? pSprite.GetStyleName() : null;
        }

        /// <summary>
        /// Applies the sprite style's entry of that index; the index of a state is its number
        /// (Normal 0, Hover 1, Pressed 2, Disabled 3).
        /// </summary>
        public void ApplyStyleIndex(int iIndex)
        {
            UIRenrenorSprite pSprite = GetStyledSprite();
            if (pSprite != null)
            {
                pSprite.ApplyStyleIndex(iIndex);
            }
        }

        public override void SetState(State eState, bool bInstant)
        {
            base.SetState(eState, bInstant);
            ApplyStyleStateToLabel(eState);
        }

        protected virtual void ApplyStyleStateToLabel(State eState)
        {
            if (m_pTextLabel != null)
            {
                m_pTextLabel.ApplyStyleIndex((int)eState);
            }
        }

        protected override void OnClick()
        {
            if (isEnabled)
            {
                base.OnClick();
                RenrenorTriggerManager.TriggerEvent(NGUI_EVENT.OnClickButton, this);
            }
        }

        protected UIRenrenorSprite GetStyledSprite()
        {
            GameObject pTarget = tweenTarget != null ? tweenTarget : gameObject;
            return pTarget.GetComponent<UIRenrenorSprite>();
        }
    }
}
