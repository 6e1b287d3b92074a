// Stand-in for the engine's player loop and object registry (engine not available here): frame steps, messages, one GUI pass, coroutines, Invoke, Destroy, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const int DontDestroyOnLoadScene = -1;

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double At;
        }

        private sealed class DestroyEntry
        {
            public Object Target;
            public double At;
        }

        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
        }

        private sealed class LoadRequest
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
        private static readonly List<LoadRequest> s_Loads = new List<LoadRequest>();
        internal static readonly Dictionary<int, SceneData> Scenes = new Dictionary<int, SceneData>();
        internal static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<string> SceneOrder = new List<string>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static int Deferring;
        internal static int ActiveScene;
        private static int s_TargetScene;
        private static int s_NextScene;
        private static double s_FixedAccumulator;

        static Engine() { Reset(); }

        internal static void Reset()
        {
            // What is forgotten is gone: references still held to it (a singleton's, say) compare equal to null.
            foreach (GameObject go in s_GameObjects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Loads.Clear();
            Scenes.Clear();
            Deferring = 0;
            s_FixedAccumulator = 0;
            s_MouseTarget = null;
            Scenes[DontDestroyOnLoadScene] = new SceneData { Handle = DontDestroyOnLoadScene, Name = "DontDestroyOnLoad" };
            s_NextScene = 1;
            ActiveScene = NewScene("");
            s_TargetScene = ActiveScene;
            Time.Reset();
            Input.Reset();
            GUI.BeginPass();
            GUI.EndPass();
        }

        private static int NewScene(string name)
        {
            int handle = s_NextScene++;
            Scenes[handle] = new SceneData { Handle = handle, Name = name };
            return handle;
        }

        // ---- registry ----
        internal static void RegisterGameObject(GameObject go)
        {
            go.m_SceneHandle = s_TargetScene;
            s_GameObjects.Add(go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) s_Behaviours.Add(b);
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
        }

        internal static IEnumerable<Object> FindLiveObjects(Type type)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static List<GameObject> Roots(int scene)
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in LiveGameObjects())
                if (go.m_Transform.m_Parent == null && go.m_SceneHandle == scene) roots.Add(go);
            return roots;
        }

        internal static void SetScene(GameObject go, int scene, bool asset)
        {
            go.m_SceneHandle = scene;
            go.m_IsAsset = asset;
            foreach (Transform c in go.m_Transform.m_Children) SetScene(c.m_GameObject, scene, asset);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (!root.m_IsAsset) SetScene(root, DontDestroyOnLoadScene, false);
        }

        // Active flag that ignores the asset/destroyed state: used to filter "inactive" objects in searches.
        private static bool ActiveInTree(GameObject go)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
                if (!t.m_GameObject.m_ActiveSelf) return false;
            return true;
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !ActiveInTree(go)) yield break;
            foreach (Component c in go.m_Components.ToArray())
                if (type.IsInstanceOfType(c)) yield return c;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                foreach (Component c in ComponentsInChildren(child.m_GameObject, type, includeInactive))
                    yield return c;
        }

        internal static IEnumerable<Component> ComponentsInParent(GameObject go, Type type, bool includeInactive)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !ActiveInTree(t.m_GameObject)) continue;
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static IEnumerable<GameObject> HierarchyOf(GameObject go, bool includeInactive)
        {
            yield return go;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                foreach (GameObject g in HierarchyOf(child.m_GameObject, includeInactive))
                    yield return g;
        }

        // ---- activation ----
        internal static void ActivateHierarchy(GameObject go)
        {
            if (Deferring > 0 || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed) c.EngineActivate();
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) ActivateHierarchy(child.m_GameObject);
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed) c.EngineDeactivate();
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) DeactivateHierarchy(child.m_GameObject);
        }

        // Awake/OnEnable everything that is active but not yet woken (after a scene build).
        internal static void ActivateAll()
        {
            foreach (GameObject go in LiveGameObjects())
                if (go.m_Transform.m_Parent == null && go.activeInHierarchy) ActivateHierarchy(go);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new DestroyEntry { Target = obj, At = Time.s_Time + Math.Max(0f, delay) });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyTree(go);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                c.OnEngineDestroy();
                c.m_Destroyed = true;
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null) s_Behaviours.Remove(b);
                return;
            }
            obj.OnEngineDestroy();
            obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                c.OnEngineDestroy();
                c.m_Destroyed = true;
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null) s_Behaviours.Remove(b);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            go.m_Transform.m_Destroyed = true;
            go.m_Destroyed = true;
            s_GameObjects.Remove(go);
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_Methods.TryGetValue(type, out cache)) s_Methods[type] = cache = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (cache.TryGetValue(name, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (found == null || m.GetParameters().Length < found.GetParameters().Length) found = m;
                }
            }
            cache[name] = found;
            return found;
        }

        // Calls a method by name; one that returns an IEnumerator runs as a coroutine. False if there is no such method.
        internal static bool Call(MonoBehaviour b, string name, object arg, bool hasArg, bool allowCoroutine)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return false;
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (hasArg && arg != null) args = new object[] { arg };
                else args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
            }
            try
            {
                object result = m.Invoke(b, args);
                IEnumerator routine = result as IEnumerator;
                if (allowCoroutine && routine != null && !b.m_Destroyed && b.gameObject.activeInHierarchy)
                    StartCoroutine(b, routine, name);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void CallMessage(MonoBehaviour b, string name) { Call(b, name, null, false, false); }

        internal static bool SendMessageTo(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_Destroyed) continue;
                received |= Call(b, name, value, value != null, true);
            }
            return received;
        }

        internal static void SendToAll(string name, object value)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.gameObject.activeInHierarchy) Call(b, name, value, true, false);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_Coroutines.Add(c);
            StepCoroutine(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            c.m_Done = true;
            c.m_Owner.m_Coroutines.Remove(c);
            s_Coroutines.Remove(c);
        }

        private static void StepCoroutine(Coroutine c)
        {
            c.m_SteppedFrame = Time.s_FrameCount;
            c.m_Wait = null;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count > 0) continue;
                    StopCoroutine(c);
                    // Those that wait for this one go on at once.
                    foreach (Coroutine waiter in s_Coroutines.ToArray())
                        if (waiter.m_Wait == (object)c && !waiter.m_Done) StepCoroutine(waiter);
                    return;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null) { c.m_Stack.Push(nested); continue; }
                Coroutine other = current as Coroutine;
                if (other != null && other.m_Done) continue;
                AsyncOperation op = current as AsyncOperation;
                if (op != null && op.isDone) continue;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null) c.m_ResumeAt = Time.s_Time + wait.m_Seconds;
                c.m_Wait = current;
                return;
            }
        }

        private static bool ReadyToResume(Coroutine c)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            if (c.m_SteppedFrame == Time.s_FrameCount) return false;
            if (w is WaitForSeconds) return Time.s_Time >= c.m_ResumeAt;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && ReadyToResume(c)) StepCoroutine(c);
        }

        private static void ResumeWaiting<T>()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && c.m_Wait is T) StepCoroutine(c);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.s_Time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || Time.s_Time < e.At) continue;
                s_Invokes.Remove(e);
                if (e.Owner.m_Destroyed) continue;
                if (!Call(e.Owner, e.Method, null, false, false))
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }

        // ---- scenes ----
        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode, bool async)
        {
            if (name == null || !SceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            LoadRequest r = new LoadRequest { Name = name, Mode = mode, Operation = async ? new AsyncOperation() : null };
            s_Loads.Add(r);
            return r.Operation;
        }

        private static void ProcessLoads()
        {
            while (s_Loads.Count > 0)
            {
                LoadRequest r = s_Loads[0];
                if (r.Operation != null && !r.Operation.allowSceneActivation)
                {
                    return;
                }
                s_Loads.RemoveAt(0);
                LoadNow(r.Name, r.Mode);
                if (r.Operation != null) r.Operation.Finish();
            }
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int handle in new List<int>(Scenes.Keys))
                    if (handle != DontDestroyOnLoadScene) UnloadNow(handle);
            }
            int scene = NewScene(name);
            if (mode == LoadSceneMode.Single)
            {
                ActiveScene = scene;
                Time.s_LevelLoadTime = Time.s_Time;
            }
            s_TargetScene = scene;
            Deferring++;
            try
            {
                SceneBuilders[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Deferring--;
                s_TargetScene = ActiveScene;
            }
            ActivateAll();
            SendToAll("OnLevelWasLoaded", SceneOrder.IndexOf(name));
        }

        internal static void UnloadNow(int handle)
        {
            foreach (GameObject root in Roots(handle)) DestroyNow(root);
            Scenes.Remove(handle);
            if (ActiveScene == handle)
            {
                ActiveScene = 0;
                foreach (int h in Scenes.Keys) if (h != DontDestroyOnLoadScene) { ActiveScene = h; break; }
                if (ActiveScene == 0) ActiveScene = NewScene("");
            }
            s_TargetScene = ActiveScene;
        }

        // ---- the frame ----
        internal static void Step(float dt)
        {
            Time.Advance(dt);
            ProcessLoads();
            RunStarts();

            s_FixedAccumulator += Time.s_DeltaTime;
            while (Time.s_FixedDeltaTime > 0f && s_FixedAccumulator >= Time.s_FixedDeltaTime)
            {
                s_FixedAccumulator -= Time.s_FixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    CallStarted("FixedUpdate");
                    ResumeWaiting<WaitForFixedUpdate>();
                }
                finally { Time.s_InFixedStep = false; }
            }

            SendMouseEvents();
            CallStarted("Update");
            RunInvokes();
            ResumeCoroutines();
            CallStarted("LateUpdate");
            GUI.BeginPass();
            // OnGUI runs once per frame here, whereas Unity calls it at least twice a frame, for a
            // layout and a repaint event, and again for input events.
            CallStarted("OnGUI");
            GUI.EndPass();
            ResumeWaiting<WaitForEndOfFrame>();

            // Due destroys happen only here, after OnGUI and the end-of-frame coroutines, so an
            // object destroyed during Update still gets OnGUI that frame; Unity destroys such
            // objects before rendering, which comes ahead of OnGUI.
            foreach (DestroyEntry e in s_Destroys.ToArray())
            {
                if (e.At > Time.s_Time) continue;
                s_Destroys.Remove(e);
                DestroyNow(e.Target);
            }
            Input.EndFrame();
        }

        private static void CallStarted(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) CallMessage(b, message);
        }

        // OnMouseDown/Drag/Up/UpAsButton go to the object whose collider is under the mouse, seen from the main camera.
        private static GameObject s_MouseTarget;

        private static GameObject UnderMouse()
        {
            Camera camera = Camera.main;
            RaycastHit hit;
            if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit) || hit.collider == null) return null;
            return hit.collider.gameObject;
        }

        /// <summary>
        /// Only Down, Drag, Up and UpAsButton are sent here; Unity also sends OnMouseEnter,
        /// OnMouseOver and OnMouseExit.
        /// </summary>
        private static void SendMouseEvents()
        {
            if (Input.GetMouseButtonDown(0))
            {
                s_MouseTarget = UnderMouse();
                if (s_MouseTarget != null) SendMessageTo(s_MouseTarget, "OnMouseDown", null);
            }
            if (s_MouseTarget == null) return;
            if (Input.GetMouseButton(0)) SendMessageTo(s_MouseTarget, "OnMouseDrag", null);
            if (Input.GetMouseButtonUp(0))
            {
                GameObject target = s_MouseTarget;
                s_MouseTarget = null;
                SendMessageTo(target, "OnMouseUp", null);
                if (target != null && UnderMouse() == target) SendMessageTo(target, "OnMouseUpAsButton", null);
            }
        }

        private static void RunStarts()
        {
            bool any = true;
            for (int pass = 0; any && pass < 10; pass++)
            {
                any = false;
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (b.m_Started || !b.m_Awoken || b.m_Destroyed || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    any = true;
                    Call(b, "Start", null, false, true);
                }
            }
        }
    }
}
