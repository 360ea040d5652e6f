// Stand-in for the Unity engine (UnityEngine): its frame loop, coroutines and scene loading. EngineHost is
// not an engine API: it is how the console player (example/) plays the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Each frame moves the clock on by this fixed step, unlike Unity, whose frame time follows
        /// the real time each frame takes.
        /// </summary>
        public const float FRAME_TIME = 0.02f;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static bool _building;
        private static int _frame;
        private static double _time;
        private static string _activeScene;
        private static string _pendingScene;
        private static AsyncOperation _pendingLoad;

        /// <summary>
        /// The viewer's trigger.
        /// </summary>
        public static bool TriggerHeld { get; set; }

        public static IEnumerable<GameObject> Roots => _objects.Where(o => o.transform.parent is null);

        /// <summary>
        /// Forgets the objects, scenes and settings of an earlier run in this process.
        /// </summary>
        public static void Reset()
        {
            _objects.Clear();
            _coroutines.Clear();
            _scenes.Clear();
            _frame = 0;
            _time = 0;
            _pendingScene = null;
            TriggerHeld = false;
            XRSettings.enabled = false;
            SceneManager.Reset();
        }

        /// <summary>
        /// Registers what the engine would load from the scene file of that name.
        /// </summary>
        public static void AddScene(string name, Action build) => _scenes[name] = build;

        public static void StartScene(string name) => Build(name);

        public static void Frame()
        {
            _frame++;
            _time += FRAME_TIME;
            if (_pendingScene != null)
            {
                LoadPendingScene();
            }

            foreach (var behaviour in LiveBehaviours().Where(b => !b._started))
            {
                behaviour._started = true;
                behaviour.Send("Start");
            }

            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Send("Update");
                }
            }

            foreach (var coroutine in _coroutines.ToArray())
            {
                if (!coroutine.Done && coroutine.YieldFrame < _frame && IsReady(coroutine))
                {
                    Advance(coroutine);
                }
            }

            foreach (var coroutine in _coroutines.ToArray())
            {
                if (!coroutine.Done && coroutine.Wait is WaitForEndOfFrame)
                {
                    Advance(coroutine);
                }
            }

            _coroutines.RemoveAll(c => c.Done);
        }

        /// <summary>
        /// Sends OnApplicationQuit, then destroys every object.
        /// </summary>
        public static void Quit()
        {
            foreach (var behaviour in LiveBehaviours())
            {
                behaviour.Send("OnApplicationQuit");
            }

            foreach (var root in Roots.ToList())
            {
                Destroy(root);
            }
        }

        internal static IEnumerable<Component> ActiveComponents() =>
            _objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components).ToList();

        internal static void Created(GameObject gameObject) => _objects.Add(gameObject);

        internal static void Added(Component component)
        {
            if (!_building && component is MonoBehaviour behaviour && component.gameObject.activeInHierarchy)
            {
                Wake(behaviour);
            }
        }

        internal static void ActiveChanged(GameObject gameObject, bool active)
        {
            if (_building)
            {
                return;
            }

            foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                if (active)
                {
                    Wake(behaviour);
                }
                else
                {
                    if (behaviour.enabled && behaviour._awoken)
                    {
                        behaviour.Send("OnDisable");
                    }

                    StopCoroutines(c => c.Owner == behaviour);
                }
            }

            foreach (var child in gameObject.transform._children.ToArray().Where(c => c.gameObject.activeSelf))
            {
                ActiveChanged(child.gameObject, active);
            }
        }

        internal static AsyncOperation LoadScene(string name)
        {
            _pendingScene = name;
            _pendingLoad = new AsyncOperation();
            return _pendingLoad;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var coroutine in _coroutines.Where(which))
            {
                coroutine.Done = true;
            }
        }

        private static List<MonoBehaviour> LiveBehaviours() =>
            ActiveComponents().OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour._awoken)
            {
                behaviour._awoken = true;
                behaviour.Send("Awake");
            }

            if (behaviour.enabled)
            {
                behaviour.Send("OnEnable");
            }
        }

        /// <summary>
        /// Builds the scene; once all its objects exist, wakes those that are active.
        /// </summary>
        private static void Build(string name)
        {
            int first = _objects.Count;
            _building = true;
            try
            {
                _scenes[name]();
            }
            finally
            {
                _building = false;
            }

            _activeScene = name;
            foreach (var behaviour in _objects.Skip(first).Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList())
            {
                Wake(behaviour);
            }
        }

        private static void LoadPendingScene()
        {
            var previous = new Scene(_activeScene);
            var name = _pendingScene;
            _pendingScene = null;
            foreach (var root in Roots.Where(r => !r._kept).ToList())
            {
                Destroy(root);
            }

            Build(name);
            _pendingLoad.isDone = true;
            SceneManager.RaiseActiveSceneChanged(previous, new Scene(name));
        }

        private static void Destroy(GameObject gameObject)
        {
            bool active = gameObject.activeInHierarchy;
            foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>().Where(b => b._awoken))
            {
                if (active && behaviour.enabled)
                {
                    behaviour.Send("OnDisable");
                }

                behaviour.Send("OnDestroy");
                StopCoroutines(c => c.Owner == behaviour);
            }

            foreach (var child in gameObject.transform._children.ToArray())
            {
                Destroy(child.gameObject);
            }

            gameObject._destroyed = true;
            gameObject._components.ForEach(c => c._destroyed = true);
            _objects.Remove(gameObject);
        }

        private static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.Wait)
            {
                case WaitForSeconds _:
                    // A wait ends up to half a frame early, unlike Unity, which resumes only once
                    // the time has reached the target; the margin stops the rounding of the summed
                    // 0.02 steps from costing a frame: WaitForSeconds(0.1) yielded at 0.02 targets
                    // 0.12, and the frame whose clock sums to just under 0.12 still resumes it.
                    return _time >= coroutine.ResumeAt - FRAME_TIME / 2;
                case WaitForEndOfFrame _:
                    return false;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs the routine to its next yield. A yielded IEnumerator runs nested, at once; anything else is
        /// what it waits for.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            while (true)
            {
                var top = coroutine.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    coroutine.Done = true;
                    return;
                }

                if (coroutine.Done)
                {
                    return;
                }

                if (!moved)
                {
                    coroutine.Stack.Pop();
                    if (coroutine.Stack.Count == 0)
                    {
                        coroutine.Done = true;
                        return;
                    }
                }
                else if (top.Current is IEnumerator nested)
                {
                    coroutine.Stack.Push(nested);
                }
                else
                {
                    coroutine.Wait = top.Current;
                    coroutine.YieldFrame = _frame;
                    if (top.Current is WaitForSeconds seconds)
                    {
                        coroutine.ResumeAt = _time + seconds.Seconds;
                    }

                    return;
                }
            }
        }
    }

    public sealed class Coroutine
    {
        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }

        internal IEnumerator Routine { get; }

        internal Stack<IEnumerator> Stack { get; } = new Stack<IEnumerator>();

        internal object Wait { get; set; }

        internal int YieldFrame { get; set; }

        internal double ResumeAt { get; set; }

        internal bool Done { get; set; }
    }

    public sealed class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        internal float Seconds { get; }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Only isDone is kept, unlike Unity's AsyncOperation, which also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Holds only a name, unlike Unity's Scene, which also carries a handle, path, build index and
    /// loaded state.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>
    /// Only Single is defined here, unlike Unity, which also has Additive; LoadSceneAsync ignores
    /// the mode and replaces every object not kept.
    /// </summary>
    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Loads at the next frame: the objects not kept with DontDestroyOnLoad go, the scene registered
        /// with EngineHost.AddScene is built.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineHost.LoadScene(sceneName);

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next) => activeSceneChanged?.Invoke(previous, next);

        internal static void Reset() => activeSceneChanged = null;
    }
}
