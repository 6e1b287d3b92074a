/*
 * Runs matchmaking for network play as a state machine in m_eCurrentState, and every change
 * through SetNetworkState is broadcast with the new and old state. FindMatch starts only from None
 * and asks the lobby to create or join a room; bot clients only join an existing one. The lobby's
 * answer registers trigger handlers that lead through CreatingGame and WaitingOpponent, or through
 * JoiningGame, to Connected. While a host waits for an opponent, a coroutine lists rooms and may
 * leave its own room and search again. Choosing a game mode or closing the find-match panel
 * switches between None and Disabled.
 */
using Solmevio.Networking;
using Solmevio.NGUI;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Solmevio.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using Gartetec.Networking;

namespace Pooks.Networking
{
	public class GameNetworkController : SingletonComponent< GameNetworkController >
	{
		/// <summary>
		/// Changes normally go through SetNetworkState, but the ClientStopped handler in
		/// ServerObserveOtherServers writes None directly, so that step raises no state event.
		/// </summary>
		protected NETWORK_STATE				m_eCurrentState;
		/// <summary>
		/// Counts connected time: it restarts from zero on a join, stops while reconnecting,
		/// resumes on reconnect and resets when the client stops.
		/// </summary>
		protected RenrenorStopwatch 				m_pTimer;
		/// <summary>
		/// Stored by FindMatch and reused by RetryFindMatch and by the host's room query.
		/// </summary>
		protected BaseGameLobbyName			m_pLatestMatchName;

		//Server
		protected Coroutine					m_pCoroutineServerWait;
		/// <summary>
		/// The ReceivedRoomList subscription of the host coroutine, kept so it can be cancelled
		/// when the coroutine ends or is stopped.
		/// </summary>
		protected RenrenorTriggerEvent			m_pServerWaitEvents;

		protected void Start()
		{
			m_pTimer			= new RenrenorStopwatch( false );

			RenrenorTriggerManager.AddEvent( NETWORK_EVENT.StopClient,				OnStopClient );
			RenrenorTriggerManager.AddEvent( NETWORK_EVENT.ClientReconnect, 			OnReconnect );
			RenrenorTriggerManager.AddEvent( NETWORK_EVENT.DisconnectedFromServer, 	OnServerDisconnect );
			RenrenorTriggerManager.AddEvent( RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), OnServerDataDownloaded );
			PooksRenrenorTriggerManager.AddEvent( PooksAnalyticsEvents.OnGameModeSelected, OnGameModeSelected, 0 );
			RenrenorTriggerManager.AddEvent( NGUI_EVENT.OnPanelOnClose, OnPanelClose );

			// Outside a battle plays are no network matches (PooksUtility.IsNetworkMode).
			SetNetworkState( NETWORK_STATE.Disabled );


			RenrenorLobbyController.SetRequestDomain( LobbyRequestDomain.KOK );
		}

		protected void Update()
		{
			// Checked every frame: a Connected state becomes Reconnecting and the timer pauses
			// until OnReconnect sets Connected again.
			if ( ( RenrenorLobbyController.GetInstance().IsConnected() == true ) && ( RenrenorLobbyController.GetInstance().IsReconnecting() == true ) )
			{
				if ( m_eCurrentState == NETWORK_STATE.Connected )
				{
					SetNetworkState( NETWORK_STATE.Reconnecting );
				}

				m_pTimer.Stop();
			}
		}

		protected void OnDestroy()
		{
			RenrenorTriggerManager.RemoveEvent( this );
		}

		/// <summary>
		/// Verilen lobi adını kullanarak eşleştirme yapar.
		/// </summary>
		/// <param name="pGameLobbyName"></param>
		protected void FindMatch( BaseGameLobbyName pGameLobbyName )
		{
			// Start leaves the state Disabled, so a search can begin only after OnGameModeSelected
			// has set None for PvP.
			if ( m_eCurrentState != NETWORK_STATE.None )
			{
				Debug.LogWarning( "Can only find match at NETWORK_STATE.None state." );
				return;
			}

			SetNetworkState( NETWORK_STATE.FetchingGameList );

			m_pLatestMatchName	= pGameLobbyName;
			// Auto-reconnect stays off during the search; OnPlayerJoined and WaitReady turn it on,
			// and OnConfirmResult turns it off again.
			RenrenorLobbyController.GetInstance().SetAutoReconnect( false );

			if ( PooksUtility.IsBotClient() == true )
			{
				RenrenorLobbyController.GetInstance().JoinIfExists( pGameLobbyName, OnFindMatchResponse );
			}
			else
			{
				RenrenorLobbyController.GetInstance().CreateOrJoin( pGameLobbyName, OnFindMatchResponse );
			}
		}

