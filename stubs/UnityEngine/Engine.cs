// Stand-in for the Unity engine (UnityEngine): the player loop. What Unity itself does for a game:
// loading registered scenes, keeping prefabs, and running each frame by game time (Awake,
// OnEnable, Start, Update, mouse events, coroutines, tweens, OnGUI). A host program drives it as a
// player would: it registers the scenes and prefabs, steps frames, and sets the pointer, the mouse
// buttons and the keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        internal const float Epsilon = 1e-4f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool BuildingAsset;

        static readonly Dictionary<string, Func<GameObject>> scenes = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static string pendingScene;
        static GameObject mouseOver, mouseDownOn;

        /// <summary>Called once a frame after the scripts' Update, as a tween engine's own
        /// behaviour would be.</summary>
        public static event Action<float> LateTick;

        /// <summary>Where Debug.Log lines go.</summary>
        public static Action<string> Log = Console.WriteLine;

        public static string LoadedScene { get; private set; }

        /// <summary>A scene is built as Unity stores it, with its fields set, and then started.</summary>
        public static void RegisterScene(string name, Func<GameObject> build) { scenes[name] = build; }

        public static void RegisterPrefab(string name, Func<GameObject> build) { prefabBuilders[name] = build; }

        internal static GameObject Prefab(string name)
        {
            if (prefabs.TryGetValue(name, out GameObject go)) return go;
            if (!prefabBuilders.TryGetValue(name, out Func<GameObject> build)) return null;
            go = BuildAsset(build);
            go.name = name;
            prefabs[name] = go;
            return go;
        }

        static GameObject BuildAsset(Func<GameObject> build)
        {
            bool was = BuildingAsset;
            BuildingAsset = true;
            try { return build(); }
            finally { BuildingAsset = was; }
        }

        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene not registered: " + name);
            pendingScene = name;
        }

        static void DoLoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in roots.ToArray())
            {
                go.DestroyTree();
            }
            LoadedScene = name;
            GameObject root = BuildAsset(scenes[name]);
            MakeLive(root, true);
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            Stack<GameObject> stack = new Stack<GameObject>(roots.ToArray().Reverse());
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
            }
        }

        internal static void MakeLive(GameObject go, bool live)
        {
            SetInScene(go, live);
            if (live && go.transform.parent == null && !roots.Contains(go)) roots.Add(go);
            Refresh(go);
        }

        static void SetInScene(GameObject go, bool live)
        {
            go.inScene = live;
            foreach (Transform child in go.transform.children) SetInScene(child.gameObject, live);
        }

        /// <summary>Brings each behaviour under go to the state its object is in: Awake the first
        /// time the object is active in the scene, then OnEnable or OnDisable as it turns on or off.
        /// Deactivating an object stops its coroutines.</summary>
        internal static void Refresh(GameObject go, Component only = null)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (only != null && !ReferenceEquals(mb, only)) continue;
                if (Live(go) && !mb.awoken && !mb.destroyed)
                {
                    mb.awoken = true;
                    behaviours.Add(mb);
                    Call(mb, "Awake");
                }
                bool on = Live(go) && mb.awoken && mb.enabled && !mb.destroyed;
                if (on && !mb.onEnableSent)
                {
                    mb.onEnableSent = true;
                    Call(mb, "OnEnable");
                }
                else if (!on && mb.onEnableSent)
                {
                    mb.onEnableSent = false;
                    Call(mb, "OnDisable");
                }
                if (!go.activeInHierarchy || go.destroyed) mb.StopAllCoroutines();
            }
            if (only != null) return;
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        static bool Live(GameObject go) { return go.inScene && !go.destroyed && go.activeInHierarchy; }

        static void Call(MonoBehaviour mb, string message)
        {
            try { Messages.Call(mb, message); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !Application.hasQuit; i++) Step();
        }

        /// <summary>One frame: scene load, Start, mouse events, Update, coroutines, tweens, OnGUI,
        /// then the coroutines that wait for the end of the frame.</summary>
        public static void Step(float deltaTime = FrameTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            if (pendingScene != null) DoLoadScene();

            foreach (MonoBehaviour mb in Running())
            {
                if (mb.started) continue;
                mb.started = true;
                Call(mb, "Start");
            }
            SendMouseEvents();
            foreach (MonoBehaviour mb in Running()) if (mb.started && Running(mb)) Call(mb, "Update");
            ResumeCoroutines(false);
            LateTick?.Invoke(deltaTime);
            GUI.BeginFrame();
            foreach (MonoBehaviour mb in Running()) if (Running(mb)) Call(mb, "OnGUI");
            GUI.EndFrame();
            ResumeCoroutines(true);
            Input.EndFrame();
        }

        static MonoBehaviour[] Running()
        {
            behaviours.RemoveAll(mb => mb.destroyed);
            return behaviours.Where(Running).ToArray();
        }

        static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.onEnableSent; }

        static void ResumeCoroutines(bool endOfFrame)
        {
            coroutines.RemoveAll(c => c.done);
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.Ready(endOfFrame)) continue;
                try { co.Step(); }
                catch (Exception e) { co.done = true; Debug.LogException(e); }
            }
        }

        /// <summary>OnMouseEnter, OnMouseDown and OnMouseUp go to the object whose collider is under
        /// the pointer, as Unity sends them; OnMouseUp goes to the object that got OnMouseDown.</summary>
        static void SendMouseEvents()
        {
            Camera cam = Camera.main;
            GameObject over = null;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                over = hit.transform.gameObject;
            }
            if (over != mouseOver)
            {
                if (mouseOver != null) mouseOver.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                mouseOver = over;
                if (over != null) over.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.GetMouseButtonDown(0) && over != null)
            {
                mouseDownOn = over;
                over.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.GetMouseButtonUp(0) && mouseDownOn != null)
            {
                GameObject target = mouseDownOn;
                mouseDownOn = null;
                target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            }
        }

        // What a player does with the pointer and the keys.
        public static void SetPointer(Vector3 screenPosition) { Input.mousePosition = screenPosition; }
        public static void SetMouseButton(int button, bool down) { Input.SetButton(button, down); }
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void PressGuiButton(string label) { GUI.pressed = label; }
    }
}
