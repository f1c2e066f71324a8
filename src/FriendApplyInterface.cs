/*
 * Lists incoming friend requests and lets the user accept or reject the selected one. Loading
 * requests the list and builds one friendPanelControl_black row per request under the grid; the
 * rows report selection back through SetSelectFriend. Accepting or rejecting posts the selected
 * UID, destroys every row and requests the list again, so the same response handler rebuilds the
 * view. Accepting also refreshes the friendList on the window passed to init and raises the shown
 * friend count.
 */
using UnityEngine;
using System;


public class FriendApplyInterface : UIWindow
{ 
    public GameObject m_objLabelFriendCnt;
    public GameObject m_objFriendPanel; //Single Friend list items
    public GameObject m_objGrids;       //List control the content of the items
    private String m_strSelectFriend;     //Currently selected friend UID
    private GameObject m_objSelectGameObject;  //Currently selected object
    private UIGrid m_ObjUIGrid;
    private GameObject[] m_objFriends;

    private GameObject m_objLastInterface;     //Window that opened this one
    private int m_n32CurFriendCnt;            //Number of current friends
    public void init(GameObject obj)  //Previous window in which to initiate the call coming interface is used to refresh its friend list
    {
        // This object must carry a friendList component, because OnAckAgree calls setRefresh on it
        // after each accepted request.
        m_objLastInterface = obj;
    }
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        m_ObjUIGrid = m_objGrids.GetComponent<UIGrid>();
        GameServer.Instance.Request("friend.php?do=GetFriendApplys", null, OnAckGetFriendsApply);
        UISystem.Instance.StartLoading(gameObject);
        UILabel tmpLabel = m_objLabelFriendCnt.GetComponent<UILabel>();
        m_n32CurFriendCnt = UserData.Instance.Friends.FriendCnt;
        tmpLabel.text = m_n32CurFriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax;
    }
  
    void OnAckGetFriendsApply(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
        // The window backs out here only when both Info and Friends are missing.
        if (UserData.Instance.Info == null && UserData.Instance.Friends== null)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
        // With no requests the window shows a notice and closes itself through
        // OnPopWindow_NoFriendApply once the box reports back. After the last request is handled,
        // the refetch also ends here.
        if (res.Data["FriendApplys"].Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                var alphaBox = layer.GetComponent<AlphaBox>();
                alphaBox.Init("当前无人向您发送好友申请", "dialog_sclose");
                alphaBox.SetCallback(OnPopWindow_NoFriendApply);
            });
            return;
        }
        m_objFriends = new GameObject[res.Data["FriendApplys"].Count];
        for (int i = 0; i < m_objFriends.Length; ++i)
        {
            GameObject obj = Instantiate(m_objFriendPanel);
            obj.transform.parent = m_objGrids.transform;
            obj.transform.localScale = Vector3.one;
            // Only scale and z are fixed here; the grid's Reposition below sets each row's x and
            // y.
            obj.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
            friendPanelControl_black friendPanelCtrl = obj.GetComponent<friendPanelControl_black>();
            m_objFriends[i] = friendPanelCtrl.Init_(i, res.Data["FriendApplys"][i], "FriendApplyInterface", gameObject);

        }
        m_ObjUIGrid.Reposition();
        // Layout is redone on the next tick, after the new rows exist, by resetting the scroll
        // panel and repositioning again.
        GameClient.Instance.NextTick(RefreshFriendList);
    }

    void OnPopWindow_NoFriendApply(int ret)
    {
        UISystem.Instance.Backward(this.gameObject, null);

    }
    void RefreshFriendList()
    {
        m_objGrids.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        m_ObjUIGrid.Reposition();
    }

    public void SetSelectFriend(string Uid, GameObject obj)
    {
        // Only an existing previous row that differs from obj gets its colour reset; clicking the
        // same row twice leaves it as it is.
        if(m_objSelectGameObject && m_objSelectGameObject != obj)
        {
            m_objSelectGameObject.GetComponent<friendPanelControl_black>().PrimaryColor();
        }
     
        m_strSelectFriend = Uid;
        m_objSelectGameObject = obj;
    }
    void OnClickBackButton()
    {
        UISystem.Instance.Backward(this.gameObject, null);
    }
    void OnAgree()
    {
        if (UserData.Instance.Info == null || UserData.Instance.Friends == null) return;
        if (UserData.Instance.Info.FriendCountMax == UserData.Instance.Friends.FriendCnt)
        {
            DebugLog.Log("FriendCountMax == CurFriendCnt");
            return;
        }
        // This second limit check uses the window's own counter, which OnAckAgree raises after
        // each accepted request. With a maximum of 50 and a count of 49, one accept makes it 50,
        // and further accepts stop here.
        if (m_n32CurFriendCnt >= UserData.Instance.Info.FriendCountMax)
        {
            return;
        }
        if (m_strSelectFriend == null || m_strSelectFriend == "") return;
        WWWForm form = new WWWForm();
        form.AddField("ApplyUid", m_strSelectFriend);
        form.AddField("type", "agree");  
        GameServer.Instance.Request("friend.php?do=DisposeFriendApply", form, OnAckAgree);
        UISystem.Instance.StartLoading(gameObject);



    }
    void OnAckAgree(GameServer.Response res)
    {
        if (res.NetError || !res.Success)
        {
            // On failure the rows and selection are kept, so the user can try again.
            UISystem.Instance.OnLoadOK(gameObject);
            DebugLog.Log("agree friend apply failure");
            return;
        }
        if (m_objFriends != null)
        {
            for (int i = 0; i < m_objFriends.Length; ++i)
            {
                Destroy(m_objFriends[i]);
            }
        }

        m_objLastInterface.GetComponent<friendList>().setRefresh(true);

        UILabel tmpLabel = m_objLabelFriendCnt.GetComponent<UILabel>();
        m_n32CurFriendCnt++;
        tmpLabel.text = m_n32CurFriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax;
        m_objFriends = null;
        m_strSelectFriend = null;
        m_objSelectGameObject = null;
        //load
        GameServer.Instance.Request("friend.php?do=GetFriendApplys", null, OnAckGetFriendsApply);
    }
    void OnDelete()
    {
        if (m_strSelectFriend == null || m_strSelectFriend =="") return;
        WWWForm form = new WWWForm();
        form.AddField("ApplyUid", m_strSelectFriend);
        // Rejecting leaves the friend count unchanged.
        form.AddField("type", "reject"); 
        GameServer.Instance.Request("friend.php?do=DisposeFriendApply", form, OnAckDelete);
        UISystem.Instance.StartLoading(gameObject);

    }
    void OnAckDelete(GameServer.Response res)
    {
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            DebugLog.Log("delete friend apply failure");
            return;
        }
        if (m_objFriends != null)
        {
            for (int i = 0; i < m_objFriends.Length; ++i)
            {
                Destroy(m_objFriends[i]);
            }
        }
        m_objFriends = null;
        m_strSelectFriend = null;
        m_objSelectGameObject = null;
        //load
        GameServer.Instance.Request("friend.php?do=GetFriendApplys", null, OnAckGetFriendsApply);

    }

}
