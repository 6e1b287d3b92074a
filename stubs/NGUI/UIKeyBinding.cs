// Stand-in for NGUI's UIKeyBinding (outside library, not available here): clicks its object (the OnClick message)
// when its key goes down, if MayProcessInput allows.
using UnityEngine;

public class UIKeyBinding : MonoBehaviour
{
    public KeyCode keyCode = KeyCode.None;

    protected virtual bool MayProcessInput()
    {
        return keyCode != KeyCode.None && enabled && gameObject.activeInHierarchy;
    }

    protected virtual void Update()
    {
        if (keyCode != KeyCode.None && Input.GetKeyDown(keyCode) && MayProcessInput())
        {
            SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }
}
