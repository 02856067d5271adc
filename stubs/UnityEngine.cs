// Stand-in for the Unity engine's scene and life cycle (UnityEngine), not a rebuild: only the members the
// game's scripts call. Host, at the end, is the host program's side: it runs frames, sends pause and focus,
// and clears the scene.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Keeps one scene as a list of GameObjects and sends Unity's messages to their behaviours by
    /// reflection: Host.Frame runs callbacks queued for the main thread, sends Start once to each
    /// new behaviour and steps each coroutine whose wait is over, while activation, parenting and
    /// Instantiate send Awake and OnEnable at once. Unlike Unity, no Update, OnDisable or OnDestroy
    /// is sent here.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Only a GameObject can be copied here and other objects fail the cast, whereas Unity's
        /// Instantiate also takes a component or asset.
        /// </summary>
        public static Object Instantiate(Object original) { return Host.Clone((GameObject)original); }
        /// <summary>
        /// Takes effect at once, so the object compares equal to null on the next line, while Unity
        /// destroys it at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) { Host.Destroy(obj); }
        // One scene that is never unloaded: nothing to keep.
        public static void DontDestroyOnLoad(Object target) { }
        public static Object[] FindObjectsOfType(Type type)
        {
            return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
        }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isPrefab;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Host.Enable(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) Host.Wake(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        /// <summary>
        /// Searches this object and every descendant depth first whether active or not, whereas
        /// Unity by default skips inactive ones.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found != null) break;
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        internal Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        /// <summary>
        /// worldPositionStays is ignored, as there are no positions.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            if (!was && gameObject.activeInHierarchy) Host.Enable(gameObject);
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object[] args = value == null ? new object[0] : new[] { value };
            return StartCoroutine((IEnumerator)Host.Find(GetType(), methodName, args.Length).Invoke(this, args));
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object current;
        internal bool done;

        internal bool Waiting
        {
            get
            {
                if (current is WaitForSeconds) return Host.Now < ((WaitForSeconds)current).until;
                if (current is WWW) return !((WWW)current).isDone;
                // A yielded IEnumerator is not run as a nested coroutine as Unity runs it: like
                // null or any other value, it only waits one frame.
                return current is Coroutine && !((Coroutine)current).done;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float until;
        /// <summary>
        /// Counts real seconds on the Stopwatch clock from when the wait is created, while Unity
        /// counts scaled game time from when it is yielded.
        /// </summary>
        public WaitForSeconds(float seconds) { until = Host.Now + seconds; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>
    /// The host program's side of the engine, for the example and the tests.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static readonly HttpClient Http = new HttpClient();
        // Replaced when the scene is cleared, so answers to requests of a cleared scene reach nobody.
        internal static ConcurrentQueue<Action> MainThread = new ConcurrentQueue<Action>();
        internal static float Now { get { return (float)clock.Elapsed.TotalSeconds; } }

        /// <summary>A prefab: a GameObject kept out of the scene, to be copied with Instantiate.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.isPrefab = true;
            return prefab;
        }

        /// <summary>One frame: answers that arrived, Start of new behaviours, then coroutines.</summary>
        public static void Frame()
        {
            Action action;
            while (MainThread.TryDequeue(out action)) Guard(action);
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.owner.gameObject.activeInHierarchy) coroutines.Remove(coroutine);
                else if (!coroutine.Waiting) Step(coroutine);
            }
        }

        /// <summary>Runs frames until the condition holds or the seconds run out; says whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = Now + seconds;
            while (!condition() && Now < end)
            {
                Frame();
                System.Threading.Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// The app goes to the background (true: focus lost, then paused) or comes back (false: unpaused,
        /// then focused), as on a phone.
        /// </summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour behaviour in Behaviours()) Send(behaviour, paused ? "OnApplicationFocus" : "OnApplicationPause", false);
            foreach (MonoBehaviour behaviour in Behaviours()) Send(behaviour, paused ? "OnApplicationPause" : "OnApplicationFocus", true);
        }

        public static void Clear()
        {
            foreach (GameObject gameObject in objects.ToArray()) Destroy(gameObject);
            coroutines.Clear();
            MainThread = new ConcurrentQueue<Action>();
        }

        /// <summary>STUB_HOSTS ("host=address ...") sends requests for those hosts to a local http address.</summary>
        public static string MapUrl(string url)
        {
            foreach (string pair in (Environment.GetEnvironmentVariable("STUB_HOSTS") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                url = Regex.Replace(url, "^https?://" + Regex.Escape(parts[0]) + "(:[0-9]+)?(?=[/?]|$)", "http://" + parts[1], RegexOptions.IgnoreCase);
            }
            return url;
        }

        internal static MonoBehaviour[] Behaviours()
        {
            return Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToArray();
        }

        internal static void Enable(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray()) Wake(component);
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.active) Enable(child.gameObject);
            }
        }

        internal static void Wake(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            Send(behaviour, "OnEnable");
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, copies);
            // The copies' references to objects of the copied hierarchy point at the copies.
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        Object target;
                        if (value is Object && copies.TryGetValue((Object)value, out target)) field.SetValue(component, target);
                        else if (value is UnityEvent) field.SetValue(component, new UnityEvent());
                    }
                }
            }
            if (copy.activeInHierarchy) Enable(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name);
            copy.active = original.active;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                // A shallow copy of every field, so a list or array field is shared with the
                // original, whereas Unity's Instantiate copies only serialized fields and gives
                // copied lists their own storage.
                Component clone = component.Copy();
                clone.gameObject = copy;
                if (clone is MonoBehaviour) ((MonoBehaviour)clone).awoken = ((MonoBehaviour)clone).started = false;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in original.transform.children)
            {
                CopyTree(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            obj.destroyed = true;
            GameObject gameObject = obj as GameObject;
            if ((object)gameObject == null)
            {
                ((Component)obj).gameObject.components.Remove((Component)obj);
                return;
            }
            objects.Remove(gameObject);
            foreach (Component component in gameObject.components) component.destroyed = true;
            foreach (Transform child in gameObject.transform.children.ToArray()) Destroy(child.gameObject);
            if (gameObject.transform.parent != null) gameObject.transform.parent.children.Remove(gameObject.transform);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            bool more = false;
            Guard(() => more = coroutine.routine.MoveNext());
            if (more) coroutine.current = coroutine.routine.Current;
            else
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
            }
        }

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            for (; type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
                if (method != null) return method;
            }
            return null;
        }

        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = Find(behaviour.GetType(), message, args.Length);
            if (method != null && !behaviour.destroyed) Guard(() => method.Invoke(behaviour, args));
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.Log(e is TargetInvocationException ? e.InnerException : e);
            }
        }
    }
}
