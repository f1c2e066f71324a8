// Replacement for NGUI (outside UI library that can't be had here): UICamera, the UI event source; the host taps an object with UICamera.Click (or presses the pointer on it, drags and releases it: Press, Drag, Release).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    /// <summary>One touch (or the mouse): where it is and what it is on.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public GameObject current;
        public GameObject pressed;
    }

    static readonly List<UICamera> s_listCameras = new List<UICamera>();
    static GameObject s_selected;

    public static UICamera current;
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;

    public LayerMask eventReceiverMask = -1;
    Camera m_camera;

    public Camera cachedCamera
    {
        get
        {
            if (m_camera == null)
                m_camera = GetComponent<Camera>();
            return m_camera;
        }
    }

    /// <summary>The object that has the focus (an input being typed into, say); changing it sends OnSelect(false) / OnSelect(true).</summary>
    public static GameObject selectedObject
    {
        get { return s_selected; }
        set
        {
            if (s_selected == value)
                return;
            GameObject old = s_selected;
            s_selected = value;
            if (old != null)
                old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (s_selected != null && s_selected == value)
                s_selected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected void Awake()
    {
        if (!s_listCameras.Contains(this))
            s_listCameras.Add(this);
        if (current == null)
            current = this;
        if (currentCamera == null)
            currentCamera = cachedCamera;
    }

    protected void OnDestroy()
    {
        s_listCameras.Remove(this);
        if (current == this)
            current = s_listCameras.Count > 0 ? s_listCameras[0] : null;
        if (currentCamera == m_camera)
            currentCamera = current != null ? current.cachedCamera : null;
    }

    /// <summary>
    /// Host entry: a tap on go as the player makes it. Nothing happens (false) when go is inactive,
    /// its collider is switched off or its UIButton is disabled; otherwise go gets OnPress(true),
    /// becomes the selected object, gets OnPress(false) and OnClick, with currentTouch set.
    /// </summary>
    public static bool Click(GameObject go)
    {
        if (!Press(go))
            return false;
        Release(go);
        return true;
    }

    /// <summary>Host entry: the pointer goes down on go (false when a tap can't reach it): go gets OnPress(true) and becomes the selected object.</summary>
    public static bool Press(GameObject go)
    {
        if (!CanTap(go))
            return false;
        s_listCameras.RemoveAll(c => c == null);
        foreach (UICamera cam in s_listCameras)
        {
            if (cam.isActiveAndEnabled && (cam.eventReceiverMask & (1 << go.layer)) != 0)
            {
                current = cam;
                break;
            }
        }
        if (current != null)
            currentCamera = current.cachedCamera;
        Vector3 world = go.transform.position;
        Vector3 screen = currentCamera != null ? currentCamera.WorldToScreenPoint(world) : world;
        currentTouch = new MouseOrTouch { pos = screen, current = go, pressed = go };

        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        selectedObject = go;
        return true;
    }

    /// <summary>Host entry: the pressed pointer moves by delta screen pixels: the pressed object gets OnDrag(delta).</summary>
    public static void Drag(GameObject go, Vector2 delta)
    {
        if (currentTouch != null)
            currentTouch.pos += delta;
        if (go != null && go.activeInHierarchy)
            go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Host entry: the pointer comes up on go after Press: OnPress(false), then OnClick while go is active (not after a drag: click false).</summary>
    public static void Release(GameObject go, bool click = true)
    {
        if (go != null)
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (click && go != null && go.activeInHierarchy)
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Whether a tap can reach go: active, no switched-off collider, no disabled UIButton.</summary>
    public static bool CanTap(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
            return false;
        Collider[] colliders = go.GetComponents<Collider>();
        if (colliders.Length > 0)
        {
            bool on = false;
            foreach (Collider c in colliders)
                on |= c.enabled;
            if (!on)
                return false;
        }
        UIButton button = NGUITools.Peek<UIButton>(go);
        return button == null || button.isEnabled;
    }
}
