namespace Solmevio.Utils
{
    /// <summary>
    /// Counts the time of the game server (RenrenorTimerUtility), the clock both players of a
    /// network match share.
    /// </summary>
    public class NetworkTimeCooldown : RenrenorCooldownBase
    {
        public NetworkTimeCooldown(float fCooldown) : base(fCooldown) { }

        protected override double GetTime()
        {
            return RenrenorTimerUtility.GetServerTime() / (double)System.TimeSpan.TicksPerSecond;
        }
    }
}
