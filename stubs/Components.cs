// Stand-in for the Unity engine's built-in components and services (camera, 2D physics, input, PlayerPrefs,
// rendering, audio, UI, scenes): Unity can't run here. Art and sound are blank placeholders known by name;
// what would be seen or heard is written as a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// Writes the address as a line instead of opening it, as Unity's OpenURL would.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes, whereas Unity's read-only Screen.width and Screen.height report
        /// the real display.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main =>
            Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float UnitsPerPixel => orthographicSize / (Screen.height / 2f);

        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position +
            new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);

        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3((p.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f,
            (p.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f, p.z - transform.position.z);
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = Vector2.one;

        internal bool Contains(Vector2 point)
        {
            Vector3 centre = transform.position, scale = transform.lossyScale;
            // The box ignores the object's rotation and has no offset, whereas Unity's
            // BoxCollider2D rotates with its transform.
            return Math.Abs(point.x - centre.x) <= Math.Abs(size.x * scale.x) / 2 && Math.Abs(point.y - centre.y) <= Math.Abs(size.y * scale.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public BoxCollider2D collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>
    /// Raycast ignores the direction and only finds a collider that holds the origin, unlike Unity,
    /// which casts along the direction.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>With a zero direction: the first active, enabled collider that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
        {
            collider = Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<BoxCollider2D>())
                .FirstOrDefault(c => c != null && c.enabled && c.Contains(origin))
        };
    }

    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Escape, Space }

    /// <summary>Input the host feeds: the mouse position, whether the button is held, and key presses.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool held, wasHeld;
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static void SetMouse(Vector3 position, bool buttonHeld) { mousePosition = position; held = buttonHeld; }
        public static void PressKey(KeyCode key) => pressed.Add(key);

        /// <summary>
        /// Only button 0 can ever be held, unlike Unity, which also tracks the other mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        internal static void EndFrame() { wasHeld = held; pressed.Clear(); }
        internal static void Reset() { held = wasHeld = false; pressed.Clear(); mousePosition = Vector3.zero; }
    }

    /// <summary>Integer preferences kept in a file that the host chooses, so progress survives a restart.</summary>
    public static class PlayerPrefs
    {
        static string file;
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static string path
        {
            get => file;
            set
            {
                file = value;
                values.Clear();
                if (File.Exists(file))
                    foreach (var line in File.ReadAllLines(file).Select(l => l.Split('=')).Where(l => l.Length == 2))
                        values[line[0]] = int.Parse(line[1]);
            }
        }

        public static int GetInt(string key) => values.TryGetValue(key, out var v) ? v : 0;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // Every SetInt rewrites the file at once, whereas Unity keeps the values in memory
            // until PlayerPrefs.Save or quit.
            if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : TextAsset, new()
        {
            // Only text files next to the program can be loaded, unlike Unity, which loads built
            // assets of any type.
            var file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new T { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            // isPlaying stays true until Stop because placeholder clips have no length, unlike
            // Unity, which clears it when a non-looping clip ends.
            isPlaying = true;
            Console.WriteLine("play " + clip.name);
        }

        /// <summary>
        /// The volume argument is ignored.
        /// </summary>
        public void PlayOneShot(AudioClip sound, float volume) => Console.WriteLine("play " + sound.name);
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Parameters are only stored and drive no animation, unlike a Unity Animator.
        /// </summary>
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The host registers a builder for each scene index, since scenes are not written.</summary>
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        public static void LoadScene(int index)
        {
            var builder = builders[index];
            if (Engine.inFrame) Engine.pendingLoad = () => Engine.LoadScene(builder);
            else Engine.LoadScene(builder);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction action) => listeners.Add(action);
        public void Invoke() { foreach (var listener in listeners.ToList()) listener(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }
}
