// A plain stand-in for the parts of the Unity engine that this game's scripts call, written from
// those calls and no more. It plays a scene as Unity's player would, in fixed steps of 0.02 s, with
// box triggers for physics; there is no renderer and no sound device: the host prints the screen
// as text, and a sound is a printed line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Bounds
    {
        public Vector3 center;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color x, float k) => new Color(x.r * k, x.g * k, x.b * k, x.a * k);
        public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// The argument is cast to GameObject, so passing a component throws here, where Unity
        /// would remove just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add(((GameObject)obj, Time.time + t));

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Engine.Clone(original, null);
            clone.name += "(Clone)";
            clone.transform.position = position;
            return clone;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        public GameObject parent;
        public readonly List<GameObject> children = new List<GameObject>();
        public readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        /// <summary>A new object is live in the scene at once.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.live.Add(this);
        }

        public static GameObject Find(string name) => Engine.live.FirstOrDefault(g => g.name == name && Engine.Active(g));

        public void SetActive(bool value) => activeSelf = value;

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            return own != null ? own : children.Where(k => k.activeSelf).Select(k => k.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal Component Copy(GameObject owner)
        {
            // MemberwiseClone copies fields as they are, so a reference to another object in the
            // same prefab still points at the original; Unity redirects such references to the
            // matching copy.
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Resume(coroutine);
            return coroutine;
        }

        public static void print(object message) => Console.WriteLine(message);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float at;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public enum RigidbodyConstraints2D { None, FreezeAll }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
    }

    /// <summary>A box of the given size around the object's position plus the offset.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
        public Bounds bounds => new Bounds { center = new Vector3(transform.position.x + offset.x, transform.position.y + offset.y, transform.position.z) };
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public bool flipX;
    }

    /// <summary>No animation is drawn, so its parameters go nowhere.</summary>
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }

    public class Canvas : Behaviour { }

    /// <summary>An orthographic camera: orthographicSize is half the view's height in world units.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// The first active camera in creation order is taken; Unity picks an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Engine.live.Where(Engine.Active).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(
            transform.position.x + (p.x / Screen.width * 2 - 1) * orthographicSize * Screen.width / Screen.height,
            transform.position.y + (p.y / Screen.height * 2 - 1) * orthographicSize,
            transform.position.z + p.z);
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1280 by 720 here, while Unity reports the real window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class Input
    {
        static bool down;
        public static Vector3 mousePosition;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        /// <summary>The host presses the left button at a screen pixel; it is down for the next frame only.</summary>
        public static void Click(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            down = true;
        }

        internal static void Release() => down = false;
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        /// <summary>
        /// Always 0.02 here, in Update as in FixedUpdate; in Unity, Update sees the real time since
        /// the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    /// <summary>Keeps its ints in a small file in the working directory.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";

        static Dictionary<string, int> Load() => File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static int GetInt(string key) => Load().TryGetValue(key, out var value) ? value : 0;

        /// <summary>
        /// Each SetInt rewrites the file at once; Unity keeps changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll() => File.Delete(file);
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting and returns to the caller; Unity's player would shut down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>
    /// The player loop. Each step: FixedUpdate, the physics step, Update, tweens, coroutines, then
    /// the timed Destroys. A behaviour's Start comes once, before any other message sent to it.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> live = new List<GameObject>();
        /// <summary>Run once a step until they answer false.</summary>
        public static readonly List<Func<bool>> updaters = new List<Func<bool>>();
        internal static readonly List<(GameObject target, float at)> destroys = new List<(GameObject, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static int steps;

        public static bool Active(GameObject g) => g.activeSelf && (g.parent == null || Active(g.parent));

        public static void Run(float seconds)
        {
            for (var n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--) Step();
        }

        public static void Step()
        {
            Time.time = (float)(++steps * (double)Time.deltaTime);
            Send("FixedUpdate");
            Physics();
            Send("Update");
            foreach (var updater in updaters.ToArray()) if (!updater()) updaters.Remove(updater);
            foreach (var c in coroutines.ToArray()) if (Time.time >= c.at - 1e-4f) Resume(c);
            foreach (var d in destroys.ToArray())
            {
                if (Time.time < d.at - 1e-4f) continue;
                destroys.Remove(d);
                Kill(d.target);
            }
            Input.Release();
        }

        /// <summary>A frame drawn between two physics steps, as at a high frame rate: Update runs, and no time passes.</summary>
        public static void Frame()
        {
            Send("Update");
            Input.Release();
        }

        /// <summary>Sends a message to the behaviours of every live, active object; null sends only Start.</summary>
        internal static void Send(string message, params object[] args)
        {
            foreach (var g in live.ToArray())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                    if (live.Contains(g) && Active(g)) Call(b, message, args);
        }

        static void Call(MonoBehaviour b, string message, params object[] args)
        {
            // Only Start precedes the first message; Awake and OnEnable, which Unity sends, are
            // never sent.
            if (!b.started)
            {
                b.started = true;
                Call(b, "Start");
            }
            if (message != null)
                b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
        }

        internal static void Resume(Coroutine c)
        {
            if (!live.Contains(c.owner.gameObject) || !c.routine.MoveNext()) coroutines.Remove(c);
            else c.at = Time.time + (c.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        /// <summary>Bodies move by their velocity under gravity; two enabled boxes that begin to overlap trigger both.</summary>
        static void Physics()
        {
            // Unlike Unity, any overlapping pair triggers even without a Rigidbody2D, and no box
            // ever blocks another.
            var active = live.Where(Active).ToList();
            foreach (var body in active.Select(g => g.GetComponent<Rigidbody2D>()))
            {
                if (body == null || body.constraints == RigidbodyConstraints2D.FreezeAll) continue;
                body.velocity.y -= 9.81f * body.gravityScale * Time.deltaTime;
                body.transform.position.x += body.velocity.x * Time.deltaTime;
                body.transform.position.y += body.velocity.y * Time.deltaTime;
            }
            var colliders = active.Select(g => g.GetComponent<Collider2D>()).Where(c => c != null && c.enabled).ToList();
            var overlapping = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < colliders.Count; i++)
                for (var j = i + 1; j < colliders.Count; j++)
                    if (Overlap(colliders[i], colliders[j])) overlapping.Add((colliders[i], colliders[j]));
            var entered = overlapping.Except(touching).ToList();
            touching = overlapping;
            foreach (var (a, b) in entered)
            {
                Trigger(a, b);
                Trigger(b, a);
            }
        }

        static bool Overlap(Collider2D a, Collider2D b) =>
            Math.Abs(a.bounds.center.x - b.bounds.center.x) * 2 < a.size.x + b.size.x &&
            Math.Abs(a.bounds.center.y - b.bounds.center.y) * 2 < a.size.y + b.size.y;

        static void Trigger(Collider2D self, Collider2D other)
        {
            foreach (var b in self.gameObject.components.OfType<MonoBehaviour>().ToArray()) Call(b, "OnTriggerEnter2D", other);
        }

        internal static GameObject Clone(GameObject original, GameObject parent)
        {
            var clone = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf, parent = parent };
            clone.transform.position = original.transform.position;
            clone.components.AddRange(original.components.Where(c => !(c is Transform)).Select(c => c.Copy(clone)));
            clone.children.AddRange(original.children.Select(k => Clone(k, clone)));
            return clone;
        }

        static void Kill(GameObject g)
        {
            live.Remove(g);
            g.children.ForEach(Kill);
        }

        internal static void Clear()
        {
            live.Clear();
            updaters.Clear();
            destroys.Clear();
            coroutines.Clear();
            touching.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The build's scenes by name, each building its objects; the host registers them.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // The scene is swapped inside the call, so code after it runs on the new scene; Unity
            // finishes a LoadScene in the next frame.
            Engine.Clear();
            active.name = sceneName;
            scenes[sceneName]();
            Engine.Send(null);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { }
}
