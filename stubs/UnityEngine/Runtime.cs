// Stand-in for the Unity engine (UnityEngine): the services a game calls. Time, Screen and the
// orthographic Camera; Renderer and BoxCollider with Physics.Raycast against the enabled
// colliders; Input as the host feeds it; PlayerPrefs kept in a file in a settable folder;
// Application (scenes, Quit, OpenURL, dataPath); Resources (the host's prefabs and the asset
// files); GUI buttons that the host presses; Debug; and the few plain types the game names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Returns the game clock the host sets; in Unity this is real elapsed time, unaffected by
        /// timeScale or pauses.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes that any code can assign; Unity's Screen.width and height are read-only and
        /// follow the real window.
        /// </summary>
        public static int width = 640;
        public static int height = 1136;
    }

    /// <summary>An orthographic camera looking down +z: world units map to pixels around the screen
    /// centre.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 10f;

        public static Camera main
        {
            get
            {
                // Takes the first enabled Camera on an active object with no tag check, where
                // Unity returns the first enabled camera tagged MainCamera.
                return Engine.AllObjects().Where(go => go.activeInHierarchy)
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) / PixelsPerUnit + c.x, (s.y - Screen.height / 2f) / PixelsPerUnit + c.y, s.z + c.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 w = ScreenToWorldPoint(s);
            return new Ray(new Vector3(w.x, w.y, transform.position.z - 1000f), new Vector3(0, 0, 1));
        }

        internal bool Sees(Bounds b)
        {
            Vector3 min = WorldToScreenPoint(b.min), max = WorldToScreenPoint(b.max);
            return max.x >= 0 && min.x <= Screen.width && max.y >= 0 && min.y <= Screen.height;
        }
    }

    /// <summary>Gives a renderer the local bounds of what it draws.</summary>
    internal interface IBoundsSource
    {
        Bounds LocalBounds { get; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool enabledFlag = true;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }

        public Bounds bounds
        {
            get
            {
                IBoundsSource source = gameObject.GetComponent<IBoundsSource>();
                Bounds local = source != null ? source.LocalBounds : new Bounds(Vector3.zero, Vector3.zero);
                return World(transform, local);
            }
        }

        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                // Only Camera.main's screen rectangle is tested; Unity's isVisible is true when
                // any camera, the scene view included, renders the object.
                return enabled && gameObject.activeInHierarchy && cam != null && cam.Sees(bounds);
            }
        }

        internal static Bounds World(Transform t, Bounds local)
        {
            Vector3 s = t.lossyScale;
            Vector3 size = Vector3.Scale(s, local.size);
            return new Bounds(t.TransformPoint(local.center), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool enabledFlag = true;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;

        public Bounds bounds { get { return Renderer.World(transform, new Bounds(center, size)); } }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider of an active object along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    Bounds b = box.bounds;
                    Vector3 o = ray.origin;
                    // Only the ray's origin is read: the ray is taken to run along +z, and only
                    // BoxColliders count; Unity traces the given direction against all collider
                    // types.
                    if (o.x < b.min.x || o.x > b.max.x || o.y < b.min.y || o.y > b.max.y) continue;
                    float distance = b.min.z - o.z;
                    if (distance < 0 || distance >= best) continue;
                    best = distance;
                    hit = new RaycastHit { transform = go.transform };
                }
            }
            return hit.transform != null;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, LeftControl
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] buttonHeld = new bool[3], buttonDown = new bool[3], buttonUp = new bool[3];

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return buttonDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonUp[button]; }

        internal static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) down.Add(key);
            if (!isDown) held.Remove(key);
        }

        internal static void SetButton(int button, bool isDown)
        {
            if (isDown && !buttonHeld[button]) buttonDown[button] = true;
            if (!isDown && buttonHeld[button]) buttonUp[button] = true;
            buttonHeld[button] = isDown;
        }

        internal static void EndFrame()
        {
            down.Clear();
            Array.Clear(buttonDown, 0, 3);
            Array.Clear(buttonUp, 0, 3);
        }
    }

    /// <summary>Kept in PlayerPrefs.json in Folder; with no folder they last only for the run.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string folder;

        public static string Folder
        {
            get { return folder; }
            set { folder = value; store = null; }
        }

        static string FilePath { get { return folder == null ? null : Path.Combine(folder, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (store != null) return store;
                string path = FilePath;
                store = path != null && File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : new Store();
                return store;
            }
        }

        public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void Save()
        {
            string path = FilePath;
            // With no Folder nothing is written; Unity also writes the prefs on quit, which
            // happens here only through Save.
            if (path == null) return;
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }

    public enum RuntimePlatform { LinuxPlayer }

    public class AsyncOperation : YieldInstruction { }

    public static class Application
    {
        static string dataPath_ = Path.GetFullPath("Assets");

        /// <summary>The Assets folder; a setting here, so that a run can read and write its own.</summary>
        public static string dataPath { get { return dataPath_; } set { dataPath_ = Path.GetFullPath(value); } }
        /// <summary>
        /// Always LinuxPlayer, whatever the machine.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool hasQuit { get; private set; }

        public static void LoadLevel(string name) { Engine.LoadScene(name); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            // The scene loads at once, as in LoadLevel, and the returned operation carries no
            // progress; Unity loads in the background.
            Engine.LoadScene(name);
            return new AsyncOperation();
        }

        public static void Quit()
        {
            // Only records and logs the quit; the run goes on, where a built Unity player closes.
            hasQuit = true;
            Engine.Log("[Application] Quit");
        }

        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Engine.Log("[Application] OpenURL " + url); }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    /// <summary>Prefabs come from the host's registry; text and binary assets from the files under
    /// Assets/Resources.</summary>
    public static class Resources
    {
        static readonly string[] extensions = { ".bytes", ".txt", ".json" };

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                GameObject prefab = Engine.Prefab(path);
                if (prefab != null || typeof(T) == typeof(GameObject)) return prefab as T;
            }
            foreach (string ext in extensions)
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) } as T;
            }
            return null;
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>Immediate-mode buttons: a button returns true in the frame the host presses its
    /// label. What was drawn in the last frame can be read back.</summary>
    public static class GUI
    {
        internal static string pressed;
        static List<string> drawing = new List<string>();

        public static IReadOnlyList<string> Drawn { get; private set; } = new List<string>();

        internal static void BeginFrame() { drawing = new List<string>(); }

        internal static void EndFrame()
        {
            Drawn = drawing;
            pressed = null;
        }

        public static bool Button(Rect position, string text)
        {
            drawing.Add("[" + text + "]");
            // The rectangle and the mouse are ignored: only a host-pressed label equal to text
            // returns true, and only at the first such button of the frame; Unity tests for clicks
            // inside the rectangle.
            if (pressed != text) return false;
            pressed = null;
            return true;
        }

        public static void Label(Rect position, string text, GUIStyle style) { drawing.Add(text); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        public static void LogException(Exception e) { Engine.Log("Exception: " + e); }
    }

    public static class Handheld
    {
        public static void StartActivityIndicator() { }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class ParticleSystem : Component { }
}

namespace UnityEngine.UI
{
    /// <summary>Unity's UI namespace; the game names it but uses none of its types.</summary>
    internal static class Namespace { }
}
