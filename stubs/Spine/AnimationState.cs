// Stand-in for the Spine runtime's AnimationState (outside animation library, not available here): which animation each track has and which are queued after it; plays nothing.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        private readonly Dictionary<int, List<TrackEntry>> m_tracks = new Dictionary<int, List<TrackEntry>>();

        /// <summary>
        /// Makes the animation the track's current one and drops what was queued.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            List<TrackEntry> entries = Track(trackIndex);
            entries.Clear();
            TrackEntry entry = new TrackEntry(animationName, loop, 0f);
            entries.Add(entry);
            return entry;
        }

        /// <summary>
        /// Queues the animation after the track's current and queued ones, delay seconds after the previous starts.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(animationName, loop, delay);
            Track(trackIndex).Add(entry);
            return entry;
        }

        private List<TrackEntry> Track(int trackIndex)
        {
            List<TrackEntry> entries;
            if (!m_tracks.TryGetValue(trackIndex, out entries))
            {
                entries = new List<TrackEntry>();
                m_tracks.Add(trackIndex, entries);
            }
            return entries;
        }
    }

    // One animation set or queued on a track.
    public class TrackEntry
    {
        public TrackEntry(string animationName, bool loop, float delay)
        {
            AnimationName = animationName;
            Loop = loop;
            Delay = delay;
        }

        public string AnimationName { get; private set; }
        public bool Loop { get; private set; }
        public float Delay { get; private set; }
    }
}
