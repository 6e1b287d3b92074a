using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Tab button that drops hover, label styling and enable/disable handling, leaving styling to
    /// UIRenrenorTabManager.
    /// </summary>
    public class UIRenrenorTab : UIRenrenorButton
    {
        [SerializeField]
        private int m_iIndex;

        public int GetIndex()
        {
            return m_iIndex;
        }

        protected override void OnHover(bool isOver)
        {
        }

        protected override void ApplyStyleStateToLabel(State eState)
        {
        }

        protected override void OnDisable()
        {
        }

        protected override void OnEnable()
        {
        }

    }

}
