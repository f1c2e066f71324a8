/*
 * Drives a tabbed activity window with four content panels: each click handler activates exactly
 * one panel, records the chosen tab's parent object name in SelectedName, then calls
 * UpdateInterface to restyle the tab buttons. Tabs are identified by the name of each
 * UIButtonMessage's parent, and their TopSelectedButton gets a selected flag plus a red-dot flag.
 * The Button_ExchangeReward dot comes from UserActivity.hasNote, and the Button_RechargeRebate dot
 * comes from m_payNotice, which ExchangeRewardBtn derives from UserActivity's pay-welfare JSON.
 * Update re-applies those two dots every frame, and OnLoad starts a half-second server clock.
 */
using System;
using UnityEngine;
using LitJson;

public class ActiveInterface : UIWindow {

    public enum InterfaceType
    {
        ExchangeReward = 0,
        RechargeRebate = 1,
        ConsumptiveCourtesy = 2,
        Announcement = 3,
    }
    //公共UI
    public UILabel SeverTime;
    /// <summary>
    /// Tab buttons are matched by the name of each element's parent GameObject, so renaming a
    /// parent in the scene breaks both selection styling and red-dot styling.
    /// </summary>
    public UIButtonMessage[] m_buttons;
    public GameObject CenterContent;
    public GameObject RechargeAndRebate;
    public GameObject ConsumptiveCourtesy;
    public GameObject Announcement;

    //入口是否有有提示红点
    private bool m_awardNotice;
    /// <summary>
    /// Set by ExchangeRewardBtn, which ORs each entry's result into the current value, so no shown
    /// code sets it back to false.
    /// </summary>
    private bool m_payNotice;
    /// <summary>
    /// Holds the parent name of the selected tab, which Update and UpdateInterface compare against
    /// each button's parent name.
    /// </summary>
    string SelectedName = "";
    /// <summary>
    /// These tabs never show a red dot: UpdateInterface styles them with the notice flag forced to
    /// false.
    /// </summary>
    string[] m_btns = new string[] { "Button_ConsumptiveCourtesy", "Button_Announcement" };

    private void ShowTime()
    {
        DateTime dt = UserData.Instance.Now;
        // Zero-pads every part except the year, e.g. month 3, hour 9 and second 7 become 03, 09
        // and 07, with two spaces between date and time.
        SeverTime.text = dt.Year.ToString() + "/" + dt.Month.ToString("00") + "/" + dt.Day.ToString("00") + "  " + dt.Hour.ToString("00") + ":" + dt.Minute.ToString("00") + ":" + dt.Second.ToString("00");
    }

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The direct call fills the label at once; InvokeRepeating looks the method up by name and
        // refreshes every 0.5 s, so renaming ShowTime stops the clock.
        ShowTime();
        InvokeRepeating("ShowTime", 0, 0.5f);

