using UnityEngine;

/// <summary>
/// Base of the layers UISystem stacks under the UI camera: windows (UIWindow) and message boxes
/// (UIMessageBox). A layer waits at hidePosition until it is shown; message boxes are placed at
/// the z of their ZOrder, in front of the windows.
/// </summary>
public abstract class UILayer : MonoBehaviour
{
    public enum Type
    {
        Window,
        MessageBox,
    }

    /// <summary>
    /// Message box layers, as the z position a box is presented at: the higher the layer, the
    /// nearer the camera. UISystem queues each layer apart, Top first.
    /// </summary>
    public enum ZOrder
    {
        Layer_MessageBox_Low = -1000,
        Layer_MessageBox_Medium = -1100,
        Layer_Dialogue = -1200,
        Layer_MessageBox_High = -1300,
        Layer_MessageBox_Top = -1400,
    }

    /// <summary>
    /// Far outside the camera's view: new layers and covered windows wait here.
    /// </summary>
    public static Vector3 hidePosition = new Vector3(0f, 10000f, 0f);

    public abstract Type type { get; }

    /// <summary>
    /// Set by UISystem once the layer is ready and shown.
    /// </summary>
    public virtual bool inited { get; set; }

    /// <summary>
    /// Whether the localized textures of the layer are resized to their text (see LanguageSystem).
    /// </summary>
    public bool resetSprite { get; protected set; }

    /// <summary>
    /// Set once the layer is torn down, so teardown runs once.
    /// </summary>
    public bool destroyed { get; protected set; }

    /// <summary>
    /// True while this is the layer on top: the top message box, or the top window when no box is
    /// open.
    /// </summary>
    public bool isTopLayer
    {
        get { return UISystem.Instance.TopLayer == this; }
    }

    /// <summary>
    /// Nothing to do every frame here; layers that have their own Update call it first.
    /// </summary>
    protected void Update()
    {
    }
}
