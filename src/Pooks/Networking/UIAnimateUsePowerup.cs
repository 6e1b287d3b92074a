/*
 * Plays a short flight animation when the local side uses a powerup aimed at its own player. Start
 * converts the configured control transforms into the sprite pool's local space and wraps them in
 * a random picker. OnEnable subscribes to the powerup-used event and OnDisable removes it. Each
 * event that qualifies starts the _Animation coroutine. That coroutine spawns a sprite at the
 * matching powerup's position, moves it along a Bezier curve to the target while growing,
 * shrinking and fading it, then restores scale and alpha, despawns it and raises a finish event
 * carrying the powerup type.
 */
using Solmevio.Utils;
using Solmevio.Spawnpool;
using Solmevio.NGUI;
using Solmevio.Trigger;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Pooks.Networking
{
    /// <summary>
    /// Animates a powerup sprite to travel to the target
    /// </summary>
    public class UIAnimateUsePowerup : AutoReferenceMonoBehaviour
    {
        /// <summary>
        /// Supplies the animated sprites, and its transform defines the local space the control
        /// points are stored in.
        /// </summary>
        public SpawnPool m_poolPowerupSprite;

        /// <summary>
        /// _Animation reads this position without a null check, so it has to be assigned before any
        /// powerup animation starts.
        /// </summary>
        [IgnoreAutoReference]
        [Tooltip("Where to travel")]
        public Transform m_tTargetEnd;

        [Header("Animation")]
        public EZAnimation.EASING_TYPE m_eEasing = EZAnimation.EASING_TYPE.BackOut;

        [Tooltip("Total duration of animation")]
        public float m_fDuration = 1;

        /// <summary>
        /// Null entries are skipped when the random picker is built in Start.
        /// </summary>
        [Tooltip("Used for belzier position animation. The control position value randoms")]
        public Transform[] m_vAnimationControlPositions;
            
        /// <summary>
        /// Random selection of a position.
        /// </summary>
        protected RenrenorRandom<Vector3> m_pRandomPosition;


        protected void Start()
        {
            // Both are needed because the pool's transform is the space each control point is
            // converted into.
            if (m_vAnimationControlPositions != null && m_poolPowerupSprite != null)
            {
                List<Vector3> vRandomPos = new List<Vector3>(m_vAnimationControlPositions.Length);
                Transform tLocSpace = m_poolPowerupSprite.GetTransform();
                for (int i = 0; i < m_vAnimationControlPositions.Length; i++)
                {
                    Transform tPos = m_vAnimationControlPositions[i];
                    if (tPos != null)
                    {
                        // Stored relative to the pool transform rather than in world space, so the
                        // picked point lines up with the local-space target used in _Animation.
                        vRandomPos.Add(tLocSpace.InverseTransformPoint(tPos.position));
                    }
                }

                m_pRandomPosition = new RenrenorRandom<Vector3>(vRandomPos);
            }
        }


        protected void OnEnable()
        {
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupUsed, OnGamePowerupUsed);
        }


        protected void OnDisable()
        {
            RenrenorTriggerManager.RemoveEvent(this);
        }


        protected void OnGamePowerupUsed(RenrenorTriggerEvent pEvent)
        {
            // Parameter 1 is the enemy flag and parameter 0 the powerup type; only the non-enemy
            // side animates.
            bool bIsEnemy = pEvent.GetParam<bool>(1);
            if (!bIsEnemy)
            {
                PowerupType ePowerupType = pEvent.GetParam<PowerupType>(0);
                if (ePowerupType != PowerupType.None)
                {
                    PowerupPvpData pPowerupData = GamedataReaderUtility.GetPowerupPvpData(ePowerupType);

                    // Only powerups whose data names OwnedPlayer as the cast target animate; a
                    // type with no data is ignored.
                    if (pPowerupData != null && pPowerupData.GetCastTarget() == PowerupCastTarget.OwnedPlayer)
                    {
                        StartAnimation(ePowerupType);
                    }
                }
            }
        }


        /// <summary>
        /// Instantiates a powerup sprite and animates it towards target
        /// </summary>
        protected void StartAnimation(PowerupType ePowerupType)
        {
            if (m_poolPowerupSprite != null)
            {
                StartCoroutine(_Animation(ePowerupType));
            }
        }


        /// <summary>
        /// Animates
        /// </summary>
        protected IEnumerator _Animation(PowerupType ePowerupType)
        {
            // The timeline is split into fractions of the total; with the default 1 second these
            // are 0.5, 0.25 and 0.125 seconds.
            float fDuration = m_fDuration;
            float fDuration2 = fDuration*0.5f;
            float fDuration4 = fDuration*0.25f;
            float fDuration8 = fDuration*0.125f;

            // init sprite
            PowerupSprite pPowerupSprite = m_poolPowerupSprite.Spawn<PowerupSprite>();
            if (pPowerupSprite != null)
            {
                // The sprite starts where the matching powerup is; when none is found, nothing is
                // animated and no finish event is raised.
                Powerup pSource = PowerupsManager.Instance.GetPowerup(ePowerupType, true);
                if (pSource != null)
                {
                    Transform tSprite = pPowerupSprite.transform;
					tSprite.position = pSource.transform.position;
					pPowerupSprite.SetPowerupType(ePowerupType);

                    // The target is converted into the sprite parent's local space, and z keeps
                    // the sprite's own depth so the flight stays in its plane.
                    Vector3 vPosition = tSprite.parent.InverseTransformPoint(m_tTargetEnd.position);
                    vPosition.z = tSprite.localPosition.z;

                    Vector3 vScaleStart = tSprite.localScale;
                    // The sprite peaks at twice its starting size halfway through.
                    Vector3 vScaleFinal = vScaleStart*2;

                    // animate position
                    ClbAnimatePositionBezier pAnimation = ClbAnimatePositionBezier.Do(
                        pPowerupSprite.gameObject,
                        EZAnimation.ANIM_MODE.To,
                        vPosition,
                        Vector3.zero,
                        EZAnimation.GetInterpolator(m_eEasing),
                        fDuration
                    );


                    // A random control point bends the path differently each time, flattened to
                    // the sprite's depth like the end point.
                    Vector3 vControl = m_pRandomPosition.Next(true);
                    vControl.z = tSprite.localPosition.z;
                    pAnimation.SetAbsoluteControlPosition(vControl);

                    // animate scale
                    AnimateScale.Do(
                        pPowerupSprite.gameObject,
                        EZAnimation.ANIM_MODE.To,
                        vScaleFinal,
                        EZAnimation.quadraticOut,
                        fDuration2
                    );

                    // Movement runs for the whole duration while scaling runs in parallel: up for
                    // the first half, then down to a tenth of the start size for the second half.
                    yield return EZAnimation.WaitDuration(fDuration2);

                    // animate scale shrinking
                    AnimateScale.Do(
                        pPowerupSprite.gameObject,
                        EZAnimation.ANIM_MODE.To,
                        vScaleStart*0.1f,
                        EZAnimation.quadraticIn,
                        fDuration2
                    );

                    // These two waits bring the coroutine to 7/8 of the duration (0.5 + 0.25 +
                    // 0.125 = 0.875 s at 1 s), so the fade fills the final eighth and ends with
                    // the other animations.
                    yield return EZAnimation.WaitDuration(fDuration4);
                    yield return EZAnimation.WaitDuration(fDuration8);

                    ClbFade.DoAlpha(pPowerupSprite, EZAnimation.ANIM_MODE.To, 0f, EZAnimation.linear, fDuration8);

                    yield return EZAnimation.WaitDuration(fDuration8);

                    // Scale and alpha are restored before despawning, so a sprite reused from the
                    // pool starts at its normal size and full opacity.
                    tSprite.localScale = vScaleStart;
                    pPowerupSprite.SetColorAlpha(1);

                    m_poolPowerupSprite.Despawn(pPowerupSprite.gameObject);

                    // Listeners learn the animation for this powerup type has finished.
                    RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGamePowerupFinishUseAnimation, ePowerupType);
                }
            }
        }
    }
}
