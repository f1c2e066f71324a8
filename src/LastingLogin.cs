/*
 * Shows a consecutive-login reward window. LastingLogin asks the server for activity info on load,
 * registers AddObjCallBack so DynamisObj can initialise each created object as a LastingLoginItem,
 * and shows the last entry's card through CardAward. An item claims its reward by sending
 * NetGetActReward upward with its range. The reply is credited to UserData and queued in
 * BonusShow, and the activity info is then requested again so OnGetActInfo redraws. A failed or
 * errored reply closes the window through Backward.
 */
using System;
using UnityEngine;
using LitJson;

public class CardAward : MonoBehaviour
{
    /// <summary>
    /// Stored even when the card is unknown, so OnClickCard always uses the id passed last.
    /// </summary>
    string m_n32ID;
    CardObject cardObject;
    public void Init(string id)
    {
        // Removes the card built by an earlier Init, so repeated calls (each OnGetActInfo) do not
        // stack cards.
        CardObject.Destroy(cardObject);
        CardData carddata = Singleton<CardDataBase>.Instance.GetCardForID(id);
        m_n32ID = id;
        // An unknown id hides the whole award object; LastingLogin reactivates it before every
        // Init.
        if (carddata == null)
        {
            gameObject.SetActive(false);
            return;
        }
        cardObject = CardObject.Create(CardObject.Type.Middle, transform);
        cardObject.Init(carddata, 0);
    }

    /// <summary>
    /// Opens base card details for the stored id, with the remaining arguments zero or empty.
    /// </summary>
    void OnClickCard()
    {
        CardRuneDetailsWindow.ShowBaseCard(m_n32ID, 0, "", "", 0, 0);
    }
}

public class LastingLogin : UIWindow
{
    public CardAward m_cardAward;
    public DynamisObj m_DynamisObj;

    JsonData m_JsData;


    protected override void OnLoad(UISystem.Navigation op)
    {
        // Starts the loading state, which OnGetActInfo ends with OnLoadOK when the reply arrives.
        op.startLoading = true;
        // The callback is set before the request, so it is in place when m_DynamisObj.Init runs in
        // OnGetActInfo.
        m_DynamisObj.m_CreateObjCallback = new DynamisObj.CreateObjCallback(AddObjCallBack);
        GameServer.Instance.Request("lastingLogin.php?do=GetActInfo", null, OnGetActInfo);
    }

    void OnGetActInfo(GameServer.Response res)
    {
        // Loading ends before the success check, so a failed reply leaves no loading state behind.
        UISystem.Instance.OnLoadOK(gameObject);

        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        m_JsData = res.Data["actInfo"];

        bool bAdd = false;
        int reset;
        // If no entry has status "1", the user info is requested again.
        for (int i = 0; i < m_JsData.Count; i++)
        {
            if (m_JsData[i]["status"].ToString() == "1")
            {
                bAdd = true;
            }
        }
        if (!bAdd)
        {
            UserData.Instance.RequestUserInfo();
        }
        m_DynamisObj.Init(m_JsData);
        reset = m_JsData.Count;
        m_cardAward.gameObject.SetActive(true);
        // The award card shows the last entry's id, e.g. with 7 entries it is entry 6; with zero
        // entries the object stays active but Init is not called.
        if (reset != 0)
        {
            m_cardAward.Init(m_JsData[reset - 1]["id"].ToString());
        }
    }

    void AddObjCallBack(GameObject obj, JsonData data)
    {
        obj.GetComponent<LastingLoginItem>().Init(data);
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Reached through SendMessageUpwards from LastingLoginItem; the item's range is posted as the
    /// Days field.
    /// </summary>
    void NetGetActReward(string range)
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Days", range);
        GameServer.Instance.Request("lastingLogin.php?do=GetActReward", form, RNetGetActReward);
    }

    /// <summary>
    /// Each currency key is added to UserData.Info and queued in BonusShow as name_amount, e.g.
    /// Coins 500 becomes "Coins_500"; zero amounts are skipped. Cards and chips are only queued,
    /// and only when their id is found in CardDataBase.
    /// </summary>
    void RNetGetActReward(GameServer.Response res)
    {
        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        DebugLog.Log(res.ToString());
        bool bAdd = false;
        if (res.Data["lastingLoginReward"].Contains("Coins"))
        {
            int coins = int.Parse(res.Data["lastingLoginReward"]["Coins"].ToString());
            if (coins != 0)
            {
                bAdd = true;
                UserData.Instance.Info.Coins += coins;
                BonusShow.AddBonus("Coins" + "_" + coins.ToString());
            }
        }

        if (res.Data["lastingLoginReward"].Contains("Cash"))
        {
            int cashs = int.Parse(res.Data["lastingLoginReward"]["Cash"].ToString());
            if (cashs != 0)
            {
                bAdd = true;
                UserData.Instance.Info.Cash += cashs;
                BonusShow.AddBonus("Cash" + "_" + cashs.ToString());
            }
        }

        if (res.Data["lastingLoginReward"].Contains("InoriStone"))
        {
            int inoristone = int.Parse(res.Data["lastingLoginReward"]["InoriStone"].ToString());
            if (inoristone != 0)
            {
                bAdd = true;
                UserData.Instance.Info.InoriStone += inoristone;
                BonusShow.AddBonus("InoriStone" + "_" + inoristone.ToString());
            }
        }

        if (res.Data["lastingLoginReward"].Contains("Ticket"))
        {
            int tickets = int.Parse(res.Data["lastingLoginReward"]["Ticket"].ToString());
            if (tickets != 0)
            {
                bAdd = true;
                UserData.Instance.Info.Ticket += tickets;
                BonusShow.AddBonus("Ticket" + "_" + tickets.ToString());
            }
        }

        if (res.Data["lastingLoginReward"].Contains("Card"))
        {
            for (int i = 0; i < res.Data["lastingLoginReward"]["Card"].Count; i++)
            {
                if (Singleton<CardDataBase>.Instance.GetCardForID(res.Data["lastingLoginReward"]["Card"][i]["CardId"].ToString()) != null)
                {
                    bAdd = true;
                    BonusShow.AddBonus("Card" + "_" + res.Data["lastingLoginReward"]["Card"][i]["CardId"].ToString());
                }
            }
        }

        if (res.Data["lastingLoginReward"].Contains("CardChips"))
        {
            for (int i = 0; i < res.Data["lastingLoginReward"]["CardChips"].Count; i++)
            {
                if (Singleton<CardDataBase>.Instance.GetCardForID(res.Data["lastingLoginReward"]["CardChips"][i]["ChipId"].ToString()) != null)
                {
                    if (res.Data["lastingLoginReward"]["CardChips"][i].Contains("ChipId") && res.Data["lastingLoginReward"]["CardChips"][i].Contains("Num"))
                    {
                        bAdd = true;
                        // Chips are queued as CardChip_id_num, e.g. id 12 with Num 3 gives
                        // "CardChip_12_3".
                        BonusShow.AddBonus("CardChip" + "_" + res.Data["lastingLoginReward"]["CardChips"][i]["ChipId"].ToString() + "_" + res.Data["lastingLoginReward"]["CardChips"][i]["Num"].ToString());
                    }
                }
            }
        }
        // BonusShow.Show runs only if at least one reward was queued.
        if (bAdd)
        {
            BonusShow.Show();
        }
        // Requesting the info again lets OnGetActInfo redraw item states and the award card after
        // a claim.
        GameServer.Instance.Request("lastingLogin.php?do=GetActInfo", null, OnGetActInfo);
    }
}
