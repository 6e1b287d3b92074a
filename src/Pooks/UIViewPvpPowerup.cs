using UnityEngine;

namespace Pooks
{
    /// <summary>
    /// One PvP powerup in the find match popup, either in the list of chosen powerups or in the
    /// list of all powerups: icon, stock, price, and whether it is equipped or still locked.
    /// A click is passed to the UIFindMatch above it.
    /// </summary>
    public class UIViewPvpPowerup : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("On when this view is a slot of the chosen powerups list")]
        protected bool m_bChoosen;

        [SerializeField]
        protected PowerupSprite m_pSprite;
        [SerializeField]
        protected UILabel m_labelQuantity;
        [SerializeField]
        protected UILabel m_labelPrice;
        [SerializeField]
        protected GameObject m_goEquipped;
        [SerializeField]
        protected GameObject m_goLocked;

        protected PowerupPvpData m_pPowerupPvpData;

        public PowerupPvpData GetPowerupPvpData()
        {
            return m_pPowerupPvpData;
        }

        /// <summary>
        /// Sets the powerup shown (null for an empty slot) and redraws the view with the current
        /// stock and equip state.
        /// </summary>
        public void SetPowerupPvpData(PowerupPvpData pData)
        {
            m_pPowerupPvpData = pData;

            PowerupType ePowerupType = pData != null ? pData.GetPowerupType() : PowerupType.None;

            if (m_pSprite != null)
            {
                m_pSprite.SetPowerupType(ePowerupType);
            }

            if (m_labelQuantity != null)
            {
                m_labelQuantity.text = pData != null ? PlayerStatus.Instance.GetPowerupQuantity(ePowerupType.ToString()).ToString() : string.Empty;
            }

            if (m_labelPrice != null)
            {
                m_labelPrice.text = pData != null ? pData.GetPrice().ToString() : string.Empty;
            }

            if (m_goEquipped != null)
            {
                m_goEquipped.SetActive(pData != null && PooksUtility.IsPowerupEquipped(ePowerupType));
            }

            if (m_goLocked != null)
            {
                m_goLocked.SetActive(pData != null && !PooksUtility.IsPowerupUnlocked(pData));
            }
        }

        protected void OnClick()
        {
            UIFindMatch pFindMatch = GetComponentInParent<UIFindMatch>();
            if (pFindMatch == null)
            {
                return;
            }

            if (m_bChoosen)
            {
                pFindMatch.OnClickChoosen(this);
            }
            else
            {
                pFindMatch.OnClickOption(this);
            }
        }
    }
}
