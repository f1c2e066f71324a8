// Replacement for NGUI (outside UI library that can't be had here): widgets (UIWidget, UILabel, UISprite, UITexture), atlases, fonts, panels and the root; they keep their state, nothing draws.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Widgets keep colour, pivot and depth, flag changes in m_bChanged and register with the nearest
/// parent UIPanel while enabled, whose Refresh only flags them again. Labels measure and wrap text
/// with UIFont's fixed rule, in which characters from 0x2E80 up count one unit and others half, and
/// colour codes are skipped when encoding is on. UIRoot scales itself so that activeHeight units
/// span two world units.
/// </summary>
public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] Color m_color = Color.white;
    [SerializeField] Pivot m_ePivot = Pivot.Center;
    [SerializeField] int m_nDepth;
    UIPanel m_panel;
    protected bool m_bChanged = true;

    public Color color
    {
        get { return m_color; }
        set
        {
            m_color = value;
            m_bChanged = true;
        }
    }

    public float alpha
    {
        get { return m_color.a; }
        set
        {
            Color c = m_color;
            c.a = value;
            color = c;
        }
    }

    public Pivot pivot
    {
        get { return m_ePivot; }
        set
        {
            m_ePivot = value;
            m_bChanged = true;
        }
    }

    public int depth
    {
        get { return m_nDepth; }
        set
        {
            m_nDepth = value;
            m_bChanged = true;
        }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    /// <summary>The panel that holds the widget: the nearest UIPanel among the parents.</summary>
    public UIPanel panel
    {
        get
        {
            if (m_panel == null)
                m_panel = GetComponentInParent<UIPanel>();
            return m_panel;
        }
    }

    /// <summary>Size in local units before the transform's scale; 1 x 1 for sprites and textures.</summary>
    public virtual Vector2 relativeSize
    {
        get { return Vector2.one; }
    }

    /// <summary>Where the pivot sits inside the widget: x 0 left .. 1 right, y 0 top .. 1 bottom.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)m_ePivot;
            return new Vector2((p % 3) * 0.5f, (p / 3) * 0.5f);
        }
    }

    public void MarkAsChanged()
    {
        m_bChanged = true;
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 pos = cachedTransform.localPosition;
        pos.x = Mathf.RoundToInt(pos.x);
        pos.y = Mathf.RoundToInt(pos.y);
        cachedTransform.localPosition = pos;
    }

    // Sets the transform's scale to a size in pixels (size is what the widget's scale means here).
    protected void ScaleTo(float width, float height)
    {
        if (width <= 0f || height <= 0f)
            return;
        Vector3 scale = cachedTransform.localScale;
        cachedTransform.localScale = new Vector3(width, height, scale.z);
    }

    protected virtual void OnEnable()
    {
        if (panel != null)
            panel.AddWidget(this);
    }

    protected virtual void OnDisable()
    {
        if (m_panel != null)
            m_panel.RemoveWidget(this);
        m_panel = null;
    }
}

public class UIAtlas : MonoBehaviour
{
    [System.Serializable]
    public class Sprite
    {
        public string name = "Unity Bug";
        public Rect outer = new Rect(0f, 0f, 1f, 1f);
        public Rect inner = new Rect(0f, 0f, 1f, 1f);
    }

    public List<Sprite> spriteList = new List<Sprite>();

    /// <summary>The sprite of that name; a blank atlas knows every name and makes a blank entry for it.</summary>
    public Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        foreach (Sprite s in spriteList)
        {
            if (s.name == name)
                return s;
        }
        var blank = new Sprite { name = name };
        spriteList.Add(blank);
        return blank;
    }
}

public class UIFont : MonoBehaviour
{
    public enum SymbolStyle
    {
        None,
        Uncolored,
        Colored,
    }

    UIFont m_replacement;
    [SerializeField] bool m_bDynamic;

    public UIFont replacement
    {
        get { return m_replacement; }
        set { m_replacement = (value == this) ? null : value; }
    }

    public bool isDynamic
    {
        get { return m_bDynamic; }
        set { m_bDynamic = value; }
    }

