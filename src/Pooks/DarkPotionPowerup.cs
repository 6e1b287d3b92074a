/*
 * Gives potions the DARK status through the shared spawn-or-transform helper, passing 0.5 and
 * true.
 */
using System.Collections;
using UnityEngine;


namespace Pooks
{
	public class DarkPotionPowerup : PowerupPotionSpawner 
	{
        protected override IEnumerator SpawnCustomPotions()
        {
            yield return TryToSpawnOrTransform(PotionTile.Status.DARK, 0.5f, true);
		}
    }
}
