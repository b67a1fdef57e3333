// Stand-in for the Unity engine: scenes. No scene files: the host registers a builder per build index
// (EngineHost.RegisterScene). Loading a scene destroys the objects of the open scenes except
// DontDestroyOnLoad ones (an additive load keeps them and the active scene), runs the builder, then
// sends OnLevelWasLoaded(index) to every live script.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // A scene load in progress: progress stops at 0.9 until allowSceneActivation is true.
    public class AsyncOperation : YieldInstruction
    {
        internal SceneData scene;
        internal int startFrame;
        internal float progressValue;
        internal bool done;
        internal bool additive;

        internal AsyncOperation() { allowSceneActivation = true; }

        public bool allowSceneActivation { get; set; }
        public float progress { get { return progressValue; } }
        public bool isDone { get { return done; } }
    }

    internal sealed class SceneData
    {
        internal int buildIndex;
        internal string name;
        internal bool isLoaded;
    }

    internal static class Scenes
    {
        internal static readonly Dictionary<int, KeyValuePair<string, Action>> registered = new Dictionary<int, KeyValuePair<string, Action>>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly SceneData dontDestroy = new SceneData { buildIndex = -1, name = "DontDestroyOnLoad", isLoaded = true };
        internal static readonly Queue<int> pending = new Queue<int>();
        internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
        internal static SceneData active;

        internal static bool Known(int buildIndex)
        {
            if (registered.ContainsKey(buildIndex)) return true;
            Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        internal static SceneData NewScene(int buildIndex)
        {
            return new SceneData { buildIndex = buildIndex, name = registered[buildIndex].Key };
        }

        // Single mode: every open scene goes, then the new one is built and made active. Additive: the
        // open scenes and the active one stay; the builder's objects go into the new scene.
        internal static void LoadNow(SceneData scene, bool notify, bool additive = false)
        {
            EngineHost.busy++;
            try
            {
                if (!additive)
                {
                    foreach (GameObject go in EngineHost.objects.ToArray())
                        if (!go.destroyed && go.tr.parentTr == null && go.scene != dontDestroy) Life.DestroyTree(go);
                    loaded.Clear();
                    active = scene;
                }
                scene.isLoaded = true;
                if (!loaded.Contains(scene)) loaded.Add(scene);
                SceneData was = active;
                EngineHost.RunBuilder(() => { active = scene; try { registered[scene.buildIndex].Value(); } finally { active = was; } });
                if (notify) Life.SendToAll("OnLevelWasLoaded", scene.buildIndex);
            }
            finally
            {
                EngineHost.busy--;
            }
        }

        internal static void RunPending()
        {
            while (pending.Count > 0 && EngineHost.busy == 0) LoadNow(NewScene(pending.Dequeue()), true);
        }

        // Before Update: a load started on an earlier frame has loaded its data.
        internal static void Advance()
        {
            foreach (AsyncOperation op in loading)
                if (op.startFrame < Time.frames) op.progressValue = 0.9f;
        }

        // End of frame: loaded scenes whose activation is allowed replace the open ones (or join them).
        internal static void Activate()
        {
            foreach (AsyncOperation op in loading.ToArray())
            {
                if (op.progressValue < 0.9f || !op.allowSceneActivation || !loading.Contains(op)) continue;
                loading.Remove(op);
                op.progressValue = 1f;
                op.done = true;
                LoadNow(op.scene, true, op.additive);
            }
        }

        internal static void Clear()
        {
            registered.Clear();
            loaded.Clear();
            pending.Clear();
            loading.Clear();
            active = null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal SceneData data;

        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
        public string name { get { return data != null ? data.name : null; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
    }

    public class SceneManager
    {
        public static int sceneCount { get { return Scenes.loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene { data = Scenes.active }; }
        public static Scene GetSceneAt(int index) { return new Scene { data = Scenes.loaded[index] }; }

        // Takes effect at the end of the current frame (at once when called from the host between frames).
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!Scenes.Known(sceneBuildIndex)) return;
            Scenes.pending.Enqueue(sceneBuildIndex);
            Scenes.RunPending();
        }

        // The scene is open (not yet loaded) from now on; it loads over the next frame and is
        // activated at the end of the first frame where allowSceneActivation is true.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Scenes.Known(sceneBuildIndex)) return null;
            AsyncOperation op = new AsyncOperation { scene = Scenes.NewScene(sceneBuildIndex), startFrame = Time.frames, additive = mode == LoadSceneMode.Additive };
            Scenes.loaded.Add(op.scene);
            Scenes.loading.Add(op);
            return op;
        }

        // Destroys the objects of that loaded scene; the last open scene cannot be unloaded.
        [Obsolete("Use SceneManager.UnloadSceneAsync. This function is not safe to use during triggers and under other circumstances. See Scripting reference for more details.")]
        public static bool UnloadScene(int sceneBuildIndex)
        {
            SceneData scene = Scenes.loaded.Find(s => s.isLoaded && s.buildIndex == sceneBuildIndex);
            if (scene == null || Scenes.loaded.FindAll(s => s.isLoaded).Count < 2) return false;
            foreach (GameObject go in EngineHost.objects.ToArray())
                if (!go.destroyed && go.tr.parentTr == null && go.scene == scene) Life.DestroyTree(go);
            scene.isLoaded = false;
            Scenes.loaded.Remove(scene);
            if (Scenes.active == scene) Scenes.active = Scenes.loaded.Find(s => s.isLoaded);
            return true;
        }
    }
}
