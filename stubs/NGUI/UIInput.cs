// Stand-in for NGUI's UIInput (outside library, not available here): a text input field. The game only derives a
// component type from it (UIInputSaved) and reads nothing of it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
}
