// Stand-in for the Unity engine (UnityEngine): only what src/ and the example call, with Unity's
// names and meanings. There is no renderer, device or physics engine; Engine does the frame loop,
// the scenes and the input that Unity would, as shared/DESIGN.md says.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Not Unity's: the engine's own part, which the example drives.</summary>
    public static class Engine
    {
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static bool mouseDown;
        public static Vector3 mousePosition;
        public static float mouseX, mouseY;
        public static KeyCode? key;
        public static int loads;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static int pendingScene = -1, activeScene = -1;
        static readonly List<GameObject> destroys = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> routines = new List<(MonoBehaviour, IEnumerator, int)>();
        static int frame;
        static double steps;

        /// <summary>Destroys every object, kept ones too, and clears the frame and input state.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) g.Remove();
            destroys.Clear();
            routines.Clear();
            pendingScene = -1;
            steps = 0;
            Time.timeScale = 1;
            mouseDown = false;
            mouseX = mouseY = 0;
            key = null;
        }

        /// <summary>Loads a scene at once: roots not kept by DontDestroyOnLoad go, its builder runs.</summary>
        public static void Open(int index)
        {
            pendingScene = -1;
            foreach (var g in objects.ToArray())
            {
                if (g.transform.parent == null && !g.kept) g.Remove();
            }
            activeScene = index;
            loads++;
            scenes[index]();
        }

        /// <summary>One frame of 1/50 s of real time.</summary>
        public static void Frame()
        {
            var clock = Stopwatch.StartNew();
            frame++;
            foreach (var b in Live())
            {
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            for (steps += Time.timeScale; steps > 0.999; steps--)
            {
                Time.deltaTime = 0.02f;
                foreach (var b in Live()) Send(b, "FixedUpdate");
                Physics.Step();
                Flush();
            }
            Time.deltaTime = 0.02f * Time.timeScale;
            foreach (var b in Live()) Send(b, "Update");
            foreach (var r in routines.ToArray())
            {
                if (r.owner && (r.frame == frame || r.routine.Current is WWW w && !w.isDone)) continue;
                routines.Remove(r);
                if (r.owner && r.routine.MoveNext()) routines.Add((r.owner, r.routine, frame));
            }
            Flush();
            if (pendingScene >= 0)
            {
                Open(pendingScene);
                Flush();
            }
            mouseX = mouseY = 0;
            key = null;
            Thread.Sleep(Math.Max(0, 20 - (int)clock.ElapsedMilliseconds));
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add((owner, routine, frame));
        }

        internal static void Destroy(GameObject g) => destroys.Add(g);

        /// <summary>Calls a lifecycle or message method by name, private ones too; an exception is logged.</summary>
        internal static void Send(Component c, string method, params object[] args)
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                if (c) m?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        static MonoBehaviour[] Live() => Object.FindObjectsOfType<MonoBehaviour>();

        static void Flush()
        {
            var list = destroys.ToArray();
            destroys.Clear();
            foreach (var g in list) g.Remove();
        }
    }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object exists) => exists is not null && !exists.destroyed;

        /// <summary>
        /// This casts to GameObject, so passing a component throws InvalidCastException here.
        /// Unity's Object.Destroy takes any Object and removes just that component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy((GameObject)obj);

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.components.OfType<T>().Where(c => (c as Component).gameObject.activeInHierarchy).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity, which calls them on the object's
        /// scripts when it is activated or deactivated.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Awake runs at once.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.components.Add(c);
            Engine.Send(c, "Awake");
            return c;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>Leaves its parent's children and takes its own children along.</summary>
        internal void Remove()
        {
            if (destroyed) return;
            destroyed = transform.destroyed = true;
            transform.parent = null;
            foreach (var t in transform.children.ToArray()) t.gameObject.Remove();
            foreach (var c in components)
            {
                c.destroyed = true;
                Engine.components.Remove(c);
            }
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs to the first yield; a yielded WWW resumes when done, anything else the next frame.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    /// <summary>No rotation or scale: position is the parent's position plus the local one.</summary>
    public sealed class Transform : Component
    {
        Vector3 local;
        Transform up;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => up == null ? local : up.position + local;
            set => local = up == null ? value : value - up.position;
        }

        public Transform parent
        {
            get => up;
            set
            {
                var world = position;
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;

        public void Translate(Vector3 translation) => position += translation;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float this[int index] => index == 0 ? x : index == 1 ? y : z;

        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 down => new Vector3(0, -1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Collider : Component { }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal Vector3 min => transform.position - size * 0.5f;
        internal Vector3 max => transform.position + size * 0.5f;

        /// <summary>How far along the ray it enters the box; -1 when it misses or starts inside.</summary>
        internal float Enter(Vector3 origin, Vector3 direction)
        {
            float near = float.MinValue, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return -1;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near >= 0 && near <= far ? near : -1;
        }
    }

    /// <summary>Marks a body that falls.</summary>
    public sealed class Rigidbody : Component { }

    public static class Physics
    {
        /// <summary>The nearest collider that the ray enters within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (var c in Object.FindObjectsOfType<BoxCollider>())
            {
                float t = c.Enter(origin, direction);
                if (t >= 0 && t <= maxDistance)
                {
                    maxDistance = t;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        /// <summary>A body more than half its height above the nearest collider straight below, other
        /// bodies aside, drops onto it and its scripts get OnCollisionEnter.</summary>
        internal static void Step()
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                var p = body.transform.position;
                float half = (body.GetComponent<BoxCollider>()?.size.y ?? 1) / 2;
                BoxCollider below = null;
                foreach (var c in Object.FindObjectsOfType<BoxCollider>())
                {
                    if (c.GetComponent<Rigidbody>() == null && p.x >= c.min.x && p.x <= c.max.x && p.z >= c.min.z && p.z <= c.max.z
                        && c.max.y <= p.y && (below == null || c.max.y > below.max.y)) below = c;
                }
                if (below == null || p.y - below.max.y <= half + 0.001f) continue;
                body.transform.position = new Vector3(p.x, below.max.y + half, p.z);
                foreach (var b in body.GetComponents<MonoBehaviour>()) Engine.Send(b, "OnCollisionEnter", new Collision { gameObject = below.gameObject });
            }
        }
    }

    /// <summary>A top-down orthographic view: rays go straight down, the screen centre is under the
    /// camera, 50 pixels to a world unit, screen y towards +z.</summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// This returns the first camera on any active object and ignores the tag. Unity's
        /// Camera.main is the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var c = transform.position;
            return new Ray(new Vector3(c.x + (pos.x - Screen.width / 2f) / 50, c.y, c.z + (pos.y - Screen.height / 2f) / 50), Vector3.down);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) * 50 + Screen.width / 2f, (position.z - c.z) * 50 + Screen.height / 2f, c.y - position.y);
        }
    }

    public enum KeyCode { G, H }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mousePosition;

        /// <summary>
        /// Only button 0 can read as held in this stub. Unity also reports the right and middle
        /// buttons as 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseDown;

        /// <summary>
        /// Any axis name other than these two gives 0 in this stub. Unity throws an
        /// ArgumentException for an axis that is not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? Engine.mouseX : axisName == "Mouse Y" ? Engine.mouseY : 0;

        public static bool GetKeyDown(KeyCode key) => Engine.key == key;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)Math.PI / 180;

        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Kept as key=value lines in a file in the working directory, read on first use.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, int> prefs;

        static Dictionary<string, int> Prefs => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out int value) ? value : defaultValue;

        /// <summary>
        /// Every SetInt rewrites the file at once. Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 800 by 600 here. Unity reports the size of the actual window or
        /// display.
        /// </summary>
        public static int width => 800;
        public static int height => 600;
    }

    public static class Application
    {
        /// <summary>
        /// This gives the entry assembly's name, where Unity gives the product name set in Player
        /// Settings.
        /// </summary>
        public static string productName => Assembly.GetEntryAssembly()?.GetName().Name;
    }

    /// <summary>There is no renderer: a screenshot is a blank PNG of the screen's size times superSize.</summary>
    public static class ScreenCapture
    {
        /// <summary>
        /// The file is written during the call. Unity writes the screenshot after the current frame
        /// has been rendered.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int width = Screen.width * superSize, height = Screen.height * superSize;
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[width + 1];
                for (int y = 0; y < height; y++) z.Write(row);
            }
            using var png = File.Create(filename);
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", [.. BigEndian(width), .. BigEndian(height), 8, 0, 0, 0, 0]);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", []);
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = [.. Encoding.ASCII.GetBytes(type), .. data];
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
            png.Write(BigEndian(data.Length));
            png.Write(body);
            png.Write(BigEndian((int)~crc));
        }

        static byte[] BigEndian(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];
    }

    public sealed class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log(name + ": AudioSource.Play");
        }
    }

    /// <summary>An HTTP GET: text is the body, error the failure (null on success).</summary>
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;

        public WWW(string url)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    var reply = await client.GetAsync(url);
                    text = await reply.Content.ReadAsStringAsync();
                    if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone => task.IsCompleted;
    }

    /// <summary>The Android bridge: holds a Java class name; there is no Java here.</summary>
    public class AndroidJavaObject
    {
        readonly string javaName;

        public AndroidJavaObject(string className)
        {
            javaName = className;
        }

        public void Call(string methodName, params object[] args) => Debug.Log("java: " + javaName + "." + methodName);

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(javaName + "." + fieldName);

        public T CallStatic<T>(string methodName) => (T)(object)new AndroidJavaObject(javaName + "." + methodName + "()");

        public override string ToString() => javaName;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
