// Stand-in for Unity UI's ScrollRect (UI library not available here): a scroll view that keeps its content and scrollbar.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
    }
}
