/*
 * Relays each player's side of a two-player match between clients through UNet server commands and
 * client RPCs. The local player's object turns local trigger-manager events (score, board changes,
 * powerups, lose reasons, chat, results) into Cmd calls. The server relays them as Rpc calls, and
 * the opponent's copy re-raises them flagged as remote, so the handlers do not send them back.
 * Profile and score travel as SyncVars, and board snapshots are throttled by two cooldowns polled
 * in LateUpdate. The server decides results in CmdFinishGame once every player has confirmed,
 * ranking them by signed finish times.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Solmevio.Utils;
using Pooks;
using Pooks.Networking;
using GartetecGameEvents = PooksGameEvents;
using GartetecRenrenorTriggerManager = PooksRenrenorTriggerManager;
using GartetecUtility = PooksUtility;

/// <summary>
/// reference: http://docs.unity3d.com/Manual/NetworkReferenceCountingMsgTypes.html
/// </summary>
namespace Gartetec.Networking
{
    public class GameNetworkPlayer : NetworkBehaviour
    {
        /// <summary>
        /// Static because exactly one object per process is the local player. It is set in
        /// OnStartLocalPlayer and cleared in OnDestroy. GetEnemyPlayer reads its netId, so that
        /// call needs it set.
        /// </summary>
        static protected GameNetworkPlayer m_pLocalPlayer = null;

        //local user settings
        protected bool m_bWasBackgroundRun = false;
        /// <summary>
        /// Holds the time scale saved in OnStartLocalPlayer so OnDestroy can put it back.
        /// </summary>
        protected float m_fTimeScale = 1;

        /// <summary>
        /// network based player player data, to share profile with opponent.
        /// </summary>
        [System.Serializable]
        public struct NetworkPlayerData
        {
            //corresponding to PlayerData
            public int m_iId; //use int instead of string because netowrk just less bit to send
            public string m_sName; //Name
            public string m_sImageUrl; //ImageUrl

            /// <summary>
            /// The id is stored as ToInt of the profile id, so ToPlayerData returns it in decimal
            /// string form. An id that converts to 0 counts as "no profile yet" in Chat_LateUpdate.
            /// </summary>
            public NetworkPlayerData(PlayerData pData)
            {
                m_iId = pData.GetId().ToInt();
                m_sName = pData.GetName();
                m_sImageUrl = pData.GetImageUrl();
            }

            /// <summary>
            /// Builds a new PlayerData on every call, for example turning id 42 back into "42". For
            /// a default struct the id becomes "0" and the name null.
            /// </summary>
            public PlayerData ToPlayerData()
            {
                PlayerData pData = new PlayerData(true);
                pData.SetId(m_iId.ToString());
                pData.Name = m_sName;
                pData.SetImageUrl(m_sImageUrl);
                return pData;
            }
        }

        #region private variables
        /// <summary>
        /// Lazy cache for GameBoard.Instance, filled by GetGameBoard. NotifyResultsNow and
        /// RpcConfirmFinish read the field directly, so they depend on GetGameBoard having run
        /// once.
        /// </summary>
        protected GameBoard m_pGameBoard;

        //player info
        [SyncVar]
        protected NetworkPlayerData m_stPlayerData;
        /// <summary>
        /// Ensures Chat_LateUpdate raises the profile-loaded event once per received profile.
        /// CmdSendProfile clears it on the server copy.
        /// </summary>
        protected bool m_bPlayerProfileLoaded = false;
        #endregion private variables

        /// <summary>
        /// Only the local player's object restores the user settings saved at start, but every copy
        /// unregisters its trigger handlers.
        /// </summary>
        public void OnDestroy()
        {
            //if is local player
            if ( isLocalPlayer )
            {
                //restore local user settings
                Application.runInBackground = m_bWasBackgroundRun;
                Time.timeScale = m_fTimeScale;

                m_pLocalPlayer = null;
            }

            RenrenorTriggerManager.RemoveEvent( this );
        }

        /// <summary>
        /// Runs on both the local and the remote copy. The board throttle only fires once the
        /// pending flag is set, and the powerup section skips itself while its lists are null,
        /// which is the case on copies that never ran Powerup_Init.
        /// </summary>
        protected void LateUpdate()
        {
            GameBoard_LateUpdate();
            Powerup_LateUpdate();
            Chat_LateUpdate();
        }

        /// <summary>
        /// The previous settings are saved before being overridden so OnDestroy can restore them.
        /// runInBackground keeps Unity updating while the app is unfocused, and timeScale 1 keeps
        /// the match at normal speed.
        /// </summary>
        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            m_pLocalPlayer = this;

            //set local user settings
            m_bWasBackgroundRun = Application.runInBackground;
            m_fTimeScale = Time.timeScale;
            Time.timeScale = 1;
            Application.runInBackground = true;

            // Handlers are registered only on the local player's object, so each local event is
            // sent once, through that object.
            Results_Init();
            GameBoard_Init();
            Powerup_Init();
            Chat_Init();
        }

        public override void OnStartClient()
        {
            base.OnStartClient();
        }

        //== public functions
        
        /// <summary>
        /// invoked when local player is ready.
        /// </summary>
        internal void OnGameReady()
        {
            // GameBoard_OnGameReady creates the throttle cooldowns before the ready event is
            // raised, and the profile is sent here rather than at start.
            GameBoard_OnGameReady();
            Chat_OnGameReady();
            RenrenorTriggerManager.TriggerEvent( GartetecGameEvents.OnGameNetworkReady );
        }
        
        /// <summary>
        /// get score on this player
        /// </summary>
        /// <returns></returns>
        public int GetScore()
        {
            // The value comes from the m_iScore SyncVar, which the hook keeps current on clients.
            int iScore = 0;
            GameBoard_GetScore( ref iScore );
            return iScore;
        }

        /// <summary>
        /// get highest level on this player
        /// </summary>
        /// <returns></returns>
        public int GetHighest()
        {
            // 0 is the floor: GameBoard_GetHighest can only raise it, so before any board snapshot
            // arrives the result is 0.
            int iScore = 0;
            GameBoard_GetHighest( ref iScore );
            return iScore;
        }

        public PowerupSchedule GetNextUpcomingPowerup()
        {
            // Stays null when no visible scheduled enemy powerup exists.
            PowerupSchedule pPowerup = null;
            Powerup_GetNextUpcoming( ref pPowerup );
            return pPowerup;
        }

        public PowerupActiveTimer GetEnemyActivePowerup()
        {
            // Stays null when nothing is active. Powerup_GetEnemyActive reads the list's Count, so
            // Powerup_Init must have run.
            PowerupActiveTimer pPowerup = null;
            Powerup_GetEnemyActive( ref pPowerup );
            return pPowerup;
        }

        public void SendChat( string sText )
        {
            // sText is a chat string key, not free text. It travels as its StringUID integer.
            Chat_SendMessage( sText );
        }

        public PlayerData GetPlayerData()
        {
            PlayerData pData = null;
            // Returns a new PlayerData built from the synced profile, with default fields if none
            // has arrived.
            Chat_GetPlayerData( ref pData );
            return pData;
        }

        protected GameBoard GetGameBoard()
        {
            if ( m_pGameBoard == null )
            {
                m_pGameBoard = GameBoard.Instance;
            }
            return m_pGameBoard;
        }

        /// <summary>
        /// helper function to get local player
        /// </summary>
        /// <returns></returns>
        public static GameNetworkPlayer GetLocalPlayer()
        {
            return m_pLocalPlayer;
        }

        /// <summary>
        /// helper function to get other player
        /// </summary>
        /// <returns></returns>
        public static GameNetworkPlayer GetEnemyPlayer()
        {
            // Scans client-side spawned objects and returns the GameNetworkPlayer on the first one
            // whose netId differs from the local player's. The result is null if no other object
            // exists or that object lacks the component.
            GameNetworkPlayer pPlayer = null;
            Dictionary<NetworkInstanceId, NetworkIdentity> pObjs = ClientScene.objects;
            if ( pObjs.Count > 0 )
            {
                foreach ( KeyValuePair<NetworkInstanceId, NetworkIdentity> pObj in ClientScene.objects )
                {
                    if ( pObj.Value.netId.Value != m_pLocalPlayer.netId.Value )
                    {
                        pPlayer = pObj.Value.GetComponent<GameNetworkPlayer>();
                        break;
                    }
                }
            }
            return pPlayer;
        }

        //== private functions
        void Chat_OnGameReady()
        {
            // Sending at game-ready puts the profile into the SyncVar, which then carries it to
            // both clients.
            SendMyProfile();
        }

        void Chat_Init()
        {
            // Generates a UID for every PvP chat string so the UIDs received in RpcOnReceiveChat
            // can be mapped back to strings. Nothing is registered if the GameManager, its defs or
            // the string list is missing.
            GameManager pGameManager = SingletonClass<GameManager>.GetInstance();
            if ( pGameManager != null && pGameManager.GameDefs != null )
            {
                string[] sStrings = pGameManager.GameDefs.GetPvpChatString();
                if ( sStrings != null )
                {
                    for ( int i = 0; i < sStrings.Length; ++i )
                    {
                        StringUID.GenerateUID( sStrings[i] );
                    }
                }
            }
        }

        void Chat_LateUpdate()
        {
            if ( !m_bPlayerProfileLoaded )
            {
                // An id of 0 means the SyncVar has not delivered a profile yet. The first non-zero
                // id raises the event once, with the remote flag set when this copy is the
                // opponent's.
                if ( m_stPlayerData.m_iId != 0 )
                {
                    m_bPlayerProfileLoaded = true;
                    PlayerData pData = m_stPlayerData.ToPlayerData();
                    RenrenorTriggerManager.TriggerEvent( GartetecGameEvents.Network_OnPlayerProfileLoaded, !isLocalPlayer, pData );
                }
            }
        }

        void Chat_SendMessage( string sLokakiId )
        {
            // Only the integer goes over the network. The receiver resolves it with UIDToString,
            // which depends on both sides having generated the same UID, as Chat_Init does.
            int iLokakiId = StringUID.GenerateUID( sLokakiId );
            CmdSendChat( iLokakiId );
        }

        void Chat_GetPlayerData( ref PlayerData pData )
        {
            pData = m_stPlayerData.ToPlayerData();
        }

        [Command]
        protected void CmdSendChat( int iId )
        {
            // The server sends the UID to every client, including the sender's own, where it
            // arrives flagged not remote.
            RpcOnReceiveChat( iId );
        }

        [Command]
        protected void CmdSendProfile( NetworkPlayerData pData )
        {
            //turn off flag so we can grab new profile
            m_bPlayerProfileLoaded = false;
            // Assigning the SyncVar on the server propagates it to the clients, where
            // Chat_LateUpdate announces it.
            m_stPlayerData = pData;
        }
        
        [ClientRpc]
        protected void RpcOnReceiveChat( int iId )
        {
            string sId = StringUID.UIDToString( iId );
            // The remote flag is true on clients where this object is the opponent's.
            RenrenorTriggerManager.TriggerEvent( GartetecGameEvents.Network_OnPlayerChat, !isLocalPlayer, sId );
        }

        protected void SendMyProfile()
        {
            // The payload is built from the local PlayerStatus profile.
            NetworkPlayerData pData = new NetworkPlayerData( PlayerStatus.Instance.Data );
            if ( GartetecUtility._EditorIsClone() )
            {
                //if clone just offset the ID and name
                if ( !string.IsNullOrEmpty( pData.m_sName ) )
                {
                    // When _EditorIsClone is true, the name gets a prefix and the id is bumped by
                    // one, for example 41 becomes 42, so the two instances send distinct ids.
                    pData.m_sName = "(clone) " + pData.m_sName;
                }
                ++pData.m_iId;
            }
            CmdSendProfile( pData );
        }

        /// <summary>
        /// just sets the synch var score.
        /// </summary>
        /// <param name="iScore"></param>
        protected void SetScore( int iScore )
        {
            // Assigning the SyncVar on the server makes clients run Hook_OnChangeScore.
            m_iScore = iScore;
        }

        #region GameBoard Network
        [SyncVar(hook = "Hook_OnChangeScore" )]
        protected int m_iScore;
        /// <summary>
        /// The last board snapshot received through RpcNotifyBoardChanges. It stays null until the
        /// first one arrives, and GameBoard_GetHighest reads it.
        /// </summary>
        protected BoardChangeData[] m_vLatestBoardChange;

        //time cooldown to avoid sending every single event sent by gameboard
        protected NetworkTimeCooldown m_pBoardTimeCooldown = null;
        //give some launch time to make sure board change has changed
        protected NetworkTimeCooldown m_pBoardTimeDelay = null;
        /// <summary>
        /// Pending-send flag. PrepareNotifyBoardChanges sets it and NotifyBoardChanges clears it.
        /// </summary>
        protected bool m_bMayNotifyBoardUpdate = false;

        protected BoardChangeData[] m_vLatestBoardChangeSent;

        /// <summary>
        /// Static so the lose-reason UIDs are generated once per process, shared by all instances.
        /// </summary>
        static protected bool m_bGameboardLoseReasonInitialized = false;

        /// <summary>
        /// Recreates both cooldowns, dropping any running timers, then queues one send so the
        /// initial board is synced even if no board event follows loading.
        /// </summary>
        protected void GameBoard_OnGameReady()
        {
            //make sure data are synced in intervals under desired threshold
            m_pBoardTimeCooldown = new NetworkTimeCooldown( 1f );
            m_pBoardTimeDelay = new NetworkTimeCooldown( 1f );
            m_bMayNotifyBoardUpdate = false;
            
            //sometimes end up neve synced becasue no more events trigger after game just loaded; so force it!
            PrepareNotifyBoardChanges();
        }

        /// <summary>
        /// OnBoardChange handles both OnGameBoardChanged and OnTileCombine. The two lose events go
        /// through the aliased manager with an extra argument of 0.
        /// </summary>
        protected void GameBoard_Init()
        {
            //on gameboard changed - local events
            RenrenorTriggerManager.AddEvent( GartetecGameEvents.OnGameScoreChanged, OnGameScoreChanged );
            RenrenorTriggerManager.AddEvent( GartetecGameEvents.OnGameBoardChanged, OnBoardChange );
            RenrenorTriggerManager.AddEvent( GartetecGameEvents.OnTileCombine, OnBoardChange );

            GartetecRenrenorTriggerManager.AddEvent( GartetecGameEvents.BombExplodedLose, OnBombExplodedLose, 0 );
            GartetecRenrenorTriggerManager.AddEvent( GartetecGameEvents.DarkPotionCombined, OnDarkPotionCombined, 0 );

            InitLoseReasons();

            //make sure data are synced in intervals under desired threshold
            m_pBoardTimeCooldown = new NetworkTimeCooldown( 1f );
            m_pBoardTimeDelay = new NetworkTimeCooldown( 1f );
            m_bMayNotifyBoardUpdate = false;
        }

        protected void GameBoard_LateUpdate()
        {
            // A send happens only when a change is pending and neither cooldown is running. The
            // delay gathers a burst of events into one snapshot, and the cooldown, reset on each
            // send, spaces snapshots apart.
            if ( m_bMayNotifyBoardUpdate && !m_pBoardTimeCooldown.IsInCooldown() && !m_pBoardTimeDelay.IsInCooldown() )
            {
                NotifyBoardChanges();
            }
        }

        protected void GameBoard_GetScore( ref int iScore )
        {
            iScore = m_iScore;
        }

        protected void GameBoard_GetHighest( ref int iScore )
        {
            // Returns the highest tile score in the last snapshot: for tiles scoring 8, 32 and 16,
            // the result is 32. The sender's own copy also stores its snapshot, so this works for
            // both players.
            if ( m_vLatestBoardChange != null )
            {
                for ( int i = 0; i < m_vLatestBoardChange.Length; ++i )
                {
                    PotionValue iValue = m_vLatestBoardChange[i].GetValue();
                    iScore = Mathf.Max( iScore, PotionTile.GetTileScore( iValue ) );
                }
            }
        }

        //so called will skip timedelay
        public void PrepareNotifyBoardChanges()
        {
            // Needs m_pBoardTimeDelay, which is created in GameBoard_Init or
            // GameBoard_OnGameReady. The delay is reset only when not already running, so repeated
            // calls inside one window do not push the send later.
            m_bMayNotifyBoardUpdate = true;
            if ( !m_pBoardTimeDelay.IsInCooldown() )
            {
                m_pBoardTimeDelay.Reset();
            }
        }

        protected void NotifyBoardChanges()
        {
            // The flag and cooldown are consumed before sending. The whole set of non-null tiles
            // is sent as a full snapshot, and an empty board sends nothing.
            m_bMayNotifyBoardUpdate = false;
            m_pBoardTimeCooldown.Reset();
            BoardChangeData[] vToSend = GetGameBoard().GetNonNullTiles();
            if ( vToSend.Length > 0 )
            {
                CmdNotifyBoardChanges( vToSend );
            }
        }

        protected void NotifyLoseReason( string sReason )
        {
            // Only strings registered with StringUID (see InitLoseReasons) are sent, because the
            // receiver maps the UID back. Anything else is logged and dropped.
            if ( StringUID.HasUIDString( sReason ) )
            {
                int iUID = StringUID.GenerateUID( sReason );
                CmdNotifyLoseReason( iUID );
            }
            else
            {
                Debug.LogError( "Should initialize StringUID! or else other clients will not recognize the lose reason! Failed to send UID: \"" + sReason + "\"" );
            }
        }

        protected void InitLoseReasons()
        {
            if ( !m_bGameboardLoseReasonInitialized )
            {
                m_bGameboardLoseReasonInitialized = true;
                StringUID.GenerateUID( "LOSE_BY_BOMB" );
                StringUID.GenerateUID( "LOSE_BY_DARK_POTION" );
            }
        }

        #region commands
        /// <summary>
        /// Score and board traffic use channel 2. Chat, profile and lose-reason commands use the
        /// default channel.
        /// </summary>
        [Command( channel = 2 )]
        protected void CmdSetScore( int iScore )
        {
            SetScore( iScore );
        }

        [Command( channel = 2 )]
        protected void CmdNotifyBoardChanges( BoardChangeData[] vData )
        {
            RpcNotifyBoardChanges( vData );
        }

        [Command]
        protected void CmdNotifyLoseReason( int iReason )
        {
            RpcNotifyLoseReason( iReason );
        }
        #endregion commands

        #region local events
        protected void OnGameScoreChanged( RenrenorTriggerEvent pEvent )
        {
            // Parameter 2 is the remote flag. Hook_OnChangeScore raises this event with (new, old,
            // true), so scores received from the opponent are not sent back.
            bool bRemote = pEvent.GetParam<bool>( 2 );
            if ( !bRemote )
            {
                int iScore = pEvent.GetParam<int>( 0 );
                CmdSetScore( iScore );
            }
        }

        protected void OnBoardChange( RenrenorTriggerEvent pEvent )
        {
            bool bSendBoardChange = false;
            // Parameter 0 of OnGameBoardChanged is a silent flag. RpcNotifyBoardChanges raises the
            // event with true there, so received boards are not re-sent. OnTileCombine always
            // queues a send.
            GartetecGameEvents eEvent = pEvent.GetEventEnum<GartetecGameEvents>();
            if ( eEvent == GartetecGameEvents.OnGameBoardChanged )
            {
                bool bSilent = pEvent.GetParam<bool>( 0 );
                if ( !bSilent )
                {
                    bSendBoardChange = true;
                }
            }
            else
            {
                bSendBoardChange = true;
            }

            if ( bSendBoardChange )
            {
                PrepareNotifyBoardChanges();
            }
        }

        protected void OnBombExplodedLose( RenrenorTriggerEvent pEvent )
        {
            // Parameter 1 is the remote flag. RpcNotifyLoseReason raises (null, true), so relayed
            // losses are not sent again.
            bool bRemote = pEvent.GetParam<bool>( 1 );
            if ( !bRemote )
            {
                NotifyLoseReason( "LOSE_BY_BOMB" );
            }
        }

        protected void OnDarkPotionCombined( RenrenorTriggerEvent pEvent )
        {
            bool bRemote = pEvent.GetParam<bool>( 1 );
            if ( !bRemote )
            {
                NotifyLoseReason( "LOSE_BY_DARK_POTION" );
            }
        }
        #endregion local events

        /// <summary>
        /// A UNet SyncVar hook replaces the automatic assignment on clients, so the hook must store
        /// the value itself. GetScore is read first to capture the old value: going from 120 to 150
        /// raises (150, 120, true), on the opponent's copy only.
        /// </summary>
        protected void Hook_OnChangeScore( int iNewScore )
        {
            int iOldScore = GetScore();
            m_iScore = iNewScore;

            if ( !isLocalPlayer )
            {
                RenrenorTriggerManager.TriggerEvent( GartetecGameEvents.OnGameScoreChanged, iNewScore, iOldScore, true );
            }
        }

        #region rpc
        [ClientRpc( channel = 2 )]
        protected void RpcNotifyBoardChanges( BoardChangeData[] vData )
        {
            // Stored on every copy so GetHighest works for both players. The event is raised only
            // for the opponent, with the silent flag true.
            m_vLatestBoardChange = vData;
            if ( !isLocalPlayer )
            {
                RenrenorTriggerManager.TriggerEvent( GartetecGameEvents.OnGameBoardChanged, RenrenorTriggerUtility.MakeParam( true, vData ) );
            }
        }

        [ClientRpc]
        protected void RpcNotifyLoseReason( int iReason )
        {
            if ( !isLocalPlayer )
            {
                // UIDs that resolve to neither known reason fall through and are ignored.
                switch ( StringUID.UIDToString( iReason ) )
                {
                    case "LOSE_BY_BOMB":
                        GartetecRenrenorTriggerManager.TriggerEvent( GartetecGameEvents.BombExplodedLose, null, true );
                        break;
                    case "LOSE_BY_DARK_POTION":
                        GartetecRenrenorTriggerManager.TriggerEvent( GartetecGameEvents.DarkPotionCombined, null, true );
                        break;
                }
            }
        }
        #endregion rpc

        #endregion GameBoard Network

        #region Powerup Network
        //keep track of enemy powerup
        protected List<PowerupSchedule> m_lEnemyPowerups;
        //keep track of enemy power up active state
        protected List<PowerupActiveTimer> m_lEnemyActivePowerups;

        /// <summary>
        /// The non-null list guard keeps a second call from registering the handlers twice.
        /// </summary>
        protected void Powerup_Init()
        {
            if ( m_lEnemyPowerups != null )
            {
                return;
            }
            RenrenorTriggerManager.AddEvent( GartetecGameEvents.OnGamePowerupUsed, OnGamePowerupUsed );
            RenrenorTriggerManager.AddEvent( GartetecGameEvents.OnPowerupBlocked, OnPowerupBlocked );

            m_lEnemyPowerups = new List<PowerupSchedule>( 2 );
            m_lEnemyActivePowerups = new List<PowerupActiveTimer>();
        }

        protected void Powerup_LateUpdate()
        {
            // A scheduled enemy powerup is cast only while the board waits for input. It is
            // removed only when ActivePowerupRemote returns a Powerup; otherwise it is tried again
            // next frame.
            if ( HasEnemyPowerup() && GetGameBoard().IsWaitingInput() )
            {
                PowerupSchedule pNextPowerup = GetNextPowerup();
                if ( pNextPowerup != null )
                {
                    //try cast remote powerup
                    Powerup pPowerup = PowerupsManager.Instance.ActivePowerupRemote( pNextPowerup.m_ePowerupType );
                    //remove localy on successful cast
                    if ( pPowerup != null )
                    {
                        m_lEnemyPowerups.Remove( pNextPowerup );
                    }
                }
            }

            //go through all active power up to exclude enemy's expired buff
            if ( m_lEnemyActivePowerups != null )
            {
                // Timers are compared against connection time. The loop breaks right after the
                // Remove, so at most one expired timer leaves the list per frame.
                float fTime = SingletonComponent<GameNetworkController>.GetInstance().GetConnectionTime();
                foreach ( PowerupActiveTimer pPowerup in m_lEnemyActivePowerups )
                {
                    if ( pPowerup.GetRemainingTime( fTime ) <= 0 )
                    {
                        m_lEnemyActivePowerups.Remove( pPowerup );
                        break;
                    }
                }
            }
        }

        protected void Powerup_GetEnemyActive( ref PowerupActiveTimer pPowerup )
        {
            // Returns the earliest-added timer still in the list, and leaves the ref unchanged
            // when the list is empty.
            if ( m_lEnemyActivePowerups.Count > 0 )
            {
                pPowerup = m_lEnemyActivePowerups[0];
            }
        }

        protected void Powerup_GetNextUpcoming( ref PowerupSchedule pNext )
        {
            // Picks the visible schedule with the fewest remaining turns, keeping the earlier one
            // on ties. Example at move 10: [A hidden due 12, B due 15, C due 13]. A is dropped, B
            // is taken with 5 turns left, then C with 3 replaces it. If every entry is hidden, the
            // result is null.
            if ( HasEnemyPowerup() )
            {
                int iCurrentTurn = GetGameBoard().CurrentMoves;
                PowerupSchedule pPowerup = m_lEnemyPowerups[0];
                int iRemainingTime = pPowerup.GetRemainingTurn( iCurrentTurn );
                if ( pPowerup.m_eVisibility == PowerupVisibility.Hidden )
                {
                    pPowerup = null;
                }
                for ( int i = 1; i < m_lEnemyPowerups.Count; ++i )
                {
                    PowerupSchedule pBuff = m_lEnemyPowerups[i];
                    PowerupPvpData pData = GamedataReaderUtility.GetPowerupPvpData( pBuff.m_ePowerupType );
                    if ( pBuff.m_eVisibility == PowerupVisibility.Hidden )
                    {
                        continue;
                    }

                    int iTemp = pBuff.GetRemainingTurn( iCurrentTurn );
                    if ( pPowerup == null || iTemp < iRemainingTime )
                    {
                        pPowerup = pBuff;
                        iRemainingTime = iTemp;
                    }
                }
                pNext = pPowerup;
            }
        }

        protected void Powerup_GetActivePowerups()
        {

        }

        /// <summary>
        /// The server relays the received type to all clients without checking it.
        /// </summary>
        [Command]
        protected void CmdUsePowerup( short iPowerupType )
        {
            //local side already checked. so will consider all powerup sent by clients are valid.
            bool bInvalid = true;
            if ( bInvalid )
            {
                RpcOnPowerupUsed( iPowerupType );
            }
            else
            {
                RpcOnPowerupUsed( -1 );
            }
        }

        protected void OnGamePowerupUsed( RenrenorTriggerEvent pEvent )
        {
            // A local use is sent to the server as a short. A remote use is recorded on this
            // client. Enemy-targeted powerups are scheduled by move count: used at move 7 with a
            // wait of 3, one is due at move 10. Others get a timer from connection time: 40.0 with
            // a lifetime of 5 ends at 45.0.
            bool bRemote = pEvent.GetParam<bool>( 1 );
            if ( !bRemote )
            {
                PowerupType ePowerupType = pEvent.GetParam<PowerupType>( 0 );
                //local side already checked. so just send
                CmdUsePowerup( ( short )ePowerupType );
            }
            else
            {
                PowerupType ePowerup = pEvent.GetParam<PowerupType>( 0 );
                PowerupPvpData pData = GamedataReaderUtility.GetPowerupPvpData( ePowerup );
                if ( pData.GetCastTarget() == PowerupCastTarget.Enemy )
                {
                    PowerupSchedule pBuff = new PowerupSchedule();
                    pBuff.m_ePowerupType = ePowerup;
                    pBuff.m_eVisibility = pData.GetVisibility();
                    int iCurrentTurn = GetGameBoard().CurrentMoves;
                    pBuff.m_iUsedTurn = iCurrentTurn;
                    pBuff.m_iScheduledTurn = iCurrentTurn + pData.GetTurnWait();
                    m_lEnemyPowerups.Add( pBuff );
                }
                else
                {
                    PowerupActiveTimer pBuff = new PowerupActiveTimer();
                    pBuff.m_ePowerupType = ePowerup;
                    pBuff.m_eVisibility = pData.GetVisibility();
                    float fTime = SingletonComponent<GameNetworkController>.GetInstance().GetConnectionTime();
                    pBuff.m_fActivationTime = fTime;
                    pBuff.m_fDeactivationTime = fTime + pData.GetLifeTime();
                    m_lEnemyActivePowerups.Add( pBuff );
                }
            }
        }

        //when hammer or cauldorn is activated, remove blocking buff from enemy
        protected void OnPowerupBlocked( RenrenorTriggerEvent pEvent )
        {
            // When parameter 0 is true, the first blocking timer, normal or hidden, is removed
            // from the enemy's active list. Each event removes one.
            bool bHammer = pEvent.GetParam<bool>( 0 );
            if ( bHammer )
            {
                foreach ( PowerupActiveTimer pPowerup in m_lEnemyActivePowerups )
                {
                    if ( pPowerup.m_ePowerupType == PowerupType.BlockingPower || pPowerup.m_ePowerupType == PowerupType.HiddenBlockingPower )
                    {
                        m_lEnemyActivePowerups.Remove( pPowerup );
                        break;
                    }
                }
            }
        }

        [ClientRpc]
        protected void RpcOnPowerupUsed( short iPowerupType )
        {
            // The RPC runs on this object's copy on every client. Non-local copies raise the event
            // with the remote flag, and the local player's registered handler in OnGamePowerupUsed
            // records it.
            if ( iPowerupType == -1 && isLocalPlayer )
            {
                Debug.Log( "are you cheating?" );
            }
            else
            {
                PowerupType ePowerupType = ( PowerupType )iPowerupType;
                if ( !isLocalPlayer )
                {
                    RenrenorTriggerManager.TriggerEvent( GartetecGameEvents.OnGamePowerupUsed, ePowerupType, true );
                }
            }
        }

        protected bool HasEnemyPowerup()
        {
            if ( m_lEnemyPowerups != null && m_lEnemyPowerups.Count > 0 )
            {
                return true;
            }
            return false;
        }

        protected PowerupSchedule GetNextPowerup()
        {
            PowerupSchedule pNextPowerup = null;
            // Returns the first entry in list order with zero or fewer turns left, hidden ones
            // included, rather than the most overdue one.
            int iCurrentMove = GetGameBoard().CurrentMoves;
            //go through all scheduled powerups
            for ( int i = 0; i < m_lEnemyPowerups.Count; ++i )
            {
                PowerupSchedule pPowerup = m_lEnemyPowerups[i];
                int iTemp = pPowerup.GetRemainingTurn( iCurrentMove );
                if ( iTemp <= 0 )
                {
                    pNextPowerup = pPowerup;
                    break;
                }
            }
            return pNextPowerup;
        }
        #endregion Powerup Network

        #region Results Network
        protected void Results_Init()
        {
            // The two results handlers are registered with an extra argument of 1.
            GartetecRenrenorTriggerManager.AddEvent( GartetecGameEvents.ObjectiveComplete, ObjectiveComplete, 1 );
            RenrenorTriggerManager.AddEvent( GartetecGameEvents.OnObjectiveFail, OnObjectiveFail, 1 );
        }

        /// <summary>
        /// Server-side signed finish time: positive when the objective was completed, negative when
        /// it failed, and 0 when never submitted.
        /// </summary>
        protected float m_fFinishedTime;
        /// <summary>
        /// Server-side flags. Confirmed is set by every CmdFinishGame call; finished is set on all
        /// players once a winner is decided, so the win is announced only once.
        /// </summary>
        protected bool m_bConfirmedFinish = false;
        protected bool m_bFinished = false;
        /// <summary>
        /// Runs on the server for the calling player's object. Every GameNetworkPlayer from
        /// NetworkServer.objects is collected. A finishing call records its time and asks the
        /// others to confirm. Once every player is confirmed, the list is sorted with
        /// SortResultTimes and the first entry wins.
        /// </summary>
        [Command]
        //bFinishGame
        // true => this person has finished game; compare finish time from all clients and tell which won.
        // false => this person has meta result that local no care about
        protected void CmdFinishGame( bool bFinishGame, float fGameTime )
        {
            //mark updated confirmation flag
            m_bConfirmedFinish = true;

            //find all network player
            Dictionary<NetworkInstanceId, NetworkIdentity> pObjs = NetworkServer.objects;
            List<GameNetworkPlayer> pFoundPLayers = new List<GameNetworkPlayer>( 2 );
            foreach ( KeyValuePair<NetworkInstanceId, NetworkIdentity> pObj in pObjs )
            {
                GameNetworkPlayer pRecord = pObj.Value.GetComponent<GameNetworkPlayer>();
                pFoundPLayers.Add( pRecord );
            }

            //if this one is fished first then tell all clients to sync with this person
            if ( bFinishGame )
            {
                m_fFinishedTime = fGameTime;
                //notify others to match end game
                for ( int i = 0; i < pFoundPLayers.Count; ++i )
                {
                    GameNetworkPlayer pPlayer = pFoundPLayers[i];
                    if ( pPlayer != this ) //other player other than local player
                    {
                        // The opponent's client answers with CmdFinishGame(false, 0), which marks
                        // it confirmed without changing its recorded time.
                        pPlayer.RpcConfirmFinish();
                    }
                }
            }

            bool bAllConfirmed = true;
            //check if all are confirmed; since on some cases one client might be locked or slow; and the other might be done already
            for ( int i = 0; i < pFoundPLayers.Count; ++i )
            {
                GameNetworkPlayer pPlayer = pFoundPLayers[i];
                if ( !pPlayer.m_bConfirmedFinish )
                {
                    bAllConfirmed = false;
                }
            }

            //only proceed when all confirmed
            if ( bAllConfirmed )
            {
                //check the winner
                pFoundPLayers.Sort( delegate ( GameNetworkPlayer x, GameNetworkPlayer y )
                {
                    return SortResultTimes( x.m_fFinishedTime, y.m_fFinishedTime );
                } );
                GameNetworkPlayer pWin = pFoundPLayers[0];
                // Skipped when a result was already decided, so repeated submissions from one
                // player do not announce a second win.
                if ( !pWin.m_bFinished )
                {
                    pWin.RpcNotifyWin();
                }

                //mark as finished, so multiple win clicks wont trigger multiple win; this happens when one player might be submitted a few clicks
                for ( int i = 0; i < pFoundPLayers.Count; ++i )
                {
                    GameNetworkPlayer pPlayer = pFoundPLayers[i];
                    pPlayer.m_bFinished = true;
                }
            }
        }

        /// <summary>
        /// Orders positive times ascending, then zero, then negative times ascending. For 12.5, 0
        /// and -30 the order is 12.5, 0, -30, and -30 sorts before -8. A positive time always ranks
        /// ahead of a negative one, through the final branch.
        /// </summary>
        public static int SortResultTimes( float fTime1, float fTime2 )
        {
            if ( fTime1 < 0 && fTime2 < 0 )
            {
                return fTime1.CompareTo( fTime2 );
            }
            if ( fTime1 > 0 && fTime2 > 0 )
            {
                return fTime1.CompareTo( fTime2 );
            }

            bool bT1Zero = Mathf.Approximately( fTime1, 0 );
            bool bT2Zero = Mathf.Approximately( fTime2, 0 );

            int iCompare = 0;
            if ( bT1Zero ^ bT2Zero )
            {
                if ( bT1Zero )
                {
                    if ( fTime2 > 0 )
                    {
                        iCompare = 1;
                    }
                    else
                    {
                        iCompare = -1;
                    }
                }
                else
                {
                    if ( fTime1 > 0 )
                    {
                        iCompare = -1;
                    }
                    else
                    {
                        iCompare = 1;
                    }
                }
            }
            else
            {
                if ( fTime1 > 0 )
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            return iCompare;
        }
        #region events
        protected void ObjectiveComplete( RenrenorTriggerEvent pEvent )
        {
            // A completed objective is submitted as a positive time.
            NotifyResultsNow( true );
        }

        protected void OnObjectiveFail( RenrenorTriggerEvent pEvent )
        {
            NotifyResultsNow( false );
        }

        protected void NotifyResultsNow( bool bWin )
        {
            Debug.Log( "NotifyResultsNow(" + bWin + ");" );
            // The finish time is the connection time, negated on failure: failing at 42.0 sends
            // -42.0.
            float fTime = SingletonComponent<GameNetworkController>.GetInstance().GetConnectionTime();
            SingletonComponent<GameNetworkController>.GetInstance().OnConfirmResult();

            if ( bWin )
            {
                CmdFinishGame( true, fTime );
            }
            else
            {
                CmdFinishGame( true, -fTime );
            }

            //block player input to prevent sending more game events after submitting board to server
            m_pGameBoard.ChangeState( new GameBoardBlockedState() );
        }
        #endregion events

        #region rpc lists
        [ClientRpc]
        protected void RpcConfirmFinish()
        {
            // Only the owning client answers, confirming with a time of 0 and blocking its board
            // the same way NotifyResultsNow does.
            if ( isLocalPlayer )
            {
                SingletonComponent<GameNetworkController>.GetInstance().OnConfirmResult();
                CmdFinishGame( false, 0 );

                //same reasoning as in NotifyResultsNow function above
                m_pGameBoard.ChangeState( new GameBoardBlockedState() );
            }
        }

        /// <summary>
        /// Sent on the winner's object. The winner's client raises true, and the opponent's client,
        /// running it on its non-local copy, raises false.
        /// </summary>
        [ClientRpc]
        protected void RpcNotifyWin()
        {
            //local instance is called too even if not exactly needed
            if ( isLocalPlayer )
            {
                RenrenorTriggerManager.TriggerEvent( GartetecGameEvents.Network_ObjectiveComplete, true );
            }

            else
            {
                RenrenorTriggerManager.TriggerEvent( GartetecGameEvents.Network_ObjectiveComplete, false );
            }
        }
        #endregion rpc lists
        #endregion Results Network
    }
}
