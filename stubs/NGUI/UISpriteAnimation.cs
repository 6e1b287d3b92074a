// Stand-in for NGUI's UISpriteAnimation (outside library, not available here): steps the sprite on its object through
// its frames' sprite names at framesPerSecond (NGUI takes the names from the atlas; here the object keeps them).
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] protected int mFPS = 30;
    [SerializeField] protected bool mLoop = true;
    [SerializeField] protected List<string> mSpriteNames = new List<string>();

    protected UISprite mSprite;
    protected float mDelta = 0f;
    protected int mIndex = 0;

    public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

    public UISprite GetSprite()
    {
        if (mSprite == null) mSprite = GetComponent<UISprite>();
        return mSprite;
    }

    /// <summary>Shows the given frame (clamped to the frames there are).</summary>
    public void SetFrame(int iFrame)
    {
        if (mSpriteNames.Count == 0) return;
        mIndex = Mathf.Clamp(iFrame, 0, mSpriteNames.Count - 1);
        mDelta = 0f;
        UISprite pSprite = GetSprite();
        if (pSprite != null) pSprite.spriteName = mSpriteNames[mIndex];
    }

    void Update()
    {
        if (mSpriteNames.Count < 2 || mFPS <= 0) return;
        mDelta += Time.unscaledDeltaTime;
        float fRate = 1f / mFPS;
        while (mDelta >= fRate)
        {
            mDelta -= fRate;
            if (mIndex + 1 >= mSpriteNames.Count && !mLoop)
            {
                enabled = false;
                return;
            }
            SetFrame((mIndex + 1) % mSpriteNames.Count);
        }
    }
}
