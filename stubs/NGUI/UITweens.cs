// Replacement for NGUI (outside UI library that can't be had here): tweens, springs and sprite animations, advanced each frame with Time and firing their finish callbacks.
using UnityEngine;

/// <summary>
/// Each tween waits out delay, then adds amountPerDelta times the frame delta to a factor, wraps it
/// into 0..1 for Loop and PingPong, eases it in Sample and hands it to the subclass OnUpdate, which
/// lerps one property. A Once tween clamps at the end, disables itself and then runs onFinished and
/// callWhenFinished. The Begin helpers reuse or add the component, reset it and take the current
/// value as from, applying the end value at once when duration is not positive. Springs close a
/// share of the gap each frame until it is below a small distance, and the sprite animation steps
/// through sorted atlas names.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public string callWhenFinished;
    public OnFinished onFinished;
    GameObject m_receiver;
    float m_fFactor;
    float m_fDirection = 1f;
    float m_fWaited;
    bool m_bStarted;

    /// <summary>Gets callWhenFinished(this tween) at the end; null = this object.</summary>
    public GameObject eventReceiver
    {
        get { return m_receiver; }
        set { m_receiver = value; }
    }

    float amountPerDelta
    {
        get { return (duration > 0f ? 1f / duration : 1000f) * m_fDirection; }
    }

    protected void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_bStarted)
        {
            m_bStarted = true;
            m_fWaited = 0f;
        }
        if (m_fWaited < delay)
        {
            m_fWaited += delta;
            if (m_fWaited < delay)
                return;
            delta = m_fWaited - delay;
        }
        m_fFactor += amountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (m_fFactor > 1f)
                m_fFactor -= Mathf.Floor(m_fFactor);
            else if (m_fFactor < 0f)
                m_fFactor += Mathf.Ceil(-m_fFactor);
        }
        else if (style == Style.PingPong)
        {
            if (m_fFactor > 1f)
            {
                m_fFactor = 1f - (m_fFactor - Mathf.Floor(m_fFactor));
                m_fDirection = -m_fDirection;
            }
            else if (m_fFactor < 0f)
            {
                m_fFactor = -m_fFactor;
                m_fFactor -= Mathf.Floor(m_fFactor);
                m_fDirection = -m_fDirection;
            }
        }
        if (style == Style.Once && (m_fFactor > 1f || m_fFactor < 0f))
        {
            m_fFactor = Mathf.Clamp01(m_fFactor);
            Sample(m_fFactor, true);
            Finish();
        }
        else
        {
            Sample(m_fFactor, false);
        }
    }

    // Stops, then tells onFinished and the receiver (who may start it again).
    void Finish()
    {
        enabled = false;
        if (onFinished != null)
            onFinished(this);
        if (!string.IsNullOrEmpty(callWhenFinished))
        {
            GameObject to = m_receiver != null ? m_receiver : gameObject;
            if (to != null)
                to.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Applies the value at factor (0 .. 1) after easing.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - (float)System.Math.Sin(0.5 * System.Math.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = (float)System.Math.Sin(0.5 * System.Math.PI * val);
                break;
            case Method.EaseInOut:
                val = val - (float)(System.Math.Sin(2.0 * System.Math.PI * val) / (2.0 * System.Math.PI));
                break;
            case Method.BounceIn:
                val = 1f - Bounce(1f - val);
                break;
            case Method.BounceOut:
                val = Bounce(val);
                break;
        }
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
    }

    // Falls to 1 with three rebounds.
    static float Bounce(float v)
    {
        if (v < 1f / 2.75f)
            return 7.5625f * v * v;
        if (v < 2f / 2.75f)
        {
            v -= 1.5f / 2.75f;
            return 7.5625f * v * v + 0.75f;
        }
        if (v < 2.5f / 2.75f)
        {
            v -= 2.25f / 2.75f;
            return 7.5625f * v * v + 0.9375f;
        }
        v -= 2.625f / 2.75f;
        return 7.5625f * v * v + 0.984375f;
    }

    /// <summary>Plays forward (towards to) or in reverse (towards from) from where it is.</summary>
    public void Play(bool forward)
    {
        m_fDirection = forward ? 1f : -1f;
        enabled = true;
    }

    /// <summary>Goes back to the start of the current direction (and waits the delay again).</summary>
    public void Reset()
    {
        m_bStarted = false;
        m_fFactor = m_fDirection < 0f ? 1f : 0f;
        Sample(m_fFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>The tween of type T on go (added if missing), restarted forward over duration with no callbacks.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUITools.Peek<T>(go);
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.m_bStarted = false;
        comp.m_fWaited = 0f;
        comp.duration = duration;
        comp.m_fFactor = 0f;
        comp.m_fDirection = 1f;
        comp.style = Style.Once;
        comp.delay = 0f;
        comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.onFinished = null;
        comp.enabled = true;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Fades the object's widget, else its panel.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    float m_fAlpha = 1f;

    public float alpha
    {
        get
        {
            UIWidget w = NGUITools.Peek<UIWidget>(gameObject);
            if (w != null)
                return w.alpha;
            UIPanel p = NGUITools.Peek<UIPanel>(gameObject);
            return p != null ? p.alpha : m_fAlpha;
        }
        set
        {
            m_fAlpha = value;
            UIWidget w = NGUITools.Peek<UIWidget>(gameObject);
            if (w != null)
            {
                w.alpha = value;
                return;
            }
            UIPanel p = NGUITools.Peek<UIPanel>(gameObject);
            if (p != null)
                p.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        alpha = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        if (duration <= 0f)
            comp.Sample(1f, true);
        return comp;
    }
}

/// <summary>Moves the object's local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    Vector3 position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        position = from + (to - from) * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        if (duration <= 0f)
            comp.Sample(1f, true);
        return comp;
    }
}

/// <summary>Scales the object's local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        scale = from + (to - from) * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.scale;
        comp.to = scale;
        if (duration <= 0f)
            comp.Sample(1f, true);
        return comp;
    }
}

