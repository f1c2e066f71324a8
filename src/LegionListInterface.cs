/*
 * Builds and drives the legion hall list. Panels come either from the cached list in UserData or
 * from a search reply, and each is placed under the grid of a freshly instantiated list prefab.
 * Every LegionPanel reports its click back through SetLegion, which keeps the single highlighted
 * selection that Apply acts on. Paging moves the shared page counter in LegionsOp and asks
 * UserData for the list again, while search and apply go straight to the server. Init must run
 * first, because Clear calls GetComponent on the tab control it stores.
 */
using UnityEngine;

//在线军团大厅的控件
public class LegionListInterface : MonoBehaviour
{
    public GameObject m_objLegionPanelPrefab;
    public GameObject m_objPageLabel;
    public GameObject m_objCreatelegionPrefab;
    public GameObject m_objLegionListPrefab;
    public GameObject m_objListAnchor;
    /// <summary>
    /// Instance of the list prefab, replaced on every rebuild. Its first child carries the clip
    /// panel and draggable panel, and that child's first child is the grid the legion panels are
    /// parented to.
    /// </summary>
    private GameObject m_objLegionList;
    public GameObject m_objButtonApply;
    public GameObject m_objButtonCreate;
    public GameObject m_objInputLabel;
    public GameObject m_objSearchUI;

    private GameObject m_objControlTab;
    private UIGrid m_objUIGrid;
    /// <summary>
    /// Total legion count from the cached data, used only for paging; it can differ from the number
    /// of panels shown.
    /// </summary>
    private int m_n32LegionCnt;
    /// <summary>
    /// Page count derived from m_n32LegionCnt, never below 1.
    /// </summary>
    private int m_n32MaxPage;
    /// <summary>
    /// Panels of the current build, one per received entry; a panel destroyed by DeleteLegion keeps
    /// its slot.
    /// </summary>
    private GameObject[] m_objLegions;
    /// <summary>
    /// The one highlighted panel, set by SetLegion.
    /// </summary>
    private GameObject m_objSelectLegion;
    /// <summary>
    /// Called by a LegionPanel that has just highlighted itself. Clicking the panel that is already
    /// selected changes nothing; otherwise the previous panel's highlight is cleared before the new
    /// panel is stored.
    /// </summary>
    public void SetLegion(GameObject obj)
    {
        if (m_objSelectLegion == obj)
        {
            return;
        }
        if (m_objSelectLegion != null)
        {
            m_objSelectLegion.GetComponent<LegionPanel>().Cancel();
        }
        m_objSelectLegion = obj;
    }

    /// <summary>
    /// The tab control is stored before building, since Clear needs it and loading overlays and
    /// back navigation use it.
    /// </summary>
    public void Init(GameObject objTab)
    {
        m_objControlTab = objTab;
        CreateLegionPanel();
    }

    private void CreateLegionPanel()
    {
        Clear();
        // Count is the total across all pages and is parsed from its string form, so a non-numeric
        // value makes int.Parse throw.
        m_n32LegionCnt = int.Parse(UserData.Instance.Legions.m_pobjData["Count"].ToString());
        if (m_n32LegionCnt > 0)
        {
            // Ten per page, rounded up: 25 legions give 2 + 1 = 3 pages, and 20 give exactly 2. A
            // zero or negative count falls back to one page.
            m_n32MaxPage = (m_n32LegionCnt / 10) + (m_n32LegionCnt % 10 == 0 ? 0 : 1);
        }
        else
        {
            m_n32MaxPage = 1;
        }
        // Panels are made for the entries actually received in LegionInfos, not for Count.
        m_objLegions = new GameObject[UserData.Instance.Legions.m_pobjData["LegionInfos"].Count];
        for (int i = 0; i < m_objLegions.Length; i++)
        {
            m_objLegions[i] = GameObject.Instantiate(m_objLegionPanelPrefab);
            m_objLegions[i].name = "LegionPanel" + i.ToString();
            // Parenting to the grid object inside the new list lets UIGrid.Reposition below
            // arrange the panels.
            m_objLegions[i].transform.parent = m_objLegionList.transform.GetChild(0).transform.GetChild(0).transform;
            m_objLegions[i].transform.localScale = Vector3.one;
            m_objLegions[i].transform.localPosition = new Vector3(0, 0, -1);
            // Each panel gets its index, this object so it can call SetLegion, and its own JSON
            // entry.
            m_objLegions[i].GetComponent<LegionPanel>().Init(i, this.gameObject, UserData.Instance.Legions.m_pobjData["LegionInfos"][i]);

        }
        m_objUIGrid = m_objLegionList.transform.GetChild(0).transform.GetChild(0).GetComponent<UIGrid>();
        m_objUIGrid.Reposition();
        // Shows current page over page count, for example 2/3.
        m_objPageLabel.GetComponent<UILabel>().text = Singleton<LegionsOp>.Instance.m_n32CurListPage.ToString() + "/" + m_n32MaxPage.ToString();
        // The draggable panel's scroll reset is deferred to the next tick through
        // GameClient.NextTick instead of running here.
        GameClient.Instance.NextTick(this.RefreshLegionList);
    }

