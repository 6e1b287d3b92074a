using UnityEngine;

namespace Pooks.Networking
{
    /// <summary>
    /// Shows a player's profile in the battle screens: name and picture.
    /// </summary>
    public class UIViewPlayerData : MonoBehaviour
    {
        [SerializeField]
        protected UILabel m_labelName;

        [SerializeField]
        protected UITexture m_textureAvatar;

        protected PlayerData m_pPlayerData;

        /// <summary>
        /// Null clears the view. The picture is downloaded from the player's image url, if any,
        /// and is only shown if the same player is still set when it arrives.
        /// </summary>
        public void SetPlayerData(PlayerData pPlayerData)
        {
            m_pPlayerData = pPlayerData;

            if (m_labelName != null)
            {
                m_labelName.text = pPlayerData != null ? pPlayerData.GetDisplayName(true) : string.Empty;
            }

            if (m_textureAvatar != null)
            {
                m_textureAvatar.mainTexture = null;

                if (pPlayerData != null && !string.IsNullOrEmpty(pPlayerData.GetImageUrl()))
                {
                    Singleton<Communicator>.Instance.SendImageRequest(pPlayerData.GetImageUrl(), pTexture =>
                    {
                        if (m_pPlayerData == pPlayerData && m_textureAvatar != null && pTexture != null)
                        {
                            m_textureAvatar.mainTexture = pTexture;
                        }
                    });
                }
            }
        }
    }
}