    /// <summary>Printed size in font units (1 unit = the font size): wide glyphs count 1, others half.</summary>
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        // symbolStyle is ignored and widths come from the fixed rule in CharWidth, not from the
        // font's glyphs as in NGUI; "ab" measures 1 x 1.
        return Measure(text, encoding);
    }

    internal static Vector2 Measure(string text, bool encoding)
    {
        if (string.IsNullOrEmpty(text))
            return Vector2.zero;
        string[] lines = text.Split('\n');
        float width = 0f;
        foreach (string line in lines)
            width = Mathf.Max(width, LineWidth(line, encoding));
        return new Vector2(width, lines.Length);
    }

    internal static float LineWidth(string line, bool encoding)
    {
        float w = 0f;
        for (int i = 0; i < line.Length; ++i)
        {
            if (encoding)
            {
                int skip = CodeLength(line, i);
                if (skip > 0)
                {
                    i += skip - 1;
                    continue;
                }
            }
            w += CharWidth(line[i]);
        }
        return w;
    }

    internal static float CharWidth(char c)
    {
        return c >= 0x2E80 ? 1f : 0.5f;
    }

    // Length of a colour code ([rrggbb] or [-]) starting at i, else 0.
    internal static int CodeLength(string s, int i)
    {
        if (s[i] != '[')
            return 0;
        if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']')
            return 3;
        if (i + 7 < s.Length && s[i + 7] == ']')
        {
            for (int k = 1; k < 7; ++k)
            {
                if (!System.Uri.IsHexDigit(s[i + k]))
                    return 0;
            }
            return 8;
        }
        return 0;
    }
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
    }

    [SerializeField] string m_strText = "";
    UIFont m_font;
    [SerializeField] int m_nLineWidth;
    [SerializeField] int m_nLineHeight;
    [SerializeField] int m_nMaxLineCount;
    [SerializeField] bool m_bEncoding = true;
    [SerializeField] bool m_bShrinkToFit;
    [SerializeField] Effect m_eEffect = Effect.None;
    [SerializeField] Color m_effectColor = Color.black;
    [SerializeField] Vector2 m_effectDistance = Vector2.one;
    [SerializeField] UIFont.SymbolStyle m_eSymbols = UIFont.SymbolStyle.Uncolored;

    public string text
    {
        get { return m_strText; }
        set
        {
            if (value == null)
                value = "";
            if (m_strText == value)
                return;
            m_strText = value;
            MarkAsChanged();
        }
    }

    public UIFont font
    {
        get { return m_font; }
        set
        {
            m_font = value;
            MarkAsChanged();
        }
    }

    /// <summary>Wrap width in pixels; 0 = no wrapping.</summary>
    public int lineWidth
    {
        get { return m_nLineWidth; }
        set
        {
            m_nLineWidth = value;
            MarkAsChanged();
        }
    }

    public int lineHeight
    {
        get { return m_nLineHeight; }
        set { m_nLineHeight = value; }
    }

    /// <summary>Most lines shown; 0 = no limit.</summary>
    public int maxLineCount
    {
        get { return m_nMaxLineCount; }
        set
        {
            m_nMaxLineCount = value;
            MarkAsChanged();
        }
    }

    public bool supportEncoding
    {
        get { return m_bEncoding; }
        set
        {
            m_bEncoding = value;
            MarkAsChanged();
        }
    }

    /// <summary>
    /// Stored only, whereas NGUI shrinks the label's scale so the text fits.
    /// </summary>
    public bool shrinkToFit
    {
        get { return m_bShrinkToFit; }
        set { m_bShrinkToFit = value; }
    }

    public UIFont.SymbolStyle symbolStyle
    {
        get { return m_eSymbols; }
        set { m_eSymbols = value; }
    }

    public Effect effectStyle
    {
        get { return m_eEffect; }
        set { m_eEffect = value; }
    }

    public Color effectColor
    {
        get { return m_effectColor; }
        set { m_effectColor = value; }
    }

    public Vector2 effectDistance
    {
        get { return m_effectDistance; }
        set { m_effectDistance = value; }
    }

    /// <summary>The text as it is printed: wrapped to lineWidth and cut to maxLineCount.</summary>
    public string processedText
    {
        get { return Wrap(); }
    }

    /// <summary>Printed size in font units (the transform's scale is the font size).</summary>
    public override Vector2 relativeSize
    {
        get
        {
            Vector2 size = UIFont.Measure(processedText, m_bEncoding);
            return new Vector2(Mathf.Max(size.x, 0f), Mathf.Max(size.y, 1f));
        }
    }

    /// <summary>
    /// Lines break at whichever character would pass maxWidth, not at spaces as NGUI's wrapping
    /// prefers; with lineWidth 20 and scale 10, maxWidth is 2, so "hello world" gives "hell", "o
    /// wo" and "rld".
    /// </summary>
    string Wrap()
    {
        float scale = cachedTransform.localScale.x;
        float maxWidth = (m_nLineWidth > 0 && scale > 0f) ? m_nLineWidth / scale : 0f;
        var lines = new List<string>();
        foreach (string line in m_strText.Split('\n'))
        {
            if (maxWidth <= 0f)
            {
                lines.Add(line);
                continue;
            }
            var sb = new StringBuilder();
            float w = 0f;
            for (int i = 0; i < line.Length; ++i)
            {
                int code = m_bEncoding ? UIFont.CodeLength(line, i) : 0;
                if (code > 0)
                {
                    sb.Append(line, i, code);
                    i += code - 1;
                    continue;
                }
                float cw = UIFont.CharWidth(line[i]);
                if (w + cw > maxWidth && sb.Length > 0)
                {
                    lines.Add(sb.ToString());
                    sb.Length = 0;
                    w = 0f;
                }
                sb.Append(line[i]);
                w += cw;
            }
            lines.Add(sb.ToString());
        }
        if (m_nMaxLineCount > 0 && lines.Count > m_nMaxLineCount)
            lines.RemoveRange(m_nMaxLineCount, lines.Count - m_nMaxLineCount);
        return string.Join("\n", lines);
    }
}

