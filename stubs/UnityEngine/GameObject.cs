// Stand-in for the Unity engine: GameObject, a named, tagged, layered node that owns a Transform and
// components; activation drives the life cycle (Awake/OnEnable/OnDisable); Find by name or path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfValue = true;
        internal bool isAsset;          // part of a prefab template: in no scene, never alive
        internal SceneData scene;
        string tagValue = "Untagged";
        int layerValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            EngineHost.AddObject(this);
            tr = (Transform)AddComponent(typeof(Transform));
        }

        public Transform transform { get { return tr; } }
        /// <summary>
        /// Unity rejects a tag that is not in the project's tag list when the tag is set, in
        /// CompareTag and in FindGameObjectsWithTag; this stub accepts any string in all three and
        /// only compares strings.
        /// </summary>
        public string tag { get { return tagValue; } set { tagValue = value; } }
        /// <summary>
        /// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get { return layerValue; } set { layerValue = value; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || !activeSelfValue) return false;
                return tr.parentTr == null || tr.parentTr.go.activeInHierarchy;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Life.ReconcileTree(this);
        }

        public bool CompareTag(string tag) { return tagValue == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Components are made here only; [RequireComponent] types are added first, as Unity does.
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && !r.m_Type0.IsAbstract && Find(r.m_Type0) == null) AddComponent(r.m_Type0);
            // Unity refuses a second Transform and a second component of a
            // [DisallowMultipleComponent] type; this stub creates and adds whatever type it is
            // given.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !isAsset)
            {
                EngineHost.behaviours.Add(mb);
                Life.Reconcile(mb);
            }
            return c;
        }

        Component Find(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components) if (c is T) found.Add((T)(object)c);
            return found.ToArray();
        }

        // Depth first over this object and its children, active objects only (in a prefab template:
        // objects whose own active flag is on).
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (go.isAsset ? !go.activeSelfValue : !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T) found.Add((T)(object)c);
            foreach (Transform child in go.tr.children) Collect(child.go, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parentTr)
            {
                if (!t.go.activeInHierarchy) continue;
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // Calls the named method (any access level, one argument or none) on every script here.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    object result;
                    if (mb != null && !mb.destroyed && Messages.Send(mb, methodName, true, value, out result)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Active objects only; "a/b" matches an object b whose parent is a ("/a/b": a is a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in EngineHost.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                Transform t = go.tr;
                bool match = true;
                for (int i = parts.Length - 1; i >= (rooted ? 1 : 0); i--)
                {
                    if (t == null || t.go.name != parts[i]) { match = false; break; }
                    t = t.parentTr;
                }
                if (match && (!rooted || t == null)) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineHost.objects)
                if (!go.destroyed && go.activeInHierarchy && go.tagValue == tag) found.Add(go);
            return found.ToArray();
        }

        internal void SetSceneTree(SceneData s)
        {
            scene = s;
            foreach (Transform child in tr.children) child.go.SetSceneTree(s);
        }
    }
}
