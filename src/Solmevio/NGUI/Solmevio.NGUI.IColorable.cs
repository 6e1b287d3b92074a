/*
 * Settable Color plus SetColorAlpha, which takes a float alpha.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
    public interface IColorable
    {
        Color Color
        {
            get;
            set;
        }

        void SetColorAlpha(float a);
    }
}
