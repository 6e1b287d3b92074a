/*
 * Toggles the board's level-up mode and starts or stops the matching looping casting sound.
 */
using Solmevio.Trigger;


namespace Pooks
{
	public class LevelUpPowerup : PowerupWithLifetime 
	{
		protected override void EnablePowerupMode(bool bValue)
		{
			m_pGameboard.EnableLevelUpMode(bValue);
			
            SoundManager.PlayCastingLevelupLoop(bValue);
		}
	}
}
