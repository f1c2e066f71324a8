/*
 * A window with five tabs (list, members, my legion, tech and applications). Buttons and panels
 * are matched by their position in two arrays, and one of each is active at a time. OnLoad hides
 * the panels, highlights the list button and requests the user's legion; OnGetUserLegion answers a
 * legion reply by requesting the legion list, and OnGetLegionList sets up the panels and picks a
 * tab when none is active. m_objActiveButton records the current tab: each tab handler returns
 * early if its tab is already active, and actButton(null) lets the next list reply choose a tab
 * again. Tabs other than the list fall back to OnList when the player has no legion.
 */
using UnityEngine;

public class LegionTabControl : UIWindow {

    public GameObject m_objLegionListButton;
    public GameObject m_objLegionMemberButton;
    public GameObject m_objMyLegionButton;
    public GameObject m_objTechButton;
    public GameObject m_objApplyButton;

    /// <summary>
    /// Set by SetDirty from outside; the next tab switch requests fresh legion data and clears it.
    /// </summary>
    bool m_bDirty = false;

    public GameObject m_objLegionListInterface;
    public GameObject m_objLegionMemberInterface;
    public GameObject m_objLegionMyLegionInterface;
    public GameObject m_objLegionTechInterface;
    public GameObject m_objLegionApplyInterface;

    private GameObject m_objActiveButton;

    string m_strOperator = "new";

    /// <summary>
    /// 设置变动，有变动时切换界面，操作，重新刷界面
    /// </summary>
    public void SetDirty()
    {
        m_bDirty = true;
    }
    /// <summary>
    /// 获取变动状态
    /// </summary>
    public bool GetDirty()
    {
        return m_bDirty;
    }


    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        op.resetSprite = false;

        InitAllInterface();
        // Only the highlight is set here; m_objActiveButton stays null, so the first OnList or
        // OnMyLegion is not skipped by its early return.
        updateBtnStatus(m_objLegionListButton, true);