public class UISprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
    }

    UIAtlas m_atlas;
    [SerializeField] string m_strSpriteName = "";
    [SerializeField] Type m_eType = Type.Simple;
    [SerializeField] float m_fFillAmount = 1f;

    public UIAtlas atlas
    {
        get { return m_atlas; }
        set
        {
            m_atlas = value;
            MarkAsChanged();
        }
    }

    public string spriteName
    {
        get { return m_strSpriteName; }
        set
        {
            m_strSpriteName = value;
            MarkAsChanged();
        }
    }

    public Type type
    {
        get { return m_eType; }
        set { m_eType = value; }
    }

    public float fillAmount
    {
        get { return m_fFillAmount; }
        set { m_fFillAmount = Mathf.Clamp01(value); }
    }

    /// <summary>The atlas entry for spriteName, or null without an atlas.</summary>
    public UIAtlas.Sprite GetAtlasSprite()
    {
        return m_atlas != null ? m_atlas.GetSprite(m_strSpriteName) : null;
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UIAtlas.Sprite sp = GetAtlasSprite();
        if (sp != null && m_eType == Type.Simple)
            ScaleTo(sp.outer.width, sp.outer.height);
    }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture m_texture;
    [SerializeField] Material m_material;
    [SerializeField] Shader m_shader;
    [SerializeField] Rect m_uvRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture
    {
        get { return m_texture; }
        set
        {
            m_texture = value;
            MarkAsChanged();
        }
    }

    /// <summary>The material drawn with; a plain one is made on first use.</summary>
    public Material material
    {
        get
        {
            if (m_material == null)
                m_material = new Material(shader);
            return m_material;
        }
        set
        {
            m_material = value;
            MarkAsChanged();
        }
    }

    public Shader shader
    {
        get
        {
            if (m_shader == null)
                m_shader = Shader.Find("Unlit/Transparent Colored");
            return m_shader;
        }
        set { m_shader = value; }
    }

    public Rect uvRect
    {
        get { return m_uvRect; }
        set { m_uvRect = value; }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (m_texture != null)
            ScaleTo(m_texture.width * m_uvRect.width, m_texture.height * m_uvRect.height);
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None,
        HardClip,
        AlphaClip,
        SoftClip,
    }

    public int depth;
    public Material materialInstance;
}

public class UIPanel : MonoBehaviour
{
    [SerializeField] float m_fAlpha = 1f;
    [SerializeField] UIDrawCall.Clipping m_eClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 m_clipRange = Vector4.zero;
    readonly List<UIWidget> m_listWidgets = new List<UIWidget>();
    readonly List<UIDrawCall> m_listDrawCalls = new List<UIDrawCall>();

    public float alpha
    {
        get { return m_fAlpha; }
        set { m_fAlpha = Mathf.Clamp01(value); }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return m_eClipping; }
        set { m_eClipping = value; }
    }

    /// <summary>Clip centre (x, y) and size (z, w) in the panel's local space.</summary>
    public Vector4 clipRange
    {
        get { return m_clipRange; }
        set { m_clipRange = value; }
    }

    /// <summary>Nothing draws, so there are no draw calls.</summary>
    public List<UIDrawCall> drawCalls
    {
        get { return m_listDrawCalls; }
    }

    public void AddWidget(UIWidget w)
    {
        if (w != null && !m_listWidgets.Contains(w))
            m_listWidgets.Add(w);
    }

    public void RemoveWidget(UIWidget w)
    {
        m_listWidgets.Remove(w);
    }

    public void Refresh()
    {
        foreach (UIWidget w in m_listWidgets)
            w.MarkAsChanged();
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        PixelPerfect,
        FixedSize,
        FixedSizeOnMobiles,
    }

    public Scaling scalingStyle = Scaling.FixedSize;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    /// <summary>The height in UI units the screen shows.</summary>
    public int activeHeight
    {
        get
        {
            // FixedSizeOnMobiles falls through to manualHeight on every platform here; NGUI uses
            // the fixed height only on mobile platforms and the pixel-perfect height elsewhere.
            if (scalingStyle == Scaling.PixelPerfect)
                return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
            return manualHeight;
        }
    }

    /// <summary>UI units per screen pixel.</summary>
    public float pixelSizeAdjustment
    {
        get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; }
    }

    protected void Start()
    {
        Rescale();
    }

    protected void Update()
    {
        Rescale();
    }

    // The root scales so that activeHeight units fill two world units of the camera.
    void Rescale()
    {
        int h = activeHeight;
        if (h > 0)
        {
            float s = 2f / h;
            transform.localScale = new Vector3(s, s, s);
        }
    }
}

/// <summary>
/// Only holds its settings in this stub; NGUI's UIAnchor moves the object to the chosen side of its
/// container or the camera.
/// </summary>
public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    UIWidget m_container;
    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;

    public UIWidget widgetContainer
    {
        get { return m_container; }
        set { m_container = value; }
    }
}

/// <summary>
/// Only holds its container here; NGUI's UIStretch resizes the object to fit it.
/// </summary>
public class UIStretch : MonoBehaviour
{
    UIWidget m_container;

    public UIWidget widgetContainer
    {
        get { return m_container; }
        set { m_container = value; }
    }
}
