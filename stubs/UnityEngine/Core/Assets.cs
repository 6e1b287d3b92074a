// Stand-in for the engine's TextAsset and ScriptableObject (engine not available here): data assets.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; m_Name = ""; }

        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        [NonSerialized] private bool m_Enabled;

        public ScriptableObject() { m_Name = ""; }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>
        /// An abstract type or one that is not a ScriptableObject makes this throw, whereas Unity
        /// logs an error and returns null.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.Call("Awake");
            o.m_Enabled = true;
            o.Call("OnEnable");
            return o;
        }

        internal override void OnEngineDestroy()
        {
            if (m_Enabled) { m_Enabled = false; Call("OnDisable"); }
            Call("OnDestroy");
        }

        private void Call(string method)
        {
            for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                System.Reflection.MethodInfo m = t.GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(this, null); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                return;
            }
        }
    }
}