    /// <summary>
    /// Public entry to the same deferred scroll reset that the builders use.
    /// </summary>
    public void ResetPosition()
    {
        GameClient.Instance.NextTick(this.RefreshLegionList);
    }

    private void RefreshLegionList()
    {
        m_objLegionList.transform.GetChild(0).GetComponent<UIDraggablePanel>().ResetPosition();
    }

    /// <summary>
    /// Cancels the current highlight, then replaces the list object, and with it every panel, by a
    /// new empty instance under the anchor.
    /// </summary>
    private void Clear()
    {
        LegionTabControl objControlTab = m_objControlTab.GetComponent<LegionTabControl>();
        if (m_objSelectLegion != null)
        {
            m_objSelectLegion.GetComponent<LegionPanel>().Cancel();
        }

        if(m_objLegionList != null)
        {
            Destroy(m_objLegionList);
        }
        
        m_objLegionList = GameObject.Instantiate(m_objLegionListPrefab);
        m_objLegionList.transform.parent = this.m_objListAnchor.transform;
        m_objLegionList.transform.localScale = Vector3.one;
        // Placement follows the search bar. With the bar shown the list sits at y -30 with clip
        // height 395; with it hidden, y 0 and clip height 460. OnClickShowSearchUI and OnClickBack
        // apply the same pairs.
        if (m_objSearchUI.activeSelf == true)
        {
            m_objLegionList.transform.localPosition = new Vector3(0, -30, -1);
            UIPanel clipPanel = m_objLegionList.transform.GetChild(0).GetComponent<UIPanel>();
            // Only the fourth clipRange component, the clip height, changes; centre and width are
            // kept.
            clipPanel.clipRange = new Vector4(clipPanel.clipRange.x, clipPanel.clipRange.y, clipPanel.clipRange.z, 395);

        }
        else
        {
            m_objLegionList.transform.localPosition = new Vector3(0, 0, -1);
            UIPanel clipPanel = m_objLegionList.transform.GetChild(0).GetComponent<UIPanel>();
            clipPanel.clipRange = new Vector4(clipPanel.clipRange.x, clipPanel.clipRange.y, clipPanel.clipRange.z, 460);
        }
    }

