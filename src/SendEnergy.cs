/*
 * Sends energy to the friend shown by the panel this button belongs to. A click posts that
 * friend's id and blocks the UI with loading. The reply handler ends loading and, on success,
 * shows a confirmation naming the friend and switches this button off.
 */
using UnityEngine;

public class SendEnergy : MonoBehaviour
{
    public GameObject m_objFriendPanel;
    public GameObject m_objEnergySendBackground;

    friendPanelControl_blue m_FriendPanelControl;

    public friendPanelControl_blue m_scriptFriendRecord;

    void Start()
    {
        m_FriendPanelControl = m_objFriendPanel.GetComponent<friendPanelControl_blue>();

    }

    void OnClick()
    {
        // Once OnAckSend has disabled the UIButton, later clicks return here without sending
        // another request.
        if (!gameObject.GetComponent<UIButton>().enabled)
        {
            return;
        }

        WWWForm CallData = new WWWForm();

        CallData.AddField("Fid", m_scriptFriendRecord.GetFriendId());

        GameServer.Instance.Request("fenergy.php?do=SendFEnergy", CallData, OnAckSend);

        UISystem.Instance.StartLoading(null);
    }

    void OnAckSend(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(null);
        if (!res.Success || res.NetError)
        {

            DebugLog.Log("send energy frilure");
            return;
        }

        Friend friend = UserData.Instance.Friends.GetFriend(m_scriptFriendRecord.GetFriendId());

        if (friend == null)
            return;

        string[] strings = new string[1] { friend.Name };

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
        {
            AlphaBox box = layer.GetComponent<AlphaBox>();
            box.Init("SentEnergyOk", "dialog_sclose");

            box.setFormatInfo(strings);
        });


        // Clearing EnergySend marks the cached Friend as already sent to. friendList's batch send
        // only picks friends with this flag set.
        friend.EnergySend = false;

        gameObject.GetComponent<UIButton>().enabled = false;

        m_objEnergySendBackground.gameObject.SetActive(false);
    }





}
