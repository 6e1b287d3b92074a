/*
 * Spawns m_iPotionCount random tiles in one board call. If nothing spawns, the powerup is canceled
 * and its stored quantity goes up by one. It then waits half a second.
 */
using System.Collections;

using UnityEngine;


namespace Pooks
{
	public class SpawnPotionPowerup : PowerupPotionSpawner 
	{
        protected override IEnumerator SpawnCustomPotions()
        {
            PotionTile p = m_pGameboard.SpawnRandomTile(m_iPotionCount);
            
            if (p == null)
            {
                Canceled = true;
                ++Quantity.Value; 
            }

			yield return new WaitForSeconds(0.5f);
		}
	}
}
