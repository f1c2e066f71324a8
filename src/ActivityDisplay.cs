/*
 * Rotates activity titles in a two-label ticker. After Init, ShowNextActivity runs every 3
 * seconds. It fetches the next activity ID from the entrance, which advances m_nIndex by ref, and
 * fades the panel in or out depending on whether an ID came back. It then slides the outgoing
 * label up while the other label, reset below, slides into the centre.
 */
using UnityEngine;

public class ActivityDisplay : MonoBehaviour
{
    bool m_bUseLab1 = true;
    Vector3 m_vecUp = new Vector3(0, 35, 0);
    Vector3 m_vecDown = new Vector3(0, -35, 0);

    public StringIDLabel m_labText1;
    public StringIDLabel m_labText2;

    private ActivitiesEntrance m_activityManager;
    private int m_nIndex = 0;
    private bool m_bShowPanel = false;
    private bool m_bInited = false;

    private StringIDLabel CurLabel
    {
        get
        {
            if (m_bUseLab1)
                return m_labText1;
            return m_labText2;
        }
    }

    private bool ShowPanel
    {
        get { return m_bShowPanel; }
        set
        {
            if (m_bShowPanel == value)
                return;
            m_bShowPanel = value;
            TweenAlpha.Begin(gameObject, 0.7f, value ? 1 : 0);
            TweenAlpha.Begin(m_labText1.transform.parent.gameObject, 0.7f, value ? 1 : 0);
        }
    }

    public void Init(ActivitiesEntrance activity)
    {
        if (m_bInited)
            return;
        m_bInited = true;

        m_activityManager = activity;
        InvokeRepeating("ShowNextActivity", 0, 3);
    }

    private void ShowNextActivity()
    {
        string strActivityID = m_activityManager.GetNextActivityID(ref m_nIndex);
        
        // Assigns and tests at once: a null ID fades the panel out and skips the label swap.
        if (!(ShowPanel = strActivityID != null))
            return;
        
        TweenPosition.Begin(CurLabel.gameObject, 0.6f, m_vecUp);
        // Flipped after the outgoing label's tween so that CurLabel now names the incoming label.
        m_bUseLab1 = !m_bUseLab1;
        CurLabel.stringID = strActivityID;
        CurLabel.transform.localPosition = m_vecDown;
        TweenPosition.Begin(CurLabel.gameObject, 0.6f, Vector3.zero);
    }

}
