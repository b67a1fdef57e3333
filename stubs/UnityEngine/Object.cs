// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine owns. Unity's
// "destroyed equals null" (==, !=, bool), Destroy at the end of the frame, DontDestroyOnLoad,
// Instantiate (clone a hierarchy, references into it point at the clones), FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string objectName = "";

        // A component's name is its GameObject's name, as in Unity.
        public string name
        {
            get { Component c = this as Component; return c != null && c.go != null ? c.go.name : objectName; }
            set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else objectName = value; }
        }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null) return false;
            return this == o;
        }

        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // The object goes away at the end of the frame (OnDisable/OnDestroy run then).
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) EngineHost.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).go;
            if (go == null || go.isAsset) return;
            if (go.tr.parentTr != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.SetSceneTree(Scenes.dontDestroy);
        }

        public static Object Instantiate(Object original) { return Clone(original, false, default(Vector3), default(Quaternion)); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        // Objects on active GameObjects only, in creation order.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        // ---- Instantiate ----

        static readonly MethodInfo shallowCopy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).go;
            if (source == null)
            {
                // Only the object itself is copied in this stub, so its arrays, lists and other
                // reference fields stay shared with the original; Unity copies the serialized
                // fields, giving the clone its own arrays and lists.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> made = new List<Component>();
            GameObject root = CloneTree(source, null, map, made);
            root.name = source.name + "(Clone)";
            if (place)
            {
                root.tr.localPos = position;
                root.tr.localRot = rotation;
            }
            Dictionary<object, object> copied = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (Component c in made) RemapFields(c, c.GetType(), map, copied);
            if (EngineHost.deferDepth == 0) Life.ReconcileTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> made)
        {
            GameObject go = new GameObject(src.name);
            go.activeSelfValue = src.activeSelfValue;
            go.tag = src.tag;
            go.layer = src.layer;
            go.tr.localPos = src.tr.localPos;
            go.tr.localRot = src.tr.localRot;
            go.tr.localScl = src.tr.localScl;
            map[src] = go;
            map[src.tr] = go.tr;
            if (parent != null)
            {
                go.tr.parentTr = parent;
                parent.children.Add(go.tr);
                go.scene = parent.go.scene;
            }
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                // The memberwise copy carries every field over, private and [NonSerialized] ones
                // too, without running the component's constructor; Unity copies only serialized
                // fields and leaves the rest at the values the constructor and field initializers
                // give.
                Component copy = (Component)c.MemberwiseClone();
                copy.id = ++nextId;
                copy.destroyed = false;
                copy.go = go;
                MonoBehaviour mb = copy as MonoBehaviour;
                if (mb != null) mb.awoken = mb.started = mb.enableCalled = false;
                go.components.Add(copy);
                if (mb != null && !go.isAsset) EngineHost.behaviours.Add(mb);
                map[c] = copy;
                made.Add(copy);
            }
            foreach (Transform child in src.tr.children) CloneTree(child.go, go.tr, map, made);
            return go;
        }

        // Fields declared below the engine's own base classes: Object references into the cloned
        // hierarchy move to the clones; arrays, List<T> and [Serializable] classes are copied (as
        // Unity's serializer does); delegates are not carried over; anything else stays shared.
        static void RemapFields(object obj, Type t, Dictionary<object, object> map, Dictionary<object, object> copied)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                   && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType) continue;
                    object v = f.GetValue(obj);
                    object nv = CopyValue(v, map, copied);
                    if (!ReferenceEquals(v, nv)) f.SetValue(obj, nv);
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, Dictionary<object, object> copied)
        {
            if (v == null || v is string) return v;
            if (v is Delegate) return null;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (copied.TryGetValue(v, out mapped)) return mapped;
            Type t = v.GetType();
            Array array = v as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = (Array)array.Clone();
                copied[v] = copy;
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map, copied), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t, v);
                copied[v] = list;
                if (!t.GetGenericArguments()[0].IsValueType)
                    for (int i = 0; i < list.Count; i++) list[i] = CopyValue(list[i], map, copied);
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly
                && (t.Namespace == null || !t.Namespace.StartsWith("System")))
            {
                object copy = shallowCopy.Invoke(v, null);
                copied[v] = copy;
                RemapFields(copy, t, map, copied);
                return copy;
            }
            // A value whose type is not [Serializable], such as a Dictionary, stays shared between
            // original and clone in this stub; Unity does not serialize such a field, so its clone
            // gets the value its own initializer sets.
            return v;
        }
    }
}
