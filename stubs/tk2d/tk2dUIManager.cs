// Stand-in for tk2d's tk2dUIManager (2D Toolkit, outside library, not available here): the one manager of tk2d's UI
// input, holding the camera that input goes through.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
    static tk2dUIManager instance;

    public static tk2dUIManager Instance { get { return instance; } }

    [SerializeField] Camera uiCamera;

    public Camera UICamera { get { return uiCamera; } set { uiCamera = value; } }

    void Awake()
    {
        if (instance == null) instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
