/*
 * A button on a friend's row that claims that friend's spare energy. A click posts the friend's id
 * to the GetFEnergy action. On success it shows a message with the friend's name, adds one to the
 * local Energy, clears the friend's EnergySurplus flag, then disables the button and hides its
 * background so the same energy cannot be claimed again.
 */
using UnityEngine;

public class SurplusEnergy : MonoBehaviour {

    public GameObject m_objFriendPanel;
    public GameObject m_objEnergySurplusBackground;
    public friendPanelControl_blue m_scriptFriendRecord;
    private friendPanelControl_blue m_FriendPanelControl;
	// Use this for initialization
	void Start () 
    {
        m_FriendPanelControl = m_objFriendPanel.GetComponent<friendPanelControl_blue>();
	}

    void OnClick()
    {
        // A disabled UIButton still receives the click, so this check is what stops a repeat
        // claim.
        if(!gameObject.GetComponent<UIButton>().enabled)
            return;

        WWWForm form = new WWWForm();
        form.AddField("Fid", m_scriptFriendRecord.GetFriendId());
        GameServer.Instance.Request("fenergy.php?do=GetFEnergy", form, OnAckSurplus);

        // Loading starts here with no owner, which matches the OnLoadOK call with no arguments in
        // the reply.
        UISystem.Instance.StartLoading(null);
    }

    void OnAckSurplus(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK();

        if (res.Success == false || res.NetError == true)
        {
            DebugLog.Log("Surplus energy frilure");
            return;
        }

        Friend addFriend;
        addFriend = UserData.Instance.Friends.GetFriend(m_scriptFriendRecord.GetFriendId());
        // If the friend is no longer in the local list, the reply is ignored and the button stays
        // enabled.
        if (addFriend == null)
            return;
        string[] s = { addFriend.Name };
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
        {
            AlphaBox scriptBox = layer.GetComponent<AlphaBox>();

            scriptBox.Init("GetEnergyOk", "dialog_sclose");
            scriptBox.setFormatInfo(s);

        });

        ++UserData.Instance.Info.Energy;
        addFriend.EnergySurplus = false;
        
        gameObject.GetComponent<UIButton>().enabled = false;
        m_objEnergySurplusBackground.gameObject.SetActive(false);
       
    }
}
