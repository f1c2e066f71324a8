/*
 * Runs the card decomposition screen. On load it asks the server for decomposition info, then
 * fills a progress bar, the daily remaining count and three reward tiers. The player picks cards
 * in a selection window that shares m_CardData, and the IDs in m_CardData.m_strIDs are what the
 * card list shows and what gets sent to the server. After a successful decomposition the selection
 * is cleared, a result window opens and the info is requested again, so the bar and tiers are
 * rebuilt from fresh data. DecInfo is only set when the info response arrives, and both
 * OnClickSelectCard and OnCanSelect read it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using LitJson;
using static UISystem;

/// <summary>
/// 卡牌分解界面
/// </summary>
public class CardDecompose : UIWindow
{
    private GameObject m_pobjElement;
    public GameObject m_objCardElement;
    public Transform m_pobjParent;
    public UISprite m_bar;
    public UILabel m_pobjDecoNum;
    public UILabel m_pobjReminNum;
    public UILabel m_pobjHasSelect;
    public UILabel m_pobjCanGet;
    public UILabel m_pobjCanGetNum;
    public GameObject rulsInfo;
    /// <summary>
    /// Indexed by tier after thresholds are sorted, so slot 0 is always the lowest threshold; check
    /// marks a tier not yet reached, checkreach one that is reached.
    /// </summary>
    public UISprite[] check = new UISprite[3];
    public UISprite[] checkreach = new UISprite[3];
    public GameObject[] Items = new GameObject[3];
    /// <summary>
    /// Holds the current selection in m_strIDs and the filter callbacks; it is handed to the
    /// selection window in OnClickSelectCard, and decomposition sends these IDs.
    /// </summary>
    private SelectElementData m_CardData = new SelectElementData();
    public GameObject mCurrentMenu;
    public DynamisObj m_DynamisObj_Card;
    /// <summary>
    /// Body of the GetDecInfo response; null until the first response, and replaced after each
    /// successful decomposition.
    /// </summary>
    JsonData DecInfo;
    protected override void OnLoad(Navigation op)
    {
        m_pobjCanGet.text = (LanguageSystem.Instance.IDTable.GetUIString("UI_FragDecompose_CanGet"));
        setSelectNum(0);
        UISystem.Instance.StartLoading(this.gameObject);
        // Set before any Init call so every element the list creates gets its card set from the ID
        // string it was built with.
        m_DynamisObj_Card.m_CreateObjCallback = new DynamisObj.CreateObjCallback(AddObjCallBack_Card);
        WWWForm wwwform = new WWWForm();
        // The response goes to the NetDecCards(Response) overload, which also ends the loading
        // state started above.
        GameServer.Instance.Request("cardchip.php?do=GetDecInfo", wwwform, NetDecCards);

    }
    public void AddObjCallBack_Card(GameObject obj, JsonData data)
    {
        // data is one entry of the array built in DynamisAddCards, i.e. a user card ID.
        String strID = data.ToString();
        obj.GetComponent<PreyCardRune>().SetCard(strID);
    }

    public void DynamisAddCards()
    {
        // Starts empty so that with nothing selected the list is cleared and the count shows 0.
        JsonData selectedIds = JsonMapper.ToObject("[]");
        string[] strPreys = null;

        strPreys = m_CardData.m_strIDs.ToArray();

        if (strPreys.Length == 0)
        {
        }
        else
        {
            for (int i = 0; i < strPreys.Length; ++i)
            {
                selectedIds.Add(strPreys[i]);
            }
        }



        m_DynamisObj_Card.Init(selectedIds);
        // Both the "has selected" label and the can-get number show this same count.
        setSelectNum(selectedIds.Count);
    }

    public void setSelectNum(int num)
    {
        m_pobjHasSelect.text = LanguageSystem.Instance.IDTable.GetUIString("UI_FragDecompose_HasSelect") + " " + num.ToString();
		m_pobjCanGetNum.text = num.ToString () ?? "";
        
    }
    public void NetDecCards(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        // For the "en" client language the menu object is hidden.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            mCurrentMenu.gameObject.SetActive(false);
        }
        DecInfo = ret.Body;
        m_pobjDecoNum.text = DecInfo["info"]["decNum"].ToString();
        m_pobjReminNum.text = LanguageSystem.Instance.IDTable.GetUIString("UI_FragDecompose_ReminNum") + DecInfo["info"]["DayDec"].ToString();
        JsonData Award = DecInfo["award"];
        // Award keys are the tier thresholds as strings; each value is the list of awards for that
        // tier.
        IDictionary myDictionary = Award;
        // Room for exactly three tiers; a fourth key would make thresholds[j] go out of range.
        int[] thresholds = new int[3];
        int j = 0;
        foreach (DictionaryEntry item in myDictionary)
        {
            thresholds[j] = int.Parse(item.Key.ToString());
            j++;

        }
        // Dictionary order is not numeric, so sort ascending: keys "60", "20", "40" give [20, 40,
        // 60] and Items[0] shows the 20 tier.
        Array.Sort(thresholds);
        int decNum = int.Parse(DecInfo["info"]["decNum"].ToString());

        // Bar width scales decNum against the highest tier, which sits in thresholds[2] after the sort;
        // 645 is the full width. Example: decNum 30 with top tier 60 gives 322. Integer division
        // truncates, and a decNum above the top tier makes the bar wider than 645.
        int barsize = (645 * decNum )/ thresholds[2];

        m_bar.transform.localScale = new Vector3(barsize, 16, 0);

        for (int i = 0; i < 3; i++)
        {
            // The key is rebuilt from the int, so it must match the server key's text exactly.
            JsonData tierAwards = Award[thresholds[i].ToString()];
            UIPanel mask = Items[i].transform.Find("Mask").GetComponent<UIPanel>();
            UILabel titleNum = Items[i].transform.Find("num").GetComponent<UILabel>();
            UILabel fragmentNum = Items[i].transform.Find("SuipianNum").GetComponent<UILabel>();
            UILabel gemNum = Items[i].transform.Find("gemNUm").GetComponent<UILabel>();
            titleNum.text = thresholds[i].ToString();
            // AwardType "2" fills the gem label from AwardValue and "7" fills the fragment label
            // from AwardNum; other types are ignored, and a repeated type keeps the last value.
            for (int j1 = 0; j1 < tierAwards.Count; j1++)
            {
                if (tierAwards[j1]["AwardType"].ToString() == "2")
                {
                    gemNum.text = tierAwards[j1]["AwardValue"].ToString();
                }
                if (tierAwards[j1]["AwardType"].ToString() == "7")
                {
                    fragmentNum.text = tierAwards[j1]["AwardNum"].ToString();
                }
            }

            // A tier counts as reached when decNum equals or exceeds it; with decNum 40 and tiers
            // 20, 40, 60 the first two show checkreach and their mask.
            if (decNum >= thresholds[i])
            {

                check[i].gameObject.SetActive(false);
                checkreach[i].gameObject.SetActive(true);
                mask.gameObject.SetActive(true);
            }
            else
            {
                check[i].gameObject.SetActive(true);
                checkreach[i].gameObject.SetActive(false);
                mask.gameObject.SetActive(false);
            }
        }



    }

    //刷新界面
    protected override void OnRefresh(Navigation op)
    {
        // Rebuilds the card list and count from the current m_CardData.m_strIDs.
        DynamisAddCards();
    }


    //返回
    void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    //分解
    void OnDecompose()
    {
        // With nothing selected only a message box is shown and no request is sent.
        if (m_CardData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("Decnotarget", "dialog_sclose");
            });
            return;
        }
        // Any card of 5+ stars or level 5+ asks for confirmation first; only a callback value of 1
        // goes on to send the request.
        if (haveEliteStarCard())
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
            {
                AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
                box.Init("COLOR5decomposeTips");
                box.SetCallback(delegate (int ret)
                {
                    if (ret == 1)
                    {
                        NetDecCards();
                    }
                });
            });
            
        }
        else
        {
            NetDecCards();
        }
    }

    //分解
    private void NetDecCards()
    {
        // Joins the IDs with underscores: ["a", "b", "c"] becomes "a_b_c". OnDecompose blocks the
        // empty case before this runs.
        string userCardIds = "";
        for (int i = 0; i < m_CardData.m_strIDs.Count; i++)
        {
            if (i == 0)
            {
                userCardIds = m_CardData.m_strIDs[i];
            }
            else
            {
                userCardIds = userCardIds + "_" + m_CardData.m_strIDs[i];
            }
        }
        UISystem.Instance.StartLoading(this.gameObject);
        WWWForm wwwform = new WWWForm();
        wwwform.AddField("UserCardIds", userCardIds);
        GameServer.Instance.Request("cardchip.php?do=DecCards", wwwform, NetDecCardsRes);
    }

    private void NetDecCardsRes(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        // User info is re-requested whether or not the decomposition succeeded.
        UserData.Instance.RequestUserInfo();
        if (ret.Success)
        {
            // Captured before the selection is cleared so the result window gets this response's
            // body.
            JsonData result = ret.Body;


            // Cleared before DynamisAddCards so the list empties and the count returns to 0.
            m_CardData.m_strIDs.Clear();
            DynamisAddCards();
            UISystem.Instance.CreateWindow("GUI/StrengthenRoom/FragResult", delegate (UIWindow layer)
            {
                layer.GetComponent<FragResult>().Init(result);
            });
            WWWForm wwwform = new WWWForm();
            // Fetches info again so decNum, the bar, the tiers and the daily remaining count
            // reflect the decomposition.
            GameServer.Instance.Request("cardchip.php?do=GetDecInfo", wwwform, NetDecCards);
        }
        else
        {
            // 失败
        }
    }

    /// <summary>
    /// Posts a single UserCardId to the Decompose endpoint, with the same confirmation flow as
    /// OnDecompose; the check uses the cards in m_CardData.
    /// </summary>
    private void NetSDecompose(string id)
    {
        if (haveEliteStarCard())
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
            {
                AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
                box.Init("COLOR5decomposeTips");
                box.SetCallback(delegate (int ret)
                {
                    if (ret == 1)
                    {
                        UISystem.Instance.StartLoading(this.gameObject);
                        WWWForm wwwform = new WWWForm();
                        wwwform.AddField("UserCardId", id);
                        GameServer.Instance.Request("cardchip.php?do=Decompose", wwwform, NetRDecompose);
                    }
                });
            });
            
        }
        else
        {
            UISystem.Instance.StartLoading(this.gameObject);
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("UserCardId", id);
            GameServer.Instance.Request("cardchip.php?do=Decompose", wwwform, NetRDecompose);
        }
    }

    private void NetRDecompose(GameServer.Response ret)
    {
    }

    /// <summary>
    /// 有五星以上或五级以上的卡片
    /// </summary>
    private bool haveEliteStarCard()
    {
        // Returns true at the first selected card whose database star is 5+ or whose level is 5+,
        // and false if none qualifies.
        for (int i = 0; i < m_CardData.m_strIDs.Count; i++)
        {
            UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(m_CardData.m_strIDs[i]);
            if (Singleton<CardDataBase>.Instance.GetCardForID(cardInfo.CardId).Star >= 5)
            {
                return true;
            }
            if (cardInfo.Level >= 5)
            {
                return true;
            }
        }
        return false;
    }

    private void OnRemoveCard(string id)
    {
        if (m_CardData.m_strIDs.Contains(id))
        {
            m_CardData.m_strIDs.Remove(id);
        }

        DynamisAddCards();
    }

    private void OnClickSelectCard()
    {
        // DayDec is the number of decompositions left today; at 0 or below a message is shown and
        // the selection window is not opened.
        int dayDecLeft = int.Parse(DecInfo["info"]["DayDec"].ToString());
        if (dayDecLeft <= 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("UI_FragDecompose_kxzdwl", "dialog_sclose");
            });
            return;
        }
        // A batch holds at most 10 cards, or fewer when fewer are left today: DayDec 4 gives
        // maxCard 4 with the other tip. DayDec 10 also switches the tip because the test is >=.
        int maxCard = 10;
        string tips = "UI_FragDecompose_kxzdsx";
        if (maxCard >= dayDecLeft)
        {
            maxCard = dayDecLeft;
            tips = "UI_FragDecompose_kxzdsxcgkfj";
        }
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", delegate (UIWindow layer)
        {
            SelectBase select = layer.GetComponent<SelectBase>();
            // The filter callbacks are attached to m_CardData each time, before the window is
            // initialised with it.
            this.m_CardData.m_IsCanSelectCallback = new SelectElementData.IsCanSure(OnCanSelect);
            this.m_CardData.m_IsCanShowCallback = new SelectElementData.IsCanSure(OnCanShow);

            select.Init(
                this.m_CardData,
                false,
                false,
                SelectBase.InterfaceType.eCardMaterial,
                (SelectElementData data) =>
                {
                    // The completion callback only logs how many IDs were selected.
                    DebugLog.Log(data.m_strIDs.Count);
                },
                maxCard,
                tips
                );
        }
        );
    }

    /// <summary>
    /// Shows a card only if it is known both as a user card and in the card database, can be
    /// decomposed, is not in a card group, is not a contract card and is not locked.
    /// </summary>
    private bool OnCanShow(string userID, bool bCheckbox)
    {
        UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        CardData card = cardInfo == null ? null : Singleton<CardDataBase>.Instance.GetCardForID(cardInfo.CardId);
        if (cardInfo == null || card == null)
        {
            return false;
        }

        if (!card.CanDecompose)
        {
            return false;
        }

        if (UserData.Instance.CardGroup.GetUserCardInfo(userID) != null)
        {
            return false;
        }

        if (card.isContract)
        {
            return false;
        }

        if (cardInfo.Lock)
        {
            return false;
        }

        return true;
    }

    private bool OnCanSelect(string userID, bool bCheckbox)
    {
        // Refuses further picks at 10 cards or once the count reaches today's remaining DayDec.
        // For example, DayDec 3 with 3 selected refuses. It also refuses cards with fewer than 4
        // stars.
        int selectedCount = m_CardData.m_strIDs.ToArray().Length;
        int dayDecLeft = int.Parse(DecInfo["info"]["DayDec"].ToString());
        if (selectedCount == 10)
        {
            return false;
        }
        if (selectedCount >= dayDecLeft)
        {
            return false;
        }



        UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        CardData card = cardInfo == null ? null : Singleton<CardDataBase>.Instance.GetCardForID(cardInfo.CardId);
        if (cardInfo == null || card == null)
        {
            return false;
        }

        if (card.Star < 4)
        {
            return false;
        }

        return true;
    }

    private void OnExplain()
    {
        // Shows the rules panel; OnIntroduce hides it again.
        rulsInfo.SetActive(true);
    }
    private void OnIntroduce()
    {
        rulsInfo.SetActive(false);
    }
}
