// Stand-in for the engine's Screen and SleepTimeout (engine not available here): the size of a screen that does not exist,
// a phone held upright.
namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
