using System;
using UnityEngine;

/// <summary>
/// Sits on a UILabel and shows a number on it that can count to a new value over time (the HP
/// and attack numbers of fighters and cards). The label shows format filled with the current value
/// ({0}) and the maximum ({1}).
/// </summary>
public class TweenNumber : MonoBehaviour
{
    public string format = "{0}";

    private UILabel m_pobjLabel;
    private int m_n32Current;
    private int m_n32Max;
    private bool m_bUnknown;

    private bool m_bStepping;
    private int m_n32From;
    private int m_n32To;
    private float m_fStartTime;
    private float m_fDuration;
    private Action m_pfunOnFinished;

    private UILabel label
    {
        get
        {
            if (m_pobjLabel == null)
            {
                m_pobjLabel = GetComponent<UILabel>();
            }
            return m_pobjLabel;
        }
    }

    /// <summary>
    /// Shows the value at once, stopping a count in progress without its callback.
    /// </summary>
    public void SetCurrent(int value)
    {
        m_bStepping = false;
        m_pfunOnFinished = null;
        m_bUnknown = false;
        m_n32Current = value;
        Show();
    }

    public void SetMax(int value)
    {
        m_n32Max = value;
        Show();
    }

    /// <summary>
    /// Hides the number (an opponent whose HP may not be seen) until the next SetCurrent.
    /// </summary>
    public void SetUnknown()
    {
        m_bUnknown = true;
        Show();
    }

    /// <summary>
    /// Counts from the value shown to target over duration seconds, then calls onFinished. A
    /// duration of 0 or less jumps there.
    /// </summary>
    public void StepTo(int target, float duration, Action onFinished = null)
    {
        m_n32From = m_n32Current;
        m_n32To = target;
        m_fStartTime = Time.time;
        m_fDuration = duration;
        m_pfunOnFinished = onFinished;
        m_bStepping = true;
        if (duration <= 0f)
        {
            Finish();
        }
    }

    void Update()
    {
        if (!m_bStepping)
        {
            return;
        }
        float t = (Time.time - m_fStartTime) / m_fDuration;
        if (t >= 1f)
        {
            Finish();
            return;
        }
        m_n32Current = Mathf.RoundToInt(Mathf.Lerp(m_n32From, m_n32To, t));
        Show();
    }

    private void Finish()
    {
        m_bStepping = false;
        m_n32Current = m_n32To;
        Show();
        Action cb = m_pfunOnFinished;
        m_pfunOnFinished = null;
        if (cb != null)
        {
            cb();
        }
    }

    private void Show()
    {
        if (label == null)
        {
            return;
        }
        label.text = m_bUnknown ? "???" : string.Format(format, m_n32Current, m_n32Max);
    }
}
