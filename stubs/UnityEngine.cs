// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): not the engine, only
// the members the game calls, and the engine's own part - scenes, messages, frames, focus and quit - driven by a
// host through Engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>What the host drives: the scenes by name, the objects of the loaded one, frames, focus and keys.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public const float frameStep = 0.25f;
        public static bool quit;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly HashSet<GameObject> started = new HashSet<GameObject>();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        internal static void Load(string name)
        {
            objects.Clear();
            started.Clear();
            quit = false;
            scenes[name]();
            Broadcast("Awake");
            foreach (var o in objects.Where(o => o.activeInHierarchy).ToList()) started.Add(o);
            Broadcast("Start");
            Focus(true);
        }

        /// <summary>One frame: Start to an active object not yet started, then Update; the keys are pressed for it alone.</summary>
        public static void Frame()
        {
            foreach (var o in objects.ToList().Where(o => o.activeInHierarchy))
            {
                if (started.Add(o)) o.SendMessage("Start", null, false);
                o.SendMessage("Update", null, false);
            }
            keys.Clear();
        }

        public static void Focus(bool focus) => Broadcast("OnApplicationFocus", focus);

        internal static void Broadcast(string message, object value = null)
        {
            foreach (var o in objects.Where(o => o.activeInHierarchy).ToList()) o.SendMessage(message, value, false);
        }
    }

    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent { get; private set; }
        public readonly List<Transform> children = new List<Transform>();

        /// <summary>Moves this under the parent, as its last child.</summary>
        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public string tag;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub, whereas in Unity a new GameObject
            // gets a plain Transform.
            transform = (Transform)AddComponent(typeof(RectTransform));
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Only sets the flag, whereas Unity's SetActive also calls OnEnable or OnDisable, which
        /// this stub never does.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>The active objects with the tag.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

        /// <summary>Calls the method of that name, private too, on each behaviour of this object; a string value is
        /// converted to the method's parameter type.</summary>
        public void SendMessage(string methodName, object value = null, bool requireReceiver = true)
        {
            bool received = false;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                var method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null) continue;
                var parameters = method.GetParameters();
                // Converts a string to the parameter's type, whereas Unity passes the value as
                // given.
                if (parameters.Length > 0 && value is string text && parameters[0].ParameterType != typeof(string))
                    value = Convert.ChangeType(text, parameters[0].ParameterType, CultureInfo.InvariantCulture);
                method.Invoke(behaviour, parameters.Length == 0 ? null : new[] { value });
                received = true;
            }
            if (!received && requireReceiver) Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    /// <summary>Ints by key, kept in a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, int> Read() => System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, int>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Read().GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs));
        }
    }

    /// <summary>Assets from the Resources folder next to the program: a JSON file an asset, its public fields set.</summary>
    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// A missing folder throws here, whereas Unity's LoadAll gives an empty array.
        /// </summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance) =>
            Directory.GetFiles(Path.Combine(Root, path), "*.json").OrderBy(f => f, StringComparer.Ordinal).Select(file =>
            {
                var asset = (Object)JsonSerializer.Deserialize(System.IO.File.ReadAllText(file), systemTypeInstance, new JsonSerializerOptions { IncludeFields = true });
                asset.name = Path.GetFileNameWithoutExtension(file);
                return asset;
            }).ToArray();

        /// <summary>
        /// A missing asset throws here, whereas Unity's Load gives null.
        /// </summary>
        public static T Load<T>(string path) where T : TextAsset, new() =>
            new T { name = path, text = System.IO.File.ReadAllText(Directory.GetFiles(Root, path + ".*")[0]) };
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// A fixed step per frame, unlike Unity, which measures the real time between frames.
        /// </summary>
        public static float deltaTime => Engine.frameStep * timeScale;
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.quit = true;
        }

        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public enum KeyCode { Escape, Home }

    /// <summary>The host presses keys only; there is no mouse.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => default;
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => false;
    }

    public class Camera : Component
    {
        /// <summary>
        /// A fixed instance, not the scene's camera tagged MainCamera as in Unity.
        /// </summary>
        public static Camera main { get; } = new Camera();
        /// <summary>
        /// Gives the point back unchanged, unlike Unity, which projects it through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Loads at once, unlike Unity, whose LoadScene completes in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
    }
}
