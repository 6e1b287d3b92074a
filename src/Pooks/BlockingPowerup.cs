/*
 * Switches blocking mode through PowerupsManager and is usable only when the base check passes and
 * blocking mode is not already on.
 */
using Solmevio.Trigger;


namespace Pooks
{
	public class BlockingPowerup : PowerupWithLifetime 
	{
		protected override void EnablePowerupMode(bool bValue)
		{
			PowerupsManager.Instance.EnableBlockingMode(bValue);
		}

		public override bool CanUse()
		{
			return base.CanUse() && !PowerupsManager.Instance.bBlockingPowerupEnabled;
		}
	}
}
