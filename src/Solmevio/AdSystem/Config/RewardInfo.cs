using UnityEngine;

namespace Solmevio.AdSystem.Config
{
    /// <summary>
    /// An AdEvent counts as rewarded only when its Reward is non-null, whatever Value holds.
    /// </summary>
    public class RewardInfo
    {
        public RewardInfo()
        {
        }
        /// <summary>
        /// Gets the name of the Reward.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets the reward value.
        /// </summary>
        public int Value { get; set; }
    }
}
