// Replacement for NGUI (outside UI library that can't be had here): buttons, button messages, checkboxes, inputs, sliders, scroll bars and popup lists reacting to UICamera's events.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
    public Color disabledColor = Color.grey;
    [SerializeField] bool m_bIsEnabled = true;
    Color m_defaultColor;
    bool m_bColorKnown;

    /// <summary>The widget colour when idle; read from the object's widget the first time.</summary>
    public Color defaultColor
    {
        get
        {
            InitColor();
            return m_defaultColor;
        }
        set
        {
            m_bColorKnown = true;
            m_defaultColor = value;
        }
    }

    /// <summary>False blocks taps (and switches the collider off, if there is one).</summary>
    public bool isEnabled
    {
        get
        {
            Collider col = NGUITools.Peek<Collider>(gameObject);
            return m_bIsEnabled && (col == null || col.enabled);
        }
        set
        {
            m_bIsEnabled = value;
            Collider col = NGUITools.Peek<Collider>(gameObject);
            if (col != null)
                col.enabled = value;
            UpdateColor(true, false);
        }
    }

    void InitColor()
    {
        if (m_bColorKnown)
            return;
        m_bColorKnown = true;
        UIWidget w = NGUITools.Peek<UIWidget>(gameObject);
        m_defaultColor = w != null ? w.color : Color.white;
    }

    void Tint(Color c, bool includeChildren)
    {
        if (includeChildren)
        {
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
                w.color = c;
            return;
        }
        UIWidget own = NGUITools.Peek<UIWidget>(gameObject);
        if (own != null)
            own.color = c;
    }

    /// <summary>Puts the idle (or disabled) colour on the widget, and on the children's widgets too if asked.</summary>
    public void UpdateColor(bool instant, bool includeChildren)
    {
        InitColor();
        Tint(m_bIsEnabled ? m_defaultColor : disabledColor, includeChildren);
    }

    public void OnHover(bool isOver)
    {
        if (!enabled || !isEnabled)
            return;
        InitColor();
        Tint(isOver ? hover : m_defaultColor, false);
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    /// <summary>Who gets the message; null = this object (so placeholders leave it unfilled).</summary>
    [System.NonSerialized] public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    protected void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
            Send();
    }

    protected void OnDoubleClick()
    {
        if (enabled && trigger == Trigger.OnDoubleClick)
            Send();
    }

    protected void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
            Send();
    }

    protected void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
            Send();
    }

    // Sends functionName with this object as the argument (a receiver without parameters gets it too).
    void Send()
    {
        if (string.IsNullOrEmpty(functionName))
            return;
        GameObject to = target != null ? target : gameObject;
        if (includeChildren)
            to.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        else
            to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>Plays a sound on tap; nothing is heard here.</summary>
public class UIButtonSound : MonoBehaviour
{
}

/// <summary>Scales the object while pressed; the scale is left alone here.</summary>
public class UIButtonScale : MonoBehaviour
{
}

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    public bool startsChecked = true;
    public bool optionCanBeNone;
    public string functionName = "OnActivate";
    public OnStateChange onStateChange;
    Transform m_radioRoot;
    GameObject m_receiver;
    bool m_bChecked;
    bool m_bInit;

    /// <summary>The group: among the checkboxes under this transform only one is checked.</summary>
    public Transform radioButtonRoot
    {
        get { return m_radioRoot; }
        set { m_radioRoot = value; }
    }

    /// <summary>Gets functionName(state) when the state changes; null = this object.</summary>
    public GameObject eventReceiver
    {
        get { return m_receiver; }
        set { m_receiver = value; }
    }

    public bool isChecked
    {
        get
        {
            Init();
            return m_bChecked;
        }
        set
        {
            Init();
            if (m_radioRoot == null || value || optionCanBeNone)
                Set(value);
        }
    }

    void Init()
    {
        if (m_bInit)
            return;
        m_bInit = true;
        m_bChecked = startsChecked;
    }

    /// <summary>Sends the starting state to the receiver, so the code's own flag agrees with the box from the start.</summary>
    protected void Start()
    {
        Init();
        Notify();
    }

    protected void OnClick()
    {
        if (enabled)
            isChecked = !isChecked;
    }

    void Set(bool state)
    {
        if (m_bChecked == state)
            return;
        if (state && m_radioRoot != null)
        {
            foreach (UICheckbox other in m_radioRoot.GetComponentsInChildren<UICheckbox>(true))
            {
                if (other != this && other.radioButtonRoot == m_radioRoot && other.isChecked)
                    other.Set(false);
            }
        }
        m_bChecked = state;
        startsChecked = state;
        Notify();
    }

    void Notify()
    {
        if (onStateChange != null)
            onStateChange(m_bChecked);
        if (!string.IsNullOrEmpty(functionName))
            (m_receiver != null ? m_receiver : gameObject).SendMessage(functionName, m_bChecked, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public UILabel label;
    public int maxChars;
    public Color activeColor = Color.white;
    public bool useLabelTextAtStart;
    public string functionName = "OnSubmit";
    GameObject m_receiver;
    string m_strText = "";
    string m_strDefault = "";
    Color m_idleColor = Color.white;
    bool m_bInit;

    /// <summary>Gets functionName(text) on submit; null = this object.</summary>
    public GameObject eventReceiver
    {
        get { return m_receiver; }
        set { m_receiver = value; }
    }

    /// <summary>The typed text (never the default text). Setting it fires nothing.</summary>
    public string text
    {
        get
        {
            Init();
            return m_strText;
        }
        set
        {
            Init();
            m_strText = value ?? "";
            UpdateLabel();
        }
    }

    /// <summary>Host entry for typing: replaces the text (cut to maxChars) and sends OnInputChanged(this) to this object.</summary>
    public string value
    {
        get { return text; }
        set
        {
            string s = value ?? "";
            if (maxChars > 0 && s.Length > maxChars)
                s = s.Substring(0, maxChars);
            text = s;
            UIInput previous = current;
            current = this;
            SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
            current = previous;
        }
    }

    /// <summary>Shown by the label while the text is empty and the input is not selected.</summary>
    public string defaultText
    {
        get
        {
            Init();
            return m_strDefault;
        }
        set
        {
            Init();
            m_strDefault = value ?? "";
            UpdateLabel();
        }
    }

    public bool selected
    {
        get { return UICamera.selectedObject == gameObject; }
        set
        {
            if (value)
                UICamera.selectedObject = gameObject;
            else if (UICamera.selectedObject == gameObject)
                UICamera.selectedObject = null;
        }
    }

    /// <summary>Host entry for the Enter key: sends functionName(text) to the receiver, with UIInput.current set.</summary>
    public void Submit()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
            return;
        UIInput previous = current;
        current = this;
        GameObject to = m_receiver != null ? m_receiver : gameObject;
        to.SendMessage(functionName, text, SendMessageOptions.DontRequireReceiver);
        current = previous;
    }

    // Takes the idle colour and the default (or starting) text from the label once there is one.
    void Init()
    {
        if (m_bInit || label == null)
            return;
        m_bInit = true;
        m_idleColor = label.color;
        if (useLabelTextAtStart && m_strText.Length == 0)
            m_strText = label.text;
        else if (string.IsNullOrEmpty(m_strDefault))
            m_strDefault = label.text;
    }

    protected void Start()
    {
        Init();
        UpdateLabel();
    }

    protected void OnSelect(bool isSelected)
    {
        if (!enabled)
            return;
        Init();
        if (label != null)
            label.color = isSelected ? activeColor : m_idleColor;
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (label == null)
            return;
        label.text = (m_strText.Length == 0 && !selected) ? m_strDefault : m_strText;
    }
}

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public string functionName = "OnSliderChange";
    public OnValueChange onValueChange;
    [SerializeField] float m_fValue = 1f;
    GameObject m_receiver;

    /// <summary>Gets functionName(value) when the value changes; null = this object.</summary>
    public GameObject eventReceiver
    {
        get { return m_receiver; }
        set { m_receiver = value; }
    }

    public float sliderValue
    {
        get { return m_fValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == m_fValue)
                return;
            m_fValue = v;
            if (onValueChange != null)
                onValueChange(v);
            if (!string.IsNullOrEmpty(functionName))
                (m_receiver != null ? m_receiver : gameObject).SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIScrollBar : MonoBehaviour
{
    public delegate void OnScrollBarChange(UIScrollBar sb);
    public delegate void OnDragFinished();

    public OnScrollBarChange onChange;
    public OnDragFinished onDragFinished;
    [SerializeField] float m_fScroll;
    [SerializeField] float m_fSize = 1f;

    public float scrollValue
    {
        get { return m_fScroll; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == m_fScroll)
                return;
            m_fScroll = v;
            if (onChange != null)
                onChange(this);
        }
    }

    public float barSize
    {
        get { return m_fSize; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == m_fSize)
                return;
            m_fSize = v;
            if (onChange != null)
                onChange(this);
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public string functionName = "OnSelectionChange";
    GameObject m_receiver;
    string m_strSelection;

    /// <summary>Gets functionName(selection) when the selection changes; null = this object.</summary>
    public GameObject eventReceiver
    {
        get { return m_receiver; }
        set { m_receiver = value; }
    }

    public string selection
    {
        get { return m_strSelection; }
        set
        {
            if (m_strSelection == value)
                return;
            m_strSelection = value;
            if (string.IsNullOrEmpty(functionName))
                return;
            GameObject to = m_receiver != null ? m_receiver : gameObject;
            to.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}
