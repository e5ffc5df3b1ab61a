// Stand-in for the Unity engine (UnityEngine): objects and components, the frame loop, input, screen
// and the value types that the plug-in calls. Written from the plug-in's callers, not from Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Every live object, active or not, assets included, for Resources.FindObjectsOfTypeAll.
        internal static readonly List<Object> Live = new List<Object>();
        private bool _destroyed;

        public Object()
        {
            Live.Add(this);
        }

        public string name { get; set; }

        /// <summary>Marks the object destroyed at once; a GameObject takes its components and children along.</summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Unlike Unity, which holds the actual destruction until after the current Update
            // loop, the object here counts as destroyed and equals null as soon as this call
            // returns.
            obj._destroyed = true;
            Live.Remove(obj);
            obj.OnDestroyed();
        }

        /// <summary>
        /// An empty body here, while in Unity it keeps the root object alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual void OnDestroyed()
        {
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here, while Unity would also send OnEnable or OnDisable to the
        /// object's behaviours.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Creates the component and, as the engine does, calls its Awake at once.</summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Components.Add(component);
            (component as MonoBehaviour)?.SendMessage("Awake");
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        internal override void OnDestroyed()
        {
            foreach (Transform child in transform.Children.ToList())
            {
                Destroy(child.gameObject);
            }
            foreach (Component component in Components.ToList())
            {
                Destroy(component);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal override void OnDestroyed()
        {
            gameObject.Components.Remove(this);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Calls the engine message (Awake, Update, OnGUI, OnDestroy) that the behaviour declares, if any.</summary>
        internal void SendMessage(string message)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            SendMessage("OnDestroy");
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent { get; private set; }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // The worldPositionStays argument is ignored here, since no position is kept.
            this.parent?.Children.Remove(this);
            this.parent = parent;
            parent?.Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    /// <summary>
    /// The engine's player loop, run by the example and the tests: one call is one frame. Time moves
    /// on, then Update and then OnGUI run on each live behaviour whose GameObject is active.
    /// </summary>
    public static class EngineLoop
    {
        public static void RunFrame(float deltaTime)
        {
            Time.time += deltaTime;
            Input.BeginFrame();
            Send("Update");
            GUI.Labels.Clear();
            Send("OnGUI");
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
            {
                // One destroyed or switched off earlier in this frame is skipped.
                if (behaviour != null && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.SendMessage(message);
                }
            }
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        /// <summary>Stand-in call: the player presses (true) or releases (false) a key.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (!held)
            {
                Held.Remove(key);
            }
            else if (Held.Add(key))
            {
                Pressed.Add(key);
            }
        }

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        // Down only in the first frame after the press.
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        internal static void BeginFrame()
        {
            Down.Clear();
            Down.UnionWith(Pressed);
            Pressed.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        BackQuote = 96,
        F1 = 282,
        LeftAlt = 308,
        Mouse2 = 325
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values here, while Unity reports the current window's size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);

        public static float Max(float a, float b) => Math.Max(a, b);

        public static int RoundToInt(float f) => (int)Math.Round(f);

        /// <summary>
        /// A fixed absolute tolerance here, while Unity scales its tolerance with the larger
        /// magnitude of the two values.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-5f;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float yMax => y + height;
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color) => Hex(color.r) + Hex(color.g) + Hex(color.b);

        private static string Hex(float channel) => Mathf.RoundToInt(Math.Clamp(channel, 0f, 1f) * 255f).ToString("X2");
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("[Warning:  Unity] " + message);
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        ChineseTraditional,
        English
    }

    public static class Application
    {
        // The machine's own language, as the engine reads it from the system.
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.Name is var n && n.StartsWith("zh", StringComparison.OrdinalIgnoreCase)
                ? (n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified)
                : SystemLanguage.English;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D();
    }

    public class Material : Object
    {
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }
}

namespace UnityEngine.SceneManagement
{
    // The compat file imports this namespace; none of its members are called.
    public static class SceneManager
    {
    }
}
