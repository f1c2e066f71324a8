/*
 * Handles the revert choice on a select-event block. DoHandle opens a card picker in revert mode
 * and hooks its confirm. DoRevert posts the chosen user card to ChangeUserCardStatus, and
 * revertCallback then updates local counts and section data. RevertSuccess and RevertCardId hold
 * the result until OnRefershSelectEventWindow shows the tip once and clears the flag.
 */
using LitJson;
using UnityEngine;
public class EvilWaveRevertEventHandle : EvilWaveEventHandleBase
{
    /// <summary>
    /// 返回成功失败
    /// </summary>
    public bool RevertSuccess
    {
        get;
        private set;
    }
    /// <summary>
    /// 返回的卡片编号
    /// </summary>
    public string RevertCardId
    {
        get;
        private set;
    }
    string chooseId;
    LitJson.JsonData m_sectionData;
    SelectCards selectCardBox;
    /// <summary>
    /// Read when the picker opens and subtracted from Tokens after success, so the amount is the
    /// one in effect when the box appeared.
    /// </summary>
    int needCons;
    /// <summary>
    /// Time of the last request sent; it starts at 0.
    /// </summary>
    float lastReqTime;
    public override void DoHandle(UIWindow sendlayer, string chooseId, LitJson.JsonData sectionData)
    {
        // Clears any earlier result, so a stale success cannot show a tip.
        RevertSuccess = false;
        this.chooseId = chooseId;
        m_sectionData = sectionData;
        UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveSelectedCard", UILayer.ZOrder.Layer_MessageBox_Low , box =>
        {
            selectCardBox = box.GetComponent<SelectCards>();
            needCons = Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.StepInfo.NeedCoins;
            selectCardBox.Init(SelectCards.ContentType.RevertConfirm, false, null);
            //callback
            selectCardBox.OnConfirm += DoRevert;
            selectCardBox.NeedConCount = needCons;
        });
    }

    private void DoRevert(SelectCards box, SelectCards.CardShowSimple[] cards)
    {
        //忽略双击
        if (cards.Length == 0) { return; }
        // A confirm within half a second of the last send is dropped: with a send at 10.2, a
        // confirm at 10.5 is ignored and one at 10.8 goes through.
        if (Time.time - lastReqTime < 0.5f)
        {
            return;
        }
        lastReqTime = Time.time;
        UISystem.Instance.StartLoading(selectCardBox.gameObject);
        WWWForm wwwForm0 = new WWWForm();
        wwwForm0.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        wwwForm0.AddField("CoordinateX", m_sectionData["x"].ToString());
        wwwForm0.AddField("CoordinateY", m_sectionData["y"].ToString());
        wwwForm0.AddField("StepId", m_sectionData["stepInfo"]["StepId"].ToString());
        wwwForm0.AddField("ChooseId", chooseId);
        // Only the first selected card is sent.
        wwwForm0.AddField("UserCardId",cards[0].user_card_id);
        // The card id is stored before the reply arrives, so the tip can name the card later.
        RevertCardId = cards[0].card_id;
        GameServer.Instance.Request("evilWave.php?do=ChangeUserCardStatus", wwwForm0, revertCallback);
    }

    private void revertCallback(GameServer.Response obj)
    {
        if (!obj.Success)
        {
            // On failure the loading indicator is cleared and RevertSuccess stays false.
            UISystem.Instance.OnLoadOK(selectCardBox.gameObject);
            return;
        }
        RevertSuccess = true;
        int tmNum = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.EnableCardCount + 1;
        // The enabled count goes up by one but is clamped to SumCardCount: 9 of 10 becomes 10,
        // while 10 of 10 stays 10.
        Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.EnableCardCount = Mathf.Clamp(tmNum, 0, Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.SumCardCount);
        Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Tokens -= needCons;
        Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.InitFromJsonData(obj.Data["stepInfo"]);
        //选择卡片界面关闭
        selectCardBox.Confirm();
        EvilWaveSelectEvent cardWindow = UISystem.Instance.TopWindow as EvilWaveSelectEvent;
        if (cardWindow != null)
        {
            cardWindow.ReInitButton();
            // Shows the tip right away; because that call resets RevertSuccess, a later OnAtop
            // call does not show it again.
            OnRefershSelectEventWindow();
        }
        UISystem.Instance.OnLoadOK(selectCardBox.gameObject);
    }
    /// <summary>
    /// 回收卡片
    /// </summary>
    public override void OnRefershSelectEventWindow()
    {
        // This runs when the select window is back on top (the box closed, or another window
        // left), and shows the tip once per successful revert.
        if (RevertSuccess == true)
        {
            UISystem.Instance.CreateMessageBox("GUI/EvilWave/MapEvent/RevertTipBox", box =>
            {
                box.GetComponent<RevertTipBox>().Init(RevertCardId);
            });
            RevertSuccess = false;
        }
    }
}
