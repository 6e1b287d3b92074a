/*
 * Gives potions the FIXED status through the shared spawn-or-transform helper, passing 0.5 and
 * false.
 */
using System.Collections;


namespace Pooks
{
	public class FixedPotionPowerup : PowerupPotionSpawner 
	{
        protected override IEnumerator SpawnCustomPotions()
        {
            yield return TryToSpawnOrTransform(PotionTile.Status.FIXED, 0.5f, false);
        }
    }
}
