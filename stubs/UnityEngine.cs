// Stand-in for the Unity engine's core (UnityEngine): objects and components, the frame step that
// drives the game's scripts and coroutines, time, screen, camera, input, saved preferences, loaded
// resources, logging and quitting. It renders nothing; the host calls Engine.Step for each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine.Purchasing;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.destroyed, bIsNull = b is null || b.destroyed;
            return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o && this == o; }

        public override int GetHashCode() { return base.GetHashCode(); }

        internal Object Copy() { return (Object)MemberwiseClone(); }

        /// <summary>
        /// Clones the object with its children and components. Fields that point inside the
        /// original point at the clone's own objects.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = original.Clone(null, map);
            clone.name = original.name + "(Clone)";
            foreach (var copy in map.Values)
            {
                for (var type = copy.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out var mapped))
                        {
                            field.SetValue(copy, mapped);
                        }
                    }
                }
            }
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Instantiate(original);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        /// <summary>
        /// Destruction happens at once here: the component leaves its object's list, or the object
        /// and its children leave the scene, before the call returns. Unity delays destruction
        /// until after the current frame's update loop and calls OnDestroy; this stub calls no
        /// OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                ((GameObject)obj).DestroyTree();
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            Engine.scene.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This only sets the flag. Unlike Unity, it calls no OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>
        /// Adding a RectTransform replaces the object's plain Transform, as UI objects have.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            // The new behaviour's Awake waits for the next Engine.Step, while Unity calls Awake
            // inside AddComponent when the object is active; Instantiate clones wait the same way.
            Screen.constructing = true;
            var component = new T();
            Screen.constructing = false;
            Attach(component);
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            if (component is Transform newTransform)
            {
                components.Remove(transform);
                transform = newTransform;
            }
            components.Add(component);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeSelf)
            {
                found.AddRange(components.OfType<T>());
                foreach (var child in transform.children)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// A behaviour without the method is passed over silently, while Unity's default of
        /// requiring a receiver logs an error when no behaviour has it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in GetComponents<MonoBehaviour>())
            {
                Engine.Call(behaviour, methodName, value);
            }
        }

        internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copy.components.Clear();
            map[this] = copy;
            foreach (var component in components)
            {
                var componentCopy = (Component)component.Copy();
                map[component] = componentCopy;
                copy.Attach(componentCopy);
                if (componentCopy is MonoBehaviour behaviour)
                {
                    behaviour.awoken = behaviour.started = false;
                }
            }
            copy.transform.children = new List<Transform>();
            copy.transform.parent = null;
            copy.transform.SetParent(parent);
            foreach (var child in transform.children)
            {
                child.gameObject.Clone(copy.transform, map);
            }
            return copy;
        }

        internal void DestroyTree()
        {
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            transform.SetParent(null);
            foreach (var component in components)
            {
                component.destroyed = true;
            }
            destroyed = true;
            Engine.scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return new Coroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { routine.done = true; }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }

        public int childCount => children.Count;

        /// <summary>
        /// The parent's position plus localPosition; the parent's rotation and scale are ignored.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /// <summary>
        /// localPosition is kept, so the world position moves with the new parent, while Unity's
        /// SetParent(parent) keeps the world position by default and adjusts the local one.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        object waitingOn;
        float timeLeft;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
            Engine.coroutines.Add(this);
            Resume();
        }

        /// <summary>
        /// The coroutine runs on while its object is inactive. Unity stops a behaviour's coroutines
        /// when its object is deactivated; here only a destroyed owner ends them.
        /// </summary>
        internal void Tick()
        {
            if (owner == null)
            {
                done = true;
            }
            // A yielded WaitForEndOfFrame falls through both tests, so it resumes at the next
            // frame's Step rather than at the end of the current frame as in Unity.
            if (done || (waitingOn is Coroutine other && !other.done) || (waitingOn is WaitForSeconds && (timeLeft -= Time.deltaTime) > 0))
            {
                return;
            }
            Resume();
        }

        /// <summary>
        /// Runs to the next yield. A yielded IEnumerator runs nested, and this one waits for it.
        /// </summary>
        void Resume()
        {
            while (routines.Count > 0 && !done)
            {
                var routine = routines.Peek();
                if (!routine.MoveNext())
                {
                    routines.Pop();
                    continue;
                }
                waitingOn = routine.Current;
                if (waitingOn is IEnumerator nested)
                {
                    routines.Push(nested);
                    continue;
                }
                timeLeft = (waitingOn as WaitForSeconds)?.seconds ?? 0;
                return;
            }
            done = true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>
    /// The host's side of the engine: the frame step, the objects in the scene, and a reset to a
    /// fresh start.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Scene => scene;

        /// <summary>
        /// One frame: Awake once and Start once on each behaviour of an active object, Update on
        /// the enabled ones, the coroutines that wait on something now done, LateUpdate, and the
        /// one-frame input cleared.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var waiting = coroutines.ToArray();
            foreach (var behaviour in Behaviours(b => !b.awoken))
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (var behaviour in Behaviours(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours(b => b.enabled))
            {
                if (!behaviour.destroyed)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (var coroutine in waiting)
            {
                coroutine.Tick();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var behaviour in Behaviours(b => b.enabled))
            {
                Call(behaviour, "LateUpdate");
            }
            Input.Clear();
        }

        static MonoBehaviour[] Behaviours(Func<MonoBehaviour, bool> which)
        {
            return scene.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<MonoBehaviour>()).Where(which).ToArray();
        }

        /// <summary>
        /// Calls a message by name, public or private, as the engine does; a behaviour without it
        /// is passed over.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string name, params object[] args)
        {
            var key = (behaviour.GetType(), name);
            if (!messages.TryGetValue(key, out var method))
            {
                messages[key] = method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }

        /// <summary>
        /// Everything back as a freshly started program finds it: no objects, no saved
        /// preferences, no sign-in, and a store that answers unpaid.
        /// </summary>
        public static void Reset()
        {
            scene.Clear();
            coroutines.Clear();
            PlayerPrefs.DeleteAll();
            Input.Clear();
            Screen.width = 1080;
            Screen.height = 1920;
            Screen.constructing = false;
            Social.Active = null;
            PlayGamesPlatform.instance = null;
            UnityPurchasing.pays = false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime = 0.02f;
    }

    /// <summary>
    /// As in the engine, the size can't be read while a behaviour is being constructed (in a field
    /// initializer), only from Awake on.
    /// </summary>
    public static class Screen
    {
        static int screenWidth = 1080, screenHeight = 1920;
        internal static bool constructing;

        public static int width { get { return Read(screenWidth); } internal set { screenWidth = value; } }

        public static int height { get { return Read(screenHeight); } internal set { screenHeight = value; } }

        static int Read(int value)
        {
            if (constructing)
            {
                throw new InvalidOperationException("The screen size is not allowed to be read from a MonoBehaviour constructor (or instance field initializer); read it in Awake or Start instead.");
            }
            return value;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>
    /// The host sets a touch or a key for one frame; the frame step clears it.
    /// </summary>
    public static class Input
    {
        static bool mouseDown;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 can read as pressed; any other button gives false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static void Touch(Vector3 position)
        {
            mousePosition = position;
            mouseDown = true;
        }

        public static void Press(KeyCode key) { keysDown.Add(key); }

        internal static void Clear()
        {
            mouseDown = false;
            keysDown.Clear();
        }
    }

    /// <summary>
    /// An orthographic camera: orthographicSize is half the height seen, in world units.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.scene.Where(go => go.tag == "MainCamera" && go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float halfHeight = orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            return transform.position + new Vector3((point.x / Screen.width * 2 - 1) * halfWidth, (point.y / Screen.height * 2 - 1) * halfHeight, point.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 point)
        {
            return ScreenToWorldPoint(new Vector3(point.x * Screen.width, point.y * Screen.height, point.z));
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept in memory only and are lost when the process ends, while Unity writes
        /// them to disk; only ints are stored.
        /// </summary>
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var value) ? value : defaultValue; }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static void DeleteAll() { values.Clear(); }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    /// <summary>
    /// The game's art is not here: each load gives a blank placeholder named after the path's
    /// last part.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new()
        {
            // This never gives null, unlike Unity, which returns null when nothing is at the path:
            // any path yields a new object.
            return new T { name = path.Substring(path.LastIndexOf('/') + 1) };
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// This only raises quitting and the program keeps running, whereas a Unity player exits.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so max itself never comes back, while Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Mathf
    {
        public static float Clamp01(float value) { return Clamp(value, 0, 1); }

        public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static float Abs(float value) { return Math.Abs(value); }
    }
}
