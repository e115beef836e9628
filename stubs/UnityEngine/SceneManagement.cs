// Stand-in for UnityEngine.SceneManagement: scenes registered by build index, loading and root objects.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        internal static readonly Scene DontDestroy = new Scene { handle = -1, buildIndex = -1, name = "DontDestroyOnLoad" };

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return EngineHost.objects.Where(g => !g.destroyed && g.transform.parent == null && g.ownScene.handle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal static Scene active;
        static int nextHandle;
        static int? pendingLoad;

        internal static void Reset()
        {
            nextHandle = 0;
            active = new Scene { handle = ++nextHandle, buildIndex = -1, name = "Untitled" };
            pendingLoad = null;
        }

        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex)
        {
            // Outside a running frame this stub swaps the scene at once, whereas Unity always
            // finishes the current frame first; during a frame the load waits for Step.
            if (EngineHost.phase == EngineHost.Phase.Idle) LoadNow(sceneBuildIndex);
            else pendingLoad = sceneBuildIndex;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!EngineHost.scenes.ContainsKey(sceneBuildIndex)) throw new ArgumentException("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
            var op = new AsyncOperation { sceneIndex = sceneBuildIndex };
            EngineHost.loads.Add(op);
            return op;
        }

        internal static void Step()
        {
            if (pendingLoad is int index)
            {
                pendingLoad = null;
                LoadNow(index);
            }
            foreach (var op in EngineHost.loads.ToList())
            {
                if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); continue; }
                EngineHost.loads.Remove(op);
                LoadNow(op.sceneIndex);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        internal static void LoadNow(int buildIndex)
        {
            if (!EngineHost.scenes.TryGetValue(buildIndex, out var entry)) throw new ArgumentException("Scene with build index " + buildIndex + " is not registered.");
            foreach (var root in active.GetRootGameObjects()) EngineHost.DestroyNow(root);
            EngineHost.objects.RemoveAll(g => g.destroyed);
            EngineHost.live.RemoveAll(c => c.destroyed);
            active = new Scene { handle = ++nextHandle, buildIndex = buildIndex, name = entry.name };
            EngineHost.LoadSceneObjects(entry.build);
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}
