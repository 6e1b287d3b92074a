/*
 * Places up to m_iPotionCount valueless potion tiles on randomly chosen empty cells, one at a
 * time, growing each from zero to 0.8 scale before placing the next. With no empty cell at the
 * start, the powerup is marked Canceled. Either way it ends with a quarter-second pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Pooks
{
	public class BlockPowerup: PowerupPotionSpawner 
	{
        protected override IEnumerator SpawnCustomPotions()
        {
			List<Coordinate> lEmpty = m_pGameboard.GetAvailablePositions();
			
			if (lEmpty.Count > 0)
			{
				for (int i = 0; i < m_iPotionCount; ++i)
				{
					if (lEmpty.Count > 0)
					{
						int iCoordinateIdx = UnityEngine.Random.Range(0, lEmpty.Count);
						PotionTile pPotion = m_pGameboard.InstantiateTile(PotionValue.NON_VALUE, lEmpty[iCoordinateIdx]);
                        Vector3 vOriginalScale = Vector3.one * 0.8f;
                        pPotion.CachedTransform.localScale = Vector3.zero;
                        
                        m_pGameboard.SetOffensiveTilesChanged();
						// Removing the used cell keeps later picks distinct; once the list runs
						// dry, the remaining iterations place nothing.
						lEmpty.RemoveAt(iCoordinateIdx);

						yield return StartCoroutine(Auto.ScaleTo(pPotion.CachedTransform, vOriginalScale, 0.5f, EaseType.BackOut));
					}
				}
			}
			else 
			{
                Canceled = true;
			}
			
			yield return new WaitForSeconds(0.25f);
		}
	}
}
