// Stand-in for the engine's RectTransform (engine not available here): the transform of a UI object; its layout members are not used here.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
    }
}
