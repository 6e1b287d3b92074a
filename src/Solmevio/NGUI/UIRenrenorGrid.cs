/*
 * Extends the NGUI grid with a typed child lookup and a call that destroys every child of its
 * transform.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
    public class UIRenrenorGrid : UIGrid
    {
        [HideInInspector][SerializeField] protected GameObject m_pSample;
        [SerializeField][HideInInspector] protected int m_iSampleAmount = 0;

        /// <summary>
        /// Returns null for a negative index, as it does for a missing child or
        /// component.
        /// </summary>
        public T GetChild<T>(int iIndex) where T : Component
        {
            // For a Component type, default(T) is null, so every failed lookup returns null.
            var pItem = default(T);

            if (iIndex >= 0)
            {
                var pChild = this.GetChild(iIndex);
                if (pChild != null)
                {
                    pItem = pChild.GetComponent<T>();
                }
            }

            return pItem;
        }

        public void ClearChildrens()
        {
            Transform pTransform = transform;
            int iCount = pTransform.childCount;
            for (int i = 0; i < iCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount and the child
                // indices stay valid for the whole loop.
                UnityEngine.Object.Destroy(pTransform.GetChild(i).gameObject);
            }
        }
    }
}
