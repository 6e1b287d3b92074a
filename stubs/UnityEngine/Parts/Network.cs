// Stand-in for the engine's legacy Network (engine not available here): the legacy network layer is never started here.
namespace UnityEngine
{
    public static class Network
    {
        public static bool isClient { get { return false; } }
    }
}
