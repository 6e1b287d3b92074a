using System.Collections.Generic;
using Solmevio.Patterns;

namespace Solmevio.SegmentSystem
{
    /// <summary>
    /// The segment tags of the current player, as set by the game's segment system.
    /// </summary>
    public class Segmenting : SingletonClass<Segmenting>
    {
        protected List<string> m_lTags = new List<string>();

        /// <summary>
        /// Replaces the player's tags.
        /// </summary>
        public void SetTags(string[] vTags)
        {
            m_lTags = vTags != null ? new List<string>(vTags) : new List<string>();
        }

        public string[] GetTags()
        {
            return m_lTags.ToArray();
        }

        public static bool HasTag(string sTag)
        {
            return GetInstance().m_lTags.Contains(sTag);
        }
    }
}
