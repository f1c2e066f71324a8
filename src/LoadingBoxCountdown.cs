using UnityEngine;
using System;

/// <summary>
/// Fills a progress bar over a set time. When the time runs out or the player cancels, the load
/// ends and the callback runs.
/// </summary>
public class LoadingBoxCountdown : MonoBehaviour
{
    public StringIDLabel m_pobjInfo; // 待机界面
    public SlicedProgressBar m_pobjProgress; // 倒计时界面
    private float countdown, total;
    private Action onExpired;

    public void Init(string infoId, float expires, Action onExpired)
    {
        // set info label
        m_pobjInfo.stringID = infoId;

        // set countdown
        this.total = expires;
        this.countdown = this.total;
        this.onExpired = onExpired;

        // reset progress bar
        m_pobjProgress.value = 0;
    }

    void Update()
    {
        // Uses unscaled time, so a paused timeScale does not stop the countdown.
        countdown -= Time.unscaledDeltaTime;

        // update slice progress bar
        m_pobjProgress.value = 1 - countdown / total;

        // Nothing stops the timer at zero, so this block runs again every frame until the object
        // is removed.
        if (countdown <= 0)
        {
            // refresh UI state
            UISystem.Instance.OnLoadOK();

            // call back
            if (onExpired != null) onExpired();
        }
    }

    void OnClickCancel()
    {
        // refresh UI state
        UISystem.Instance.OnLoadOK();

        // call back
        if (onExpired != null) onExpired();
    }
}
