// Stand-in for the engine's player loop: the host API that the Player and the tests drive (not part of the engine's API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Roots { get { return _roots.Where(r => r).ToArray(); } }

        /// <summary>Destroys the whole scene and puts the engine's state back to a new start.</summary>
        public static void Reset()
        {
            Application.ClearLogHandlers();
            foreach (var root in _roots.ToArray())
            {
                DestroyNow(root);
            }
            _roots.Clear();
            _behaviours.Clear();
            _destroyQueue.Clear();
            _coroutines.Clear();
            _operations.Clear();
            Time.time = 0;
            Time.deltaTime = FrameTime;
            Input.mousePosition = Vector3.zero;
            // The screen is fixed at 1080 by 1920 here, whereas in Unity its size comes from the
            // device.
            Screen.width = 1080;
            Screen.height = 1920;
            Random.Reset();
        }

        public static void Run(float seconds)
        {
            // Seconds become a whole number of fixed frames: 0.5 gives 30 steps, and 0.01 (0.6 of
            // a frame) rounds up to 1 step.
            for (var frames = Mathf.RoundToInt(seconds / FrameTime); frames > 0; frames--)
            {
                Step();
            }
        }

        public static void Step()
        {
            // Each frame advances Time.time and deltaTime by exactly 1/60 s, whereas in Unity both
            // follow the real frame rate.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            RunStarts();
            foreach (var behaviour in Live().Where(b => b._started))
            {
                Send(behaviour, "Update");
            }
            foreach (var operation in _operations.Where(o => o.Ready()).ToArray())
            {
                _operations.Remove(operation);
                operation.Finish();
            }
            foreach (var coroutine in _coroutines.ToArray())
            {
                if (!coroutine.Owner || !coroutine.Owner.gameObject.activeInHierarchy)
                {
                    coroutine.Done = true;
                }
                else if (Waiting(coroutine.Routine.Current))
                {
                    continue;
                }
                else
                {
                    MoveNext(coroutine);
                }
                if (coroutine.Done)
                {
                    _coroutines.Remove(coroutine);
                }
            }
            foreach (var behaviour in Live().Where(b => b._started))
            {
                Send(behaviour, "LateUpdate");
            }
            DestroyQueued();
        }

        /// <summary>
        /// Ends a click as the device ends the frame that handles it, with no time passing: new behaviours start
        /// and what the click destroyed is gone before the screen is drawn.
        /// </summary>
        public static void Settle()
        {
            RunStarts();
            DestroyQueued();
        }

        private static void DestroyQueued()
        {
            foreach (var obj in _destroyQueue.ToArray())
            {
                DestroyNow(obj);
            }
            _destroyQueue.Clear();
            _behaviours.RemoveAll(b => b._destroyed);
        }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent, and the scene stays alive, whereas Unity goes on to
            // disable and destroy every object, calling OnDisable and OnDestroy.
            foreach (var behaviour in Live())
            {
                Send(behaviour, "OnApplicationQuit");
            }
        }

        /// <summary>Runs a handler as the engine runs a click or a callback: an exception is logged, not thrown.</summary>
        public static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        private static MonoBehaviour[] Live()
        {
            return _behaviours.Where(b => !b._destroyed && b._awoken && b.enabled && b.gameObject.activeInHierarchy).ToArray();
        }

        private static void RunStarts()
        {
            while (true)
            {
                var pending = Live().Where(b => !b._started).ToArray();
                if (pending.Length == 0)
                {
                    return;
                }
                foreach (var behaviour in pending)
                {
                    if (!behaviour._started && !behaviour._destroyed && behaviour.isActiveAndEnabled)
                    {
                        behaviour._started = true;
                        Send(behaviour, "Start");
                    }
                }
            }
        }

        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = Message(behaviour.GetType(), message, args.Length);
            if (method != null && !behaviour._destroyed)
            {
                Invoke(() => method.Invoke(behaviour, args));
            }
        }

        private static MethodInfo Message(Type type, string name, int parameters)
        {
            if (!_messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                _messages[(type, name)] = method;
            }
            return method;
        }

        internal static void AddRoot(GameObject go)
        {
            _roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            _roots.Remove(go);
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            _behaviours.Add(behaviour);
        }

        /// <summary>Awake for every behaviour of a hierarchy that has just become active.</summary>
        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (var behaviour in go._components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour._awoken && !behaviour._destroyed && go.activeInHierarchy)
                {
                    behaviour._awoken = true;
                    Send(behaviour, "Awake");
                }
            }
            foreach (var child in go.transform._children.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (!_destroyQueue.Contains(obj))
            {
                _destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform._children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var component in go._components.ToArray())
                {
                    Dispose(component);
                }
                go._destroyed = true;
                go.transform.Link(null);
                _roots.Remove(go);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                Dispose(component);
                component.gameObject._components.Remove(component);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void Dispose(Component component)
        {
            // OnDestroy is sent with no OnDisable before it, whereas Unity disables an enabled
            // behaviour before destroying it.
            if (component is MonoBehaviour behaviour && behaviour._awoken)
            {
                Send(behaviour, "OnDestroy");
            }
            component._destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = owner, Routine = routine };
            MoveNext(coroutine);
            if (!coroutine.Done)
            {
                _coroutines.Add(coroutine);
            }
            return coroutine;
        }

        private static void MoveNext(Coroutine coroutine)
        {
            try
            {
                coroutine.Done = !coroutine.Routine.MoveNext();
            }
            catch (Exception e)
            {
                coroutine.Done = true;
                Debug.LogException(e);
            }
        }

        private static bool Waiting(object current)
        {
            // Only an unfinished AsyncOperation or Coroutine holds a coroutine back. Any other
            // yielded value, including a wait for seconds, resumes it on the next frame, whereas
            // Unity waits out such instructions.
            return (current is AsyncOperation operation && !operation.isDone) || (current is Coroutine inner && !inner.Done);
        }

        internal static void Track(AsyncOperation operation)
        {
            _operations.Add(operation);
        }
    }
}
