/*
 * Runs the friend list window. It requests user info and the friend list, fills a recycling list
 * of friend rows, and switches the visible rows between a battle view and an energy view. The two
 * replies can arrive in either order: two flags record which has come, and isOK ends loading only
 * when both are in, then clears the flags for the next round. Child windows get this GameObject
 * and call setRefresh, so the next OnRefresh requests both lists again. Batch energy work posts
 * one request per friend, each started from the previous reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class friendList : UIWindow
{
    public GameObject m_objLabelFriendCnt;
    public GameObject m_objNoticeButton;
    public GameObject m_objLabel_newPrefab;
    public GameObject m_objNoticeButtonBackground;
    public GameObject m_btnEnergy;
    public GameObject m_btnInvite;


    ListCycle m_listCycle;

    GameObject m_objNewFriendNoticeLabel;

    /// <summary>
    /// Set by the first user-info and friend-list replies of a round; isOK needs both to be true
    /// and then resets them.
    /// </summary>
    bool m_bReceiveUserInfoFirst = false;
    bool m_bReceiveFriendsFirst = false;

    /// <summary>
    /// Set by child windows through setRefresh and consumed once by OnRefresh.
    /// </summary>
    bool m_bRefresh = false;

    /// <summary>
    /// Friend array from the last friend-list reply; the row fill callback reads each Uid from it
    /// by index.
    /// </summary>
    LitJson.JsonData m_JsData;

    /// <summary>
    /// True shows each row's battle view and the energy button; false shows the energy view.
    /// OnClickEnergy flips it.
    /// </summary>
    bool m_bBattle = false;
    public void setRefresh(bool flag)
    {
        m_bRefresh = flag;
    }



    protected override void OnLoad(UISystem.Navigation op)
    {
        // Every load starts in battle view, so the check below is always true here.
        m_bBattle = true;
        // Loading stays on until isOK has seen both replies.
        op.startLoading = true;
        m_listCycle = GetComponent<ListCycle>();

        UserData.Instance.RequestUserInfo();
        UserData.Instance.RequestFriendList();

        if (m_bBattle)
        {
            m_btnEnergy.SetActive(true);
            m_btnInvite.SetActive(false);
        }
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
       
        if (m_bRefresh)
        {
            DebugLog.Log("Refresh friends");
            UserData.Instance.RequestFriendList();
            UserData.Instance.RequestUserInfo();
            m_bRefresh = false;
            op.startLoading = true;
        }

    }


    void OnGetUserInfo(GameServer.Response res)
    {
        if (!res.Success)
        {
            // On a failed reply, ending loading and closing the window are deferred to the next
            // tick through GameClient.NextTick.
            GameClient.Instance.NextTick(() =>
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                UISystem.Instance.Backward(this.gameObject);

            });

            return;
        }

        if (UserData.Instance.Info == null)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // When friend applications are pending, a "new" badge is attached to the notice button;
        // OnClickNoticeButton destroys it.
        if (UserData.Instance.Info.FriendApplyNum > 0)
        {
            m_objNewFriendNoticeLabel = GameObject.Instantiate(m_objLabel_newPrefab);

            m_objNewFriendNoticeLabel.transform.parent = (m_objNoticeButton.transform);

            m_objNewFriendNoticeLabel.transform.localScale = Vector3.one;
            m_objNewFriendNoticeLabel.transform.localPosition = new Vector3(22, 15, -5);
        }

        if (!m_bReceiveUserInfoFirst)
        {
            m_bReceiveUserInfoFirst = true;
            isOK();
        }

    }
    void OnGetUserFriends(GameServer.Response res)
    {

        if (!res.Success)
        {

            GameClient.Instance.NextTick(() =>
          {
              UISystem.Instance.OnLoadOK(this.gameObject);
              UISystem.Instance.Backward(this.gameObject);

          });

            return;
        }

        // ListCycle gets the row count and a fill callback. Each reused row is bound to the Uid at
        // its index and to this window's GameObject, which FriendDetailInfo later uses to call
        // setRefresh.
        m_JsData = res.Data["Friends"];
        m_listCycle.Init(m_JsData.Count, (index,obj)=> {

            friendPanelControl_blue friendControl = obj.GetComponent<friendPanelControl_blue>();
            friendControl.Init(m_JsData[index]["Uid"].ToString(), this.gameObject);
            friendControl.Status(m_bBattle);
        });

        // The count label is updated here only when a friend-list reply arrives while its flag is
        // already set, that is, a second one before user info. Otherwise isOK updates it.
        if (!m_bReceiveFriendsFirst)
        {
            m_bReceiveFriendsFirst = true;
            isOK();
        }
        else
        {
            m_objLabelFriendCnt.GetComponent<UILabel>().text = UserData.Instance.Friends.FriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax.ToString();
        }

    }

    void isOK()
    {
        if (m_bReceiveUserInfoFirst
            && m_bReceiveFriendsFirst)
        {
            // The count label reads current over maximum, so 12 friends out of 50 gives "12/50".
            m_objLabelFriendCnt.GetComponent<UILabel>().text = UserData.Instance.Friends.FriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax.ToString();

            UISystem.Instance.OnLoadOK(this.gameObject);

            m_bReceiveUserInfoFirst = false;
            m_bReceiveFriendsFirst = false;
        }
    }

    void OnClickInviteButton()
    {
        UISystem.Instance.CreateWindow("GUI/Society/friend/InviteFriendInterface");
    }

    void OnClickSearchButton()
    {
        UISystem.Instance.CreateWindow("GUI/Society/friend/SearchFriendInterface", (layer) =>
        {

            layer.GetComponent<friendSearchInterface>().init(this.gameObject);

        });
    }

    void OnClickNoticeButton()
    {
        if (m_objNewFriendNoticeLabel)
        {
            GameObject.Destroy(m_objNewFriendNoticeLabel);
        }

        if (UserData.Instance.Info != null)
        {
            UserData.Instance.Info.FriendApplyNum = 0;
        }

        UISystem.Instance.CreateWindow("GUI/Society/friend/FriendApplyInterface", (layer) =>
        {
            layer.GetComponent<FriendApplyInterface>().init(this.gameObject);

        });
    }

    void OnClickBack()
    {
        // In energy view, the back button returns to battle view instead of closing the window.
        if (m_bBattle)
        {
            UISystem.Instance.Backward(gameObject);
        }
        else
        {
            OnClickEnergy();
        }
        
    }

    void OnClickEnergy()
    {
        if (m_bBattle)
        {
            m_bBattle = false;
        }
        else
        {
            m_bBattle = true;
        }
        // Only active rows are updated here. Rows that ListCycle fills later get the mode from the
        // Status call in the fill callback.
        foreach (ListCycle.Item item in m_listCycle.m_objRecords)
        {
            if (item.m_pobjGameObject.activeSelf == false)
                continue;
            friendPanelControl_blue tempItem = item.m_pobjGameObject.GetComponent<friendPanelControl_blue>();
            if (m_bBattle)
            {
                tempItem.Status(m_bBattle);
            }
            else
            {
                tempItem.Status(m_bBattle);
            }


        }
        // Entering battle view shows the energy button and hides the invite button; leaving it
        // only shows the invite button.
        if (m_bBattle)
        {
            m_btnEnergy.SetActive(true);
            m_btnInvite.SetActive(false);
        }
        else
        {
            m_btnInvite.SetActive(true);
        }
        
    }

    void OnClickBatch()
    {

        UISystem.Instance.CreateMessageBox("GUI/Society/friend/Batch_Operate_MsgBox", (layer) => {

            // A result of 0 cancels. A result of 2 picks friends whose EnergySend is set, for
            // sending; any other value picks friends with EnergySurplus, for collecting.
            layer.GetComponent<UIMessageBox>().SetCallback((ret)=> {
                if (ret == 0) return;

                Friend[] friends = UserData.Instance.Friends.Friends;
                List<string> pendings = new List<string>();

                foreach (var fds in friends)
                {

                    if (ret == 2)
                    {
                        if (fds.EnergySend)
                        {
                            pendings.Add(fds.UID);
                        }
                    }
                    else
                    {
                        if (fds.EnergySurplus)
                        {
                            pendings.Add(fds.UID);
                        }
                    }

                   
                }

                // With nothing pending the UI is left untouched. Otherwise a progress box sized to
                // the pending count drives the chain.
                if (pendings.Count == 0) return;

                UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingProgressPrefab", (loading) =>
                {
                    var loadingBox = loading.GetComponent<LoadingProgress>();
                    loadingBox.Init("", pendings.Count);

                    OperateFriendEnergy(ret == 2, pendings, loadingBox);
                });


            });


        });
    }

    void OperateFriendEnergy(bool isSend,List<string> pendings ,LoadingProgress loadingBox)
    {

        // Null or empty input ends the chain without touching the loading state.
        if (pendings == null || pendings.Count == 0)
            return;

        // Random.Range with int bounds excludes the maximum, so the index falls in 0..Count-2, or
        // is 0 when one UID remains. The chosen UID is removed before the request, so the count
        // below reflects what is left.
        var  index =  UnityEngine.Random.Range(0, pendings.Count - 1);
        WWWForm CallData = new WWWForm();
        CallData.AddField("Fid", pendings[index]);
        pendings.RemoveAt(index);
        


        string url = isSend ? "fenergy.php?do=SendFEnergy" : "fenergy.php?do=GetFEnergy";
        
        GameServer.Instance.Request(url, CallData, (ret) => {
            // Progress is the number already taken from the list. With 3 pending, the first reply
            // leaves 2 and sets Value to 1; the third reply sets it to 3.
            loadingBox.Value = loadingBox.Total - pendings.Count;
            // A failure or an empty list ends the chain. The progress box closes, this window goes
            // into loading, and both lists are requested again, so isOK later ends that loading.
            if (!ret.Success || pendings.Count == 0)
            {
                UISystem.Instance.OnLoadOK(null);
                UISystem.Instance.StartLoading(this.gameObject);
                UserData.Instance.RequestFriendList();
                UserData.Instance.RequestUserInfo();
            }
            else {
                // Each request starts from the previous reply, so the requests run one at a time.
                OperateFriendEnergy(isSend, pendings, loadingBox);
            }

        });
    }



}
