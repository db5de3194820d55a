// Stand-in for the Unity player loop, plus Time, Debug, PlayerPrefs, Input and Application.
// Engine is the host's side: it steps frames, resets everything between tests and quits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame here is a fixed 0.02 s, scaled by timeScale into deltaTime, so 50 frames
        /// make one second. In Unity, a frame lasts as long as it takes to run.
        /// </summary>
        public const float FrameTime = 0.02f;

        /// <summary>Everything the game logged since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool inFrame;

        internal class Invocation
        {
            public readonly MonoBehaviour target;
            public readonly string method;
            public readonly float at;
            public Invocation(MonoBehaviour target, string method, float at) { this.target = target; this.method = method; this.at = at; }
        }

        /// <summary>Keeps the object and its children out of the scene: no messages, no physics.</summary>
        public static void MakePrefab(GameObject gameObject) => gameObject.prefab = true;

        public static void Run(float seconds) => Step((int)Math.Round(seconds / FrameTime));

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                inFrame = true;
                Time.frameCount++;
                Time.deltaTime = FrameTime * Time.timeScale;
                Time.time += Time.deltaTime;
                Sync();
                foreach (Behaviour b in Live().Where(b => !b.started))
                {
                    if (!b.live) continue;
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
                }
                // No physics step runs while time stands still.
                if (Time.deltaTime > 0) Physics.DetectTriggers();
                SendAll("Update");
                foreach (Invocation call in invokes.Where(c => Due(c.at)).OrderBy(c => c.at).ToList())
                {
                    invokes.Remove(call);
                    if (call.target) Call(FindMethod(call.target.GetType(), call.method), call.target);
                }
                foreach (Coroutine routine in coroutines.ToList())
                {
                    if (!routine.owner || !routine.owner.gameObject.activeInHierarchy) routine.done = true;
                    else if (routine.yieldFrame < Time.frameCount && Due(routine.resumeAt)) routine.Step();
                }
                coroutines.RemoveAll(c => c.done);
                foreach (AI.NavMeshAgent agent in Live().OfType<AI.NavMeshAgent>()) agent.Move();
                foreach (Animator animator in Live().OfType<Animator>()) animator.Advance();
                SendAll("LateUpdate");
                foreach ((Object target, float at) in destroys.Where(d => Due(d.at)).ToList())
                {
                    destroys.Remove((target, at));
                    DestroyNow(target);
                }
                inFrame = false;
                SceneManager.EndFrame();
            }
        }

        /// <summary>Game time is a sum of float steps: a timer is due within a small tolerance of it.</summary>
        static bool Due(float at) => at <= Time.time + 1e-4f;

        /// <summary>Forgets every object, timer, setting and log, as a fresh start of the player.</summary>
        public static void Reset()
        {
            inFrame = false;
            objects.Clear(); invokes.Clear(); coroutines.Clear(); destroys.Clear(); Log.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            PlayerPrefs.DeleteAll();
            Input.released.Clear();
            SceneManager.Reset();
            Physics.touching.Clear();
            // Random is reseeded with a fixed 1 on each Reset, so every run draws the same
            // numbers, unlike Unity, which seeds it differently each launch.
            Random.generator = new System.Random(1);
        }

        public static void Quit()
        {
            foreach (GameObject go in SceneObjects().Where(go => go.activeInHierarchy).ToList())
            {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) Send(b, "OnApplicationQuit");
            }
        }

        internal static bool InScene(GameObject go) => !go.destroyed && !go.transform.root.gameObject.prefab;
        internal static List<GameObject> SceneObjects() => objects.Where(InScene).ToList();

        static List<Behaviour> Live() =>
            SceneObjects().SelectMany(go => go.components).OfType<Behaviour>().Where(b => b.live).ToList();

        static void SendAll(string message)
        {
            foreach (Behaviour b in Live().Where(b => b.started))
            {
                if (b.live) Send(b, message);
            }
        }

        /// <summary>Changes of activity inside a frame send their messages at once; the host's wait for the next frame.</summary>
        internal static void Refresh()
        {
            if (inFrame) Sync();
        }

        static void Sync()
        {
            foreach (GameObject go in SceneObjects())
            {
                foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
                {
                    bool active = go.activeInHierarchy && !b.destroyed;
                    if (active && !b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    bool on = active && b.awoken && b.enabled;
                    if (on && !b.live)
                    {
                        b.live = true;
                        b.OnLive();
                        Send(b, "OnEnable");
                    }
                    else if (!on && b.live)
                    {
                        b.live = false;
                        Send(b, "OnDisable");
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (target) destroys.Add((target, Time.time + delay));
        }

        static void DestroyNow(Object target)
        {
            if (!target) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (target is Component c)
            {
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    Send(b, "OnDisable");
                }
                c.destroyed = true;
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
        }

        /// <summary>Destroys every object at once, as a scene load does.</summary>
        internal static void DestroyAll()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
        }

        /// <summary>Finds a message or method by name at any access level, as Unity does.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            }
            return methods[(type, name)] = found;
        }

        internal static object Send(Behaviour target, string message, params object[] args) =>
            target is MonoBehaviour ? Call(FindMethod(target.GetType(), message), target, args) : null;

        static object Call(MethodInfo method, object target, params object[] args)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Fixed and read-only here, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
        /// <summary>Scales deltaTime and with it game time, Invoke and WaitForSeconds.</summary>
        public static float timeScale = 1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string text = message?.ToString() ?? "Null";
            Engine.Log.Add(text);
            Console.WriteLine(text);
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public enum KeyCode { None = 0, R = 114 }

    public static class Input
    {
        internal static readonly Dictionary<KeyCode, int> released = new Dictionary<KeyCode, int>();

        /// <summary>For the host: the key reads as released during the next frame.</summary>
        public static void ReleaseKey(KeyCode key) => released[key] = Time.frameCount + 1;

        public static bool GetKeyUp(KeyCode key) => released.TryGetValue(key, out int frame) && frame == Time.frameCount;
    }

    public static class Application
    {
        public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;

        /// <summary>There is no browser: the address is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }
}