/// <summary>Turns the object's local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    Quaternion rotation
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    /// <summary>
    /// Here the Euler angles themselves are lerped, unlike NGUI, which slerps between the two
    /// rotations; since Begin stores angles in 0..360, a turn from 350 to 10 degrees sweeps 340
    /// degrees back through 180 in this stub instead of the short 20.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        rotation = Quaternion.Euler(from + (to - from) * factor);
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation comp = Begin<TweenRotation>(go, duration);
        comp.from = comp.rotation.eulerAngles;
        comp.to = rot.eulerAngles;
        if (duration <= 0f)
            comp.Sample(1f, true);
        return comp;
    }
}

/// <summary>Tints the object's widget.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    /// <summary>
    /// Only a UIWidget on this object is tinted here; NGUI's TweenColor also tints a renderer's
    /// material or a light when there is no widget.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = NGUITools.Peek<UIWidget>(gameObject);
        if (w != null)
            w.color = Color.Lerp(from, to, factor);
    }
}

/// <summary>Fades the object's audio source volume.</summary>
[RequireComponent(typeof(AudioSource))]
public class TweenVolume : UITweener
{
    public float from = 1f;
    public float to = 1f;

    float volume
    {
        get
        {
            AudioSource src = NGUITools.Peek<AudioSource>(gameObject);
            return src != null ? src.volume : 0f;
        }
        set
        {
            AudioSource src = NGUITools.Peek<AudioSource>(gameObject);
            if (src != null)
                src.volume = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        volume = Mathf.Lerp(from, to, factor);
    }

    public static TweenVolume Begin(GameObject go, float duration, float targetVolume)
    {
        TweenVolume comp = Begin<TweenVolume>(go, duration);
        comp.from = comp.volume;
        comp.to = targetVolume;
        if (duration <= 0f)
            comp.Sample(1f, true);
        return comp;
    }
}

/// <summary>Springs the object's local position to target (set by Begin or target), then stops and calls back.</summary>
public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished(SpringPosition spring);

    public float strength = 10f;
    public OnFinished onFinished;
    [SerializeField] Vector3 m_target = Vector3.zero;
    [SerializeField] bool m_bHasTarget;