    //请求军团列表
    private void OnClickLeft()
    {
        LegionTabControl objTabControl = m_objControlTab.GetComponent<LegionTabControl>();
        // Page 1 is the floor: a tip is shown and no request is made.
        if (Singleton<LegionsOp>.Instance.m_n32CurListPage == 1)//当前已经是第一页了
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                    {
                        layer.GetComponent<AlphaBox>().Init("FirstPageTip", "dialog_sclose");
                    });
            return;
        }
        //请求军团总列表
        Singleton<LegionsOp>.Instance.m_n32CurListPage--;
        // The loading overlay is started on the tab control before the list is requested through
        // UserData.
        UISystem.Instance.StartLoading(m_objControlTab);
        UserData.Instance.RequestLegionList();
    }

    private void OnClickRight()
    {
        // With no legions there is only one page, so the click is ignored without a tip.
        if (m_n32LegionCnt < 1)
        {
            return;
        }
        LegionTabControl objTabControl = m_objControlTab.GetComponent<LegionTabControl>();
        // On the last page, for example page 3 of 3, a tip is shown instead of advancing.
        if (m_n32MaxPage == Singleton<LegionsOp>.Instance.m_n32CurListPage)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("LastPageTip", "dialog_sclose");
                });
            return;
        }
        // The shared counter moves before the request, so page 2 of 3 becomes 3 first.
        Singleton<LegionsOp>.Instance.m_n32CurListPage++;
        UISystem.Instance.StartLoading(m_objControlTab);
        UserData.Instance.RequestLegionList();
    }

    private void OnClickCreateLegion()
    {
        //玩家等级达不到创建军团的要求
        if (UserData.Instance.Info.Level < Singleton<LegionSetting>.Instance.create_level_limit())
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    var alphaBox = layer.GetComponent<AlphaBox>();
                    // The tip is formatted with two values from LegionSetting: first the level
                    // limit, then the gem limit.
                    var format = new string[] { Singleton<LegionSetting>.Instance.create_level_limit().ToString(), Singleton<LegionSetting>.Instance.Gem_Limit().ToString() };
                    alphaBox.Init("CreateLegionLvLimit", "dialog_sclose");
                    alphaBox.setFormatInfo(format);
                });
            return;
        }

        // Once the level check passes, the create dialog is spawned as a child of this object at z
        // -50 and given the tab control.
        GameObject obj = GameObject.Instantiate(m_objCreatelegionPrefab);
        obj.transform.parent = this.gameObject.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(0, 0, -50);
        obj.GetComponent<CreateLegion>().Init(m_objControlTab);
    }

    private void OnClickApply()
    {
        // Nothing happens until a legion is selected. Unity's object truth test also treats a
        // panel destroyed by a rebuild as no selection.
        if (m_objSelectLegion)
        {
            //玩家等级达不到加入军团的要求
            if (UserData.Instance.Info.Level < Singleton<LegionSetting>.Instance.join_legion_level())
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                       (UIMessageBox layer) =>
                       {
                           var alphaBox = layer.GetComponent<AlphaBox>();
                           // The tip is formatted with the join level limit.
                           var format = new string[] { Singleton<LegionSetting>.Instance.join_legion_level().ToString() };
                           alphaBox.Init("JoinLegionLvLimit", "dialog_sclose");
                           alphaBox.setFormatInfo(format);
                       });
                return;
            }

            LegionPanel legion = m_objSelectLegion.GetComponent<LegionPanel>();
            WWWForm form = new WWWForm();
            // Only the selected panel's LegionId is sent, and the reply goes to OnAckApply.
            form.AddField("LegionId", legion.GetLegionId());
            GameServer.Instance.Request("legion.php?do=Apply", form, this.OnAckApply);
            UISystem.Instance.StartLoading(m_objControlTab);
        }
    }

    private void OnAckApply(GameServer.Response res)
    {
        // The loading overlay closes before the result is checked, so it also ends on failure.
        // Failures show nothing here; success shows the applySuccess tip.
        UISystem.Instance.OnLoadOK(m_objControlTab);
        if (res.NetError || !res.Success)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                 (UIMessageBox layer) =>
                 {
                     layer.GetComponent<AlphaBox>().Init("applySuccess", "dialog_sclose");
                 });
    }

    //返回上层
    private void OnClickBack()
    {
        // With the search bar open, Back closes it, restores the full-height layout, returns to
        // page 1 and requests the full list again, instead of leaving the screen.
        if (m_objSearchUI.activeSelf == true)
        {
            m_objSearchUI.SetActive(false);
            m_objLegionList.transform.localPosition = new Vector3(0, 0, -1);
            UIPanel clipPanel = m_objLegionList.transform.GetChild(0).GetComponent<UIPanel>();
            clipPanel.clipRange = new Vector4(clipPanel.clipRange.x, clipPanel.clipRange.y, clipPanel.clipRange.z, 460);
            m_objLegionList.transform.GetChild(0).GetComponent<UIDraggablePanel>().ResetPosition();
            Singleton<LegionsOp>.Instance.m_n32CurListPage = 1;
            UISystem.Instance.StartLoading(m_objControlTab);
            UserData.Instance.RequestLegionList();
            return;
        }
        // Otherwise navigation goes back from the tab control.
        UISystem.Instance.Backward(m_objControlTab, null);
    }

    private void OnClickShowSearchUI()
    {
        // A second press while the bar is already open runs the search.
        if (m_objSearchUI.activeSelf == true)
        {
            OnClickSearch();
            return;
        }
        // Opening the bar shifts the current list down and shortens its clip to match Clear's
        // search layout, then resets the scroll.
        m_objSearchUI.SetActive(true);
        m_objLegionList.transform.localPosition = new Vector3(0, -30, -1);
        UIPanel clipPanel = m_objLegionList.transform.GetChild(0).GetComponent<UIPanel>();
        clipPanel.clipRange = new Vector4(clipPanel.clipRange.x, clipPanel.clipRange.y, clipPanel.clipRange.z, 395);
        m_objLegionList.transform.GetChild(0).GetComponent<UIDraggablePanel>().ResetPosition();
    }

    private void OnClickSearch()
    {
        UILabel label = m_objInputLabel.GetComponent<UILabel>();
        // An empty input shows a tip and sends nothing.
        if (label.text == "")
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                    {
                        layer.GetComponent<AlphaBox>().Init("SearchLegionTip", "dialog_sclose");
                    });
            return;   
        }
        WWWForm form = new WWWForm();
        // The label text is sent as KeyWord, and the reply goes to OnAckSearch.
        form.AddField("KeyWord", label.text);
        GameServer.Instance.Request("legion.php?do=Search", form, this.OnAckSearch);
        UISystem.Instance.StartLoading(m_objControlTab);
    }

    private void OnAckSearch(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(m_objControlTab);
        if (res.NetError || !res.Success)
        {
            return;
        }

        // An empty result keeps the current list on screen and only shows a tip.
        if (res.Data["LegionInfos"].Count == 0)
        {
            //未找到相关的军团
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("NoLegionFound", "dialog_sclose");
                });
            return;
        }

        // Results replace the list the same way CreateLegionPanel does, but the page label,
        // m_n32LegionCnt and m_n32MaxPage stay as they were.
        Clear();

        m_objLegions = new GameObject[res.Data["LegionInfos"].Count];
        for (int i = 0; i < m_objLegions.Length; i++)
        {
            m_objLegions[i] = GameObject.Instantiate(m_objLegionPanelPrefab);
            m_objLegions[i].name = "LegionPanel" + i.ToString();
            m_objLegions[i].transform.parent = m_objLegionList.transform.GetChild(0).transform.GetChild(0).transform;
            m_objLegions[i].transform.localScale = Vector3.one;
            m_objLegions[i].transform.localPosition = new Vector3(0, 0, -1);
            m_objLegions[i].GetComponent<LegionPanel>().Init(i, this.gameObject, res.Data["LegionInfos"][i]);

        }
        m_objUIGrid = m_objLegionList.transform.GetChild(0).transform.GetChild(0).GetComponent<UIGrid>();
        m_objUIGrid.Reposition();
        GameClient.Instance.NextTick(this.RefreshLegionList);

    }

    /// <summary>
    /// Hides both the apply and create buttons; ActiveButton shows them again.
    /// </summary>
    public void HideButton()
    {
        m_objButtonApply.SetActive(false);
        m_objButtonCreate.SetActive(false);
    }

    public void ActiveButton()
    {
        m_objButtonApply.SetActive(true);
        m_objButtonCreate.SetActive(true);
    }

    /// <summary>
    /// Destroys the first panel whose LegionId matches. Its array slot keeps the destroyed object,
    /// which Unity later compares equal to null, so the check below skips it on later calls. An
    /// unknown id, or a list that was never built, does nothing.
    /// </summary>
    public void DeleteLegion(string strlegionId)
    {
        if (m_objLegions == null)
        {
            return;
        }
        int index = -1;
        for (int i = 0; i < m_objLegions.Length; i++)
        {
            if (m_objLegions[i] != null && m_objLegions[i].GetComponent<LegionPanel>().GetLegionId() == strlegionId)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            Destroy(m_objLegions[index]);
        }
    }
}
