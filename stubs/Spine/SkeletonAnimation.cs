// Stand-in for the Spine runtime's SkeletonAnimation (outside animation library, not available here): holds its skeleton and animation state; plays nothing.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        private Skeleton m_skeleton;
        private AnimationState m_state;

        public Skeleton skeleton
        {
            get { return m_skeleton ?? (m_skeleton = new Skeleton()); }
        }

        public AnimationState state
        {
            get { return m_state ?? (m_state = new AnimationState()); }
        }
    }
}
