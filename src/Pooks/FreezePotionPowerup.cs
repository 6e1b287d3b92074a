/*
 * Gives potions the FROZEN status through the shared spawn-or-transform helper, passing zero and
 * false.
 */
using System.Collections;


namespace Pooks
{
    public class FreezePotionPowerup : PowerupPotionSpawner 
	{
		protected override IEnumerator SpawnCustomPotions()
		{
            yield return TryToSpawnOrTransform(PotionTile.Status.FROZEN, 0f, false);
		}
    }
}
