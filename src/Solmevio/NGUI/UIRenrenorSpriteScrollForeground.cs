/*
 * Sprite that follows a scroll view's content: on each update and late update it sets its local
 * position from the scroll panel's transform, with x and y negated and optionally the start
 * position added, then rounded to whole units. SetVisible shows or hides it, either at once by
 * switching the GameObject and alpha or with a linear alpha fade through ClbFade.DoAlpha over
 * m_fFadeDuration.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Solmevio.NGUI
{
    public class UIRenrenorSpriteScrollForeground : UIRenrenorSprite
    {
        [SerializeField]
        protected UIScrollView m_pScrollTarget;

        [SerializeField]
        protected bool m_bStartPositionOffset;

        [SerializeField]
        protected float m_fFadeDuration = 0.5f;

        // LATE UPDATE
        public override void LateUpdate()
        {
            base.LateUpdate();

            // Also run here so that a scroll move made later in the frame is still reflected.
            UpdatePosition();            
        }

        // UPDATE
        protected override void OnUpdate()
        {
            base.OnUpdate();

            UpdatePosition();
        }


        protected void UpdatePosition()
        {
            // Outside play mode the position is left alone, so the placement set in the editor is
            // kept.
            if(!Application.isPlaying)
            {
                return;
            }

            if (m_pScrollTarget != null)
            {
                // Example: panel localPosition (30, 120, 5) gives (-30, -120, 5); z is not
                // negated.
                var pLocalOffset = m_pScrollTarget.panel.cachedTransform.localPosition;
                pLocalOffset.y *= -1;
                pLocalOffset.x *= -1;

                if (m_bStartPositionOffset)
                {
                    // GetStartPosition() is added before rounding, so the sum is what gets
                    // rounded.
                    pLocalOffset += GetStartPosition();
                }

                // Rounds x, y and z to whole units; Mathf.Round sends halves to the even number,
                // so -120.5 becomes -120.
                for (int i = 0; i < 3; i++)
                {
                    pLocalOffset[i] = Mathf.Round(pLocalOffset[i]);
                }

                cachedTransform.localPosition = pLocalOffset;
            }
        }

        #region Visibility
        public void SetVisible(bool bVisible, bool bFadeAnimation = false)
        {
            if (bFadeAnimation)
            {
                if(bVisible)
                {
                    // Alpha starts at 0 only when the object was inactive; an active object fades
                    // in from its current alpha.
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                        alpha = 0.0f;
                    }

                    IColorable pColorTarget = this;
                    EZAnimation.ANIM_MODE eAnimMode = EZAnimation.ANIM_MODE.To;
                    float fDestAlpha = 1.0f;
                    EZAnimation.Interpolator pInterpolator1 = new EZAnimation.Interpolator(EZAnimation.linear);
                    float fDuration = m_fFadeDuration;
                    float fDelay = 0.0f;
                    EZAnimation.CompletionDelegate delOnCompleteDelegate = null;
                    EZAnimation.CompletionDelegate delOnFrameCompletedDelegate = null;

                    ClbFade.DoAlpha(pColorTarget, eAnimMode, fDestAlpha, pInterpolator1, fDuration, fDelay, delOnCompleteDelegate, delOnFrameCompletedDelegate);
                }
                else
                {
                    // Fading out only lowers alpha; the GameObject stays active afterwards, and an
                    // inactive one is left untouched.
                    if (gameObject.activeSelf)
                    {
                        IColorable pColorTarget = this;
                        EZAnimation.ANIM_MODE eAnimMode = EZAnimation.ANIM_MODE.To;
                        float fDestAlpha = 0.0f;
                        EZAnimation.Interpolator pInterpolator1 = new EZAnimation.Interpolator(EZAnimation.linear);
                        float fDuration = m_fFadeDuration;
                        float fDelay = 0.0f;
                        EZAnimation.CompletionDelegate delOnCompleteDelegate = null;
                        EZAnimation.CompletionDelegate delOnFrameCompletedDelegate = null;

                        ClbFade.DoAlpha(pColorTarget, eAnimMode, fDestAlpha, pInterpolator1, fDuration, fDelay, delOnCompleteDelegate, delOnFrameCompletedDelegate);
                    }
                }
            }
            else
            {
                // Without a fade, activation and alpha change at once and together.
                if (bVisible)
                {
                    gameObject.SetActive(true);
                    alpha = 1.0f;
                }
                else
                {
                    gameObject.SetActive(false);
                    alpha = 0.0f;
                }
            }
        }
        #endregion Visibility

        #region Fade Duration
        public void SetFadeDuration(float fFadeDuration)
        {
            // Takes effect for the next fade started; a running fade keeps its duration.
            m_fFadeDuration = fFadeDuration;
        }
        public float GetFadeDuration()
        {
            return m_fFadeDuration;
        }
        #endregion Fade Duration
    }
}
