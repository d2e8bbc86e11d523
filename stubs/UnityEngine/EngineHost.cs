// Stand-in of the Unity engine (not the engine): the host API and the player loop (messages, coroutines, Destroy), written from the callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What Unity's player does for the scripts: it holds the scene, runs frames and sends the
    /// messages. A frame runs Start for new behaviours, the fixed steps (FixedUpdate, the physics
    /// step with its trigger messages, WaitForFixedUpdate), then Update, coroutines and LateUpdate.
    /// </summary>
    public static class EngineHost
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<(Object obj, double at)> _timedDestroy = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<Component> _started = new HashSet<Component>();
        private static long _order;
        private static bool _loading;
        private static double _fixedAccumulator;

        /// <summary>
        /// Exceptions thrown by messages; as in Unity they are logged and the frame goes on.
        /// </summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>
        /// Runs one frame of dt seconds of real time (scaled by Time.timeScale for the game).
        /// </summary>
        public static void Step(float dt)
        {
            FlushDestroys();
            float scaled = dt * Time.timeScale;
            Time.m_Time += scaled;
            _fixedAccumulator += scaled;
            while (_fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                FlushDestroys();
                ResumeCoroutines(true);
            }
            Time.deltaTime = scaled;
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines(false);
            Broadcast("LateUpdate");
            foreach (var timed in _timedDestroy.Where(t => t.at <= Time.m_Time + 1e-6).ToList())
            {
                _timedDestroy.Remove(timed);
                _pendingDestroy.Add(timed.obj);
            }
            FlushDestroys();
        }

        /// <summary>
        /// Runs frames of Time.fixedDeltaTime until seconds of real time have passed.
        /// </summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < frames; i++) Step(Time.fixedDeltaTime);
        }

        /// <summary>
        /// Builds a scene as a scene load does: Awake and OnEnable come after build has set every
        /// field, in the order the components were added.
        /// </summary>
        public static void LoadScene(Action build)
        {
            _loading = true;
            try
            {
                build();
            }
            finally
            {
                _loading = false;
            }
            foreach (Component c in SceneComponents()) AwakeComponent(c);
        }

        /// <summary>
        /// A prefab kept outside the running scene: it gets no messages until it is instantiated.
        /// </summary>
        public static GameObject NewPrefab(string name) => new GameObject(name, true);

        /// <summary>
        /// Destroys every object of the running scene and resets time; prefabs stay.
        /// </summary>
        public static void ClearScene()
        {
            foreach (GameObject go in _objects.Where(o => o.InScene && o.transform.parent == null).ToList()) Destroy(go, 0f);
            FlushDestroys();
            _timedDestroy.RemoveAll(t => !t.obj.IsAlive);
        }

        /// <summary>
        /// A fresh start for a run or a test: no objects, time and physics at their defaults.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToList()) DestroyNow(go);
            _objects.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _timedDestroy.Clear();
            _started.Clear();
            Exceptions.Clear();
            _fixedAccumulator = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.m_Time = 0;
            Time.deltaTime = 0f;
            Physics2D.Reset();
        }

        internal static void Register(GameObject go) => _objects.Add(go);
        internal static long NextOrder() => ++_order;

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return _objects.Where(go => go.IsAlive && go.InScene && go.activeInHierarchy).ToList();
        }

        internal static IEnumerable<Component> SceneComponents()
        {
            return SceneObjects().SelectMany(go => go.m_Components).Where(c => !c.m_Destroyed).OrderBy(c => c.m_Order).ToList();
        }

        private static IEnumerable<Behaviour> LiveBehaviours()
        {
            return SceneComponents().OfType<Behaviour>().Where(b => b.enabled && b.m_Awoken);
        }

        internal static void AwakeIfReady(Component component)
        {
            if (_loading || !component.m_GameObject.InScene || !component.m_GameObject.activeInHierarchy) return;
            AwakeComponent(component);
        }

        private static void AwakeComponent(Component component)
        {
            if (component.m_Awoken || component.m_Destroyed) return;
            component.m_Awoken = true;
            SendMessage(component, "Awake", null);
            if (component is Behaviour b && b.enabled && component.IsAlive) SendMessage(component, "OnEnable", null);
        }

        /// <summary>
        /// Wakes what has not woken in a hierarchy that became active, and enables the rest.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            if (_loading || !go.InScene) return;
            foreach (Component c in go.GetComponentsInChildren<Component>().OrderBy(c => c.m_Order))
            {
                if (!c.m_Awoken) AwakeComponent(c);
                else if (c is Behaviour b && b.enabled) SendMessage(c, "OnEnable", null);
            }
        }

        internal static void SendToHierarchy(GameObject go, string message)
        {
            if (!go.InScene) return;
            foreach (Component c in go.GetComponentsInChildren<Component>())
            {
                if (c is MonoBehaviour mono) StopCoroutines(mono);
                if (c is Behaviour b && b.enabled && c.m_Awoken) SendMessage(c, message, null);
            }
        }

        private static void RunStarts()
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (_started.Add(b) && b.isActiveAndEnabled) SendMessage(b, "Start", null);
            }
            FlushDestroys();
        }

        private static void Broadcast(string message)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.isActiveAndEnabled && _started.Contains(b)) SendMessage(b, message, null);
            }
            FlushDestroys();
        }

        /// <summary>
        /// Calls the method of that name, public or not, found on the component's class or its
        /// bases; with arg when it takes one parameter.
        /// </summary>
        internal static void SendMessage(Component target, string methodName, object arg)
        {
            Type type = target.GetType();
            if (!_methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                }
                _methods[(type, methodName)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Exceptions.Add(e.InnerException);
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Routine = routine, m_Owner = owner };
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines.Where(c => c.m_Owner == (object)owner)) co.m_Done = true;
            _coroutines.RemoveAll(c => c.m_Owner == (object)owner);
        }

        private static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Exceptions.Add(e);
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.m_Done = true;
                _coroutines.Remove(co);
                return;
            }
            co.m_Waiting = co.m_Routine.Current;
            if (co.m_Waiting is WaitForSeconds wait) co.m_ResumeAt = Time.m_Time + wait.m_Seconds;
            if (co.m_Waiting is IEnumerator nested) co.m_Waiting = StartCoroutine(co.m_Owner, nested);
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over: after a physics step those waiting for it,
        /// after Update the others.
        /// </summary>
        private static void ResumeCoroutines(bool fixedStep)
        {
            foreach (Coroutine co in _coroutines.ToList())
            {
                if (co.m_Done) continue;
                if (!co.m_Owner.IsAlive || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    _coroutines.Remove(co);
                    continue;
                }
                bool ready = co.m_Waiting switch
                {
                    WaitForFixedUpdate _ => fixedStep,
                    WaitForSeconds _ => !fixedStep && Time.m_Time + 1e-6 >= co.m_ResumeAt,
                    Coroutine inner => !fixedStep && inner.m_Done,
                    _ => !fixedStep
                };
                if (ready) Advance(co);
            }
            FlushDestroys();
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            if (t > 0f) _timedDestroy.Add((obj, Time.m_Time + t));
            else _pendingDestroy.Add(obj);
        }

        private static void FlushDestroys()
        {
            while (_pendingDestroy.Count > 0)
            {
                Object obj = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.m_GameObject);
                foreach (Component c in go.m_Components.ToList()) DestroyComponent(c, go.activeInHierarchy);
                go.m_Destroyed = true;
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                _objects.Remove(go);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                DestroyComponent(c, c.m_GameObject.activeInHierarchy);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mono) StopCoroutines(mono);
            if (active && c.m_Awoken && c.m_GameObject.InScene)
            {
                if (c is Behaviour b && b.enabled) SendMessage(c, "OnDisable", null);
                SendMessage(c, "OnDestroy", null);
            }
            c.m_Destroyed = true;
            _started.Remove(c);
        }
    }

    public static class Time
    {
        internal static double m_Time;

        /// <summary>
        /// Seconds of game time in this frame (in FixedUpdate, the fixed step), scaled by timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)m_Time;
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Report(string message, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    /// <summary>
    /// Writes to the console and hands each message to Application.logMessageReceived.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            Application.Report(exception.Message, exception.StackTrace, LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Log) Console.WriteLine(text);
            else Console.Error.WriteLine(type + ": " + text);
            Application.Report(text, "", type);
        }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static void SetFloat(string key, float value) => _values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void DeleteAll() => _values.Clear();
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>
    /// An orthographic camera: orthographicSize is half the view's height in world units.
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => EngineHost.SceneComponents().OfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        private float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                cam.y + (position.y - Screen.height / 2f) * UnitsPerPixel, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3((position.x - cam.x) / UnitsPerPixel + Screen.width / 2f,
                (position.y - cam.y) / UnitsPerPixel + Screen.height / 2f, position.z - cam.z);
        }
    }
}
