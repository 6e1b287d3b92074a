// Stand-in for NGUI's TypewriterEffect (outside library, not available here): once enabled, writes out the text of the
// label on its object a few characters a second; Finish shows it all at once.
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;

    UILabel mLabel;
    string mFullText = "";
    float mShown = 0f;
    bool mActive = false;
    bool mReset = true;

    /// <summary>Whether it is still writing.</summary>
    public bool isActive { get { return mActive; } }

    void OnEnable()
    {
        mReset = true;
        mActive = true;
    }

    void Update()
    {
        if (mReset)
        {
            mReset = false;
            mLabel = GetComponent<UILabel>();
            mFullText = mLabel != null ? mLabel.text : "";
            mShown = 0f;
            mActive = true;
        }
        if (!mActive || mLabel == null) return;

        mShown += Mathf.Max(1, charsPerSecond) * Time.unscaledDeltaTime;
        if (mShown >= mFullText.Length)
        {
            Finish();
            return;
        }
        mLabel.text = mFullText.Substring(0, (int)mShown);
    }

    public void Finish()
    {
        if (!mActive) return;
        mActive = false;
        if (!mReset && mLabel != null) mLabel.text = mFullText;
    }
}
