using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// NGUI helpers of the framework.
    /// </summary>
    public static class RenrenorNGUITools
    {
        /// <summary>
        /// Moves tChild under tParent keeping its local position, rotation and scale, and tells
        /// its widgets that their parent changed.
        /// </summary>
        public static void Reparent(Transform tParent, Transform tChild)
        {
            tChild.SetParent(tParent, false);
            NGUITools.MarkParentAsChanged(tChild.gameObject);
        }

        /// <summary>
        /// Plays every UIPlayTween under pRoot, forward to show and in reverse to hide, and returns
        /// the ones played. With iTweenGroup only the players of that tween group play.
        /// </summary>
        public static UIPlayTween[] PlayTweenAll(bool bShow, GameObject pRoot, int? iTweenGroup)
        {
            UIPlayTween[] vAll = pRoot.GetComponentsInChildren<UIPlayTween>();
            List<UIPlayTween> lPlayed = new List<UIPlayTween>(vAll.Length);
            for (int i = 0; i < vAll.Length; i++)
            {
                if (!iTweenGroup.HasValue || vAll[i].tweenGroup == iTweenGroup.Value)
                {
                    vAll[i].Play(bShow);
                    lPlayed.Add(vAll[i]);
                }
            }
            return lPlayed.ToArray();
        }

        /// <summary>
        /// The panel that has the user's attention: the topmost open popup, else the current
        /// window.
        /// </summary>
        public static UIRenrenorPanel GetCurrentPanel()
        {
            if (UIPopupManager.HasInstance())
            {
                UIPopup pPopup = UIPopupManager.GetInstance().GetCurrentPopup();
                if (pPopup != null)
                {
                    return pPopup;
                }
            }
            return UIWindowManager.GetCurrentWindow();
        }
    }
}
