using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Shows its targets while this component is enabled and hides them while it is disabled.
    /// A removed target is left as it is.
    /// </summary>
    public class UIForFeature : MonoBehaviour
    {
        [SerializeField]
        protected List<GameObject> m_lTargets = new List<GameObject>();

        protected void OnEnable()
        {
            SetTargetsActive(true);
        }

        protected void OnDisable()
        {
            SetTargetsActive(false);
        }

        public void RemoveTarget(GameObject pTarget)
        {
            m_lTargets.Remove(pTarget);
        }

        protected void SetTargetsActive(bool bActive)
        {
            for (int i = 0; i < m_lTargets.Count; i++)
            {
                if (m_lTargets[i] != null)
                {
                    m_lTargets[i].SetActive(bActive);
                }
            }
        }
    }
}
