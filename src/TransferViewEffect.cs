/*
 * Plays full-screen transitions on a mask panel built under the UI camera: a colour fade in and
 * out, or a black texture sliding across followed by a fade out. Each effect runs the caller's
 * action once the screen is covered, then fades the mask out and destroys it, and isPlaying
 * reports whether the mask still exists. Starting an effect while another is pending stops the
 * mask tweens and runs the pending action early, so that action still runs.
 */
using UnityEngine;
using System;

public class TransferViewEffect : Singleton<TransferViewEffect>
{
    private float ZPosition = -1500;
    private UIPanel maskPanel;
    private UITexture maskTexture;

    public bool isPlaying { get { return maskPanel != null; } }

    /// <summary>
    /// Builds the mask only when none exists: a panel at z -1500 on the "Loading" layer, holding a
    /// transparent 1700×640 texture with alpha and position tweens and a collider so input hits the
    /// mask.
    /// </summary>
    private void CreateMask()
    {
        if(maskPanel == null)
        {
            GameObject maskObject = new GameObject("MaskPanel");
            maskObject.transform.parent = UISystem.Instance.uiCamera.cachedCamera.transform;
            maskObject.transform.localScale = Vector3.one;
            maskObject.transform.localPosition = new Vector3(0.0f, 0.0f, ZPosition);
            maskObject.layer = LayerMask.NameToLayer("Loading");
            maskPanel = maskObject.AddComponent<UIPanel>();

            maskObject = new GameObject("mask_texture");
            maskObject.transform.parent = maskPanel.transform;
            maskObject.layer = maskPanel.gameObject.layer;
            maskTexture = maskObject.AddComponent<UITexture>();
            maskTexture.shader       = Shader.Find("Unlit/Transparent Colored");
            maskTexture.transform.localScale    = new Vector3(1700.0f, 640.0f, 1.0f);
            maskTexture.transform.localPosition = Vector3.zero;
            maskTexture.gameObject.AddComponent<TweenAlpha>();
            maskTexture.gameObject.AddComponent<TweenPosition>();
            maskTexture.alpha        = 0.0f;
            NGUITools.AddWidgetCollider(maskTexture.gameObject);
        }
    }

    /// <summary>
    /// Tweens the mask alpha toward 1 or 0, with duration scaled by the distance left. For example,
    /// a fade out of 0.2 s from alpha 0.5 lasts 0.1 s. If the alpha already equals the target, the
    /// action runs at once.
    /// </summary>
    private void fadeInOut(bool isFadeIn, Color color,float duration, Action action)
    {
        TweenAlpha transition = maskTexture.GetComponent<TweenAlpha>();
        transition.style = UITweener.Style.Once;
        transition.ignoreTimeScale = true;
        transition.from = maskTexture.alpha;
        transition.to = isFadeIn ? 1 : 0;
        transition.duration = duration * Mathf.Abs(transition.to - transition.from);
        transition.Reset();
        if (transition.from == transition.to)
        {
            transition.enabled = false;
            action();
            return;
        }

        maskTexture.color = color;
        transition.onFinished = (t) =>
        {
            // The handler removes itself so a later Play of the same tween does not rerun this
            // action.
            t.onFinished = null;
            t.enabled = false;
            action();
        };
        transition.Play(true);
    }

    /// <summary>
    /// Disables both tweens and drops their handlers so an interrupted effect never runs its later
    /// steps, including destroying the mask; it does nothing when there is no mask.
    /// </summary>
    private void StopMaskTweens()
    {
        if (maskPanel == null)
            return;
        UITweener fade = maskTexture.GetComponent<TweenAlpha>();
        fade.onFinished = null;
        fade.enabled = false;
        UITweener slide = maskTexture.GetComponent<TweenPosition>();
        slide.onFinished = null;
        slide.enabled = false;
    }

    /// <summary>
    /// The effect whose action has not yet run, cleared as soon as the screen is covered.
    /// </summary>
    Transfer transition;
    public enum Type
    {
        FadeInOut   = 0,
        FlowLeft    = 1,
        FlowRight   = 2,

    }

