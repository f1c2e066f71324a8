/*
 * A two-button confirmation for using a prop. It shows content text, a prop image that can be
 * hidden, and button captions that fall back to the "cancel" and "agree" UI strings when empty.
 * The left button reports 1 and the right button reports 2 to the callback stored by Init, then
 * the box calls Cancel. A check toggle stores a per-user "skipAnimation" preference in PlayerPrefs
 * as the text "True" or "False".
 */
using UnityEngine;

public class PropConsumeBox : UIMessageBox
{
    public UILabel m_labContent;
    public UILabel m_btnLeft;
    public UILabel m_btnRight;
    public UITexture m_texPropIcon;
    public UITexture m_texCashIcon;
    public GameObject m_checkBtn;

    private System.Action<int> Callback;
    public GameObject m_confirm;
    
    public void Init(string _content,string _imgId,bool _hasImg,string _btnLeft="",string _btnRight="", System.Action<int> _callback = null)
    {
        m_labContent.text = _content;
        Common.LoadPropImg(_imgId, m_texPropIcon);
        m_btnLeft.text = string.IsNullOrEmpty(_btnLeft) ? LanguageSystem.Instance.IDTable.GetUIString("cancel") : _btnLeft;
        m_btnRight.text = string.IsNullOrEmpty(_btnRight) ? LanguageSystem.Instance.IDTable.GetUIString("agree") : _btnRight;
        m_texPropIcon.gameObject.SetActive(_hasImg);
        
        if (gameObject.name == "PropConsumeBoxPrefab")
        {
            m_labContent.transform.localPosition = new Vector3(0, 60, -5);
        }

        Callback = _callback;

        // The check mark shows only when the stored preference equals "True", which is what
        // bool.ToString writes in OnClickChick.
        m_confirm.SetActive(PlayerPrefs.GetString("skipAnimation" + UserData.Instance.Info.UID) == "True");
    }

    void OnClickLeft()
    {
        if (Callback != null)
            Callback(1);
        Cancel();
    }

    void OnClickRight()
    {
        if (Callback != null)
            Callback(2);
        Cancel();
    }

    void OnClickChick() {
        m_confirm.SetActive(!m_confirm.activeSelf);
        PlayerPrefs.SetString("skipAnimation" + UserData.Instance.Info.UID, m_confirm.activeSelf.ToString());
    }
    public void setCheckBtndisplay (bool state) {
        m_checkBtn.SetActive(state);
    }
}
