// Stand-in for 2D Toolkit (tk2d): sprites with a name, a colour and bounds (each comes with a
// Renderer; the art is a blank placeholder of the given size), text meshes, and the UI items
// whose clicks send their messages: buttons, toggles, toggle groups, scroll areas and pages.
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class tk2dBaseSprite : MonoBehaviour, IBoundsSource
{
    public string spriteName = "";
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    /// <summary>Size in world units of the placeholder art.</summary>
    public Vector2 size = Vector2.one;

    public virtual Bounds GetBounds() { return new Bounds(Vector3.zero, Vector3.Scale(new Vector3(size.x, size.y, 0f), scale)); }
    Bounds IBoundsSource.LocalBounds { get { return GetBounds(); } }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    const float PixelsPerUnit = 100f;

    /// <summary>Width and height in pixels.</summary>
    public Vector2 dimensions = new Vector2(100f, 100f);

    public override Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, Vector3.Scale(new Vector3(dimensions.x, dimensions.y, 0f) / PixelsPerUnit, scale));
    }
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
}

/// <summary>A control that reacts to the clicks of the tk2dUIItem on its object.</summary>
public abstract class tk2dUIBaseItemControl : MonoBehaviour
{
    internal abstract void Clicked();
}

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    /// <summary>A click: the controls on this object react, then the target gets the message,
    /// with this item when its method takes one.</summary>
    public void SimulateClick()
    {
        foreach (tk2dUIBaseItemControl control in GetComponents<tk2dUIBaseItemControl>()) control.Clicked();
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
        {
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.RequireReceiver);
        }
    }
}

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleMethodName = "";
    public GameObject onStateGO, offStateGO;
    [SerializeField] bool isOn;
    internal tk2dUIToggleButtonGroup group;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            isOn = value;
            if (onStateGO != null) onStateGO.SetActive(isOn);
            if (offStateGO != null) offStateGO.SetActive(!isOn);
        }
    }

    internal override void Clicked()
    {
        if (group != null)
        {
            group.SelectedIndex = System.Array.IndexOf(group.toggleBtns, this);
            return;
        }
        IsOn = !IsOn;
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
        {
            sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this, SendMessageOptions.RequireReceiver);
        }
    }
}

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
    public tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
    public GameObject sendMessageTarget;
    public string SendMessageOnChangeMethodName = "";
    [SerializeField] int selectedIndex = -1;

    void Awake()
    {
        foreach (tk2dUIToggleButton button in toggleBtns) button.group = this;
    }

    /// <summary>Turns on the chosen toggle and the others off; a change sends the message with
    /// this group.</summary>
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            bool changed = selectedIndex != value;
            selectedIndex = value;
            for (int i = 0; i < toggleBtns.Length; i++) toggleBtns[i].IsOn = i == value;
            if (changed && sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnChangeMethodName))
            {
                sendMessageTarget.SendMessage(SendMessageOnChangeMethodName, this, SendMessageOptions.RequireReceiver);
            }
        }
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public float ContentLength;
    public float VisibleAreaLength = 10f;
    public float Value;
}

public interface IScrollPage
{
    void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
    void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}

/// <summary>Pages are the children of this object; a change of page shows that child and tells
/// the IScrollPage above.</summary>
public class tk2dUIScrollPage : MonoBehaviour
{
    int current;

    public void ChangePage(int index, bool animate)
    {
        int count = transform.childCount;
        if (index < 0 || index >= count) return;
        current = index;
        for (int i = 0; i < count; i++) transform.GetChild(i).gameObject.SetActive(i == index);
        IScrollPage listener = transform.parent != null ? transform.parent.gameObject.GetComponentInParent<IScrollPage>() : null;
        if (listener != null) listener.OnChangedPage(this, transform.GetChild(index).gameObject, index);
    }

    public void GoToNextPage() { ChangePage(current + 1, true); }
    public void GoToPrevPage() { ChangePage(current - 1, true); }
}

public class tk2dUIScaleUpDown : MonoBehaviour { }

public class tk2dUIMask : MonoBehaviour
{
    public Vector2 size;
    public void Build() { }
}

public class tk2dCamera : MonoBehaviour
{
    public tk2dCamera InheritConfig;

    /// <summary>The visible area in world units, from the camera on this object.</summary>
    public Rect ScreenExtents
    {
        get
        {
            Camera cam = GetComponent<Camera>();
            float h = 2f * cam.orthographicSize, w = h * cam.aspect;
            return new Rect(-w / 2f, -h / 2f, w, h);
        }
    }
}
