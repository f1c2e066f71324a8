/*
 * Shows short messages one at a time. A static queue shared by all toasts holds them, and the
 * queue's head is the one on screen. Each toast fades and slides away after two seconds, then
 * hands over to the next.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class CoopMazeMap
{
    public class Toast : MonoBehaviour
    {
        private static Queue<Toast> pendingToast = new Queue<Toast>();
        private TweenAlpha tweenAlpha;
        private TweenPosition tweenPosition;
        private UILabel labelText;
        private string text;

        public void Init(string text)
        {
            gameObject.SetActive(false);
            this.text = text;
            // With an empty queue this toast shows at once. It is enqueued either way, so the head
            // always matches the visible toast.
            if (pendingToast.Count == 0)
            {
                Show();
            }
            pendingToast.Enqueue(this);
        }

        public static void Clear()
        {
            pendingToast.Clear();
        }

        private void Show()
        {
            gameObject.SetActive(true);
            tweenAlpha = GetComponent<TweenAlpha>();
            tweenPosition = GetComponent<TweenPosition>();
            labelText = GetComponentInChildren<UILabel>();
            labelText.text = text;
            Invoke("OnVanish", 2.0f);
        }

        private void OnVanish()
        {
            tweenAlpha.enabled = true;
            tweenPosition.enabled = true;
            tweenPosition.onFinished = (tween) =>
            {
                Destroy(gameObject);
            };
            // Removes this toast, the head, before showing the next one; destruction waits until
            // the slide finishes.
            pendingToast.Dequeue();
            if (pendingToast.Count > 0)
            {
                pendingToast.Peek().Show();
            }
        }
    }
}
