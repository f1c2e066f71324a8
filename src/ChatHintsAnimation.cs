/*
 * Blinks the chat hint sprite while ChatServer reports unread chat: Update polls the Dirty flag,
 * starts a self-rescheduling Change loop through Invoke when it turns on, and cancels the loop
 * with a full fill restored when it turns off.
 */
using UnityEngine;

public class ChatHintsAnimation : MonoBehaviour {

    GameObject m_objChatUI;
    bool m_bBlink;
    /// <summary>
    /// Step state for Change; it is set back to three_qua whenever blinking stops.
    /// </summary>
    int m_n32Cur = (int)ChatState.three_qua;

    void OnChatHintsStartup()
    {
        m_bBlink = true;
        // The first step comes after 0.5 seconds and later ones every 0.3.
        Invoke("Change", 0.5f);
    }
    void OnChatHintsOff()
    {
        if (m_bBlink)
        {
            CancelInvoke("Change");
            gameObject.GetComponent<UISprite>().fillAmount = 1;
            m_n32Cur = (int)ChatState.three_qua;
            m_bBlink = false;
        }
    }

    private void Update()
    {
        if (!m_bBlink && ChatServer.Instance.Dirty)
        {
            OnChatHintsStartup();
        }

        if (m_bBlink && !ChatServer.Instance.Dirty)
        {
            OnChatHintsOff();
        }
    }

    /// <summary>
    /// Sets fillAmount by the current step and advances it, then always schedules itself again, so
    /// only OnChatHintsOff ends the loop.
    /// </summary>
    private void Change()
    {
        UISprite sp = gameObject.GetComponent<UISprite>();
        if (m_n32Cur == (int)ChatState.three_qua)
        {
            sp.fillAmount = 1;
            m_n32Cur = (int)ChatState.four_qua;
        }
        else if (m_n32Cur == (int)ChatState.two_qua)
        {
            sp.fillAmount = 0.65f;
            m_n32Cur++;
        }
        else if (m_n32Cur == (int)ChatState.one_qua)
        {
            sp.fillAmount = 0.33f;
            m_n32Cur++;
        }
        else if(m_n32Cur == (int)ChatState.full)
        {
            sp.fillAmount = 0;
            m_n32Cur++;
        }
        Invoke("Change", 0.3f);
    }
}
