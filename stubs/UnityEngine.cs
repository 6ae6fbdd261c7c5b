// Stand-in for the Unity engine: not Unity, only the members that the scripts in src/ call, and Engine,
// the host's side, which builds scene 0 and runs its frames on .NET.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static Action build;
        public static List<GameObject> objects = new List<GameObject>();
        public static bool quit;
        internal static bool loading, pending;
        static List<(IEnumerator routine, float at)> routines = new List<(IEnumerator, float)>();
        static float now;

        public static void Load()
        {
            objects.Clear();
            routines.Clear();
            pending = false;
            loading = true;
            build();
            loading = false;
            foreach (GameObject g in objects.ToArray())
                if (g.activeInHierarchy) g.Send("OnEnable");
        }

        public static void Frame(float step)
        {
            Time.deltaTime = step * Time.timeScale;
            now += Time.deltaTime;
            foreach (GameObject g in objects.ToArray())
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!b.enabled || !g.activeInHierarchy) continue;
                    if (!b.started)
                    {
                        b.started = true;
                        b.Call("Start");
                    }
                    b.Call("Update");
                }
            foreach (var r in routines.ToArray())
                if (r.at <= now)
                {
                    routines.Remove(r);
                    Run(r.routine);
                }
            if (pending) Load();
        }

        /// <summary>
        /// A routine that yields anything but WaitForSeconds is due at once, so one started during
        /// Update resumes later in the same frame, unlike Unity, which resumes it on the next
        /// frame.
        /// </summary>
        internal static void Run(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((routine, now + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }

    public class GameObject
    {
        public string name;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            foreach (Type t in types) Add((Component)Activator.CreateInstance(t));
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            GameObject[] before = Engine.objects.Where(g => g.activeInHierarchy).ToArray();
            active = value;
            if (Engine.loading) return;
            foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy != before.Contains(g)).ToArray())
                g.Send(value ? "OnEnable" : "OnDisable");
        }

        internal void Send(string message)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
                if (b.enabled) b.Call(message);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // A path names an object and its parents, "a/b/c"; only objects active in the hierarchy are found.
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                GameObject t = g;
                int i = parts.Length - 1;
                while (t != null && i >= 0 && t.name == parts[i])
                {
                    t = t.transform.parent?.gameObject;
                    i--;
                }
                if (i < 0) return g;
            }
            return null;
        }
    }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(string methodName)
        {
            Engine.Run((IEnumerator)Call(methodName));
        }

        internal object Call(string message)
        {
            return GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position and scale are plain world values: children do not move or scale with their
        /// parent here, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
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

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static float Floor(float f) => MathF.Floor(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
    }

    public static class Time
    {
        public static float deltaTime, timeScale = 1;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public enum KeyCode { Escape }

    // The host sets these for each frame: the mouse in screen pixels from the bottom-left, and button 0.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool down, held, up, escape;
        /// <summary>
        /// Only button 0 is ever pressed here; Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && escape;
    }

    public static class Screen
    {
        public static int width = 1024, height = 768, sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    // Orthographic: the screen maps linearly onto the view around the camera.
    public class Camera : Behaviour
    {
        public float orthographicSize;
        /// <summary>
        /// Found by the object name Main Camera, throwing if it is missing or inactive, unlike
        /// Unity, which takes the first enabled camera tagged MainCamera and gives null when there
        /// is none.
        /// </summary>
        public static Camera main => GameObject.Find("Main Camera").GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float height = orthographicSize * 2, width = height * Screen.width / Screen.height;
            return transform.position + new Vector3((p.x / Screen.width - 0.5f) * width, (p.y / Screen.height - 0.5f) * height, p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Ray ScreenPointToRay(Vector3 p) => new Ray { origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), direction = new Vector3(0, 0, 1) };
    }

    public class CircleCollider2D : Component
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public CircleCollider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Direction and distance are ignored: it hits the first active circle, in creation order,
        /// that contains the origin's x and y, its radius scaled by the larger of x and y scale;
        /// Unity casts along the direction.
        /// </summary>
        public static RaycastHit2D Raycast(Vector3 origin, Vector3 direction, float distance)
        {
            foreach (GameObject g in Engine.objects)
            {
                CircleCollider2D c = g.GetComponent<CircleCollider2D>();
                if (c == null || !g.activeInHierarchy) continue;
                Vector3 d = origin - g.transform.position;
                float r = c.radius * Math.Max(g.transform.localScale.x, g.transform.localScale.y);
                if (d.x * d.x + d.y * d.y <= r * r) return new RaycastHit2D { collider = c };
            }
            return new RaycastHit2D();
        }
    }

    public class Sprite
    {
        public string name;
        public Bounds bounds;
    }

    // Sprites are the PNG files under Resources/ beside the program, 100 pixels to a unit.
    public static class Resources
    {
        static string Folder(string path) => Path.Combine(AppContext.BaseDirectory, "Resources", path);

        public static T Load<T>(string path) where T : Sprite => File.Exists(Folder(path) + ".png") ? (T)Read(Folder(path) + ".png") : null;

        public static T[] LoadAll<T>(string path) where T : Sprite
        {
            if (!Directory.Exists(Folder(path))) return new T[0];
            return Directory.GetFiles(Folder(path), "*.png").OrderBy(f => f, StringComparer.Ordinal).Select(f => (T)Read(f)).ToArray();
        }

        static Sprite Read(string file)
        {
            byte[] png = File.ReadAllBytes(file);
            return new Sprite { name = Path.GetFileNameWithoutExtension(file), bounds = new Bounds { size = new Vector3(BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)) / 100f, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)) / 100f, 0) } };
        }
    }

    // Kept in a plain file in the working directory, one "key<tab>value" a line.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;
        static Dictionary<string, string> Prefs => prefs ??= File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static string GetString(string key) => Prefs.TryGetValue(key, out string value) ? value : string.Empty;

        public static int GetInt(string key)
        {
            int.TryParse(GetString(key), out int value);
            return value;
        }

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            File.WriteAllLines(file, Prefs.Select(p => p.Key + "\t" + p.Value));
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            File.Delete(file);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
    }

    public class Animation : Behaviour
    {
        public void Play() => Console.WriteLine("Animation plays: " + gameObject.name);
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Console.WriteLine("Sound plays: " + gameObject.name);
    }

    public class ParticleSystem : Component
    {
        public void Play() => Console.WriteLine("Particles play: " + gameObject.name);
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine("Opens " + url);

        /// <summary>
        /// Only prints and sets Engine.quit, which ends the host's input loop; Unity closes the
        /// player.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application quits");
            Engine.quit = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    // Scene 0 is built again by Engine.build at the end of the frame.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pending = true;
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.pending = true;
    }
}
