// Stand-in for NGUI's UITexture (outside library, not available here): a widget showing a texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
    }
}
