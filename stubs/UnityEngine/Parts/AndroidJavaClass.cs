// Stand-in for the engine's AndroidJavaClass (no Android runtime here): names a Java class that is never reached.
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
