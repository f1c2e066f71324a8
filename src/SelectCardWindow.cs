/*
 * Shows a filterable, sortable list of the player's contract cards. On load it hides five dropdown
 * panels and requests the card list and an enhancement config by id. It waits for a
 * limited-enhancement id set, then builds the season dropdown and the camp checkboxes, and
 * highlights each default choice. Each filter change (sort, star, race, season, soul, camp, name
 * search) calls setUserCardsLoop, which keeps the cards that pass every check and hands them row
 * by row to the recycled list through Callback. m_curSizer records the open dropdown, so opening
 * one dropdown, or pressing the list, closes the previous one.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static UISystem;
using UnityEngine;
using static UICardCollectItem;

public class SelectCardWindow : UIWindow
{
    public GameObject m_cardsGrid;
    public GameObject m_cardElement;
    public ListCycle m_listCycle;

    public UIDraggablePanel m_draggablePanel;

    public UILabel m_InputText;
    public UILabel m_orderSizerTitle;
    public UILabel m_starSizerTitle;
    public UILabel m_raceSizerTitle;
    public UILabel m_seasonSizerTitle;
    public UILabel m_soulSizerTitle;
    public GameObject m_seasonSizerBg;

    public GameObject m_orderSizer;
    public GameObject m_starSizer;
    public GameObject m_raceSizer;
    public GameObject m_seasonSizer;
    public GameObject m_soulSizer;
    /// <summary>
    /// Most recently opened dropdown. It is closed when another dropdown opens, on refresh, on a
    /// list press, and after an item is picked.
    /// </summary>
    private GameObject m_curSizer;
    /// <summary>
    /// Item arrays are indexed by the integer in a clicked object's name. InitPage and highlight
    /// clearing index the order and star arrays by the enum's int value, so item i is expected to
    /// match an enum whose int value is i.
    /// </summary>
    public GameObject[] m_orderSizerItem;
    public GameObject[] m_starSizerItem;
    public GameObject[] m_raceSizerItem;

    public GameObject[] m_soulSizerItem;
    /// <summary>
    /// Keyed by season id, not by position. Each item's GameObject name is its key, so a click
    /// parses the key back.
    /// </summary>
    private Dictionary<int, GameObject> m_seasonSizerItem;
    public GameObject m_sizerItem;
    public GameObject m_seasonSizerItemGrid;

    /// <summary>
    /// Maps an order item position to a sort type. Up/Down pairs share one store key in
    /// setCardSoft, and the walk direction in setUserCardsLoop decides the order.
    /// </summary>
    private Common.UICardSortType[] m_UICardSortType = new Common.UICardSortType[]
    {
        Common.UICardSortType.OrderByGetTime,
        Common.UICardSortType.OrderByAttackUp,
        Common.UICardSortType.OrderByAttackDown,
        Common.UICardSortType.OrderByHpUp,
        Common.UICardSortType.OrderByHpDown,
        Common.UICardSortType.OrderByCostUp,
        Common.UICardSortType.OrderByCostDown,
        Common.UICardSortType.OrderByLevelUp,
        Common.UICardSortType.OrderByLevelDown
    };

    /// <summary>
    /// Position 0 means no star filter. isSelectStar compares the enum's int value directly with
    /// CardData.Star.
    /// </summary>
    private Common.UIStar[] m_UIStar = new Common.UIStar[]
    {
        Common.UIStar.AllStar,
        Common.UIStar.OneStar,
        Common.UIStar.TwoStar,
        Common.UIStar.ThreeStar,
        Common.UIStar.FourStar,
        Common.UIStar.FiveStar
    };

    /// <summary>
    /// isSelectRace parses CardData.Race to int and compares it with the enum's int value.
    /// </summary>
    private Common.UICardRace[] m_UICardRace = new Common.UICardRace[]
    {
        Common.UICardRace.AllRace,
        Common.UICardRace.KingdomRace,
        Common.UICardRace.ForestRace,
        Common.UICardRace.HellRace,
        Common.UICardRace.SavageRace,
        Common.UICardRace.Monster,
        Common.UICardRace.protoss
    };

    private Common.UICardSortType m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
    private Common.UIStar m_eCardUIStar = Common.UIStar.AllStar;
    private Common.UICardRace m_eUICardRace = Common.UICardRace.AllRace;
    /// <summary>
    /// Position of the highlighted race item. OnClickRaceSizerItem uses it to clear that highlight.
    /// </summary>
    private int m_eUICardRaceInt;
    private int m_eSelectSeasion;
    /// <summary>
    /// Soul filter mode used by IsSoulSworn, also the index into m_soulSizerItem: 0 all, 1 soul
    /// mark 1, 2 soul mark 2, 3 in enHanceCadCfg, 4 in limitCard.
    /// </summary>
    private int m_sSelectSoul;

    public GameObject m_condition;
    public GameObject m_check;
    public GameObject m_conditionGrid;
    public GameObject m_selectCampItem;
    /// <summary>
    /// Filtered result, rebuilt by each setUserCardsLoop and read by Callback.
    /// </summary>
    private List<UserCardInfo> userCardInfoList;
    /// <summary>
    /// Camp checkbox components. Position k is compared with getSelectCamp's result, so a card
    /// shows only if the checkbox at its camp's position is selected.
    /// </summary>
    private List<SelectCampName> selectResult = new List<SelectCampName>();
    /// <summary>
    /// Camp ids currently ticked, kept free of duplicates by the contains checks.
    /// </summary>
    private List<string> Sort_type = new List<string>();
    /// <summary>
    /// Filled by OnSuperSelectRes. Its keys are card ids checked by soul mode 3.
    /// </summary>
    public Dictionary<string, JsonData> enHanceCadCfg = new Dictionary<string, JsonData>();
    /// <summary>
    /// Only the limit-card request is awaited. The forces response can arrive later, and until then
    /// soul mode 3 sees the empty dictionary.
    /// </summary>
    protected override async void OnLoad(Navigation op)
    {
        m_orderSizer.gameObject.SetActive(false);
        m_starSizer.gameObject.SetActive(false);
        m_raceSizer.gameObject.SetActive(false);
        m_seasonSizer.gameObject.SetActive(false);
        m_soulSizer.gameObject.SetActive(false);
        UserData.Instance.RequestUserCards();
        GameServer.Instance.Request("force.php?do=GetForces", null, OnSuperSelectRes);
        // Bridges the callback to await, so the init steps run only after limitCard exists;
        // IsSoulSworn mode 4 would otherwise read null.
        var task = new TaskCompletionSource<bool>();
        GameServer.Instance.Request("strengandwash.php?do=GetLimitCardEnhancementAllId", null, (ret) => { 
            limitCard = new HashSet<string>();
            // The loop condition stops at once on failure or missing data, which leaves an empty
            // set rather than null.
            for (int i = 0; ret.Success && ret.Data != null && i < ret.Data.Count; i++) 
            {
                limitCard.Add(ret.Data[i].ToString());
            }
            task.SetResult(true);
        });
        await task.Task;
        InitSeasonSizer();
        InitCondition();
        InitPage();

        // A press on the card list closes whichever dropdown is open.
        m_draggablePanel.onFirstPress = delegate
        {
            if (m_curSizer != null)
            {
                m_curSizer.SetActive(false);
            }
        };
    }

    protected override void OnRefresh(Navigation op)
    {
        if (m_curSizer != null)
        {
            m_curSizer.SetActive(false);
        }
    }

    /// <summary>
    /// Highlights the starting item of each dropdown and copies its label into the title. The
    /// season lookup needs key 0 in m_seasonSizerItem, or the dictionary indexer throws.
    /// </summary>
    private void InitPage()
    {
        setItem(m_orderSizerItem[(int)m_eUICardSortType].transform,m_orderSizerTitle);
        setItem(m_starSizerItem[(int)m_eCardUIStar].transform, m_starSizerTitle);
        setItem(m_raceSizerItem[(int)m_eUICardRace].transform, m_raceSizerTitle);
        setItem(m_seasonSizerItem[m_eSelectSeasion].transform, m_seasonSizerTitle);
        setItem(m_soulSizerItem[m_sSelectSoul].transform, m_soulSizerTitle);
    }

    /// <summary>
    /// Clones the template once per season entry and names each clone after its key, so
    /// OnClickSeasonSizerItem can parse it.
    /// </summary>
    private void InitSeasonSizer()
    {
        m_seasonSizerItem = new Dictionary<int, GameObject>();
        foreach (KeyValuePair<int, string> kv in Singleton<CardDataBase>.Instance.m_SeasionCardNames)
        {
            GameObject obj = Instantiate(m_sizerItem);
            obj.transform.parent = m_seasonSizerItemGrid.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.name = kv.Key.ToString();
            obj.transform.Find("Label").GetComponent<UILabel>().text = kv.Value;
            obj.SetActive(true);
            m_seasonSizerItem.Add(kv.Key, obj);
        }
        // Background height grows by 33.63 per season. For example, 5 seasons give 168.15.
        m_seasonSizerBg.transform.localScale = new Vector3(110f, 33.63f * m_seasonSizerItem.Count, 1);
    }
    /// <summary>
    /// Turns on the item's "bg" highlight and copies its label to the title. It does not clear the
    /// old highlight; callers do that first.
    /// </summary>
    public void setItem(Transform tra,UILabel lable) 
    {
        tra.transform.Find("bg").gameObject.SetActive(true);
        lable.text = tra.transform.Find("Label").GetComponent<UILabel>().text;
        Debug.Log(tra.transform.Find("Label").GetComponent<UILabel>().text);
    }
    /// <summary>
    /// Toggles this dropdown, closes a different one if open, and records this one as current. The
    /// star, race, season and soul openers follow the same pattern.
    /// </summary>
    public void OnClickOrderSizer()
    {
        m_orderSizer.SetActive(!m_orderSizer.activeSelf);
        if (m_curSizer != null && m_curSizer != m_orderSizer)
        {
            m_curSizer.SetActive(false);
        }
        m_curSizer = m_orderSizer;
    }

    /// <summary>
    /// The clicked object's name must parse as an integer position. The old highlight is cleared
    /// before the new one is set, and the list is rebuilt. The dropdown recorded by the opener is
    /// then closed.
    /// </summary>
    public void OnClickOrderSizerItem(GameObject obj)
    {
        int index = int.Parse(obj.name);
        m_orderSizerItem[(int)m_eUICardSortType].transform.Find("bg").gameObject.SetActive(false);
        setItem(m_orderSizerItem[index].transform, m_orderSizerTitle);
        m_eUICardSortType = m_UICardSortType[index];
        setUserCardsLoop();
        m_curSizer.SetActive(false);
    }

    public void OnClickStarSizer()
    {
        m_starSizer.SetActive(!m_starSizer.activeSelf);
        if (m_curSizer != null && m_curSizer != m_starSizer)
        {
            m_curSizer.SetActive(false);
        }
        m_curSizer = m_starSizer;
    }

    public void OnClickStarSizerItem(GameObject obj)
    {
        int index = int.Parse(obj.name);
        m_starSizerItem[(int)m_eCardUIStar].transform.Find("bg").gameObject.SetActive(false);
        setItem(m_starSizerItem[index].transform, m_starSizerTitle);
        m_eCardUIStar = m_UIStar[index];
        setUserCardsLoop();
        m_curSizer.SetActive(false);
    }

    public void OnClickRaceSizer()
    {
        m_raceSizer.SetActive(!m_raceSizer.activeSelf);
        if (m_curSizer != null && m_curSizer != m_raceSizer)
        {
            m_curSizer.SetActive(false);
        }
        m_curSizer = m_raceSizer;
    }

    /// <summary>
    /// Clears the old highlight by the stored position m_eUICardRaceInt rather than the enum value,
    /// then stores the new position.
    /// </summary>
    public void OnClickRaceSizerItem(GameObject obj)
    {
        int index = int.Parse(obj.name);
        m_raceSizerItem[m_eUICardRaceInt].transform.Find("bg").gameObject.SetActive(false);
        setItem(m_raceSizerItem[index].transform, m_raceSizerTitle);
        m_eUICardRace = m_UICardRace[index];
        m_eUICardRaceInt = index;
        setUserCardsLoop();
        m_curSizer.SetActive(false);
    }

    public void OnClickSeasonSizer()
    {
        m_seasonSizer.SetActive(!m_seasonSizer.activeSelf);
        if (m_curSizer != null && m_curSizer != m_seasonSizer)
        {
            m_curSizer.SetActive(false);
        }
        m_curSizer = m_seasonSizer;
    }

    /// <summary>
    /// Here the parsed index is a season key, used directly as the dictionary key and as the filter
    /// value.
    /// </summary>
    public void OnClickSeasonSizerItem(GameObject obj)
    {
        int index = int.Parse(obj.name);
        m_seasonSizerItem[m_eSelectSeasion].transform.Find("bg").gameObject.SetActive(false);
        setItem(m_seasonSizerItem[index].transform, m_seasonSizerTitle);
        m_eSelectSeasion = index;
        setUserCardsLoop();
        m_curSizer.SetActive(false);
    }

    public void OnClickSoulSizer()
    {
        m_soulSizer.SetActive(!m_soulSizer.activeSelf);
        if (m_curSizer != null && m_curSizer != m_soulSizer)
        {
            m_curSizer.SetActive(false);
        }
        m_curSizer = m_soulSizer;
    }

    /// <summary>
    /// Unlike the other item handlers, this one closes m_curSizer only when it is set.
    /// </summary>
    public void OnClickSoulSizerItem(GameObject obj)
    {
        int index = int.Parse(obj.name);
        m_soulSizerItem[m_sSelectSoul].transform.Find("bg").gameObject.SetActive(false);
        setItem(m_soulSizerItem[index].transform, m_soulSizerTitle);
        m_sSelectSoul = (index);
        setUserCardsLoop();
        if (m_curSizer != null )
        {
            m_curSizer.SetActive(false);
        }
    }
    /// <summary>
    /// Selects soul mode 4 (limited-enhancement cards) directly, with the same effect as clicking
    /// the item named "4".
    /// </summary>
    public void OnClickSoulSizerItem_1()
    {
        int index = 4;
        m_soulSizerItem[m_sSelectSoul].transform.Find("bg").gameObject.SetActive(false);
        setItem(m_soulSizerItem[index].transform, m_soulSizerTitle);
        m_sSelectSoul = (index);
        setUserCardsLoop();
        if (m_curSizer != null)
        {
            m_curSizer.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the camp panel and hides the open dropdown, but leaves m_curSizer pointing at it.
    /// </summary>
    public void OnClickCampSizer()
    {
        m_condition.SetActive(true);
        if (m_curSizer!=null)
        {
            m_curSizer.SetActive(false);
        }
    }

    /// <summary>
    /// If the input still shows the localized placeholder text, no search runs. The name flag is
    /// one-shot, because setUserCardsLoop clears it after a single rebuild.
    /// </summary>
    public void OnClickSearchBtn()
    {
        if(m_InputText.text == LanguageSystem.Instance.IDTable.GetUIString("CardAwake_ClickInputName"))
        {
            return;
        }
        m_isSearchByName = true;
        setUserCardsLoop();
    }
    #region  选择器
    /// <summary>
    /// Destroy is deferred to the end of the frame, so the old children still count in childCount
    /// when the new items are named. For example, 2 old children make the first new item "003".
    /// </summary>
    private void InitCondition()
    {
        List<GraceFromGodInfo> num = new List<GraceFromGodInfo>();
        num = UserData.Instance.Cemp;
        for (int i = 0; i < m_conditionGrid.transform.childCount; i++)
        {
            Destroy(m_conditionGrid.transform.GetChild(i).gameObject);
        }
        selectResult.Clear();
        for (int i=0;i< num.Count; i++)
        {
            Transform Item = Instantiate(m_selectCampItem, m_conditionGrid.transform).transform;
            Item.name = m_conditionGrid.transform.childCount.ToString("000");
            Item.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            Item.localPosition = new Vector3(0, 0, -310);
            Item.localRotation = Quaternion.identity;
            // Passes the position i as the camp id, plus whether the player owns cards in that
            // camp.
            Item.GetComponent<SelectCampName>().SelectCampNameInit(num[i], this.gameObject, i.ToString(), IsActiveCamp(i));
            selectResult.Add(Item.GetComponent<SelectCampName>());
        }
    }

    /// <summary>
    /// True only when the card store returns a non-empty id list for this camp.
    /// </summary>
    bool IsActiveCamp(int campid)
    {
        var cards = UserData.Instance.Cards.getCardIDsByCamp(campid);
        if (cards != null && cards.Count > 0)
        {
            return true;
        }
        return false;
    }

    public void OnClickConditionClose()
    {
        m_condition.SetActive(false);
    }
    public void OnClickComfirm()
    {
        m_condition.SetActive(false);
        setUserCardsLoop();
    }

    /// <summary>
    /// Flips the select-all check, then selects or unselects every camp item and keeps Sort_type in
    /// step.
    /// </summary>
    public void OnClickConditionSelectAll()
    {
        m_check.SetActive(!m_check.activeSelf);
        for (int i=0;i< m_conditionGrid.transform.childCount;i++)
        {
            var item = m_conditionGrid.transform.GetChild(i).gameObject;
            if (m_check.activeSelf)
            {
                item.GetComponent<SelectCampName>().OnSelectCamp();
                if (!Sort_type.Contains(item.GetComponent<SelectCampName>().appdata.Id))
                {
                    Sort_type.Add(item.GetComponent<SelectCampName>().appdata.Id);
                }
                
            }
            else
            {
                item.GetComponent<SelectCampName>().UnSelectCamp();
                if (Sort_type.Contains(item.GetComponent<SelectCampName>().appdata.Id))
                {
                    Sort_type.Remove(item.GetComponent<SelectCampName>().appdata.Id);
                }
            }
        }
    }

    /// <summary>
    /// mes[0] is a camp id. mes[1] equal to "1" adds it; any other value removes it. The loop only
    /// logs the current ids.
    /// </summary>
    private void SelectCampNameClick(string[] mes)
    {
        if (mes[1] == "1")
        {
            if (!Sort_type.Contains(mes[0]))
            {
                Sort_type.Add(mes[0]);
            }
        }
        else
        {
            if (Sort_type.Contains(mes[0]))
            {
                Sort_type.Remove(mes[0]);
            }
        }
        for (int i = 0; i < Sort_type.Count; i++)
        {
            Debug.Log("Click.............第"+i.ToString()+"个阵营id==="+Sort_type[i]);
        }
    }
    #endregion
    /// <summary>
    /// Only soul mark 2 cards with a positive GodGraceCamp belong to that camp; every other card
    /// counts as camp 0. For example, soul mark 1 gives 0, and soul mark 2 with camp 3 gives 3.
    /// </summary>
    private int getSelectCamp(UserCardInfo usercardInfo)
    {
        if (usercardInfo.SoulMark == 2)
        {
            if (usercardInfo.GodGraceCamp <= 0)
            {
                return 0;
            }
            return usercardInfo.GodGraceCamp;
        }
        return 0;
    }

    /// <summary>
    /// AllStar passes every card, including one with no CardData.
    /// </summary>
    private bool isSelectStar(CardData info)
    {
        if (m_eCardUIStar == Common.UIStar.AllStar)
        {
            return true;
        }
        if (info == null)
        {
            return false;
        }
        if ((int)m_eCardUIStar == info.Star)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// AllRace still rejects missing CardData. In setUserCardsLoop this runs before the SeasonCard
    /// and CardName reads, so short-circuiting skips them for a null BaseCard.
    /// </summary>
    private bool isSelectRace(CardData info)
    {
        if (m_eUICardRace == Common.UICardRace.AllRace)
        {
            return info != null;
        }

        if (info != null && int.Parse(info.Race) == (int)m_eUICardRace)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// SeasonCard is a comma list. For example, "2,5" matches selection 2 or 5. Selection -1
    /// matches only cards whose list is exactly "0".
    /// </summary>
    private bool IsSelectSeasion(string SeasonCard)
    {
        List<string> allSeasonCard = new List<string>(SeasonCard.Split(','));
        if (m_eSelectSeasion == -1)
        {
            if (allSeasonCard.Count == 1 && allSeasonCard[0] == "0")
            {
                return true;
            }
            return false;
        }
        else
        {
            if (allSeasonCard.Contains(m_eSelectSeasion.ToString()))
            {
                return true;
            }
            return false;
        }
    }
    HashSet<string> limitCard;
    /// <summary>
    /// Mode 0 passes everything. Every other mode first needs the card to exist in CardDataBase.
    /// Mode 4 checks only limitCard membership, with no level limit. All remaining modes require
    /// level 15 or more: a level 14 card fails mode 1 even with soul mark 1. Modes above 4 pass
    /// once the level check is met.
    /// </summary>
    private bool IsSoulSworn(UserCardInfo uCardMet)
    {
        if (m_sSelectSoul == 0)
        {
            return true;
        }
        if (uCardMet == null)
        {
            return false;
        }
        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(uCardMet.CardId);
        if(uCardMet==null||card == null)
        {
            return false;
        }
        if (m_sSelectSoul == 4)
        {
            if (limitCard.Contains(uCardMet.CardId))
            {
                return true;
            }
            return false;
        }
        if (uCardMet.Level < 15)
        {
            return false;
        }
        else if (m_sSelectSoul == 1)
        {
            if (uCardMet.SoulMark != 1)
            {
                return false;
            }
        }
        else if (m_sSelectSoul == 2)
        {
            if (uCardMet.SoulMark != 2)
            {
                return false;
            }
        }
        else if (m_sSelectSoul == 3)
        {
            if (!enHanceCadCfg.ContainsKey(uCardMet.CardId))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// On failure the previous dictionary is kept, which is the empty initial one if no response
    /// has succeeded.
    /// </summary>
    private void OnSuperSelectRes(GameServer.Response ret)
    {
        if (ret.Success)
        {
            enHanceCadCfg = new Dictionary<string, JsonData>();
            enHanceCadCfg=JsonMapper.ToObject<Dictionary<string, JsonData>>(ret.Data.ToJson());
        }
    }
    private bool m_isSearchByName = false;
    /// <summary>
    /// Case-sensitive ordinal substring match against the input text, applied only while the
    /// one-shot flag is set.
    /// </summary>
    private bool IsSearchByName(string name)
    {
        if (m_isSearchByName)
        {
            if (name.Contains(m_InputText.text))
            {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// setCardSoft runs first, so the store's sort key is set before the ids are read.
    /// </summary>
    private void setUserCardsLoop()
    {
        userCardInfoList = new List<UserCardInfo>();
        setCardSoft();
        m_listCycle.Clear();
        string[] cardids = UserData.Instance.Cards.GetUserContractCardIDs();
        bool m_orderflag = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown ||
                       m_eUICardSortType == Common.UICardSortType.OrderByCostDown ||
                       m_eUICardSortType == Common.UICardSortType.OrderByHpDown ||
                       m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;

        // Descending sorts walk the ids forward; every other sort walks from last to first. With 3
        // ids, Down visits 0,1,2 and the rest visit 2,1,0. An empty array makes start equal end,
        // so the loop body never runs.
        int start = (m_orderflag ? 0 : (cardids.Length - 1));
        int end = (m_orderflag ? cardids.Length : (-1));

        UserCardGroupDataManager ugdm = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);

        for (int i = start; i != end;)
        {
            string id = cardids[i];
            UserCardInfo cardinfo = UserData.Instance.Cards.GetUserCardInfo(id);
            if (cardinfo != null )
            {
                // getSelectCamp yields one value, so each card is added at most once. A card whose
                // camp is at or beyond selectResult.Count is never shown.
                for(int k = 0; k < selectResult.Count; k++)
                {
                    if (selectResult[k].Select &&
                        getSelectCamp(cardinfo) == k &&
                        isSelectStar(cardinfo.BaseCard) &&
                        isSelectRace(cardinfo.BaseCard) &&
                        IsSelectSeasion(cardinfo.BaseCard.SeasonCard) &&
                        IsSearchByName(cardinfo.BaseCard.CardName) && 
                        IsSoulSworn(cardinfo))
                        {
                            userCardInfoList.Add(cardinfo);
                        }
                    }
            }

            if (m_orderflag)
                ++i;
            else
                --i;
        }
        m_isSearchByName = false;
        // Cards per row come from the row prefab's slot count, which Callback uses for slicing.
        m_nCountInLine = m_listCycle.m_objPrefab.GetComponent<CardAwakeCardElement>().cardObj.Length;
        // Row count assumes 8 cards per row. For example, 17 cards give ceil(17/8) = 3 rows.
        m_listCycle.Init(Mathf.CeilToInt(userCardInfoList.Count / 8.0f), 8, Callback);
    }

    int m_nCountInLine;
    /// <summary>
    /// Fills one row from userCardInfoList. With 8 per row and 17 cards, row 2 gets clamp(17-16, 0,
    /// 8) = 1 card, at index 16. Rows past the end return without calling Init.
    /// </summary>
    private void Callback(int index, GameObject obj)
    {
        int cardcount = Mathf.Clamp(userCardInfoList.Count - index * m_nCountInLine, 0, m_nCountInLine);

        if (cardcount < 1)
        {
            return;
        }
        UserCardInfo[] cardlist = new UserCardInfo[cardcount];
        for (int i = 0; i < cardcount; ++i)
        {
            cardlist[i] = userCardInfoList[index * m_nCountInLine + i];
        }

        obj.GetComponent<CardAwakeCardElement>().Init(cardlist);
    }
    /// <summary>
    /// Maps the UI sort to the store's sort key. Any unlisted value falls back to get time and
    /// resets the UI state to match.
    /// </summary>
    private void setCardSoft()
    {
        switch (m_eUICardSortType)
        {
            case Common.UICardSortType.OrderByAttackUp:
            case Common.UICardSortType.OrderByAttackDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByAttack);
                break;
            case Common.UICardSortType.OrderByHpUp:
            case Common.UICardSortType.OrderByHpDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByHp);
                break;
            case Common.UICardSortType.OrderByCostUp:
            case Common.UICardSortType.OrderByCostDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByCost);
                break;
            case Common.UICardSortType.OrderByLevelUp:
            case Common.UICardSortType.OrderByLevelDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByLevel);
                break;
            case Common.UICardSortType.OrderByGetTime:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
                break;
            default:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
                m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
    }

    /// <summary>
    /// On network error or failure it ends the loading state and leaves the window. On success the
    /// rebuild runs after 0.5 seconds.
    /// </summary>
    private void OnGetUserCards(GameServer.Response ret)
    {
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // Invoke finds the method by its string name, so renaming InvokeOnGetUserCards stops the
        // delayed rebuild.
        Invoke("InvokeOnGetUserCards", 0.5f);
    }

    private void InvokeOnGetUserCards()
    {
        UISystem.Instance.OnLoadOK(gameObject);
        setUserCardsLoop();
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
