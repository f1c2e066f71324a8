/*
 * Runs the add-friend window. On load it requests suggested players, builds one result row per
 * entry in a grid, and lets the player select a row and send a friend application. Searching by
 * nickname and refreshing both destroy the current rows and clear the selection before the new
 * request; the reply rebuilds the grid. init must be called with the friend list's GameObject
 * before an application succeeds, because OnAckApplyFriend marks that list for refresh. The rows
 * set the selection, the chosen Uid and its row, through SetSelectFriend.
 */
using UnityEngine;

public class friendSearchInterface : UIWindow
{
    public GameObject m_objFriendPanel;
    public GameObject m_objGrids;
    public GameObject m_objLabelFriendCnt;
    public GameObject m_objFriendApplyNoticeButton;
    public GameObject m_objLabel_newPrefab;
    public GameObject m_bojSearchLabel;


    GameObject m_objNewFriendNoticeLabel;
   
    /// <summary>
    /// Friend list window set by init; it is told to refresh after an application goes through.
    /// </summary>
    GameObject m_objLastInterface;

    /// <summary>
    /// Uid of the selected row, or null when nothing is selected. Search, refresh and a successful
    /// application all reset it.
    /// </summary>
    string m_strSelectFriend;

    GameObject m_objSelectGameObject;

    /// <summary>
    /// Rows currently in the grid; they are destroyed before each new search or refresh.
    /// </summary>
    GameObject[] m_objFriends;

    UIGrid m_ObjUIGrid;


    public void init(GameObject obj)
    {
        m_objLastInterface = obj;
    }
  

    protected override void OnLoad(UISystem.Navigation op)
    {
        // Loading stays on until OnAckAddFriends.
        op.startLoading = true;

        m_ObjUIGrid = m_objGrids.GetComponent<UIGrid>();

        GameServer.Instance.Request("friend.php?do=GetAddFriends", null, OnAckAddFriends);

    }

    void OnAckAddFriends(GameServer.Response res)
    {
        // Loading is ended first, so both early exits leave the window unblocked. The window
        // closes on a failed request or on missing user or friend data.
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        if (UserData.Instance.Info == null || UserData.Instance.Friends == null)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // Pending applications add a "new" badge to the apply notice button, at its origin and
        // slightly in front.
        if (UserData.Instance.Info.FriendApplyNum > 0)
        {
            m_objNewFriendNoticeLabel = GameObject.Instantiate(m_objLabel_newPrefab);

            m_objNewFriendNoticeLabel.transform.parent = (m_objFriendApplyNoticeButton.transform);
            m_objNewFriendNoticeLabel.transform.localScale = Vector3.one;
            m_objNewFriendNoticeLabel.transform.localPosition = new Vector3(0, 0, -1);
        }

        m_objLabelFriendCnt.GetComponent<UILabel>().text = UserData.Instance.Friends.FriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax.ToString();

        // One row per suggestion. Each row gets this window's GameObject and the source tag that
        // routes its clicks to SetSelectFriend.
        m_objFriends = new GameObject[res.Data["AddFriends"].Count];
       
        for (int i = 0; i < m_objFriends.Length; i++)
        {

            GameObject item = GameObject.Instantiate(m_objFriendPanel);
            item.transform.parent = (m_objGrids.transform);
            item.transform.localScale = UnityEngine.Vector3.one;
            item.transform.localPosition = Vector3.zero;
            friendPanelControl_black control = item.GetComponent<friendPanelControl_black>();

            m_objFriends[i] = control.Init_(i, res.Data["AddFriends"][i], "friendSearchInterface", this.gameObject);
        }

       

        // After the grid lays out the rows, ListReset resets the scroll position on the next tick.
        m_ObjUIGrid.Reposition();

        UISystem.Instance.OnLoadOK(gameObject);

        GameClient.Instance.NextTick(ListReset);
    }

    void ListReset()
    {
        m_ObjUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }


    public void SetSelectFriend(string Uid, GameObject obj)
    {
        // The previous row loses its highlight only when a different row is clicked; clicking the
        // same row keeps it lit.
        if (m_objSelectGameObject != null)
        {
            if (m_objSelectGameObject != obj)
            {
                m_objSelectGameObject.GetComponent<friendPanelControl_black>().PrimaryColor();
            }
        }
        
        m_strSelectFriend = Uid;
        m_objSelectGameObject = obj;
    }
   

