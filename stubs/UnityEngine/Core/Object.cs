// Stand-in for the engine's UnityEngine.Object (engine not available here): names, ids, destroyed-equals-null, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId = 1;

        [NonSerialized] internal int m_InstanceId;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal string m_Name;

        public Object()
        {
            // Ids here count up from 1 in the order objects are made; Unity's instance ids follow
            // no such order and can be negative.
            m_InstanceId = s_NextId++;
        }

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID() { return m_InstanceId; }

        public override string ToString()
        {
            return (m_Destroyed ? "null" : name) + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode() { return m_InstanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null)) return false;
            return CompareObjects(this, o);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        private static bool CompareObjects(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) { return CompareObjects(a, b); }
        public static bool operator !=(Object a, Object b) { return !CompareObjects(a, b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            Engine.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindLiveObjects(type)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindLiveObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Engine.FindLiveObjects(type)).ToArray();
        }

        // Called by the engine when the object is destroyed (components and game objects override it).
        internal virtual void OnEngineDestroy() { }
    }
}
