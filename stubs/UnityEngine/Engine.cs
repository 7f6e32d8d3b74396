// Stand-in for the Unity player loop and its services (UnityEngine): frames of 0.02 s that run Awake, Start,
// FixedUpdate, Update, coroutines and LateUpdate, then the async continuations queued on the loop's
// SynchronizationContext; game time, Debug, Application, PlayerPrefs in a file, and Awaitable on game time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static LoopContext context;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Starts over at time 0 with no scene loaded, on a fresh loop context for this thread.
        /// </summary>
        public static void Reset()
        {
            Time.frameCount = 0;
            SceneManager.Reset();
            context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Application.isPlaying = true;
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.frameCount++;
            SceneManager.Step();
            var behaviours = Behaviours().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started && Live(b)))
            {
                if (!behaviour.awoken) Send(behaviour, "Awake");
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours) Send(behaviour, "FixedUpdate");
            foreach (var behaviour in behaviours) Send(behaviour, "Update");
            foreach (var behaviour in behaviours.Where(Live))
                foreach (var routine in behaviour.coroutines.ToList())
                    try
                    {
                        if (!routine.MoveNext()) behaviour.coroutines.Remove(routine);
                    }
                    catch (Exception e)
                    {
                        behaviour.coroutines.Remove(routine);
                        Debug.LogException(e);
                    }
            foreach (var behaviour in behaviours) Send(behaviour, "LateUpdate");
            context.Pump();
        }

        /// <summary>
        /// The enabled behaviours of active objects in the loaded scenes.
        /// </summary>
        public static IEnumerable<MonoBehaviour> Behaviours() => SceneManager.loaded.ToList()
            .SelectMany(scene => scene.GetRootGameObjects())
            .SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>())
            .Where(Live);

        static bool Live(MonoBehaviour behaviour) =>
            behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour.gameObject.scene.isLoaded;

        /// <summary>
        /// Awake for the active behaviours of a scene just built, in the order they were added.
        /// </summary>
        internal static void Awaken(Scene scene)
        {
            foreach (var behaviour in scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>()).ToList())
                Send(behaviour, "Awake");
        }

        /// <summary>
        /// OnDestroy for the behaviours of a scene being unloaded that got Awake, enabled or not.
        /// </summary>
        internal static void Destroy(Scene scene)
        {
            foreach (var behaviour in scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)).Where(b => b.awoken).ToList())
                Send(behaviour, "OnDestroy");
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            if (message == "Awake") behaviour.awoken = true;
            else if (message != "OnDestroy" && !Live(behaviour)) return;
            var type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out var method))
                messages[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// What the screen would show: every active object of the loaded scenes with what a player sees of it.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            text.AppendLine($"time {Time.time:0.00}s  sky rotation {RenderSettings.skybox.GetFloat("_Rotation"):0.0}");
            foreach (var scene in SceneManager.loaded)
            {
                text.AppendLine("[" + scene.name + "]");
                foreach (var root in scene.GetRootGameObjects()) Show(root, 1, text);
            }
            return text.ToString();
        }

        static void Show(GameObject obj, int depth, StringBuilder text)
        {
            if (!obj.activeSelf) return;
            var parts = obj.components.Select(component => component.Show()).Where(part => part != null).Prepend(obj.name);
            text.AppendLine(new string(' ', depth * 2) + string.Join("  ", parts));
            foreach (var child in obj.transform.Children()) Show(child.gameObject, depth + 1, text);
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly List<(SendOrPostCallback, object)> queue = new List<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (queue) queue.Add((callback, state));
            }

            public override void Send(SendOrPostCallback callback, object state) => callback(state);

            /// <summary>
            /// Runs what was queued before this call; what those queue runs next frame.
            /// </summary>
            public void Pump()
            {
                List<(SendOrPostCallback, object)> due;
                lock (queue)
                {
                    due = queue.ToList();
                    queue.Clear();
                }
                foreach (var (callback, state) in due)
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
            }
        }
    }

    public static class Time
    {
        internal static int frameCount;

        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time => frameCount * deltaTime;
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }

        public static void Quit() => isPlaying = false;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public static class Awaitable
    {
        /// <summary>
        /// Resumes on the loop once that much game time has passed.
        /// </summary>
        public static async Task WaitForSecondsAsync(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
                await Task.Yield();
        }
    }

    /// <summary>
    /// Ints and floats kept as text in one file, written on every change.
    /// </summary>
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        public static string FileName
        {
            get => file;
            set
            {
                file = value;
                values = File.Exists(value)
                    ? File.ReadAllLines(value).Select(line => line.Split('\t')).ToDictionary(pair => pair[0], pair => pair[1])
                    : new Dictionary<string, string>();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            values.TryGetValue(key, out var value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, values.Select(pair => pair.Key + "\t" + pair.Value));
        }

        static void Set(string key, string value)
        {
            values[key] = value;
            Save();
        }
    }
}
