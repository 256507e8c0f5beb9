// Stand-in for the Unity player loop: frames, script messages, coroutines, deferred Destroy, scene loading,
// and the input that the player reads from standard input (one command a line, see README.md).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> doomed = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static int hold;
        static ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float waitUntil;
        public static bool quit;

        // Queues one input command, applied at the start of a later frame.
        public static void Do(string command) => commands.Enqueue(command);

        // Reads commands from the input and runs frames, 60 a second, until quit or the end of the input.
        public static void Run(TextReader input)
        {
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    Do(line);
                Do("quit");
            }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            while (!quit)
            {
                Frame();
                int ahead = (int)(Time.frameCount * 1000 / 60 - clock.ElapsedMilliseconds);
                if (ahead > 0)
                    Thread.Sleep(ahead);
            }
        }

        public static void Frame()
        {
            Input.down.Clear();
            if (SceneManager.sceneCount > 0 && Time.time >= waitUntil && commands.TryDequeue(out string command))
                Guard(() => Apply(command));
            var live = objects.Where(o => o && o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(m => m.awoken && m.enabled).ToList();
            foreach (MonoBehaviour m in live)
                if (!m.started && m)
                {
                    m.started = true;
                    Call(m, "Start");
                }
            foreach (MonoBehaviour m in live)
                if (m)
                    Call(m, "Update");
            foreach (Coroutine c in coroutines.ToList())
                if (c.frame < Time.frameCount && Time.time >= c.resumeAt)
                    Step(c);
            EndOfFrame();
            Time.time += Time.deltaTime;
            Time.frameCount++;
        }

        static void EndOfFrame()
        {
            while (doomed.Count > 0)
            {
                var now = doomed.ToList();
                doomed.Clear();
                foreach (Object o in now)
                    Kill(o);
            }
            SceneManager.Process();
        }

        // Destroys everything at once, for a fresh start (tests).
        public static void Reset()
        {
            foreach (GameObject o in objects.ToList())
                if (o.transform.parent is null)
                    Kill(o);
            objects.Clear();
            coroutines.Clear();
            commands.Clear();
            SceneManager.Reset();
            quit = false;
            Time.time = waitUntil = 0;
            Time.frameCount = 0;
        }

        internal static void Kill(Object o)
        {
            if (o.destroyed)
                return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform)
                    Kill(child.gameObject);
                foreach (Component c in go.components.ToList())
                    Kill(c);
                go.destroyed = true;
                objects.Remove(go);
                if (go.transform.parent is not null)
                    go.transform.SetParent(null);
                return;
            }
            if (o is MonoBehaviour m && m.awoken)
                Call(m, "OnDestroy");
            o.destroyed = true;
            if (o is Component comp && !(o is Transform))
                comp.gameObject.components.Remove(comp);
            coroutines.RemoveAll(c => c.owner == o);
        }

        internal static void Wake(GameObject go)
        {
            if (hold > 0 || !go || !go.activeInHierarchy)
                return;
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
                if (!m.awoken)
                    Awaken(m);
            foreach (Transform child in go.transform)
                Wake(child.gameObject);
        }

        internal static void Awaken(MonoBehaviour m)
        {
            m.awoken = true;
            Call(m, "Awake");
            if (m.enabled)
                Call(m, "OnEnable");
        }

        // Calls a script message by name, the most derived declaration, as Unity does; an exception is printed.
        static void Call(MonoBehaviour m, string message)
        {
            Type type = m.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            if (method != null)
                Guard(() => method.Invoke(m, null));
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
            }
        }

        internal static void Step(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            c.frame = Time.frameCount;
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        static void Apply(string command)
        {
            string[] word = command.Trim().Split(' ', 3);
            string arg = word[0] == "click" || word[0] == "show" ? command.Trim().Split(' ', 2).ElementAtOrDefault(1) : word.ElementAtOrDefault(1);
            // A button may also be named by its label, as a player reads it.
            GameObject target = arg == null ? null : GameObject.Find(arg) ?? objects.FirstOrDefault(o => o && o.activeInHierarchy
                && o.GetComponent<Selectable>() != null && o.GetComponentInChildren<TMP_Text>()?.text == arg);
            if (target == null && (word[0] == "type" || word[0] == "pick"))
                word[0] = "missing";
            switch (word[0])
            {
                case "missing":
                    Console.WriteLine("No active object named " + arg);
                    break;
                case "click":
                    var selectable = target?.GetComponent<Selectable>();
                    if (selectable == null)
                        Console.WriteLine("No active button or toggle named " + arg);
                    else if (!selectable.interactable)
                        Console.WriteLine(arg + " is not interactable");
                    else if (selectable is Toggle toggle)
                        toggle.isOn = !toggle.isOn;
                    else
                        ((Button)selectable).onClick.Invoke();
                    break;
                case "type":
                    target.GetComponent<InputField>().text = word.Length > 2 ? word[2] : "";
                    break;
                case "pick":
                    var dropdown = target.GetComponent<TMP_Dropdown>();
                    int index = dropdown.options.FindIndex(o => o.text == word[2]);
                    if (index < 0)
                        Console.WriteLine("No option " + word[2]);
                    else
                        dropdown.value = index;
                    break;
                case "key":
                    Input.down.Add(arg);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(word[2], CultureInfo.InvariantCulture), 0);
                    Input.down.Add("Mouse0");
                    break;
                case "wait":
                    waitUntil = Time.time + float.Parse(arg, CultureInfo.InvariantCulture);
                    break;
                case "show":
                    foreach (GameObject o in arg == null ? objects.Where(o => o.transform.parent is null).ToList() : new List<GameObject> { target })
                        Show(o, "");
                    break;
                case "quit":
                    quit = true;
                    break;
                default:
                    Console.WriteLine("Unknown command: " + command);
                    break;
            }
        }

        static void Show(GameObject o, string indent)
        {
            if (!o || !o.activeInHierarchy)
                return;
            Vector3 p = o.transform.position;
            string said = string.Concat(o.components.Select(c => c.Describe()).Where(d => d != null).Select(d => " " + d));
            Console.WriteLine(FormattableString.Invariant($"{indent}{o.name} ({p.x:0.##}, {p.y:0.##}, {p.z:0.##}){said}"));
            foreach (Transform child in o.transform)
                Show(child.gameObject, indent + "  ");
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60, so game time counts frames rather than the clock; Unity's deltaTime is
        /// the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only the two mouse buttons; Unity's KeyCode covers the whole keyboard and more.
    /// </summary>
    public enum KeyCode { Mouse0, Mouse1 }

    public static class Input
    {
        internal static HashSet<string> down = new HashSet<string>();
        public static Vector3 mousePosition;
        /// <summary>
        /// Any name is accepted and is false unless it was pressed; Unity throws an
        /// ArgumentException for a button that is not set up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
        public static bool GetMouseButtonDown(int button) => down.Contains("Mouse" + button);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Application
    {
        public static void Quit()
        {
            Console.WriteLine("Application quit");
            Engine.quit = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Only prints the request; Unity changes the screen resolution.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) =>
            Console.WriteLine($"Resolution set to {width}x{height}, fullscreen {fullscreen}");
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// A class here, so scenes compare by reference and building can be null; Unity's Scene is a
    /// struct compared by its handle.
    /// </summary>
    public class Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public class AsyncOperation { }

    public static class SceneManager
    {
        static List<(string name, Action build)> scenes = new List<(string, Action)>();
        static List<(int index, LoadSceneMode mode, bool unload)> pending = new List<(int, LoadSceneMode, bool)>();
        internal static List<Scene> loaded = new List<Scene>();
        internal static Scene ddol = new Scene { name = "DontDestroyOnLoad", buildIndex = -1 };
        internal static Scene building;

        // Stand-in for the build settings: the host registers each scene's builder in build index order.
        public static void AddToBuild(string name, Action build) => scenes.Add((name, build));

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => loaded[index];
        /// <summary>
        /// A name that was never registered becomes index -1 and is queued as it is; Unity logs an
        /// error and loads nothing.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(scenes.FindIndex(s => s.name == name), mode);
        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => pending.Add((index, mode, false));

        /// <summary>
        /// The returned operation has no progress, isDone or completed event, unlike Unity's; the
        /// unload happens at the end of the frame in Process.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int index)
        {
            pending.Add((index, LoadSceneMode.Additive, true));
            return new AsyncOperation();
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            loaded.Clear();
        }

        // Loads and unloads at the end of the frame; a scene is built whole before any of its objects wakes.
        internal static void Process()
        {
            foreach (var (index, mode, unload) in pending.ToList())
            {
                pending.RemoveAt(0);
                var gone = unload ? loaded.Where(s => s.buildIndex == index).ToList() : mode == LoadSceneMode.Single ? loaded.ToList() : new List<Scene>();
                foreach (GameObject o in Engine.objects.Where(o => o.transform.parent is null && gone.Contains(o.scene)).ToList())
                    Engine.Kill(o);
                loaded.RemoveAll(gone.Contains);
                if (unload)
                    continue;
                building = new Scene { name = scenes[index].name, buildIndex = index };
                loaded.Add(building);
                Engine.hold++;
                scenes[index].build();
                Engine.hold--;
                foreach (GameObject o in Engine.objects.Where(o => o.transform.parent is null && o.scene == building).ToList())
                    Engine.Wake(o);
                building = null;
            }
        }
    }
}
