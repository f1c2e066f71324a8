/*
 * Popup that indents every line of its text by two spaces, turning each "<br>" into a line break,
 * and closes itself on confirm.
 */
using System;
using UnityEngine;

public class EventDetailInterface : MonoBehaviour
{
    public StringIDLabel m_labelContent;

    public void Init(string content)
    {
        m_labelContent.text = "  " + content;
        m_labelContent.text = m_labelContent.text.Replace("<br>", "\r\n  ");
    }

    void OnClickSure()
    {
        Destroy(this.gameObject);
    }
}
