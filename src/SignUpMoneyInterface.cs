/*
 * Collects the coin amount for a legion-attack sign-up and posts it with the map id to the sign-up
 * endpoint. An empty input shows a prompt box instead of sending. On success it shows a
 * confirmation with the start time, refreshes the LegionsBattle on its parent and destroys itself.
 * On failure it only closes the loading indicator and stays open.
 */
using static UISystem;
using UnityEngine;

/// <summary>
/// 报名合战资金界面
/// </summary>
public class SignUpMoneyInterface : MonoBehaviour
{
	
    public UIInput m_Input;               //报名金额输入框
    string m_strMapId;
    string m_strStartT;

    /// <summary>
    /// Both values come from SignUpBattleInterface: the map id for the request and the time text
    /// for the success message.
    /// </summary>
    public void Init(string mapId,string t)
    {
        m_strMapId = mapId;
        m_strStartT = t;
    }
    void OnClickCancel()
    {
        Destroy(gameObject);
    }
    void OnClickSure()
    {
        if (string.IsNullOrEmpty(m_Input.text))
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("corps_input_price", "dialog_sclose");
            });
            return;
        }

        WWWForm guild_form = new WWWForm();
        guild_form.AddField("Id", m_strMapId);
        // Coins is posted as the raw input text.
        guild_form.AddField("Coins", m_Input.text);
        GameServer.Instance.Request(
            "legionattack.php?do=baoming",
            guild_form,
            OnAckSure
           );
        UISystem.Instance.StartLoading();
    }
    void OnAckSure(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(null);
        if (res.NetError || !res.Success)
            return;

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
        {
            AlphaBox box = layer.GetComponent<AlphaBox>();
            box.Init("corpsSignSuccess", "dialog_sclose");
            // The start time fills the confirmation message's format slot.
            box.setFormatInfo(m_strStartT);
        });


        // Requires the parent to carry a LegionsBattle component; Refresh reloads the map info
        // after the sign-up.
        gameObject.transform.parent.GetComponent<LegionsBattle>().Refresh();
        Destroy(gameObject);
    }
};
