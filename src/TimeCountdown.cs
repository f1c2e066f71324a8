/*
 * Counts whole seconds down from a value set with setTime or setlimitTime, measuring real time
 * since startup so the time scale has no effect. While counting is set, Update recomputes the
 * remaining seconds every frame, writes them to the label and runs the callback once the count
 * drops below zero. Calling a setter again restarts the count from the new value.
 */
using UnityEngine;

public class TimeCountdown : MonoBehaviour {

    public delegate void TimeCallback();
    public StringIDLabel m_labelTimeTxt;

    /// <summary>
    /// Default format; setTime(int, string) replaces it for that call and all later ones.
    /// </summary>
    string m_strFormat =  "HH:mm:ss";
    //开始倒记时时
    float m_fSTime;
    int m_n32Total;
    int m_n32Time;
    public int NowTime { get { return m_n32Time; } }
    protected TimeCallback m_pfunCallback;
    bool counting=false;
    /// <summary>
    /// Makes UpdateTime format with SecondToStrTime_new; only setlimitTime changes it, and it stays
    /// as it was for languages other than "chs" and "en".
    /// </summary>
    bool limittime=false;
    public void setTime( int time )
    {
        //防止在简短时间内被设置N次导致倒记时错误，屏蔽掉之前的倒记时
        counting = true;
        if (IsInvoking("UpdateTime"))
        {
            CancelInvoke("UpdateTime");
        }

        // A negative time is shown as 0, but the total keeps the negative value, so the next
        // update ends the countdown and runs the callback at once.
        m_fSTime    = Time.realtimeSinceStartup;
        m_n32Total  = time ;
        m_n32Time   = time;
        if (m_n32Time < 0) m_n32Time = 0;

        if(m_labelTimeTxt != null)
            m_labelTimeTxt.text = Common.SecondToStrTime(m_n32Time, m_strFormat);
    }

    public void setlimitTime(int time)
    {
        if(GameClient.Instance.m_strLanguage == "chs")
        {
            limittime = true;
        }else if(GameClient.Instance.m_strLanguage =="en")
        {
            limittime = false;
        }
        //防止在简短时间内被设置N次导致倒记时错误，屏蔽掉之前的倒记时
        counting = true;
        if (IsInvoking("UpdateTime"))
        {
            CancelInvoke("UpdateTime");
        }

        m_fSTime = Time.realtimeSinceStartup;
        m_n32Total = time;
        m_n32Time = time;
        if (m_n32Time < 0) m_n32Time = 0;

        if (m_labelTimeTxt != null)
        {
            // Here the language picks the formatter directly, and for other languages the label is
            // not updated.
            if(GameClient.Instance.m_strLanguage == "chs")
            {
                m_labelTimeTxt.text = Common.SecondToStrTime_new(m_n32Time, m_strFormat);
            }else if(GameClient.Instance.m_strLanguage == "en")
            {
                m_labelTimeTxt.text = Common.SecondToStrTime(m_n32Time, m_strFormat);
            }
        }
    }

    public void SetCallback(TimeCallback callback )
    {
        m_pfunCallback = callback;
    }

    public void setTime( int time , string format )
    {
        m_strFormat = format;
        setTime(time);
    }

    void Update()
    {
        if (counting)
        {
            UpdateTime();
        }
    }


    void UpdateTime()
    {
        // Example: setTime(90) at 10.0 s shows 60 at 40.5 s, because 30.5 elapsed truncates to 30.
        // It shows 0 from 100.0 s and only reaches -1 at 101.0 s, so zero stays visible for about
        // a second before the callback.
        m_n32Time = m_n32Total - (int)(Time.realtimeSinceStartup - m_fSTime);

        // Clearing counting stops further updates, so the callback runs only once per setTime call.
        if (m_n32Time < 0)
        {
            counting = false;
            m_n32Time = 0;
            if (m_labelTimeTxt != null)
            {
                if (limittime)
                {

                    m_labelTimeTxt.text = Common.SecondToStrTime_new(0, m_strFormat);
                    
                }
                else
                {
                    m_labelTimeTxt.text = Common.SecondToStrTime(0, m_strFormat);
                }
            }
            if( m_pfunCallback != null )
                m_pfunCallback();
        }
        else
        {
            if (m_labelTimeTxt != null)
            {
                if (limittime)
                {
                    m_labelTimeTxt.text = Common.SecondToStrTime_new(m_n32Time, m_strFormat);

                }
                else
                {
                    m_labelTimeTxt.text = Common.SecondToStrTime(m_n32Time, m_strFormat);
                }
            }
        }
    }

}
