/*
 * Shows one card entry in the shop. updateData shows one of two currency textures depending on
 * MainInterface.Instace.isOldDevil, and fills in the price, the remaining exchange count and the
 * card image, with Type "1" shown as a chip. exchangeButton opens a confirmation whose text
 * depends on the same flag, then posts CardId with GoodsType 0. On success, OnExchangeCardItem
 * subtracts the returned amount from both DevilTrialsShop's and DevilTrialsInterface's data, using
 * EvidenceGlory in new mode and TrialCoins in old mode. It then lowers the shown remaining count
 * by one and shows a success box.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// Grid的子项，负责显示数据和对物品进行操作。
/// </summary>
public class DevilTrialsCardItem : MonoBehaviour
{   
    public UILabel price;
    public UIButton exchange;
    public UILabel exchangeNum;
    /// <summary>
    /// Shown only in old mode, where isOldDevil is true. tex_ryzz is shown only in new mode.
    /// </summary>
    public UITexture tex_sizz;

    public UITexture tex_ryzz;

    private JsonData data;
    
    public void setData(JsonData data)
    {
        this.data = data;
    }

    private void setPrice(string price)
    {
        this.price.text = price;
    }

    private void setExchangeNum(string exchangenum)
    {
        // This test is the same as >= 0. Zero or more fills the count into one text, a negative
        // value uses the other text, and non-numeric input makes int.Parse throw.
        if(int.Parse(exchangenum)>0 || int.Parse(exchangenum)==0)
        {
            exchangeNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("StarExpeditionRemainder3"), exchangenum);
        }
        else
        {
            exchangeNum.text = LanguageSystem.Instance.IDTable.GetUIString("StarExpeditionRemainder4");
        }
    }

    private void setCardImage(string cardId, bool isChip)
    {
        transform.Find("card").GetComponent<UISingleCardElement>().setCardID(cardId, isChip);
    }

    public void updateData()
    {
        if(!MainInterface.Instace.isOldDevil){
            tex_sizz.gameObject.SetActive(false);
            tex_ryzz.gameObject.SetActive(true);
        }
        else
        {
            tex_sizz.gameObject.SetActive(true);
            tex_ryzz.gameObject.SetActive(false);
        }
        
        setPrice(data["Price"].ToString());
        setExchangeNum(data["RemainTimes"].ToString());
        bool isChip = false;
        // Type is compared as a string, so only exactly "1" counts as a chip.
        if(data["Type"].ToString()=="1")
        {
            isChip = true;
        }
        setCardImage(data["CardId"].ToString(),isChip);
    }

    private void exchangeButton()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
            (UIMessageBox layer) =>
            {
                AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
                if (!MainInterface.Instace.isOldDevil) box.Init("confirmCostRyzz");
                else box.Init("confirmCostSlzz");
                // The price label text fills the first format slot of the confirmation message.
                box.Format(new string[] { price.text, null });
                box.SetCallback(
                ret =>
                {
                    // 0 only logs, 1 sends the exchange, and any other value does nothing.
                    if (ret == 0)
                    {
                        Debug.Log("click Cancel");
                    }
                    else if (ret == 1)    //点击是，确认兑换物品
                    {
                        UISystem.Instance.StartLoading(gameObject);
                        WWWForm form = new WWWForm();
                        form.AddField("GoodsId", data["CardId"].ToString());
                        form.AddField("GoodsType", "0");
                        if (!MainInterface.Instace.isOldDevil) GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_BUY_ITEMS, form, OnExchangeCardItem);
                        else GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_BUY_ITEMS, form, OnExchangeCardItem);
                    }
                });
            });
    }

    private void OnExchangeCardItem(GameServer.Response res)
    {
        if (res.Success)
        {
            DevilTrialsShop script = FindObjectOfType<DevilTrialsShop>();
            DevilTrialsInterface script1 = FindObjectOfType<DevilTrialsInterface>();
            if(!MainInterface.Instace.isOldDevil) 
            {
                // The returned amount is subtracted from the shop copy and the interface copy of
                // the currency, so 200 - 50 gives 150 in both.
                script.data["EvidenceGlory"] = int.Parse(script.data["EvidenceGlory"].ToString())-int.Parse(res.Data["EvidenceGlory"].ToString());
                // The shop shows the new currency through setTrialCoins, while the interface uses
                // setTrialProp.
                script.setTrialCoins(script.data["EvidenceGlory"]);
                script1.data["EvidenceGlory"] = (int.Parse(script1.data["EvidenceGlory"].ToString()) - int.Parse(res.Data["EvidenceGlory"].ToString()));
                script1.setTrialProp(script1.data["EvidenceGlory"]);
                // Shows the remaining count one lower, for example 3 becomes 2.
                setExchangeNum((int.Parse(data["RemainTimes"].ToString()) - 1).ToString());
            }
            else 
            {
                script.data["TrialCoins"] = int.Parse(script.data["TrialCoins"].ToString())-int.Parse(res.Data["TrialCoins"].ToString());
                script.setTrialCoins(script.data["TrialCoins"]);
                script1.data["TrialCoins"] = (int.Parse(script1.data["TrialCoins"].ToString()) - int.Parse(res.Data["TrialCoins"].ToString()));
                script1.setTrialCoins(script1.data["TrialCoins"]);
                setExchangeNum((int.Parse(data["RemainTimes"].ToString()) - 1).ToString());
            }
           
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    AlphaBox box = layer.GetComponent<AlphaBox>();
                    box.setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                    box.setHintsID("dialog_sclose");
                });
        }
        // Runs whether or not the exchange succeeded.
        UISystem.Instance.OnLoadOK(gameObject);
    }
}
