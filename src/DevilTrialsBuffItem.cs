/*
 * Shows one gain slot of the buff window. The window passes a UserGain entry through setData and
 * then calls updateData, which shows the name, price and icon and greys the exchange button when
 * IsBuy is 1. Clicking exchange on an unbought gain asks for confirmation. If the parent window
 * already holds a CurrentGain, a second prompt is shown before requestBuyBuff posts the gain id. A
 * successful reply marks the entry bought, updates the parent window's current buff and cash and
 * DevilTrialsInterface's current buff, and copies the cash into UserData.
 */
using UnityEngine;
using LitJson;

public class DevilTrialsBuffItem : MonoBehaviour
{
    public UITexture image;
    public UILabel price;
    public UILabel des;
    public UIButton exchange;
    
    private JsonData data;
    
    //执行这个函数传入data，将数据传入Buff预制体中。
    public void setData(JsonData data)
    {
        // updateData and the purchase methods read this, so setData must be called first.
        this.data = data;
    }
    
    private void setPrice(string price)
    {
        this.price.text = price;
    }

    private void setDescription(string des)
    {
        this.des.text = des;
    }

    private void setBuffIcon(string buffId)
    {
        ResourceSystem.LoadAsync("Imgs/anger/"+buffId,(Object texture)=> {
            image.mainTexture = texture as Texture;
            image.gameObject.SetActive(true);
        });
    }

    public void updateData()
    {
        setDescription(data["GainName"].ToString());
        setPrice(data["Price"].ToString());
        setBuffIcon(data["GainId"].ToString());
        // IsBuy is parsed as an integer, and only a value of 1 greys the button.
        Common.setGrayColor(transform.Find("btnExchange").GetComponent<UIButton>().gameObject, int.Parse(data["IsBuy"].ToString())==1);
    }

    private void OnExchangeItem()
    {
        // Bought entries, where IsBuy is not 0, ignore clicks.
        if(int.Parse(data["IsBuy"].ToString())==0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab",
            (UIMessageBox layer) =>
            {
                AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
                box.Init("buyBuffAsk", data["Price"].ToString());
                box.SetCallback(OnBuy);
            });
        }
    }

    private void OnBuy(int value)
    {
        if (value == 1)
        {
            // The parent window's CurrentGain decides whether the extra confirmation is needed
            // before buying.
            if(transform.GetComponentInParent<DevilTrialsBuff>().data["CurrentGain"]!=null)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab",
                (UIMessageBox layer) =>
                {
                    AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
                    box.Init("buyBuffPrompt");
                    box.SetCallback(requestBuyBuff);
                });
            }
            else
            {
                // With no current gain, the purchase is sent right away as if the second prompt
                // had been accepted.
                requestBuyBuff(1);
            }
        }
    }

    private void requestBuyBuff(int value)
    {
        if (value == 1 )
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("GianId", data["GainId"].ToString());
            if (!MainInterface.Instace.isOldDevil) GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_EXCHANGE_GAIN, form, responseBuyBuffItem);
            else GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_EXCHANGE_GAIN, form, responseBuyBuffItem);
        }
    }

    private void responseBuyBuffItem(GameServer.Response res)
    {   
        if(res.Success)
        {
            // Marking IsBuy "1" locally makes updateData grey the button and makes later clicks do
            // nothing.
            data["IsBuy"] = "1";
            updateData();
            DevilTrialsBuff script = transform.GetComponentInParent<DevilTrialsBuff>();
            script.setCurrentBuff(res.Data["CurrentGain"]);
            // The reply's Cash is subtracted as the amount spent, then setCash writes it back and
            // updates the label.
            script.data["Cash"] = int.Parse(script.data["Cash"].ToString())-int.Parse(res.Data["Cash"].ToString());
            script.setCash(script.data["Cash"]);
            FindObjectOfType<DevilTrialsInterface>().setCurrentBuff(res.Data["CurrentGain"]);
            UserData.Instance.Info.Cash = int.Parse(script.data["Cash"].ToString()); 
        }
        // Runs on failure too, ending the loading state started in requestBuyBuff.
        UISystem.Instance.OnLoadOK(gameObject);
    }
}
