// Replacement for NGUI (outside UI library that can't be had here): grids, tables, draggable (scrolling) panels and centring; layout is done on the transforms' values.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
    public bool sorted;
    public bool hideInactive = true;
    bool m_bStarted;

    public static int SortByName(Transform a, Transform b)
    {
        return string.Compare(a.name, b.name, System.StringComparison.Ordinal);
    }

    /// <summary>The children a grid or table lays out: the active ones (all when hideInactive is off), by name when sorted.</summary>
    internal static List<Transform> Children(Transform parent, bool hideInactive, bool sorted)
    {
        var list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (t != null && (!hideInactive || NGUITools.GetActive(t.gameObject)))
                list.Add(t);
        }
        if (sorted)
            list.Sort(SortByName);
        return list;
    }

    protected void Start()
    {
        m_bStarted = true;
        Reposition();
    }

    protected void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>Puts the (active) children in cells, row by row; before Start it waits for the first frame.</summary>
    public void Reposition()
    {
        if (!m_bStarted)
        {
            repositionNow = true;
            return;
        }
        List<Transform> list = Children(transform, hideInactive, sorted);
        int x = 0;
        int y = 0;
        foreach (Transform t in list)
        {
            float depth = t.localPosition.z;
            t.localPosition = (arrangement == Arrangement.Horizontal) ?
                new Vector3(cellWidth * x, -cellHeight * y, depth) :
                new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null)
            drag.UpdateScrollbars(true);
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction
    {
        Down,
        Up,
    }

    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool sorted;
    public bool hideInactive = true;
    public bool repositionNow;
    bool m_bStarted;

    protected void Start()
    {
        m_bStarted = true;
        Reposition();
    }

    protected void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>Lays the (active) children out by their widget bounds: columns (0 = one row), rows down or up.</summary>
    public void Reposition()
    {
        if (!m_bStarted)
        {
            repositionNow = true;
            return;
        }
        List<Transform> list = UIGrid.Children(transform, hideInactive, sorted);
        int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
        int rows = (list.Count + cols - 1) / cols;
        var bounds = new Bounds[list.Count];
        var widths = new float[cols];
        var heights = new float[Mathf.Max(rows, 1)];
        for (int i = 0; i < list.Count; ++i)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
            Vector3 s = list[i].localScale;
            b.SetMinMax(new Vector3(b.min.x * s.x, b.min.y * s.y, b.min.z * s.z), new Vector3(b.max.x * s.x, b.max.y * s.y, b.max.z * s.z));
            bounds[i] = b;
            widths[i % cols] = Mathf.Max(widths[i % cols], b.size.x);
            heights[i / cols] = Mathf.Max(heights[i / cols], b.size.y);
        }
        for (int i = 0; i < list.Count; ++i)
        {
            int c = i % cols;
            int r = i / cols;
            float x = padding.x * (2 * c + 1);
            for (int k = 0; k < c; ++k)
                x += widths[k];
            float y = padding.y * (2 * r + 1);
            for (int k = 0; k < r; ++k)
                y += heights[k];
            Bounds b = bounds[i];
            Vector3 pos = list[i].localPosition;
            pos.x = x - b.min.x;
            pos.y = (direction == Direction.Down) ? -y - b.max.y : y - b.min.y;
            list[i].localPosition = pos;
        }
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null)
            drag.UpdateScrollbars(true);
    }
}

