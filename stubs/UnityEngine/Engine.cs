// Stand-in for Unity's player loop: object registry, lifecycle messages, coroutines, Invoke, Destroy, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static string s_pendingScene;

        class InvokeEntry { public MonoBehaviour target; public string method; public float time, repeat; }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            go.m_inScene = true;
            s_objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_gameObject;
            if (!go.m_inScene) return;
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Add(mb);
                if (go.activeInHierarchy) Activate(mb);
            }
        }

        // Puts an asset tree (prefab copy) into the scene: registers it, then Awake/OnEnable where active.
        internal static void Spawn(GameObject root)
        {
            List<GameObject> nodes = Subtree(root);
            foreach (GameObject go in nodes)
            {
                if (go.m_inScene) continue;
                Register(go);
                foreach (Component c in go.m_components)
                    if (c is MonoBehaviour mb) s_behaviours.Add(mb);
            }
            foreach (GameObject go in nodes)
                if (go.activeInHierarchy && !go.m_destroyed)
                    foreach (Component c in go.m_components.ToArray())
                        if (c is MonoBehaviour mb && !mb.m_destroyed && go.activeInHierarchy) Activate(mb);
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.m_gameObject); foreach (Transform c in t.m_children) Walk(c); }
            Walk(root.transform);
            return list;
        }

        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) result.Add(c);
                if (firstOnly && result.Count > 0) break;
            }
            return result;
        }

        // ---- lifecycle ----
        internal static void ChangeActive(GameObject root, Action change)
        {
            if (!root.m_inScene) { change(); return; }
            List<GameObject> nodes = Subtree(root);
            bool[] before = nodes.ConvertAll(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < nodes.Count; i++)
            {
                GameObject go = nodes[i];
                bool now = go.activeInHierarchy;
                if (now == before[i] || go.m_destroyed) continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                    if (go.activeInHierarchy != now) break;
                    if (now) Activate(mb);
                    else
                    {
                        Deactivate(mb);
                        StopCoroutines(mb, _ => true);
                    }
                }
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_live && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            {
                mb.m_live = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_live) return;
            mb.m_live = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_gameObject == null || !mb.m_gameObject.m_inScene || !mb.m_gameObject.activeInHierarchy) return;
            if (mb.m_enabled) Activate(mb); else Deactivate(mb);
        }

        // ---- method calls ----
        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (s_methods.TryGetValue((type, name, argCount), out MethodInfo mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { mi = m; break; }
                if (mi != null) break;
            }
            s_methods[(type, name, argCount)] = mi;
            return mi;
        }

        internal static object CallMethod(MonoBehaviour mb, string name, object arg, out bool found)
        {
            MethodInfo mi = arg != null ? FindMethod(mb.GetType(), name, 1) : null;
            mi = mi ?? FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1);
            found = mi != null;
            if (mi == null) return null;
            object[] args = mi.GetParameters().Length == 0 ? null : new[] { arg };
            try { return mi.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // Calls a lifecycle message; an IEnumerator result (e.g. IEnumerator Start) runs as a coroutine.
        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            object r = CallMethod(mb, name, arg, out bool found);
            if (found && r is IEnumerator e && !mb.m_destroyed) StartCoroutine(mb, e, null);
        }

        internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
        {
            CallMethod(mb, name, arg, out bool found);
            return found;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_coroutines)
                if (c.m_owner == (object)owner && !c.m_done && match(c)) c.m_done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_done)
            {
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_done = true; return; }
                if (c.m_done) return;
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) { c.m_done = true; return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { c.m_stack.Push(nested); continue; }
                c.m_wait = cur;
                c.m_yieldFrame = Time.frameCount;
                if (cur is WaitForSeconds w) c.m_resumeAt = Time.time + w.m_seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= c.m_resumeAt;
                case Coroutine other: return other.m_done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return c.m_yieldFrame < Time.frameCount;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done) continue;
                MonoBehaviour o = c.m_owner;
                if (o.m_destroyed || !o.m_gameObject.activeInHierarchy) { c.m_done = true; continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + Math.Max(0f, time), repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method) => s_invokes.RemoveAll(e => e.target == (object)mb && (method == null || e.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => s_invokes.Exists(e => e.target == (object)mb && (method == null || e.method == method));

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e) || Time.time < e.time) continue;
                if (e.target.m_destroyed) { s_invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.time += e.repeat; else s_invokes.Remove(e);
                if (FindMethod(e.target.GetType(), e.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                else Call(e.target, e.method);
            }
        }

        // ---- Destroy ----
        internal static void DestroyLater(Object obj)
        {
            if (obj == null) return;
            if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c, true);
            else obj.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> nodes = Subtree(root);
            foreach (GameObject go in nodes)
            {
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed && go.m_inScene)
                    {
                        Deactivate(mb);
                        if (mb.m_awoken) Call(mb, "OnDestroy");
                    }
            }
            root.transform.m_parent?.m_children.Remove(root.transform);
            root.transform.m_parent = null;
            foreach (GameObject go in nodes)
            {
                foreach (Component c in go.m_components) Forget(c);
                go.m_destroyed = true;
                if (go.m_inScene) s_objects.Remove(go);
            }
        }

        static void DestroyComponent(Component c, bool message)
        {
            if (c.m_destroyed) return;
            GameObject go = c.m_gameObject;
            if (message && c is MonoBehaviour mb && go.m_inScene)
            {
                Deactivate(mb);
                if (mb.m_awoken) Call(mb, "OnDestroy");
            }
            go.m_components.Remove(c);
            Forget(c);
        }

        static void Forget(Component c)
        {
            c.m_destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Remove(mb);
                StopCoroutines(mb, _ => true);
                CancelInvoke(mb, null);
            }
        }

        static void RunDestroys()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (go != null) go.transform.root.m_gameObject.m_dontDestroy = true;
        }

        // ---- scenes ----
        internal static void LoadScene(string name)
        {
            if (!s_scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with EngineHost.RegisterScene.");
                return;
            }
            s_pendingScene = name;
        }

        /// <summary>
        /// A scene here is a callback registered with EngineHost.RegisterScene; it runs at the end
        /// of the step that asked for it, after the old roots are destroyed, while Unity loads
        /// scene assets on the next frame.
        /// </summary>
        static void RunSceneLoad()
        {
            string name = s_pendingScene;
            if (name == null) return;
            s_pendingScene = null;
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroy) DestroyNow(go);
            try { s_scenes[name](); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- the frame ----
        internal static void Step(float dt)
        {
            WWW.CompletePending();
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && !mb.m_started && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
                {
                    mb.m_started = true;
                    Call(mb, "Start");
                }
            // FixedUpdate runs exactly once per step, whatever dt is, right before Update; Unity
            // runs it zero or more times per frame on a fixed timestep.
            foreach (string msg in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                    if (!mb.m_destroyed && mb.m_started && mb.m_enabled && mb.m_gameObject.activeInHierarchy) Call(mb, msg);
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_started && mb.m_enabled && mb.m_gameObject.activeInHierarchy) Call(mb, "LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            RunSceneLoad();
            Input.EndFrame();
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Call(mb, message, arg);
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_pendingScene = null;
        }
    }
}
