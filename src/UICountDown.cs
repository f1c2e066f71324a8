/*
 * Once Init is called, counts down whole seconds of real time on a child UILabel, then deactivates
 * its GameObject and invokes the callback.
 */
using UnityEngine;

public class UICountDown : MonoBehaviour
{
    public int CD { get; protected set; }
    public int value { get; protected set; }

    float startTime;
    UILabel label;
    System.Action callback;

    public void Init(int sec, System.Action callback)
    {
        CD = sec;
        value = CD;

        this.callback = callback;

        gameObject.SetActive(true);
        if (label == null)
            label = GetComponentInChildren<UILabel>();

        label.text = value.ToString();
        startTime = Time.realtimeSinceStartup;
    }
	
	void Update ()
    {
        float elapsed_sec = Time.realtimeSinceStartup - startTime;
        float remain = CD - elapsed_sec;
        if (remain <= 0)
        {
            Stop();
            return;
        }

        // The value is truncated, so for a 3-second countdown Init shows 3, the next frame already
        // shows 2, and 0 stays shown through the final second until remain reaches zero.
        value = (int)remain;
        label.text = value.ToString();
	}

    void Stop()
    {
        gameObject.SetActive(false);
        if (callback != null)
            callback();
    }
}
