// Stand-in for Unity's UnityEngine (the engine is not rebuilt here): EngineHost, the frame loop that Unity's player would run (lifecycle, coroutines, Invoke, Destroy, scenes, prefabs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every frame lasts this fixed step, scaled by Time.timeScale in Step; Unity's deltaTime
        /// follows the real time each frame took.
        /// </summary>
        public static float DeltaTime = 1f / 30f;
        public static string PrefsFile = Environment.GetEnvironmentVariable("SHEPHERD_PREFS") ?? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.json");
        /// <summary>
        /// Screen size stays at 1280 by 720 unless set here; Unity reports the real window or
        /// display size.
        /// </summary>
        public static int ScreenWidth = 1280, ScreenHeight = 720;

        internal class Invocation { public MonoBehaviour owner; public string method; public float at; public int frame; }
        internal class Scene { public int index; public string name; public Action build; }

        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static bool assetMode;
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Action> frameEnd = new List<Action>();
        static readonly List<Scene> scenes = new List<Scene>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabAssets = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static bool inFrame;

        public static List<GameObject> Roots => live.FindAll(g => g.transform.parent == null);

        public static void Reset()
        {
            foreach (GameObject go in live)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            foreach (GameObject go in prefabAssets.Values) go.destroyed = true;
            live.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); frameEnd.Clear();
            scenes.Clear(); prefabs.Clear(); prefabAssets.Clear();
            assetMode = inFrame = false;
            Time.timeScale = 1; Time.deltaTime = DeltaTime; // game time runs on, like the statics that remember it
            Application.loadedLevel = 0;
            PlayerPrefs.Load();
        }

        public static void RegisterScene(int index, string name, Action build)
        {
            scenes.RemoveAll(s => s.index == index || s.name == name);
            scenes.Add(new Scene { index = index, name = name, build = build });
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabs[path] = build;
            prefabAssets.Remove(path);
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / DeltaTime - 1e-3); n > 0; n--) Step();
        }

        public static void Step()
        {
            inFrame = true;
            Time.frameCount++;
            // Fixed per-frame time here, where Unity measures each frame, so frame-rate-dependent
            // behaviour is fully repeatable in this loop.
            Time.deltaTime = DeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour b in Running())
                    if (!b.started && b.isOn)
                    {
                        b.started = again = true;
                        if (Call(b, "Start", null) is IEnumerator routine && b.gameObject.activeInHierarchy) b.StartCoroutine(routine);
                    }
            }
            foreach (MonoBehaviour b in Running())
                if (b.started && b.isOn) Call(b, "Update", null);
            foreach (Invocation i in invokes.ToArray())
                if (Time.frameCount > i.frame && Time.time >= i.at - 1e-4f && invokes.Remove(i) && !i.owner.destroyed)
                    Call(i.owner, i.method, null);
            foreach (Coroutine c in coroutines.ToArray()) Advance(c);
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in Running())
                if (b.started && b.isOn) Call(b, "LateUpdate", null);
            inFrame = false;
            EndFrame();
        }

        static void EndFrame()
        {
            while (destroyQueue.Count > 0 || frameEnd.Count > 0)
            {
                foreach (Object o in destroyQueue.ToArray())
                {
                    destroyQueue.Remove(o);
                    if (o is GameObject go) DestroyNow(go);
                    else if (o is Component c) DestroyComponent(c);
                }
                if (frameEnd.Count > 0)
                {
                    Action a = frameEnd[0];
                    frameEnd.RemoveAt(0);
                    a();
                }
            }
        }

        static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in live.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour b && b.isOn) list.Add(b);
            return list;
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity.
        internal static void UpdateState(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (b.destroyed || go.isAsset) return;
            if (go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
            bool run = go.activeInHierarchy && b.enabled && !b.destroyed;
            if (run && !b.isOn)
            {
                b.isOn = true;
                Call(b, "OnEnable", null);
            }
            else if (!run && b.isOn)
            {
                b.isOn = false;
                Call(b, "OnDisable", null);
            }
            if (!go.activeInHierarchy) StopCoroutines(b);
        }

        internal static void Refresh(GameObject go)
        {
            if (go.isAsset || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b) UpdateState(b);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)b) c.done = true;
        }

        internal static void QueueDestroy(Object o)
        {
            if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            go.transform.parentT?.children.Remove(go.transform);
            go.destroyed = go.transform.destroyed = true;
            live.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (b.isOn) { b.isOn = false; Call(b, "OnDisable", null); }
                if (b.awoken) Call(b, "OnDestroy", null);
                StopCoroutines(b);
                invokes.RemoveAll(i => i.owner == (object)b);
            }
            // A Transform is never removed here, so destroying one on its own has no effect; Unity
            // refuses that with an error.
            if (c is Transform) return;
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
                if (c.yieldFrame >= 0)
                {
                    if (Time.frameCount <= c.yieldFrame) return;
                    if (c.wait is WaitForSeconds && Time.time < c.resumeAt - 1e-4f) return;
                    if (c.wait is Coroutine other && !other.done) return;
                    if (c.wait is AsyncOperation op && !op.isDone) return;
                    if (c.wait is WWW www) www.WaitDone();
                }
                c.wait = null;
                c.yieldFrame = -1;
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e, c.owner); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        // Calls a message method by name (private too); returns the method's result, or null.
        internal static object Call(MonoBehaviour b, string name, object arg, bool withArg = false)
        {
            MethodInfo m = Find(b.GetType(), name, withArg ? arg : null, withArg);
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(e.InnerException, b); return null; }
        }

        static MethodInfo Find(Type type, string name, object arg, bool withArg)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
                methods[(type, name)] = found = list.ToArray();
            }
            MethodInfo none = null;
            foreach (MethodInfo m in found)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) none ??= m;
                else if (withArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
            }
            return none;
        }

        // SendMessage to every MonoBehaviour of the object; true when one had the method.
        internal static bool Send(GameObject go, string name, object value)
        {
            bool got = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && Find(b.GetType(), name, value, true) != null)
                {
                    got = true;
                    Call(b, name, value, true);
                }
            return got;
        }

        static void Report(Exception e, Object context)
        {
            // Exceptions are written to standard error here; Unity reports them through its log
            // and console.
            Console.Error.WriteLine("Exception in " + context.GetType().Name + " on '" + context.name + "': " + e);
        }

        internal static Scene SceneByIndex(int index) => scenes.Find(s => s.index == index) ?? throw new ArgumentException("Level " + index + " is not registered");
        internal static Scene SceneByName(string name) => scenes.Find(s => s.name == name) ?? throw new ArgumentException("Level '" + name + "' is not registered");

        internal static AsyncOperation LoadScene(Scene scene, bool additive)
        {
            var op = new AsyncOperation();
            Action load = () =>
            {
                if (!additive)
                {
                    foreach (GameObject go in Roots)
                        if (!go.dontDestroy) DestroyNow(go);
                    Application.loadedLevel = scene.index;
                }
                scene.build();
                op.isDone = true;
            };
            // Outside a frame the scene loads at once, inside one it waits for the end of the
            // frame, so even an additive async load is done before the next frame, where Unity's
            // async loads may take several frames.
            if (inFrame) frameEnd.Add(load);
            else load();
            return op;
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabAssets.TryGetValue(path, out GameObject asset)) return asset;
            if (!prefabs.TryGetValue(path, out Func<GameObject> build)) return null;
            bool was = assetMode;
            assetMode = true;
            try { asset = build(); }
            finally { assetMode = was; }
            prefabAssets[path] = asset;
            return asset;
        }
    }
}
