using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public abstract class AutoReferenceMonoBehaviour : MonoBehaviour, IAutoReference
{
    #region IAutoReference implementation

    GameObject IAutoReference.gameObject
    {
        get { return gameObject; }
    }

    // Have to do this bonehead move to match the member name interface.
    string IAutoReference.name
    {
        get { return name; }
    }

    #endregion

    public virtual void EditorOnScan()
    {
        // Override in implementation to utilize script code.
    }

    public virtual void EditorOnScanStart(bool bInverse)
    {
        // Override in implementation to utilize script code.
    }

    public virtual void EditorOnScan(bool bInverse)
    {
        // Override in implementation to utilize script code.
    }
}
