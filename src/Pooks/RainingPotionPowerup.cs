/*
 * Toggles the board's raining-potion mode and the same looping casting sound used for level-up.
 */
namespace Pooks
{
	public class RainingPotionPowerup : PowerupWithLifetime
	{
		protected override void EnablePowerupMode(bool bValue)
		{
			m_pGameboard.EnableRainingPotionMode(bValue);
			
			SoundManager.PlayCastingLevelupLoop(bValue);
		}
	}
}
