/*
 * Implements a fixed obstacle tile that never moves, combines or tilts during drags, and whose
 * descriptor is only the immovable code.
 */
using UnityEngine;

namespace Pooks
{
	public class ImmovablePotionTile : PotionTile
	{
		[SerializeField]
		private GameObject forestModel;

		[SerializeField]
		private GameObject desertModel;

		public override void ResetPrefab(PotionTile pPrefab)
		{
			this.Setup();
			this.CachedTransform.localScale = pPrefab.CachedTransform.localScale;
			// Backgrounds 0 to 2 show the forest model and 3 to 5 show the desert model; any other
			// ID leaves both as they were.
			if (GameBoard.Instance.BackgroundID >= 0 && GameBoard.Instance.BackgroundID <= 2)
			{
				this.forestModel.SetActive(true);
				this.desertModel.SetActive(false);
			}
			else if (GameBoard.Instance.BackgroundID >= 3 && GameBoard.Instance.BackgroundID <= 5)
			{
				this.forestModel.SetActive(false);
				this.desertModel.SetActive(true);
			}
		}

		public override bool IsCombinable
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public override bool IsMovable()
		{
			return false;
		}

		public override string GetTileDescriptor()
		{
			return GameBoard.IMMOVABLE_TILE_CODE;
		}

		public override void MoveBackRotation(Vector3 vDefaultAngle)
		{
		}

		public override void UpdatePotionDragRotation(MovementDirection eMoveDir, float fValue)
		{
		}
	}
}
