// Stand-in for Unity UI's Selectable, Button and Scrollbar (UI library not available here): controls that keep their state; nothing is drawn.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
    }

    public class Scrollbar : Selectable
    {
        float m_fValue;

        // 0 to 1: the position of the handle.
        public float value
        {
            get { return m_fValue; }
            set { m_fValue = Mathf.Clamp01(value); }
        }
    }
}
