/*
 * Slides a chat input panel in and out and forwards submitted text to a callback. Init stores the
 * tween's configured "to" as the hidden position and "from" as the shown position. Toggle and show
 * compare against those stored values, so Init must run first. A submit passes the text on, clears
 * the field and hides the send button until a 10-second countdown restores it.
 */
using System;
using LitJson;
using UnityEngine;

public class CoopMazeMainChatInput : MonoBehaviour
{
    public TweenPosition tweenPosition;
    public UIInput inputText;
    public UIButton btnSubmit;
    public UICountDown objCountDown;

    private Vector3 ChatHide;
    private Vector3 ChatShow;
    private Action<string> callback;

    /// <summary>
    /// This reads true as soon as Toggle targets the shown position, even while the slide is still
    /// running.
    /// </summary>
    public bool show { get { return tweenPosition.to == ChatShow; } }

    public void Init(Action<string> callback)
    {
        this.callback = callback;
        ChatHide = tweenPosition.to;
        ChatShow = tweenPosition.from;
        inputText.defaultText = LanguageSystem.Instance.IDTable.GetUIString("ui_chat_defaultText");
        inputText.useLabelTextAtStart = false;
    }

    public void Toggle()
    {
        if (!show)
        {
            tweenPosition.gameObject.SetActive(true);
            tweenPosition.onFinished = null;
            tweenPosition.to = ChatShow;
        }
        else
        {
            tweenPosition.to = ChatHide;
            // When hiding, the panel is deactivated only after the tween finishes, so the
            // slide-out stays visible.
            tweenPosition.onFinished = delegate (UITweener tween)
            {
                tweenPosition.onFinished = null;
                tweenPosition.gameObject.SetActive(false);
            };
        }

        // Starting from the current position lets a toggle in the middle of a slide reverse
        // smoothly instead of jumping to an endpoint.
        tweenPosition.from = tweenPosition.transform.localPosition;
        tweenPosition.Reset();
        tweenPosition.Play(true);
    }

    void Update()
    {
        var pos = transform.localPosition;
        if (show && inputText.selected && TouchScreenKeyboard.isSupported)
        {
            pos.y = -500f;
            return;
        }
        else
        {
            pos.y = 0f;
        }
        transform.localPosition = pos;
    }

    void OnSubmit()
    {
        if (string.IsNullOrEmpty(inputText.text))
            return;
        // A hidden send button means the countdown is still running, so this check throttles
        // repeated submits.
        if (!btnSubmit.gameObject.activeSelf)
            return;

        callback.Invoke(inputText.text);
        inputText.text = "";

        btnSubmit.gameObject.SetActive(false);
        // The countdown of 10 re-shows the button when it ends; until then OnSubmit returns early.
        objCountDown.Init(10, () => btnSubmit.gameObject.SetActive(true));
    }

}
