// Stands in for Unity's engine (UnityEngine): the player loop. Time only moves when the host steps a frame;
// the engine keeps the scene's objects, runs the scripts' messages, Invoke calls, coroutines, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The entry the host (the example program, tests) drives the engine through.
    public static class Host
    {
        public static int Frame
        {
            get { return Engine.Frame; }
        }

        // Whether the game called Application.Quit.
        public static bool QuitRequested
        {
            get { return Engine.QuitRequested; }
        }

        // Destroys every object at once (no callbacks) and clears scenes, assets, PlayerPrefs, invokes,
        // coroutines and pending actions; time goes back to 0.
        public static void Reset()
        {
            Engine.Reset();
        }

        // One frame: Later actions, time, Start of new scripts, due Invokes, coroutines, Update, LateUpdate,
        // FixedUpdate, then the destroys and scene load asked during the frame.
        public static void Step(float seconds = 1f / 30f)
        {
            Engine.Step(seconds);
        }

        // Frames of 1/30 s until `seconds` have passed or `until()` holds; returns whether `until` was met.
        public static bool Run(float seconds, Func<bool> until = null)
        {
            const float frame = 1f / 30f;
            float elapsed = 0f;
            while (true)
            {
                if (until != null && until())
                {
                    return true;
                }
                if (elapsed >= seconds - 1e-4f)
                {
                    return false;
                }
                Step(frame);
                elapsed += frame;
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            Engine.Scenes[name] = build;
        }

        public static void RegisterAsset(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                Engine.SetInScene(go, false);
                Engine.Refresh(go);
            }
            Engine.Assets[path] = asset;
        }

        // A prefab for RegisterAsset: a GameObject kept out of the scene, so that its scripts do not run
        // (no Awake) until it is instantiated.
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, false);
        }

        // Runs at the start of the next frame.
        public static void Later(Action action)
        {
            Engine.LaterActions.Add(action);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        /// <summary>
        /// Advances only by the seconds of each step, unscaled; Unity's reads the real clock, so
        /// here it stays still between steps.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    internal sealed class LifeMethods
    {
        public MethodInfo Awake, Start, OnEnable, OnDisable, OnDestroy, Update, LateUpdate, FixedUpdate;
    }

    internal sealed class InvokeEntry
    {
        public MonoBehaviour Target;
        public string Method;
        public float Time;
        public float Rate;
    }

    internal static class Engine
    {
        public static int Frame;
        public static bool QuitRequested;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        public static readonly Dictionary<string, Object> Blanks = new Dictionary<string, Object>();
        public static readonly List<Action> LaterActions = new List<Action>();

        private static readonly HashSet<GameObject> All = new HashSet<GameObject>();
        private static readonly List<GameObject> Scene = new List<GameObject>();
        private static readonly List<MonoBehaviour> Scripts = new List<MonoBehaviour>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<GameObject> Dirty = new List<GameObject>();
        private static readonly Dictionary<Type, LifeMethods> Life = new Dictionary<Type, LifeMethods>();
        private static int _suspended;
        private static bool _inFrame;
        private static string _pendingScene;

        public static void Reset()
        {
            foreach (GameObject go in All)
            {
                go._destroyed = true;
                foreach (Component c in go._components)
                {
                    c._destroyed = true;
                }
            }
            foreach (Object asset in Assets.Values.Concat(Blanks.Values))
            {
                asset._destroyed = true;
            }
            All.Clear();
            Scene.Clear();
            Scripts.Clear();
            Invokes.Clear();
            Coroutines.Clear();
            DestroyQueue.Clear();
            Dirty.Clear();
            LaterActions.Clear();
            Scenes.Clear();
            Assets.Clear();
            Blanks.Clear();
            _suspended = 0;
            _inFrame = false;
            _pendingScene = null;
            Frame = 0;
            QuitRequested = false;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeSinceLevelLoad = 0f;
            Time.realtimeSinceStartup = 0f;
            Time.timeScale = 1f;
            PlayerPrefs.DeleteAll();
            Application.Reset();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        public static void Step(float seconds)
        {
            WWW.WaitInFlight(seconds);
            _inFrame = true;
            try
            {
                Frame++;
                Action[] later = LaterActions.ToArray();
                LaterActions.Clear();
                foreach (Action action in later)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                // Not capped here; Unity limits deltaTime to Time.maximumDeltaTime. For example, a
                // 1 s step with timeScale 1 gives a deltaTime of 1 here.
                Time.deltaTime = seconds * Time.timeScale;
                Time.time += Time.deltaTime;
                Time.timeSinceLevelLoad += Time.deltaTime;
                Time.realtimeSinceStartup += seconds;

                foreach (MonoBehaviour mb in Scripts.ToArray())
                {
                    if (!mb._destroyed && mb._enableCalled && !mb._started)
                    {
                        mb._started = true;
                        Call(mb, Methods(mb).Start);
                    }
                }
                RunInvokes();
                // Coroutines resume here, before Update; in Unity a yield of null resumes after
                // Update and before LateUpdate.
                RunCoroutines();
                RunFrameMethod(l => l.Update);
                RunFrameMethod(l => l.LateUpdate);
                // FixedUpdate runs exactly once per step, after LateUpdate, whatever the step's
                // length; Unity runs it zero or more times per frame on its fixed timestep, before
                // Update.
                RunFrameMethod(l => l.FixedUpdate);
                EndOfFrame();
            }
            finally
            {
                _inFrame = false;
            }
        }

        private static void RunFrameMethod(Func<LifeMethods, MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in Scripts.ToArray())
            {
                MethodInfo method = pick(Methods(mb));
                if (method != null && !mb._destroyed && mb._enableCalled && mb._started)
                {
                    Call(mb, method);
                }
            }
        }

        private static void EndOfFrame()
        {
            Scene.RemoveAll(go => !(go._listed = go._inScene));
            Scripts.RemoveAll(mb => mb._destroyed);
            Object[] due = DestroyQueue.ToArray();
            DestroyQueue.Clear();
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        // ---- objects and the scene ----

        public static void Track(GameObject go)
        {
            All.Add(go);
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return Scene.Where(go => go._inScene && !go._destroyed).ToArray();
        }

        public static void SetInScene(GameObject go, bool inScene)
        {
            if (inScene && !go._listed)
            {
                go._listed = true;
                Scene.Add(go);
            }
            go._inScene = inScene;
            foreach (Transform child in go.transform._children)
            {
                SetInScene(child.gameObject, inScene);
            }
        }

        public static void Suspend()
        {
            _suspended++;
        }

        public static void Resume()
        {
            _suspended--;
            while (_suspended == 0 && Dirty.Count > 0)
            {
                GameObject[] dirty = Dirty.ToArray();
                Dirty.Clear();
                foreach (GameObject go in dirty)
                {
                    Refresh(go);
                }
            }
        }

        // Brings the life cycle of a GameObject tree in line with its state: Awake and OnEnable when it becomes
        // active in the scene, OnDisable (and its coroutines stop) when it leaves.
        public static void Refresh(GameObject go)
        {
            if (_suspended > 0)
            {
                Dirty.Add(go);
                return;
            }
            if (go._destroyed)
            {
                return;
            }
            bool active = go._inScene && go.activeInHierarchy;
            go._lifeActive = active;
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Sync(mb);
                    if (!active)
                    {
                        StopCoroutines(mb);
                    }
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        public static void SyncBehaviour(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb != null && mb._gameObject != null)
            {
                Sync(mb);
            }
        }

        public static void Sync(MonoBehaviour mb)
        {
            if (mb._destroyed)
            {
                return;
            }
            GameObject go = mb._gameObject;
            if (_suspended > 0)
            {
                Dirty.Add(go);
                return;
            }
            go._lifeActive = go._inScene && go.activeInHierarchy;
            if (!go._lifeActive)
            {
                if (mb._enableCalled)
                {
                    mb._enableCalled = false;
                    Call(mb, Methods(mb).OnDisable);
                }
                return;
            }
            if (!mb._awoken)
            {
                mb._awoken = true;
                Scripts.Add(mb);
                Call(mb, Methods(mb).Awake);
                if (mb._destroyed || !go._lifeActive)
                {
                    return;
                }
            }
            if (mb._enabled && !mb._enableCalled)
            {
                mb._enableCalled = true;
                Call(mb, Methods(mb).OnEnable);
            }
            else if (!mb._enabled && mb._enableCalled)
            {
                mb._enableCalled = false;
                Call(mb, Methods(mb).OnDisable);
            }
        }

        public static void ScheduleDestroy(Object obj)
        {
            DestroyQueue.Add(obj);
        }

        public static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DisableTree(go);
                DestroyTree(go);
                go.transform.SetParentRaw(null);
                return;
            }
            Component component = obj as Component;
            // Destroying a Transform does nothing here and is silent; Unity also refuses it, but
            // logs an error.
            if (component is Transform)
            {
                return;
            }
            if (component != null)
            {
                MonoBehaviour mb = component as MonoBehaviour;
                if (mb != null)
                {
                    if (mb._enableCalled)
                    {
                        mb._enableCalled = false;
                        Call(mb, Methods(mb).OnDisable);
                    }
                    if (mb._awoken)
                    {
                        Call(mb, Methods(mb).OnDestroy);
                    }
                    Forget(mb);
                }
                if (component._gameObject != null)
                {
                    component._gameObject._components.Remove(component);
                }
            }
            obj._destroyed = true;
        }

        private static void DisableTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb._enableCalled && !mb._destroyed)
                {
                    mb._enableCalled = false;
                    Call(mb, Methods(mb).OnDisable);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                DisableTree(child.gameObject);
            }
        }

        private static void DestroyTree(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb._awoken && !mb._destroyed)
                {
                    Call(mb, Methods(mb).OnDestroy);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go._components)
            {
                c._destroyed = true;
                if (c is MonoBehaviour)
                {
                    Forget((MonoBehaviour)c);
                }
            }
            go._destroyed = true;
            go._lifeActive = false;
            go._inScene = false;
            All.Remove(go);
        }

        private static void Forget(MonoBehaviour mb)
        {
            Invokes.RemoveAll(i => i.Target == (object)mb);
            StopCoroutines(mb);
        }

        public static IEnumerable<Object> FindObjectsOfType(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- scripts' methods ----

        private static LifeMethods Methods(MonoBehaviour mb)
        {
            Type type = mb.GetType();
            LifeMethods life;
            if (!Life.TryGetValue(type, out life))
            {
                life = new LifeMethods
                {
                    Awake = FindMethod(type, "Awake"),
                    Start = FindMethod(type, "Start"),
                    OnEnable = FindMethod(type, "OnEnable"),
                    OnDisable = FindMethod(type, "OnDisable"),
                    OnDestroy = FindMethod(type, "OnDestroy"),
                    Update = FindMethod(type, "Update"),
                    LateUpdate = FindMethod(type, "LateUpdate"),
                    FixedUpdate = FindMethod(type, "FixedUpdate")
                };
                Life[type] = life;
            }
            return life;
        }

        // The script's own method of that name without parameters, public or private, from the most derived class.
        private static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static void Call(MonoBehaviour mb, MethodInfo method)
        {
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            // Any message returning an IEnumerator is started as a coroutine here, Update
            // included; Unity allows this for Start and event messages such as collisions, but
            // reports an Update coroutine as a script error.
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(mb, routine);
            }
        }

        // ---- Invoke ----

        public static void AddInvoke(MonoBehaviour mb, string methodName, float time, float repeatRate)
        {
            Invokes.Add(new InvokeEntry { Target = mb, Method = methodName, Time = Time.time + time, Rate = repeatRate });
        }

        public static void CancelInvoke(MonoBehaviour mb, string methodName)
        {
            Invokes.RemoveAll(i => i.Target == (object)mb && (methodName == null || i.Method == methodName));
        }

        public static bool IsInvoking(MonoBehaviour mb, string methodName)
        {
            return Invokes.Any(i => i.Target == (object)mb && i.Method == methodName);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in Invokes.Where(i => i.Time <= Time.time).OrderBy(i => i.Time).ToList())
            {
                // a script waiting for its Start (added during this frame's Start calls) is invoked once started, as in Unity
                if (!Invokes.Contains(entry) || (entry.Target._enableCalled && !entry.Target._started))
                {
                    continue;
                }
                if (entry.Rate > 0f)
                {
                    entry.Time += entry.Rate;
                }
                else
                {
                    Invokes.Remove(entry);
                }
                if (entry.Target._destroyed)
                {
                    Invokes.Remove(entry);
                    continue;
                }
                MethodInfo method = FindMethod(entry.Target.GetType(), entry.Method);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.Target.GetType().Name + "." + entry.Method + " couldn't be called.");
                    continue;
                }
                Call(entry.Target, method);
            }
        }

        // ---- coroutines ----

        public static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            GameObject go = mb._gameObject;
            if (go == null || !go._inScene || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (go != null ? go.name : "") + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(mb, routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        public static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in Coroutines)
            {
                if (c.Owner == (object)mb)
                {
                    c.Done = true;
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.Done)
                {
                    continue;
                }
                if (c.Owner._destroyed)
                {
                    c.Done = true;
                    continue;
                }
                if (IsReady(c))
                {
                    Advance(c);
                }
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        private static bool IsReady(Coroutine c)
        {
            if (Frame < c.ReadyFrame)
            {
                return false;
            }
            object waiting = c.Waiting;
            if (waiting is WaitForSeconds)
            {
                return Time.time >= c.WaitUntil;
            }
            if (waiting is WWW)
            {
                return ((WWW)waiting).isDone;
            }
            if (waiting is AsyncOperation)
            {
                return ((AsyncOperation)waiting).isDone;
            }
            if (waiting is Coroutine)
            {
                return ((Coroutine)waiting).Done;
            }
            // Any other yielded value, null included, resumes on the next step's coroutine pass,
            // with no special timing for Unity's end-of-frame or fixed-update waits.
            return true;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested, in place.
        private static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Done = true;
                    return;
                }
                if (c.Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0)
                    {
                        c.Done = true;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    c.Stack.Push((IEnumerator)yielded);
                    continue;
                }
                c.Waiting = yielded;
                c.ReadyFrame = Frame + 1;
                if (yielded is WaitForSeconds)
                {
                    c.WaitUntil = Time.time + ((WaitForSeconds)yielded).Seconds;
                }
                return;
            }
        }

        // ---- scenes ----

        public static void LoadLevel(string name)
        {
            if (_inFrame)
            {
                _pendingScene = name;
            }
            else
            {
                LoadScene(name);
            }
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation operation = new AsyncOperation();
            // The whole load runs in one go at the start of the next step, before time advances,
            // and only then does isDone turn true; Unity loads in the background and may take
            // several frames.
            Host.Later(() =>
            {
                LoadScene(name);
                operation.Complete();
            });
            return operation;
        }

        // Destroys every root object not kept by DontDestroyOnLoad, then builds the scene the host registered.
        private static void LoadScene(string name)
        {
            Action build;
            if (!Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform._parent == null && !go._keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Time.timeSinceLevelLoad = 0f;
            Suspend();
            try
            {
                build();
            }
            finally
            {
                Resume();
            }
        }

        // ---- assets ----

        public static Object LoadAsset(string path, Type type)
        {
            Object asset;
            if (Assets.TryGetValue(path, out asset))
            {
                GameObject prefab = asset as GameObject;
                if (prefab != null && typeof(Component).IsAssignableFrom(type))
                {
                    return prefab.GetComponent(type);
                }
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            // A path with no registered asset gives a blank object here, made once per path (and
            // per type for non-GameObject assets) and reused on later loads; Unity's
            // Resources.Load gives null for a missing path.
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Object blank;
                if (!Blanks.TryGetValue(path, out blank))
                {
                    GameObject go = new GameObject(name, false);
                    go.IsBlankPrefab = true;
                    blank = go;
                    Blanks[path] = blank;
                }
                return typeof(Component).IsAssignableFrom(type) ? ((GameObject)blank).GetComponent(type) : blank;
            }
            string key = path + "|" + type.FullName;
            Object art;
            if (!Blanks.TryGetValue(key, out art))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                art = (Object)Activator.CreateInstance(type, true);
                art.name = name;
                Blanks[key] = art;
            }
            return art;
        }

        public static bool IsEngineBase(Type type)
        {
            return type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component) || type == typeof(Object) || type == typeof(object);
        }

        // Types of the engine and plug-ins, as opposed to the project's own (DG.*, Zenrorel.*, PridaTor.*, global game classes).
        public static bool IsOutsideType(Type type)
        {
            string ns = type.Namespace ?? "";
            if (ns.Length == 0)
            {
                return type.Name.StartsWith("tk2d") || type.Name.StartsWith("PlayMaker") || type.Name.StartsWith("Localizedtk2d");
            }
            foreach (string project in new[] { "DG", "Zenrorel", "PridaTor", "DungeonHunters" })
            {
                if (ns == project || ns.StartsWith(project + "."))
                {
                    return false;
                }
            }
            return true;
        }

        // Gives a component on a blank prefab blank objects for its null inspector fields of engine or plug-in types.
        public static void FillBlankFields(Component component, int depth)
        {
            if (depth > 2)
            {
                return;
            }
            for (Type type = component.GetType(); !IsEngineBase(type); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
                    {
                        continue;
                    }
                    if (field.GetValue(component) != null)
                    {
                        continue;
                    }
                    Type ft = field.FieldType;
                    object blank = null;
                    if (ft == typeof(GameObject))
                    {
                        blank = BlankChild(component, field.Name);
                    }
                    else if (ft == typeof(Transform))
                    {
                        blank = BlankChild(component, field.Name).transform;
                    }
                    else if (typeof(Component).IsAssignableFrom(ft))
                    {
                        if (!ft.IsAbstract && IsOutsideType(ft))
                        {
                            blank = BlankChild(component, field.Name).AddComponent(ft, depth + 1);
                        }
                    }
                    else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        Object art = (Object)Activator.CreateInstance(ft, true);
                        art.name = field.Name;
                        blank = art;
                    }
                    if (blank != null)
                    {
                        field.SetValue(component, blank);
                    }
                }
            }
        }

        private static GameObject BlankChild(Component owner, string name)
        {
            GameObject child = new GameObject(name, false);
            child.IsBlankPrefab = true;
            child.transform.SetParent(owner.transform, false);
            return child;
        }
    }
}
