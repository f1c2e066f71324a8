/*
 * Shows one friend's profile in a detail window and offers whisper, duel and unfriend actions.
 * Init must run after the window is created: it stores the friend id and the friend list's
 * GameObject, then fills the labels from the cached Friend record. The whisper, duel and
 * delete-confirm actions look the friend up again by the stored id and return early when no record
 * comes back. Deleting runs a confirm box, then a server request, then the reply handler, which on
 * success flags the list window for refresh before closing this one.
 */
using UnityEngine;

public class FriendDetailInfo : UIWindow
{
    public GameObject m_objNameLabel;
    public GameObject m_objWinRageLabel;
    public GameObject m_objLevelLabel;
    public GameObject m_objRankLabel;
    public GameObject m_objHeaderPic;
    public GameObject m_objLastLoginLabel;
    public GameObject m_objLegionName;
    public GameObject m_objCoins;
    public GameObject m_objFriends;

    /// <summary>
    /// GameObject of the friend list window that opened this one; after a delete succeeds,
    /// OnAckDeleteFriend asks its friendList component to reload.
    /// </summary>
    GameObject m_objFriendListInterface;

    string m_strFriendId;

    protected override void OnLoad(UISystem.Navigation op)
    {

    }

   public void Init(GameObject obj, string friendid)
    {
        m_strFriendId = friendid;

        m_objFriendListInterface = obj;

        Friend f = UserData.Instance.Friends.GetFriend(friendid);

        UILabel label = m_objNameLabel.GetComponent<UILabel>();

        label.text = f.Name;

        label = m_objWinRageLabel.GetComponent<UILabel>();
        // A win rate of zero is shown as a dash instead of "0%"; any other value gets a percent
        // sign, so 65 becomes "65%".
        if (f.WinRate == 0)
        {
            label.text = "-";
        }
        else
        {
            label.text = f.WinRate.ToString() + "%";
        }
      

        label = m_objLevelLabel.GetComponent<UILabel>();

        label.text = f.Level.ToString();

        label = m_objRankLabel.GetComponent<UILabel>();

        label.text = f.Rank.ToString();



        UITexture objTexture = m_objHeaderPic.GetComponent<UITexture>();

        // The avatar arrives asynchronously, and the callback writes into the texture captured
        // here, so the labels below can be filled before the picture appears.
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(f.Avatar, f.Sex), (asset) =>
        {
            objTexture.mainTexture = asset as Texture;
        });


        string[] str = new string[1];


        UILabel tmp = m_objFriends.GetComponent<UILabel>();
        str[0] = f.FriendNum.ToString() + "/" + f.FriendNumMax.ToString();
        tmp.text = str[0];

        tmp = m_objLegionName.GetComponent<UILabel>();
        // An empty legion name is replaced by the localized text for having no legion.
        if (f.LegionName == "")
        {
            str[0] = LanguageSystem.Instance.IDTable.GetUIString("noneLegion");
        }
        else
        {
            str[0] = f.LegionName;
        }
        tmp.text = str[0];

        tmp = m_objCoins.GetComponent<UILabel>();
        str[0] = f.Coins;
        tmp.text = str[0];


        tmp = m_objLastLoginLabel.GetComponent<UILabel>();
        str[0] = f.LastLogin;
        tmp.text = str[0];
        
    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnSecretButton()
    {
        Friend f = UserData.Instance.Friends.GetFriend(m_strFriendId);

        if (f == null)
            return;

        ChatUI.Instance.Open(-200.0f);
        ChatUI.Instance.OnWisperToFriend(f.UID);
    }

    void OnDeleteFriend()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (layer) =>
        {
            AgreeCancelBox cancelBox = layer.GetComponent<AgreeCancelBox>();
            cancelBox.Init("删除好友确认");
            cancelBox.SetCallback(OnAgreeToDeleteFriend);
        });
    }

    void OnAckDeleteFriend(GameServer.Response res)
    {
        // Loading started in OnAgreeToDeleteFriend is ended before the result is checked, so a
        // failed delete still unblocks the window. On failure the handler only logs and the window
        // stays open.
        UISystem.Instance.OnLoadOK(gameObject);

        if (!res.Success)
        {
            DebugLog.Log("delete freind failure");
            return;
        }

        m_objFriendListInterface.GetComponent<friendList>().setRefresh(true);
        UISystem.Instance.Backward(gameObject);
    }

    void OnAgreeToDeleteFriend(int ret)
    {
        // A box result of 0 means the player declined; any other value goes on with the delete.
        if (ret == 0)
            return;

        Friend friend = UserData.Instance.Friends.GetFriend(m_strFriendId);


        if (friend == null)
            return;


        // The window stays blocked until OnAckDeleteFriend receives the server reply for this
        // FUid.
        UISystem.Instance.StartLoading(gameObject);

        WWWForm CallData = new WWWForm();

        CallData.AddField("FUid", friend.UID);

        GameServer.Instance.Request("friend.php?do=DelFriend", CallData, OnAckDeleteFriend);
    }

    void OnPVPButton()
    {
        Friend friend = UserData.Instance.Friends.GetFriend(m_strFriendId);


        if (friend == null)
            return;

        // The friend is captured by the callback, so the free battle starts against the UID
        // resolved at click time, once the battle window has loaded.
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (layer) =>
        {
            layer.GetComponent<BattleGroundBase>().StartFreeBattle(new BattleGroundBase.BattleCallback(OnBattleResult), friend.UID, false);

        });

    }

    void OnBattleResult(bool bWin, LitJson.JsonData result)
    {

    }
}
