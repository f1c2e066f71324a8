/*
 * Shows one entry in the help list. Init takes the display name and body text from a two-element
 * JSON array and keeps the owning window. A click asks that window's Menu_HelpInterface to show
 * the entry, and Select tweens the highlight and button in or out.
 */
using UnityEngine;

public class HelpRecord : MonoBehaviour {
    public string Content { get; protected set; }

    public UILabel m_objRecordName;
    public GameObject m_objHighlight;
    public GameObject m_objButton;

    private GameObject m_objInterface;
    /// <summary>
    /// This is the button's offset when unselected. Select slides it between here and zero over 0.2
    /// seconds.
    /// </summary>
    Vector3 m_vecUnSelPos = new Vector3(-22,0,0);

    public void Init(LitJson.JsonData data, GameObject obj)
    {
        m_objInterface = obj;
        m_objRecordName.text = data[0].ToString();
        Content = data[1].ToString();
    }

    public void OnClickRecord() 
    {
        if (m_objInterface == null)
        {
            return;
        }
        m_objInterface.GetComponent<Menu_HelpInterface>().ShowContent(this);
    }

    public void Select(bool sel)
    {
        TweenAlpha ta = TweenAlpha.Begin(m_objHighlight, 0.2f, sel ? 1 : 0);
        ta.method = UITweener.Method.EaseInOut;
        TweenPosition tp = TweenPosition.Begin(m_objButton, 0.2f, sel ? Vector3.zero : m_vecUnSelPos);
        tp.method = UITweener.Method.EaseInOut;
    }

}