        UserData.Instance.RequestLegion();
    }

    void InitAllInterface()
    {
        m_objLegionListInterface.SetActive(false);
        m_objLegionMemberInterface.SetActive(false);
        m_objLegionMyLegionInterface.SetActive(false);
        m_objLegionTechInterface.SetActive(false);
        m_objLegionApplyInterface.SetActive(false);
    }

    void openInterface(GameObject m_interface)
    {
        GameObject[] objs = new GameObject[]{
            m_objLegionListInterface,
            m_objLegionMemberInterface,
            m_objLegionMyLegionInterface,
            m_objLegionTechInterface,
            m_objLegionApplyInterface
        };
        foreach (GameObject obj in objs)
        {
            // Panels are compared by reference, so passing null hides all five.
            obj.SetActive(m_interface == obj);
        }
    }

    void updateBtnStatus(GameObject btn, bool bl)
    {
        GameObject[] objs = new GameObject[]{
            m_objLegionListButton,
            m_objLegionMemberButton,
            m_objMyLegionButton,
            m_objTechButton,
            m_objApplyButton
        };
        foreach (GameObject obj in objs)
        {
            selectedBtn(obj, obj == btn);
        }
    }

    void selectedBtn(GameObject btn, bool bl)
    {
        // Each button needs children named bg, bg_selected and text. A selected button shows
        // bg_selected, hides bg and moves all three to y -3; an unselected button resets them to y
        // 0.
        Transform bg_orgin = btn.transform.Find("bg");
        Transform bg = btn.transform.Find("bg_selected");
        Transform text = btn.transform.Find("text");
        bg_orgin.gameObject.SetActive(!bl);
        bg.gameObject.SetActive(bl);
        Vector3 pos = bg_orgin.transform.localPosition;
        pos.y = bl ? -3 : 0;
        bg_orgin.transform.localPosition = pos;

        pos = bg.transform.localPosition;
        pos.y = bl ? -3 : 0;
        bg.transform.localPosition = pos;

        pos = text.transform.localPosition;
        pos.y = bl ? -3 : 0;
        text.transform.localPosition = pos;
    }

    void OnGetUserLegion(GameServer.Response res)
    {
        if (res.NetError == true || res.Success == false)
        {
            // The loading started in OnLoad has to be closed here, because the window leaves
            // before OnGetLegionList runs.
            UISystem.Instance.OnLoadOK(this.gameObject);
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        UserData.Instance.RequestLegionList();
    }

    void OnGetLegionList(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (res.NetError == true || res.Success == false)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        // The list panel is set up on every reply; the my-legion and tech panels only when
        // MyLegion has entries.
        m_objLegionListInterface.GetComponent<LegionListInterface>().Init(this.gameObject);

        if (res.Data["MyLegion"].Count != 0)
        {
            m_objLegionMyLegionInterface.GetComponent<MyLegionInterface>().Init(this.gameObject);

            m_objLegionTechInterface.GetComponent<LegionTechnologyInterface>().InitLegionInfoShow(this.gameObject);

        }

        
            // A tab is chosen automatically only when none is active, such as after OnLoad or
            // after actButton(null) in the create, enter or chat paths; a refresh while a tab is
            // open keeps that tab.
            if (m_objActiveButton == null)
            {
                if (res.Data["MyLegion"].Count != 0)
                {
                    OnMyLegion();
                }
                else
                {
                    OnList();
                }
            }
    }
    /// <summary>
    /// 聊天界面中拒绝了军团聊天
    /// </summary>
    void Chat_RejectLegion()
    {
        // Empty MyLegion and MyInfo objects mark the player as no longer in a legion; clearing the
        // active tab keeps OnList from returning early.
        UserData.Instance.Legions.m_pobjData["MyLegion"] = LitJson.JsonMapper.ToObject("{}");
        UserData.Instance.Legions.m_pobjData["MyInfo"] = LitJson.JsonMapper.ToObject("{}");

        actButton(null);
        OnList();
    }

    /// <summary>
    /// 进入军团
    /// </summary>
    void Chat_EnterLegion()
    {
        UISystem.Instance.StartLoading(this.gameObject);
        UserData.Instance.RequestLegionList();

        // With no active tab, the coming list reply picks My Legion or List according to MyLegion.
        actButton(null);
    }


    void actButton(GameObject button)
    {
        // Passing null clears the record but leaves the current highlight as it is.
        m_objActiveButton = button;

        if (button == null)
            return;

        updateBtnStatus(button, true);
    }

   // List
    void OnList()
    {
        if (m_objActiveButton == m_objLegionListButton)
            return;

        if (m_bDirty)//还没请求后台数据
        {
            // The panel still opens straight away with the current data, while the fresh request
            // runs behind the loading indicator.
            UserData.Instance.RequestLegion();
            UISystem.Instance.StartLoading(this.gameObject);
            m_bDirty = false;
        }

        openInterface(m_objLegionListInterface);

        LegionListInterface temp = m_objLegionListInterface.GetComponent<LegionListInterface>();

        // With no legion, the other four tab buttons are hidden and the list panel shows its own
        // buttons; inside a legion it is the other way round.
        if (UserData.Instance.Legion == null || UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            m_objLegionMemberButton.SetActive(false);
            m_objMyLegionButton.SetActive(false);
            m_objTechButton.SetActive(false);
            m_objApplyButton.SetActive(false);
            temp.ActiveButton();
        }
        else
        {
            m_objLegionMemberButton.SetActive(true);
            m_objMyLegionButton.SetActive(true);
            m_objTechButton.SetActive(true);
            m_objApplyButton.SetActive(true);
            temp.HideButton();
        }

        actButton(m_objLegionListButton);

        temp.ResetPosition();
    }

    //my legion
    void OnMyLegion()
    {
        // A missing Legion and a LegionId of "0" both count as having no legion, which sends the
        // player to the list.
        if (UserData.Instance.Legion == null)
        {
            OnList();
            return;
        }

        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }

        if (m_objActiveButton == m_objMyLegionButton)
            return;

        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.StartLoading(this.gameObject);
            m_bDirty = false;
        }

        actButton(m_objMyLegionButton);
        openInterface(m_objLegionMyLegionInterface);
    }

    //member
    void OnMember()
    {
        if (UserData.Instance.Legion == null)
        {
            OnList();
            return;
        }

        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }
        if (m_objActiveButton == m_objLegionMemberButton)
            return;
        
        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.StartLoading(this.gameObject);
            m_bDirty = false;
        }

        // The member panel is set up again each time its tab opens, unlike my legion and tech,
        // which are set up on the list reply.
        m_objLegionMemberInterface.GetComponent<LegionMemberInterface>().Init(this.gameObject);

        actButton(m_objLegionMemberButton);
        openInterface(m_objLegionMemberInterface);
    }

    //tech 科技
    void OnTech()
    {
        if (UserData.Instance.Legion == null)
        {
            OnList();
            return;
        }

        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }
        if (m_objActiveButton == m_objTechButton)
            return;

        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.StartLoading(this.gameObject);
            m_bDirty = false;
        }

        m_objLegionTechInterface.GetComponent<LegionTechnologyInterface>().InitLegionTech();

        actButton(m_objTechButton);

        openInterface(m_objLegionTechInterface);
    }

    //apply
    void OnApply()
    {
        if (UserData.Instance.Legion == null)
        {
            OnList();
            return;
        }

        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }
        if (m_objActiveButton == m_objApplyButton)
            return;
        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.StartLoading(this.gameObject);
            m_bDirty = false;
        }

        // The apply panel's Init sends its own ApplyList request each time this tab opens.
        m_objLegionApplyInterface.GetComponent<LegionApplyInterface>().Init(this.gameObject);

        actButton(m_objApplyButton);

        openInterface(m_objLegionApplyInterface);

    }

    /// <summary>
    /// 退出军团
    /// </summary>
    public void ExitLegion()
    {
        if (UserData.Instance.Legion != null)
        {
            // LegionId is reset to 0, so the later checks that compare it with "0" treat the
            // player as having no legion.
            UserData.Instance.Legion.m_pobjData["LegionId"] = 0;
            UserData.Instance.Legion.m_pobjData["LegionName"] = "";
            UserData.Instance.Legion.m_pobjData["StrengExpAdd"] = 0;
            UserData.Instance.Legion.m_pobjData["Duty"] = 0;
        }
        else
        {
            DebugLog.Log("UserData.Instance.Legion == null");
            // Going back here ends the method.
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        UserData.Instance.Legions.m_pobjData["MyLegion"] = LitJson.JsonMapper.ToObject("{}");
        UserData.Instance.Legions.m_pobjData["MyInfo"] = LitJson.JsonMapper.ToObject("{}");
        OnList();
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
        {
            AlphaBox scriptBox = layer.GetComponent<AlphaBox>();
            scriptBox.Init("ExitLegionDone", "dialog_sclose");
        });
    }

    /// <summary>
    /// 成功创建军团
    /// </summary>
    public void CreateLegionSucess()
    {
        // The active tab is cleared together with the legion request, so when OnGetLegionList runs
        // it can pick My Legion for the new legion.
        UISystem.Instance.StartLoading(this.gameObject);
        UserData.Instance.RequestLegion();
        actButton(null);
    }

    /// <summary>
    /// 删除军团
    /// </summary>
    public void DeleteLegion(string strLegionId)
    {
        m_objLegionListInterface.GetComponent<LegionListInterface>().DeleteLegion(strLegionId);
    }

    /// <summary>
    /// 聊天时用
    /// </summary>
    public void ChangeTab()
    {
        // Unlike the tab handlers, this reads Legion without a null check, so Legion must already
        // be set when it is called.
        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }
        OnMyLegion();
    }


   
}