/// <summary>
/// A panel whose content is moved by dragging: the panel's transform moves and its clip centre
/// moves back by the same amount, so the clipped area stays in place and the content scrolls.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    public Vector3 scale = Vector3.one;
    public Vector2 relativePositionOnReset = Vector2.zero;
    public bool restrictWithinPanel = true;
    public bool repositionClipping;
    public OnDragFinished onDragFinished;
    public System.Action onFirstPress;
    Vector3 m_momentum = Vector3.zero;
    bool m_bPressed;
    UIPanel m_panel;
    UIScrollBar m_hBar;
    UIScrollBar m_vBar;

    public UIScrollBar horizontalScrollBar
    {
        get { return m_hBar; }
        set { m_hBar = value; }
    }

    public UIScrollBar verticalScrollBar
    {
        get { return m_vBar; }
        set { m_vBar = value; }
    }

    public UIPanel panel
    {
        get
        {
            if (m_panel == null)
                m_panel = GetComponent<UIPanel>();
            return m_panel;
        }
    }

    public Vector3 currentMomentum
    {
        get { return m_momentum; }
        set { m_momentum = value; }
    }

    // Bounds of the content in the panel's local space.
    Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
    }

    public bool shouldMoveHorizontally
    {
        get { return scale.x != 0f && HasClip() && bounds.size.x > panel.clipRange.z; }
    }

    bool HasClip()
    {
        return panel != null && panel.clipping != UIDrawCall.Clipping.None;
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector4 clip = panel.clipRange;
        clip.x -= relative.x;
        clip.y -= relative.y;
        panel.clipRange = clip;
        UpdateScrollbars(false);
    }

    /// <summary>Scrolls so the clip region sits at x (0 left .. 1 right) and y (0 top .. 1 bottom) of the content.</summary>
    public void SetDragAmount(float x, float y, bool restrictWithinPanel)
    {
        if (!HasClip())
            return;
        Bounds b = bounds;
        Vector4 clip = panel.clipRange;
        float hx = clip.z * 0.5f;
        float hy = clip.w * 0.5f;
        float cx = Unclamped(b.min.x + hx, b.max.x - hx, x);
        float cy = Unclamped(b.max.y - hy, b.min.y + hy, y);
        var move = new Vector3(scale.x != 0f ? clip.x - cx : 0f, scale.y != 0f ? clip.y - cy : 0f, 0f);
        MoveRelative(move);
        if (restrictWithinPanel)
            RestrictWithinBounds(true);
    }

    static float Unclamped(float a, float b, float t)
    {
        return a + (b - a) * Mathf.Clamp01(t);
    }

    public void ResetPosition()
    {
        m_momentum = Vector3.zero;
        SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
    }

    /// <summary>Moves the content back inside the clip region (at once or by spring); false if it was inside.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        if (!HasClip())
            return false;
        Bounds b = bounds;
        Vector4 clip = panel.clipRange;
        float ox = scale.x != 0f ? Offset(b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, false) : 0f;
        float oy = scale.y != 0f ? Offset(b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, true) : 0f;
        if (Mathf.Abs(ox) < 0.001f && Mathf.Abs(oy) < 0.001f)
            return false;
        var move = new Vector3(ox, oy, 0f);
        if (instant)
        {
            MoveRelative(move);
        }
        else
        {
            SpringPanel.Begin(gameObject, transform.localPosition + move, 13f);
        }
        return true;
    }

    // How far content [min, max] must move to fill (or, when smaller, stay inside) the region
    // [lo, hi]; smaller content keeps to the left or, with fromHigh, to the top.
    static float Offset(float min, float max, float lo, float hi, bool fromHigh)
    {
        bool larger = max - min >= hi - lo;
        if (larger)
        {
            if (min > lo)
                return lo - min;
            if (max < hi)
                return hi - max;
            return 0f;
        }
        if (fromHigh)
        {
            if (max > hi || min < lo)
                return hi - max;
            return 0f;
        }
        if (min < lo || max > hi)
            return lo - min;
        return 0f;
    }

    /// <summary>Sets the scroll bars' size and value from the content and clip region.</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        if (!HasClip() || (horizontalScrollBar == null && verticalScrollBar == null))
            return;
        Bounds b = bounds;
        Vector4 clip = panel.clipRange;
        if (horizontalScrollBar != null)
            SetBar(horizontalScrollBar, b.size.x, clip.z, (clip.x - clip.z * 0.5f) - b.min.x);
        if (verticalScrollBar != null)
            SetBar(verticalScrollBar, b.size.y, clip.w, b.max.y - (clip.y + clip.w * 0.5f));
    }

    static void SetBar(UIScrollBar bar, float content, float view, float scrolled)
    {
        if (content > view && content > 0f)
        {
            bar.barSize = view / content;
            bar.scrollValue = scrolled / (content - view);
        }
        else
        {
            bar.barSize = 1f;
            bar.scrollValue = 0f;
        }
    }

    /// <summary>The touch on the content moved by delta screen pixels: the content follows it along the panel's axes (scale).</summary>
    public void Drag(Vector2 delta)
    {
        if (!enabled || !gameObject.activeInHierarchy)
            return;
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        Transform space = root != null ? root.transform : transform.parent;
        Vector3 units = (Vector3)delta * (root != null ? root.pixelSizeAdjustment : 1f);
        Vector3 move = transform.parent != null ? transform.parent.InverseTransformPoint(space.TransformPoint(units)) - transform.parent.InverseTransformPoint(space.TransformPoint(Vector3.zero)) : units;
        m_momentum = new Vector3(move.x * scale.x, move.y * scale.y, move.z * scale.z);
        MoveRelative(m_momentum);
    }

    /// <summary>Let go, the content runs on by its last drag step, halved each 60th of a second, until the step is too small to see
    /// (then the momentum is zero); a spring that has taken the panel (centring, or the content put back inside) ends the run.</summary>
    protected void LateUpdate()
    {
        if (m_bPressed || m_momentum == Vector3.zero)
            return;
        SpringPanel spring = NGUITools.Peek<SpringPanel>(gameObject);
        if (m_momentum.magnitude < 0.001f || (spring != null && spring.enabled))
        {
            m_momentum = Vector3.zero;
            return;
        }
        m_momentum *= Mathf.Pow(0.5f, Time.deltaTime * 60f);
        MoveRelative(m_momentum);
        if (restrictWithinPanel && RestrictWithinBounds(false))
            m_momentum = Vector3.zero;
    }

    /// <summary>A touch went down (true) or up (false) on the content.</summary>
    public void Press(bool pressed)
    {
        if (!enabled || !gameObject.activeInHierarchy)
            return;
        m_bPressed = pressed;
        if (pressed)
        {
            m_momentum = Vector3.zero;
            if (onFirstPress != null)
                onFirstPress();
            return;
        }
        if (restrictWithinPanel)
            RestrictWithinBounds(false);
        if (onDragFinished != null)
            onDragFinished();
    }
}

