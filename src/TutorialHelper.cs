/*
 * Static helpers that tutorial steps call to steer the game. They animate Time.timeScale, pause
 * the board timer, turn text into trigger names or floats via RenrenorEval, and run coroutines
 * through Scheduler.Execute to auto-start a stage or drop pooled HandPointer objects onto potions.
 * Other helpers set up a swipe step that finishes the running tutorial step, move the mage mascot,
 * and read or change level, powerup and tutorial progress in PlayerStatus. The one shared field,
 * m_iPreviousLevel, links SetPlayedLevel to RevertPlayedLevel.
 */
using System;
using System.Collections;
using UnityEngine;
using Solmevio.Trigger;
using Pooks;
using Solmevio;
using Solmevio.Utils;

public abstract class TutorialHelper
{
	#region Public Properties

	public const float PAUSE_DURATION = 0.3f;

	#endregion

	#region Private Properties

	/// <summary>
	/// Holds the level saved by SetPlayedLevel; -1 after RevertPlayedLevel means there is nothing
	/// to restore.
	/// </summary>
	private static int			m_iPreviousLevel;
	
	#endregion

	#region TutorialHelper

	public static void SetPause(bool bPause)
	{
		float fGoal;
		float fBegin;
		float fTime 		= TutorialHelper.PAUSE_DURATION;
		
		// Pausing passes 1 and 0.001, unpausing the reverse, to an animation over PAUSE_DURATION
		// whose value is Time.timeScale through Pauser; the low end is 0.001, not 0.
		if (bPause)
		{
			fGoal 		= 1f;
			fBegin 		= 0.001f;
		}
		else
		{
			fGoal 		= 0.001f;
			fBegin 		= 1f;
		}
		
		Pauser pauser = new Pauser();
		
		Solmevio.NGUI.AnimateFloatValue.Do(pauser, Solmevio.NGUI.EZAnimation.ANIM_MODE.From, fGoal, fBegin, 
		                                  new Solmevio.NGUI.EZAnimation.Interpolator(Solmevio.NGUI.EZAnimation.linear), fTime, 
		                                  0.0f, null, null);
	}

	public static void SetPauseGameplay(bool bPause)
	{
		if (Pooks.GameBoard.Instance != null)
		{
			Pooks.GameBoard.Instance.TimerPaused = bPause;
		}
	}

	/// <summary>
	/// Adapter that exposes Time.timeScale as the float value the animation writes.
	/// </summary>
	private class Pauser : Solmevio.NGUI.IFloatValue
	{
		public float Value
		{
			get
			{
				return UnityEngine.Time.timeScale;
			}
			set
			{
				UnityEngine.Time.timeScale = value;
			}
		}
	}

	#endregion

	#region Helper functions

	public static string ConvertValueTriggerName(string sTriggerValue)
	{
		// Text with a dot is evaluated: an enum becomes its trigger name, a string is used as is,
		// and any other result returns the input unchanged and untrimmed; text without a dot is
		// only trimmed, so ' Start ' becomes 'Start'.
		if (sTriggerValue.Contains("."))
		{
			object result = RenrenorEval.Eval(sTriggerValue, RenrenorEval.EVAL_OPTIONS.ExceptionNullString);
			if (result is Enum)
			{
				sTriggerValue 			= RenrenorTriggerManager.EnumToName((Enum)result);
			}
			else if (result is string)
			{
				sTriggerValue 			= result.ToString();
			}
		}
		else
		{
			sTriggerValue 				= sTriggerValue.Trim();
		}

		return sTriggerValue;
	}

	public static float ConvertValueFloat(string sValue)
	{
		float fValue = 0;
		object valueObj = RenrenorEval.Eval(sValue, RenrenorEval.EVAL_OPTIONS.ExceptionNullString);
		// A null result falls back to float.TryParse, which leaves 0 when parsing fails; results
		// of any type other than float, int or double also give 0.
		if (valueObj == null)
		{
			// If it is not an expression
			float.TryParse(sValue, out fValue);
		}
		else if (valueObj is float || valueObj is int || valueObj is double)
		{
			fValue = Convert.ToSingle(valueObj);
		}
		return fValue;
	}

	public static void SetLoading(bool bVisible)
	{
		if (bVisible)
		{
			Loading.ShowLoading("Tutorial", null, false);
		}
		else
		{
			Loading.CloseLoading("Tutorial", true);
		}
	}
	#endregion

	#region Tutorial Sequencer

	public static void AutoStartStage()
	{
		Scheduler.Execute(_AutoStartStage());
	}

