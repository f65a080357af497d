// Stand-in for the Unity engine's player loop: the life cycle of scripts and the real-time frames, plus Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames as the engine does: Start before a script's first update, FixedUpdate on fixed steps of game
    /// time, Update, the coroutines, LateUpdate, then the destructions that are due. Time is measured in real time.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        internal static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static double s_lastFrame = -1;
        static int s_building;
        static readonly List<Action> s_nextFrame = new List<Action>();

        /// <summary> For the services' stand-ins: runs the action at the start of the next frame. </summary>
        internal static void NextFrame(Action action)
        {
            s_nextFrame.Add(action);
        }

        /// <summary> The frame rate Run aims at. </summary>
        public static float targetFrameTime = 1f / 60f;

        public static void RunFrame()
        {
            UnityEngine.SceneManagement.SceneManager.LoadPending();
            Action[] due = s_nextFrame.ToArray();
            s_nextFrame.Clear();
            foreach (Action action in due)
            {
                action();
            }
            double now = s_clock.Elapsed.TotalSeconds;
            Time.BeginFrame(s_lastFrame < 0 ? 0f : (float)Math.Min(now - s_lastFrame, Time.kMaximumDeltaTime));
            s_lastFrame = now;

            foreach (var b in s_behaviours.ToArray())
            {
                if (!b.m_started && IsLive(b))
                {
                    b.m_started = true;
                    var routine = Send(b, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.s_inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                SendAll("FixedUpdate");
                Time.s_inFixedStep = false;
            }
            SendAll("Update");
            foreach (var b in s_behaviours.ToArray())
            {
                foreach (var co in b.m_coroutines.ToArray())
                {
                    if (co.Ready && !b.m_destroyed)
                    {
                        co.Step();
                    }
                }
                b.m_coroutines.RemoveAll(co => co.m_done);
            }
            SendAll("LateUpdate");
            Camera.RenderAll();
            foreach (var pending in s_pendingDestroy.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    s_pendingDestroy.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        /// <summary> Runs frames for that many seconds of real time, at about the target frame rate. </summary>
        public static void Run(float seconds)
        {
            double end = s_clock.Elapsed.TotalSeconds + seconds;
            do
            {
                double frameEnd = s_clock.Elapsed.TotalSeconds + targetFrameTime;
                RunFrame();
                double rest = Math.Min(frameEnd, end) - s_clock.Elapsed.TotalSeconds;
                if (rest > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(rest));
                }
            }
            while (s_clock.Elapsed.TotalSeconds < end);
        }

        /// <summary> The root objects of every loaded scene, those kept across loads with them. </summary>
        public static GameObject[] RootObjects()
        {
            return s_objects.FindAll(go => go.transform.parent == null).ToArray();
        }

        /// <summary> Sends OnApplicationQuit to every live script, as the engine does when the player quits. </summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
        }

        /// <summary> Builds objects as a scene or prefab loads: their scripts wake once the build is complete. </summary>
        internal static T Build<T>(Func<T> build)
        {
            s_building++;
            try
            {
                return build();
            }
            finally
            {
                if (--s_building == 0)
                {
                    foreach (var go in s_objects.ToArray())
                    {
                        if (go.transform.parent == null)
                        {
                            RefreshTree(go);
                        }
                    }
                }
            }
        }

        /// <summary> The message to every live script, with the argument where its method takes one. </summary>
        internal static void Broadcast(string message, object arg)
        {
            foreach (var b in s_behaviours.ToArray())
            {
                if (IsLive(b))
                {
                    if (FindMethod(b.GetType(), message, 1) != null)
                    {
                        Send(b, message, arg);
                    }
                    else
                    {
                        Send(b, message);
                    }
                }
            }
        }

        /// <summary> Destroys every object at once and starts game time again. </summary>
        public static void Reset()
        {
            // What a script makes as it goes (OnDisable finding the services anew) goes too.
            for (int pass = 0; pass < 3 && s_objects.Exists(go => go.transform.parent == null); pass++)
            {
                foreach (var go in s_objects.ToArray())
                {
                    if (go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            s_nextFrame.Clear();
            s_lastFrame = -1;
            UnityEngine.SceneManagement.SceneManager.s_active = "";
            Time.Reset();
        }

        static bool IsLive(MonoBehaviour b)
        {
            return !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void SendAll(string message)
        {
            foreach (var b in s_behaviours.ToArray())
            {
                if (b.m_started && IsLive(b))
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>
        /// Calls the method of that name, public or not, the most derived declaration first; an exception is
        /// logged and the frame goes on, as in the engine.
        /// </summary>
        internal static object Send(object target, string message, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), message, args.Length);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo method;
            if (!s_methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                }
                s_methods[key] = method;
            }
            return method;
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Refresh((MonoBehaviour)c);
                }
            }
            foreach (var child in go.transform.m_children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        /// <summary> Awake when the object is first active; OnEnable/OnDisable when the script's state changes. </summary>
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.m_destroyed || s_building > 0)
            {
                return;
            }
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.m_awoken)
            {
                b.m_awoken = true;
                Send(b, "Awake");
            }
            bool enabled = active && b.enabled && !b.m_destroyed;
            if (enabled != b.m_onEnabled)
            {
                b.m_onEnabled = enabled;
                Send(b, enabled ? "OnEnable" : "OnDisable");
            }
            if (!active)
            {
                b.m_coroutines.Clear();
            }
        }

        internal static void ScheduleDestroy(Object obj, float when)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, when));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.transform.parent != null)
                {
                    go.transform.parent.m_children.Remove(go.transform);
                    go.transform.m_parent = null;
                }
                DestroyTree(go);
                return;
            }
            var b = obj as MonoBehaviour;
            if (b != null)
            {
                if (b.m_onEnabled)
                {
                    b.m_onEnabled = false;
                    Send(b, "OnDisable");
                }
                if (b.m_awoken)
                {
                    Send(b, "OnDestroy");
                }
                b.m_coroutines.Clear();
                s_behaviours.Remove(b);
            }
            var c = obj as Component;
            if (c != null && !(c is Transform))
            {
                c.gameObject.m_components.Remove(c);
            }
            obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.m_children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (var c in go.m_components.ToArray())
            {
                DestroyNow(c);
            }
            go.transform.m_destroyed = true;
            go.m_destroyed = true;
            s_objects.Remove(go);
        }
    }

    public class Time
    {
        internal const float kMaximumDeltaTime = 1f / 3f;
        static float s_deltaTime;
        internal static bool s_inFixedStep;
        internal static float time;
        internal static int frameCount;

        /// <summary> The real time the last frame took (capped as in the engine); the fixed step inside FixedUpdate. </summary>
        public static float deltaTime
        {
            get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedTime { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)EngineLoop.s_clock.Elapsed.TotalSeconds; }
        }

        internal static void BeginFrame(float delta)
        {
            s_deltaTime = delta;
            time += delta;
            frameCount++;
        }

        internal static void Reset()
        {
            s_deltaTime = time = fixedTime = 0f;
        }
    }
}
