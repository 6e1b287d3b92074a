// Stand-in for Unity UI's Text (UI library not available here): keeps its text; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