		protected void OnFindMatchResponse( FIND_MATCH_STATE eState )
		{
			switch( eState )
			{
				case FIND_MATCH_STATE.Created:
				{
					SetNetworkState( NETWORK_STATE.CreatingGame );
					RenrenorTriggerManager.AddEvent( NETWORK_EVENT.ClientJoined, OnCreateServer, 1 );
					break;
				}
				case FIND_MATCH_STATE.Joined:
				{
					SetNetworkState( NETWORK_STATE.JoiningGame );
					RenrenorTriggerManager.AddEvent( NETWORK_EVENT.ClientJoined, OnPlayerJoined, 1 );
					RenrenorTriggerManager.AddEvent( NETWORK_EVENT.ClientIsFull, OnJoinFailed, 1 );
					RenrenorTriggerManager.AddEvent( NETWORK_EVENT.FindMatchFailed, OnJoinFailed, 1 );
					break;
				}
				case FIND_MATCH_STATE.Failed:
				{
					// The state is reset to None first so that the guard in FindMatch passes on
					// retry; a bot raises OnBotJoinFailed instead and stays in None.
					SetNetworkState( NETWORK_STATE.None );
					if ( PooksUtility.IsBotClient() == true )
					{
						RenrenorTriggerManager.TriggerEvent( PooksGameEvents.OnBotJoinFailed );
					}
					else
					{
						RetryFindMatch();
					}
					break;
				}
				default:
				{
					Debug.Log( "New state must be implemented: " + eState );
					break;
				}
			}
		}

		public void RetryFindMatch()
		{
			// Does nothing until a FindMatch has stored a lobby name.
			if ( m_pLatestMatchName != null )
			{
				FindMatch( m_pLatestMatchName );
			}
		}

		protected void SetNetworkState( NETWORK_STATE eState )
		{
			// Setting the current state again raises nothing; a move from Disabled to None sends
			// the parameters {None, Disabled}.
			if ( m_eCurrentState != eState )
			{
				NETWORK_STATE eTempState = m_eCurrentState;
				m_eCurrentState = eState;

				RenrenorTriggerManager.TriggerEvent( PooksGameEvents.Network_OnStateChanged, new object[] { eState, eTempState } );
			}
		}

		public void FindMatch( PVP_MODE eMode, int iParam ) //free mod da kullanılmayabilir.
		{
			var pGameLobbyName = new GameLobbyName( eMode, iParam );
			FindMatch( pGameLobbyName );
		}

		public void FindMatchObjective( PotionValue eType )
		{
			// The tile score of the chosen potion type becomes the lobby parameter.
			int iParam = PotionTile.GetTileScore( eType );
			FindMatch( PVP_MODE.Objective, iParam );
		}

		public void FindMatchFree( string sParam )
		{
			var pGameLobbyName = new GameLobbyName( sParam );
			FindMatch( pGameLobbyName );
		}

		protected void OnCreateServer( RenrenorTriggerEvent obj )
		{
			SetNetworkState( NETWORK_STATE.WaitingOpponent );

			// The host becomes Connected only when the opponent's client reports ready.
			RenrenorTriggerManager.AddEvent( NETWORK_EVENT.ClientReady, OnPlayerJoined, 1 );

			//Server
			if ( m_pCoroutineServerWait == null )
			{
				// Only one observing coroutine runs at a time.
				m_pCoroutineServerWait = StartCoroutine( ServerObserveOtherServers() );
			}
		}

