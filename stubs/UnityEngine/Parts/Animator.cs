// Stand-in for the engine's Animator (engine not available here): keeps the parameters it is given; with no controller
// assets here, no state machine runs and no clip plays. What a trigger's clip would send (its animation events) can be
// declared by whoever builds the object (stand-in only: AddTriggerEvent), and is then sent to the object in time.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        List<KeyValuePair<string, AnimationEvent>> m_TriggerEvents = new List<KeyValuePair<string, AnimationEvent>>();
        readonly List<KeyValuePair<float, AnimationEvent>> m_Pending = new List<KeyValuePair<float, AnimationEvent>>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            m_Parameters[name] = true;
            foreach (KeyValuePair<string, AnimationEvent> pair in m_TriggerEvents)
                if (pair.Key == name) m_Pending.Add(new KeyValuePair<float, AnimationEvent>(Time.time + pair.Value.time, pair.Value));
            if (m_Pending.Count > 0 && GetComponent<AnimationClock>() == null) gameObject.AddComponent<AnimationClock>();
        }

        // Stand-in only: the clip that the trigger starts sends this message (with its parameter) after the given seconds.
        public void AddTriggerEvent(string trigger, float seconds, string functionName, string stringParameter = null)
        {
            AnimationEvent evt = new AnimationEvent { time = seconds, functionName = functionName, stringParameter = stringParameter };
            m_TriggerEvents.Add(new KeyValuePair<string, AnimationEvent>(trigger, evt));
        }

        internal void Advance()
        {
            foreach (KeyValuePair<float, AnimationEvent> pair in m_Pending.ToArray())
            {
                if (Time.time < pair.Key) continue;
                m_Pending.Remove(pair);
                if (isActiveAndEnabled) gameObject.SendMessage(pair.Value.functionName, pair.Value.stringParameter, pair.Value.messageOptions);
            }
        }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }

        // The clips playing on a layer: none without a controller.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }
    }
}
