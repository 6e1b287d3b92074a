// Stand-in for the engine's object cloning behind Instantiate (engine not available here): copies a hierarchy and its parts' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        private sealed class RefComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());

            if (srcGo == null)
            {
                Object copy = (Object)CreateInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject clone;
            Engine.Deferring++;
            try
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);

                Transform src = srcGo.transform;
                Transform dst = clone.transform;
                if (parent != null)
                {
                    if (position.HasValue)
                    {
                        dst.SetParent(parent, false);
                        dst.position = position.Value;
                        dst.rotation = rotation.Value;
                    }
                    else if (worldStays)
                    {
                        dst.position = src.position;
                        dst.rotation = src.rotation;
                        dst.localScale = src.lossyScale;
                        dst.SetParent(parent, true);
                    }
                    else dst.SetParent(parent, false);
                }
                else
                {
                    dst.position = position.HasValue ? position.Value : src.position;
                    dst.rotation = rotation.HasValue ? rotation.Value : src.rotation;
                }
            }
            finally
            {
                Engine.Deferring--;
            }
            if (clone.activeInHierarchy) Engine.ActivateHierarchy(clone);
            return original is GameObject ? (Object)clone : map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, false);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.m_LocalPosition = src.transform.m_LocalPosition;
            dst.transform.m_LocalRotation = src.transform.m_LocalRotation;
            dst.transform.m_LocalScale = src.transform.m_LocalScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)CreateInstance(c.GetType());
                Engine.Attach(dst, nc);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = dst.transform;
                dst.transform.m_Children.Add(cc.transform);
            }
            return dst;
        }

        private static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // A field the engine would store: public or [SerializeField], not static/readonly/[NonSerialized].
        // Fields of the stand-ins themselves are all kept, since they hold the state those parts show.
        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.IsPublic || f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            foreach (object a in f.GetCustomAttributes(true))
                if (a.GetType().Name == "SerializeField") return true;
            return false;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    object v = CopyValue(f.GetValue(src), map, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        // A [Serializable] class or struct of the game or a stand-in (the engine stores those by value).
        private static bool IsPlainSerializable(Type t)
        {
            string assembly = t.Assembly.GetName().Name;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !assembly.StartsWith("System", StringComparison.Ordinal);
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            // Decimal values are copied here, though Unity's serializer does not store decimal
            // fields.
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            // A value more than eight levels below its field is not copied and the clone keeps its
            // own value there, whereas Unity's serializer stops at ten levels.
            if (depth > 8) return Skip;
            // Arrays of arrays and lists of lists are copied here, whereas Unity's serializer does
            // not store such nested containers.
            if (t.IsArray)
            {
                Array src = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object e = CopyValue(src.GetValue(i), map, depth + 1);
                    if (e != Skip) copy.SetValue(e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList copy = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object item in src)
                {
                    object e = CopyValue(item, map, depth + 1);
                    copy.Add(e == Skip ? (et.IsValueType ? Activator.CreateInstance(et) : null) : e);
                }
                return copy;
            }
            if (t.IsValueType)
            {
                if (IsPlainSerializable(t)) CopyFieldsInto(v, v, map, depth);
                return v;
            }
            if (IsPlainSerializable(t))
            {
                object copy = CreateInstance(t);
                CopyFieldsInto(v, copy, map, depth);
                return copy;
            }
            return Skip;
        }

        private static void CopyFieldsInto(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    object v = CopyValue(f.GetValue(src), map, depth + 1);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }
    }
}
