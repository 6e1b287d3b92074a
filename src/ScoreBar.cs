/*
 * Drives a rotating score gauge: each frame it writes the score text, shows and later hides the
 * target score, and turns the bar by the ratio of score to total. In network mode the same
 * component serves as either the local player's bar or the enemy's bar, chosen by m_bPlayer. For
 * the enemy bar, the score comes from the enemy player, and the progress is mirrored by flipping
 * the sign of the ratio and the x scale. In the Combinations mode, progress comes from the highest
 * potion a player holds rather than from points, and that potion is shown above the bar. Board
 * events registered in Start drive this, and OnDestroy unregisters them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio;
using Solmevio.Trigger;
using Solmevio.NGUI;
using Solmevio.Utils;
using Pooks;
using Pooks.Networking;
using Gartetec;
using Gartetec.Networking;

public class ScoreBar : AutoReferenceMonoBehaviour
{
	[Tooltip("The targe to rotate normally this is the parent with bars.")]
	[SerializeField] Transform	m_tRotateTarget;
	Transform					m_tCachedTransform;

	[SerializeField]int initialRotation;
	[SerializeField]int finalRotation;
	[SerializeField]int myPontuation;
	[SerializeField]int angleOffset;

	[SerializeField]GameObject secondHalf;
	[SerializeField]GameObject progressBarFX;

	[SerializeField]List<Animator> animatedAreas;

	[SerializeField]tk2dTextMesh score;
	[SerializeField]tk2dTextMesh remainingScore = null;

	[SerializeField]bool	targetScoreHidden = false;
	/// <summary>
	/// Angle span from empty to full, set in Start as initialRotation minus finalRotation.
	/// </summary>
	int						totalRotation;	
	int						totalPontuation;
	int						previousPontuation;
	int						targetScore;

	Vector3 m_vScorePosition;


	#region Networking
	[SerializeField]
	[Header( "Networking" )]
	[Tooltip( "When true, shows your score progress (the normal). when false, shows enemies" )]
	protected bool									m_bPlayer;
	
	[SerializeField]
	[Tooltip( "Where to place the MVP shown only for Combination mode. The " )]
	protected Transform								m_tMostValuablePotion;
	protected PotionTile							m_pCurrentHighest;

	protected GameNetworkPlayer						m_pPlayer;
	protected float									m_fCustomGoal;
	/// <summary>
	/// Null until OnGameBoardInit runs in Combinations mode; while null, GetCurrentProgress uses
	/// the point ratio.
	/// </summary>
	protected float?								m_fCurrentProgress;
	protected bool									m_bAnimating;
	#endregion
	
	/// <summary>
	/// Restart runs first so the bar starts hidden at zero before any caching and event
	/// registration.
	/// </summary>
	void Start () 
	{	
		Restart();
		// For example, an initial rotation of 180 and a final rotation of 0 give a span of 180
		// degrees.
		totalRotation = initialRotation-finalRotation; 

		if (score != null)
		{
			m_vScorePosition = score.transform.localPosition;
		}
		
		if( m_tRotateTarget == null )
		{
			m_tRotateTarget = transform;
		}
		
		m_tCachedTransform = transform;

		Networking_Start();
	}

	protected void OnDestroy()
	{
		Networking_OnDestroy();
	}
	
	/// <summary>
	/// Hides the second half and the effect, zeroes the stored score, and clears the target text.
	/// </summary>
	void Restart()
	{		
		secondHalf.SetActive(false);
		progressBarFX.SetActive(false);

		myPontuation = 0;
		
		if (score != null)
		{
			score.text = "0";
		}

		ResetTargetScore();
	}
			
	/// <summary>
	/// Text is refreshed every frame, but the bar only moves once TotalPontuation is non-zero.
	/// </summary>
	void Update ()
	{
		if (score != null)
		{
			score.text = MyPontuation.ToString();
		}
		
		// The target is shown as "/N" beside the score, except in ENDLESS mode or after it has
		// been reached.
		if (targetScore > 0 && !targetScoreHidden && GameModeManager.Instance.CurrentGameMode.Id != GameModeId.ENDLESS)
		{
			if (remainingScore != null)
			{
				remainingScore.text = '/' + targetScore.ToString();
				remainingScore.transform.localScale = Vector3.one;
			}
			
			// On reaching the target, the label shrinks to zero over 0.6 s; the flag stops this
			// from repeating and switches the score to centred layout from the next frame on.
			if (MyPontuation >= targetScore)
			{
				targetScoreHidden = true;
							
				if (remainingScore != null)
				{
					iTween.ScaleTo(remainingScore.gameObject, new Hashtable()
	                                   {
										{"time", 0.6f},
										{"scale", Vector3.zero},
										{"easetype", iTween.EaseType.easeInBack},
										{"islocal", true}
		                            });		
				}
			}		

			if (score != null)
			{		
				score.transform.localPosition = m_vScorePosition;
				score.anchor = TextAnchor.MiddleRight;
			}
		}
		else if (score != null)
		{
			// With no target shown, the score is centred at x 0 but keeps its saved height and
			// depth.
			score.transform.localPosition = new Vector3(0, m_vScorePosition.y, m_vScorePosition.z);
			score.anchor = TextAnchor.MiddleCenter;
		}

		// A zero total would divide by zero in GetCurrentProgress, so rotation and the network
		// update are skipped.
		if( totalPontuation == 0 )
		{
			return;
		}
		
		// The clamp writes the stored field, while the comparison uses the getter, which may
		// return the enemy's network score.
		if( MyPontuation > totalPontuation )
		{
			myPontuation = totalPontuation;
		}

		// ENDLESS mode has no total to fill, so the bar is not rotated there.
		var eGameMode = GameModeManager.Instance.CurrentGameMode.Id;
		if( eGameMode != GameModeId.ENDLESS )
		{
			var fProgress = GetCurrentProgress();
			SetProgress( fProgress );
		}
		
		// Saved after SetProgress so that, next frame, it compares against this frame's score to
		// decide whether to play the shine.
		previousPontuation = MyPontuation;

		Networking_Update();
	}

	public void ResetTargetScore()
	{
		if (remainingScore != null)
		{
			remainingScore.text = string.Empty;
			remainingScore.gameObject.transform.localScale = Vector3.one;
		}
			
		targetScoreHidden = false;
	}

	/// <summary>
	/// For the enemy bar with a known network player, the getter returns that player's score and
	/// ignores the stored field.
	/// </summary>
	public int MyPontuation
	{
		get
		{
			int iScore = myPontuation;
			Networking_GetScore( ref iScore );

			return iScore;
		}
		set
		{
			myPontuation = value;
		}
	}
	
	public int TargetScore
	{
		get { return targetScore; }
		set { targetScore = value; }
	}

	public int TotalPontuation
	{
		get { return totalPontuation; }
		set { totalPontuation = value; }
	}

	/// <summary>
	/// Turns the ratio into a z angle and toggles the effects; a negative ratio marks the enemy
	/// bar.
	/// </summary>
	protected void SetProgress( float fRatio )
	{
		// In network mode this caps the ratio at 0.5; for the enemy bar it also makes the ratio
		// negative.
		Networking_SetProgress( ref fRatio );
		// Example: initial 180, offset 0, span 180 and ratio 0.5 give 180 − 0.5 × 180 = 90
		// degrees.
		float angle = initialRotation+angleOffset - Mathf.Abs(fRatio) * totalRotation;		
		m_tRotateTarget.localEulerAngles = new Vector3(m_tRotateTarget.eulerAngles.x, m_tRotateTarget.eulerAngles.y, angle);		
		
		// A negative ratio mirrors this object horizontally, so the enemy bar fills from the other
		// side.
		if( fRatio < 0 )
		{
			m_tCachedTransform.localScale = new Vector3( -1, 1, 1 );
			fRatio = Mathf.Abs( fRatio );
		}
		
		if( MyPontuation > 0 )
		{
			progressBarFX.SetActive(true);
		}
		
		// eulerAngles reads back in the range 0–360, so the second half shows once the bar has
		// turned to 150 degrees or lower.
		if( m_tRotateTarget.eulerAngles.z <= 150 )
		{			
			secondHalf.SetActive(true);
		}		
		else
		{
			secondHalf.SetActive(false);
		}
		
		// Shine triggers fire only on frames where the score went up, and only on areas active in
		// the hierarchy.
		if( previousPontuation < MyPontuation )
		{
			for (int i = 0; i < animatedAreas.Count; i++) 
			{
				if (animatedAreas [i].gameObject.activeInHierarchy) 
				{
					animatedAreas [i].SetTrigger ("Shiny");
				}
			}
		}
	}
	
	/// <summary>
	/// The point ratio is computed as a float; in network mode the potion-based progress replaces
	/// it once OnGameBoardInit has set it.
	/// </summary>
	public float GetCurrentProgress()
	{
		float fProgress = ( 1.0f * MyPontuation / totalPontuation );

		Networking_GetCurrentProgress( ref fProgress );
		
		return fProgress;
	}


	#region Networking
	/// <summary>
	/// The player is looked up lazily and cached; while no player is found, it stays null and the
	/// lookup is retried on the next call.
	/// </summary>
	protected GameNetworkPlayer GetPlayer()
	{
		if( m_pPlayer == null )
		{
			if( m_bPlayer )
			{
				m_pPlayer = GameNetworkPlayer.GetLocalPlayer();
			}
			else
			{
				m_pPlayer = GameNetworkPlayer.GetEnemyPlayer();
			}
		}

		return m_pPlayer;
	}

	/// <summary>
	/// Sets the goal divisor to 1 and clears the potion progress before any board event can arrive.
	/// </summary>
	private void Networking_Start()
	{
		m_fCustomGoal = 1.0f;
		m_fCurrentProgress = null;
		
		// Registered here and removed in OnDestroy through RemoveEvent(this).
		RenrenorTriggerManager.AddEvent( PooksGameEvents.OnGameBoardInit, OnGameBoardInit );
	}
	
	/// <summary>
	/// Runs only while a network game is being played.
	/// </summary>
	private void Networking_Update()
	{
		if( PooksUtility.IsNetworkModePlaying() )
		{
			if( m_tMostValuablePotion != null )
			{
				// Resets the potion anchor's world rotation every frame so it stays upright while
				// the bar turns.
				m_tMostValuablePotion.rotation = Quaternion.identity;
			}

			if( m_bPlayer
			    && !m_bAnimating )
			{
				CheckHighestPotion();
			}
		}
	}
	
	/// <summary>
	/// Only the enemy bar reads the score from the network player.
	/// </summary>
	private void Networking_GetScore( ref int iScore )
	{
		if( !m_bPlayer
		   		&& ( GetPlayer() != null ) )
		{
			iScore = GetPlayer().GetScore();
		}
	}
	
	private void Networking_GetCurrentProgress( ref float fProgress )
	{
		if( PooksUtility.IsNetworkMode() )
		{
			if( m_fCurrentProgress.HasValue )
			{
				fProgress = m_fCurrentProgress.Value;
			}
		}
	}
	
	/// <summary>
	/// The enemy result is at most −0.0001, so even zero progress stays negative and keeps the
	/// mirrored layout.
	/// </summary>
	private void Networking_SetProgress( ref float fRatio )
	{
		if( PooksUtility.IsNetworkMode() )
		{
			// Camouflage to trick the bar to go up or down when not playing with AI.
			fRatio = Mathf.Min( fRatio, 0.5f );
		}
		
		if( m_bPlayer )
		{
		}
		else
		{
			// For example, 0.3 becomes −0.3, and 0 becomes −0.0001.
			fRatio = Mathf.Min( -0.0001f, -fRatio );
		}
	}

	private void Networking_OnDestroy()
	{
		RenrenorTriggerManager.RemoveEvent( this );
	}

	/// <summary>
	/// Network setup for a new board; outside network mode nothing changes and the point ratio
	/// stays in use.
	/// </summary>
	protected void OnGameBoardInit( RenrenorTriggerEvent pEvent )
	{
		if( !PooksUtility.IsNetworkMode() )
		{
			return;
		}
		GameMode gameMode = GameModeManager.Instance.CurrentGameMode;
		if( gameMode is Combinations )
		{
			Combinations pGameMode = (Combinations)gameMode;
			m_fCurrentProgress = 0.0f;
			PotionValue iGamePowerGoal = pGameMode.GetPotionValueGoal();
			// The goal is the integer value of the mode's potion goal times a factor from
			// Infometer, and SetHighestPotion divides by it.
			m_fCustomGoal = (int)iGamePowerGoal;
			m_fCustomGoal *= Infometer.GetNetworkingProgressTotalFactor();
		}
		
		if( m_bPlayer )
		{
		}
		else
		{
			// Only the enemy bar listens for board changes, because the player bar checks every
			// frame in Networking_Update.
			RenrenorTriggerManager.AddEvent( PooksGameEvents.OnGameBoardChanged, OnGameBoardChanged_Enemy );
		}
	}
	
	protected void OnGameBoardChanged_Enemy( RenrenorTriggerEvent pEvent )
	{
		var bFinal = pEvent.GetParam< bool >( 0 );
		if( bFinal )
		{
			CheckHighestPotion();
		}
	}

	/// <summary>
	/// Looks at the player's highest potion and re-shows it only when none is shown yet or its
	/// value has changed.
	/// </summary>
	protected void CheckHighestPotion()
	{
		GameNetworkPlayer pPlayer = GetPlayer();
		if( pPlayer == null )
		{
			return;
		}

		int iPotion = pPlayer.GetHighest();
		PotionValue eValue = PotionTile.GetPotionValuePerIntegerValue( iPotion );
		bool bSpawn = false;
		// Comparing against the shown tile means an unchanged highest value causes no new
		// animation.
		if( m_pCurrentHighest == null )
		{
			bSpawn = true;
		}
		else if( m_pCurrentHighest.PotionValue != eValue )
		{
			bSpawn = true;
		}
		
		if( bSpawn )
		{
			SetHighestPotion( eValue, true );
		}
	}
	
	/// <summary>
	/// Updates the potion-based progress, then swaps the displayed potion, either animated through
	/// a coroutine or through Scheduler.ExecuteInstant.
	/// </summary>
	protected void SetHighestPotion( PotionValue eValue, bool bAnimate = false )
	{
		// Progress is updated only when a value exists and Combinations setup has run; for
		// example, a goal of 64 and an enum value of 16 give 0.25.
		if( ( eValue != PotionValue.NON_VALUE )
		 	&& ( m_fCurrentProgress != null ) )
		{
			float fValue = (int)eValue;
			m_fCurrentProgress = fValue / m_fCustomGoal;
		}

		if( m_tMostValuablePotion == null )
		{
			return;
		}

		if( bAnimate )
		{
			StartCoroutine( AnimatePotionChange( eValue ) );
		}
		else
		{
			Scheduler.ExecuteInstant( AnimatePotionChange( eValue ) );
		}
	}
	
	/// <summary>
	/// Shrinks and destroys the shown potion, then spawns the new one under the anchor and grows it
	/// in, each step taking 0.5 s.
	/// </summary>
	protected IEnumerator AnimatePotionChange( PotionValue eValue )
	{
		// While set, Networking_Update skips CheckHighestPotion, so a second swap cannot start
		// mid-animation.
		m_bAnimating = true;
		const float fDuration = 0.5f;
		
		if( m_pCurrentHighest != null )
		{
			// The old tile scales to zero with a back-in ease before it is destroyed.
			var pAnimation = AnimateScale.Do( m_pCurrentHighest.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.backIn, fDuration );
			yield return EZAnimation.WaitDuration( fDuration );
			pAnimation.Stop();
			DestroyObject( m_pCurrentHighest.gameObject );

			m_pCurrentHighest = null;
		}

		if( eValue != PotionValue.NON_VALUE )
		{
			var pPotion = GameBoard.Instance.InstantiateRemote( eValue, PotionTile.Status.COMMON );
			Vector3 vFinalScale = Vector3.one;
			pPotion.CachedTransform.parent = m_tMostValuablePotion;
			pPotion.CachedTransform.localPosition = Vector3.zero;
			pPotion.CachedTransform.localScale = vFinalScale;
			m_pCurrentHighest = pPotion;
			
			// The new tile grows from zero to one, and is then pinned at full scale after the
			// tween is stopped.
			var pAnimation = AnimateScale.Do( m_pCurrentHighest.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.one, EZAnimation.backOut, fDuration );
			yield return EZAnimation.WaitDuration( fDuration );
			pAnimation.Stop();

			if( pPotion != null )
			{
				Transform pTransform = pPotion.CachedTransform;
				if( pTransform != null )
				{
					pPotion.CachedTransform.localScale = vFinalScale;
				}
				else
				{
					pPotion.transform.localScale = vFinalScale;
				}
			}
		}

		// Cleared only after both phases finish.
		m_bAnimating = false;
	}
	#endregion
}
