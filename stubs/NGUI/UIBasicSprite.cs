// Stand-in for NGUI's UIBasicSprite (outside library, not available here): the base of the sprite widgets, with the
// way the sprite fills its rectangle.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    [SerializeField] protected Type mType = Type.Simple;

    public virtual Type type
    {
        get { return mType; }
        set { if (mType != value) { mType = value; MarkAsChanged(); } }
    }
}
