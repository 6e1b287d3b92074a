/*
 * Adds a call that stops a scroll view's ongoing drift by zeroing its momentum and move flag.
 */
using UnityEngine;


namespace Solmevio.NGUI
{
    public class UIRenrenorScrollView : UIScrollView
    {
        public void CancelMomentum()
        {
            mMomentum = Vector3.zero;
            mShouldMove = false;
        }
    }
}
