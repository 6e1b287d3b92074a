using UnityEngine;
using System.Collections.Generic;
using Solmevio.Trigger;
using Solmevio.NGUI;
using System.Collections.Generic;
using System;
using Solmevio.Networking;
using Solmevio.Patterns;
using Solmevio.Utils;
using Gartetec;
using Gartetec.Networking;

namespace Pooks.Networking
{
	/// <summary>
	/// Small live copy of the opponent's board, made from BoardChangeData, plus the opponent's
	/// active powerup and its remaining time.
	/// </summary>
	public class UIViewMiniBoard : AutoReferenceMonoBehaviour
	{
		
        #region Content
		/// <summary>
		/// Links the board change id to its spawned tile, so later changes move the same tile.
		/// </summary>
		protected class PotionTileLink
		{
			public int m_iId;
			public PotionTile m_pPotionTile;

			public PotionTileLink(int iId, PotionTile pPotionTile)
			{
				m_iId = iId;
				m_pPotionTile = pPotionTile;
			}
		}
		#endregion
        #region Params
		// References
		[SerializeField][Header("UIViewMiniBoard")] protected SpriteRenderer m_spriteBackground;

		// UIViewMiniBoard
		[Header("Lose State")][SerializeField] protected UIRenrenorToggledObjects m_toggleDark;
		[SerializeField] protected UIRenrenorToggledObjects m_toggleBomb;

		// UIViewMiniBoard
		[Header("Active powerups")][SerializeField] protected SpriteRenderer m_activePowerupSprite;
		[SerializeField] protected tk2dTextMesh m_activePowerupTime;


		// DEBUG
		[Header("Debug")] public bool _debug_m_bShowMe;

		[Header("Mini Potion Statuses")]
		[SerializeField]
		private UIViewMiniPotionStatus m_pFrozenStatus;
		[SerializeField]
		private UIViewMiniPotionStatus m_pFixedStatus;
		[SerializeField]
		private UIViewMiniPotionStatus m_pDarkStatus;
		[SerializeField]
		private UIViewMiniPotionStatus m_pBombStatus;

		// GameBoard logic object
		protected GameBoard m_pGameBoard;

		// List of current active potions, and new data
		protected List<PotionTileLink> m_lCurrentPotions;
		/// <summary>
		/// Last applied change set; while it is null or empty the next change set rebuilds the
		/// board instead of animating it.
		/// </summary>
		protected BoardChangeData[] m_vLatestData;

		// Offset for potion pieces
		protected float m_fPotionScale;
		protected Vector3 m_vStartPos;
		protected Vector3 m_vDistance;

		#endregion
        #region Core
		protected PowerupActiveTimer m_pActivePowerup;

