// Part of the stand-in for the Unity engine: objects, game objects, components, transforms, scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;

        [NonSerialized] internal bool _destroyed;
        [NonSerialized] readonly int _id = ++_nextId;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        internal static bool IsNull(Object o) { return o is null || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>
        /// Only the one-argument overloads exist here; Unity's Instantiate also has overloads
        /// taking a parent, or a position and rotation.
        /// </summary>
        public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool _asset;
        [NonSerialized] internal bool _dontDestroy;
        [NonSerialized] Transform _transform;

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            _transform = rectTransform ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here; Unity throws a UnityException when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed)
                {
                    return false;
                }
                for (Transform t = _transform; t is not null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf || t._gameObject._asset)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Engine.Refresh(this);
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = _transform;
            t._gameObject = this;
            t.CopyFrom(old);
            t._parent = old._parent;
            if (old._parent is not null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = t;
            }
            t._children.AddRange(old._children);
            foreach (var child in t._children)
            {
                child._parent = t;
            }
            _components[_components.IndexOf(old)] = t;
            _transform = t;
            old._destroyed = true;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed); }
        internal Component[] GetComponents(Type type) { return _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Subtree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(typeof(T))).Cast<T>().ToArray();
        }

        /// <summary>
        /// Internal here, so game code reaches SendMessage only through Component; Unity's
        /// GameObject.SendMessage is public.
        /// </summary>
        internal void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.SendMessage(new[] { this }, methodName, value, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        /// <summary>Sent to this object and its children that are active in the hierarchy.</summary>
        internal void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            Engine.SendMessage(Engine.Subtree(this).Where(g => g.activeInHierarchy).ToList(), methodName, parameter, options);
        }

        /// <summary>Finds an active object by name.</summary>
        public static GameObject Find(string name)
        {
            // Matches the whole name only; Unity's GameObject.Find also accepts a path of names
            // separated by '/'.
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject?.transform; } }
        public override string name { get { return _gameObject?.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, parameter, options); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            var targets = new List<GameObject>();
            for (Transform t = transform; t is not null; t = t._parent)
            {
                targets.Add(t._gameObject);
            }
            Engine.SendMessage(targets.Where(g => g.activeInHierarchy), methodName, value, options);
        }
    }

    /// <summary>Position and scale in a parent-child hierarchy; world position composes the parents' positions and scales.</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Vector3 _localScale = Vector3.one;

        internal void CopyFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localScale = other._localScale;
        }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }

        /// <summary>
        /// Internal here, while Unity exposes root as a public property; the same holds for
        /// lossyScale.
        /// </summary>
        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent is not null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount { get { return _children.Count; } }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return _parent is null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value); }
        }


        internal Vector3 lossyScale { get { return _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

        Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
        Vector3 InverseTransformPoint(Vector3 p) { return Divide(p - position, lossyScale); }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent))
            {
                return;
            }
            // Only position and scale are carried over when worldPositionStays is true; Unity also
            // keeps the world rotation, which this Transform does not have.
            Vector3 pos = position, scale = lossyScale;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                _localScale = p is null ? scale : Divide(scale, p.lossyScale);
            }
            Engine.Refresh(_gameObject);
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list; Unity throws a
        /// UnityException instead.
        /// </summary>
        public Transform GetChild(int index) { return _children[index]; }
        public bool IsChildOf(Transform p) { for (Transform t = this; t is not null; t = t._parent) { if (ReferenceEquals(t, p)) return true; } return false; }

        /// <summary>Finds a descendant by "a/b/c" path of child names (inactive ones included).</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                t = t._children.FirstOrDefault(c => c.name == part);
                if (t is null)
                {
                    return null;
                }
            }
            return t;
        }

        [Obsolete("FindChild has been deprecated. Use Transform.Find instead.")]
        public Transform FindChild(string path) { return Find(path); }

        // Enumerates by index over the live child list, like Unity.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                yield return _children[i];
            }
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb)
                {
                    Engine.RefreshBehaviour(mb);
                }
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _enabledCalled, _started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal double WaitUntil;
        internal int SteppedFrame;
        internal bool Done;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone exists here; Unity's AsyncOperation also has progress, priority and
        /// allowSceneActivation.
        /// </summary>
        public bool isDone { get; internal set; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>AddComponent adds the required component first when it is missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type Required;
        /// <summary>
        /// Takes a single type; Unity's RequireComponent also has constructors for two or three
        /// required types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { Required = requiredComponent; }
    }
}
