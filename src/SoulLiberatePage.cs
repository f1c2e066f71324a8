/*
 * Drives a card-growth page with two modes, soul fetters and god grace, and isSoulSworn picks the
 * current one. The first time a mode opens, it requests that mode's data from the server and
 * caches the JSON reply; later openings redraw from the cache. Each redraw switches on the
 * matching page and button, rebuilds a grid of relation cards or camps, and fills four material
 * slots plus the coin and cash costs. Confirm sends an upgrade request; god grace first needs a
 * chosen, different camp and a second confirmation. On success it deducts the displayed costs
 * locally, sets isEnchantOver and opens an enchant window, and afterwards Refresh shows the result
 * instead of reloading.
 */
using UnityEngine;
using LitJson;
using System;
using System.Net.Sockets;
public class SoulLiberatePage : MonoBehaviour
{
    public GameObject[] m_pageList;
    public GameObject[] m_btnList;

    public EnhanceMaterial[] itemList;
    public UILabel m_cash;
    public UILabel m_coins;
    public UIButton m_confirmBtn;

    public UILabel m_lv;
    public UILabel m_addLv;
    public PropertyItem m_PageProp_1;
    public PropertyItem m_PageProp_2;
    public PropertyItem m_PageProp_3;

    public CommonReward[] cardList;

    public UILabel m_curCamp;
    public UILabel m_nextCamp;

    public GameObject m_preObjCamp;
    public UIGrid m_campItem;

    public UIGrid m_cardItem;
    public GameObject m_preObjCard;

    /// <summary>
    /// Camp entry now highlighted; OnSelectTab unhighlights it before highlighting the next one.
    /// </summary>
    private GraceFromGodItem m_graceFromGodItem;
    /// <summary>
    /// True until the first successful server reply for the soul-fetters mode; afterwards
    /// OnSoulPage redraws from the cached JSON instead of requesting again.
    /// </summary>
    bool firstInSoulPage = true;
    /// <summary>
    /// True until the first successful god-grace reply; afterwards OnGodPage redraws from
    /// CardGodSworn instead of requesting again.
    /// </summary>
    bool firstInGodPage = true;
    /// <summary>
    /// Selects the mode that Refresh, OnClickConfirmBtn, washCard and sureWash act on; each refresh
    /// method and reply handler sets it for its own mode.
    /// </summary>
    public bool isSoulSworn = true;
    /// <summary>
    /// Cached reply of the soul-fetters fetch; OnSoulSwornRefresh and showWashResult index into it,
    /// so a reply must have arrived first.
    /// </summary>
    JsonData CardSworn = null;
    /// <summary>
    /// Cached reply of the god-grace fetch, read by OnGraceFromGodRefresh.
    /// </summary>
    JsonData CardGodSworn = null;
    /// <summary>
    /// Camp id string of the chosen entry; stays null until OnSelectTab runs, and OnClearGodON
    /// treats null as no selection.
    /// </summary>
    private string selectCamp=null;
    /// <summary>
    /// Name of the card's camp before the change, captured just before the upgrade is sent so the
    /// result window can show both old and new names.
    /// </summary>
    private string oldCampName;
    private string selectCampName;
    /// <summary>
    /// Set by showCampResult so that OnGetUserCards opens the camp result only once, for the card
    /// list requested right after a camp change.
    /// </summary>
    private bool isUserCardUpdate = false;
    /// <summary>
    /// Set after a successful upgrade or through OnEnchantOver; the next Refresh clears it and
    /// shows a result window instead of reloading the page data.
    /// </summary>
    private bool isEnchantOver = false;
    /// <summary>
    /// Shows the soul-fetters mode, fetching its data only on the first visit.
    /// </summary>
    public void OnSoulPage()
    {
        if (firstInSoulPage)
        {
            ShowSelectCard();
        }
        else
        {
            OnSoulSwornRefresh();
        }
    }
    /// <summary>
    /// Shows the god-grace mode, fetching its data only on the first visit.
    /// </summary>
    public void OnGodPage()
    {
        if (firstInGodPage)
        {
            ShowSelectGodCard();
        }
        else
        {
            OnGraceFromGodRefresh();
        }
    }

