/*
 * A plain stand-in for part of the Unity engine: the player loop that the host program drives
 * (Host), the clock (Time), the log (Debug), scene loading (SceneManager) and the reflective call of
 * script messages. One Host.Frame() runs Awake, Start, Update, coroutines, the deferred destroys,
 * the input reset and a requested scene load, in that order, like one frame of Unity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> live = new List<GameObject>();
        private static readonly ReadOnlyCollection<GameObject> liveView = live.AsReadOnly();
        private static readonly List<Object> doomed = new List<Object>();
        private static string requestedScene;

        /// <summary>The live GameObjects in the order they were made.</summary>
        public static IReadOnlyList<GameObject> Objects => liveView;

        /// <summary>The name of the scene loaded last.</summary>
        public static string SceneName { get; private set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>At once: destroys every live object, then runs the scene's builder.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered.");
            }
            requestedScene = null;
            foreach (GameObject root in live.FindAll(go => go.transform.parent == null))
            {
                DestroyNow(root);
            }
            live.RemoveAll(go => go.destroyed);
            SceneName = name;
            build();
        }

        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not registered.");
                return;
            }
            requestedScene = name;
        }

        /// <summary>
        /// Frame itself sends no FixedUpdate, LateUpdate or OnEnable, which Unity's player loop
        /// calls.
        /// </summary>
        public static void Frame()
        {
            Time.Advance();
            RunAwake();
            RunStart();
            RunUpdate();
            RunCoroutines();
            FlushDestroyed();
            Input.EndFrame();
            if (requestedScene != null)
            {
                LoadScene(requestedScene);
            }
        }

        private static void RunAwake()
        {
            // Repeat until nothing new woke: objects made during the pass are reached too.
            bool woke = true;
            while (woke)
            {
                woke = false;
                for (int i = 0; i < live.Count; i++)
                {
                    GameObject go = live[i];
                    if (go.destroyed || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    for (int j = 0; j < go.components.Count; j++)
                    {
                        if (go.components[j] is MonoBehaviour script && !script.awoken && !script.destroyed)
                        {
                            script.awoken = true;
                            woke = true;
                            Messages.Call(script, "Awake");
                        }
                    }
                }
            }
        }

        private static void RunStart()
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.awoken && !script.started && Runs(script))
                {
                    script.started = true;
                    if (Messages.Call(script, "Start") is IEnumerator routine)
                    {
                        script.StartCoroutine(routine);
                    }
                }
            }
        }

        private static void RunUpdate()
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.started && Runs(script))
                {
                    Messages.Call(script, "Update");
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (MonoBehaviour script in Scripts())
            {
                // Skipping here only pauses a script's coroutines, which go on once the script is
                // enabled and active again. In Unity, disabling the script doesn't stop its
                // coroutines at all, and deactivating its object stops them for good.
                if (script.routines.Count == 0 || !Runs(script))
                {
                    continue;
                }
                foreach (Coroutine coroutine in script.routines.ToArray())
                {
                    if (coroutine.Ready)
                    {
                        coroutine.Step();
                    }
                }
                script.routines.RemoveAll(c => c.done);
            }
        }

        private static bool Runs(MonoBehaviour script)
            => script.enabled && !script.destroyed && script.gameObject.activeInHierarchy;

        /// <summary>A snapshot of every script of every live object, in order.</summary>
        private static List<MonoBehaviour> Scripts() => live.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();

        internal static void AddObject(GameObject go) => live.Add(go);

        internal static void QueueDestroy(Object obj)
        {
            if (!Object.IsNull(obj) && !doomed.Contains(obj))
            {
                doomed.Add(obj);
            }
        }

        private static void FlushDestroyed()
        {
            while (doomed.Count > 0)
            {
                Object[] batch = doomed.ToArray();
                doomed.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            live.RemoveAll(go => go.destroyed);
        }

        /// <summary>OnDestroy on each awoken script, then the objects count as destroyed.</summary>
        private static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject root)
            {
                List<GameObject> all = new List<GameObject>();
                Collect(root, all);
                foreach (GameObject go in all)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour script && script.awoken && !script.destroyed)
                        {
                            Messages.Call(script, "OnDestroy");
                        }
                    }
                }
                root.transform.parent = null;
                foreach (GameObject go in all)
                {
                    go.destroyed = true;
                    foreach (Component c in go.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour script && script.awoken)
                {
                    Messages.Call(script, "OnDestroy");
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, all);
            }
        }
    }

    /// <summary>Script methods and SendMessage targets, found by name through reflection.</summary>
    internal static class Messages
    {
        private sealed class Entry
        {
            public MethodInfo noArgs;
            public readonly List<MethodInfo> oneArg = new List<MethodInfo>();
        }

        private static readonly Dictionary<(Type, string), Entry> cache = new Dictionary<(Type, string), Entry>();

        // Walks the class chain from the runtime type up to MonoBehaviour; the first found wins.
        private static Entry Lookup(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out Entry entry))
            {
                return entry;
            }
            entry = new Entry();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = method.GetParameters().Length;
                    if (count == 0 && entry.noArgs == null)
                    {
                        entry.noArgs = method;
                    }
                    else if (count == 1)
                    {
                        entry.oneArg.Add(method);
                    }
                }
            }
            cache[(type, name)] = entry;
            return entry;
        }

        /// <summary>Calls a no-argument method if the script has one; returns what it returned.</summary>
        internal static object Call(MonoBehaviour script, string name)
        {
            MethodInfo method = Lookup(script.GetType(), name).noArgs;
            return method == null ? null : Invoke(script, method, null);
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour script))
                {
                    continue;
                }
                Entry entry = Lookup(script.GetType(), name);
                MethodInfo chosen = !hasValue ? null : entry.oneArg.FirstOrDefault(m => Accepts(m.GetParameters()[0].ParameterType, value));
                if (chosen != null)
                {
                    received = true;
                    Invoke(script, chosen, new object[] { value });
                }
                else if (entry.noArgs != null)
                {
                    received = true;
                    Invoke(script, entry.noArgs, null);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        private static bool Accepts(Type parameter, object value)
            => value == null ? !parameter.IsValueType : parameter.IsInstanceOfType(value);

        // An exception thrown by a script is logged and the frame goes on.
        private static object Invoke(MonoBehaviour script, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(script, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    public static class Time
    {
        internal static double clock;
        public static float time { get; private set; }
        /// <summary>
        /// This is a fixed step each Frame, whereas Unity measures real time. Time after n frames
        /// is 0.05 × n, so 20 frames make one second whatever the host's pace.
        /// </summary>
        public static float deltaTime { get; private set; } = 0.05f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            clock += deltaTime;
            time = (float)clock;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        /// <summary>
        /// Prints only the exception type, message and throwing method, without the stack trace
        /// Unity logs.
        /// </summary>
        public static void LogException(Exception exception)
        {
            MethodBase site = exception.TargetSite;
            string where = site == null ? "" : " (in " + site.DeclaringType?.Name + "." + site.Name + ")";
            Console.Error.WriteLine("Error: " + exception.GetType().Name + ": " + exception.Message + where);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The load happens at the end of the current frame (or of the next one).</summary>
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
    }
}
