/*
 * Confirmation dialog with left and right buttons and a tick box; the callback gets 0 for left, 1
 * for right without the tick and 2 for right with it, and each button then closes the box.
 */
using UnityEngine;
using LitJson;
using System;

public class PrayResult_Tips_MsgBox : UIMessageBox
{
    public UILabel m_labContent;
    public UILabel m_labTips;
    public UILabel m_btnLeft;
    public UILabel m_btnRight;
    public GameObject m_sprTick;
    private Action<int> Callback;
    /// <summary>
    /// The tick state lives only in the sprite's active flag.
    /// </summary>
    public bool Checked
    {
        get
        {
            return m_sprTick.activeSelf;
        }
        set
        {
            m_sprTick.SetActive(value);
        }
    }
    public void Init(string _content, string _tips, string _btnLeft = "", string _btnRight = "", Action<int> _callback = null)
    {
        Callback = _callback;
        m_labContent.text = _content;
        m_labTips.text = _tips;
        // Empty or null button texts fall back to the localized cancel and agree strings.
        m_btnLeft.text = String.IsNullOrEmpty(_btnLeft) ? LanguageSystem.Instance.IDTable.GetUIString("cancel") : _btnLeft;
        m_btnRight.text = String.IsNullOrEmpty(_btnRight) ? LanguageSystem.Instance.IDTable.GetUIString("agree") : _btnRight;
    }
    private void OnClickLeft()
    {
        if (Callback != null)
        {
            Callback(0);
        }
        Cancel();
    }
    private void OnClickRight()
    {
        if (Checked)
        {
            if (Callback != null)
            {
                Callback(2);
            }
        }
        else
        {
            if (Callback != null)
            {
                Callback(1);
            }
        }
        Cancel();
    }
    private void OnClickTick()
    {
        Checked = !Checked;
    }
    /// <summary>
    /// Closes without calling back, unlike the two buttons.
    /// </summary>
    private void OnClickCanCel()
    {
        Cancel();
    }
}
