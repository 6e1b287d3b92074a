// Stand-in for the engine's legacy Animation, AnimationState and AnimationClip (engine not available here): clips carry no
// curves (art is blank), but their states keep time, speed and play/stop as the engine's do, advanced by Time.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        // No curves here: the length is set by whoever builds the clip.
        public float length { get; set; }

        // Poses the object at a time of the clip; a clip without curves moves nothing.
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    [Serializable]
    public sealed class AnimationState
    {
        public AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            speed = 1f;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; private set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour
    {
        List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;
        float m_fLastTime;

        // The default clip, played by Play().
        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && this[value.name] == null) AddClip(value, value.name);
            }
        }

        public AnimationState this[string name]
        {
            get { return m_States.Find(s => s.name == name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(clip, newName));
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState pState = this[name];
            return pState != null ? pState.clip : null;
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return m_States.Exists(s => s.enabled);
            }
        }

        public bool Play()
        {
            return m_Clip != null && Play(m_Clip.name);
        }

        // Plays the state from its current time (set normalizedTime first to start elsewhere) and stops the others.
        public bool Play(string animation)
        {
            Advance();
            AnimationState pState = this[animation];
            if (pState == null) return false;
            foreach (AnimationState s in m_States)
            {
                if (s != pState && s.enabled) { s.enabled = false; s.time = 0f; }
            }
            pState.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        // Moves the playing states on by the time passed since the last look; a state that runs off its end
        // (or its start, when played backwards) stops and rewinds.
        void Advance()
        {
            float fNow = Time.time;
            float fDelta = fNow - m_fLastTime;
            m_fLastTime = fNow;
            if (fDelta <= 0f) return;
            foreach (AnimationState s in m_States)
            {
                if (!s.enabled) continue;
                s.time += fDelta * s.speed;
                if ((s.speed >= 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f))
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }
    }
}