    /// <summary>
    /// With isEnchantOver set, this clears the flag and opens the result window for the current
    /// mode. Otherwise it requests fresh data for the current mode, which redraws the page when the
    /// reply succeeds.
    /// </summary>
    public void Refresh()
    {
        if (isEnchantOver)
        {
            isEnchantOver = false;
           if (isSoulSworn)
            {
               showWashResult();
            }
            else
            {
                showCampResult();
            }
        }
        else
        {
            if (isSoulSworn)
                ShowSelectCard();
            else ShowSelectGodCard();
        }
    }

    /// <summary>
    /// Asks the server for this card's soul-fetters data; onSoulSwornResd caches the reply and
    /// draws the page.
    /// </summary>
    void ShowSelectCard()
    {
        WWWForm paramsForm = new WWWForm();
        paramsForm.AddField("userCardId", CardGrowthWindow.m_userCardInfo.UserCardId);
        GameServer.Instance.Request("SoulFetters.php?do=GetUserCardSoulFetters", paramsForm, onSoulSwornResd);
    }
    /// <summary>
    /// Asks the server for this card's god-grace data; onGraceFromGodResd caches the reply and
    /// draws the page.
    /// </summary>
    void ShowSelectGodCard()
    {
        WWWForm paramsForm = new WWWForm();
        paramsForm.AddField("userCardId", CardGrowthWindow.m_userCardInfo.UserCardId);
        GameServer.Instance.Request("GodGrace.php?do=GetUserCardGodGrace", paramsForm, onGraceFromGodResd);
    }

