/*
 * Displays a cooldown. It finds an ICooldownComponent on the target GameObject, or on itself, and
 * a coroutine polls that component's cooldown every m_fUpdateDelay real seconds, or every frame
 * when the delay is zero or less. Each poll sets the label to the rounded remaining seconds, the
 * bar to remaining over total, and the toggled objects to whether time remains. When an active
 * cooldown runs out and an explicit target is set, it raises OnPowerupCooldownFinish. As a pool
 * object, it clears its component on despawn and returns to its pool, or is destroyed when it has
 * none.
 */
using System.Collections;

using UnityEngine;

using Solmevio.Spawnpool;
using Solmevio.Trigger;
using Solmevio.Utils;


namespace Pooks
{
    public class UIViewCooldown : AutoReferenceMonoBehaviour, IPoolObject
    {
        [SerializeField]
        protected tk2dTextMesh m_labelText;

        [SerializeField]
        protected UIProgressBar m_barProgress;

        [SerializeField]
        [Tooltip("objects to show when in cooldown")]
        protected UIRenrenorToggledObjects m_toggleCooldown;
        
        [Tooltip("The GameObject with a ICooldownBehaviour component. If null, uses the attached GameObject")]
        [SerializeField]
        [IgnoreAutoReference]
        protected GameObject m_pTargetGameobject;
        
        [Tooltip("(seconds, realtime) update delay")]
        public float m_fUpdateDelay = 0.2f;
        
        // Private and Protected Members
        protected ICooldownComponent m_pCooldownComponent;

        protected void OnEnable()
        {
            UpdateReference();
            StartUpdateCooldownView();
        }

        protected void StartUpdateCooldownView()
        {
            // Stopping first keeps a single polling coroutine alive when the component is set
            // again.
            StopAllCoroutines();
            if (IsTargetValid())
            {
                StartCoroutine(UpdateCooldownView());
            }
        }
        
        protected void UpdateReference()
        {
            // Searches only when no component is held, so one given through SetCooldownComponent
            // survives a re-enable.
            if (!IsTargetValid())
            {
                GameObject pTarget = null;

                if (m_pTargetGameobject != null)
                {
                    pTarget = m_pTargetGameobject;
                }
                else
                {
                    pTarget = this.gameObject;
                }

                if (pTarget != null)
                {
                    m_pCooldownComponent = (pTarget.GetComponent(typeof (ICooldownComponent))) as ICooldownComponent;
                }
            }
        }
        
        protected bool IsTargetValid()
        {
            // The polling loop ends as soon as this is false, e.g. after OnDespawn clears the
            // component.
            return m_pCooldownComponent != null && !ReferenceEquals(m_pCooldownComponent, null);
        }

        protected IEnumerator UpdateCooldownView()
        {
            bool bPreviousState = false;

            while (IsTargetValid())
            {
                RenrenorCooldownBase pCooldown = m_pCooldownComponent.GetCooldownData();

                bool bIsInCooldown = false;
                if (pCooldown != null)
                {
                    float fRemaining = pCooldown.GetRemaining();
                    // Label and previous state change only while time remains; a zero or negative
                    // remainder counts as not in cooldown.
                    if (fRemaining > 0f)
                    {
                        if (m_labelText != null)
                        {
                            string sText = fRemaining.ToString("0");
                            m_labelText.text = sText;
                        }
                        bIsInCooldown = true;
                        bPreviousState = true;
                    }

                    if (m_barProgress != null)
                    {
                        float fProgress = 0f;
                        
                        // Goes from 1 toward 0, e.g. 3 of 10 seconds left gives 0.3; once time is
                        // up the ratio is zero or below.
                        fProgress = fRemaining / pCooldown.GetCooldown();

                        m_barProgress.value = fProgress;
                    }
                }

                if (m_labelText != null)
                {
                    m_labelText.gameObject.SetActive(bIsInCooldown);
                }

                // Fires once, on the first poll with no time left after a poll that had time; a
                // cooldown already at zero when polling starts raises nothing.
                if (bPreviousState && !bIsInCooldown)
                {
                    OnCooldownFinish();
                }
                bPreviousState = bIsInCooldown;

                if (m_toggleCooldown != null)
                {
                    m_toggleCooldown.SetToggle(bIsInCooldown);
                }

				if (m_fUpdateDelay > 0f)
				{
					yield return new WaitForSecondsRealtime(m_fUpdateDelay);
				}
				else
				{
					yield return null;
				}
            }
        }

        protected void OnCooldownFinish()
        {
            // Only views with an explicit target raise the event, so a view watching its own
            // GameObject stays silent.
            if (m_pTargetGameobject != null)
            {
                RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPowerupCooldownFinish, m_pCooldownComponent);
            }
        }

        /// <summary>
        /// Replacing the component restarts polling, and passing null simply stops it.
        /// </summary>
        public void SetCooldownComponent(ICooldownComponent pComponent)
        {
            m_pCooldownComponent = pComponent;
            
            StartUpdateCooldownView();
        }

        public virtual void OnSpawn()
        {
        }

        public virtual void OnDespawn()
        {
            m_pCooldownComponent = null;
        }

        public virtual void OnDespawnIn(float fTime)
        {
        }

        public IPool PoolOwner
        {
            get ;
            set;
        }

        /// <summary>
        /// Without a pool owner the GameObject is destroyed instead of recycled.
        /// </summary>
        public void Despawn()
        {
            if (PoolOwner != null)
            {
                PoolOwner.Despawn(this.gameObject);
            }
            else
            {
                GameObject.Destroy(gameObject);   
            }
        }
    }
}
