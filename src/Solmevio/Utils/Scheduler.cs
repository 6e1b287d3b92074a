using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.Utils
{
    /// <summary>
    /// Runs actions and coroutines for code that has no MonoBehaviour of its own, on a hidden
    /// object that survives scene loads. Delays are in real seconds, so they also run out while
    /// the game is paused with Time.timeScale.
    /// </summary>
    public static class Scheduler
    {
        internal class SchedulerBehaviour : MonoBehaviour
        {
        }

        private static SchedulerBehaviour m_pRunner;
        private static readonly Dictionary<string, Coroutine> m_dManaged = new Dictionary<string, Coroutine>();

        private static SchedulerBehaviour Runner
        {
            get
            {
                if (m_pRunner == null)
                {
                    GameObject pObject = new GameObject("[Scheduler]");
                    UnityEngine.Object.DontDestroyOnLoad(pObject);
                    m_pRunner = pObject.AddComponent<SchedulerBehaviour>();
                    m_dManaged.Clear();
                }
                return m_pRunner;
            }
        }

        /// <summary>
        /// Runs the action on a later frame: after fDelay seconds, or on the next frame when no
        /// delay is given.
        /// </summary>
        public static void Execute(Action pAction, float? fDelay = null)
        {
            Runner.StartCoroutine(DelayedAction(pAction, fDelay.HasValue ? fDelay.Value : 0f));
        }

        /// <summary>
        /// Starts the coroutine on the next frame.
        /// </summary>
        public static void Execute(IEnumerator pRoutine)
        {
            Runner.StartCoroutine(DelayedRoutine(pRoutine));
        }

        /// <summary>
        /// Starts the coroutine now: it runs up to its first yield before this returns.
        /// </summary>
        public static void ExecuteInstant(IEnumerator pRoutine)
        {
            Runner.StartCoroutine(pRoutine);
        }

        /// <summary>
        /// Like Execute, but keyed: a pending action under the same key is dropped, so only the
        /// latest call runs.
        /// </summary>
        public static void ManagedExecute(string sKey, Action pAction, float fDelay)
        {
            SchedulerBehaviour pRunner = Runner;
            Coroutine pPending;
            if (m_dManaged.TryGetValue(sKey, out pPending) && pPending != null)
            {
                pRunner.StopCoroutine(pPending);
            }
            m_dManaged[sKey] = pRunner.StartCoroutine(ManagedAction(sKey, pAction, fDelay));
        }

        /// <summary>
        /// Sets the object active or inactive after fDelay seconds, unless it was destroyed by
        /// then.
        /// </summary>
        public static void ActiveObject(GameObject pObject, bool bActive, float fDelay)
        {
            Execute(() =>
            {
                if (pObject != null)
                {
                    pObject.SetActive(bActive);
                }
            }, fDelay);
        }

        private static IEnumerator Wait(float fDelay)
        {
            if (fDelay > 0f)
            {
                yield return new WaitForSecondsRealtime(fDelay);
            }
            else
            {
                yield return null;
            }
        }

        private static IEnumerator DelayedAction(Action pAction, float fDelay)
        {
            yield return Wait(fDelay);
            pAction();
        }

        private static IEnumerator DelayedRoutine(IEnumerator pRoutine)
        {
            yield return null;
            yield return pRoutine;
        }

        private static IEnumerator ManagedAction(string sKey, Action pAction, float fDelay)
        {
            yield return Wait(fDelay);
            m_dManaged.Remove(sKey);
            pAction();
        }
    }
}
