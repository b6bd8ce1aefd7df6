// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): live objects,
// components whose messages are called by name, coroutines, scenes and a frame step that the host calls.
// Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        internal static readonly List<Object> live = new List<Object>();
        bool destroyed;
        public Object() { live.Add(this); }
        public virtual string name { get; set; }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);

        /// <summary>
        /// Does nothing here, since loading a scene destroys no objects; Unity marks the object to
        /// survive scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyImmediate(child.gameObject);
                go.transform.SetParent(null);
                foreach (Component component in go.components.ToList()) DestroyImmediate(component);
            }
            else if (obj is Component component)
            {
                if (component is Behaviour behaviour && behaviour.isActiveAndEnabled) component.Send("OnDisable");
                component.Send("OnDestroy");
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
            live.Remove(obj);
        }
        public static T[] FindObjectsOfType<T>() where T : Object =>
            live.OfType<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) { this.name = name; transform = AddComponent<RectTransform>(); }

        public static GameObject Find(string name) => live.OfType<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            component.Send("Awake");
            if (component is Behaviour behaviour && component != null && behaviour.isActiveAndEnabled) component.Send("OnEnable");
            return component;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy) Notify(value ? "OnEnable" : "OnDisable");
        }
        void Notify(string message)
        {
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList()) if (behaviour.enabled) behaviour.Send(message);
            foreach (Transform child in transform.children.ToList()) if (child.gameObject.activeSelf) child.gameObject.Notify(message);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => !gameObject.activeInHierarchy ? new T[0]
            : gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

        // Calls a message method such as Awake or Update by name, public or not, as Unity does.
        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept; Unity, when it is true, changes
        /// localPosition so the world position stays.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    // Every transform here is a RectTransform.
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject.activeInHierarchy) Send(value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Stack<IEnumerator>> coroutines = new List<Stack<IEnumerator>>();

        // Runs to the first yield at once; the frame step moves it on.
        public void StartCoroutine(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (MoveOn(stack)) coroutines.Add(stack);
        }

        // A yielded IEnumerator runs inside the coroutine until it ends. False once the coroutine is done.
        internal static bool MoveOn(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) stack.Pop();
                else if (top.Current is IEnumerator inner) stack.Push(inner);
                else return true;
            }
            return false;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    // The host's frame loop.
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        public static void Step()
        {
            Time.time += FrameTime;
            // Real time moves one frame per step, like time; Unity measures it from the clock
            // instead.
            Time.realtimeSinceStartup += FrameTime;
            List<MonoBehaviour> behaviours = Object.live.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour != null && behaviour.isActiveAndEnabled) behaviour.Send("Update");
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour != null && behaviour.gameObject.activeInHierarchy)
                    foreach (Stack<IEnumerator> stack in behaviour.coroutines.ToList())
                        if (!MonoBehaviour.MoveOn(stack)) behaviour.coroutines.Remove(stack);
        }
        public static void Run(float seconds)
        {
            for (int frame = 0; frame < Math.Ceiling(seconds / FrameTime); frame++) Step();
        }
    }

    // Reusable: it starts waiting when first moved on and resets itself once the time has passed.
    public class WaitForSecondsRealtime : IEnumerator
    {
        readonly float seconds;
        float until = -1f;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public object Current => null;
        public bool MoveNext()
        {
            if (until < 0f) until = Time.realtimeSinceStartup + seconds;
            if (Time.realtimeSinceStartup < until) return true;
            until = -1f;
            return false;
        }
        public void Reset() => until = -1f;
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.live.OfType<T>().ToArray();
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a shader, made on first use; Unity returns null for a shader it
            // cannot find.
            if (!shaders.TryGetValue(name, out Shader shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader.name; }
        /// <summary>
        /// Copies only the shader and name; Unity's copy constructor also copies the material's
        /// properties.
        /// </summary>
        public Material(Material source) { shader = source.shader; name = source.name; }
    }

    public enum RenderMode { WorldSpace = 2 }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        /// <summary>
        /// Compares components exactly; Unity's Color equality is approximate.
        /// </summary>
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }
#pragma warning restore CS0660, CS0661

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Next(), Next(), Next()); while (v.x * v.x + v.y * v.y + v.z * v.z > 1f);
                return v;
            }
        }
        static float Next() => (float)(random.NextDouble() * 2 - 1);
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;
        public static event Action<Scene, Scene> activeSceneChanged;
        /// <summary>
        /// Switches at once, raises activeSceneChanged in the same call and unloads nothing; Unity
        /// loads the scene in the next frame and destroys the old scene's objects unless kept by
        /// DontDestroyOnLoad.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Scene previous = active;
            active = new Scene { name = sceneName };
            activeSceneChanged?.Invoke(previous, active);
        }
    }
}
