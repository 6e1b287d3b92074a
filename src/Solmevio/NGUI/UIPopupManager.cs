using System.Collections.Generic;
using Solmevio.Patterns;
using Solmevio.Trigger;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Creates, stacks and queues the popups. A popup is made once from the prefab
    /// Resources/Popups/[class name] as a child of this manager, which sits under the UI root, and
    /// is reused afterwards. Open popups are stacked by panel depth, the latest on top; a modal one
    /// gets a shadow behind it. Queued popups are shown one at a time once no popup is open.
    /// </summary>
    public class UIPopupManager : SingletonComponent<UIPopupManager>
    {
        public delegate void DelegateCommand();

        public const string POPUP_PATH = "Popups/";

        private const string INPUT_LOCK_KEY = "UIPopupManager.PopupAnimation";
        private const float SHADOW_FADE_IN_DURATION = .1f;
        private const int DEPTH_STEP = 10;

        [Tooltip("Pool of shadow sprites; without one, shadows are made and destroyed as needed")]
        [SerializeField]
        protected SpawnPool m_pBackgroundsPool;

        [Tooltip("Panel depth of the lowest open popup")]
        [SerializeField]
        protected int m_iBaseDepth = 100;

        // Every popup made, open or not.
        protected List<UIPopup> m_lPopups = new List<UIPopup>();
        // The open popups, the topmost last.
        protected List<UIPopup> m_lOpenPopups = new List<UIPopup>();
        // Waiting popups, highest priority first.
        protected List<PopupQueueItem> m_lQueue = new List<PopupQueueItem>();

        public override void Awake()
        {
            base.Awake();

            // A modal popup gets its shadow as it wakes, before it wires the shadow's input.
            RenrenorTriggerManager.AddEvent(NGUI_EVENT.OnPanelOnWake, OnPanelOnWake);
        }

        protected void OnDestroy()
        {
            RenrenorTriggerManager.RemoveEvent(this);
        }

        #region Static Access
        /// <summary>
        /// The popup of type T, made from its prefab when there is none yet and bCreate is set.
        /// </summary>
        public static T GetPopup<T>(bool bCreate = true) where T : UIPopup
        {
            UIPopupManager pManager = GetInstance();
            if (pManager == null && bCreate)
            {
                pManager = new GameObject("UIPopupManager").AddComponent<UIPopupManager>();
            }

            if (pManager == null)
            {
                return null;
            }

            T pPopup = pManager.FindPopup<T>();
            if (pPopup == null && bCreate)
            {
                pPopup = LoadPanel<T>(POPUP_PATH, pManager.transform);
                if (pPopup != null)
                {
                    pManager.m_lPopups.Add(pPopup);
                }
            }

            return pPopup;
        }

        public static T OpenPopup<T>() where T : UIPopup
        {
            T pPopup = GetPopup<T>(true);
            if (pPopup != null)
            {
                pPopup.Open();
            }
            return pPopup;
        }

        /// <summary>
        /// Makes the popup ahead of time; it stays hidden until opened.
        /// </summary>
        public static void Preload<T>() where T : UIPopup
        {
            GetPopup<T>(true);
        }

        /// <summary>
        /// True from the moment the popup starts opening until it has finished closing.
        /// </summary>
        public static bool IsOpen<T>() where T : UIPopup
        {
            T pPopup = GetPopup<T>(false);
            return pPopup != null && (pPopup.IsOpen() || pPopup.IsAnimating());
        }

        /// <summary>
        /// Forgets the popup, and destroys it with bDestroy.
        /// </summary>
        public static void RemovePopup(UIPopup pPopup, bool bDestroy)
        {
            if (HasInstance())
            {
                UIPopupManager pManager = GetInstance();
                pManager.m_lPopups.Remove(pPopup);
                pManager.m_lOpenPopups.Remove(pPopup);
                pManager.m_lQueue.RemoveAll(pItem => pItem.m_pPopup == pPopup);
            }

            if (bDestroy && pPopup != null)
            {
                Destroy(pPopup.gameObject);
            }
        }

        /// <summary>
        /// Instantiates Resources/[sFolder][class name] under tParent and returns its T. A prefab
        /// whose root lacks the T gets one added.
        /// </summary>
        internal static T LoadPanel<T>(string sFolder, Transform tParent) where T : Component
        {
            string sPath = sFolder + typeof(T).Name;
            GameObject pPrefab = Resources.Load<GameObject>(sPath);
            if (pPrefab == null)
            {
                Debug.LogError("[UIPopupManager] No prefab at Resources/" + sPath);
                return null;
            }

            GameObject pObject = NGUITools.AddChild(tParent.gameObject, pPrefab);
            pObject.name = pPrefab.name;

            T pPanel = pObject.GetComponent<T>();
            if (pPanel == null)
            {
                pPanel = pObject.AddComponent<T>();
            }
            return pPanel;
        }
        #endregion

        #region Show and Close
        internal void ShowPopupMenu(UIPopup pPopup)
        {
            if (pPopup == null || pPopup.IsOpen())
            {
                return;
            }

            if (!m_lPopups.Contains(pPopup))
            {
                m_lPopups.Add(pPopup);
            }

            // Taken before Show, as the show animation may end and unlock within it.
            LockInput();
            m_lOpenPopups.Add(pPopup);
            UpdateDepths();

            if (!pPopup.Show())
            {
                m_lOpenPopups.Remove(pPopup);
                UnlockInput();
            }
        }

        internal bool ClosePopup(UIPopup pPopup)
        {
            if (pPopup == null || !pPopup.IsOpen())
            {
                return false;
            }

            // Out of the stack first, as an instant close sleeps, and lets the queue go on, within
            // Hide.
            m_lOpenPopups.Remove(pPopup);
            LockInput();
            pPopup.Hide();
            return true;
        }

        internal void BringToFront(UIPopup pPopup)
        {
            if (m_lOpenPopups.Remove(pPopup))
            {
                m_lOpenPopups.Add(pPopup);
                UpdateDepths();
            }
        }

        /// <summary>
        /// Called when a popup has finished closing; the next queued popup may then show.
        /// </summary>
        internal void OnPopupSleep()
        {
            if (IsFreePopup() && !IsAnyAnimating())
            {
                ShowNextQueued();
            }
        }

        public UIPopup GetCurrentPopup()
        {
            PruneDestroyed();
            return m_lOpenPopups.Count > 0 ? m_lOpenPopups[m_lOpenPopups.Count - 1] : null;
        }

        /// <summary>
        /// True when no popup is open.
        /// </summary>
        public bool IsFreePopup()
        {
            PruneDestroyed();
            return m_lOpenPopups.Count == 0;
        }

        public SpawnPool GetBackgroundsPool()
        {
            return m_pBackgroundsPool;
        }
        #endregion

        #region Queue
        internal void QueuePopup(UIPopup pPopup, DelegateCommand delOnCall, int iPriority)
        {
            if (pPopup == null || pPopup.IsOpen() || pPopup.IsQueued())
            {
                return;
            }

            PopupQueueItem pItem = new PopupQueueItem(pPopup, delOnCall, iPriority);
            pPopup.m_pQueueItem = pItem;

            // Equal priorities keep their order of arrival.
            int iIndex = 0;
            while (iIndex < m_lQueue.Count && m_lQueue[iIndex].m_iPriority >= iPriority)
            {
                iIndex++;
            }
            m_lQueue.Insert(iIndex, pItem);

            if (IsFreePopup() && !IsAnyAnimating())
            {
                ShowNextQueued();
            }
        }

        internal void UnqueuePopup(PopupQueueItem pItem)
        {
            if (pItem == null)
            {
                return;
            }

            m_lQueue.Remove(pItem);
            if (pItem.m_pPopup != null && pItem.m_pPopup.m_pQueueItem == pItem)
            {
                pItem.m_pPopup.m_pQueueItem = null;
            }
            pItem.Clear();
        }

        protected void ShowNextQueued()
        {
            while (m_lQueue.Count > 0)
            {
                PopupQueueItem pItem = m_lQueue[0];
                m_lQueue.RemoveAt(0);

                UIPopup pPopup = pItem.m_pPopup;
                if (pPopup == null)
                {
                    continue;
                }

                if (pItem.m_delOnCall != null)
                {
                    pItem.m_delOnCall();
                }
                ShowPopupMenu(pPopup);
                return;
            }
        }
        #endregion

        #region Internal
        protected T FindPopup<T>() where T : UIPopup
        {
            PruneDestroyed();
            for (int i = 0; i < m_lPopups.Count; i++)
            {
                T pPopup = m_lPopups[i] as T;
                if (pPopup != null)
                {
                    return pPopup;
                }
            }
            return null;
        }

        protected void PruneDestroyed()
        {
            m_lPopups.RemoveAll(p => p == null);
            m_lOpenPopups.RemoveAll(p => p == null);
        }

        protected bool IsAnyAnimating()
        {
            PruneDestroyed();
            for (int i = 0; i < m_lPopups.Count; i++)
            {
                if (m_lPopups[i].IsAnimating())
                {
                    return true;
                }
            }
            return false;
        }

        protected void UpdateDepths()
        {
            for (int i = 0; i < m_lOpenPopups.Count; i++)
            {
                UIPanel pPanel = m_lOpenPopups[i] != null ? m_lOpenPopups[i].GetPanel() : null;
                if (pPanel != null)
                {
                    pPanel.depth = m_iBaseDepth + i * DEPTH_STEP;
                }
            }
        }

        /// <summary>
        /// One lock for all popup animations: the end of any of them releases it.
        /// </summary>
        protected void LockInput()
        {
            UIRenrenorCamera pCamera = UIRenrenorCamera.GetInstance();
            if (pCamera != null)
            {
                pCamera.UnlockInput(INPUT_LOCK_KEY, true);
                pCamera.LockInput(INPUT_LOCK_KEY);
            }
        }

        protected void UnlockInput()
        {
            UIRenrenorCamera pCamera = UIRenrenorCamera.GetInstance();
            if (pCamera != null)
            {
                pCamera.UnlockInput(INPUT_LOCK_KEY, false);
            }
        }

        protected void OnPanelOnWake(RenrenorTriggerEvent pEvent)
        {
            UIPopup pPopup = pEvent.HasParam<UIPopup>(0) ? pEvent.GetParam<UIPopup>(0) : null;
            if (pPopup != null && pPopup.IsModal() && pPopup.GetShadow() == null && m_lOpenPopups.Contains(pPopup))
            {
                AttachShadow(pPopup);
            }
        }

        /// <summary>
        /// Puts a shadow of the popup's shadow colour behind it, fading in from transparent.
        /// </summary>
        protected void AttachShadow(UIPopup pPopup)
        {
            UISprite pShadow = null;
            if (m_pBackgroundsPool != null)
            {
                pShadow = m_pBackgroundsPool.Spawn<UISprite>();
            }
            if (pShadow == null)
            {
                GameObject pObject = new GameObject("PopupShadow");
                pObject.transform.parent = transform;
                pShadow = pObject.AddComponent<UISprite>();
            }

            pShadow.gameObject.SetActive(true);
            UIPanel pPanel = pPopup.GetPanel();
            pShadow.depth = pPanel != null ? pPanel.depth - 1 : m_iBaseDepth - 1;

            Color cShadow = pPopup.GetShadowColor();
            pShadow.color = new Color(cShadow.r, cShadow.g, cShadow.b, 0f);
            pPopup.m_pShadow = pShadow;

            ClbFade.Do(pShadow, EZAnimation.ANIM_MODE.To, cShadow, EZAnimation.linear, SHADOW_FADE_IN_DURATION, 0f, null, null, false);
        }
        #endregion
    }
}
