// Stand-in for the Unity engine (UnityEngine): objects, components and behaviours, with the members that
// the app, the other stand-ins and the console player call. It renders nothing; EngineHost runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a._destroyed;
            bool bGone = b is null || b._destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => this == other as Object;

        public override int GetHashCode() => base.GetHashCode();

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type)
        {
            // Only components of active objects are searched, so asking for GameObject finds
            // nothing here, unlike Unity, which returns the active GameObjects.
            var found = EngineHost.ActiveComponents().Where(type.IsInstanceOfType).ToArray();
            var result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static void DontDestroyOnLoad(Object target)
        {
            var gameObject = target as GameObject ?? ((Component)target).gameObject;
            // A child object marks its root as kept, unlike Unity, which keeps only root objects
            // and warns for any other.
            gameObject.transform.root.gameObject._kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;
        internal bool _kept;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            transform = (Transform)Attach(transformType);
            EngineHost.Created(this);
            foreach (var type in components.Where(t => t != transformType))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            _active = value;
            if (wasActive != activeInHierarchy)
            {
                EngineHost.ActiveChanged(this, !wasActive);
            }
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.Type) == null)
                {
                    AddComponent(required.Type);
                }
            }

            var component = Attach(type);
            EngineHost.Added(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>() =>
            activeInHierarchy
                ? GetComponents<T>().Concat(transform._children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray()
                : new T[0];

        /// <summary>
        /// Takes a path from a root object, as "Root/Child/Grandchild"; finds active objects only.
        /// </summary>
        public static GameObject Find(string path)
        {
            // A name without a slash matches root objects only, unlike Unity, which then finds an
            // active object of that name at any depth.
            var names = path.Split('/');
            var found = EngineHost.Roots.FirstOrDefault(o => o.name == names[0] && o.activeSelf)?.transform;
            foreach (var name in names.Skip(1))
            {
                found = found?._children.FirstOrDefault(c => c.name == name && c.gameObject.activeSelf);
            }

            return found?.gameObject;
        }

        private Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            _components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    if (this is MonoBehaviour behaviour && behaviour._awoken && gameObject.activeInHierarchy)
                    {
                        behaviour.Send(value ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        internal bool _awoken;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(c => c.Owner == this && c.Routine == routine);

        /// <summary>
        /// Calls the message method of that name, public or not, as the engine does; an exception is
        /// logged and play goes on.
        /// </summary>
        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }

                _messages[key] = method;
            }

            try
            {
                // A Start declared as IEnumerator is called but its enumerator is dropped, so its
                // body never runs, unlike Unity, which runs it as a coroutine.
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }

        internal Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set
            {
                // The local position is kept on reparenting, so the world position moves, unlike
                // Unity, where setting parent keeps the world position.
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
            }
        }

        public Transform root => _parent is null ? this : _parent.root;

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public Vector3 position
        {
            // Parent scale is left out here, unlike Unity, where a parent's scale also scales its
            // child's offset.
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            Type = requiredComponent;
        }

        internal Type Type { get; }
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message)
        {
        }
    }
}
