/*
 * Shows a powerup's icon on a SpriteRenderer by mapping the stored PowerupType to a sprite through
 * GameSpriteResources, and exposes the renderer's colour for fading. OnValidate re-applies the
 * type whenever it is edited in the inspector, and GetSprite fills in the renderer reference on
 * demand.
 */
using UnityEngine;
using Solmevio.NGUI;
using Gartetec;

namespace Pooks
{
    public class PowerupSprite : MonoBehaviour, IColorable
    {
        [SerializeField]
        protected SpriteRenderer m_pSprite = null;

        [SerializeField]
        protected PowerupType m_ePowerupType = PowerupType.None;

        protected bool m_bInitialized = false;

        /// <summary>
        /// Picks up the renderer on the same object only if none was assigned.
        /// </summary>
        protected void Reset()
        {
            if (m_pSprite == null)
            {
                m_pSprite = GetComponent<SpriteRenderer>();
            }
        }

        protected void OnValidate()
        {
            _SetPowerupType(m_ePowerupType);
        }

        public void SetPowerupType (PowerupType ePowerupType)
        {
            m_ePowerupType = ePowerupType;

            _SetPowerupType(ePowerupType);
        }

        public void SetHidden ()
        {
            SpriteRenderer pSprite = GetSprite();
            pSprite.sprite = SpriteResources.GetSprite("Hidden Powerup");
        }

        /// <summary>
        /// None clears the sprite, while a type with no matching sprite leaves the current one in
        /// place.
        /// </summary>
        protected void _SetPowerupType(PowerupType ePowerupType)
        {
            SpriteRenderer pSprite = GetSprite();

            if (pSprite != null)
            {
                if (ePowerupType == PowerupType.None)
                {
                    pSprite.sprite = null;
                }
                else
                {
                    Sprite pPowerupSprite = GameSpriteResources.GetSprite(ePowerupType);
                    if (pPowerupSprite != null)
                    {
                        pSprite.sprite = pPowerupSprite;
                    }
                }
            }
        }

        public PowerupType GetPowerupType()
        {
            return m_ePowerupType;
        }

        protected SpriteRenderer GetSprite()
        {
            // In edit mode the renderer lookup repeats on every call; in play mode it runs only on
            // the first call.
            if (!m_bInitialized || !UnityEngine.Application.isPlaying)
            {
                m_bInitialized = true;
                this.Reset();
            }

            return m_pSprite;
        }

        /// <summary>
        /// Changes only alpha and keeps the current RGB.
        /// </summary>
        public void SetColorAlpha(float a)
        {
            Color col = this.Color;
            col.a = a;
            this.Color = col;
        }

        /// <summary>
        /// Reads the field directly rather than through GetSprite. With no renderer it reports
        /// white and ignores writes.
        /// </summary>
        public Color Color
        {
            get
            {
                if (m_pSprite != null)
                {
                    return m_pSprite.color;
                }

                return Color.white;
            }
            set
            {
                if (m_pSprite != null)
                {
                    m_pSprite.color = value;
                }
            }
        }
    }
}
