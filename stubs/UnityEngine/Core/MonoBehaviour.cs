// Stand-in for the engine's MonoBehaviour (engine not available here): script messages, coroutines and Invoke, driven by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_OnEnableCalled;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        // ---- lifecycle (called by the engine) ----
        internal override void EngineActivate()
        {
            if (m_Destroyed || m_GameObject == null || Engine.Deferring > 0 || !m_GameObject.activeInHierarchy) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                Engine.CallMessage(this, "Awake");
                if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
            }
            if (m_Enabled && !m_OnEnableCalled)
            {
                m_OnEnableCalled = true;
                Engine.CallMessage(this, "OnEnable");
            }
        }

        internal override void EngineDeactivate()
        {
            if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                Engine.CallMessage(this, "OnDisable");
            }
            if (m_GameObject == null || !m_GameObject.activeInHierarchy) StopAllCoroutines();
        }

        internal override void OnEngineDestroy()
        {
            if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                Engine.CallMessage(this, "OnDisable");
            }
            StopAllCoroutines();
            CancelInvoke();
            if (m_Awoken) Engine.CallMessage(this, "OnDestroy");
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_Routine == routine) Engine.StopCoroutine(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) Engine.StopCoroutine(routine);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_MethodName == methodName) Engine.StopCoroutine(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray()) Engine.StopCoroutine(c);
        }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
    }
}
