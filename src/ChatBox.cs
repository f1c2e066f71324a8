/*
 * Shows queued chat lines one at a time. Add queues the text and, if the box is hidden, shows it
 * and replays its scale tween. Update moves to the next line every five unscaled seconds and hides
 * the box once the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChatBox : MonoBehaviour {
    public UILabel m_pobjText;
    public TweenScale m_pobjTweener;
    List<string> pendingChats = new List<string>();
    private float start;

    public void Add(string text)
    {
        pendingChats.Add(text);
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            start = Time.unscaledTime;
            m_pobjTweener.Reset();
            m_pobjTweener.Play(true);
        }
    }

    // Update is called once per frame
    void Update () {
        // Unscaled time keeps the five seconds independent of Time.timeScale.
        if (Time.unscaledTime - start >= 5)
        {
            start = Time.unscaledTime;
            pendingChats.RemoveAt(0);
            m_pobjTweener.Reset();
            m_pobjTweener.Play(true);
        }

        
        if (pendingChats.Count > 0)
        {
            m_pobjText.text = pendingChats[0];
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
