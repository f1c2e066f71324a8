/*
 * Payment channel picker for a gift purchase. Init reveals an option for each channel listed under
 * the goods' pcs entries. Each channel click handler sets payChannel and moves the highlight mask,
 * and OnClickBuyBtn pays through StoreController with the chosen channel. Indices 0 to 3 of m_obj
 * and m_mask stand for bank card, ALIPAY_WEB, the 微信 literal and PAYPAL_EC.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

public class ChannelSwitchMessageBox : UIMessageBox
{
    public GameObject[] m_obj;
    public GameObject[] m_mask;
    public int currentChannel;
    private GoodsData goodsData;
    private string payChannel;
    private Func<Task> func;
    public void Init(GoodsData _goodsData, Func<Task> _func)
    {
        // Without goods there is nothing to pay for, so the box closes at once.
        if (_goodsData == null)
        {
            OnClickClose();
            return;
        }
        
        goodsData = _goodsData;
        func = _func;

        for (int i = 0; i < goodsData.data["pcs"].Count; i++)
        {
            if (goodsData.data["pcs"][i]["payChannel"].ToString() == "ALIPAY_WEB")  
            {
                m_obj[1].gameObject.SetActive(true);
            }
            else if (goodsData.data["pcs"][i]["payChannel"].ToString() == "PAYPAL_EC")  
            {
                m_obj[3].gameObject.SetActive(true);
            } 
            else if (goodsData.data["pcs"][i]["payChannel"].ToString() == "微信")  
            {
                m_obj[2].gameObject.SetActive(true);
            }

        }
    }
    
    public async Task OnClickBuyBtn()
    {
        // Nothing is sent until a channel with a non-empty name is chosen. The bank card option
        // sets an empty name.
        if (payChannel == null || payChannel == "")
        {
            return;
        }
        var resp = await Singleton<StoreController>.Instance.PayByPassportForGift(payChannel, goodsData); 
        // The Alipay path closes the box and then awaits the caller's callback. The other path
        // shows a loading screen, waits two seconds, reloads all battle pass info and fires the
        // refresh events, then ends the loading screen and closes the box.
        if (resp.isAlipay)
        {
            OnClickClose();
            await func();
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            await Task.Delay(2000);
            await BattlePassController.GetAllBattlePassInfo();
            BattlePassController.Trigger(eventName.updateBuyBattlePassWindows);
            BattlePassController.Trigger(eventName.updateBattlePassBonusPage);
            UISystem.Instance.OnLoadOK(gameObject);
            OnClickClose();
        }
    }
    
    public void OnClickClose()
    {
        Cancel();
    }
    private void OnClickToggle(int onClick)
    {
        // Clicking the channel that is already selected does nothing.
        if (onClick == currentChannel)
        {
            return;
        }
        m_mask[currentChannel].SetActive(false);
        m_mask[onClick].SetActive(true);
        currentChannel = onClick;
    }
    public void OnClickBankCard()
    {
        payChannel = "";
        OnClickToggle(0);
    }
    public void OnClickAlipay()
    {
        payChannel = "ALIPAY_WEB";
        OnClickToggle(1);
    }
    public void OnClickWeChatPay()
    {
        payChannel = "微信";
        OnClickToggle(2);
    }
    public void OnClickPayPal()
    {
        payChannel = "PAYPAL_EC";
        OnClickToggle(3);
    }
}
