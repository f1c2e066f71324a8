/*
 * Runs the ranking window. On load it asks the server for the list of ranking kinds and makes one
 * RankType tab for each, then selects the first tab. Selecting a tab shows that tab's text with an
 * underline and requests its rank range, using the method named in the tab data. The reply
 * rebuilds the rank list, with the first row as a three-player podium, and fills the panel with
 * the player's own rank. Each request starts the loading overlay and each reply callback ends it.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class RankMain : UIWindow
{
    
    public GameObject m_prefabType;
    public UIGrid m_gridType;

    public GameObject m_prefabList;
    public UIGrid m_gridList;
    public UIDraggablePanel m_drgpanelItems;

    public UILabel m_labRefreshTime;
    public UILabel m_labUnderLine;
    public UILabel m_labRank;
    public UILabel m_labMyRank;
    public UILabel m_labName;
    public UILabel m_labValue;

    public UITexture m_txtHeader;

    /// <summary>
    /// Raw tab entries from the default ranks request; each needs Name, Centent, StartRank, Amount
    /// and method.
    /// </summary>
    public List<LitJson.JsonData> ListPropType = new List<LitJson.JsonData>();
    public List<LitJson.JsonData> ListRankInfo = new List<LitJson.JsonData>();

    /// <summary>
    /// Tab that is selected now; it stays null until the first selection, so the same-tab check is
    /// skipped then.
    /// </summary>
    private RankType m_curTab;
    
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_labRefreshTime.text = "";
        m_labUnderLine.text = "";
        m_labMyRank.text = "My Rank";
        RequestRankList();
    }
    public  void RequestRankList()
    {
        UISystem.Instance.StartLoading(this.gameObject);
        GameServer.Instance.Request("ranks.php?do=Default", null, OnRankRes);
    }

    /// <summary>
    /// The reply is read as successful; the overlay is cleared before its "lists" array is read.
    /// </summary>
    public void OnRankRes(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        LitJson.JsonData lists = res.Data["lists"];
        ListPropType.Clear();
        for (int i = 0; i < lists.Count; i++)
        {
            ListPropType.Add(lists[i]);
        }
        showGridType();
    }

    public void RequestRankDetail(LitJson.JsonData data)
    {
        UISystem.Instance.StartLoading(this.gameObject);
        WWWForm form = new WWWForm();
        form.AddField("StartRank", data["StartRank"].ToString());
        form.AddField("Amount", data["Amount"].ToString());
        // The rank kind is chosen by appending the tab's method value to the request path.
        GameServer.Instance.Request("ranks.php?do=" + data["method"].ToString(), form, OnRankDetailRes);
    }

    public void OnRankDetailRes(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        LitJson.JsonData rankList = res.Data["RankList"];
        ListRankInfo.Clear();

        for (int i = 0; i < rankList.Count; i++)
        {
            ListRankInfo.Add(rankList[i]);
        }
        showGridRank();

        LitJson.JsonData userRank = res.Data["UserRank"];
        // A null Score shows as an empty value instead of text.
        if (userRank["Score"] == null)
        {
            m_labValue.text = "";
        }
        else
        {
            m_labValue.text = userRank["Score"].ToString();
        }
        m_labRank.text = userRank["Rank"].ToString();
        
        m_labName.text = userRank["NickName"].ToString();
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(userRank["Avatar"].ToString(), userRank["Sex"].ToString()), asset =>
        {
            m_txtHeader.mainTexture = asset as Texture;

        });
    }

    public void showGridType()
    {

        // Each tab gets its list index as ID, and OnSelectTab compares these IDs to ignore a
        // second click on the same tab.
        for (int i = 0; i < ListPropType.Count; i++)
        {
            var tabObject = GameObject.Instantiate(m_prefabType);
            tabObject.GetComponent<RankType>().Init(i, gameObject, ListPropType[i]);
            tabObject.transform.parent = m_gridType.transform;
            tabObject.transform.localScale = Vector3.one;
            tabObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            tabObject.name = i.ToString();
        }
        m_gridType.Reposition();//进行对齐
        GameClient.Instance.NextTick( () =>
        {
            refreshGrid();
        },0.5f);
        // Clicking the first child selects the first tab through the normal path, which also
        // requests its ranks; with no tabs nothing is requested.
        if (ListPropType.Count>0) {
            m_gridType.transform.GetChild(0).GetComponent<RankType>().OnClickTab();
        }
        
    }
    private void refreshGrid()
    {
       m_gridType.gameObject.transform.localPosition = new Vector3(m_gridType.gameObject.transform.localPosition.x, m_gridType.gameObject.transform.localPosition.y, m_gridType.gameObject.transform.localPosition.z);
    }

    public void showGridRank()
    {

        // The counter is reset to 0 on each pass, so the loop keeps removing child 0 until the
        // grid has no children left.
        Transform trList = m_gridList.transform;
        for (int i = 0; i < trList.childCount; i = 0)
        {
            Transform tr = trList.GetChild(0);
            // Detaching before Destroy takes the row out of the grid at once, so the reposition
            // below runs on an empty grid.
            tr.parent = null;
            GameObject.Destroy(tr.gameObject);
        }

        
        m_gridList.Reposition();//进行对齐
        m_drgpanelItems.ResetPosition();
        m_gridList.transform.localPosition = new Vector3(0f,0f,0f);

        for (int i = 0; i <ListRankInfo.Count; i++)
        {
            var row = GameObject.Instantiate(m_prefabList);
            row.transform.parent = m_gridList.transform;
            row.transform.localScale = Vector3.one;
            row.transform.localPosition = new Vector3(0f, 0f, 0f);
            row.name = i.ToString();
            // Entry 0 becomes the podium row, built from the first three entries; ranks past the
            // list end are stored as null so those heads hide themselves.
            if (i == 0)
            {
                LitJson.JsonData podium = new LitJson.JsonData();
                podium["One"] = ListRankInfo[0];
                if (ListRankInfo.Count > 1)
                {
                    podium["Two"] = ListRankInfo[1];
                }
                else
                {
                    podium["Two"] = null;
                }
                
                if (ListRankInfo.Count > 2)
                {
                    podium["Three"] = ListRankInfo[2];
                }
                else
                {
                    podium["Three"] = null;
                }
                
                row.GetComponent<RankList_Item>().Init(podium, true);
            }
            else {
                row.GetComponent<RankList_Item>().Init(ListRankInfo[i]);
            }

            // At index 2 one more row is added with the same entry and name "2"; like the rows at
            // index 1 and 2, it stays blank unless that entry's Rank is above 3.
            if (i == 2)
            {
                var extraRow = GameObject.Instantiate(m_prefabList);
                extraRow.transform.parent = m_gridList.transform;
                extraRow.transform.localScale = Vector3.one;
                extraRow.transform.localPosition = new Vector3(0f, 0f, 0f);
                extraRow.name = i.ToString();
                extraRow.GetComponent<RankList_Item>().Init(ListRankInfo[i]);
            }

        }
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
    }

    //点击Tab
    public void OnSelectTab(RankType tab)
    {
        Debug.Log("进入了OnSelectTab");
        // The Unity bool test treats an unset or destroyed tab as no tab.
        if (m_curTab)
        {
            if (m_curTab.ID == tab.ID)
            {
                return;
            }
            m_curTab.OnSelectTab(false);
        }
        (m_curTab = tab).OnSelectTab(true);
        m_labRefreshTime.text = m_curTab.data["Centent"].ToString();
        string allChar="";
        // Two underscores are added for each character, so a 6-character text gets a 12-character
        // underline.
        for (int i = 0; i < m_labRefreshTime.text.Length; i++) {
            allChar += "__";
        }
        m_labUnderLine.text = allChar;
        RequestRankDetail(m_curTab.data);

    }

    public void OnClickTips()
    {
        UISystem.Instance.CreateMessageBox("GUI/RankList/RankRule", box =>
        {

        });
    }
    public void OnClickClose()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
