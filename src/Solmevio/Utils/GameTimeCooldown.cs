namespace Solmevio.Utils
{
    /// <summary>
    /// Counts game time, so it stops while the game is paused.
    /// </summary>
    public class GameTimeCooldown : RenrenorCooldownBase
    {
        public GameTimeCooldown(float fCooldown) : base(fCooldown) { }

        protected override double GetTime()
        {
            return UnityEngine.Time.time;
        }
    }
}