    void OnClickApplyButton()
    {
        // Selecting oneself shows a notice instead of sending an application. This check runs
        // before the null check, so with no selection it falls through.
        if (m_strSelectFriend == UserData.Instance.Info.UID)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("CannotAddSelf", "dialog_sclose");

            });
            return;
        }

        // With a selection, the highlight is cleared, the application is posted with FUid, and the
        // window stays blocked until OnAckApplyFriend.
        if (m_strSelectFriend != null)
        {
            m_objSelectGameObject.GetComponent<friendPanelControl_black>().PrimaryColor();

            WWWForm callData = new WWWForm();

            callData.AddField("FUid", m_strSelectFriend);

            GameServer.Instance.Request("friend.php?do=Apply", callData, OnAckApplyFriend);

            UISystem.Instance.StartLoading(this.gameObject);

            return;
        }


        // With no selection, a prompt box is shown.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
        {
            layer.GetComponent<AlphaBox>().Init("Record_Friend", "dialog_sclose");

        });
    }
    
    void OnClickFreshButton()
    {
        if (m_objFriends != null)
        {
            for (int i = 0; i < m_objFriends.Length; i++)
            {
                GameObject.Destroy(m_objFriends[i]);
            }
        }

        // The selection is cleared along with the rows, since the selected row is among those just
        // destroyed.
        m_objFriends = null;
        m_strSelectFriend = null;
        m_objSelectGameObject = null;

        GameServer.Instance.Request("friend.php?do=GetAddFriends", null, OnAckAddFriends);

        UISystem.Instance.StartLoading(gameObject);
    }

    void OnClickBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnAckApplyFriend(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (!res.Success || res.NetError)
        {
            DebugLog.Log("Apply Friend is error");
            return;
        }

        // On success, the friend list is marked to reload on its next refresh and the selection is
        // dropped. On failure, only a log entry is written and the selection is kept.
        m_objLastInterface.GetComponent<friendList>().setRefresh(true);
        m_strSelectFriend = null;
        m_objSelectGameObject = null;
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
        {
            layer.GetComponent<AlphaBox>().Init("已发送好友申请", "dialog_sclose");
        });
    }

    void OnSearchButton()
    {
        UILabel tmp = m_bojSearchLabel.GetComponent<UILabel>();

        // Empty or null search text sends nothing and keeps the current rows.
        if (tmp.text == "" || tmp.text == null)
            return;

        if (m_objFriends != null)
        {
            for (int i = 0; i < m_objFriends.Length; i++)
            {
                GameObject.Destroy(m_objFriends[i]);
            }
        }

        m_objFriends = null;
        m_strSelectFriend = null;
        m_objSelectGameObject = null;

        WWWForm callData = new WWWForm();

        callData.AddField("NickName", tmp.text);

        GameServer.Instance.Request("friend.php?do=Search", callData, OnAckSearch);

        UISystem.Instance.StartLoading(gameObject);

    }

    void OnAckSearch(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (!res.Success || res.NetError)
        {
            DebugLog.Log("Apply Friend is error");
            return;
        }

        // An empty result leaves the grid empty, because the old rows were destroyed before the
        // request.
        if (res.Data["Friends"] == null || res.Data["Friends"].Count == 0)
        {
            return;
        }

        DebugLog.Log("search count " + res.Data["Friends"].Count.ToString());
        DebugLog.Log(res.Data.ToString());

        m_objFriends = new GameObject[res.Data["Friends"].Count];
        for (int i = 0; i < res.Data["Friends"].Count; i++)
        {

            GameObject item = GameObject.Instantiate(m_objFriendPanel);
            item.transform.parent = (m_objGrids.transform);
            item.transform.localScale = UnityEngine.Vector3.one;

            friendPanelControl_black control = item.GetComponent<friendPanelControl_black>();

            // Search rows use the same source tag as suggestion rows, so selecting and applying
            // work the same way for both.
            m_objFriends[i] = control.Init_(i, res.Data["Friends"][i], "friendSearchInterface", this.gameObject);
        }

        m_ObjUIGrid.Reposition();
    }
}
