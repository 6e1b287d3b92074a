/*
 * Shows chat messages and the profile for one side, either the local player or the enemy. Start
 * subscribes to chat events, and also to profile and state changes when auto-load is on. It also
 * creates the message queue and sets the cooldown to the chat item's animation clip length. Chats
 * for this side are queued only while the network state matches the allowed flags. Update takes at
 * most one message per frame once the cooldown has passed and restarts the chat item to display
 * it.
 */
using Solmevio.NGUI;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Trigger;
using Solmevio.Utils.Extensions;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Pooks.Networking
{
    public class UIChatPlayer : AutoReferenceMonoBehaviour
    {
        [SerializeField]
        [Header("Profile")]
        protected UIViewPlayerData m_pPlayerView;

        /// <summary>
        /// The item with animation
        /// </summary>
        [Header("Chat")]
        [SerializeField, Tooltip("The animated chat item")]
        protected GameObject m_pChatItem;

        [SerializeField]
        protected UIRenrenorLabel m_labelText;

        /// <summary>
        /// MayProceedEvent filters every event by this flag, and SetPlayerData can overwrite it at
        /// runtime.
        /// </summary>
        [SerializeField, Tooltip("When true, shows your messages. when false, shows enemies")]
        protected bool m_bPlayer;

        /// <summary>
        /// Treated as flags: IsShowEnabled accepts any current state contained in this value.
        /// </summary>
        [SerializeField, EnumFlag("State to Show")]
        protected NETWORK_STATE m_eStateToShow = NETWORK_STATE.InMatch;

        [SerializeField, Tooltip("When marked, uses OnPlayerProfileLoaded trigger to set players. When false, should set from code")]
        protected bool m_bAutoLoadProfile;


        /// <summary>
        /// Time reference and cooldown for showing message.
        /// </summary>
        protected RealTimeCooldown m_pTimerMessage;

        /// <summary>
        /// Messages to be shown.
        /// </summary>
        protected Queue<ChatItem> m_qItemsToShow;


        protected void Start()
        {
            RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnPlayerChat, OnPlayerChat);

            if (m_bAutoLoadProfile)
            {
                RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnPlayerProfileLoaded, OnPlayerProfileLoaded);
                RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnStateChanged, OnStateChanged);
            }

            // The queue starts with room for 2 items and grows if more messages arrive before they
            // can be shown.
            m_qItemsToShow = new Queue<ChatItem>(2);

            // setup the chat item
            if (m_pChatItem != null)
            {
                m_pChatItem.SetActive(false);

                Animation pAnimation = m_pChatItem.GetComponent<Animation>();
                if (pAnimation != null)
                {
                    // The cooldown equals the clip length, so a new message waits for the previous
                    // animation. With a 2 s clip and three messages arriving together, they show
                    // at roughly 0 s, 2 s and 4 s. Without an Animation component there is no
                    // timer, and one message is shown per frame.
                    m_pTimerMessage = new RealTimeCooldown(pAnimation.clip.length);
                }
            }
        }


        protected void Update()
        {
            ChatItem pItem = GetNextMessage();
            if (pItem != null)
            {
                ShowChatItem(pItem);
            }
        }


        protected void OnDestroy()
        {
            RenrenorTriggerManager.RemoveEvent(this);
        }


        /// <summary>
        /// Gets message on queue
        /// </summary>
        protected ChatItem GetNextMessage(bool bOnlyPeek = false)
        {
            ChatItem pMessage = null;
            // Nothing is returned while the queue is empty or the cooldown is still running.
            if (m_qItemsToShow != null && m_qItemsToShow.Count > 0 && (m_pTimerMessage == null || !m_pTimerMessage.IsInCooldown()))
            {
                // Peeking leaves both the queue and the timer untouched.
                if (bOnlyPeek)
                {
                    pMessage = m_qItemsToShow.Peek();
                }
                else
                {
                    pMessage = m_qItemsToShow.Dequeue();
                    if (m_pTimerMessage != null)
                    {
                        // The cooldown restarts each time a message is taken off the queue, which
                        // spaces out the following ones.
                        m_pTimerMessage.Reset();
                    }
                }
            }

            return pMessage;
        }


        protected void ShowChatItem(ChatItem pItem)
        {
            if (m_pChatItem != null)
            {
                if (m_labelText != null)
                {
                    m_labelText.text = pItem.GetText();
                }

				// Deactivating first makes the object go through enable again even if it is still
				// active, so each new message restarts its display.
				m_pChatItem.SetActive(false);
                m_pChatItem.SetActive(true);
            }
        }


        protected bool MayProceedEvent(RenrenorTriggerEvent pEvent, int iEnemyValueIndex = 0)
        {
            // With m_bPlayer true only non-enemy events pass, and with it false only enemy events
            // pass.
            bool bIsEnemy = pEvent.GetParam<bool>(iEnemyValueIndex);

			bool bMayProceed = false;
            if (m_bPlayer)
            {
                if (!bIsEnemy)
                {
                    bMayProceed = true;
                }
            }
            else
            {
                if (bIsEnemy)
                {
                    bMayProceed = true;
                }
            }

			return bMayProceed;
        }


        /// <summary>
        /// Parameter 0 is the enemy flag and parameter 1 the chat text id. Messages arriving while
        /// the state is not allowed are dropped, not saved for later.
        /// </summary>
        protected void OnPlayerChat(RenrenorTriggerEvent pEvent)
        {
            if (!IsShowEnabled())
            {
                return;
            }

            bool bMayProceed = MayProceedEvent(pEvent, 0);

            if (bMayProceed)
            {
                string sChatTextId = pEvent.GetParam<string>(1);

                // Null or empty ids are ignored.
                if (!string.IsNullOrEmpty(sChatTextId))
                {
                    // got chat, enqueue to be shown
                    ChatItem pItem = new ChatItem(sChatTextId);
                    m_qItemsToShow.Enqueue(pItem);
                }
            }
        }


        protected void OnPlayerProfileLoaded(RenrenorTriggerEvent pEvent)
        {
            bool bMayProceed = MayProceedEvent(pEvent, 0);

            if (bMayProceed)
            {
                // Parameter 1 carries the profile data for the side that passed the filter.
                PlayerData pPlayerData = pEvent.GetParam<PlayerData>(1);

                if (m_pPlayerView != null)
                {
                    m_pPlayerView.SetPlayerData(pPlayerData);
                }
            }
        }


        protected void OnStateChanged(RenrenorTriggerEvent pEvent)
        {
            NETWORK_STATE tState = pEvent.GetParam<NETWORK_STATE>(0);

            // The display is cleared only on NotConnected or FetchingGameList.
            if (tState == NETWORK_STATE.NotConnected || tState == NETWORK_STATE.FetchingGameList)
            {
                ClearFields();
            }
        }


        /// <summary>
        /// Sets the profile and also switches which side this view follows. A null player clears
        /// the view but keeps the current side, and with no view assigned nothing changes.
        /// </summary>
        public void SetPlayerData(PlayerData pPlayerData)
        {
            if (m_pPlayerView != null)
            {
                m_pPlayerView.SetPlayerData(pPlayerData);

                if (pPlayerData != null)
                {
                    if (PooksUtility.IsPlayer(pPlayerData))
                    {
                        m_bPlayer = true;
                    }
                    else
                    {
                        m_bPlayer = false;
                    }
                }
            }
        }


        /// <summary>
        /// Clears the profile and hides the chat item; messages already queued stay queued.
        /// </summary>
        public void ClearFields()
        {
            if (m_pPlayerView != null)
            {
                m_pPlayerView.SetPlayerData(null);
            }

            if (m_pChatItem != null)
            {
                m_pChatItem.SetActive(false);
            }
        }


        protected bool IsShowEnabled()
        {
            bool bIsEnabled = false;

            // Showing is disabled whenever there is no network controller instance.
            if (GameNetworkController.HasInstance())
            {
                NETWORK_STATE ePlayerNetworkState = GameNetworkController.GetInstance().GetNetworkState();

                if (m_eStateToShow.Has(ePlayerNetworkState))
                {
                    bIsEnabled = true;
                }
            }

            return bIsEnabled;
        }


        /// <summary>
        /// Only the text id is kept, and the display string is looked up when the message is shown
        /// rather than when it is queued.
        /// </summary>
        public class ChatItem
        {
            protected string m_sLokakiId;

            public ChatItem(string sLokakiId)
            {
                this.m_sLokakiId = sLokakiId;
            }


            public string GetText()
            {
                return StringTable.GetText(m_sLokakiId);
            }
        }
    }
}
