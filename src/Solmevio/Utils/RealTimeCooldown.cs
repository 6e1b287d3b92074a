namespace Solmevio.Utils
{
    /// <summary>
    /// Counts real time, unaffected by Time.timeScale.
    /// </summary>
    public class RealTimeCooldown : RenrenorCooldownBase
    {
        public RealTimeCooldown(float fCooldown) : base(fCooldown) { }

        protected override double GetTime()
        {
            return UnityEngine.Time.realtimeSinceStartup;
        }
    }
}
