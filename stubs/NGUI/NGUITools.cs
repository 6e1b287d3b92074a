// Stand-in for NGUI's NGUITools (outside library, not available here): the helpers the game calls, for making,
// finding, activating and destroying objects.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Makes a copy of the prefab under the parent, at its origin with no rotation and unit scale.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate<GameObject>(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        return comp;
    }

    /// <summary>Destroys the object; a game object is taken off its parent at once, so the parent no longer counts it.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    /// <summary>Tells the widgets under the object that their parents changed. NGUI has them find their panel again
    /// to be drawn in; nothing is drawn here, so they only mark themselves changed.</summary>
    public static void MarkParentAsChanged(GameObject go)
    {
        if (go == null) return;
        UIWidget[] vWidgets = go.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < vWidgets.Length; i++)
        {
            vWidgets[i].MarkAsChanged();
        }
    }

    /// <summary>The component of the object or of its nearest parent that has one.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }
}
