// Stand-in for the engine's coroutine yield instructions (engine not available here): Coroutine, WaitForSeconds, CustomYieldInstruction, AsyncOperation...
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    // A running coroutine: a stack of enumerators (nested ones on top) owned by a MonoBehaviour.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;          // what the coroutine waits for
        internal double m_ResumeAt;      // for WaitForSeconds (scaled time)
        internal int m_SteppedFrame = -1;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Waited on as a nested enumerator: the coroutine goes on once keepWaiting turns false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_WaitUntil;
        public WaitForSecondsRealtime(float time) { m_WaitUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    // A background job (scene load, resource load) finished by the frame loop.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        private bool m_AllowSceneActivation = true;

        public bool isDone { get { return m_IsDone; } }

        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        internal void Finish()
        {
            m_IsDone = true;
        }
    }
}
