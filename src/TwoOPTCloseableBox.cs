/*
 * A box with a title, content, two captioned buttons and an optional close button. It is opened
 * through ShowBox, which creates the prefab and runs the private Init. Empty captions fall back to
 * the "cancel" and "agree" UI strings. Left reports 1, right 2 and close 0 to the stored callback,
 * and each then calls Cancel.
 */
using UnityEngine;

public class TwoOPTCloseableBox : UIMessageBox
{
    public UILabel m_labTitle;
    public UILabel m_labContent;
    public UILabel m_btnLeft;
    public UILabel m_btnRight;
    public GameObject m_btnClose;

    private System.Action<int> Callback;
    
    void Init(string _tiltle,string _content,string _btnLeft="",string _btnRight="",bool _hasClose = false,System.Action<int> _callback=null)
    {
        m_labTitle.text = _tiltle;
        m_labContent.text = _content;
        m_btnLeft.text = string.IsNullOrEmpty(_btnLeft)? LanguageSystem.Instance.IDTable.GetUIString("cancel"):_btnLeft;
        m_btnRight.text = string.IsNullOrEmpty(_btnRight) ? LanguageSystem.Instance.IDTable.GetUIString("agree") : _btnRight;
        // The close button is hidden unless _hasClose is true, so code 0 comes only when the
        // caller asks for that button.
        m_btnClose.SetActive(_hasClose);
        Callback = _callback;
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

    void OnClickClose()
    {
        if (Callback != null)
            Callback(0);
        Cancel();
    }

    public static void ShowBox(string _tiltle,string _content, string _btnLeft="",string _btnRight="", bool _hasClose = false, 
        System.Action<int> _callback=null)
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/TwoOPTCloseableBoxPrefab", box =>
        {
            box.gameObject.GetComponent<TwoOPTCloseableBox>().Init(_tiltle, _content, _btnLeft, _btnRight, _hasClose, _callback);
        });
    }
}
