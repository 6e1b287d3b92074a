/*
 * Implements a bomb potion tile that counts down the turns in which it moved and flags the board
 * once the count reaches zero. Along the way it switches between three feedback objects, starts a
 * countdown sound and shrinks a candle. ScanChildren caches the candle parts, which ResetPrefab
 * restores from a prefab. Initialize records the starting count, and OnTurnEnded drives each step.
 */
using System;
using System.Collections.Generic;
using Solmevio.Analytics;
using UnityEngine;

namespace Pooks
{
	public class ExplosivePotionTile : PotionTile
	{
		[SerializeField]
		private tk2dTextMesh turnsToExplodeLabel;

		[SerializeField]
		private int turnsToExplode = 5;

		[SerializeField]
		private List<GameObject> bombStateFeedbacks;

		[SerializeField]
		private ExplosivePotionCandle candle;

		private int originalTurnsToExplode;

		private int turnsToChangeFeedbackLevel;

		private AudioObject sfxCountdown;

		private Transform[] m_goCandleChildren;

		private GameObject m_goSmoke;

		public override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// Resets the countdown fields to 5. It copies the scale, position and active state of each
		/// cached candle part from the prefab's part at the same index, so both tiles must have
		/// scanned their children in the same order.
		/// </summary>
		public override void ResetPrefab(PotionTile pPrefab)
		{
			base.ResetPrefab(pPrefab);
			this.turnsToExplode = 5;
			this.originalTurnsToExplode = 5;
			this.turnsToChangeFeedbackLevel = 5;
			if (this.m_goCandleChildren != null)
			{
				ExplosivePotionTile explosivePotionTile = (ExplosivePotionTile)pPrefab;
				for (int i = 0; i < this.m_goCandleChildren.Length; i++)
				{
					if (this.m_goCandleChildren[i] != null)
					{
						this.m_goCandleChildren[i].localScale = explosivePotionTile.m_goCandleChildren[i].localScale;
						this.m_goCandleChildren[i].localPosition = explosivePotionTile.m_goCandleChildren[i].localPosition;
						this.m_goCandleChildren[i].gameObject.SetActive(explosivePotionTile.m_goCandleChildren[i].gameObject.activeSelf);
					}
				}
			}
			else
			{
				UnityEngine.Debug.LogError("ahh vei..");
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			this.originalTurnsToExplode = this.turnsToExplode;
			this.turnsToExplodeLabel.text = this.turnsToExplode.ToString();
			this.turnsToExplodeLabel.Commit();
			// Splits the countdown into thirds, rounded up: a start of 5 gives a step of 2.
			this.turnsToChangeFeedbackLevel = (int)Mathf.Ceil((float)this.originalTurnsToExplode / 3f);
			this.SetCurrentFeedbackLevel(ExplosivePotionTile.BombState.LEVEL_1);
		}

		public override void OnTurnEnded(bool bUndoTurn)
		{
			if (this.turnsToExplode > 0 && this.movedLastTurn)
			{
				base.OnTurnEnded(bUndoTurn);
				this.turnsToExplode--;
				// With 5 turns and a step of 2, counts of 4 stay at level 1. Counts of 3 and 2
				// give level 2 and start the countdown sound once, and counts of 1 and 0 give
				// level 3.
				ExplosivePotionTile.BombState state = ExplosivePotionTile.BombState.LEVEL_1;
				if (this.turnsToExplode < this.turnsToChangeFeedbackLevel)
				{
					state = ExplosivePotionTile.BombState.LEVEL_3;
				}
				else if (this.turnsToExplode < this.turnsToChangeFeedbackLevel * 2)
				{
					state = ExplosivePotionTile.BombState.LEVEL_2;
					if (this.sfxCountdown == null)
					{
						this.sfxCountdown = SoundManager.PlayBombCountdown(base.transform);
					}
				}
				this.SetCurrentFeedbackLevel(state);
				// At zero the countdown sound stops, the explosion plays, the board is told a bomb
				// went off and the element's animator receives the TurnOff trigger.
				if (this.turnsToExplode <= 0)
				{
					if (this.sfxCountdown != null)
					{
						this.sfxCountdown.Stop();
					}
					SoundManager.PlayBombExplosion();
					this.turnsToExplode = 0;
					this.GameBoard.BombExploded = true;
					this.element.gameObject.GetComponent<Animator>().SetTrigger("TurnOff");
				}
				this.turnsToExplodeLabel.text = this.turnsToExplode.ToString();
				this.turnsToExplodeLabel.Commit();
				if (this.candle != null)
				{
					// The candle height is the remaining share of turns, so 3 of 5 gives 0.6.
					this.candle.SetHeight((float)this.turnsToExplode / (float)this.originalTurnsToExplode);
				}
			}
		}

		private void SetCurrentFeedbackLevel(ExplosivePotionTile.BombState state)
		{
			// Activates only the feedback object whose list index equals the state's number and
			// hides the rest.
			for (int i = 0; i < this.bombStateFeedbacks.Count; i++)
			{
				this.bombStateFeedbacks[i].SetActive((int)state == i);
			}
		}

		public int TurnsToExplode
		{
			get
			{
				return this.turnsToExplode;
			}
			set
			{
				this.turnsToExplode = value;
			}
		}

		public override string GetTileDescriptor()
		{
			return string.Concat(new object[]
			{
				base.GetTileDescriptor(),
				GameBoard.CANDLE_TILE_CODE,
				this.turnsToExplode,
				GameBoard.TURNS_PARAM_CODE
			});
		}

		/// <summary>
		/// Uses the child candle component if none is assigned. It then records the candle-related
		/// transforms in a fixed order; a missing Candle or Base_Flame child makes the lookups
		/// throw, which is caught and logged.
		/// </summary>
		protected override void ScanChildren()
		{
			base.ScanChildren();
			if (this.candle == null)
			{
				this.candle = base.GetComponentInChildren<ExplosivePotionCandle>();
			}
			if (this.element != null)
			{
				try
				{
					Transform elementTransform = this.element.transform;
					Transform candleTransform = elementTransform.FindChild("Candle");
					List<Transform> candleChildren = new List<Transform>();
					// The trailing spaces belong to the child names being looked up.
					candleChildren.Add(elementTransform.FindChild("NumberOfTurnsToExplode "));
					candleChildren.Add(elementTransform.FindChild("potion_bomb_countdown_back "));
					candleChildren.Add(candleTransform);
					candleChildren.Add(candleTransform.FindChild("Base"));
					candleChildren.Add(candleTransform.FindChild("Base_Flame"));
					candleChildren.Add(candleTransform.FindChild("Base_Flame").FindChild("Base_Flame"));
					candleChildren.Add(candleTransform.FindChild("smoke"));
					this.m_goCandleChildren = candleChildren.ToArray();
				}
				catch (Exception)
				{
					UnityEngine.Debug.LogError("NOOOOOOOOOOO");
				}
			}
		}

		private enum BombState
		{
			LEVEL_1,
			LEVEL_2,
			LEVEL_3
		}
	}
}