        CenterContent.SetActive(false);
        RechargeAndRebate.SetActive(false);
        ConsumptiveCourtesy.SetActive(false);
        // The Announcement tab is the default when the window opens.
        Announcement.SetActive(true);
        SelectedName = "Button_Announcement";
        UpdateInterface();
    }

    void Update()
    {
        base.Update();
        // Runs every frame so changes to hasNote or m_payNotice show without a tab click; only the
        // two red-dot tabs are touched here.
        for (int i = 0; i < m_buttons.Length; i++)
        {
            if (m_buttons[i].transform.parent.name.Equals("Button_ExchangeReward"))
            {
                if (SelectedName.Equals("Button_ExchangeReward"))
                    m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(true, UserActivity.Instance.hasNote);
                else
                    m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(false, UserActivity.Instance.hasNote);
            }
            if (m_buttons[i].transform.parent.name.Equals("Button_RechargeRebate"))
            {
                if (SelectedName.Equals("Button_RechargeRebate"))
                    m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(true, m_payNotice);
                else
                    m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(false, m_payNotice);
            }
        }
    }

    /// <summary>
    /// Recomputes m_payNotice first, then walks every tab: the tab whose parent name equals
    /// SelectedName gets selected=true, and all others get false. The matched tab is first styled
    /// without a dot and then restyled with its notice flag if it is a red-dot tab; because
    /// SelectedName already matched, the inner else branches are not reached.
    /// </summary>
    public void UpdateInterface()
    {
        ExchangeRewardBtn();
        bool isSelected = false;
        for (int i = 0; i < m_buttons.Length; i++)
        {
            if (m_buttons[i].transform.parent.name.Equals(SelectedName))
            {
                isSelected = true;
                m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(isSelected, false);
                if (m_buttons[i].transform.parent.name.Equals("Button_ExchangeReward"))
                {
                    if (SelectedName.Equals("Button_ExchangeReward"))
                        m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(isSelected, UserActivity.Instance.hasNote);
                    else
                        m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(false, UserActivity.Instance.hasNote);
                }
                if (m_buttons[i].transform.parent.name.Equals("Button_RechargeRebate"))
                {
                    if (SelectedName.Equals("Button_RechargeRebate"))
                        m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(isSelected, m_payNotice);
                    else
                        m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(false, m_payNotice);
                }
            }
			else
            {
                isSelected = false;
                if (m_buttons[i].transform.parent.name.Equals("Button_ExchangeReward"))
                    m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(isSelected, UserActivity.Instance.hasNote);
                if (m_buttons[i].transform.parent.name.Equals("Button_RechargeRebate"))
                    m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(isSelected, m_payNotice);
            }


            // Runs after the selection branch, so for the tabs in m_btns this call is the last one
            // and forces the dot off.
            for (int j = 0; j < m_btns.Length; j++)
            {
                if (m_buttons[i].transform.parent.name.Equals(m_btns[j]))
                {
                    m_buttons[i].transform.parent.GetComponent<TopSelectedButton>().ChangeButtonsSprite(isSelected, false);
                }
            }

        }
    }

    /// <summary>
    /// Reads pay-welfare entries keyed by string indices "0", "1", … up to Count-2 and sets
    /// m_payNotice when any Get equals "1"; e.g. with Count 4, keys "0" to "2" are read. A null
    /// payWelfare changes nothing.
    /// </summary>
    void ExchangeRewardBtn()
    {
        JsonData payWelfare = UserActivity.Instance.m_payWelfare;
        if (payWelfare != null)
        {
            for (int i = 0; i < payWelfare.Count - 1; i++)
            {
                m_payNotice = payWelfare[i.ToString()]["Get"].ToString().Equals("1") || m_payNotice;
            }
        }
    }

    /// <summary>
    /// Each tab handler keeps the same order: set the panels' active states, let the shown panel's
    /// component enter, record SelectedName, then restyle the tabs.
    /// </summary>
    public void OnExchangeBtnClick()
    {
        CenterContent.SetActive(true);
        RechargeAndRebate.SetActive(false);
        ConsumptiveCourtesy.SetActive(false);
        Announcement.SetActive(false);
        CenterContent.GetComponent<AwardContent>().OnRewardInit();
        SelectedName = "Button_ExchangeReward";
        UpdateInterface();
    }

    public void OnRebateBtnClick()
    {
        CenterContent.SetActive(false);
        RechargeAndRebate.SetActive(true);
        ConsumptiveCourtesy.SetActive(false);
        Announcement.SetActive(false);
        RechargeAndRebate.GetComponent<RechargeRebate>().Enter();
        SelectedName = "Button_RechargeRebate";
        UpdateInterface();
    }
    public void OnConsumptiveBtnClick()
    {
        CenterContent.SetActive(false);
        RechargeAndRebate.SetActive(false);
        ConsumptiveCourtesy.SetActive(true);
        Announcement.SetActive(false);
        ConsumptiveCourtesy.GetComponent<ConsumptiveCourtesy>().Enter();
        SelectedName = "Button_ConsumptiveCourtesy";
        UpdateInterface();
    }
    /// <summary>
    /// Unlike the other handlers, this one calls nothing on the panel's component; Init with
    /// InterfaceType.Announcement does that.
    /// </summary>
    public void OnAnnouncementBtnClick()
    {
        CenterContent.SetActive(false);
        RechargeAndRebate.SetActive(false);
        ConsumptiveCourtesy.SetActive(false);
        Announcement.SetActive(true);
        SelectedName = "Button_Announcement";
        UpdateInterface();
    }

    /// <summary>
    /// Lets a caller prepare content for a type without switching tabs; RechargeRebate and
    /// ConsumptiveCourtesy do nothing here, since their setup happens in the click handlers.
    /// </summary>
    public void Init(InterfaceType type)
    {
        switch (type)
        {
            case InterfaceType.ExchangeReward:
                CenterContent.GetComponent<AwardContent>().OnRewardInit();
                break;
            case InterfaceType.Announcement:
                Announcement.GetComponent<AnnouncementInterface>()._Enter();
                break;
            case InterfaceType.RechargeRebate:
            case InterfaceType.ConsumptiveCourtesy:
                break;
        }
    }

    public void OnClose()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Asks UserActivity to refresh and, in its callback, rebuilds the exchange view of
    /// AwardContent.
    /// </summary>
    void Refalsh()
    {
        UserActivity.Instance.OnReflash(() =>
        {
            CenterContent.GetComponent<AwardContent>().ReflashExchangeInterface();
        });
    }

    /// <summary>
    /// Redraws AwardContent without a UserActivity refresh.
    /// </summary>
    public void RefalshAwardContentInterface()
    {
        CenterContent.GetComponent<AwardContent>().RefalshInterface();
    }
}
