// Stand-in for the engine's GameObject (engine not available here): a named node holding components, active flags, tag and layer.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal int m_SceneHandle;
        [NonSerialized] private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            m_Name = name;
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.RegisterGameObject(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is taken as the layer here, while Unity accepts only layers 0 to 31 and reports
        /// an error for others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is taken as a tag here, and CompareTag just compares strings; Unity throws
        /// for a tag that is not defined in its tag manager.
        /// </summary>
        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) Engine.ActivateHierarchy(this); else Engine.DeactivateHierarchy(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return m_Transform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Engine.Attach(this, c);
            c.EngineActivate();
            return c;
        }

        private IEnumerable<Component> Own(Type type)
        {
            foreach (Component c in m_Components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
        }

        private static T First<T>(IEnumerable<Component> found)
        {
            foreach (Component c in found) return (T)(object)c;
            return default(T);
        }

        private static T[] All<T>(IEnumerable<Component> found)
        {
            List<T> list = new List<T>();
            foreach (Component c in found) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponent<T>() { return First<T>(Own(typeof(T))); }
        public Component GetComponent(Type type) { return First<Component>(Own(type)); }

        public T[] GetComponents<T>() { return All<T>(Own(typeof(T))); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return First<T>(Engine.ComponentsInChildren(this, typeof(T), includeInactive)); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return All<T>(Engine.ComponentsInChildren(this, typeof(T), includeInactive)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return All<Component>(Engine.ComponentsInChildren(this, type, includeInactive)); }
        public T GetComponentInParent<T>() { return First<T>(Engine.ComponentsInParent(this, typeof(T), false)); }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Engine.SendMessageTo(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in Engine.HierarchyOf(this, false))
                received |= Engine.SendMessageTo(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            string path = rooted ? name.Substring(1) : name;
            string[] parts = path.Split('/');
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && rooted && t.m_Parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveGameObjects())
                if (go.activeInHierarchy && go.m_Tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