    public class Transfer
    {
        public Color color;
        public TransferViewEffect.Type type;
        public Action callback;
    }

    /// <summary>
    /// Fades in over 0.15 s, runs the action, then fades out over 0.2 s and destroys the mask.
    /// </summary>
    public void showFadeChangeViewEffect( Color color, Action action)
    {
        if (transition != null)
        {
            StopMaskTweens();
            if(transition.callback != null)
                transition.callback();
            transition = null;
        }

        transition = new Transfer();
        transition.type     = TransferViewEffect.Type.FadeInOut;
        transition.color    = color;
        transition.callback = action;

        CreateMask();
        fadeInOut(true, color, 0.15f, () =>
        {
            transition = null;
            if (action != null)
                action();
            fadeInOut(false, color, 0.2f, () =>
            {
                GameObject.Destroy(maskPanel.gameObject);
                maskPanel = null;
            });
        });
    }

    public void showBlackMovingChangeViewEffect( BlackMovingEffectDirect direct, Action action)
    {
        // A fade still fading out would otherwise destroy the mask under the slide.
        StopMaskTweens();
        if (transition != null)
        {
            if (transition.callback != null)
                transition.callback();
            transition = null;
        }

        transition = new Transfer();
        transition.type = TransferViewEffect.Type.FlowLeft;
        transition.callback = action;

        CreateMask();

        
        // prepare position
        var leftTop =    UISystem.Instance.uiCamera.cachedCamera.ScreenToWorldPoint(new Vector3(0, Screen.height, 0));   // 左上
        // Screen corners are converted to camera-local units, so distance is the visible width in
        // the mask panel's space.
        var rigBottom =  UISystem.Instance.uiCamera.cachedCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));  // 右下

        leftTop = UISystem.Instance.uiCamera.cachedCamera.transform.InverseTransformPoint(leftTop);
        rigBottom = UISystem.Instance.uiCamera.cachedCamera.transform.InverseTransformPoint(rigBottom);

        float distance = rigBottom.x - leftTop.x;

        maskTexture.mainTexture = ResourceSystem.Load<Texture2D>("Imgs/Defaults/shadowBlack");

        // Fully opaque so that only the slide produces the transition.
        maskTexture.alpha = 1.0f;

        TweenPosition blackEffecting = maskTexture.GetComponent<TweenPosition>();
        blackEffecting.Reset();
        
        // Example: if distance is 1200, the 1700-wide texture slides from x 1450 to -250, ending
        // over -1100 to 600 and covering the whole screen from -600 to 600.
        if(direct == BlackMovingEffectDirect.LEFT)
        {
            maskTexture.transform.localEulerAngles = Vector3.zero;
            maskTexture.transform.localPosition = new Vector3(distance / 2 + maskPanel.transform.localScale.x/2, 0.0f, 0.0f);
            blackEffecting.from = new Vector3(distance / 2 + maskTexture.transform.localScale.x/2, 0.0f, 0.0f);
            blackEffecting.to = new Vector3(distance / 2 - maskTexture.transform.localScale.x/2, 0.0f, 0.0f);
        }
        else if (direct == BlackMovingEffectDirect.RIGHT)
        {
            // Turning 180° around Y mirrors the texture, and the positions mirror the left case.
            maskTexture.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
            maskTexture.transform.localPosition = new Vector3(-distance / 2 - maskPanel.transform.localScale.x / 2, 0.0f, 0.0f);
            blackEffecting.from = new Vector3(-distance / 2 - maskTexture.transform.localScale.x / 2, 0.0f, 0.0f);
            blackEffecting.to = new Vector3(-distance / 2 + maskTexture.transform.localScale.x / 2, 0.0f, 0.0f);
        }
        blackEffecting.Play(true);
        // Once the slide ends, it runs the action, fades out over 0.2 s and destroys the mask,
        // just as the fade does.
        blackEffecting.onFinished = (t) =>
        {
            transition = null;
            if (action != null)
                action();
            fadeInOut(false, Color.black, 0.2f, () =>
            {
                GameObject.Destroy(maskPanel.gameObject);
                maskPanel = null;
            });
        };
    }
}
