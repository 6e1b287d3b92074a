// Stand-in for the engine's Animator (engine not available here): keeps the parameters it is given; with no controller
// assets here, no state machine runs and no clip plays. What a trigger's clip would send (its animation events) can be
// declared by whoever builds the object (stand-in only: AddTriggerEvent), and is then sent to the object in time; so can
// the scale that the clip brings the object to (AddTriggerScale), reached over the clip's time.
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
        readonly List<KeyValuePair<string, KeyValuePair<float, Vector3>>> m_TriggerScales = new List<KeyValuePair<string, KeyValuePair<float, Vector3>>>();
        Vector3 m_vScaleFrom;
        KeyValuePair<float, Vector3> m_pScaleTo;
        float m_fScaleStart = -1f;

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            m_Parameters[name] = true;
            foreach (KeyValuePair<string, AnimationEvent> pair in m_TriggerEvents)
                if (pair.Key == name) m_Pending.Add(new KeyValuePair<float, AnimationEvent>(Time.time + pair.Value.time, pair.Value));
            foreach (KeyValuePair<string, KeyValuePair<float, Vector3>> pair in m_TriggerScales)
            {
                if (pair.Key != name) continue;
                m_vScaleFrom = transform.localScale;
                m_pScaleTo = pair.Value;
                m_fScaleStart = Time.time;
            }
            if ((m_Pending.Count > 0 || m_fScaleStart >= 0f) && GetComponent<AnimationClock>() == null) gameObject.AddComponent<AnimationClock>();
        }

        // Stand-in only: the clip that the trigger starts brings the object's local scale to this one over the given seconds.
        public void AddTriggerScale(string trigger, float seconds, Vector3 scale)
        {
            m_TriggerScales.Add(new KeyValuePair<string, KeyValuePair<float, Vector3>>(trigger, new KeyValuePair<float, Vector3>(seconds, scale)));
        }

        // Stand-in only: the clip that the trigger starts sends this message (with its parameter) after the given seconds.
        public void AddTriggerEvent(string trigger, float seconds, string functionName, string stringParameter = null)
        {
            AnimationEvent evt = new AnimationEvent { time = seconds, functionName = functionName, stringParameter = stringParameter };
            m_TriggerEvents.Add(new KeyValuePair<string, AnimationEvent>(trigger, evt));
        }

        internal void Advance()
        {
            if (m_fScaleStart >= 0f)
            {
                float fDone = m_pScaleTo.Key <= 0f ? 1f : Mathf.Clamp01((Time.time - m_fScaleStart) * speed / m_pScaleTo.Key);
                transform.localScale = Vector3.Lerp(m_vScaleFrom, m_pScaleTo.Value, fDone);
                if (fDone >= 1f) m_fScaleStart = -1f;
            }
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
