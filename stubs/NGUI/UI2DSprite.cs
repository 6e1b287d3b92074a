// Stand-in for NGUI's UI2DSprite (outside library, not available here): a widget showing an engine Sprite.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] Sprite mSprite;

    public Sprite sprite2D
    {
        get { return mSprite; }
        set { if (mSprite != value) { mSprite = value; MarkAsChanged(); } }
    }
}
