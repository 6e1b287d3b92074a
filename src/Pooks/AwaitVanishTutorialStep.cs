/*
 * Extends the event-awaiting step by placing a focus object over an obstacle tile when enabled,
 * while keeping the focus's own z depth; completion still comes from the inherited event flag.
 */
using UnityEngine;
using System;

using Object = UnityEngine.Object;

namespace Pooks
{
	public class AwaitVanishTutorialStep : AwaitEventTutorialStep
	{
		[SerializeField]
		GameObject m_pFocus;
		
		public override void OnEnable ()
		{			
			base.OnEnable();

			// Selecciono una piedra para que se desvanesca.
			PotionTile potionTile = GetRandomObstacle();
			
			// Muestro el focus.
			m_pFocus.gameObject.SetActive(true);
			Vector3 vecSelectedPos = potionTile.transform.position;
			vecSelectedPos.z = m_pFocus.transform.position.z; // no modificar el z del focus.
			m_pFocus.transform.position = vecSelectedPos;
		}

		/// <summary>
		/// Scans the board line by line, column by column, and returns the first non-null tile that
		/// is not movable, so the pick is always the first obstacle in scan order; logs an error
		/// and returns null when no tile qualifies.
		/// </summary>
		public PotionTile GetRandomObstacle()
		{
			PotionTile[,] lArr = GameBoard.Instance.LogicalTilesPosition;

			for (int lin = 0; lin < GameBoard.Instance.NumberOfLines; lin++)
			{
				for (int col = 0; col < GameBoard.Instance.NumberOfColumns; col++)
				{
					PotionTile potionTile = lArr[lin,col];
					if (potionTile != null && !potionTile.IsMovable())
					{
						return potionTile;
					}
				}
			}

			Debug.LogError("There's no obstacle here!");
			return null;
		}
	}
}
