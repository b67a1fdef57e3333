// Stand-in for the Unity engine: the host side. Does the engine's part for a program or a test: registers
// scene builders and prefabs, loads the first scene, steps frames (the player loop), sets the input
// devices and system language, sets inspector fields, and resets everything between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameTime = 0.02f;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static string PrefsFolder = Path.Combine(Path.GetTempPath(), "unity-standin-prefs");
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();   // thrown by scripts, logged

        internal static readonly List<GameObject> objects = new List<GameObject>();          // live, creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static int deferDepth, templateDepth, busy;
        internal static bool inFrame, endOfFrame;

        // Destroys every object and clears scenes, prefabs, prefs, time, input and logs. With keepPrefs the
        // saved prefs stay in their file and are read again, as after a restart of the program.
        public static void Reset(bool keepPrefs = false)
        {
            deferDepth = templateDepth = 0;
            busy = 1;   // scene loads asked for by OnDestroy are dropped with the rest
            inFrame = endOfFrame = false;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.tr.parentTr == null) Life.DestroyTree(go);
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            Coroutines.Clear();
            WWW.pending.Clear();
            Scenes.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            Resources.Clear();
            PlayerPrefs.Forget(!keepPrefs);
            Time.Reset();
            Input.Reset();
            LayerMask.Reset();
            Random.Reset(0);
            // the outside libraries' stand-ins forget what they recorded
            UnityEngine.Advertisements.Advertisement.Reset();
            FyberPlugin.RewardedVideoAd.Reset();
            global::LocalNotification.Reset();
            Billing.BillingService.Reset();
            Parse.ParseClient.Reset();
            Parse.ParseInstallation.Reset();
            Parse.ParsePush.Reset();
            HedgehogTeam.EasyTouch.EasyTouch.Reset();
            Application.runInBackground = false;
            FrameTime = 0.02f;
            SystemLanguage = SystemLanguage.English;
            OpenedUrls.Clear();
            Log.Clear();
            Exceptions.Clear();
            busy = 0;
        }

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            Scenes.registered[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        // The builder fills a template root (in no scene, never alive); Resources.Load(path) returns it.
        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            prefabBuilders[path] = build;
            prefabs.Remove(path);
        }

        // Loads a scene as the game's start does: no OnLevelWasLoaded for it.
        public static void LoadFirstScene(int buildIndex = 0)
        {
            if (!Scenes.Known(buildIndex)) return;
            Scenes.LoadNow(Scenes.NewScene(buildIndex), false);
            Scenes.RunPending();
        }

        // One frame: web answers, Start, fixed steps (FixedUpdate then physics), Update, coroutines and Invoke,
        // LateUpdate, end-of-frame coroutines, destruction, then scene loads and activations.
        public static void Step()
        {
            busy++;
            inFrame = true;
            endOfFrame = false;
            Time.frames++;
            Time.frameDelta = FrameTime * Time.scale;
            Time.now += Time.frameDelta;
            Time.real += FrameTime;
            WWW.Settle();
            Life.StartPass();
            while (Time.fixedNow + Time.fixedStep <= Time.now + 1e-5)
            {
                Time.fixedNow += Time.fixedStep;
                Time.inFixed = true;
                Life.Pass("FixedUpdate");
                Physics.Step(Time.fixedStep);
                Time.inFixed = false;
            }
            Scenes.Advance();
            Life.Pass("Update");
            Coroutines.Resume(false);
            Coroutines.RunInvokes();
            Life.Pass("LateUpdate");
            endOfFrame = true;
            Coroutines.Resume(true);
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) Life.Destroy(o);
            }
            Input.EndFrame();
            inFrame = false;
            busy--;
            Scenes.Activate();
            Scenes.RunPending();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        // Steps until done() is true (true) or maxSeconds of frames have passed (false).
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            double elapsed = 0;
            while (!done())
            {
                if (elapsed >= maxSeconds - 1e-6) return false;
                Step();
                elapsed += FrameTime;
            }
            return true;
        }

        // Sets a field of any access level (on base classes too) as the inspector would; a Type as
        // target sets a static field.
        public static void SetField(object target, string fieldName, object value)
        {
            FieldInfo f = Field(target, fieldName);
            if (value != null && !f.FieldType.IsInstanceOfType(value))
                value = f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, value) : Convert.ChangeType(value, f.FieldType);
            f.SetValue(target is Type ? null : target, value);
        }

        public static object GetField(object target, string fieldName)
        {
            return Field(target, fieldName).GetValue(target is Type ? null : target);
        }

        static FieldInfo Field(object target, string fieldName)
        {
            for (Type t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(fieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new ArgumentException("No field " + fieldName + " on " + target);
        }

        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
        public static void SetKey(KeyCode key, bool held) { if (held) Input.keys.Add(key); else Input.keys.Remove(key); }
        public static void SetMouseButton(int button, bool held) { Input.mouse[button] = held; }
        public static void SetMousePosition(Vector3 position) { Input.mousePos = position; }
        public static void SetTouches(params Touch[] touches) { Input.touchList = touches; }
        public static void SetAcceleration(Vector3 acceleration) { Input.accel = acceleration; }
        public static void SetLayerName(int layer, string name) { LayerMask.names[layer] = name; }

        // ---- engine side ----

        internal static void AddObject(GameObject go)
        {
            go.isAsset = templateDepth > 0;
            if (go.isAsset) return;
            go.scene = Scenes.active;
            objects.Add(go);
        }

        // Awake/OnEnable wait until the builder returns, so it can set fields first as the inspector would.
        internal static void RunBuilder(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth == 0) Life.ReconcileAll();
        }

        internal static GameObject Prefab(string path)
        {
            GameObject root;
            if (prefabs.TryGetValue(path, out root)) return root;
            Action<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build)) return null;
            templateDepth++;
            try
            {
                root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build(root);
            }
            finally { templateDepth--; }
            prefabs[path] = root;
            return root;
        }

        internal static void WriteLog(string line)
        {
            Console.WriteLine(line);
            Log.Add(line);
        }
    }
}
