/*
 * Collects static helpers shared across the game: pausing and restoring the time scale,
 * network-mode checks, cloning a single component, image downloads with a loading animation, a
 * timed gameplay zoom, PvP powerup queries, board diff filtering and time formatting. Several
 * helpers cache results in static fields: the original time scale, the powerup list, the PvP
 * chapter screen and the offensive statuses. Once set, these values persist for the session. The
 * image helpers work as a pair: StartImageDownloadWithGif registers OnDownloadImage as the load
 * callback, and that callback fades the texture in, queues the load again, or removes the loading
 * sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Solmevio.Utils;
using SimpleJSON;
using Solmevio.NGUI;
using System.Text;
using Pooks;
using Pooks.Networking;
using Solmevio.SegmentSystem;
using Solmevio.Patterns;
using Solmevio.Web;
using Facebook.Unity;
using System.Linq;

public abstract class PooksUtility {

	/// <summary>
	/// The original time scale is captured on the first call only, so every later unpause returns
	/// to that value rather than to whatever scale was current before pausing.
	/// </summary>
	public static void SetTimescalePaused( bool bPaused ){
		if( m_fOriginalTimeScale == null )
			m_fOriginalTimeScale = Time.timeScale;

		if( bPaused  ){
			Time.timeScale = 0;
		} else {
			Time.timeScale = m_fOriginalTimeScale.Value;
		}
	}
	protected static float? m_fOriginalTimeScale = null;

	public static int GetNetworkModeUnlockLevel(){
		// 2 is the fallback when there is no books data or the Book_PvP UnlockBook lookup throws.
		int iLevel = 2;
		var pBookJson = Singleton< LoadManager >.Instance.GetBooksData();
		if( pBookJson != null ){
            try
            {
                iLevel = pBookJson.AsObject["Book_PvP"]["UnlockBook"].AsInt;
            }
            catch
            {
                Debug.LogError("Couldnt access json: pJson.AsObject[\"Book_PvP\"][\"UnlockBook\"]");
            }
		}
		return iLevel;
	}

	/// <summary>
	/// Any state other than Disabled counts here, whereas IsNetworkModePlaying accepts only
	/// Connected, Reconnecting and Results; both return false when there is no
	/// GameNetworkController instance.
	/// </summary>
	public static bool IsNetworkMode(){
		bool bIsNetworkMode = false;
		if( SingletonComponent< GameNetworkController >.HasInstance() ){
			NETWORK_STATE pNetState = SingletonComponent< GameNetworkController >.GetInstance().GetNetworkState();
			if( pNetState == NETWORK_STATE.Disabled ){
				bIsNetworkMode = false;
			} else {
				bIsNetworkMode = true;
			}
		}
		return bIsNetworkMode;
	}

	public static bool IsNetworkModePlaying(){
		bool bIsNetworkMode = false;
		if( SingletonComponent< GameNetworkController >.HasInstance() ){
			NETWORK_STATE pNetState = SingletonComponent< GameNetworkController >.GetInstance().GetNetworkState();
			switch( pNetState ){
			case NETWORK_STATE.Connected:
			case NETWORK_STATE.Reconnecting:
			case NETWORK_STATE.Results:
				bIsNetworkMode = true;
				break;
			}
		}
		return bIsNetworkMode;
	}

	/// <summary>
	/// Clones the source's whole GameObject, then strips it so only the Transform and components of
	/// type T remain. Returns null for a null source. If the clone holds several T components, the
	/// last one enumerated is returned.
	/// </summary>
	public static T InstantiateOnlyComponent< T >( T pSpriteSource ) where T : Component{
		T pCloneSprite = null;
		if( pSpriteSource != null ){
			GameObject pCloneSpriteGO = UnityEngine.Object.Instantiate< GameObject >( pSpriteSource.gameObject );

			Transform tToRemove = pCloneSpriteGO.transform;
			int iSafeLoop = 341;
			while( tToRemove.childCount > 0 && iSafeLoop-- > 0 ){
				// DestroyImmediate makes childCount drop at once; with a deferred destroy the loop
				// would keep seeing the same first child until its cap ran out.
				UnityEngine.Object.DestroyImmediate( tToRemove.GetChild( 0 ).gameObject );
			}
			if( iSafeLoop <= 3 ){
				Debug.Log( "fuck" );
			}

			foreach( Component pComp in pCloneSpriteGO.GetComponents< Component >() ){
				if( pComp is Transform ){
					continue;
				}
				if( pComp is T ){
					pCloneSprite = pComp as T;
				} else {
					UnityEngine.Object.Destroy( pComp );
				}
			}
		}
		return pCloneSprite;
	}


	public static void StartImageDownloadWithGif( ImageToDownload pImageToDownload, bool bCopySize = false ){
		// OnDownloadImage is attached before the image is queued, so it receives the load result
		// for this image.
		pImageToDownload.m_Callback += OnDownloadImage;
		UtilityWWW.ADD_RESULT eAdd = UtilityWWW.AddToList( pImageToDownload );
		UITexture pImgUI = pImageToDownload.GetUITexture();
		if( eAdd == UtilityWWW.ADD_RESULT.ALREADY_DOWNLOADED ){
			// An image that is already downloaded just fades in; otherwise a loading sprite is
			// shown only while the texture is still empty.
			ClbFade.DoAlpha( pImgUI, EZAnimation.ANIM_MODE.FROM, 0, 1, Solmevio.NGUI.EZAnimation.linear, 0.2f, 0);
		} else if( pImgUI.mainTexture == null ){
			var tTargetTexture = pImgUI.cachedTransform;
			if( tTargetTexture != null ){
				var pCloneSprite = LoadingUtility.InitSprite( pImgUI, tTargetTexture, tTargetTexture.localPosition );
				if( pCloneSprite != null ){
					LoadingUtility.SetVisible( pImgUI, true );

					if( pCloneSprite.GetSprite() != null ){
						pCloneSprite.GetSprite().depth = pImgUI.depth + 1;
						if( bCopySize ){
							float fSizeGif = pCloneSprite.GetSprite().width;
							float fSmaller = Mathf.Min( pImgUI.width, pImgUI.height );
							if( !Mathf.Approximately( fSmaller, 0 ) ){
								// The ratio cancels out, so the sprite becomes a square the size
								// of the image's smaller side. For example, a 64-wide sprite on a
								// 200x100 image gives a ratio of 0.64, and 64 / 0.64 = 100, so the
								// sprite is 100x100. A zero smaller side is skipped to avoid
								// dividing by zero.
								float fRatio = fSizeGif / fSmaller;
								int pGifSize = Mathf.RoundToInt( fSizeGif / fRatio );

								pCloneSprite.GetSprite().width = pGifSize;
								pCloneSprite.GetSprite().height = pGifSize;
							}
						}
					}
				}
			}
		}
	}

	protected static void OnDownloadImage( Solmevio.Web.IObjectToLoad loadedImage ){
		bool bRetry = false;
		// Decoded images fade in, an error ends the attempt, and any other state is queued again;
		// the loading sprite is removed only when no retry was queued.
		if( loadedImage.GetLoadState() == Solmevio.Web.UtilityWWW.LOAD_STATE.DECODED_AND_COPIED ||
			loadedImage.GetLoadState() == Solmevio.Web.UtilityWWW.LOAD_STATE.DECODED ){
			UITexture pImgUI = ((ImageToDownload)loadedImage).GetUITexture();
			ClbFade.DoAlpha( pImgUI, EZAnimation.ANIM_MODE.FROM, 0, 1, Solmevio.NGUI.EZAnimation.linear, 0.2f, 0);
		} else if( loadedImage.GetLoadState() == Solmevio.Web.UtilityWWW.LOAD_STATE.ERROR ){
			// failed downloads are not retried
		} else {
			UtilityWWW.AddToList( loadedImage );
			bRetry = true;
		}

		if( bRetry == false ){
			var pImgUI = ((ImageToDownload)loadedImage).GetUITexture();
			UISpriteAnimation pGifToRemove = LoadingUtility.SetVisible( pImgUI, false );
			if( pGifToRemove != null ){
				GameObject.Destroy( pGifToRemove.gameObject );
			}
		}
	}


	public static void ResetAnimation( Animation pAnimation ){
		if( pAnimation != null ){
			if( pAnimation.clip != null ){
				// Sampling the default clip at time zero puts the object back into the clip's
				// first-frame pose without playing the clip.
				pAnimation.clip.SampleAnimation( pAnimation.gameObject, 0f );
			} else {
				Debug.LogWarning( "No default clip in animation! " + pAnimation.name, pAnimation.gameObject );
			}
		}
	}

	public static void ZoomGameplay( float fFactor, float fDuration ){
        Scheduler.Execute(_ZoomGameplay(fFactor, fDuration));
	}

	/// <summary>
	/// Ramps the background camera's field of view toward factor times its start value, and the
	/// game board's scale toward start divided by factor, over fDuration. After two real seconds
	/// both snap back to their start values. With factor 0.5, a field of view of 60 moves toward 30
	/// and a scale of 1 toward 2. Objects whose lookup throws are left null and skipped.
	/// </summary>
	protected static IEnumerator _ZoomGameplay( float fFactor, float fDuration ){
		Camera pBackgroundCamera = null;
		Transform tGameBoard = null;
		try {
			pBackgroundCamera = GameObject.Find( "Screens/GameScreen/Background Root/Camera" ).GetComponent< Camera >();
		} catch( System.Exception ){

		}
		try {
			tGameBoard = GameBoard.Instance.CachedTransform;
		} catch( System.Exception ){

		}

		float fStartFoV = 0;
		if( pBackgroundCamera != null ){
			fStartFoV = pBackgroundCamera.fieldOfView;
		}
		float fFinalFoV = fStartFoV * fFactor;
		Vector3 vStartScale = Vector3.one;
		if( tGameBoard != null ){
			vStartScale = tGameBoard.localScale;
		}
		Vector3 vFinalScale = vStartScale / fFactor;

		Action< float > ApplyRatio = (float fRatioToApply) => {
			if( pBackgroundCamera ){
				pBackgroundCamera.fieldOfView = Mathf.Lerp(	fStartFoV,
																fFinalFoV,
																fRatioToApply );
			}
			if( tGameBoard != null ){
				tGameBoard.localScale = Vector3.Lerp(	vStartScale,
															vFinalScale,
															fRatioToApply );
			}
		};

		RenrenorStopwatch pTimer = new RenrenorStopwatch();
		pTimer.Start();
		float fRatio = 1f;
		// The loop stops once elapsed time reaches fDuration, so the last ratio applied is just
		// under 1; a zero or negative duration skips the ramp.
		while( pTimer.GetTimePast() < fDuration ){
			fRatio = pTimer.GetTimePast() / fDuration;
			ApplyRatio.Invoke( fRatio );
			yield return null;
		}

		yield return new WaitForSecondsRealtime( 2f );

		ApplyRatio.Invoke( 0f );
	}

	public static bool IsPlayer( PlayerData pPlayer ){
		bool bRet = false;
		if( pPlayer != null && PlayerStatus.Instance != null && PlayerStatus.Instance.Data.IsSamePlayer( pPlayer ) ){
			bRet = true;
		}
		return bRet;
	}

	public static bool IsPowerupUnlocked( PowerupType ePowerup ){
		PowerupPvpData pData = GamedataReaderUtility.GetPowerupPvpData( ePowerup );
		return IsPowerupUnlocked( pData );
	}

	/// <summary>
	/// A level equal to or above the unlock stage counts as unlocked.
	/// </summary>
	public static bool IsPowerupUnlocked( PowerupPvpData pData ){
		return PlayerStatus.Instance.GetPowerupLevel( pData.GetPowerupType().ToString() ) >= pData.GetUnlockStage();
	}

	public static bool IsPowerupEquipped( PowerupType ePowerup ){
		bool bRet = false;
        bRet = PlayerStatus.Instance.Data.GetPvpData().IsEquippedPowerup(ePowerup);

		return bRet;
	}

	public static void InitLoadingSprite(Component pComponent, Transform tTarget){
		if( tTarget != null ){
			UISpriteAnimation pShadowEffectGif = LoadingUtility.InitSprite( pComponent, tTarget );
			if( pShadowEffectGif != null && pShadowEffectGif.GetSprite() != null ){
				pShadowEffectGif.GetSprite().cachedTransform.SetParent( tTarget, false );
				pShadowEffectGif.GetSprite().depth = 99;
				LoadingUtility.SetVisible( pComponent, true );
			}
		}
	}

	public static bool PurchasePowerup( PowerupType ePowerupType, Action delProceed ){
		bool bPurchased = false;
		PowerupPvpData pDataPowerup = GamedataReaderUtility.GetPowerupPvpData( ePowerupType );
		if( pDataPowerup != null ){
			int iDataPrice = pDataPowerup.GetPrice();
			// Powerups are added and saved, and delProceed runs, only when Price.TryBuy returns
			// true. Missing data or a failed TryBuy returns false, and nothing is changed here.
			if( Price.TryBuy( iDataPrice ) ){
				int iBuyAmount = pDataPowerup.GetBuyAmount();
				PlayerStatus.Instance.AddPowerup( ePowerupType.ToString(), iBuyAmount );
				PlayerStatus.Instance.Save();

				if( delProceed != null )
					delProceed();
				bPurchased = true;
			} else {
				// has no enough bits
			}
		}
		return bPurchased;
	}

	public static PowerupType[] GetAllPvpPowerups(){
		List< PowerupType > pPowerUpTypes = new List< PowerupType >();
		// The list is rebuilt on every call and stored in m_vPowerups; the None type is left out.
		foreach( var pPowerUp in GamedataReaderUtility.GetPowerupPvpDataAll() ){
			var pType = pPowerUp.GetPowerupType();
			if( pType != PowerupType.None ){
				pPowerUpTypes.Add( pType );
			}
		}
		m_vPowerups = pPowerUpTypes.ToArray();
		return m_vPowerups;
	}

	protected static PowerupType[] m_vPowerups = null;

	public static bool IsBotClient(){
		return GameNetworkBot.IsActive();
	}

    public static bool _EditorIsClone()
    {
        return false;
    }

	public static ChapterSelectionScreen GetPvpChapterSelectionScreen() {
		// The screen is looked up and initialised with Book_PvP and chapter 0 only while the
		// cached field is null. If nothing is found, null is cached and the search runs again on
		// the next call.
		if( m_pPvpChapterSelelection == null ){ 
			GameObject pChapterScreenGO = GameObject.Find( "Pooks/ChapterSelectionScreen" );
			ChapterSelectionScreen pChapterScreen = pChapterScreenGO != null ? pChapterScreenGO.GetComponent< ChapterSelectionScreen >() : null;
			if( pChapterScreen != null ){
				pChapterScreen.Init( "Book_PvP", null, false );
				pChapterScreen.SetChapterChoosen( 0 );
			}
			m_pPvpChapterSelelection = pChapterScreen;
		}
		return m_pPvpChapterSelelection;
	}
	public static ChapterSelectionScreen m_pPvpChapterSelelection;

	public static void SortPvpPowerup( PowerupPvpData[] vData ){
		// sort by unlock level, none powerup should be last
		System.Array.Sort( vData, delegate( PowerupPvpData x, PowerupPvpData y ) {
			int iCompare = 0;
			bool bNoneX = x.GetPowerupType() == PowerupType.None;
			bool bNoneY = y.GetPowerupType() == PowerupType.None;
			if( bNoneX && bNoneY ){
				// equal
			} else if( bNoneX != bNoneY ){
				// only X is none. should be bigger
				if( bNoneX ){
					iCompare = 1; // X should be after Y
				} else {
					iCompare = -1; // Y should be after X
				}
			} else {
				int iX = x.GetUnlockStage();
				int iY = y.GetUnlockStage();
				iCompare = iX.CompareTo( iY );
			}
			return iCompare;
		} );
	}

	/// <summary>
	/// Turns lFullBoard into a list of changes against vPreviousBoard. For each previous tile, the
	/// first non-deleted entry with the same id is removed when its values are unchanged. A
	/// previous tile with no matching id is marked deleted and appended; because appended tiles are
	/// deleted, later searches skip them. A null or empty full list is returned untouched, so no
	/// deletions are added in that case.
	/// </summary>
	public static void FilterOnlyChanges( List< BoardChangeData > lFullBoard, BoardChangeData[] vPreviousBoard ){
		if( lFullBoard == null || lFullBoard.Count <= 0 )
			return;

		for( int iPrev = 0; iPrev < vPreviousBoard.Length; ++iPrev ){
			bool bFound = false;
			BoardChangeData pPrevTile = vPreviousBoard[ iPrev ];
			for( int iNew = 0; iNew < lFullBoard.Count; ++iNew ){
				BoardChangeData pBoardData = lFullBoard[ iNew ];
				if( pBoardData.IsDeleted() )
					continue;

				if( pPrevTile.m_iId == pBoardData.m_iId ){
					// found the same id
					bFound = true;
					if( pPrevTile.HasSameValues( pBoardData ) ){
						// remove duplicated data
						lFullBoard.RemoveAt( iNew );
					}
					break;
				}
			}
			if( bFound == false ){
				// add missed id as deleted
				pPrevTile.SetAsDeleted();
				lFullBoard.Add( pPrevTile );
			}
		}
	}

	/// <summary>
	/// Builds a localised duration from days down to minutes or seconds, using the TIME_2 to TIME_5
	/// texts with &lt;value&gt; replaced, and stops once iMaxUnit units have been written. For
	/// example, 1 day, 2 hours and 5 minutes with iMaxUnit 2 and bSeparate true gives the day text,
	/// a space, then the hour text.
	/// </summary>
	public static string ToDateFormat( long iTicks, bool bUnprecise = false, int iMaxUnit = 0, bool bSeparate = false ){
		TimeSpan pSpan = TimeSpan.FromTicks( iTicks );
		StringBuilder pTimeToCast = new StringBuilder( string.Empty );
		int iTimeUnitUsed = 0;

		if( iMaxUnit <= 0 ){
			// At most three units are counted, so 42 never triggers an early return; in effect, a
			// non-positive iMaxUnit means no limit.
			iMaxUnit = 42;
		}
		if( pSpan.Days > 0 ){
			pTimeToCast.Append( StringTable.GetText( "TIME_2" ).Replace( "<value>", pSpan.Days.ToString() ) );
			++iTimeUnitUsed;
		}
		if( iTimeUnitUsed >= iMaxUnit )
			return pTimeToCast.ToString();

		if( pSpan.Hours > 0 ){
			if( bSeparate && pTimeToCast.Length > 0 )
				pTimeToCast.Append( ' ' );
			pTimeToCast.Append( StringTable.GetText( "TIME_3" ).Replace( "<value>", pSpan.Hours.ToString() ) );
			++iTimeUnitUsed;
		}
		if( iTimeUnitUsed >= iMaxUnit )
			return pTimeToCast.ToString();

		if( bUnprecise ){
			// In unprecise mode, minutes are the last unit. At least 1 minute is shown when
			// nothing else was written, so 20 seconds reads as 1 minute. This minute text is not
			// counted against iMaxUnit.
			if( pSpan.Minutes > 0 || pTimeToCast.Length == 0 ){
				if( bSeparate && pTimeToCast.Length > 0 )
					pTimeToCast.Append( ' ' );
				pTimeToCast.Append( StringTable.GetText( "TIME_4" ).Replace( "<value>", Mathf.Max( 1, pSpan.Minutes ).ToString() ) );
			}
		} else {
			// more precise showing: up to second
			if( pSpan.Minutes > 0 ){
				if( bSeparate && pTimeToCast.Length > 0 )
					pTimeToCast.Append( ' ' ); 
				pTimeToCast.Append( StringTable.GetText( "TIME_4" ).Replace( "<value>", pSpan.Minutes.ToString() ) );
				++iTimeUnitUsed;
			}
			if( iTimeUnitUsed >= iMaxUnit )
				return pTimeToCast.ToString();

			// With no earlier text, one second is added, so zero ticks show 1 second and 3.4
			// seconds show 4. When earlier text exists, seconds are shown only when they are
			// non-zero.
			if( pSpan.Seconds > 0 || pTimeToCast.Length == 0 ){
				int iSeconds = pSpan.Seconds;
				if( pTimeToCast.Length == 0 ){
					// if there is no other info, always round up to 1 second
					++iSeconds;
				}
				if( bSeparate && pTimeToCast.Length > 0 )
					pTimeToCast.Append( ' ' );
				pTimeToCast.Append( StringTable.GetText( "TIME_5" ).Replace( "<value>", iSeconds.ToString() ) );
			}
		}

		return pTimeToCast.ToString();
	}

	public static string ToDateFormat( long iTicks, int iMaxUnit, bool bSeparate = false ){
		return ToDateFormat( iTicks, false, iMaxUnit, bSeparate );
	}
	public static string ToDateFormatFloat( float fSeconds, bool bUnprecise = false, int iMaxUnit = 0, bool bSeparate = false ){
		long iTicks = TimeSpan.FromSeconds( fSeconds ).Ticks;
		return ToDateFormat( iTicks, bUnprecise, iMaxUnit, bSeparate );
	}

	public static void GetTutorialParamsForAnalytics( string sStepName, out string sGroupName,  out string sStepNameForAnalitics ){
		sGroupName = TutorialSettingsFactory.GetTutorialGroupName( sStepName );
		// Strips the group-name prefix by its length and then trims, so step name "Intro Step1"
		// with group "Intro" gives "Step1". The group name must not be longer than the step name,
		// or Substring throws.
		sStepNameForAnalitics = sStepName.Substring( sGroupName.Length ).Trim();
	}

	public static PotionTile.Status[] GetOffensiveStatus(){
		if( m_vOffensiveStatus == null ){
			// Holds every Status value except COMMON, built once and cached for later calls.
			var lList = new List< PotionTile.Status >( (PotionTile.Status[]) Enum.GetValues( typeof( PotionTile.Status ) ) );
			lList.Remove( PotionTile.Status.COMMON );
			m_vOffensiveStatus = lList.ToArray();
		}
		return m_vOffensiveStatus;
	}
	protected static PotionTile.Status[] m_vOffensiveStatus = null;

	public static bool IsBemobi(){
        var result = false;

        return result;
	}
}
