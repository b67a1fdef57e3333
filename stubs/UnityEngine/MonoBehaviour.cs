// Stand-in for the Unity engine: MonoBehaviour (scripts: coroutines, Invoke, print) and the life cycle
// the engine runs on them: Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy,
// found by name on any access level and on base classes, as Unity sends its messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

        // The method may take the value as its one parameter; StopCoroutine(name) stops these.
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            object routine;
            if (!Messages.Send(this, methodName, true, value, out routine) || !(routine is IEnumerator))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Coroutines.Start(this, (IEnumerator)routine, methodName);
        }

        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }

        // Calls the method after time seconds of game time.
        public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }

    internal static class Messages
    {
        sealed class Entry { internal MethodInfo none, one; }
        static readonly Dictionary<(Type, string), Entry> cache = new Dictionary<(Type, string), Entry>();

        static Entry Lookup(Type type, string name)
        {
            Entry e;
            if (cache.TryGetValue((type, name), out e)) return e;
            e = new Entry();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && e.none == null) e.none = m;
                    if (n == 1 && e.one == null) e.one = m;
                }
            }
            cache[(type, name)] = e;
            return e;
        }

        internal static bool Has(MonoBehaviour mb, string name)
        {
            Entry e = Lookup(mb.GetType(), name);
            return e.none != null || e.one != null;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            object result;
            Send(mb, name, false, null, out result);
        }

        // Prefers the one-parameter form when an argument is given; false when there is no such method.
        // An exception in the script is logged and the engine goes on, as in Unity.
        internal static bool Send(MonoBehaviour mb, string name, bool hasArg, object arg, out object result)
        {
            result = null;
            Entry e = Lookup(mb.GetType(), name);
            MethodInfo m = hasArg && e.one != null ? e.one : e.none ?? e.one;
            if (m == null) return false;
            try
            {
                result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            catch (ArgumentException ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }
    }

    internal static class Life
    {
        // Brings a script in line with its object's state: Awake once the object is active, then
        // OnEnable/OnDisable as (active and enabled) changes; an inactive object's coroutines stop.
        // Nothing happens while a scene builder runs: the builder's end reconciles everything.
        internal static void Reconcile(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go.isAsset || EngineHost.deferDepth > 0) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.go.activeInHierarchy;
            }
            bool on = active && mb.enabled;
            if (on && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Messages.Call(mb, "OnEnable");
            }
            else if (!on && mb.enableCalled)
            {
                mb.enableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
            if (!active) Coroutines.StopAll(mb);
        }

        internal static void ReconcileTree(GameObject go)
        {
            if (go.isAsset || EngineHost.deferDepth > 0) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour) Reconcile((MonoBehaviour)c);
            foreach (Transform child in go.tr.children.ToArray()) ReconcileTree(child.go);
        }

        internal static void ReconcileAll()
        {
            foreach (MonoBehaviour mb in EngineHost.behaviours.ToArray()) Reconcile(mb);
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.go.activeInHierarchy; }

        // Start once, before the script's first Update; an IEnumerator Start runs as a coroutine.
        internal static void StartPass()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (MonoBehaviour mb in EngineHost.behaviours.ToArray())
                {
                    if (!mb.awoken || mb.started || !Runs(mb)) continue;
                    mb.started = true;
                    again = true;
                    object result;
                    Messages.Send(mb, "Start", false, null, out result);
                    if (result is IEnumerator) Coroutines.Start(mb, (IEnumerator)result, null);
                }
            }
        }

        internal static void Pass(string message)
        {
            foreach (MonoBehaviour mb in EngineHost.behaviours.ToArray())
                if (mb.started && Runs(mb) && Messages.Has(mb, message)) Messages.Call(mb, message);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in EngineHost.behaviours.ToArray())
            {
                object result;
                if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) Messages.Send(mb, message, true, arg, out result);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject) DestroyTree((GameObject)obj);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component)
            {
                // Unity refuses to remove a component that another component on the same object
                // requires through [RequireComponent]; this stub removes it regardless.
                Component c = (Component)obj;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Ending(new List<MonoBehaviour> { mb });
                c.go.components.Remove(c);
                c.destroyed = true;
                EngineHost.behaviours.RemoveAll(b => b.destroyed);
            }
            else obj.destroyed = true;
        }

        // OnDisable for every enabled script of the tree, then OnDestroy for every awoken one.
        internal static void DestroyTree(GameObject root)
        {
            if (root.destroyed) return;
            List<GameObject> tree = new List<GameObject>();
            Gather(root, tree);
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject g in tree)
                foreach (Component c in g.components)
                    if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            Ending(scripts);
            if (root.tr.parentTr != null) root.tr.parentTr.children.Remove(root.tr);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            EngineHost.objects.RemoveAll(g => g.destroyed);
            EngineHost.behaviours.RemoveAll(b => b.destroyed);
        }

        static void Ending(List<MonoBehaviour> scripts)
        {
            foreach (MonoBehaviour mb in scripts)
                if (mb.enableCalled) { mb.enableCalled = false; Messages.Call(mb, "OnDisable"); }
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.awoken) Messages.Call(mb, "OnDestroy");
                Coroutines.StopAll(mb);
                Coroutines.CancelInvokes(mb);
            }
        }

        static void Gather(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.tr.children) Gather(child.go, tree);
        }
    }
}
