// Stand-in for ClockStone Audio Toolkit's AudioController (outside audio library, not available here): plays nothing, but knows which sounds and which music are playing.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    private static AudioController s_instance;
    private static readonly Dictionary<string, AudioCategory> s_categories = new Dictionary<string, AudioCategory>();
    private static readonly List<AudioObject> s_playing = new List<AudioObject>();
    private static AudioObject s_music;

    private bool m_disableAudio;

    /// <summary>
    /// The controller in the scene; one is made (and kept across scenes) when there is none.
    /// </summary>
    public static AudioController Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject holder = new GameObject("AudioController");
                DontDestroyOnLoad(holder);
                s_instance = holder.AddComponent<AudioController>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// While true nothing new plays; setting it stops what is playing.
    /// </summary>
    public bool DisableAudio
    {
        get { return m_disableAudio; }
        set
        {
            m_disableAudio = value;
            if (value)
            {
                StopAll();
            }
        }
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    public static AudioObject Play(string audioID)
    {
        return Play(audioID, 1f, 0f, 0f);
    }

    /// <summary>
    /// Plays the sound on an object under parent, so it goes when parent goes.
    /// </summary>
    public static AudioObject Play(string audioID, Transform parent)
    {
        AudioObject sound = Play(audioID);
        if (sound != null)
        {
            sound.transform.SetParent(parent, false);
        }
        return sound;
    }

    /// <summary>
    /// Plays the sound after delay seconds; startTime is where in the clip it would begin.
    /// </summary>
    public static AudioObject Play(string audioID, float volume, float delay, float startTime)
    {
        return Create(audioID, volume, delay, false);
    }

    /// <summary>
    /// Replaces the music with this track, which plays until it is stopped.
    /// </summary>
    public static AudioObject PlayMusic(string audioID)
    {
        StopMusic();
        s_music = Create(audioID, 1f, 0f, true);
        return s_music;
    }

    public static void StopMusic()
    {
        if (s_music != null)
        {
            s_music.Stop();
        }
        s_music = null;
    }

    public static AudioObject GetCurrentMusic()
    {
        return s_music;
    }

    public static bool IsPlaying(string audioID)
    {
        return s_playing.Exists(sound => sound.audioID == audioID);
    }

    public static void Stop(string audioID)
    {
        Stop(audioID, 0f);
    }

    /// <summary>
    /// Stops every sound with this ID, after fadeOutLength seconds when it is above 0.
    /// </summary>
    public static void Stop(string audioID, float fadeOutLength)
    {
        foreach (AudioObject sound in s_playing.ToArray())
        {
            if (sound.audioID == audioID)
            {
                sound.Stop(fadeOutLength);
            }
        }
    }

    public static void StopAll()
    {
        foreach (AudioObject sound in s_playing.ToArray())
        {
            sound.Stop();
        }
    }

    /// <summary>
    /// The category with this name, made at full volume the first time it is asked for.
    /// </summary>
    public static AudioCategory GetCategory(string name)
    {
        AudioCategory category;
        if (!s_categories.TryGetValue(name, out category))
        {
            category = new AudioCategory();
            s_categories.Add(name, category);
        }
        return category;
    }

    private static AudioObject Create(string audioID, float volume, float delay, bool music)
    {
        if (Instance.DisableAudio || string.IsNullOrEmpty(audioID))
        {
            return null;
        }
        GameObject holder = new GameObject("AudioObject " + audioID);
        holder.transform.SetParent(Instance.transform, false);
        AudioObject sound = holder.AddComponent<AudioObject>();
        sound.Begin(audioID, volume, delay, music);
        s_playing.Add(sound);
        return sound;
    }

    // Called by a sound when it stops or its object goes.
    internal static void Forget(AudioObject sound)
    {
        s_playing.Remove(sound);
        if (ReferenceEquals(s_music, sound))
        {
            s_music = null;
        }
    }
}

// A named group of sounds (such as "BGM" or "SFX") with its volume.
public class AudioCategory
{
    public float Volume = 1f;
}