		protected IEnumerator ServerObserveOtherServers()
		{
			var fSearchDelay = 3f;
			// Real time is used, so the 3 s wait ignores Time.timeScale.
			yield return new WaitForSecondsRealtime( fSearchDelay );

			RenrenorLobbyController.GetInstance().RequesMatchRooms( m_pLatestMatchName );

			bool bReceived = false;
			m_pServerWaitEvents = RenrenorTriggerManager.AddEvent( NETWORK_EVENT.ReceivedRoomList, obj => { bReceived = true; } );

			// Polls each frame until the room list arrives, or until StopObserveServerCoroutine
			// ends the coroutine.
			while ( bReceived == false )
			{
				yield return null;
			}

			GameLobbyData pLobbyData	= RenrenorLobbyController.GetInstance().GetConnectedLobbyData();
			NetworkID pMyId				= pLobbyData.GetMatchInfo().networkId;

			var lRooms		= RenrenorLobbyController.GetInstance().GetRoomList();
			bool bJoinMatch	= false;

			// Null rooms and rooms with no description are skipped, and rooms with the host's own
			// id are passed over. The first other room decides: the host leaves only if its id
			// compares greater. With ids 5 for this host and a list of 5, 9, 3, room 9 decides and
			// the host leaves; with 5, 3, 9, room 3 decides and it stays.
			for( int i = 0; i < lRooms.Count; i++ )
			{
				if ( lRooms[ i ] == null )
				{
					continue;
				}

				MatchInfoSnapshot pMatchInfo = lRooms[ i ].GetMatchDesc();

				if( pMatchInfo == null )
				{
					continue;
				}

				int iResult = pMatchInfo.networkId.CompareTo( pMyId );
				if( iResult != 0 )
				{
					if( iResult > 0 )
					{
						bJoinMatch = true;
					}
					break;
				}
			}

			if( bJoinMatch == true )
			{
				// Passing false stops the connection without stopping this coroutine and without
				// adding the user-cancel handler. The handler below sets None instead and starts
				// the search again.
				CancelFindMatch( false );

				RenrenorTriggerManager.AddEvent( NETWORK_EVENT.ClientStopped, obj =>
				{
					m_eCurrentState = NETWORK_STATE.None;
					RetryFindMatch();
				}, 1 );

				// Cleanup waits until ClientStopped has moved the state out of LeavingGame.
				while ( m_eCurrentState == NETWORK_STATE.LeavingGame )
				{
					yield return null;
				}
			}

			// Clearing the handle makes IsServerTransition false and lets a later OnCreateServer
			// start a new observer.
			m_pCoroutineServerWait = null;
			if ( m_pServerWaitEvents != null )
			{
				m_pServerWaitEvents.Cancel();
				m_pServerWaitEvents = null;
			}
		}

		protected void StopObserveServerCoroutine()
		{
			if ( m_pServerWaitEvents != null )
			{
				m_pServerWaitEvents.Cancel();
				m_pServerWaitEvents = null;
			}

			// Each part is released only if it is set, so calling this more than once does nothing
			// more.
			if ( m_pCoroutineServerWait != null )
			{
				StopCoroutine( m_pCoroutineServerWait );
				m_pCoroutineServerWait = null;
			}		
		}

		public bool IsServerTransition()
		{
			return m_pCoroutineServerWait != null;
		}

		/// <summary>
		/// Serves both the joiner's ClientJoined and the host's ClientReady.
		/// </summary>
		protected void OnPlayerJoined( RenrenorTriggerEvent pEvent )
		{
			m_pTimer.Reset();
			m_pTimer.Start();

			SetNetworkState( NETWORK_STATE.Connected );
			RenrenorLobbyController.GetInstance().SetAutoReconnect( true );

			StartCoroutine( WaitReady() );

			// Drops the pending failure handlers so a late ClientIsFull or FindMatchFailed cannot
			// undo the connection.
			RenrenorTriggerManager.RemoveEvent( OnJoinFailed );

			//Server
			StopObserveServerCoroutine();
		}

		protected void OnJoinFailed( RenrenorTriggerEvent pEvent )
		{
			Debug.Log( "OnJoinFailed" );
			// Removes the pending join handler so that a late join cannot mark the client
			// Connected after the failure.
			RenrenorTriggerManager.RemoveEvent( NETWORK_EVENT.ClientJoined, OnPlayerJoined );
			
			SetNetworkState( NETWORK_STATE.None );
			if ( PooksUtility.IsBotClient() == false )
			{
				RetryFindMatch();
			}
		}

