// Stand-in for NGUI's UIRect (outside library, not available here): the shared base of widgets and panels. It keeps
// the cached transform and game object, an alpha, and the colour access (Color, SetColorAlpha) of the maker's IColorable.
using Solmevio.NGUI;
using UnityEngine;

public abstract class UIRect : MonoBehaviour, IColorable
{
    Transform mTrans;
    GameObject mGo;

    public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
    public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

    public abstract float alpha { get; set; }

    public abstract Color Color { get; set; }

    public void SetColorAlpha(float a)
    {
        alpha = a;
    }

    protected void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    public void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }
}
