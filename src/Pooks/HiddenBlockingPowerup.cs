/*
 * Toggles blocking mode through PowerupsManager like the blocking powerup, refuses use while that
 * mode is on, and plays the hidden-block casting sound when switched on.
 */
using Solmevio.Trigger;


namespace Pooks
{
	public class HiddenBlockingPowerup : PowerupWithLifetime 
	{
		protected override void EnablePowerupMode(bool bValue)
		{
			PowerupsManager.Instance.EnableBlockingMode(bValue);
			
            if (bValue)
            {
                SoundManager.PlayCastingHiddenBlock();
            }
		}

		public override bool CanUse()
		{
			return base.CanUse() && !PowerupsManager.Instance.bBlockingPowerupEnabled;
		}
	}
}
