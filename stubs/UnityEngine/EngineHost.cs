// Stand-in for the Unity player loop: the host's entry point (reset, scenes, frames, input, clicks) and the life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal enum Phase { Idle, Fixed, Update, Coroutines, Late, EndOfFrame }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> live = new List<Component>();
        internal static List<Object> endOfFrameDestroys = new List<Object>();
        internal static List<(float time, Object obj)> timedDestroys = new List<(float, Object)>();
        internal static List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static List<Component> pending = new List<Component>();
        static int deferDepth;
        internal static int assetDepth;
        internal static Phase phase;
        static float fixedAccumulator;
        static bool mouseHeld;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static string DataFolder { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static List<(LogType type, string message)> Logged { get; } = new List<(LogType, string)>();

        public static void Reset(string dataFolder = null)
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear(); live.Clear(); pending.Clear(); endOfFrameDestroys.Clear(); timedDestroys.Clear();
            loads.Clear(); scenes.Clear(); Coroutines.all.Clear(); Logged.Clear(); Physics2D.contacts.Clear(); Physics2D.gravity = new Vector2(0, -9.81f);
            deferDepth = 0; assetDepth = 0; phase = Phase.Idle; fixedAccumulator = 0; mouseHeld = false; QuitRequested = false;
            SceneManager.Reset();
            Time.Reset(); Input.Reset(); Random.InitState(0);
            Application.ClearLogHooks();
            DataFolder = Path.GetFullPath(dataFolder ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "data");
            Directory.CreateDirectory(DataFolder);
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.Reset();
        }

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        public static void LoadScene(int buildIndex) => SceneManager.LoadNow(buildIndex);

        public static IDisposable Assets()
        {
            assetDepth++;
            return new Undo(() => assetDepth--);
        }

        sealed class Undo : IDisposable
        {
            readonly Action action;
            public Undo(Action action) { this.action = action; }
            public void Dispose() => action();
        }

        public static void Wire(Events.UnityEvent e, Events.UnityAction call) => e.persistent.Add(call);
        public static void Wire<T>(Events.UnityEvent<T> e, Events.UnityAction<T> call) => e.persistent.Add(call);

        /// <summary>The stand-ins' hidden object of the running engine: found, or made and kept across scene loads.</summary>
        internal static T Service<T>(string name) where T : Component
        {
            T service = Object.FindObjectOfType<T>();
            if (service == null)
            {
                GameObject host = new GameObject(name);
                Object.DontDestroyOnLoad(host);
                service = host.AddComponent<T>();
            }
            return service;
        }

        public static GameObject Find(string name) => objects.FirstOrDefault(g => !g.destroyed && g.name == name);

        public static void SetMouse(float x, float y, bool held)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            mouseHeld = held;
        }
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);
        public static void SetTouchCount(int n) => Input.touchCount = n;

        public static bool Click(string objectName)
        {
            var button = objects.Where(g => !g.destroyed && g.name == objectName && g.activeInHierarchy)
                .Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled && b.interactable);
            if (button == null) return false;
            HandleInput(button.onClick.Invoke);
            return true;
        }

        /// <summary>An input handed in between frames is handled as inside a frame's Update: what it destroys is gone before the next physics step.</summary>
        internal static void HandleInput(Action handler)
        {
            try { handler(); }
            catch (Exception ex) { Debug.LogException(ex); }
            FlushDestroys();
        }

        public static void Swipe(float x1, float y1, float x2, float y2, int frames = 6)
        {
            SetMouse(x1, y1, true);
            RunFrames();
            for (int i = 1; i <= frames; i++)
            {
                SetMouse(x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames, true);
                RunFrames();
            }
            SetMouse(x2, y2, false);
            RunFrames();
        }

        public static List<string> DescribeScreen()
        {
            var lines = new List<string>();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects().Concat(Scene.DontDestroy.GetRootGameObjects()))
                Describe(root.transform, lines);
            return lines;
        }

        static void Describe(Transform t, List<string> lines)
        {
            if (!t.gameObject.activeSelf) return;
            foreach (var c in t.gameObject.components)
            {
                if (c is Text text && text.enabled) lines.Add(t.name + ": " + text.text);
                else if (c is Slider slider && slider.enabled) lines.Add(t.name + ": slider " + slider.value);
                else if (c is Button button && button.enabled) lines.Add(t.name + ": button" + (button.interactable ? "" : " (disabled)"));
            }
            foreach (var child in t.children.ToList()) Describe(child, lines);
        }

        public static void RunFrames(int n = 1)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        static void RunFrame()
        {
            Time.Advance();
            Input.Step(mouseHeld);
            SceneManager.Step();
            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            phase = Phase.Fixed;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0 && steps++ < 20)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            // After 20 fixed steps in one frame, the rest of the accumulated time is dropped;
            // Unity instead limits catch-up by clamping the frame time to Time.maximumDeltaTime.
            if (steps >= 20) fixedAccumulator = 0;
            phase = Phase.Update;
            RunStarts();
            Broadcast("Update");
            phase = Phase.Coroutines;
            Coroutines.Tick();
            foreach (var a in live.OfType<Animation>().ToList()) a.Step(Time.deltaTime);
            phase = Phase.Late;
            Broadcast("LateUpdate");
            phase = Phase.EndOfFrame;
            Coroutines.Tick();
            foreach (var t in timedDestroys.Where(d => d.time <= Time.time).ToList())
            {
                timedDestroys.Remove(t);
                Object.Destroy(t.obj);
            }
            FlushDestroys();
            Input.keysDown.Clear();
            phase = Phase.Idle;
        }

        static void FlushDestroys()
        {
            while (endOfFrameDestroys.Count > 0)
            {
                var list = endOfFrameDestroys.ToList();
                endOfFrameDestroys.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            objects.RemoveAll(g => g.destroyed);
            live.RemoveAll(c => c.destroyed);
        }

        static void RunStarts()
        {
            foreach (var c in live.ToList())
                if (c is MonoBehaviour mb && !mb.started && mb.enabledCalled && !mb.destroyed)
                {
                    mb.started = true;
                    Message(mb, "Start", null, false);
                }
        }

        static void Broadcast(string method)
        {
            foreach (var c in live.ToList())
                if (c is MonoBehaviour mb && mb.started && mb.enabledCalled && !mb.destroyed)
                    Message(mb, method, null, false);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        internal static bool Message(Component c, string method, object arg, bool hasArg)
        {
            var m = FindMethod(c.GetType(), method);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var a = hasArg ? arg : null;
                    if (a is AnimationEvent ev && ps[0].ParameterType != typeof(AnimationEvent))
                        a = ps[0].ParameterType == typeof(float) ? ev.floatParameter : ps[0].ParameterType == typeof(int) ? ev.intParameter
                            : ps[0].ParameterType == typeof(string) ? ev.stringParameter : (object)ev.objectReferenceParameter;
                    args = new[] { a == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : a };
                }
                var r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            return true;
        }

        internal static bool Send(GameObject go, string method, object arg, bool hasArg)
        {
            bool any = false;
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) any |= Message(c, method, arg, hasArg);
            return any;
        }

        internal static void ComponentAdded(Component c)
        {
            live.Add(c);
            if (!c.gameObject.activeInHierarchy) return;
            if (deferDepth > 0) pending.Add(c);
            else Activate(c);
        }

        internal static void BeginDefer() => deferDepth++;
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            while (pending.Count > 0)
            {
                var batch = pending.ToList();
                pending.Clear();
                foreach (var c in batch) Activate(c);
            }
        }

        static void Activate(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Message(c, "Awake", null, false);
            }
            if (c.destroyed || !c.gameObject.activeInHierarchy || !c.IsEnabled || c.enabledCalled) return;
            c.enabledCalled = true;
            c.EngineEnable();
            if (c is MonoBehaviour) Message(c, "OnEnable", null, false);
        }

        static void Deactivate(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            c.EngineDisable();
            if (c is MonoBehaviour) Message(c, "OnDisable", null, false);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            foreach (var c in go.components.ToList())
            {
                if (!nowActive)
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
                else if (deferDepth > 0) pending.Add(c);
                else Activate(c);
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken) return;
            if (!b.enabled) Deactivate(b);
            else if (deferDepth > 0) pending.Add(b);
            else Activate(b);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                if (!go.isAsset)
                {
                    foreach (var g in all)
                        foreach (var c in g.components.ToList())
                        {
                            Deactivate(c);
                            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                        }
                    foreach (var g in all)
                        foreach (var c in g.components.ToList())
                            if (c.awoken && c is MonoBehaviour) Message(c, "OnDestroy", null, false);
                }
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (!c.gameObject.isAsset)
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (c.awoken && c is MonoBehaviour) Message(c, "OnDestroy", null, false);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Subtree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children) Subtree(child.gameObject, all);
        }

        internal static void LoadSceneObjects(Action build)
        {
            BeginDefer();
            try { build(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { EndDefer(); }
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? placement)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original is Material mat ? new Material(mat) : original.ShallowCopy();
                if (!(original is Material)) CopyFields(original, copy, map, 0);
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            BeginDefer();
            try
            {
                var go = CloneTree(srcGo, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map, 0);
                go.name = srcGo.name + "(Clone)";
                var t = go.transform;
                var src = srcGo.transform;
                if (placement != null)
                {
                    t.localPosition = placement.Value.pos;
                    t.localRotation = placement.Value.rot;
                    t.localScale = src.localScale;
                    if (parent != null) t.SetParent(parent, true);
                }
                else if (parent != null && !worldStays) t.SetParent(parent, false);
                else
                {
                    t.localPosition = src.position;
                    t.localRotation = src.rotation;
                    if (parent != null) t.SetParent(parent, true);
                }
                return original is GameObject ? go : (Object)map[original];
            }
            finally { EndDefer(); }
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.active = src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = copy;
                go.Attach(copy);
            }
            foreach (var child in src.transform.children)
            {
                var t = CloneTree(child.gameObject, map).transform;
                t.parentT = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
                    if (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (CopyValue(f.GetValue(src), map, stub, depth, out var v)) f.SetValue(dst, v);
                }
            }
        }

        static bool CopyValue(object v, Dictionary<object, object> map, bool lenient, int depth, out object result)
        {
            result = v;
            // A null field stays null in the copy, including fields of a Serializable class, array
            // or List type, unlike Unity's serializer, which gives such fields an empty instance
            // when it clones.
            if (v == null) return true;
            var t = v.GetType();
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (v is Events.UnityEventBase ev) { result = ev.CloneFor(map); return true; }
            if (depth > 10) return lenient;
            if (t.IsArray)
            {
                var a = (Array)v;
                if (a.Rank != 1) return lenient;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (CopyValue(a.GetValue(i), map, lenient, depth + 1, out var e)) n.SetValue(e, i);
                result = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                    n.Add(CopyValue(item, map, lenient, depth + 1, out var e) ? e : null);
                result = n;
                return true;
            }
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            bool plain = t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System");
            if (!plain) return lenient;
            var copy = t.IsValueType || t.GetConstructor(AnyInstance, Type.EmptyTypes) == null
                ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            CopyFields(v, copy, map, depth + 1);
            result = copy;
            return true;
        }
    }
}
