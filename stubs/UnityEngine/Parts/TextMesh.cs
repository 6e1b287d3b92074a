// Stand-in for the engine's TextMesh, GUIText and TextAnchor (engine not available here): text components that keep their text; nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    public sealed class GUIText : Behaviour
    {
        public string text { get; set; }
    }
}
