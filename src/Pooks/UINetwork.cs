/*
 * Runs the PvP match flow from network trigger events: loading messages during matchmaking, the
 * pre-match countdown, reconnect status, and end-of-match results with rewards.
 * Network_OnStateChanged maps each state to a loading text or starts a coroutine. Profile-loaded
 * events store the player and opponent data that ShowResults later hands to the summary popup.
 * Choosing PvP opens the find-match popup, whose action switches to the gameplay screen. After
 * results, the connection is stopped, the room is left and find-match reopens.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Solmevio.NGUI;
using Solmevio.Trigger;
using Solmevio.Networking;
using Solmevio.Patterns;
using Solmevio.Utils;
using Pooks.Networking;
using Solmevio.Web;

namespace Pooks
{
	public class UINetwork : MonoBehaviour
	{
		protected PlayerData m_pPlayer;
		protected PlayerData m_pEnemy;
		
		protected void Start()
		{
			RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnStateChanged, Network_OnStateChanged);
			RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_ObjectiveComplete, Network_ObjectiveComplete);
			RenrenorTriggerManager.AddEvent(PooksGameEvents.Network_OnPlayerProfileLoaded, Network_OnPlayerProfileLoaded);
			PooksRenrenorTriggerManager.AddEvent(PooksAnalyticsEvents.OnGameModeSelected, OnGameModeSelected, 0);
		}
		
		protected void OnDestroy()
		{
			RenrenorTriggerManager.RemoveEvent(this);
		}
		
		protected void SetLoadingText( string sText )
		{
			Loading.SetMessage( StringTable.GetText( sText ) );
		}
		
		protected void Network_OnStateChanged( RenrenorTriggerEvent pEvent )
		{
			// Parameter 0 is the new state and parameter 1 the previous one.
			Networking.NETWORK_STATE newState = pEvent.GetParam<Networking.NETWORK_STATE>(0);
			Networking.NETWORK_STATE prevState = pEvent.GetParam<Networking.NETWORK_STATE>(1);
			
			string sMessage = null;
			
			switch( newState )
			{
				case Pooks.Networking.NETWORK_STATE.None:
					// None reached from LeavingGame returns to the chapter page; None reached from
					// any other state does nothing.
					if( prevState == Pooks.Networking.NETWORK_STATE.LeavingGame )
					{
						LeaveRoom();
					}
				break;
				
				case Pooks.Networking.NETWORK_STATE.FetchingGameList:
					sMessage = "FIND_MATCH_GAME_FETCH";
				break;
				
				case Pooks.Networking.NETWORK_STATE.JoiningGame:
					sMessage = "FIND_MATCH_GAME_JOIN";
				break;
				
				case Pooks.Networking.NETWORK_STATE.CreatingGame:
					sMessage = "FIND_MATCH_GAME_CREATE";
				break;
				
				case Pooks.Networking.NETWORK_STATE.WaitingOpponent:
					sMessage = "FIND_MATCH_GAME_WAIT";
					// Cancel is offered only while waiting for an opponent and is turned off once
					// leaving starts.
					Loading.SetCancelEnabled( true );
				break;
				
				case Pooks.Networking.NETWORK_STATE.LeavingGame:
					sMessage = "FIND_MATCH_GAME_LEAVE";
					Loading.SetCancelEnabled( false );
				break;
				
				case Pooks.Networking.NETWORK_STATE.Connected:
					// Connected after Reconnecting resumes the same match, so powerups are not
					// consumed again and the countdown is not restarted. Connected from any other
					// state starts a fresh match.
					if( prevState == Pooks.Networking.NETWORK_STATE.Reconnecting )
					{
						// Reconnection success
					}
					else
					{
						ConsumeEquippedPowerups();
						StartCoroutine( Countdown() );
					}
				break;
				
				case Pooks.Networking.NETWORK_STATE.Results:
					StartCoroutine( WaitResults() );
				break;
				
				case Pooks.Networking.NETWORK_STATE.Reconnecting:
					StartCoroutine( DisconnectUpdate() );
				break;
			}
			
			if( sMessage != null )
			{
				SetLoadingText( sMessage );
			}
		}
		
		protected void Network_ObjectiveComplete( RenrenorTriggerEvent pEvent )
		{
			bool bWin = pEvent.GetParam<bool>(0);
			StartCoroutine( ShowResults( bWin ) );
		}
		
		protected void Network_OnPlayerProfileLoaded( RenrenorTriggerEvent pEvent )
		{
			// Parameter 0 flags the opponent and parameter 1 carries the profile. A later load for
			// the same side overwrites the earlier one.
			PlayerData pData = pEvent.GetParam<PlayerData>(1);
			bool bIsOpponent = pEvent.GetParam<bool>(0);
			if( bIsOpponent )
			{
				m_pEnemy = pData;
			}
			else
			{
				m_pPlayer = pData;
			}
		}
		
		protected void OnGameModeSelected( RenrenorTriggerEvent pEvent )
		{
			string sGameMode = pEvent.GetParam<string>(0);
			if( sGameMode == "PvP" )
			{
				OpenFindMatch();
			}
		}
		
		protected PopupObjective GetPopupObjective()
		{
			// Searches the scene on each call and returns null when there is no GameScreen or it
			// has no objective popup.
			GameScreen pScreen = UnityEngine.Object.FindObjectOfType<GameScreen>();
			if( pScreen != null && pScreen.popupObjective != null )
			{
				return pScreen.popupObjective;
			}
			
			return null;
		}
		
		protected void ConsumeEquippedPowerups()
		{
			// Each equipped type other than None loses one unit, floored at zero (2 becomes 1, 0
			// stays 0), and a consumed event with quantity 1 fires either way. Save runs once per
			// array entry, None slots included.
			PowerupType[] lActivePowerups = PlayerStatus.Instance.Data.GetPvpData().GetEquippedPowerupAll();
			foreach( PowerupType eType in lActivePowerups )
			{
				if( eType != PowerupType.None )
				{
					string sPowerupName = eType.ToString();
					int iCount = PlayerStatus.Instance.GetPowerupQuantity( sPowerupName );
					int iLevel = PlayerStatus.Instance.GetPowerupLevel( sPowerupName );
					
					iCount = Mathf.Max( 0, iCount - 1 );
					
					PlayerStatus.Instance.SetPowerup( sPowerupName, iCount, iLevel );
					
					RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGamePowerupConsumed, eType, 1);
				}
				
				PlayerStatus.Instance.Save();
			}
		}
		
		protected IEnumerator Countdown()
		{
			UIFindMatch pUIFindMatch = UIPopupManager.GetPopup<UIFindMatch>(true);
			if( pUIFindMatch != null )
			{
				pUIFindMatch.CloseInstant();
			}
			
			// After closing find-match and loading, the coroutine polls each frame until the
			// objective popup exists, because the gameplay screen may not be ready yet.
			Loading.CloseLoading( "UINetwork", false );
			
			PopupObjective pPopup = null;
			while( pPopup == null )
			{
				pPopup = GetPopupObjective();
				yield return null;
			}
			
			// Sends counts 4, 3, 2, 1, 0, which is five events, each followed by one cooldown of
			// 1. Together with UINetworkCountdown, 4 stays hidden, 3 to 1 animate and 0 shows the
			// finish text.
			const int iTotalWaitSeconds = 4;
			NetworkTimeCooldown pNetworkTimeCooldown = new NetworkTimeCooldown(1);
			int iSeconds = iTotalWaitSeconds;
			while( iSeconds >= 0 )
			{
				pPopup.Show( string.Empty, false );
				
				RenrenorTriggerManager.TriggerEvent( PooksGameEvents.OnGameCountdown, iSeconds );
				
				SoundManager.PlayPvpCountdown( iSeconds );
				
				yield return new Solmevio.Utils.WaitForCooldown( pNetworkTimeCooldown );
				// Resetting after each wait makes every tick wait a full cooldown.
				pNetworkTimeCooldown.Reset();
				iSeconds--;
			}
			
			pPopup.Close();
		}
		
		protected IEnumerator DisconnectUpdate()
		{
			PopupObjective pPopup = GetPopupObjective();
			
			Coroutine pStatusCoroutine = StartCoroutine( DisconnectUpdateStatus() );
			
			bool bReconnectSuccess = false;
			// The handler only sets a captured local flag. It is cancelled after the loop so it
			// cannot fire for a later reconnect.
			RenrenorTriggerEvent pEvent = RenrenorTriggerManager.AddEvent( NETWORK_EVENT.Reconnected, (RenrenorTriggerEvent obj )=>
			{
				bReconnectSuccess = true;
			});
			
			// Wait until we get some confirmation of reconnect or disconnect
			while( RenrenorLobbyController.GetInstance().IsConnected() && RenrenorLobbyController.GetInstance().IsReconnecting() )
			{
				yield return null;
			}
			
			pEvent.Cancel();
			// Status updates stop before the final text is written; otherwise the 0.1-second
			// refresh loop would overwrite it.
			StopCoroutine( pStatusCoroutine );
			
			if( bReconnectSuccess )
			{
				pPopup.SetNormalText( StringTable.GetText("FIND_MATCH_GAME_RECONNECTED") );
				
				yield return new WaitForSecondsRealtime(1.0f);
				
				pPopup.Close();
			}
			else
			{
				// Null means the ping is still pending. A failed reconnect followed by a passing
				// ping calls ShowResults(true); a failing ping calls ShowResults(false).
				bool? bIsConnected = null;
				GameWebService.GetInstance().PingServer( ( RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse ) =>
				{
					bIsConnected = false;
					if( pResponse.Passed() )
					{
						bIsConnected = true;
					}
				});
				
				while( bIsConnected == null )
				{
					yield return null;
				}
				
				if( bIsConnected.Value )
				{
					StartCoroutine( ShowResults( true ) );
				}
				else
				{
					StartCoroutine( ShowResults( false ) );
				}
			}
		}
		
		protected IEnumerator DisconnectUpdateStatus()
		{
			PopupObjective pPopup = GetPopupObjective();
			string sBaseText = StringTable.GetText("FIND_MATCH_GAME_RECONNECTING");
			
			string sExtraText = string.Empty;
			
			pPopup.Show( StringTable.GetText("CONNECTING"), true );
			
			// The extra text stays empty until the ping answers: online picks the opponent text,
			// offline the player text.
			GameWebService.GetInstance().PingServerWithResult( ( bOnline ) =>
			{
				if( bOnline )
				{
					sExtraText = StringTable.GetText("FIND_MATCH_GAME_RECONNECTING_OPPONENT");
				}
				else
				{
					sExtraText = StringTable.GetText("FIND_MATCH_GAME_RECONNECTING_PLAYER");
				}
			});
			
			// Loops until DisconnectUpdate stops it, filling "<ExtraText>" and "<RemainingTime>"
			// every 0.1 real-time seconds.
			while( true )
			{
				float fTime = RenrenorLobbyController.GetInstance().GetTimeoutRemaining();
				string sRemainingTime = PooksUtility.ToDateFormatFloat( fTime, false, 0, false );
				string sText = sBaseText.Replace("<ExtraText>", sExtraText).Replace("<RemainingTime>", sRemainingTime);
				pPopup.SetNormalText( sText );
				
				yield return new Solmevio.Utils.WaitForSecondsRealTime( 0.1f );
			}
		}
		
		protected IEnumerator WaitResults()
		{
			PopupObjective pPopup = GetPopupObjective();
			
			pPopup.Show( StringTable.GetText("PVP_RESULTS_MATCH_END"), true );
			
			yield return null;
		}
		
		protected IEnumerator ShowResults( bool bWin )
		{
			if( bWin )
			{
				SoundManager.PlayPvpWin();
			}
			else
			{
				SoundManager.PlayPvpLose();
			}
			
			PopupObjective pPopup = null;
			pPopup = GetPopupObjective();
			
			const float fDuration = 4f;
			const float fScale = 1.2f;
			
			// Zooms to 1.2 over 4 seconds, waits 1 real second, shows the result text for 4
			// seconds, then closes the popup.
			PooksUtility.ZoomGameplay( fScale, fDuration );
			
			yield return new WaitForSecondsRealtime(1.0f);
			
			if( bWin )
			{
				pPopup.Show( StringTable.GetText("PVP_RESULTS_MATCH_WIN"), true );
			}
			else
			{
				pPopup.Show( StringTable.GetText("PVP_RESULTS_MATCH_LOSE"), true );
			}
			
			yield return new WaitForSecondsRealtime(fDuration);
			
			pPopup.Close();
			
			PlayerData pWinner = null;
			PlayerData pLoser = null;
			
			// Winner and loser are taken from the local side's view; either may be null if its
			// profile event never arrived.
			if( bWin )
			{
				pWinner = m_pPlayer;
				pLoser = m_pEnemy;
			}
			else
			{
				pWinner = m_pEnemy;
				pLoser = m_pPlayer;
			}
			
			UISummaryPopup pSummaryPopup = UIPopupManager.GetPopup<UISummaryPopup>(false);
			if( pSummaryPopup != null )
			{
				pSummaryPopup.SetPlayerData( pWinner, pLoser );
				
				pSummaryPopup.Open();
				
				SoundManager.PlayPvpResultPopup();
				
				// Waits for the popup to close and for its close animation to finish, so the next
				// popup does not overlap it.
				while( pSummaryPopup.IsOpen() )
				{
					yield return null;
				}
				
				yield return new WaitForRenrenorPanelClose( pSummaryPopup );
				yield return new WaitForRenrenorPanelCloseAnimation( pSummaryPopup );
			}
			
			int iReward = 0;
			
			// A win pays the first CurrencyOnWin entry, or 0 when that list is empty; a loss pays
			// CurrencyOnLose. A reward of zero or less skips the gift popup.
			if( bWin )
			{
				if( PooksUtility.GetPvpChapterSelectionScreen().ChapterChosed.CurrencyOnWin.Count > 0 )
				{
					iReward = PooksUtility.GetPvpChapterSelectionScreen().ChapterChosed.CurrencyOnWin[0];
				}
			}
			else
			{
				iReward = PooksUtility.GetPvpChapterSelectionScreen().ChapterChosed.CurrencyOnLose;
			}
			
			if( iReward > 0 )
			{
				GiftsReceivedPopup pGiveGiftsPopup = UIPopupManager.GetPopup<GiftsReceivedPopup>(false);
				if( pGiveGiftsPopup != null )
				{
					List<GiftData> lRewards = new List<GiftData>();
					
					lRewards.Add(new GiftData (ITEM_TYPE.pooks_crystal, "Coins Pack 1", iReward, false ));
					
					
					if( bWin )
					{
						// The origin is set on the last element, which here is the single crystal
						// gift.
						lRewards[ lRewards.Count - 1 ].SetOrigin( (int)GiftData.ORIGIN_TYPE.PVP_WIN);
					}
					else
					{
						lRewards[ lRewards.Count - 1 ].SetOrigin( (int)GiftData.ORIGIN_TYPE.PVP_LOSE );
					}
					
					pGiveGiftsPopup.Show( null, lRewards, true );
					
					while( pGiveGiftsPopup.IsOpen() )
					{
						yield return null;
					}
					
					yield return new WaitForRenrenorPanelClose( pGiveGiftsPopup );
					yield return new WaitForRenrenorPanelCloseAnimation( pGiveGiftsPopup );
				}
			}
			
			// Loading stays up while the connection is stopped. LeaveRoom then closes this same
			// "UINetwork" loading once IsConnected turns false.
			Loading.ShowLoading( "UINetwork", null, false );
			
			RenrenorLobbyController.GetInstance().StopConnection();
			while( RenrenorLobbyController.GetInstance().IsConnected() )
			{
				yield return null;
			}
			
			LeaveRoom();
			
			OpenFindMatch();
		}
		
		
		
		protected void OpenFindMatch()
		{
			UIFindMatch pUIFindMatch = UIPopupManager.OpenPopup<UIFindMatch>();
			if( pUIFindMatch != null )
			{
				// The find-match button starts StartFindMatch. The mascot's current position is
				// recorded before it is sent off-screen top-right.
				pUIFindMatch.SetFindmatchAction( StartFindMatch );
			}
			
			UIFrameManager.Preload<UILoadingFrame>();
			
			Singleton<MageMascot>.Instance.AddLastPosition( Singleton<MageMascot>.Instance.CurrentPosition );
			Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenTR, 1f, iTween.EaseType.easeOutBack);
		}
		
		protected void StartFindMatch()
		{
			StartCoroutine( _StartFindMatch() );
		}
		
		protected IEnumerator _StartFindMatch()
		{
			Loading.ShowLoading( "UINetwork", null, true );
			
			// Cancelling the loading screen routes to CancelFindMatch. The screen switch waits one
			// frame; with no PvP chapter screen it only logs an error and the loading stays open.
			Loading.SetCancelAction( CancelFindMatch );
			
			yield return null;
			
			ChapterSelectionScreen pPvpChapterSelectionScreen = PooksUtility.GetPvpChapterSelectionScreen();
			
			if (pPvpChapterSelectionScreen == null)
			{
				Debug.LogError("Needs a " + typeof(ChapterSelectionScreen) + " for pvp mode!");
			}
			else
			{
				pPvpChapterSelectionScreen.ChangeToGameplayScreen();
			}
		}
		
		public void LeaveRoom()
		{
			ChapterSelectionScreen pScreen = PooksUtility.GetPvpChapterSelectionScreen();
			// Moves the chapter screen off the gameplay page and closes the "UINetwork" loading.
			pScreen.MoveFromGamplayPage();
			
			Loading.CloseLoading( "UINetwork", false );
		}
		
		public void CancelFindMatch()
		{
			GameNetworkController.GetInstance().CancelFindMatch();
			
			Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenTR, 1f, iTween.EaseType.easeOutBack);
		}
	}
}
