// Stand-in for ClockStone Audio Toolkit's AudioObject (outside audio library, not available here): one sound that "plays" silently for a short fixed time (music: until stopped), then removes its object.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    private const float SoundLength = 1f;

    private float m_delay;
    private float m_left;
    private bool m_untilStopped;

    internal string audioID;

    public float volumeItem { get; private set; }
    public float volume { get; set; }
    public float pitch { get; set; }

    /// <summary>
    /// Set while the sound plays, null once it has stopped.
    /// </summary>
    public AudioSubItem subItem { get; private set; }

    internal void Begin(string id, float itemVolume, float delay, bool untilStopped)
    {
        audioID = id;
        volumeItem = itemVolume;
        volume = itemVolume;
        pitch = 1f;
        subItem = new AudioSubItem();
        m_delay = delay;
        m_left = SoundLength;
        m_untilStopped = untilStopped;
    }

    public void Stop()
    {
        Stop(0f);
    }

    internal void Stop(float fadeOutLength)
    {
        if (fadeOutLength > 0f && subItem != null)
        {
            m_left = m_untilStopped ? fadeOutLength : Mathf.Min(m_left, fadeOutLength);
            m_untilStopped = false;
            return;
        }
        subItem = null;
        AudioController.Forget(this);
        Destroy(gameObject);
    }

    // Sound time runs in real time, as the engine's audio does while the game is paused.
    private void Update()
    {
        float deltaTime = Time.unscaledDeltaTime;
        if (m_delay > 0f)
        {
            m_delay -= deltaTime;
            return;
        }
        if (!m_untilStopped)
        {
            m_left -= deltaTime;
            if (m_left <= 0f)
            {
                Stop();
            }
        }
    }

    private void OnDestroy()
    {
        AudioController.Forget(this);
    }
}

// The clip variant a sound plays; only its presence is kept here.
public class AudioSubItem
{
}
