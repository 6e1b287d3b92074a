using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Makes the frames, windows loaded from Resources/Frames/[class name], under the popup
    /// manager's UI root. A frame is made once and stays hidden until opened.
    /// </summary>
    public static class UIFrameManager
    {
        public const string FRAME_PATH = "Frames/";

        private static List<UIWindow> m_lFrames = new List<UIWindow>();

        public static void Preload<T>() where T : UIWindow
        {
            m_lFrames.RemoveAll(w => w == null);
            for (int i = 0; i < m_lFrames.Count; i++)
            {
                if (m_lFrames[i] is T)
                {
                    return;
                }
            }

            UIPopupManager pManager = UIPopupManager.GetInstance();
            Transform tParent = pManager != null ? pManager.transform : null;
            if (tParent == null)
            {
                tParent = new GameObject("UIFrames").transform;
            }

            T pFrame = UIPopupManager.LoadPanel<T>(FRAME_PATH, tParent);
            if (pFrame != null)
            {
                pFrame.gameObject.SetActive(false);
                m_lFrames.Add(pFrame);
            }
        }
    }
}