		//------------------------------------------------------------
		protected void Start()
		{
			m_activePowerupSprite.gameObject.SetActive(false);
			m_activePowerupTime.gameObject.SetActive(false);

			RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardChanged, OnGameBoardChanged);
			// Init reads GameBoard.Instance, so it runs when the board init event fires and not in
			// Start.
			RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardInit, (e) => { Init(); }, 1);

			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.BombExplodedLose, OnBombExplodedLose, 0);
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.DarkPotionCombined, OnDarkPotionCombined, 0);
			RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGamePowerupFinishUseAnimation, OnPowerUpActivated);

			if (_debug_m_bShowMe)
			{
				UIForFeature pUIForFeature = this.GetComponentInParent<UIForFeature>();
				pUIForFeature.RemoveTarget(this.gameObject);

				// Debug display: takes the view out of feature control and moves it to the scene
				// root so it stays visible.
				this.transform.parent = this.transform.root;
			}
		} // method: Start

		private void Update()
		{
			if (GameNetworkPlayer.GetLocalPlayer() == null)
			{
				return;
			}

			// Only the reference is compared, so a new timer object for the same powerup also
			// counts as a change and replays the setup.
			PowerupActiveTimer active = GameNetworkPlayer.GetLocalPlayer().GetEnemyActivePowerup();
			if (m_pActivePowerup != active)
			{
				m_pActivePowerup = active;

				bool bShow = true;
				if (m_pActivePowerup != null)
				{
					switch (m_pActivePowerup.m_ePowerupType)
					{
						case PowerupType.LevelUp:
							SoundManager.PlayCastingLevelupOneshot();
							break;

						default:
							break;
					}

					if (m_pActivePowerup.m_eVisibility == PowerupVisibility.Visible)
					{
						m_activePowerupSprite.sprite = GameSpriteResources.GetSprite(m_pActivePowerup.m_ePowerupType);
					}
					else if (m_pActivePowerup.m_eVisibility == PowerupVisibility.Hidden)
					{
						m_activePowerupSprite.sprite = SpriteResources.GetSprite("Hidden Powerup");
					}
					else
					{
						// Any visibility other than Visible or Hidden hides both the icon and the
						// timer.
						bShow = false;
					}
				}
				else
				{
					bShow = false;
				}

				m_activePowerupSprite.gameObject.SetActive(bShow);
				m_activePowerupTime.gameObject.SetActive(bShow);
			}
			if (m_pActivePowerup != null)
			{
				// Remaining time is read against the network controller's connection time and
				// shown rounded to whole seconds.
				m_activePowerupTime.text = m_pActivePowerup.GetRemainingTime(Solmevio.Patterns.SingletonComponent<GameNetworkController>.GetInstance().GetConnectionTime()).ToString("0");
			}
		}
		
		//------------------------------------------------------------
		protected void OnDestroy()
		{
			RenrenorTriggerManager.RemoveEvent(this);
		} // method: OnDestroy

		//------------------------------------------------------------
		protected void Init()
		{
			m_pGameBoard = GameBoard.Instance;

			// iLine is not used in the layout; the spacing depends on the column count only.
			int iLine = m_pGameBoard.NumberOfLines;
			int iColNum = m_pGameBoard.NumberOfColumns;
			// Small offset to keep it in place (could be smaller, but this looks good now)
			float fTileSize = 0.9f;

			m_vDistance = Vector3.zero;

			// Normalize
			if (m_spriteBackground != null)
			{
				float fW = m_spriteBackground.sprite.textureRect.width;
				float fH = m_spriteBackground.sprite.textureRect.height;

				// Square cells: spacing is background width divided by columns, then scaled by
				// 0.9, e.g. 900 px over 9 columns gives 100, then 90.
				m_vDistance.x = (1.0f * fW) / iColNum;
				m_vDistance.y = m_vDistance.x;

				// If we want to fit perfectly to the board, remove the fTileSize
				m_vDistance *= fTileSize;

				// The start position is only set when a background exists; without one the
				// distance stays zero and every tile sits at one point.
				m_vStartPos = m_pGameBoard.CalcRefPos(Vector3.zero, m_vDistance.x);
				m_vStartPos += transform.position;
			}

			// Potion scale
			m_fPotionScale = fTileSize / iColNum;

			// Background
			int iBackground = GameBoard.Instance.BackgroundID;
			SetBacgkround(iBackground);

			// Toggles
			if (m_toggleBomb != null)
			{
				m_toggleBomb.SetToggle(false);
			}
			if (m_toggleDark != null)
			{
				m_toggleDark.SetToggle(false);
			}
		}

		//------------------------------------------------------------
		protected void OnGameBoardChanged(RenrenorTriggerEvent pEvent)
		{
			// Parameter 0 is the owner flag; change data in parameter 1 is read only when it is
			// true.
			bool bOwner = pEvent.GetParam<bool>(0);

			BoardChangeData[] vData = null;
			// Debug mode shows the local board on the background
			if (_debug_m_bShowMe && !PooksUtility.IsNetworkMode())
			{
				if (!bOwner)
				{
					// Debug without networking: the local board is mirrored one second after a
					// non-owner change.
					Scheduler.ManagedExecute("FakeEvent", () =>
					{
						ProcessChanges(GameBoard.Instance.GetNonNullTiles());
					}, 1);
				}
			}
			else
			{
				if (bOwner)
				{
					vData = pEvent.GetParam<BoardChangeData[]>(1);
				}
			}

			if(vData != null)
			{
				ProcessChanges(vData);
			}
		} // method: OnGameBoardChanged

		//------------------------------------------------------------
		protected void OnBombExplodedLose(RenrenorTriggerEvent pEvent)
		{
			bool bOwner = pEvent.GetParam<bool>(1);
			if (bOwner)
			{
				if(m_toggleBomb != null)
				{
					m_toggleBomb.SetToggle(true);
				}
			}
		} // method: OnBombExplodedLose

		//------------------------------------------------------------
		protected void OnDarkPotionCombined(RenrenorTriggerEvent pEvent)
		{
			bool bOwner = pEvent.GetParam<bool>(1);
			if (bOwner)
			{
				if (m_toggleDark != null)
				{
					m_toggleDark.SetToggle(true);
				}
			}
		} // method: OnDarkPotionCombined

		//------------------------------------------------------------
		protected void OnPowerUpActivated(RenrenorTriggerEvent pEvent)
		{
			PowerupType ePowerup = pEvent.GetParam<PowerupType>(0);
			bool bOwner = pEvent.GetParam<bool>(1);
			// An owner-false use is compared with the opponent's active blocking powerup; a
			// shield-category powerup then sends OnPowerupBlocked.
			if (!bOwner && m_pActivePowerup != null)
			{
				if (m_pActivePowerup.m_ePowerupType == PowerupType.BlockingPower || m_pActivePowerup.m_ePowerupType == PowerupType.HiddenBlockingPower)
				{
					PowerupPvpData PowerupPvpData = GamedataReaderUtility.GetPowerupPvpData(ePowerup);
					if (PowerupPvpData.GetCategory() == PowerupCategory.DEFENCE_SHIELD)
					{
						RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPowerupBlocked, new object[] { true /* can destroy shield */ });
					}
				}
			}
		} // method: OnPowerUpActivated

		//------------------------------------------------------------
		protected void ProcessChanges(BoardChangeData[] vData)
		{
			// If a previous data exists, we will try to interpolate the changes
			bool bInterpolate = m_vLatestData != null && m_vLatestData.Length > 0;

			if (bInterpolate)
			{
				InterpolateChanges(vData);
			}
			// At first, we delete and change everything
			else
			{
				InstantChanges(vData);
			}

			// We keep track of the changes of the board
			m_vLatestData = m_pGameBoard != null ? vData : null;

		} // method: ProcessChanges

		//------------------------------------------------------------
		protected bool InterpolateChanges(BoardChangeData[] vData)
		{
			// Always true; no path sets it false.
			bool bInterpolate = true; // we assumse we can interpolate changes

			// We start by copying the entire list of current potions
			List<PotionTileLink> pMissing = new List<PotionTileLink>(m_lCurrentPotions);

			MovementDirection moves = MovementDirection.NONE;
			for (int i = 0; i < vData.Length; i++)
			{
				BoardChangeData pChange = vData[i];

				// We try to find the corresponding potion by id
				PotionTileLink pPotionTile = GetPotionTileById(pChange.m_iId);

				// If there is no corresponding UIPotionTile yet, we need to create one
				if (pPotionTile == null)
				{
					// Create potion
					PotionTile pInstantiated = CreatePotion(pChange.GetValue(), pChange.GetNewStatus());

					if (pInstantiated != null)
					{
						ApplyStatus(ref pInstantiated, pChange.GetNewStatus());

						// Set position
						Vector3 vPos = CalculatePotionPositon(pChange.GetColumn(), pChange.GetLine());
						pInstantiated.CachedTransform.position = vPos;

						// Register new
						m_lCurrentPotions.Add(new PotionTileLink(pChange.m_iId, pInstantiated));

						// Potions are hidden at first and appear with a spawn animation after a short delay
						Vector3 vOriginalScale = pInstantiated.CachedTransform.localScale;
						// New tiles start at zero scale and are restored after 0.3 s, then the
						// spawn animation plays.
						pInstantiated.CachedTransform.localScale = Vector3.zero;
						Scheduler.Execute(() =>
						{
							pInstantiated.CachedTransform.localScale = vOriginalScale;
							pInstantiated.PlaySpawnAnimation(false);
						}, 0.3f);
					}
				}
				else
				{
					// Already present, so we remove from the original list
					// (afterwards, the original list will contain the ones that should be destroyed)
					pMissing.Remove(pPotionTile);

					// Regular update, we place it directly to the destination
					if (pChange.GetValue() != PotionValue.NON_VALUE)
					{
						PotionTile pUI = pPotionTile.m_pPotionTile;

						ApplyStatus(ref pUI, pChange.GetNewStatus());

						Vector3 curPos = pUI.CachedTransform.localPosition;
						Vector3 nextPos = CalculatePotionPositon(pChange.GetColumn(), pChange.GetLine());
						// To make it slow
						// Move a very small distance only (move over one unity) would look like teleport.
						float snapDis = Vector3.Distance(nextPos, curPos);
						// Only moves longer than one unit animate; shorter ones leave the tile
						// where it is.
						if (snapDis > 1)
						{
							// The world target is converted to parent-local space because the
							// animation works in local coordinates.
							nextPos = pUI.CachedTransform.parent.InverseTransformPoint(nextPos);
							AnimatePosition.Do(
								pUI.CachedGameObject,
								EZAnimation.ANIM_MODE.To,
								nextPos,
								EZAnimation.linear,
								0.25f);

							// The mothion direction should only update once in the loop sequence
							if (moves == MovementDirection.NONE)
							{
								bool bHorizontal = Mathf.Approximately(nextPos.x, curPos.x);
								bool bVertical = Mathf.Approximately(nextPos.y, curPos.y);
								if (bVertical)
								{
									if (nextPos.x < curPos.x)
									{
										moves = MovementDirection.LEFT;
									}
									else if (nextPos.x > curPos.x)
									{
										moves = MovementDirection.RIGHT;
									}
								}
								else
								{
									if (bHorizontal)
									{
										if (nextPos.y < curPos.y)
										{
											moves = MovementDirection.DOWN;
										}
										else if (nextPos.y > curPos.y)
										{
											moves = MovementDirection.UP;
										}
									}
								}
							}
						}
					}
				}
			}

			for (int i = 0; i < pMissing.Count; i++)
			{
				PotionTileLink pPotionTile = pMissing[i];

				PotionTile pUI = pPotionTile.m_pPotionTile;
				ApplyStatus(ref pUI, PotionTile.Status.COMMON);

				// Removed tiles play the reverse spawn animation and are despawned 0.5 s later so
				// it can finish.
				pUI.PlaySpawnAnimation(true);

				Scheduler.Execute(() => 
				{
					pUI.CachedTransform.localScale = Vector3.one; // As we calculated a scale originally, we need to reset it here
					m_pGameBoard.Despawn(pUI, true);
				}, 0.5f);

				m_lCurrentPotions.Remove(pPotionTile);
			}

			return bInterpolate;
		} // method: InterpolateChanges

		//------------------------------------------------------------
		protected UIViewMiniBoard.PotionTileLink GetPotionTileById(int iId)
		{
			UIViewMiniBoard.PotionTileLink pFound = null;
			for (int i = 0; i < m_lCurrentPotions.Count; i++)
			{
				if(m_lCurrentPotions[i].m_iId == iId)
				{
					pFound = m_lCurrentPotions[i];
					break;
				}
			}
			return pFound;
		} // method: GetPotionTileById

		//------------------------------------------------------------
		protected void InstantChanges(BoardChangeData[] vData)
		{
			// Before Init the board is null and the change set is dropped, and the caller keeps
			// no latest data.
			if(m_pGameBoard == null)
			{
				Debug.LogWarning("null m_pGameBoard...");
				return;
			}

			// We create a list we keep track of previous potions
			List<PotionTileLink> vCreated = new List<PotionTileLink>();

			for (int i = 0; i < vData.Length; i++)
			{
				BoardChangeData pChange = vData[i];
				int iCol = pChange.GetColumn();
				int iLine = pChange.GetLine();
				PotionValue ePotion = pChange.GetValue();
				PotionTile.Status eNewStatus = pChange.GetNewStatus();

				PotionTile pInstantiated = null;

				// Instantiate
				pInstantiated = CreatePotion(ePotion, eNewStatus);

				if (pInstantiated != null)
				{
					ApplyStatus(ref pInstantiated, eNewStatus);

					// Set position
					Vector3 vPos = CalculatePotionPositon(iCol, iLine);
					pInstantiated.CachedTransform.position = vPos;

					// Register new
					vCreated.Add(new PotionTileLink( pChange.m_iId, pInstantiated));
				}
			}

			if(m_lCurrentPotions != null)
			{
				// Despawn all potions from the last move
				for (int i = 0; i < m_lCurrentPotions.Count; i++)
				{
					PotionTile pPotion = m_lCurrentPotions[i].m_pPotionTile;
					// Resets the mini scale before despawning so that tiles reused from the
					// board's pool come back at normal size.
					pPotion.CachedTransform.localScale = Vector3.one; // As we calculated a scale originally, we need to reset it here
					ApplyStatus(ref pPotion, PotionTile.Status.COMMON);
					m_pGameBoard.Despawn(pPotion, true);// Simple despawn to keep going with the logic
				}
			}

			m_lCurrentPotions = vCreated;
		} // method: InstantChanges

		//------------------------------------------------------------
		protected Vector3 CalculatePotionPositon(int iCol, int iLine)
		{
			// Relative to root object
			Vector3 vPos = m_vStartPos;

			// Hard coded offset
			vPos.x += iCol * m_vDistance.x;
			vPos.y -= iLine * m_vDistance.y;

			return vPos;
		} // method: CalculatePotionPositon

		//------------------------------------------------------------
		protected PotionTile CreatePotion(PotionValue eValue, PotionTile.Status eNewStatus)
		{
			PotionTile pCreate = null;
			if (eValue != PotionValue.NON_VALUE)
			{
				// Instantiate regular with color
				int iIndex = (int)eValue;
				// Values past the end of the prefab list create nothing, so that change gets no
				// tile.
				if (iIndex < m_pGameBoard.PotionTilePrefabs.Count)
				{
					PotionTile pPrefab = m_pGameBoard.PotionTilePrefabs[iIndex];
					pCreate = m_pGameBoard.Instantiate(pPrefab, eNewStatus, 0, true);
				}
			}
			else
			{
				// Special potion
				int iIndex = Enum.GetValues(typeof(PotionValue)).Length - 1;
				PotionTile pPrefab = m_pGameBoard.PotionTilePrefabs[iIndex];
				pCreate = m_pGameBoard.Instantiate(pPrefab, eNewStatus, 0, true);
			}

			if (pCreate != null)
			{
				pCreate.CachedTransform.localScale = Vector3.one * m_fPotionScale;
				// Reparented keeping its world position; callers set the world position
				// afterwards.
				pCreate.CachedTransform.SetParent(this.transform, true);
			}

			return pCreate;
		} // method: CreatePotion

		//------------------------------------------------------------
		private void ApplyStatus(ref PotionTile pPotion, PotionTile.Status eStatus)
		{
			UIViewMiniPotionStatus pNewStatus = null;
			switch (eStatus)
			{
				default:
				case PotionTile.Status.COMMON:
					break;

				case PotionTile.Status.BOMB_A:
					pNewStatus = m_pBombStatus;
					break;
				case PotionTile.Status.BOMB_B:
					pNewStatus = m_pBombStatus;
					break;
				case PotionTile.Status.DARK:
					pNewStatus = m_pDarkStatus;
					break;
				case PotionTile.Status.FIXED:
					pNewStatus = m_pFixedStatus;
					break;
				case PotionTile.Status.FROZEN:
					pNewStatus = m_pFrozenStatus;
					break;
			}

			// Only one status child is kept: any existing one is destroyed before another is
			// added, and COMMON only removes it.
			UIViewMiniPotionStatus pCurrentStatus = pPotion.GetComponentInChildren<UIViewMiniPotionStatus>();

			if (pNewStatus != null)
			{
				if (pCurrentStatus != null)
				{
					Destroy(pCurrentStatus.gameObject);
				}

				pNewStatus = Instantiate(pNewStatus.gameObject).GetComponent<UIViewMiniPotionStatus>();
				pNewStatus.transform.position = pPotion.transform.position;
				// Placed at the potion's world position before reparenting, so the overlay sits on
				// top of the tile.
				pNewStatus.transform.SetParent(pPotion.transform);
				pNewStatus.Init();
			}
			else
			{
				if (pCurrentStatus != null)
				{
					Destroy(pCurrentStatus.gameObject);
				}
			}
		} // method: ApplyStatus

		//------------------------------------------------------------
		protected void SetBacgkround(int iBackground)
		{
			if (m_spriteBackground != null)
			{
				SpriteStyle pStyle = SpriteStyleManager.GetInstance().GetStyle("GameBackgroundBoard");
				// Nothing changes when the style has no sprite for this background id.
				if (pStyle != null && pStyle.HasSpriteName(iBackground))
				{
					string szImageName = pStyle.GetSpriteName(iBackground);
					Sprite pSprite = SpriteResources.GetSprite(szImageName);
					m_spriteBackground.sprite = pSprite;
				}
			}
		} // method: SetBacgkround
		#endregion
	}
}
