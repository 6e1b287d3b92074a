// Stand-in for the engine's ParticleSystem (engine not available here): plays and stops over time like the engine's
// (a looping system until stopped, otherwise for its duration); no particles are made.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled
            {
                get { return m_System.m_bEmitting; }
                set { m_System.m_bEmitting = value; }
            }
        }

        bool m_bEmitting = true;
        bool m_bPlaying;
        float m_fStartTime;

        public float duration = 5f;
        public bool loop = true;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying
        {
            get
            {
                if (m_bPlaying && !loop && Time.time - m_fStartTime >= duration) m_bPlaying = false;
                return m_bPlaying;
            }
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.isPlaying) continue;
                ps.m_bPlaying = true;
                ps.m_fStartTime = Time.time;
            }
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.m_bPlaying = false;
        }

        // No particles outlive the system here, so it is alive while it plays.
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (ps.isPlaying) return true;
            return false;
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
        }
    }
}
