// Stand-in for the engine's Animator (engine not available here): keeps the parameters it is given; with no controller
// assets here, no state machine runs and no clip plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { m_Parameters[name] = true; }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }

        public bool GetBool(string name)
        {
            object value;
            return m_Parameters.TryGetValue(name, out value) && value is bool && (bool)value;
        }

        // The clips playing on a layer: none without a controller.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }
    }
}
