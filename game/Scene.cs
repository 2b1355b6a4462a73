using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen manager on the root of each Unity scene. Game scenes (IGameScene), the overlay
/// (IUIOverlay) and popups (IPopupWnd) are objects named as their prefab and made from it on first
/// use. Popups stack: the last shown is the current one and gets the back key as OnEscape.
/// </summary>
public class Scene : MonoBehaviour
{
    [SerializeField]
    private string startScene;
    [SerializeField]
    private Camera popupCamera;
    [SerializeField]
    private Camera sceneCamera;

    private static Scene instance;
    private static readonly Dictionary<string, GameObject> screens = new Dictionary<string, GameObject>();
    private static readonly List<GameObject> popups = new List<GameObject>();
    private static readonly Dictionary<GameObject, Callback<object>> onClose = new Dictionary<GameObject, Callback<object>>();
    private static GameObject gameScene;
    private static string lockName;

    public static Camera PopupCamera { get { return instance.popupCamera; } }
    public static Camera SceneCamera { get { return instance.sceneCamera; } }
    public static bool IsLocked { get { return lockName != null; } }

    private void Awake()
    {
        instance = this;
        screens.Clear();
        popups.Clear();
        onClose.Clear();
        gameScene = null;
        lockName = null;
    }

    /// <summary>
    /// The Unity scene's root enters its game scene, PlayScene or EditScene.
    /// </summary>
    private void Start()
    {
        ChangeTo(startScene, null);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !IsLocked && popups.Count > 0)
        {
            popups[popups.Count - 1].SendMessage("OnEscape", SendMessageOptions.DontRequireReceiver);
        }
    }

    private static GameObject Get(string name)
    {
        GameObject go;
        if (screens.TryGetValue(name, out go) && go != null)
        {
            return go;
        }

        go = Instantiate(Resources.Load<GameObject>(name), instance.transform);
        go.name = name;
        screens[name] = go;
        go.GetComponent<IHandlerBase>().DoDataExchange();
        return go;
    }

    public static void ChangeTo(string name, object param)
    {
        if (gameScene != null)
        {
            gameScene.GetComponent<IGameScene>().OnLeaveScene();
            gameScene.SetActive(false);
        }

        gameScene = Get(name);
        gameScene.SetActive(true);
        gameScene.GetComponent<IGameScene>().OnEnterScene(param);
    }

    public static void ShowOverlay(string name, object param)
    {
        GameObject go = Get(name);
        go.SetActive(true);
        go.GetComponent<IUIOverlay>().OnEnterUIOveray(param);
    }

    public static void CloseOverlay(string name)
    {
        GameObject go = Get(name);
        go.GetComponent<IUIOverlay>().OnLeaveUIOveray();
        go.SetActive(false);
    }

    /// <summary>
    /// Puts the popup on top and enters it; onClose gets the result that ClosePopup is given.
    /// </summary>
    public static void ShowPopup(string name, object param = null, Callback<object> onClose = null)
    {
        GameObject go = Get(name);
        if (popups.Contains(go))
        {
            return;
        }

        popups.Add(go);
        Scene.onClose[go] = onClose;
        go.SetActive(true);
        go.GetComponent<IPopupWnd>().OnEnterPopup(param);
    }

    public static void ClosePopup(string name, object result = null)
    {
        GameObject go = popups.FindLast(p => p.name == name);
        if (go == null)
        {
            return;
        }

        popups.Remove(go);
        go.GetComponent<IPopupWnd>().OnLeavePopup();
        go.SetActive(false);

        Callback<object> callback = onClose[go];
        onClose.Remove(go);
        if (callback != null)
        {
            callback(result);
        }
    }

    public static GameObject CurrentPopup()
    {
        return popups.Count > 0 ? popups[popups.Count - 1] : null;
    }

    /// <summary>
    /// The names of the open popups, the current one last.
    /// </summary>
    public static string[] PopupNames()
    {
        return popups.ConvertAll(p => p.name).ToArray();
    }

    /// <summary>
    /// Blocks input, such as the back key, until Unlock.
    /// </summary>
    public static void Lock(string name)
    {
        lockName = name;
    }

    public static void Unlock()
    {
        lockName = null;
    }

    /// <summary>
    /// Bounds of the active renderers under go.
    /// </summary>
    public static Bounds GetBound(GameObject go)
    {
        Bounds bounds = new Bounds();
        bool first = true;
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
        {
            if (first)
            {
                bounds = r.bounds;
                first = false;
            }
            else
            {
                bounds.Encapsulate(r.bounds);
            }
        }
        return first ? new Bounds(go.transform.position, Vector3.zero) : bounds;
    }

    /// <summary>
    /// Bounds of the active renderers under go, grown from go's own position.
    /// </summary>
    public static Bounds GetRenderBound(GameObject go)
    {
        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
        {
            bounds.Encapsulate(r.bounds);
        }
        return bounds;
    }
}