/// <summary>Passes presses and drags on the content to the draggable panel (the nearest one above when not set).</summary>
public class UIDragPanelContents : MonoBehaviour
{
    UIDraggablePanel m_panel;

    public UIDraggablePanel draggablePanel
    {
        get
        {
            if (m_panel == null)
                m_panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            return m_panel;
        }
        set { m_panel = value; }
    }

    protected void OnPress(bool pressed)
    {
        if (enabled && draggablePanel != null)
            draggablePanel.Press(pressed);
    }

    protected void OnDrag(Vector2 delta)
    {
        if (enabled && draggablePanel != null)
            draggablePanel.Drag(delta);
    }
}

/// <summary>Springs the draggable panel above so that the child nearest the clip centre is centred.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    UIDraggablePanel m_drag;
    GameObject m_centered;

    public GameObject centeredObject
    {
        get { return m_centered; }
    }

    protected void OnEnable()
    {
        Recenter();
    }

    void OnPanelDragFinished()
    {
        if (enabled)
            Recenter();
    }

    public void Recenter()
    {
        if (m_drag == null)
        {
            m_drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            if (m_drag == null)
                return;
        }
        m_drag.onDragFinished -= OnPanelDragFinished;
        m_drag.onDragFinished += OnPanelDragFinished;
        UIPanel panel = m_drag.panel;
        if (panel == null)
            return;
        Transform pt = panel.transform;
        Vector4 clip = panel.clipRange;
        Vector3 centre = pt.TransformPoint(new Vector3(clip.x, clip.y, 0f));
        Transform closest = null;
        float best = float.MaxValue;
        Transform trans = transform;
        for (int i = 0; i < trans.childCount; ++i)
        {
            Transform t = trans.GetChild(i);
            if (!t.gameObject.activeInHierarchy)
                continue;
            float d = (t.position - centre).sqrMagnitude;
            if (d < best)
            {
                best = d;
                closest = t;
            }
        }
        m_centered = closest != null ? closest.gameObject : null;
        if (closest == null)
            return;
        Vector3 offset = pt.InverseTransformPoint(closest.position) - new Vector3(clip.x, clip.y, 0f);
        Vector3 s = pt.localScale;
        var move = new Vector3(m_drag.scale.x != 0f ? offset.x * s.x : 0f, m_drag.scale.y != 0f ? offset.y * s.y : 0f, 0f);
        SpringPanel.Begin(panel.gameObject, pt.localPosition - move, springStrength).onFinished = onFinished;
    }
}
