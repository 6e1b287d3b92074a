// Stand-in for NGUI's UICamera (outside library, not available here): the camera NGUI takes input with. Whatever
// feeds the input sets hoveredObject to the object under the pointer; isOverUI tells whether that is an NGUI element.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();

    /// <summary>The object under the pointer, or null.</summary>
    public static GameObject hoveredObject;

    public static bool isOverUI
    {
        get { return hoveredObject != null && NGUITools.FindInParents<UIRect>(hoveredObject) != null; }
    }

    /// <summary>The camera of the first enabled UICamera.</summary>
    public static Camera mainCamera
    {
        get
        {
            for (int i = 0; i < list.Count; i++)
            {
                UICamera pCam = list[i];
                if (pCam != null && pCam.enabled && pCam.gameObject.activeInHierarchy) return pCam.GetComponent<Camera>();
            }
            return null;
        }
    }

    void Awake()
    {
        list.Add(this);
    }

    void OnDestroy()
    {
        list.Remove(this);
    }
}