	public static IEnumerator _AutoStartStage()
	{
		TutorialHelper.SetLoading(true);

		// Mute audio
		AudioController.Instance.DisableAudio = true;

		// Realtime waits keep counting even when SetPause has lowered Time.timeScale.
		yield return new WaitForSecondsRealtime(PAUSE_DURATION);

		GameObject pButton = null;
		// Polls every PAUSE_DURATION for an active object named selectbutton; the loop has no
		// limit, so the coroutine waits for as long as it takes to appear.
		while (pButton == null)
		{
			yield return new WaitForSecondsRealtime(PAUSE_DURATION);
			pButton = GameObject.Find("selectbutton");
		}
		yield return new WaitForSecondsRealtime(PAUSE_DURATION);
		pButton.GetComponent<Button>().SendMessageToTarget();
		
		bool bGameLoaded = false;
		// The flag is set by the board-init event and polled below; audio comes back after one
		// scaled second, whether or not the board has loaded.
		RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardInit, (obj) => { bGameLoaded = true; }, 1);
		yield return new WaitForSeconds(1);

		// Enable the audio back
		AudioController.Instance.DisableAudio = false;
		
		// Checked once per frame, so loading is hidden on the first frame after OnGameBoardInit
		// has fired.
		while (!bGameLoaded)
		{
			yield return null;
		}

