/*
 * Requests the shop's item list, fills a grid with one PalaceShopItem per entry and sizes a bottom
 * collider to the grid's rows. Each purchase goes through a confirm dialog and then a server
 * request. On success the local balance, the item's remaining count in ItemDic and the header
 * counters are updated without fetching again. The HP, energy and ticket buttons go through
 * EndlessPalaceControl.OnBuyItem and raise the matching value up to its maximum. UpdateTopDisplay
 * refreshes this panel's labels and the parent UIEndlessPalace window's as well.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class PalaceShop : MonoBehaviour
{
    public UIGrid mGird;
    public GameObject mItemPre;
    public Transform mBottomCollider;
    public UILabel mLab_Ticket;
    public UILabel mLab_HolySpirit;
    public UILabel mLab_LifePoint;
    public UILabel mLab_ActionPower;
    public UILabel mLab_Deamo;
    /// <summary>
    /// The scroll panel's position and clip range are saved when the data arrives and restored
    /// after Reposition, so the list starts from the same view.
    /// </summary>
    private Vector3 startPos;
    private Vector4 clipPos;
    /// <summary>
    /// Remaining purchases for each item, where -1 means no limit.
    /// </summary>
    private Dictionary<PalaceShopItem, int> ItemDic;

    public void Init()
    {
        UpdateTopDisplay();
        // The loading state is tied to the enclosing UIWindow and ends in the callback on every
        // reply.
        UISystem.Instance.StartLoading(GetComponentInParent<UIWindow>().gameObject);
        Singleton<EndlessPalaceControl>.Instance.RequestShopData(delegate(GameServer.Response res)
        {
            UISystem.Instance.OnLoadOK(GetComponentInParent<UIWindow>().gameObject);
            // A reply that isn't successful closes the panel.
            if (!res.Success)
            {
                OnClikcedClose();
                return;
            }
            startPos = mGird.transform.parent.GetComponent<UIPanel>().transform.localPosition;
            clipPos = mGird.transform.parent.GetComponent<UIPanel>().clipRange;
            ItemDic = new Dictionary<PalaceShopItem, int>();
            JsonData jsonData = res.Data["StoreProps"];
            if (jsonData.IsArray && jsonData.Count != 0)
            {
                for (int i = 0; i < jsonData.Count; i++)
                {
                    JsonData jsonData2 = jsonData[i];
                    int num;
                    // A BuyTimes of 0 means no limit, stored as -1. Otherwise the remaining count
                    // is BuyTimes minus HaveBuyTimes; for example, 5 and 2 give 3.
                    if (int.Parse(jsonData2["BuyTimes"].ToString()) == 0)
                    {
                        num = -1;
                    }
                    else
                    {
                        num = int.Parse(jsonData2["BuyTimes"].ToString()) - int.Parse(jsonData2["HaveBuyTimes"].ToString());
                    }
                    GameObject gameObject = UnityEngine.Object.Instantiate(mItemPre, mGird.transform);
                    PalaceShopItem component = gameObject.GetComponent<PalaceShopItem>();
                    component.Init(jsonData2, num, OnBuyItem);
                    ItemDic.Add(component, num);
                }
                // The row count is rounded up and multiplied by the cell height. For example, 7
                // items at 3 per line make 3 rows, while 6 items make exactly 2.
                float y = (ItemDic.Count % mGird.maxPerLine == 0) ? ((float)ItemDic.Count / mGird.maxPerLine * mGird.cellHeight) : ((ItemDic.Count / mGird.maxPerLine + 1) * mGird.cellHeight);
                Vector3 localScale = mBottomCollider.localScale;
                localScale.y = y;
                mBottomCollider.localScale = localScale;
                mGird.Reposition();
                mGird.transform.parent.GetComponent<UIPanel>().transform.localPosition = startPos;
                mGird.transform.parent.GetComponent<UIPanel>().clipRange = clipPos;
            }

        });
    }

    public void UpdateTopDisplay()
    {
        mLab_Ticket.text = Singleton<EndlessPalaceData>.Instance.GetTicketDisplay();
        mLab_HolySpirit.text = Singleton<EndlessPalaceData>.Instance.GetHolySpiritDisplay();
        mLab_LifePoint.text = Singleton<EndlessPalaceData>.Instance.GetLifePointDisplay();
        mLab_ActionPower.text = Singleton<EndlessPalaceData>.Instance.GetActionPowerDisplay();
        mLab_Deamo.text = UserData.Instance.Info.Cash.ToString();
        UISystem.Instance.FindWindow<UIEndlessPalace>().UpdateTopDisplay();
    }

    private void OnBuyItem(PalaceShopItem item)
    {
        JsonData data = item.GetData();
        string name = item.GetName();
        string cancel = LanguageSystem.Instance.IDTable.GetUIString("cancel");
        string splush = LanguageSystem.Instance.IDTable.GetUIString("agree");
        string content = "";
        // The pay type picks the prompt text: 1, 2 or 3 each select a different localized string,
        // and any other value leaves the prompt empty.
        switch (item.GetPayType())
        {
            case 1:
                content = string.Format(LanguageSystem.Instance.IDTable.GetUIString("BuyItemNeedCoinNum"), name, data["Price"].ToString());
                break;
            case 2:
                content = string.Format(LanguageSystem.Instance.IDTable.GetUIString("BuyItemNeedDiamondsNum"), name, data["Price"].ToString());
                break;
            case 3:
                content = string.Format(LanguageSystem.Instance.IDTable.GetUIString("BuyItemNeedHolySpriteNum"), name, data["Price"].ToString());
                break;
        }
        Singleton<EndlessPalaceControl>.Instance.ShowTipWindow(name, content, cancel, splush, delegate (int clickEvent)
        {
            // A click event of 0 sends nothing.
            if (clickEvent == 0)
            {
                return;
            }
            // These are parsed inside the callback, so a malformed entry fails only after the
            // player confirms.
            int AwardType = int.Parse(data["AwardType"].ToString());
            int AwardValue = int.Parse(data["AwardValue"].ToString());
            int Price = int.Parse(data["Price"].ToString());
            UISystem.Instance.StartLoading(base.gameObject);
            WWWForm wWWForm = new WWWForm();
            wWWForm.AddField("AwardValue", AwardValue);
            wWWForm.AddField("AwardType", AwardType);
            GameServer.Instance.Request("palace.php?do=buy", wWWForm, delegate (GameServer.Response res)
            {
                UISystem.Instance.OnLoadOK(base.gameObject);
                if (!res.Success || res.NetError)
                {
                    return;
                }
                Singleton<EndlessPalaceControl>.Instance.ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_devilTrialsBuyOk"));
                // Takes the price off the matching local balance, chosen here by the entry's
                // Paytype field. No fresh totals are fetched.
                switch (int.Parse(data["Paytype"].ToString()))
                {
                    case 1:
                        UserData.Instance.Info.Coins -= Price;
                        break;
                    case 2:
                        UserData.Instance.Info.Cash -= Price;
                        break;
                    case 3:
                        Singleton<EndlessPalaceData>.Instance.HolySpirit_Now -= Price;
                        break;
                }
                // Only AwardType 2 adds to a local balance, raising Cash by AwardValue.
                if (AwardType == 2)
                {
                    UserData.Instance.Info.Cash += AwardValue;
                }
                // A count of -1 stays -1; otherwise one purchase is counted, so 3 becomes 2.
                if (ItemDic[item] != -1)
                {
                    ItemDic[item]--;
                }
                item.UpdateLimitDisplay(ItemDic[item]);
                UpdateTopDisplay();

            });
        });
    }

    public void OnClickedBuyHP()
    {
        int Price = Singleton<EndlessPalaceData>.Instance.LifePoint_Price;
        // Passes id 9002 and the price. A result of 0 takes Cash off and adds LifePoint_BuyNum,
        // clamped to LifePoint_Max; for example, 8 plus 5 with a maximum of 10 gives 10.
        Singleton<EndlessPalaceControl>.Instance.OnBuyItem(9002, Price, delegate (int res)
        {
            if (res == 0)
            {
                UserData.Instance.Info.Cash -= Price;
                Singleton<EndlessPalaceData>.Instance.LifePoint_Now += Singleton<EndlessPalaceData>.Instance.LifePoint_BuyNum;
                if (Singleton<EndlessPalaceData>.Instance.LifePoint_Now > Singleton<EndlessPalaceData>.Instance.LifePoint_Max)
                {
                    Singleton<EndlessPalaceData>.Instance.LifePoint_Now = Singleton<EndlessPalaceData>.Instance.LifePoint_Max;
                }
                UpdateTopDisplay();
            }
        });
    }

    public void OnClicekdBuyEnergy()
    {
        int Price = Singleton<EndlessPalaceData>.Instance.ActionPower_Price;
        // Works like the HP purchase, with id 9003 and the action power values.
        Singleton<EndlessPalaceControl>.Instance.OnBuyItem(9003, Price, delegate (int res)
        {
            if (res == 0)
            {
                UserData.Instance.Info.Cash -= Price;
                Singleton<EndlessPalaceData>.Instance.ActionPower_Now += Singleton<EndlessPalaceData>.Instance.ActionPower_BuyNum;
                if (Singleton<EndlessPalaceData>.Instance.ActionPower_Now > Singleton<EndlessPalaceData>.Instance.ActionPower_Max)
                {
                    Singleton<EndlessPalaceData>.Instance.ActionPower_Now = Singleton<EndlessPalaceData>.Instance.ActionPower_Max;
                }
                UpdateTopDisplay();
            }
        });
    }

    public void OnClickedBuyHicket()
    {
        int Price = Singleton<EndlessPalaceData>.Instance.Ticket_Price;
        // Works like the HP purchase, with id 9001 and the ticket values.
        Singleton<EndlessPalaceControl>.Instance.OnBuyItem(9001, Price, delegate (int res)
        {
            if (res == 0)
            {
                UserData.Instance.Info.Cash -= Price;
                Singleton<EndlessPalaceData>.Instance.Ticket_Now += Singleton<EndlessPalaceData>.Instance.Ticket_BuyNum;
                if (Singleton<EndlessPalaceData>.Instance.Ticket_Now > Singleton<EndlessPalaceData>.Instance.Ticket_Max)
                {
                    Singleton<EndlessPalaceData>.Instance.Ticket_Now = Singleton<EndlessPalaceData>.Instance.Ticket_Max;
                }
                UpdateTopDisplay();
            }
        });
    }

    public void OnClickedBuyDiamo()
    {
        Singleton<EndlessPalaceControl>.Instance.BuyDiamo();
    }

    public void OnClikcedClose()
    {
        // Destroys the whole panel. Init also calls this when the shop request fails.
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
