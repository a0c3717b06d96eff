/*
 * A plain stand-in for part of the Unity engine: the object model that scripts build on (Object,
 * GameObject, Component, Behaviour, MonoBehaviour), the attributes scripts use and the coroutine
 * types. It holds plain values only and renders nothing; Host runs the frames, Cloner clones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// GameObjects keep their components in a list with their Transform attached first, and null
    /// checks look at a destroyed flag; each Coroutine notes the frame and clock time after which
    /// it may be stepped again.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        public static Object Instantiate(Object original)
            => Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => Cloner.Clone(original, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Instantiate((Object)original, position, rotation);

        /// <summary>Destroys the object at the end of the current frame (see Host.Frame).</summary>
        public static void Destroy(Object obj) => Host.QueueDestroy(obj);

        internal static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
            => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object obj) => !IsNull(obj);
        /// <summary>
        /// This is reference identity only, whereas Unity's Equals follows the same rule as ==, so
        /// there a destroyed object also equals null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform tf;
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tf = new Transform();
            Attach(tf);
            Host.AddObject(this);
        }

        public Transform transform => tf;
        public GameObject gameObject => this;
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tf; t != null; t = t.parentTf)
                {
                    if (!t.gameObject.active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value) => active = value;

        /// <summary>The first live object, active in the hierarchy, with that name.</summary>
        public static GameObject Find(string name)
            => Host.live.Find(go => !go.destroyed && go.name == name && go.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || typeof(Transform).IsAssignableFrom(type))
            {
                throw new ArgumentException("AddComponent: cannot add " + type.Name);
            }
            // No Awake or OnEnable runs inside this method, whereas Unity calls both before
            // AddComponent returns on an active object.
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Cloner.FillNulls(component, type, 0);
            return component;
        }

        internal void Attach(Component component)
        {
            component.go = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>This object first, then its children depth first, skipping inactive children.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in tf.children)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
            => Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value)
            => Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options)
            => Messages.Send(this, methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
            => Messages.Send(this, methodName, value, true, options);
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
            => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here, so setting it runs no code, whereas Unity's enabled property
        /// calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield; Host.Frame steps it later.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            routines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly IEnumerator routine;
        private double wakeTime;
        private int wakeFrame;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal bool Ready => !done && Time.frameCount >= wakeFrame && Time.clock >= wakeTime - 1e-6;

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
                return;
            }
            // Any yield waits at least for the next frame; WaitForSeconds also waits for the time
            // (kept in double, with a little slack, so that float noise cannot add a frame).
            wakeFrame = Time.frameCount + 1;
            // Only WaitForSeconds adds a wait, so yielding a Coroutine resumes on the next frame,
            // whereas Unity waits until that coroutine finishes.
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            wakeTime = wait == null ? 0.0 : Time.clock + wait.seconds;
        }
    }
}
