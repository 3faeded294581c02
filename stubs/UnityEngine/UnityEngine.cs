// A plain stand-in for the Unity engine, which can't be had here: only the types and members that the
// game's scripts, the example and the tests call, each behaving as Unity does for that call. Rotation
// and a parent's scale are not modelled. Scene.Frame() plays one frame of the engine's loop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
        public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>
        /// This lies in [0, 1), since System.Random.NextDouble never reaches 1, whereas Unity's
        /// Random.value can return 1; so the float Range here never returns its upper bound.
        /// </summary>
        public static float value => (float)random.NextDouble();
        public static float Range(float a, float b) => a + value * (b - a);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)System.Math.Round(f);
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        // One frame: Start on each behaviour that has not started yet, then Update on each.
        public static void Frame()
        {
            var behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started && !b.destroyed))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in behaviours.Where(b => !b.destroyed))
            {
                b.Send("Update");
            }
        }

        // Destroys every object, so that the next scene starts empty.
        public static void Clear()
        {
            foreach (var o in objects.ToList())
            {
                Object.Destroy(o);
            }
        }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, Quaternion.identity);

        /// <summary>
        /// Unlike Unity, only the object's own components are copied, each shallowly: children are
        /// not cloned, the copy gets no parent, and fields pointing at the original are not
        /// remapped to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.activeSelf = original.activeSelf;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.position = position;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                copy.Attach((Component)c.MemberwiseClone());
            }
            return copy;
        }

        /// <summary>
        /// Destruction happens at once, where Unity waits for the end of the frame, and only
        /// OnDisable is sent, not OnDestroy.
        /// </summary>
        public static void Destroy(GameObject o)
        {
            if (o.destroyed) return;
            foreach (var child in o.transform.children.ToList())
            {
                Destroy(child.gameObject);
            }
            o.transform.parent = null;
            Scene.objects.Remove(o);
            o.destroyed = true;
            foreach (var c in o.components)
            {
                c.destroyed = true;
                (c as MonoBehaviour)?.Send("OnDisable");
            }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf = true;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = Attach(new Transform());
            Scene.objects.Add(this);
        }

        /// <summary>
        /// Only the flag changes: unlike Unity, no OnEnable or OnDisable is sent, and Frame still
        /// runs Start and Update on an inactive object.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        // Adds the component, then calls its Awake and OnEnable.
        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour.started = false;
                behaviour.Send("Awake");
                behaviour.Send("OnEnable");
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Calls one of the behaviour's message methods, which are private as in Unity, where it has one.
        internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Sprite : Object
    {
        public Bounds bounds;

        // A blank sprite of the given size in world units.
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            bounds.size = new Vector3(width, height, 0);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
        public bool enabled = true;

        public Bounds bounds
        {
            get
            {
                var scale = transform.localScale;
                return new Bounds { size = new Vector3(sprite.bounds.size.x * scale.x, sprite.bounds.size.y * scale.y, 0) };
            }
        }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Fixed here, where Unity takes the aspect from the screen or render target.
        /// </summary>
        public float aspect = 16f / 9f;

        /// <summary>
        /// Picks the first camera found, tagged or not, where Unity's Camera.main needs the
        /// MainCamera tag.
        /// </summary>
        public static Camera main => Scene.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // (0, 0) is the bottom left of the orthographic view and (1, 1) its top right.
        public Vector3 WorldToViewportPoint(Vector3 point)
        {
            var d = point - transform.position;
            return new Vector3(d.x / (2 * orthographicSize * aspect) + 0.5f, d.y / (2 * orthographicSize) + 0.5f, d.z);
        }
    }
}