		protected void OnStopClient( RenrenorTriggerEvent pEvent )
		{
			SetNetworkState( NETWORK_STATE.None );
			m_pTimer.Reset();
		}

		protected void OnReconnect( RenrenorTriggerEvent pEvent )
		{
			SetNetworkState( NETWORK_STATE.Connected );
			m_pTimer.Start();
		}

		protected void OnServerDisconnect( RenrenorTriggerEvent pEvent )
		{
			// The connection is stopped only after OnConfirmResult has set Results.
			if ( m_eCurrentState == NETWORK_STATE.Results )
			{
				Debug.Log( "Stop server.. " );
				RenrenorLobbyController.GetInstance().StopConnection();
			}
		}

		/// <summary>
		/// Choosing the battle readies the network (FindMatch starts from None); any other mode leaves it disabled.
		/// </summary>
		protected void OnGameModeSelected( RenrenorTriggerEvent pEvent )
		{
			// The first parameter is compared with "PvP" exactly, including case.
			SetNetworkState( pEvent.GetParam<string>( 0 ) == "PvP" ? NETWORK_STATE.None : NETWORK_STATE.Disabled );
		}

		/// <summary>
		/// Closing the find-match popup with no match leaves the battle.
		/// </summary>
		protected void OnPanelClose( RenrenorTriggerEvent pEvent )
		{
			if ( pEvent.GetParam<UIFindMatch>( 0 ) != null && m_eCurrentState == NETWORK_STATE.None )
			{
				SetNetworkState( NETWORK_STATE.Disabled );
			}
		}

		protected void OnServerDataDownloaded( RenrenorTriggerEvent pEvent )
		{
			PooksUtility.m_pPvpChapterSelelection = null;
		}

		public NETWORK_STATE GetNetworkState()
		{
			return m_eCurrentState;
		}

		public float GetConnectionTime()
		{
			// Returns 0 before Start has created the timer.
			if ( m_pTimer != null )
			{
				return m_pTimer.GetTimePast();
			}

			return 0f;
		}

		internal void OnConfirmResult()
		{
			RenrenorLobbyController.GetInstance().SetAutoReconnect( false );
			SetNetworkState( NETWORK_STATE.Results );
		}

		public void CancelFindMatch()
		{
			CancelFindMatch( true );
		}

		protected void CancelFindMatch( bool bFromUserInput )
		{
			// Leaving is allowed only while waiting for an opponent, which is the hosting side.
			// Any other state just logs a warning, and a join under way goes on.
			if ( m_eCurrentState == NETWORK_STATE.WaitingOpponent )
			{
				// After this, a ClientReady from the opponent no longer marks the host Connected.
				RenrenorTriggerManager.RemoveEvent( OnPlayerJoined );
				SetNetworkState( NETWORK_STATE.LeavingGame );
				RenrenorLobbyController.GetInstance().StopConnection();
				// On a user cancel, the state returns to None once the client stops, and the
				// observer is ended. On an internal call, the coroutine handles both itself.
				if( bFromUserInput == true )
				{
					RenrenorTriggerManager.AddEvent( NETWORK_EVENT.ClientStopped, obj =>
					{
						SetNetworkState( NETWORK_STATE.None );
					}, 1 );

					StopObserveServerCoroutine();
				}
			}
			else
			{
				Debug.LogWarning( "Can only call CancelFindMatch at WaitingOpponent state!" );
			}
		}

		protected IEnumerator WaitReady()
		{
			//Bu sure, network id lerin tüm clientler tarafından paylaşıldığından
			//emin olmak için.
			yield return new WaitForSecondsRealtime( 0.2f );

			// Waits in steps of 0.2 s until the local player exists, then marks it ready and
			// closes the lobby game.
			while( GameNetworkPlayer.GetLocalPlayer() == null )
			{
				yield return new WaitForSecondsRealtime( 0.2f );
			}

			RenrenorLobbyController.GetInstance().SetAutoReconnect( true );

			GameNetworkPlayer.GetLocalPlayer().OnGameReady();
			RenrenorLobbyController.GetInstance().SetGameClosed( true );
		}
	}
}