    public Vector3 target
    {
        get { return m_target; }
        set
        {
            m_target = value;
            m_bHasTarget = true;
        }
    }

    protected void Update()
    {
        if (!m_bHasTarget)
            return;
        Vector3 pos = transform.localPosition;
        pos = pos + (m_target - pos) * NGUIMath.SpringFactor(strength, Time.deltaTime);
        if ((m_target - pos).sqrMagnitude < 0.001f)
        {
            transform.localPosition = m_target;
            enabled = false;
            if (onFinished != null)
                onFinished(this);
            return;
        }
        transform.localPosition = pos;
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = NGUITools.Peek<SpringPosition>(go);
        if (sp == null)
            sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>Springs a panel to target, moving its clip centre back the same amount, so its content scrolls.</summary>
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public float strength = 10f;
    public OnFinished onFinished;
    [SerializeField] Vector3 m_target = Vector3.zero;
    [SerializeField] bool m_bHasTarget;

    public Vector3 target
    {
        get { return m_target; }
        set
        {
            m_target = value;
            m_bHasTarget = true;
        }
    }

    protected void Update()
    {
        if (!m_bHasTarget)
            return;
        Transform trans = transform;
        Vector3 before = trans.localPosition;
        Vector3 after = before + (m_target - before) * NGUIMath.SpringFactor(strength, Time.deltaTime);
        bool done = (m_target - after).sqrMagnitude < 0.001f;
        if (done)
            after = m_target;
        trans.localPosition = after;
        UIPanel panel = NGUITools.Peek<UIPanel>(gameObject);
        if (panel != null)
        {
            Vector3 moved = after - before;
            Vector4 clip = panel.clipRange;
            clip.x -= moved.x;
            clip.y -= moved.y;
            panel.clipRange = clip;
        }
        UIDraggablePanel drag = NGUITools.Peek<UIDraggablePanel>(gameObject);
        if (drag != null)
            drag.UpdateScrollbars(false);
        if (done)
        {
            enabled = false;
            if (onFinished != null)
                onFinished();
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = NGUITools.Peek<SpringPanel>(go);
        if (sp == null)
            sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>Shows the atlas sprites whose names start with namePrefix one after another on the object's sprite.</summary>
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;
    readonly System.Collections.Generic.List<string> m_listNames = new System.Collections.Generic.List<string>();
    bool m_bActive = true;
    bool m_bCollected;
    float m_fDelta;
    int m_nIndex;

    /// <summary>How many frames the animation has.</summary>
    public int frames
    {
        get
        {
            Collect();
            return m_listNames.Count;
        }
    }

    public bool isPlaying
    {
        get { return m_bActive; }
    }

    void Collect()
    {
        // The names are gathered once only, so later changes to namePrefix or the atlas are not
        // picked up; in NGUI namePrefix is a property whose setter rebuilds the list.
        if (m_bCollected)
            return;
        m_bCollected = true;
        m_listNames.Clear();
        UISprite sprite = NGUITools.Peek<UISprite>(gameObject);
        if (sprite == null || sprite.atlas == null)
            return;
        foreach (UIAtlas.Sprite s in sprite.atlas.spriteList)
        {
            if (string.IsNullOrEmpty(namePrefix) || s.name.StartsWith(namePrefix))
                m_listNames.Add(s.name);
        }
        m_listNames.Sort();
    }

    protected void Update()
    {
        if (!m_bActive)
            return;
        Collect();
        if (m_listNames.Count == 0 || framesPerSecond <= 0)
        {
            if (!loop)
                m_bActive = false;
            return;
        }
        m_fDelta += Time.deltaTime;
        float rate = 1f / framesPerSecond;
        while (m_bActive && m_fDelta >= rate)
        {
            m_fDelta -= rate;
            if (++m_nIndex >= m_listNames.Count)
            {
                m_nIndex = 0;
                if (!loop)
                {
                    m_bActive = false;
                    break;
                }
            }
            UISprite sprite = NGUITools.Peek<UISprite>(gameObject);
            if (sprite != null)
                sprite.spriteName = m_listNames[m_nIndex];
        }
    }
}
