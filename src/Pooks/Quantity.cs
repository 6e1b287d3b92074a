/*
 * Shows and stores how many of a powerup the player owns, reading the Powerup on the same
 * GameObject. In network mode the count always reads as 1, and setting it only updates the label.
 * Otherwise reads and writes go through PlayerStatus, which is saved on every set. The label shows
 * "+" when none are left, is dimmed to half alpha while disabled, and follows the powerup sprite's
 * visibility each frame.
 */
using UnityEngine;
using Solmevio.Trigger;

namespace Pooks
{
    public class Quantity : MonoBehaviour
    {
        [SerializeField]
        tk2dTextMesh m_pTextMesh;

        [SerializeField]
        SpriteRenderer m_pTextBG;

        Powerup m_pPowerup;

        public static int MAX_QUANTITY = 99;

        public int Value
        {
            get
            {
                int iQuantity = 0;

                if (PooksUtility.IsNetworkMode())
                {
                    iQuantity = 1;
                }
                else
                {
                    string powerupType = m_pPowerup.Type.ToString();
                    iQuantity = PlayerStatus.Instance.GetPowerupQuantity(powerupType);
                }

                return iQuantity;
            }
            set
            {
                if (PooksUtility.IsNetworkMode())
                {
                    // Network mode hides the label for zero or less instead of showing "+".
                    if (value > 0)
                    {
                        m_pTextMesh.text = value.ToString();
                        m_pTextMesh.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_pTextMesh.gameObject.SetActive(false);
                    }
                }
                else
                {
                    string powerupType = m_pPowerup.Type.ToString();
                    PlayerStatus.Instance.SetPowerup(powerupType, value, m_pPowerup.Level);
                    PlayerStatus.Instance.Save();

                    // Reads back through the getter after saving, so the label shows what
                    // PlayerStatus holds rather than the raw value given; zero or less shows "+".
                    m_pTextMesh.text = Value <= 0 ? "+" : Value.ToString();
                    m_pTextMesh.gameObject.SetActive(true);
                }
            }
        }

        public void OnEnable()
        {
            // Fetched before anything else, because Value, Update and the setter all go through
            // this Powerup reference.
            m_pPowerup = GetComponent<Powerup>();
            m_pTextMesh.color = Color.white;
            
            if (!PooksUtility.IsNetworkMode())
            {
                m_pTextMesh.text = Value <= 0 ? "+" : Value.ToString();
            }
            
            m_pTextBG.color = Color.white;
        }

        protected void Update()
        {
            // Copies the powerup sprite's visibility every frame, so a call to Show lasts only
            // until the next Update.
            m_pTextBG.enabled = m_pPowerup.SpriteRenderer.enabled;
            m_pTextMesh.GetComponent<Renderer>().enabled = m_pPowerup.SpriteRenderer.enabled;
        }

        public void OnDisable()
        {
            m_pTextMesh.color = new Color(1f, 1f, 1f, 0.5f);
            m_pTextBG.color = new Color(1f, 1f, 1f, 0.5f);
        }

        public void Show(bool bShow)
        {
            m_pTextMesh.GetComponent<Renderer>().enabled = bShow;
            m_pTextBG.enabled = bShow;
        }
    }
}
