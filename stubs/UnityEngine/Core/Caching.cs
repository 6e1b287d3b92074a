// Stand-in for the engine's Caching (engine not available here): the downloaded asset bundle cache, which holds nothing here.
namespace UnityEngine
{
    public static class Caching
    {
        public static long spaceOccupied { get { return 0L; } }

        public static bool CleanCache() { return true; }
    }
}
