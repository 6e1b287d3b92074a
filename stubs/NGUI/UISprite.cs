// Stand-in for NGUI's UISprite (outside library, not available here): a widget showing a sprite of an atlas, named.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName;

    public string spriteName
    {
        get { return mSpriteName; }
        set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
    }
}
