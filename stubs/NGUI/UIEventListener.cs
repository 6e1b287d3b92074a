// Stand-in for NGUI's UIEventListener (outside library, not available here): hands the click its object gets (the
// OnClick message) to a delegate.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }
}
