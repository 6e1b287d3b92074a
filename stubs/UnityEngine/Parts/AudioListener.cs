// Stand-in for the engine's AudioListener (engine not available here): keeps the master volume; no sound plays.
namespace UnityEngine
{
    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
