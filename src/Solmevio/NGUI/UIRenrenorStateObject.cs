/*
 * Shows the objects in m_vObjects whose names contain the state string and hides the rest,
 * optionally ignoring case. Start applies the serialized state. OnValidate reapplies it in the
 * editor whenever values change, first refilling the array from the direct children when
 * m_bAutoAssignChildren is set. SetState stores a name and applies it, and GetState returns the
 * stored name.
 */
using UnityEngine;
using Solmevio.Utils;

using System.Collections.Generic;

namespace Solmevio.NGUI
{
    public class UIRenrenorStateObject : AutoReferenceMonoBehaviour
    {
        [Tooltip("When true, all m_vObjects will get assigned to this GameObject's childrens")]
        public bool m_bAutoAssignChildren = false;

        [Tooltip("When true, will match names ignoring Upper/Lower cases")]
        public bool m_bIgnoreCase = false;

        [IgnoreAutoReference]
        [SerializeField]
        protected GameObject[] m_vObjects;
        
        [Tooltip("The initial state")]
        [SerializeField]
        protected string m_sState = null;

        protected void OnValidate()
        {
            if (m_bAutoAssignChildren)
            {
                // Only direct children are taken, in hierarchy order, and they replace the
                // previous array contents.
                Transform pTransform = transform;
                int iCount = pTransform.childCount;
                var vChildrens = new List<GameObject>();
                for (int i = 0; i < iCount; i++)
                {
                    vChildrens.Add(pTransform.GetChild(i).gameObject);
                }
                m_vObjects = vChildrens.ToArray();
            }

            // Calls _SetState because m_sState already holds the value being applied.
            _SetState(m_sState);
        }

        protected void Start()
        {
            SetState(m_sState);
        }

        public void SetState(string sName)
        {
            m_sState = sName;
            _SetState(sName);
        }

        protected void _SetState(string sName)
        {
            // When ignoring case, both the state and each object name are lowercased before
            // matching.
            if (m_bIgnoreCase && sName != null)
            {
                sName = sName.ToLower();
            }

            for (int i = 0; i < m_vObjects.Length; i++)
            {
                var pObject = m_vObjects[i];
                // Null entries are skipped and keep their current active state.
                if (pObject != null)
                {
                    bool bState = false;

                    // A null or empty state hides every object.
                    if (string.IsNullOrEmpty(sName))
                    {
                    }
                    else 
                    {
                        string sObjectName;

                        if (m_bIgnoreCase)
                        {
                            sObjectName = pObject.name.ToLower();
                        }
                        else
                        {
                            sObjectName = pObject.name;
                        }

                        // Substring match: state "Win" activates both "Win" and "WinBig", so more
                        // than one object can be active at a time.
                        if (sObjectName.Contains(sName))
                        {
                            bState = true;
                        }
                        else
                        {
                            bState = false;
                        }
                    }

                    pObject.SetActive(bState);
                }
            }
        }

        public string GetState()
        {
            return m_sState;
        }
    }
}