    /// <summary>
    /// On failure this only signals that loading finished, leaving the page and the cache
    /// unchanged.
    /// </summary>
    public void onSoulSwornResd(GameServer.Response ret)
    {
        if (ret.Success)
        {
            isSoulSworn = true;
            firstInSoulPage = false;
            CardSworn = ret.Data;
            OnSoulSwornRefresh();
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    void OnSoulSwornRefresh()
    {
        isSoulSworn = true;
        m_pageList[0].SetActive(true);
        m_pageList[1].SetActive(false);

        m_btnList[0].SetActive(true);
        m_btnList[1].SetActive(false);
        // Each stat row shows the current value, the value after the upgrade and the bonus.
        // Example: Attack 500 and AddAtk 40 show 500, 540 and +40.
        int addAtk = int.Parse(CardSworn["AtkHpInfo"]["AddAtk"].ToString());
        int addHp = int.Parse(CardSworn["AtkHpInfo"]["AddHp"].ToString());
        int nowAtk = int.Parse(CardSworn["Attack"].ToString());
        int nowHp = int.Parse(CardSworn["HP"].ToString());
        m_lv.text = "LV" + CardGrowthWindow.m_userCardInfo.Level;

        m_PageProp_1.m_propertyValue_1.text = nowAtk.ToString();
        m_PageProp_1.m_propertyValue_2.text = (addAtk + nowAtk).ToString();
        m_PageProp_1.m_propertyValue_3.text = "+" + addAtk;

        m_PageProp_2.m_propertyValue_1.text = nowHp.ToString();
        m_PageProp_2.m_propertyValue_2.text = (addHp + nowHp).ToString();
        m_PageProp_2.m_propertyValue_3.text = "+" + addHp;
        // Soul fetters shows only attack and HP, so the third property row is hidden.
        m_PageProp_3.gameObject.SetActive(false);
        
        m_coins.text = CardSworn["AtkHpInfo"]["Coins"].ToString();
        m_cash.text = CardSworn["AtkHpInfo"]["Cash"].ToString();
        JsonData datalistjson = CardSworn["AtkHpInfo"]["Props"];
        JsonData cardjson = CardSworn["AtkHpInfo"]["RelationCards"];
        Transform m_lineList1 = m_cardItem.transform;
        // Children are unparented before Destroy because Destroy takes effect later in the frame;
        // without this childCount would not drop and the loop would not end.
        while (m_cardItem.transform.childCount > 0)
        {
            Transform child = m_cardItem.transform.GetChild(0);
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
        for (int i = 0; i < cardjson.Count; i++)
        {
            GameObject itemObj = GameObject.Instantiate(m_preObjCard);
            itemObj.transform.parent = m_cardItem.transform;
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localPosition = new Vector3(0, 0, 0);
            itemObj.name = i.ToString();
            // Each relation-card entry is a card id and a state joined by an underscore, such as
            // "1001_0"; state "0" shows the mask over that card.
            string[] strs = cardjson[i].ToString().Split('_');
            string state=strs[1]; 
            CardData conf=  Singleton<CardDataBase>.Instance.GetCardForID(strs[0]);
            JsonData dataListJson = new JsonData();
            // Builds a reward description so that CommonReward draws the card icon, passing
            // AwardType 4 with the card id as AwardValue.
            dataListJson["AwardType"] = 4;
            dataListJson["AwardValue"] = strs[0];

            CommonReward reward=       itemObj.transform.Find("AwardItem").GetComponent<CommonReward>();
            reward.Init( dataListJson,false);

            itemObj.transform.Find("card_name").GetComponent<UILabel>().text =conf.CardName;

            Transform child2 = itemObj.transform.Find("mask");

            if (state == "0")
                child2.gameObject.SetActive(true);
            else
                child2.gameObject.SetActive(false);
        }
        // Fills exactly four material slots from Props, and slots past the end of the list get
        // zeros. HaveNum and NeedNum have their quotes stripped so that string-encoded numbers
        // show as plain digits, while PropId is passed as raw JSON text.
        for (int i = 0; i < 4; i++)
        {
            if (datalistjson.Count > i)
            {
                itemList[i].Init(datalistjson[i]["PropId"].ToJson(), datalistjson[i]["HaveNum"].ToJson().Replace("\"", ""), datalistjson[i]["NeedNum"].ToJson().Replace("\"", ""));
            }
            else
            {
                itemList[i].Init("0", "0", "0");
            }
        }
        // Lays the newly added items out in the grid.
        m_cardItem.Reposition();
    }

    /// <summary>
    /// Caches the god-grace reply and draws that mode; on failure it only signals that loading
    /// finished.
    /// </summary>
    private void onGraceFromGodResd(GameServer.Response ret)
    {
        if (ret.Success)
        {
            isSoulSworn = false;
            firstInGodPage = false;
            CardGodSworn = ret.Data;
            OnGraceFromGodRefresh();
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    void OnGraceFromGodRefresh()
    {
        isSoulSworn = false;
        m_pageList[0].SetActive(false);
        m_pageList[1].SetActive(true);

        m_btnList[0].SetActive(false);
        m_btnList[1].SetActive(true);
        // The current camp name comes from looking up the card's GodGraceCamp id in UserData.
        m_curCamp.text = UserData.Instance.FindForID(CardGrowthWindow.m_userCardInfo.GodGraceCamp.ToString()).Name;
 
        m_coins.text = CardGodSworn["cardGraceInfo"]["Coins"].ToString();
        m_cash.text = CardGodSworn["cardGraceInfo"]["Cash"].ToString();
        JsonData datalistjson = CardGodSworn["cardGraceInfo"]["Props"];
        JsonData cardjson = CardGodSworn["cardGraceInfo"]["Camps"];
        Transform m_lineList1 = m_campItem.transform;
        // Old entries are detached before Destroy, and the loop below relies on this: it finds
        // each new item with GetChild(i), so child i must be the i-th new item.
        while (m_campItem.transform.childCount > 0)
        {
            Transform child = m_campItem.transform.GetChild(0);
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }

        for (int i = 0; i < cardjson.Count; i++)
        {
            GameObject itemObj = GameObject.Instantiate(m_preObjCamp);
            itemObj.transform.parent = m_campItem.transform;
            itemObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            itemObj.transform.localPosition = new Vector3(0, 0, 0);
            itemObj.name = i.ToString();
            string campName = cardjson[i].ToString();
            // Each camp entry gets its name, OnSelectTab as its callback and its index as its id;
            // only the first entry receives true as the last argument.
            m_campItem.transform.GetChild(i).GetComponent<GraceFromGodItem>().Init(campName, OnSelectTab, i.ToString(), i == 0);
        }

        // Same four-slot material fill as the soul-fetters page, with zeros for missing entries.
        for (int i = 0; i < 4; i++)
        {
            if (datalistjson.Count > i)
            {
                itemList[i].Init(datalistjson[i]["PropId"].ToJson(), datalistjson[i]["HaveNum"].ToJson().Replace("\"", ""), datalistjson[i]["NeedNum"].ToJson().Replace("\"", ""));
            }
            else
            {
                itemList[i].Init("0", "0", "0");
            }
        }
        m_campItem.Reposition();
    }

    /// <summary>
    /// Switches the highlighted camp entry. Picking the entry already highlighted returns early,
    /// except for the entry named "0", which passes through and is highlighted again. Otherwise the
    /// previous entry is unhighlighted, the new camp id and name are stored, and the name is shown
    /// as the next camp.
    /// </summary>
    public void OnSelectTab(GraceFromGodItem Camp)
    {
        if (m_graceFromGodItem)
        {
            if (m_graceFromGodItem.name == Camp.name && Camp.name != "0")
            {
               return;
            }
                m_graceFromGodItem.OnSelectTab(false);
         }
        selectCamp = Camp.id;
        selectCampName = Camp.Campname;
        m_nextCamp.text = selectCampName;
        m_graceFromGodItem = Camp;
        m_graceFromGodItem.OnSelectTab(true);
    }

    /// <summary>
    /// Opens the soul-fetters result window with the cached attack and HP values for the card that
    /// was current when this was called.
    /// </summary>
    void showWashResult()
    {
        var curUserCardInfo = CardGrowthWindow.m_userCardInfo;
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", delegate (UIWindow layer)
        {
           
            StrengthenResult newLayer = layer.GetComponent<StrengthenResult>();
            int addAtk = int.Parse(CardSworn["AtkHpInfo"]["AddAtk"].ToString());
            int addHp = int.Parse(CardSworn["AtkHpInfo"]["AddHp"].ToString());
            int nowAtk = int.Parse(CardSworn["Attack"].ToString());
            int nowHp = int.Parse(CardSworn["HP"].ToString());
            newLayer.SoulSwornCard(curUserCardInfo.UserCardId,addAtk, addHp, nowAtk, nowHp);
        });
    }
    /// <summary>
    /// Starts reloading the card group and the card list, and sets isUserCardUpdate so that
    /// OnGetUserCards shows the camp change once the cards arrive.
    /// </summary>
    void showCampResult()
    {
        Debug.LogWarning("selectCampName" + selectCampName);
        UserData.Instance.RequestUserCardGroup();
        UserData.Instance.RequestUserCards();
        isUserCardUpdate = true;
        
    }
    /// <summary>
    /// Acts only when isUserCardUpdate is set and the reply succeeded; a failed reply leaves the
    /// flag set. It replaces the static card info with the reloaded entry for the same id, then
    /// shows the old and new camp names.
    /// </summary>
    private void OnGetUserCards(GameServer.Response ret)
    {
        if (!isUserCardUpdate)
            return;
        if (!ret.Success)
        {
            return;
        }
        isUserCardUpdate = false;
        string cardId = CardGrowthWindow.m_userCardInfo.UserCardId;

        CardGrowthWindow.m_userCardInfo = UserData.Instance.Cards.GetUserCardInfo(cardId);
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", delegate (UIWindow layer)
        {
            StrengthenResult newLayer = layer.GetComponent<StrengthenResult>();
            newLayer.CardCamp(CardGrowthWindow.m_userCardInfo.UserCardId, oldCampName, selectCampName);
        });
    }
    /// <summary>
    /// Routes the confirm button to the handler for the current mode.
    /// </summary>
    public void OnClickConfirmBtn()
    {
        if (isSoulSworn)
        {
            OnClearON();
        }
        else
        {
            OnClearGodON();
        }
    }
    private void OnClearON()
    {
        var curUserCardInfo = CardGrowthWindow.m_userCardInfo;
        washCard();
    }

    /// <summary>
    /// Checks run in order: first whether no camp is chosen, then whether the chosen camp equals
    /// the card's current GodGraceCamp. Either case shows a message box and sends nothing. Only a
    /// different camp records oldCampName and goes on.
    /// </summary>
    private void OnClearGodON()
    {
        var curUserCardInfo = CardGrowthWindow.m_userCardInfo;
        if (selectCamp == null)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                AlphaBox newLayer = layer.GetComponent<AlphaBox>();
                newLayer.Init("GracefromGod_NotSelectCamp", "dialog_sclose");
            });
        }
        else
        {
            if (int.Parse(selectCamp) == curUserCardInfo.GodGraceCamp)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
                {
                    AlphaBox newLayer = layer.GetComponent<AlphaBox>();
                    newLayer.Init("GracefromGod_CampRepetition", "dialog_sclose");
                    newLayer.setFormatInfo(new string[] { selectCampName });
                });
            }
            else
            {
                oldCampName = UserData.Instance.FindForID(curUserCardInfo.GodGraceCamp.ToString()).Name;
                washCard();
            }
        }
    }

    /// <summary>
    /// Soul fetters upgrades at once. God grace first shows an agree/cancel box naming the chosen
    /// camp, and only a callback result of 1 sends the request.
    /// </summary>
    private void washCard()
    {
        if (isSoulSworn)
            sureWash(1);
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
            {
                AgreeCancelBox newLayer = layer.GetComponent<AgreeCancelBox>();
                newLayer.Init("GracefromGod_SecondConfirmation");
                newLayer.Format(new string[] { selectCampName });
                Debug.LogWarning("selectCampName" + selectCampName);
                newLayer.SetCallback(delegate (int ret)
                {
                    if (ret == 1)
                    {
                        sureWash(1);
                    }
                });
            });
        }
    }

    /// <summary>
    /// Sends the upgrade for the current mode only when ret is 1; god grace also posts the chosen
    /// camp id.
    /// </summary>
    private void sureWash(int ret)
    {
        if (ret == 1)
        {
            if (isSoulSworn)
            {
                WWWForm paramsForm = new WWWForm();
                paramsForm.AddField("userCardId", CardGrowthWindow.m_userCardInfo.UserCardId);
                GameServer.Instance.Request("SoulFetters.php?do=UpgradeCardSoulFetters", paramsForm, washCardRes);
            }
            else
            {
                WWWForm paramsForm = new WWWForm();
                paramsForm.AddField("userCardId", CardGrowthWindow.m_userCardInfo.UserCardId);
                paramsForm.AddField("Camp", selectCamp);
                GameServer.Instance.Request("GodGrace.php?do=UpgradeCardGodGrace", paramsForm, washCardCampRes);
            }
        }
    }

    /// <summary>
    /// On success this marks the enchant as done and subtracts the costs still shown in m_coins and
    /// m_cash from the local currency, so those labels must hold this upgrade's costs. It then
    /// refreshes the growth window and opens the enchant window with the card's info.
    /// </summary>
    private void washCardCampRes(GameServer.Response ret)
    {
        if (ret.Success)
        {
            isEnchantOver = true;
            UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(CardGrowthWindow.m_userCardInfo.UserCardId);
            UserData.Instance.Info.Coins -= int.Parse(m_coins.text);
            UserData.Instance.Info.Cash -= int.Parse(m_cash.text);

            CardGrowthWindow cgw = UISystem.Instance.FindWindow<CardGrowthWindow>();
            cgw.RefreshCardObject();
            cgw.UpdateCurrency();

            UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate (UIWindow layer)
            {
                CardRuneBornWindow childWindow = layer as CardRuneBornWindow;
                childWindow.InitEnchant(userCardInfo);
            });
            isSoulSworn = false;
        }
    }

    /// <summary>
    /// Unlike the camp handler, this requests the card list and signals that loading finished
    /// whether or not the upgrade succeeded. On success it does the same cost deduction and opens
    /// the same windows.
    /// </summary>
    private void washCardRes(GameServer.Response ret)
    {
        UserData.Instance.RequestUserCards();
        UISystem.Instance.OnLoadOK(gameObject);

        if (ret.Success)
        {
            isEnchantOver = true;
            UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(CardGrowthWindow.m_userCardInfo.UserCardId);
            UserData.Instance.Info.Coins -= int.Parse(m_coins.text);
            UserData.Instance.Info.Cash -= int.Parse(m_cash.text);

            CardGrowthWindow cgw = UISystem.Instance.FindWindow<CardGrowthWindow>();
            cgw.RefreshCardObject();
            cgw.UpdateCurrency();

            UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate (UIWindow layer)
            {
                CardRuneBornWindow childWindow = layer as CardRuneBornWindow;
                childWindow.InitEnchant(userCardInfo);
            });
        }
    }

    /// <summary>
    /// Lets other code mark the enchant as finished so that the next Refresh shows the result.
    /// </summary>
    public void OnEnchantOver()
    {
        isEnchantOver = true;
    }
}
