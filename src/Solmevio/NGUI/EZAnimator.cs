using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Runs every EZAnimation, once a frame, on real (unscaled) time. It lives on its own object
    /// that survives scene loads, made when first asked for.
    /// </summary>
    public class EZAnimator : MonoBehaviour
    {
        private static EZAnimator m_pInstance;

        private List<EZAnimation> m_lAnimations = new List<EZAnimation>();

        public static EZAnimator instance
        {
            get
            {
                if (m_pInstance == null)
                {
                    GameObject pObject = new GameObject("EZAnimator");
                    DontDestroyOnLoad(pObject);
                    m_pInstance = pObject.AddComponent<EZAnimator>();
                }
                return m_pInstance;
            }
        }

        internal void Add(EZAnimation pAnimation)
        {
            m_lAnimations.Add(pAnimation);
        }

        internal void Remove(EZAnimation pAnimation)
        {
            m_lAnimations.Remove(pAnimation);
        }

        protected void Update()
        {
            float fDelta = Time.unscaledDeltaTime;
            // A snapshot, as animations end, and new ones start from their delegates, while
            // stepping.
            EZAnimation[] vAnimations = m_lAnimations.ToArray();
            for (int i = 0; i < vAnimations.Length; i++)
            {
                vAnimations[i].Step(fDelta);
            }
        }

        /// <summary>
        /// Stops the animations of that type on the subject; with bEnd they jump to their end and
        /// finish, otherwise they halt where they are.
        /// </summary>
        public void Stop(object pSubject, EZAnimation.ANIM_TYPE eType, bool bEnd)
        {
            EZAnimation[] vAnimations = m_lAnimations.ToArray();
            for (int i = 0; i < vAnimations.Length; i++)
            {
                if (vAnimations[i].GetAnimType() == eType && vAnimations[i].IsSubject(pSubject))
                {
                    if (bEnd)
                    {
                        vAnimations[i].End();
                    }
                    else
                    {
                        vAnimations[i].Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Halts every animation of the subject where it is, without their completion delegates.
        /// </summary>
        public void Cancel(object pSubject)
        {
            EZAnimation[] vAnimations = m_lAnimations.ToArray();
            for (int i = 0; i < vAnimations.Length; i++)
            {
                if (vAnimations[i].IsSubject(pSubject))
                {
                    vAnimations[i]._cancel();
                }
            }
        }
    }
}
