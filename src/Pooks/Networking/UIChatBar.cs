/*
 * Builds and toggles the panel of predefined chat phrases. Start subscribes to board
 * initialisation. On each board init the panel is hidden and CreateChatItems clones the hidden
 * sample option into the grid, one clone per chat string from the game definitions. Clicking an
 * option sends its text id through the local network player and hides the panel, while the toggle
 * button flips visibility.
 */
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Trigger;


using UnityEngine;
using Gartetec.Networking;

namespace Pooks.Networking
{
    public class UIChatBar : AutoReferenceMonoBehaviour
    {
        [SerializeField]
        protected UIGrid m_gridOptions;

        [SerializeField]
        protected UIRenrenorToggledObjects m_toggleChatOptions;

        /// <summary>
        /// Sample object to be used when spawning chat options
        /// </summary>
        [SerializeField]
        protected UIChatOption m_pSampleChatOption;

        protected Transform m_tXX;
        protected string m_sText;


        /// <summary>
        /// The sample is hidden so it never shows as an option itself; each clone is activated
        /// explicitly after it is set up.
        /// </summary>
        protected void Awake()
        {
            if (m_pSampleChatOption != null)
            {
                m_pSampleChatOption.gameObject.SetActive(false);
            }
        }


        protected void Start()
        {
            RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardInit, OnGameBoardInit);
        }


        protected void OnDestroy()
        {
            RenrenorTriggerManager.RemoveEvent(this);
        }


        /// <summary>
        /// Creates static amount of sample items based on options in game defs
        /// </summary>
        public void CreateChatItems()
        {
            // The strings are read before the null checks, so the game definitions are accessed
            // even when the method returns early.
            string[] vChatItems = GameManager.GetInstance().GameDefs.GetPvpChatString();

            if (m_gridOptions == null)
            {
                return;
            }

            if (m_pSampleChatOption == null)
            {
                return;
            }

            // Any existing child in the grid counts as already built, so repeated board inits do
            // not add a second set of options.
            if (m_gridOptions.transform.childCount > 0)
            {
                // already created. return
                return;
            }

            // Each string becomes one option; for example, four strings produce four clones whose
            // labels show the looked-up text.
            for (int i = 0; i < vChatItems.Length; i++)
            {
                GameObject pInst = Instantiate(m_pSampleChatOption.gameObject) as GameObject;
                UIChatOption pChatOption = pInst.GetComponent<UIChatOption>();

                string sChatOption = vChatItems[i];
                pChatOption.SetTextId(sChatOption);

                pInst.SetActive(true);
                m_gridOptions.AddChild(pChatOption.transform);
                // Scale and position are reset after reparenting so every option starts the same
                // before the grid lays them out.
                pChatOption.transform.localScale = Vector3.one;
                pChatOption.transform.localPosition = Vector3.zero;
            }

            // Asks the grid to lay out the new children.
            m_gridOptions.repositionNow = true;
        }


        public void OnClickToggleChat()
        {
            if (m_toggleChatOptions != null)
            {
                // The new state is the inverse of the toggle's current state.
                SetOptionsVisible(!m_toggleChatOptions.IsActive());
            }
        }

        /// <summary>
        /// Invoked when a single chat option is pressed.
        /// </summary>
        public void OnClickChatOption(string sTextId)
        {
            // send
            if (GameNetworkPlayer.GetLocalPlayer() != null)
            {
                GameNetworkPlayer.GetLocalPlayer().SendChat(sTextId);
            }

            // The panel closes after a click even when there is no local player to send through.
            SetOptionsVisible(false);
        }


        protected void OnGameBoardInit(RenrenorTriggerEvent pEvent)
        {
            SetOptionsVisible(false);
            CreateChatItems();
        }


        public void SetOptionsVisible(bool bVisible)
        {
            if (m_toggleChatOptions != null)
            {
                if (bVisible)
                {
                    m_toggleChatOptions.SetToggle(true);
                }
                else
                {
                    m_toggleChatOptions.SetToggle(false);
                }
            }
        }
    }
}
