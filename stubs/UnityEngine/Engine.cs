// Part of the stand-in for the Unity engine: the player loop (life cycle, coroutines, destroy,
// scenes, Instantiate) and EngineHost, the members only the host (example, tests) uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs the player loop for this assembly's UnityEngine classes. It keeps every GameObject in
    /// Objects and calls Awake, OnEnable, Start, Update and the other script methods by reflection.
    /// It steps coroutines and Invoke timers, holds destruction until the end of a frame and builds
    /// scenes from builders the host registers. Time only advances in Frame. While Suspended is
    /// above zero, the life cycle is held back, so a scene, prefab or clone being built gets Awake
    /// and OnEnable only once it is whole.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Timer> _timers = new List<Timer>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<string, AsyncOperation>> _pendingScenes = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<(Type, string), (MethodInfo Method, Type Parameter)[]> _methods = new Dictionary<(Type, string), (MethodInfo, Type)[]>();
        static readonly System.Diagnostics.Stopwatch _frameClock = System.Diagnostics.Stopwatch.StartNew();
        internal static bool InFrame;
        internal static int Suspended;
        internal static int PendingRequests;

        class Timer
        {
            public double At;
            public Object Owner;
            public Action Action;
        }

        internal static bool IsAsset(GameObject go) { return go.transform.root.gameObject._asset; }

        internal static IEnumerable<GameObject> SceneObjects() { return Objects.Where(g => !g._destroyed && !IsAsset(g)).ToList(); }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.gameObject);
                for (int i = t._children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t._children[i]);
                }
            }
            return list;
        }

        static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects)
        {
            return objects.SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>Every live object and component of the type, inactive ones and prefabs included.</summary>
        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in Objects.Where(g => !g._destroyed).ToList())
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go._components.Where(type.IsInstanceOfType).ToList())
                {
                    yield return c;
                }
            }
        }

        // ---- components and life cycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(go.transform))
                {
                    go.ReplaceTransform((Transform)CreateInstance(type));
                }
                return go.transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponent(rc.Required) is null)
                {
                    AddComponent(go, rc.Required);
                }
            }
            // This stub has no DisallowMultipleComponent check, so a second copy of such a script
            // is always added. Unity refuses to add it and logs an error.
            var c = (Component)CreateInstance(type);
            c._gameObject = go;
            go._components.Add(c);
            if (c is MonoBehaviour mb)
            {
                RefreshBehaviour(mb);
            }
            return c;
        }

        static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Brings every script of the object and its children in line with their active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (Suspended > 0)
            {
                return;
            }
            foreach (var mb in Behaviours(Subtree(go)))
            {
                RefreshBehaviour(mb);
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (Suspended > 0 || mb._destroyed)
            {
                return;
            }
            if (!mb.gameObject.activeInHierarchy)
            {
                Disable(mb);
                StopCoroutines(mb, c => true);
                return;
            }
            if (!mb._awoken)
            {
                mb._awoken = true;
                CallMethod(mb, "Awake", null);
            }
            if (mb._destroyed || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.enabled)
            {
                Disable(mb);
            }
            else if (!mb._enabledCalled)
            {
                mb._enabledCalled = true;
                CallMethod(mb, "OnEnable", null);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb._enabledCalled)
            {
                mb._enabledCalled = false;
                CallMethod(mb, "OnDisable", null);
            }
        }

        // ---- messages ----

        // The methods of that name with no or one parameter (Parameter null for none), found once per type.
        static (MethodInfo Method, Type Parameter)[] FindMethods(Type type, string name)
        {
            if (!_methods.TryGetValue((type, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
                }
                _methods[(type, name)] = found = list.Select(m => (m, m.GetParameters().FirstOrDefault()?.ParameterType)).ToArray();
            }
            return found;
        }

        static (MethodInfo Method, Type Parameter) PickMethod(Type type, string name, object arg)
        {
            var methods = FindMethods(type, name);
            var plain = methods.FirstOrDefault(m => m.Parameter == null);
            if (arg != null)
            {
                var match = methods.FirstOrDefault(m => m.Parameter != null && m.Parameter.IsInstanceOfType(arg));
                return match.Method != null ? match : plain;
            }
            return plain.Method != null ? plain : methods.FirstOrDefault();
        }

        /// <summary>Calls a script method by name; a method returning IEnumerator runs as a coroutine. False when it has none.</summary>
        internal static bool CallMethod(object target, string name, object arg)
        {
            var (method, parameter) = PickMethod(target.GetType(), name, arg);
            if (method == null)
            {
                return false;
            }
            object result;
            try
            {
                object[] args = parameter == null ? null : new[] { arg ?? (parameter.IsValueType ? Activator.CreateInstance(parameter) : null) };
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return true;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb)
            {
                StartCoroutine(mb, routine);
            }
            return true;
        }

        internal static void SendMessage(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in targets.ToList())
            {
                foreach (var mb in go._components.OfType<MonoBehaviour>().ToList())
                {
                    received |= !mb._destroyed && CallMethod(mb, name, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = owner };
            c.Stack.Push(routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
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
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Wait = y;
                c.SteppedFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    c.WaitUntil = Time.Now + w.Seconds;
                }
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.Wait)
            {
                case WaitForEndOfFrame _:
                    return false;
                case WaitForSeconds _:
                    return Time.Now >= c.WaitUntil - 1e-7;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return c.SteppedFrame < Time.frameCount;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToList())
            {
                if (!c.Done && (endOfFrame ? c.Wait is WaitForEndOfFrame : Ready(c)))
                {
                    Step(c);
                }
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in _coroutines)
            {
                if (ReferenceEquals(c.Owner, owner) && match(c))
                {
                    c.Done = true;
                }
            }
        }

        internal static void AddTimer(float delay, Object owner, Action action)
        {
            _timers.Add(new Timer { At = Time.Now + delay, Owner = owner, Action = action });
        }


        static void RunTimers()
        {
            foreach (var t in _timers.Where(t => t.At <= Time.Now + 1e-7).OrderBy(t => t.At).ToList())
            {
                _timers.Remove(t);
                if (!t.Owner._destroyed)
                {
                    try
                    {
                        t.Action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj) && !_destroyQueue.Contains(obj))
            {
                _destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                var objects = Subtree(go);
                var behaviours = Behaviours(objects);
                foreach (var mb in behaviours)
                {
                    Disable(mb);
                }
                foreach (var mb in behaviours.Where(b => b._awoken && !b._destroyed))
                {
                    CallMethod(mb, "OnDestroy", null);
                }
                foreach (var g in objects)
                {
                    foreach (var c in g._components)
                    {
                        Forget(c);
                    }
                    g._destroyed = true;
                }
                go.transform._parent?._children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb._awoken)
                    {
                        CallMethod(mb, "OnDestroy", null);
                    }
                }
                Forget(c);
                c.gameObject._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
            }
            c._destroyed = true;
        }

        static void ProcessDestroyQueue()
        {
            while (_destroyQueue.Count > 0)
            {
                var batch = _destroyQueue.ToList();
                _destroyQueue.Clear();
                batch.ForEach(DestroyNow);
            }
            Objects.RemoveAll(g => g._destroyed);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // This stub marks the root of any object it is given. Unity only honours
                // DontDestroyOnLoad for root GameObjects, or components on them, and for any other
                // object logs a warning and keeps nothing.
                go.transform.root.gameObject._dontDestroy = true;
            }
        }

        // ---- scenes ----

        internal static AsyncOperation LoadLevel(string name)
        {
            var op = new AsyncOperation();
            if (InFrame)
            {
                _pendingScenes.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            }
            else
            {
                DoLoadLevel(name, op);
            }
            return op;
        }

        static void DoLoadLevel(string name, AsyncOperation op)
        {
            if (!Scenes.TryGetValue(name, out var builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered by the host.");
                op.isDone = true;
                return;
            }
            foreach (var root in SceneObjects().Where(g => g.transform.parent is null && !g._dontDestroy))
            {
                DestroyNow(root);
            }
            ProcessDestroyQueue();
            Application.LoadedLevelName = name;
            Suspended++;
            try
            {
                builder();
            }
            finally
            {
                Suspended--;
            }
            // Like Unity: Awake and OnEnable run once the whole scene exists.
            foreach (var root in SceneObjects().Where(g => g.transform.parent is null))
            {
                Refresh(root);
            }
            op.isDone = true;
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            Suspended++;
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component)
                    {
                        CopyFields(pair.Key, pair.Value, map, false);
                    }
                }
                clone.name = source.name + "(Clone)";
            }
            finally
            {
                Suspended--;
            }
            Refresh(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform) { tag = source.tag };
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source._components.Where(c => !(c is Transform) && !c._destroyed))
            {
                var copy = (Component)CreateInstance(c.GetType());
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform._children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform._parent = go.transform;
                go.transform._children.Add(childClone.transform);
            }
            return go;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

        // Unity serialisation rules for scripts; engine components copy all their state.
        static bool IsSerialized(FieldInfo f, bool engine)
        {
            if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            if (engine)
            {
                return true;
            }
            if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
            {
                return false;
            }
            Type t = f.FieldType;
            Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;
            return element.IsValueType || element == typeof(string) || typeof(Object).IsAssignableFrom(element)
                || (element.IsDefined(typeof(SerializableAttribute), false) && !element.IsAbstract && !element.IsInterface && !element.IsGenericType);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool engine, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engineField = engine || IsEngineType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f, engineField))
                    {
                        f.SetValue(dst, CloneValue(f.GetValue(src), map, engineField, depth));
                    }
                }
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, bool engine, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CloneValue(array.GetValue(i), map, engine, depth), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(CloneValue(item, map, engine, depth));
                    }
                    return newList;
                case IDictionary dict:
                    var newDict = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry e in dict)
                    {
                        newDict[e.Key] = CloneValue(e.Value, map, engine, depth);
                    }
                    return newDict;
            }
            Type type = value.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false) || depth > 7 || type.IsGenericType && !engine)
            {
                return value;
            }
            var copy = CreateInstance(type);
            CopyFields(value, copy, map, engine, depth + 1);
            return copy;
        }

        // ---- frames ----

        internal static void Frame()
        {
            // While downloads are in flight a frame lasts at least 1/60 s of real time, so
            // time-outs measured in frames stay true to real time.
            if (PendingRequests > 0)
            {
                double wait = Time.FrameSeconds - _frameClock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            _frameClock.Restart();
            InFrame = true;
            try
            {
                Input.BeginFrame();
                Time.Advance();
                // Scripts made later in the frame have not started, so one list serves the frame.
                var behaviours = RunStarts();
                // FixedUpdate runs exactly once per frame here, just before Update. Unity runs it
                // zero or more times per frame, depending on the fixed time step and the time that
                // has passed.
                Each(behaviours, "FixedUpdate");
                Each(behaviours, "Update");
                RunCoroutines(false);
                RunTimers();
                Each(behaviours, "LateUpdate");
                RunCoroutines(true);
                ProcessDestroyQueue();
                var scenes = _pendingScenes.ToList();
                _pendingScenes.Clear();
                foreach (var scene in scenes)
                {
                    DoLoadLevel(scene.Key, scene.Value);
                }
            }
            finally
            {
                Input.EndFrame();
                InFrame = false;
            }
        }

        // Starts the scripts that are due, and hands back the scene's scripts once none is left.
        static List<MonoBehaviour> RunStarts()
        {
            for (int pass = 0; pass < 20; pass++)
            {
                var behaviours = Behaviours(SceneObjects());
                var pending = behaviours.Where(mb => mb._enabledCalled && !mb._started).ToList();
                if (pending.Count == 0)
                {
                    return behaviours;
                }
                foreach (var mb in pending)
                {
                    if (mb._enabledCalled && !mb._started && !mb._destroyed)
                    {
                        mb._started = true;
                        CallMethod(mb, "Start", null);
                    }
                }
            }
            return Behaviours(SceneObjects());
        }

        static void Each(IEnumerable<MonoBehaviour> behaviours, string message)
        {
            foreach (var mb in behaviours)
            {
                if (mb._started && mb._enabledCalled && !mb._destroyed)
                {
                    CallMethod(mb, message, null);
                }
            }
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (var mb in Behaviours(SceneObjects().Where(g => g.activeInHierarchy)))
            {
                if (!mb._destroyed)
                {
                    CallMethod(mb, message, arg);
                }
            }
        }

        internal static void Reset()
        {
            _pendingScenes.Clear();
            foreach (var go in Objects.Where(g => g.transform.parent is null).ToList())
            {
                go._asset = false;
                DestroyNow(go);
            }
            Objects.Clear();
            _coroutines.Clear();
            _timers.Clear();
            _destroyQueue.Clear();
            Scenes.Clear();
            Prefabs.Clear();
            Suspended = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Drop();
            Random.Reset();
            Application.LoadedLevelName = "";
            Screen.Width = 1080;
            Screen.Height = 1920;
            EngineHost.Errors.Clear();
        }
    }

    /// <summary>What only the host (example, tests) calls: scenes, prefabs, frames, input, events.</summary>
    public static class EngineHost
    {
        /// <summary>Messages of Debug.LogError and Debug.LogException since the start or the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Application.LoadLevel(name) destroys the scene objects and calls this builder.</summary>
        public static void RegisterScene(string name, Action builder) { Engine.Scenes[name] = builder; }

        /// <summary>Keeps the object (taken out of its parent) as an asset: out of the scene, no life cycle,
        /// kept across scene loads. Resources.Load(path) returns it.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab._asset = true;
            prefab.transform.SetParent(null, false);
            Engine.Refresh(prefab);
            Engine.Prefabs[path] = prefab;
        }

        /// <summary>Builds a prefab with the life cycle held back (so no Awake runs while it is built), then registers it.</summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            GameObject prefab;
            Engine.Suspended++;
            try
            {
                prefab = build();
            }
            finally
            {
                Engine.Suspended--;
            }
            RegisterPrefab(path, prefab);
            return prefab;
        }

        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
            set { Application.PersistentPath = value; PlayerPrefs.Drop(); }
        }

        public static void SetScreenSize(int width, int height) { Screen.Width = width; Screen.Height = height; }

        /// <summary>One frame of 1/60 s: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame, destroy, scene load.</summary>
        public static void Frame() { Engine.Frame(); }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Engine.Frame();
            }
        }

        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Time.FrameSeconds - 1e-4)); }

        /// <summary>A touch (in screen pixels, origin bottom-left) seen by Input during the next frame only.</summary>
        public static void InjectTouch(Vector2 screenPos, TouchPhase phase = TouchPhase.Began) { Input.AddTouch(screenPos, phase); }

        /// <summary>Mouse button 0 goes down and up at this position during the next frame.</summary>
        public static void InjectMouseClick(Vector2 screenPos) { Input.AddMouse(screenPos, true, true); }
        public static void InjectMouseDown(Vector2 screenPos) { Input.AddMouse(screenPos, true, false); }
        public static void InjectMouseUp(Vector2 screenPos) { Input.AddMouse(screenPos, false, true); }

        /// <summary>GetKeyDown, GetKey and GetKeyUp answer true for this key during the next frame.</summary>
        public static void InjectKey(KeyCode key) { Input.AddKey(key); }

        /// <summary>Calls OnApplicationPause(paused) on every script of the active objects.</summary>
        public static void SendApplicationPause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

        /// <summary>Stands in for an animation clip event: after SetTrigger(trigger) on this
        /// Animator (or on its clones), method is sent by SendMessage to its object after delay seconds.</summary>
        public static void AddAnimationEvent(Animator animator, string trigger, string method, float delay)
        {
            animator.Events.Add(new Animator.Event { Trigger = trigger, Method = method, Delay = delay });
        }

        /// <summary>Destroys every object (DontDestroyOnLoad and prefabs too), forgets scenes and prefabs,
        /// puts time back to 0 and drops the PlayerPrefs cache.</summary>
        public static void Reset() { Engine.Reset(); }
    }
}
