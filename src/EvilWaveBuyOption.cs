/*
 * Dialog for choosing two optional purchases, with one tick for extending cards and one for
 * recruiting. ShowBox creates the box and calls Init, which fills the labels and stores the
 * callback; each tick click flips its icon and redraws the buttons. Left reports code 1 and right
 * reports code 2 to the callback, each with the tick state, and both close the box. On first use
 * both ticks are forced on and locked.
 */
using System;
using UnityEngine;
using LitJson;
using PathologicalGames;

public class EvilWaveBuyOption : UIMessageBox
{
    [SerializeField] GameObject extendCard_tick_icon;
    [SerializeField] GameObject recruit_tick_icon;

    public UILabel m_labExtendCardPropNum;
    public UILabel m_labAddCardPropNum;
    public UILabel m_labTitle;
    public UILabel m_labTips;

    public UILabel m_btnLeft;
    public UILabel m_btnRight;

    public GameObject m_pobjGuideTips;//首次新手引导买道具注释。
    /// <summary>
    /// Index 0 is shown when at least one tick is on, index 1 when none is.
    /// </summary>
    public GameObject[] m_pobjDifferentBtn;//1代表能购买的按钮 2代表不雇佣卡牌的按钮

    /// <summary>
    /// The tick icon's active state is the checkbox value itself; no separate field holds it.
    /// </summary>
    public bool ExtendCardChecked
    {
        get
        {
            return extendCard_tick_icon.activeSelf;
        }
        set
        {
            extendCard_tick_icon.SetActive(value);
        }
    }
    public bool RecruitChecked
    {
        get
        {
            return recruit_tick_icon.activeSelf;
        }
        set
        {
            recruit_tick_icon.SetActive(value);
        }
    }
    /// <summary>
    /// Encodes the ticks as a string: extend only gives "1", recruit only "2", both "3", neither
    /// "0".
    /// </summary>
    public string State
    {
        get
        {
            if (ExtendCardChecked && !RecruitChecked)
                return "1";
            if (!ExtendCardChecked && RecruitChecked)
                return "2";
            if (ExtendCardChecked && RecruitChecked)
                return "3";
            return "0";
        }
    }

    System.Action<int, string> Callback;
    bool isfirst;
    

    /// <summary>
    /// BtnShowState runs on entry and again after the first-time ticks are set, so the buttons
    /// shown match the ticks.
    /// </summary>
    void Init(bool _isfirst, string _propNum1, string _propNum2, string _tiltle, string _content,string _btnLeft = "",string _btnRight = "", System.Action<int, string> _callback = null)
    {
        BtnShowState();
        isfirst = _isfirst;
        m_labExtendCardPropNum.text = _propNum1;
        m_labAddCardPropNum.text = _propNum2;
        m_labTitle.text = _tiltle;
        m_labTips.text = _content;
        // These button labels replace whatever BtnShowState wrote at the start of Init; in the
        // first-time case BtnShowState runs again below and rewrites the right label.
        m_btnLeft.text = string.IsNullOrEmpty(_btnLeft) ? LanguageSystem.Instance.IDTable.GetUIString("cancel") : _btnLeft;
        m_btnRight.text = string.IsNullOrEmpty(_btnRight) ? LanguageSystem.Instance.IDTable.GetUIString("agree") : _btnRight;
        if(_isfirst)
        {
            extendCard_tick_icon.SetActive(true);
            recruit_tick_icon.SetActive(true);
            // Disabling the colliders found from each icon upward keeps the player from unticking
            // either option on first use.
            extendCard_tick_icon.GetComponentInParent<BoxCollider>().enabled = false;
            recruit_tick_icon.GetComponentInParent<BoxCollider>().enabled = false;
            BtnShowState();
        }
        Callback = _callback;
    }

    void BtnShowState()
    {
        if(ExtendCardChecked || RecruitChecked)
        {
            m_btnRight.text = LanguageSystem.Instance.IDTable.GetUIString("HD_confirm");
            m_pobjDifferentBtn[0].SetActive(true);
            m_pobjDifferentBtn[1].SetActive(false);
        }
        else
        {
            m_btnRight.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_DoWithout");
            m_pobjDifferentBtn[0].SetActive(false);
            m_pobjDifferentBtn[1].SetActive(true);
        }
        
    }

    void OnClickLeft()
    {
        Callback?.Invoke(1, State);
        Cancel();
    }

    void OnClickRight()
    {
        // On first use the callback always gets "3", both options, whatever the ticks show.
        if (isfirst)
            Callback?.Invoke(2, "3");
        else
            Callback?.Invoke(2, State);
        Cancel();
    }

    void OnClickExtendCard()
    {
        ExtendCardChecked = !ExtendCardChecked;
        BtnShowState();
    }

    void OnClickRecruit()
    {
        RecruitChecked = !RecruitChecked;
        BtnShowState();
    }

    public static void ShowBox(bool _isFirst, string _propNum1, string _propNum2, string _tiltle, string _content,string _btnLeft = "", string _btnRight = "", System.Action<int, string> _callback = null)
    {
        // Init runs only once the message box prefab has been created, inside its callback.
        UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveBuyOptionNew", (box) =>
        {
            box.GetComponent<EvilWaveBuyOption>().Init(_isFirst, _propNum1, _propNum2, _tiltle, _content, _btnLeft, _btnRight, _callback);
        });
    }
}
