/*
 * Implements a potion tile that counts down the turns in which it moved. When the count runs out,
 * it replaces itself on the board with a tile one value higher that carries the same countdown
 * settings. Start shows the full countdown, and OnTurnEnded advances it.
 */
using System;
using Solmevio.Trigger;
using UnityEngine;

namespace Pooks
{
	public class CrescentPotionTile : PotionTile
	{
		[SerializeField]
		private TextMesh turnsToIncreaseValueLabel;

		[SerializeField]
		private int turnsToIncreaseValue = 5;

		[SerializeField]
		private int valueToIncrease = 1;

		private int currentTurnsToIncreaseValue = 5;

		public override void Start()
		{
			base.Start();
			this.turnsToIncreaseValueLabel.text = this.turnsToIncreaseValue.ToString();
			this.currentTurnsToIncreaseValue = this.turnsToIncreaseValue;
		}

		public override void OnTurnEnded(bool bUndoTurn)
		{
			// Turns in which this tile did not move leave both the countdown and the base turn
			// handling untouched.
			if (this.currentTurnsToIncreaseValue > 0 && this.movedLastTurn)
			{
				base.OnTurnEnded(bUndoTurn);
				this.currentTurnsToIncreaseValue--;
				if (this.currentTurnsToIncreaseValue <= 0)
				{
					this.currentTurnsToIncreaseValue = this.turnsToIncreaseValue;
					// With turnsToIncreaseValue at 5, the fifth moved turn asks the board for this
					// type's prefab at PotionValue + 1 and spawns it at the same coordinates. This
					// object is then destroyed, after the counter has been reset for the label.
					CrescentPotionTile crescentPotionTile = (CrescentPotionTile)this.GameBoard.InstantiateTile(this.GameBoard.GetTilePrefabIndexPerValueAndType(this, (int)this.PotionValue + 1), this.Coordinates);
					crescentPotionTile.TurnsToIncreaseValue = this.turnsToIncreaseValue;
					crescentPotionTile.ValueToIncrease = this.valueToIncrease;
					UnityEngine.Object.Destroy(base.gameObject);
				}
				this.turnsToIncreaseValueLabel.text = this.currentTurnsToIncreaseValue.ToString();
			}
		}

		public int TurnsToIncreaseValue
		{
			get
			{
				return this.turnsToIncreaseValue;
			}
			set
			{
				this.turnsToIncreaseValue = value;
			}
		}

		public int ValueToIncrease
		{
			get
			{
				return this.valueToIncrease;
			}
			set
			{
				this.valueToIncrease = value;
			}
		}

		public override string GetTileDescriptor()
		{
			return string.Concat(new object[]
			{
				base.GetTileDescriptor(),
				GameBoard.CRESCENT_TILE_CODE,
				this.currentTurnsToIncreaseValue,
				GameBoard.TURNS_PARAM_CODE
			});
		}
	}
}
