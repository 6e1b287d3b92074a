// Stand-in for the engine's legacy Animation, AnimationState, AnimationClip and AnimationEvent (engine not available here):
// clips carry no curves (art is blank), but their states keep time, speed and play/stop as the engine's do, advanced by
// Time.time, and a clip's events (declared by whoever builds the clip, as the clip asset would hold them) are sent to the
// object when the playing state passes their time, forwards or backwards.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A message a clip sends to its object when its time is passed.
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        // No curves here: the length is set by whoever builds the clip.
        public float length { get; set; }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); }
        }

        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }

        // Poses the object at a time of the clip; a clip without curves moves nothing.
        public void SampleAnimation(GameObject go, float time)
        {
        }

        // Sends the events that a state passes from one time to the next (the time it starts from excluded).
        internal void SendEvents(GameObject target, float from, float to)
        {
            foreach (AnimationEvent e in m_Events.ToArray())
            {
                bool passed = from <= to ? e.time > from && e.time <= to : e.time < from && e.time >= to;
                if (passed && target != null) target.SendMessage(e.functionName, e.stringParameter, e.messageOptions);
            }
        }
    }

    // Moves the animation parts of its object on every frame, so that their events come in time (no such part in the engine).
    internal sealed class AnimationClock : MonoBehaviour
    {
        void Update()
        {
            Animation pAnimation = GetComponent<Animation>();
            if (pAnimation != null) pAnimation.Advance();
            Animator pAnimator = GetComponent<Animator>();
            if (pAnimator != null) pAnimator.Advance();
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
        // Counts the plays, so that a state played again by one of its events is not stopped.
        internal int m_iPlays;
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
            pState.m_iPlays++;
            if (pState.clip != null && pState.clip.events.Length > 0 && GetComponent<AnimationClock>() == null)
                gameObject.AddComponent<AnimationClock>();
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
        internal void Advance()
        {
            float fNow = Time.time;
            float fDelta = fNow - m_fLastTime;
            m_fLastTime = fNow;
            if (fDelta <= 0f) return;
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.enabled) continue;
                float fFrom = s.time;
                s.time += fDelta * s.speed;
                bool bEnded = (s.speed >= 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f);
                int iPlays = s.m_iPlays;
                if (s.clip != null) s.clip.SendEvents(gameObject, fFrom, Mathf.Clamp(s.time, 0f, s.length));
                // An event may have played this state again.
                if (bEnded && s.m_iPlays == iPlays)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }
    }
}