		TutorialHelper.SetLoading(false);
	}
		
	private static void SetPlayedLevel(int iLevel)
	{
		m_iPreviousLevel						= PlayerStatus.Instance.Data.LastPlayedLevel;
		PlayerStatus.Instance.Data.LastPlayedLevel 	= iLevel;
	}

	private static void RevertPlayedLevel()
	{
		// Revert last level
		if (m_iPreviousLevel >= 0)
		{
			PlayerStatus.Instance.Data.LastPlayedLevel = m_iPreviousLevel;
		}
		
		// Resetting to -1 makes a second revert leave LastPlayedLevel alone.
		m_iPreviousLevel = -1;
	}

	protected static void PointToRecentPotions(int iAmount)
	{
		// iAmount both picks how many recent potions to fetch and caps how many get a hand.
		Scheduler.Execute(_PointToPotions(() => Pooks.GameBoard.Instance.GetRecentlySpawnedPotions(iAmount), iAmount));
	}

	protected static void PointToPotions(Pooks.PotionTile.Status eStatus)
	{
		PointToPotions(eStatus, 0);
	}

	protected static void PointToPotions(Pooks.PotionTile.Status eStatus, int iMax)
	{
		Scheduler.Execute(_PointToPotions(() => Pooks.GameBoard.Instance.GetPotionsWithState(eStatus), iMax));
	}

	protected static IEnumerator _PointToPotions(Func<PotionTile[]> funcGetPotions, int iMax)
	{
		if (Pooks.GameBoard.Instance == null)
		{
			yield break;
		}

		GameObject pPrefab = GetHandPrefab();
		// The potion list is fetched only after this one-frame wait, so it reflects the board a
		// frame later.
		yield return null;

		if (pPrefab != null)
		{
			PotionTile[] vPotions = funcGetPotions();

			// iMax above zero is capped by the list length, and zero or less means every potion: 3
			// with 5 potions points at 3, 0 with 5 points at all 5.
			if (iMax > 0)
			{
				iMax = Mathf.Min(iMax, vPotions.Length);
			}
			else
			{
				iMax = vPotions.Length;
			}

			for(int i=0; i < iMax; i++)
			{
				Vector3 	vPosition 	= vPotions[i].CachedTransform.position;
				// The hand takes the potion's x and y but the prefab's own z, which keeps its
				// depth.
				vPosition.z = pPrefab.transform.localPosition.z;
				ObjectPool.Spawn(pPrefab, vPosition);
			}
		}
	}

	protected static void ClearPointingPotions()
	{
		if (Pooks.GameBoard.Instance == null)
		{
			return;
		}

		GameObject pPrefab = GetHandPrefab();
		if (pPrefab != null)
		{
			ObjectPool.RecycleAll(pPrefab);
		}
	}

	protected static GameObject GetHandPrefab()
	{
		string					sPrefabName	= "HandPointer";

		GameObject				pPrefab		= ObjectPool.FindPoolPrefab(sPrefabName);
		return pPrefab;
	}
	#endregion

	#region Gameplay Tutorial Two

	protected static bool BoardContains(PotionTile.Status eStatus)
	{
		bool bReturn = false;
		if (Pooks.GameBoard.Instance != null)
		{
			Pooks.PotionTile[] pSpikePotions = Pooks.GameBoard.Instance.GetPotionsWithState(eStatus);
			// True when at least one potion has the given status; false when there is no board.
			if (pSpikePotions.Length > 0)
			{
				bReturn = true;
			}
		}
		return bReturn;
	}

	#endregion

	#region Gameplay Tutorial Three

	protected static void SetFinishOnSwipe(MovementDirection eDirectionRequired)
	{
		bool bSuccess = _SetFinishOnSwipe(eDirectionRequired);
		// When the swipe step cannot be set up, the tutorial step finishes at once instead of
		// waiting for a swipe.
		if (bSuccess == false)
		{
			Tutorial.FinishStep();
		}
	}

	protected static bool _SetFinishOnSwipe(MovementDirection eDirectionRequired)
	{
		if (Pooks.GameBoard.Instance == null)
		{
			Debug.LogError("Tutorial:SetFinishOnSwipe GameBoard.Instance is null!" + Tutorial.GetRunningName());
			return false;
		}

		Pooks.TutorialManager 	mgr 				= UnityEngine.Object.FindObjectOfType<Pooks.TutorialManager>();
		if (mgr == null)
		{
			Debug.LogError("Tutorial:SetFinishOnSwipe TutorialManager does not exists!" + Tutorial.GetRunningName());
			return false;
		}
		
		Pooks.Tutorial			tuto				= mgr.GetTutorial( "Tutorial1" );
		if (tuto == null)
		{
			Debug.LogError("Tutorial:SetFinishOnSwipe TutorialManager does not have 'Tutorial1' tutorial!" + Tutorial.GetRunningName());
			return false;
		}
		
		// This object carries the swipe listener; when the drag finishes, it and the cloned icon
		// are destroyed before the step finishes.
		GameObject 				pGameObject			= new GameObject("aasd");
		Pooks.TutorialSwipeStep pSwipeObject 		= pGameObject.AddComponent<Pooks.TutorialSwipeStep>() as Pooks.TutorialSwipeStep;
		FingerGestures.SwipeDirection eRequiredSwipe = Pooks.TutorialSwipeStep.ToSwipeGesture( eDirectionRequired );
		pSwipeObject.m_eRequiredSwipe				= eRequiredSwipe;
		if( tuto != null )
		{
			Transform found 					= tuto.transform.FindChild("tutorialStep00b/TutorialIcon");
			if( found != null ){
				Vector3 newPosScreen;
				float angle;
				// Each direction gets a fixed position and z rotation for the cloned hand icon; an
				// unsupported direction logs a warning and uses the origin with no rotation.
				switch( eRequiredSwipe )
				{
					case FingerGestures.SwipeDirection.Left:
						newPosScreen				= new Vector3(-317.7785f, -118.546f);
						angle = -39.36215f;
						break;
					case FingerGestures.SwipeDirection.Up:
						newPosScreen				= new Vector3(3f, +250f);
						angle = -129.3568f;
						break;
					case FingerGestures.SwipeDirection.Down:
						newPosScreen				= new Vector3(-91,-380f);
						angle = 45.48f;
						break;
					case FingerGestures.SwipeDirection.Right:
						newPosScreen				= new Vector3(228,-44f);
						angle = 138.8f;
						break;
					default:
						newPosScreen				= Vector3.zero;
						angle = 0f;
						Debug.LogWarning("Not supported direction: " + eRequiredSwipe);
						break;
				}
				
				GameObject 	pMoveArrow 			= UnityEngine.Object.Instantiate( found.gameObject ) as GameObject;
				Transform	handmovearrow		= pMoveArrow.transform;
				// The two-argument Vector3 has z 0, so the icon ends at world z -300.
				newPosScreen.z 				+= -300;
				handmovearrow.position		= newPosScreen;
				handmovearrow.localEulerAngles = new Vector3(0f,0f,angle);
				
				pSwipeObject.m_delOnDragFinish = delegate(){
					UnityEngine.Object.Destroy( pGameObject );
					UnityEngine.Object.Destroy( pMoveArrow );
					
					Tutorial.FinishStep();
				};
			}
		
		}
		
		return true;
	}

	#endregion
	#region  Helper
	public static void HideMage()
	{
		if (MageMascot.Instance  != null)
		{
			// Flying plays during the move off the right edge; MoveMage also registers a callback
			// that sets Idle.
			MageMascot.Instance.SetAnimation("Flying", true, 0);
			MoveMage(MageMascot.MascotPreDefPositions.OutOfScreenR);
		}
	}
	public static void MoveMage (Vector3 vPosition)
	{
		if (MageMascot.Instance  != null)
		{
			float fTime = 0.5f;
			// The Idle callback is registered before the 0.5 second easeOutCubic move starts.
			MageMascot.Instance.SetCallback(delegate ()
			                                {
				MageMascot.Instance.SetAnimation("Idle", true, 0);
			});
			MageMascot.Instance.MoveTo(vPosition, fTime, iTween.EaseType.easeOutCubic);
		}
	}
	#endregion
	#region Chapter Selection


	protected static bool IsLevelCompleted(int iLevel)
	{
		int iScore = PlayerStatus.Instance.Data.GetScorePerLevel(iLevel);
		bool bReturn = false;
		if (iScore > 0)
		{
			bReturn = true;
		}
		
		return bReturn;
	}

	protected static bool IsLevelCurrent(int iLevel)
	{
		bool bReturn = false;
		int iGameProgress = PlayerStatus.Instance.Data.GameProgress;
		if (iGameProgress == iLevel - 1)				// -1 because ChapterID starts with 1, but m_iGameProgress starts with 0.
		{
			// Example: level 3 is current when GameProgress is 2 and the chosen chapter's ID is 3.
			bReturn = (Singleton<Screens>.Instance.ChapterSelectionScreen.ChapterChosed.ChapterID == iLevel);
		}
		return bReturn;
	}
	#endregion
	#region Find Match

	protected static void SetMinimumPowerupAmount(int iIndex, int iSetAmount)
	{
		if (iSetAmount <= 0)
		{
			// Player is not entitled to this
			return;
		}

		PowerupPvpData[] 	dataPvps 	= GamedataReaderUtility.GetPowerupPvpDataAll();
		// iIndex counts into this sorted list, not the order in which the data was read.
		PooksUtility.SortPvpPowerup(dataPvps);

		if (iIndex < 0 || iIndex >= dataPvps.Length)
		{
			return;
		}
		
		PowerupPvpData 		dataPvp 	= dataPvps[iIndex];
		if (dataPvp != null)
		{
			PowerupType 	eType 		= dataPvp.GetPowerupType();
			if (eType != PowerupType.None)
			{
				string 		sType		= eType.ToString();
				int 		iPowerupAmount 	= PlayerStatus.Instance.GetPowerupQuantity(sType);
				// Only an empty stock is topped up: with iSetAmount 2, a player holding 0 gets 2,
				// and one holding 1 keeps 1.
				if (iPowerupAmount <= 0)
				{
					PlayerStatus.Instance.SetPowerup(sType, iSetAmount);
				}
			}
		}
	}

	protected static void UnequipAllPowerups()
	{
		PlayerStatus.Instance.Data.GetPvpData().UnequipAll();
		
		// Refresh UI
		UIFindMatch pFindMatch = Solmevio.NGUI.UIPopupManager.GetPopup<UIFindMatch>(true);
		// An open find-match popup is refreshed so it shows the unequipped state.
		if (pFindMatch != null && pFindMatch.IsOpen() == true)
		{
            pFindMatch.RefreshAll();
		}
	}

	protected static void SetScrollEnabled(string sName, bool bEnabled)
	{
		// GameObject.Find returns only active objects; a missing object or scroll view makes this
		// do nothing.
		GameObject pTarget = GameObject.Find(sName);
		if (pTarget != null)
		{
			UIScrollView pScrollView = pTarget.GetComponent<UIScrollView>();
			if (pScrollView != null)
			{
				pScrollView.enabled = bEnabled;
			}
		}
	}
	#endregion

    #region Sopa
    protected static bool IsCompleted(string sTutorial)
    {
		bool bCompleted = false;
		// Missing profile or tutorial data reads as not completed.
		if (PlayerStatus.Instance.Data != null && PlayerStatus.Instance.Data.GetTutorialData() != null)
		{
			bCompleted = PlayerStatus.Instance.Data.GetTutorialData().IsCompleted(sTutorial);
		}
        return bCompleted;
    }


    protected static void SetCompletedAll(bool bCompleted)
    {
        TutorialData pTuto = Profile.GetTutoData();

        string[] arrName = TutorialSettingsFactory.GetTutorialGroupAll();
        for (int i = 0; i < arrName.Length; i++)
        {
            pTuto.SetCompleted(arrName[i], bCompleted);
        }

		// Refreshed only if an instance exists, after every group flag has been written.
		if (TutorialTriggerer.HasInstance() == true)
		{
			TutorialTriggerer.GetInstance().Refresh();
		}
		
		if ( bCompleted )
		{
			// Completing also marks these named tutorials through PlayerStatus, besides the
			// factory's groups.
			string[] arrHardcoded = new string[]{
				"Tutorial1",
				"Tutorial1b",
				"Tutorial1c",
				"Tutorial1d",
				"Tutorial1e",
				"Tutorial2",
				"Tutorial2b",
				"Tutorial3",
				"Tutorial3b",
				"Tutorial4",
				"Tutorial5",
				"Tutorial6",
				"Tutorial7"
			};
			for (int i=0; i<arrHardcoded.Length; i++)
			{
				PlayerStatus.Instance.Data.GetTutorialData().CompleteTutorial(arrHardcoded[i]);
			}
		}
		else
		{
			// Resetting clears the m_lTutorialStatus list by evaluating an expression string
			// through RenrenorEval.
			RenrenorEval.Eval("PlayerStatus.Instance.Data.GetTutorialData().m_lTutorialStatus.Clear();");
		}
    }
    #endregion
}
