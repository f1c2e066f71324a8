/*
 * Builds and runs a reward-activity panel. It keeps a list of section buttons in m_grid and a
 * matching detail panel for each activity type. OnRewardInit clears the old buttons and starts a
 * chain of server requests: card collection, skill exchange, contract exchange, card exchange,
 * thief, then level reward. Each step stores the next one in nextRequest, so the chain goes on
 * even when a request fails or returns nothing. Each section that has data adds a title button and
 * its entry buttons through ExchangeRewardSelection. While m_bInit is false, the first section
 * built takes the default selection. ChangeSelect records the choice in m_Select, updates the
 * button sprites, and asks GetSelectInfo to load and show the matching panel.
 */
using System.Collections.Generic;
using UnityEngine;
using static GameServer;
using LitJson;

public class AwardContent : MonoBehaviour
{
    //----------------------------------------------------
    public enum ActivityType
    {
        /// <summary>
        /// Marks "no selection". InitExchangeReward resets m_Select to this value, so the first
        /// ChangeSelect after a reset always takes the branch that reads m_Btns.
        /// </summary>
        None = -1,
        CardCollection = 0,         //卡牌收集
        SkillExchange = 1,          //技能兑换
        Thief = 2,
        LevelReward = 3,            //等级奖励
        SinglPen = 4,               //单笔充值送
        Continuity = 5,             //活动期间连续充值
        Quota = 6,                  //限时活动期间累计充值
        RandPay = 7,                //活动期间随机充值
        PayWelfare = 8,             //充值福利
        Cosumptive_Consume = 9,     //活动期间累计消耗
        Cosumptive_Quota = 10,      //活动期间限时累计消耗
        CardExchange = 11,          //卡牌兑换
        ContractExchange = 12,      //契约兑换
    }
    /// <summary>
    /// Holds the current selection. ChangeSelect writes it. GetSelectInfo, the response handlers
    /// (which match entries on m_strActivityId), ReflashBG and OnClickExchange read it. For
    /// title-only sections such as Thief and LevelReward, the activity id holds the type name.
    /// </summary>
    public struct SelectItem
    {
        public string m_strActivityId;
        public string m_strCardId;
        /// <summary>
        /// Set from data["Condition"] when the selected entry has Type "1", otherwise "".
        /// GetSelectInfo passes it to m_itemCrad.Init for card collections.
        /// </summary>
        public string m_strCodSkill;
        public ActivityType m_typeActivity;
    }

    //----------------------------------------------------
    public UIGrid m_grid;
    public UIGrid m_materialGrid;
    public UIGrid m_materialsgrid;
    public GameObject RewardContent;
    public GameObject SkillReward;
    public GameObject ThiefReward;
    public GameObject LevelReward;
    public GameObject CardExchangeReward;
    public GameObject ContractExchange;
    public GameObject BigBtnTitle;
    public GameObject RewardBtnPrefab;
    public SmallCardAward m_itemCrad;
    public GameObject ActiveItemPrefab;
    public UITexture texture;
    public UILabel ActivityTime;
    public UILabel RewardTime;
    /// <summary>
    /// Material entries built from the last CollectDetail response. OnGetMaterials destroys them
    /// and builds new ones on every successful response.
    /// </summary>
    GameObject[] m_objMetrialCards = null;

    //-------------------------------------------------
    internal Dictionary<ActivityType, List<GameObject>> m_Btns = new Dictionary<ActivityType, List<GameObject>>();
    /// <summary>
    /// Label on the exchange button. Its parent object carries the UIButton that
    /// setExchangeBtnEnable turns on and off.
    /// </summary>
    public UILabel m_btnInfo;//兑换按钮
    /// <summary>
    /// Next step of the init chain. Each Init* method sets it before issuing its request, so the
    /// request's callback can continue the chain.
    /// </summary>
    private System.Action nextRequest;
    /// <summary>
    /// False until one section has claimed the default selection. It also decides the flag passed
    /// to each title's Init, and whether the first skill or contract button starts selected.
    /// </summary>
    private bool m_bInit = false;
    /// <summary>
    /// Set only in ChangeSelect and never reset by OnRewardInit. ReflashBG highlights the section
    /// that matches this value.
    /// </summary>
    private ActivityType curSelectType = ActivityType.None;
    /// <summary>
    /// Maps each type that has a detail panel to that panel. Only the six types added in InitPart
    /// have one.
    /// </summary>
    private Dictionary<ActivityType, GameObject> mPartDic = new Dictionary<ActivityType, GameObject>();
    //--------------------------------------------------
    public SelectItem m_Select;

    //---------------------------------------------
    private List<JsonData> m_Jsdata = new List<JsonData>();
    /// <summary>
    /// The card collection entry for the current selection. GetSelectInfo finds it before sending
    /// the CollectDetail request, and OnGetMaterials reads it for the date and count labels. If it
    /// is null, those labels keep their old text.
    /// </summary>
    private JsonData timedata;

    /// <summary>
    /// Returns None until the first ChangeSelect call.
    /// </summary>
    public ActivityType GetCurActivity()
    {
        return curSelectType;
    }


    //----------------------------------------------
    public void OnRewardInit()
    {
        // Clearing the flag before InitExchangeReward makes that method wipe m_Select, and lets
        // the first section that gets built take the default selection.
        m_bInit = false;
        ClearSelection();
        // Must run before any response handler calls UpdatePartDisplay, which does nothing while
        // the dictionary is empty.
        InitPart();
        InitExchangeReward();
    }
    public void ReflashBtn()
    {
        // m_bInit is left as it is, so the old selection survives the rebuild. The new buttons
        // arrive later through the request callbacks.
        ClearSelection();
        InitExchangeReward();
        // Runs at once with the kept selection. The type passed equals m_Select's type and data is
        // null, so m_strCodSkill becomes "" unless the activity id is a type name.
        ChangeSelect(m_Select.m_strActivityId, m_Select.m_strCardId, null, m_Select.m_typeActivity);
    }

    //----------------------------------------------
    private void InitPart()
    {
        // Cleared first because Dictionary.Add throws on a duplicate key when the panel is
        // initialised again.
        mPartDic.Clear();
        mPartDic.Add(ActivityType.CardCollection, RewardContent);
        mPartDic.Add(ActivityType.SkillExchange, SkillReward);
        mPartDic.Add(ActivityType.Thief, ThiefReward);
        mPartDic.Add(ActivityType.LevelReward, LevelReward);
        mPartDic.Add(ActivityType.CardExchange, CardExchangeReward);
        mPartDic.Add(ActivityType.ContractExchange, ContractExchange);
    }
    private void InitExchangeReward()
    {
        if (!m_bInit)
        {
            m_Select.m_strActivityId = "";
            m_Select.m_strCardId = "";
            m_Select.m_typeActivity = ActivityType.None;
        }

        // Chain order: collect cards, skill exchange, contract exchange, card exchange, thief,
        // level reward. The grid gets its sections in that order.
        nextRequest = InitSkillExchange;
        UserActivity.Instance.GetCollectCards(OnGetCollectCards);

    }
    private void InitSkillExchange()
    {
        nextRequest = InitContractExchange;
        UserActivity.Instance.GetSkillExchange(OnSkillExchangeInit);
    }

    private void InitContractExchange()
    {
        nextRequest = InitCardExchange;
        UserActivity.Instance.GetExchangeContract(OnContractExchangeInit);
    }
    private void InitCardExchange()
    {
        nextRequest = IninThiefAcitvity;
        UserActivity.Instance.GetCardExchange(OnCardExchangeInit);
    }

    private void IninThiefAcitvity()
    {
        nextRequest = InitLevelReward;
        UserActivity.Instance.GetThief(OnGetThiefInit);
    }

    private void InitLevelReward()
    {
        // Makes no request. It reuses the Response stored on UserActivity and does no empty check,
        // so the level section is always added.
        Response res = UserActivity.Instance.res;
        ExchangeRewardSelection(res, ActivityType.LevelReward);
    }

    private void OnGetCollectCards(Response res)
    {
        // A failed or empty response skips only this section. The chain goes on, so one bad
        // request does not hide the sections after it.
        if (!res.Success)
        {
            nextRequest?.Invoke();
            return;
        }

        if (res.Data.Count == 0)
        {
            nextRequest?.Invoke();
            return;
        }
        ExchangeRewardSelection(res, ActivityType.CardCollection);
        nextRequest?.Invoke();
    }

    private void OnSkillExchangeInit(Response res)
    {
        if (!res.Success)
        {
            nextRequest?.Invoke();
            return;
        }

        if (res.Data.Count == 0)
        {
            nextRequest?.Invoke();
            return;
        }

        ExchangeRewardSelection(res, ActivityType.SkillExchange);
        nextRequest?.Invoke();
    }

    private void OnContractExchangeInit(Response res)
    {
        // This handler starts the next request before it builds its own section. The other
        // handlers do it afterwards, and this one does it on failure and on an empty response as
        // well.
        nextRequest?.Invoke();
        if (!res.Success)
        {
            return;
        }

        if (res.Data.Count == 0)
        {
            return;
        }

        ExchangeRewardSelection(res, ActivityType.ContractExchange);
    }

    private void OnCardExchangeInit(Response res)
    {
        if (!res.Success)
        {
            nextRequest?.Invoke();
            return;
        }
        if (res.Data.Count == 0)
        {
            nextRequest?.Invoke();
            return;
        }
        ExchangeRewardSelection(res, ActivityType.CardExchange);
        nextRequest?.Invoke();
    }

    private void OnGetThiefInit(Response res)
    {
        if (!res.Success)
        {
            nextRequest?.Invoke();
            return;
        }

        // The thief check looks at Body["info"] instead of Data, because the thief section builds
        // its content from UserActivity.m_thief.
        if (res.Body["info"].Count == 0)
        {
            nextRequest?.Invoke();
            return;
        }

        ExchangeRewardSelection(res, ActivityType.Thief);
        nextRequest?.Invoke();
    }

    private void ClearSelection()
    {
        // Destroys every registered section button, then empties the registry so AddBtn starts
        // fresh lists.
        if (m_Btns != null)
        {
            foreach (KeyValuePair<ActivityType, List<GameObject>> kv in m_Btns)
            {
                List<GameObject> items = kv.Value;
                if (items == null || items.Count == 0)
                {
                    continue;
                }
                for (int i = 0; i < items.Count; ++i)
                {
                    GameObject.Destroy(items[i]);
                }
            }
            m_Btns.Clear();
        }


        // Also destroys children of the grid that were never registered, such as title buttons
        // left behind by a failed setup.
        for (int i = 0; i < m_grid.transform.childCount; i++)
        {
            Destroy(m_grid.transform.GetChild(i).gameObject);
        }
        // Destroy only takes effect at the end of the frame. Detaching takes the children out of
        // the hierarchy now, so the next Reposition and childCount do not count them.
        m_grid.transform.DetachChildren();
    }

    private void AddBtn(ActivityType type, GameObject btn)
    {
        // The title is registered before any entry of its type, so index 0 of each list is a
        // BigTitleBtnSet and later indices are SmallTitleBtnSet. ReflashBG and ChangeSelect depend
        // on that layout.
        if (!m_Btns.ContainsKey(type))
        {
            m_Btns.Add(type, new List<GameObject>());
        }
        m_Btns[type].Add(btn);
    }

    private void ExchangeRewardSelection(Response res, ActivityType type)
    {
        GameObject btnTitle = GameObject.Instantiate(BigBtnTitle);
        try
        {
            btnTitle.transform.parent = m_grid.transform;
            btnTitle.transform.localPosition = Vector3.zero;
            btnTitle.transform.localScale = Vector3.one;

            // The title's m_ActivityId becomes the type name, for example "Thief". ChangeSelect
            // and GetSelectInfo treat an activity id equal to the type name as a click on a title
            // and not on an entry.
            btnTitle.GetComponent<BigTitleBtnSet>().type = type;
            btnTitle.GetComponent<BigTitleBtnSet>().m_btn.GetComponent<UIButtonMessage>().target = this.gameObject;
            btnTitle.GetComponent<BigTitleBtnSet>().currentJsondata = null;
            btnTitle.GetComponent<BigTitleBtnSet>().m_ActivityId = type.ToString();
            AddBtn(type, btnTitle);
        }
        catch (System.Exception e)
        {
            // AddBtn is the last step in the try block, so a title whose setup throws (for
            // example, a prefab without BigTitleBtnSet) is never registered. It is destroyed and
            // the whole section is skipped.
            Debug.Log("奖励按钮异常" + e.Message);
            Destroy(btnTitle);
            return;
        }


        switch (type)
        {
            case ActivityType.CardCollection:
                {
                    // The flag is true only for the first section built after a reset.
                    btnTitle.GetComponent<BigTitleBtnSet>().Init("text_kapaishouji", !m_bInit, this);
                    m_itemCrad.gameObject.SetActive(true);
                    for (int i = 0; i < res.Data.Count; i++)
                    {
                        GameObject timeContent = GameObject.Instantiate(RewardBtnPrefab);
                        timeContent.transform.parent = m_grid.transform;
                        timeContent.transform.localPosition = Vector3.zero;
                        timeContent.transform.localScale = Vector3.one;
                        // Zero-padded names: entry 0 is "000" and entry 12 is "012".
                        timeContent.name = i.ToString("000");

                        // int.Parse throws if GetCount is not numeric. A count of 1 or more marks
                        // the entry as already collected.
                        bool isHasGet = int.Parse(res.Data[i]["GetCount"].ToString()) > 0;
                        bool isSelected = i == 0;
                        timeContent.GetComponent<SmallTitleBtnSet>().Init(res.Data[i], isSelected, false, isHasGet);

                        // GetSelectInfo searches these stored entries to find the timedata for the
                        // selected activity.
                        m_Jsdata.Add(res.Data[i]);


                        timeContent.GetComponent<SmallTitleBtnSet>().activityID = res.Data[i]["ActivityId"].ToString();
                        timeContent.GetComponent<SmallTitleBtnSet>().m_awardContent = this;
                        timeContent.GetComponent<SmallTitleBtnSet>().type = type;

                        AddBtn(ActivityType.CardCollection, timeContent);
                    }
                    if (!m_bInit)
                    {
                        m_bInit = true;
                        // m_Select's type is still None here, so ChangeSelect ignores the ids
                        // passed in and takes them from m_Btns[type][1], the first entry button.
                        // res.Data[0] is still used to read Type and Condition.
                        ChangeSelect(res.Data[0]["ActivityId"].ToString(), res.Data[0]["CollectCardId"].ToString(), res.Data[0], ActivityType.CardCollection);
                    }
                }
                break;
            case ActivityType.SkillExchange:
                {
                    btnTitle.GetComponent<BigTitleBtnSet>().Init("text_jinengduihuan", !m_bInit, this);
                    for (int i = 0; i < res.Data.Count; i++)
                    {
                        GameObject skillConten = GameObject.Instantiate(RewardBtnPrefab);
                        skillConten.transform.parent = m_grid.transform;
                        skillConten.transform.localPosition = Vector3.zero;
                        skillConten.transform.localScale = Vector3.one;
                        skillConten.name = i.ToString("000");

                        JsonData temp = res.Data[i];
                        skillConten.GetComponent<SmallTitleBtnSet>().activityID = res.Data[i]["ActivityId"].ToString();
                        skillConten.GetComponent<SmallTitleBtnSet>().m_awardContent = this;
                        bool isHasGet = res.Data[i]["UserCardInfo"].Count == 0 ? false : true;
                        skillConten.GetComponent<SmallTitleBtnSet>().type = ActivityType.SkillExchange;
                        // Only the first button starts selected, and only when this section takes
                        // the default selection.
                        if (i == 0 && !m_bInit)
                        {
                            skillConten.GetComponent<SmallTitleBtnSet>().Init(temp, true, false, isHasGet);
                        }
                        else
                        {
                            skillConten.GetComponent<SmallTitleBtnSet>().Init(temp, false, false, isHasGet);
                        }
                        AddBtn(ActivityType.SkillExchange, skillConten);
                    }
                    if (!m_bInit)
                    {
                        m_bInit = true;
                        ChangeSelect(res.Data[0]["ActivityId"].ToString(), "", res.Data[0], ActivityType.SkillExchange);
                    }
                }
                break;
            case ActivityType.Thief:
                {
                    // Thief content comes from UserActivity.m_thief, not from res.
                    JsonData temp = UserActivity.Instance.m_thief;
                    btnTitle.GetComponent<BigTitleBtnSet>().Init("text_jibaidaozei", !m_bInit, this);
                    if (!m_bInit)
                    {
                        m_bInit = true;
                        // Setting the id to "Thief" makes it equal the title's m_ActivityId, so
                        // the check below selects this section. On a later rebuild that kept
                        // "Thief" selected, the check reselects it.
                        m_Select.m_strActivityId = "Thief";
                    }
                    if (m_Select.m_strActivityId == btnTitle.GetComponent<BigTitleBtnSet>().m_ActivityId)
                    {
                        ChangeSelect(m_Select.m_strActivityId, "", temp, ActivityType.Thief);
                    }

                }
                break;
            case ActivityType.LevelReward:
                {
                    // The level data is the whole reward list, which is why ChangeSelect skips its
                    // Type check for LevelReward.
                    JsonData temp = UserActivity.Instance.m_levelWelfare;
                    btnTitle.GetComponent<BigTitleBtnSet>().Init("text_dengjijiangli", !m_bInit, this);

                    if (!m_bInit)
                    {
                        m_bInit = true;
                        m_Select.m_strActivityId = "LevelReward";
                    }

                    // Finds the first reward that has no "Get" key and flashes the title if the
                    // player has reached its level. For example, with rewards at levels 10 (has
                    // Get) and 20 (no Get) and a player at level 25, the title flashes. If every
                    // reward has Get, nothing is called.
                    for (int i = 0; i < temp.Count; ++i)
                    {
                        if (!temp[i].Contains("Get"))
                        {
                            int Level = int.Parse(temp[i]["Level"].ToString());
                            int myLevel = UserData.Instance.Info.Level;
                            btnTitle.GetComponent<BigTitleBtnSet>().OnFlashNote(myLevel >= Level);
                            break;
                        }
                    }
                    if (m_Select.m_strActivityId == btnTitle.GetComponent<BigTitleBtnSet>().m_ActivityId)
                    {
                        ChangeSelect(m_Select.m_strActivityId, "", temp, ActivityType.LevelReward);
                    }
                }
                break;
            case ActivityType.CardExchange://卡牌兑换
                {
                    btnTitle.GetComponent<BigTitleBtnSet>().Init("jiangliduihuan_zi", !m_bInit, this);

                    // The string-keyed assignment treats res.Data as a JSON object. A MoreOption
                    // entry with an existing ActivityId replaces that entry, and a new id is
                    // appended, so the loop below also builds buttons for these extra entries.
                    if (res.Body.Contains("MoreOption"))
                    {
                        JsonData tmpfestivalInfo = res.Body["MoreOption"];
                        for (int i = 0; i < tmpfestivalInfo.Count; ++i)
                        {
                            res.Data[tmpfestivalInfo[i]["ActivityId"].ToString()] = tmpfestivalInfo[i];
                        }
                    }
                    for (int i = 0; i < res.Data.Count; ++i)
                    {
                        GameObject cardEchangeConten = GameObject.Instantiate(RewardBtnPrefab);
                        cardEchangeConten.transform.parent = m_grid.transform;
                        cardEchangeConten.transform.localPosition = Vector3.zero;
                        cardEchangeConten.transform.localScale = Vector3.one;
                        cardEchangeConten.name = i.ToString("000");

                        JsonData temp = res.Data[i];
                        cardEchangeConten.GetComponent<SmallTitleBtnSet>().activityID = res.Data[i]["ActivityId"].ToString();
                        cardEchangeConten.GetComponent<SmallTitleBtnSet>().m_awardContent = this;
                        cardEchangeConten.GetComponent<SmallTitleBtnSet>().type = ActivityType.CardExchange;

                        cardEchangeConten.GetComponent<SmallTitleBtnSet>().Init(temp, false, false, false);

                        AddBtn(ActivityType.CardExchange, cardEchangeConten);
                    }
                    if (!m_bInit)
                    {
                        m_bInit = true;
                        ChangeSelect(res.Data[0]["ActivityId"].ToString(), "", res.Data[0], ActivityType.CardExchange);
                    }
                }
                break;
            case ActivityType.ContractExchange:
                {
                    btnTitle.GetComponent<BigTitleBtnSet>().Init("text_contractExchange", !m_bInit, this);
                    for (int i = 0; i < res.Data.Count; ++i)
                    {
                        GameObject contractEchangeConten = GameObject.Instantiate(RewardBtnPrefab);
                        contractEchangeConten.transform.parent = m_grid.transform;
                        contractEchangeConten.transform.localPosition = Vector3.zero;
                        contractEchangeConten.transform.localScale = Vector3.one;
                        contractEchangeConten.name = i.ToString("000");

                        JsonData temp = res.Data[i];
                        contractEchangeConten.GetComponent<SmallTitleBtnSet>().activityID = res.Data[i]["ActivityId"].ToString();
                        contractEchangeConten.GetComponent<SmallTitleBtnSet>().m_awardContent = this;
                        bool isHasGet = res.Data[i]["UserCardInfo"].Count == 0 ? false : true;
                        contractEchangeConten.GetComponent<SmallTitleBtnSet>().type = ActivityType.ContractExchange;

                        if (i == 0 && !m_bInit)
                        {
                            contractEchangeConten.GetComponent<SmallTitleBtnSet>().Init(temp, true, false, false);
                        }
                        else
                        {
                            contractEchangeConten.GetComponent<SmallTitleBtnSet>().Init(temp, false, false, false);
                        }
                        AddBtn(ActivityType.ContractExchange, contractEchangeConten);
                    }
                    if (!m_bInit)
                    {
                        m_bInit = true;
                        ChangeSelect(res.Data[0]["ActivityId"].ToString(), "", res.Data[0], ActivityType.ContractExchange);
                    }
                }
                break;
            default:
                {
                }
                break;
        }

        // Laid out once, after all of this section's buttons are parented.
        m_grid.Reposition();
    }

    public void ChangeSelect(string activityId, string collectCardId, JsonData data, ActivityType type)
    {
        // Same section as the current selection.
        if (type == m_Select.m_typeActivity)
        {
            // An id equal to the type name means the title of the open section was clicked, so the
            // selection stays as it is.
            if (activityId != type.ToString())
            {
                m_Select.m_strActivityId = activityId;
                m_Select.m_strCardId = collectCardId;
                m_Select.m_typeActivity = type;
                m_Select.m_strCodSkill = "";


            }
        }
        else
        {
            // A list with one element holds only the title, as for Thief and LevelReward, so the
            // given id (the type name) is used. Otherwise the first entry button's ids are used
            // and the given ones are ignored. The indexer throws if AddBtn never registered this
            // type.
            if (m_Btns[type].Count == 1)
            {
                m_Select.m_strActivityId = activityId;
                m_Select.m_strCardId = collectCardId;
                m_Select.m_typeActivity = type;
                m_Select.m_strCodSkill = "";

            }
            else
            {
                m_Select.m_strActivityId = m_Btns[type][1].GetComponent<SmallTitleBtnSet>().activityID;
                m_Select.m_strCardId = m_Btns[type][1].GetComponent<SmallTitleBtnSet>().m_cardId;
                m_Select.m_typeActivity = type;
                m_Select.m_strCodSkill = "";

            }
        }

        // LevelReward is excluded because its data is the whole reward list, not one entry.
        if (type != ActivityType.LevelReward && data != null && data.Contains("Type") && data["Type"].ToString() == "1")
        {
            m_Select.m_strCodSkill = data["Condition"].ToString();
        }

        // curSelectType must be set before ReflashBG, which highlights by it. GetSelectInfo then
        // uses m_Select, not the arguments.
        curSelectType = type;
        ReflashBG();
        GetSelectInfo(m_Select.m_strActivityId, type, m_Select.m_strCardId);
    }

    void setExchangeBtnEnable(bool enabled)
    {
        if (m_btnInfo != null)
        {
            // The label's parent carries both the UIButton and the visual state, so the button is
            // turned off and greyed together.
            m_btnInfo.gameObject.transform.parent.gameObject.GetComponent<UIButton>().isEnabled = enabled;
            Common.setGrayColor(m_btnInfo.transform.parent.gameObject, !enabled);
        }
    }


    public void GetSelectInfo(string activityId, ActivityType type, string collectCardId = "")
    {
        // Reset on every call, so a selection of another type leaves OnGetMaterials with no entry
        // to show.
        timedata = null;
        switch (type)
        {
            case ActivityType.CardCollection:
                {
                    // An id equal to the type name means no concrete activity is selected, so
                    // nothing is requested and the panel stays as it is.
                    if (activityId == type.ToString())
                    {
                        return;
                    }

                    // The loop does not break, so if several stored entries match, the last one
                    // wins.
                    for (int i = 0; i < m_Jsdata.Count; i++)
                    {
                        if (m_Jsdata[i]["ActivityId"].Equals(m_Select.m_strActivityId))
                        {
                            timedata = m_Jsdata[i];
                        }
                    }

                    // OnGetMaterials closes the loading indicator.
                    UISystem.Instance.StartLoading(null);
                    WWWForm form = new WWWForm();
                    form.AddField("ActivityId", activityId);
                    GameServer.Instance.Request("collectCard.php?do=CollectDetail", form, OnGetMaterials);

                    // The card preview is filled in at once, before the material response arrives.
                    m_itemCrad.Init(m_Select.m_strCardId, m_Select.m_strCodSkill);
                }
                break;
            case ActivityType.SkillExchange:
                {
                    if (activityId == type.ToString())
                    {
                        return;
                    }
                    UISystem.Instance.StartLoading(null);
                    // Fetches the whole skill-exchange list again. OnGetExchangeSkill picks the
                    // entry that matches m_Select.
                    UserActivity.Instance.GetSkillExchange(OnGetExchangeSkill);

                }
                break;
            case ActivityType.Thief:
                {
                    // Thief and level panels need no request and are shown straight away.
                    OnThiefBtnClicked();

                }
                break;
            case ActivityType.LevelReward:
                {
                    OnLevelBtnClicked();
                }
                break;
            case ActivityType.CardExchange:
                {
                    if (activityId == type.ToString())
                    {
                        return;
                    }
                    UISystem.Instance.StartLoading(null);
                    UserActivity.Instance.GetCardExchange(OnGetExchangeCard);
                }
                break;
            case ActivityType.ContractExchange:
                {
                    if (activityId == type.ToString())
                    {
                        return;
                    }
                    UISystem.Instance.StartLoading(null);
                    UserActivity.Instance.GetExchangeContract(OnGetContractExchange);
                }
                break;
            default: { } break;
        }
    }

    private void UpdatePartDisplay(ActivityType type)
    {
        if (mPartDic.Count == 0)
        {
            return;
        }

        // Exactly one panel stays active. A type without a panel, such as None, hides them all.
        foreach (var partKv in mPartDic)
        {
            if (partKv.Key == type)
            {
                partKv.Value.SetActive(true);
            }
            else
            {
                partKv.Value.SetActive(false);
            }
        }
    }

    private void OnGetExchangeSkill(Response res)
    {
        // The loading indicator is closed on failure as well as on success.
        if (!res.Success)
        {
            UISystem.Instance.OnLoadOK(null);
            return;
        }
        UISystem.Instance.OnLoadOK(null);

        UpdatePartDisplay(ActivityType.SkillExchange);

        for (int i = 0; i < res.Data.Count; i++)
        {
            // If no entry matches the selection, the panel is shown but not refreshed.
            if (res.Data[i]["ActivityId"].ToString() == m_Select.m_strActivityId)
            {
                SkillReward.GetComponent<SkillExchangeSet>().ReflashSkillExchange(res.Data[i]);
            }
        }
    }

    private void OnGetExchangeCard(Response res)
    {
        if (!res.Success)
        {
            UISystem.Instance.OnLoadOK(null);
            return;
        }
        UISystem.Instance.OnLoadOK(null);
        UpdatePartDisplay(ActivityType.CardExchange);
        for (int i = 0; i < res.Data.Count; i++)
        {
            if (res.Data[i]["ActivityId"].ToString() == m_Select.m_strActivityId)
            {
                // Regular entries are refreshed with false; the MoreOption entries below use true.
                CardExchangeReward.GetComponent<CardExchangeSet>().ReflashCardExchange(res.Data[i], false);
            }
        }
        if (res.Body.Contains("MoreOption"))
        {
            JsonData tmpfestivalInfo = res.Body["MoreOption"];
            for (int i = 0; i < tmpfestivalInfo.Count; ++i)
            {
                if (tmpfestivalInfo[i]["ActivityId"].ToString() == m_Select.m_strActivityId)
                {
                    CardExchangeReward.GetComponent<CardExchangeSet>().ReflashCardExchange(tmpfestivalInfo[i], true);
                }
            }
        }
    }

    private void OnGetContractExchange(Response res)
    {
        // Closes the loading indicator before the success check, so it also closes on failure.
        UISystem.Instance.OnLoadOK(null);

        if (!res.Success)
        {
            return;
        }

        UpdatePartDisplay(ActivityType.ContractExchange);

        for (int i = 0; i < res.Data.Count; i++)
        {
            if (res.Data[i]["ActivityId"].ToString() == m_Select.m_strActivityId)
            {
                ContractExchange.GetComponent<ContractExchangeSet>().ReflashContractExchange(res.Data[i]);
            }
        }
    }


    public void OnThiefBtnClicked()
    {
        ThiefReward.GetComponent<ThiefContent>().init(0);
        UpdatePartDisplay(ActivityType.Thief);
    }

    public void OnLevelBtnClicked()
    {
        // The panel is activated before Enter runs on it.
        UpdatePartDisplay(ActivityType.LevelReward);
        LevelReward.GetComponent<LevelRewardInterface>().Enter();
    }



    private void OnGetMaterials(Response res)
    {
        // Closes the loading indicator started by GetSelectInfo or OnClickExchange, on failure as
        // well.
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success)
        {
            return;
        }
        // The previous materials are destroyed and detached so the new set does not mix with them
        // in the grid.
        if (m_objMetrialCards != null)
        {
            for (int j = 0; j < m_objMetrialCards.Length; j++) Destroy(m_objMetrialCards[j]);
            m_materialGrid.transform.DetachChildren();
            m_objMetrialCards = null;
        }

        //更新材料
        m_objMetrialCards = new GameObject[res.Data.Count];
        // Starting positions are one cell apart; with a cellWidth of 120, entry 2 starts at x =
        // 240 before Reposition lays the grid out.
        Vector3 offset = new Vector3(m_materialGrid.cellWidth, 0, 0);
        for (int i = 0; i < m_objMetrialCards.Length; ++i)
        {
            m_objMetrialCards[i] = GameObject.Instantiate(ActiveItemPrefab);
            m_objMetrialCards[i].name = i.ToString("000000");
            m_objMetrialCards[i].transform.parent = m_materialGrid.transform;
            m_objMetrialCards[i].transform.localPosition = offset * i;
            m_objMetrialCards[i].transform.localScale = Vector3.one;
            m_objMetrialCards[i].GetComponent<CardMaterialItem>().m_Init(res.Data[i]["MaterialCardId"].ToString(), res.Data[i]);
        }
        m_materialGrid.Reposition();

        //更新下方介绍
        if (timedata != null)
        {
            // Shows the activity period as "start - end", prefixed with a color tag.
            ActivityTime.text = "[ffe371]" + timedata["ActDate"]["StartDate"].ToString() + " - " + timedata["ActDate"]["OverDate"].ToString();
            string remainDate = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_NumTip"), timedata["RemainCount"].ToString());
            RewardTime.text = remainDate;

            // A RemainCount of "-1" is replaced by the word for unlimited in "chs" and "en". Other
            // languages keep showing "-1".
            if (timedata["RemainCount"].ToString().Equals("-1"))
            {
                if (GameClient.Instance.m_strLanguage == "chs")
                    RewardTime.text = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_NumTip"), "不限");
                else if (GameClient.Instance.m_strLanguage == "en")
                    RewardTime.text = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_NumTip"), "unlimited");
            }

            // The button is on only when HavedCount >= TotalCount, unless RemainCount is "0" with
            // a positive ExchangeCount. For example, RemainCount "3", HavedCount 5 and TotalCount
            // 5 turn it on; RemainCount "0" with ExchangeCount 2 turns it off whatever the counts.
            // int.Parse throws on non-numeric counts.
            if (timedata["RemainCount"].ToString() == "0" && int.Parse(timedata["ExchangeCount"].ToString()) > 0)
                setExchangeBtnEnable(false);
            else if (timedata["ExchangeCount"].ToString() == "1" && int.Parse(timedata["HavedCount"].ToString()) >= int.Parse(timedata["TotalCount"].ToString()))
                setExchangeBtnEnable(true);
            else if (int.Parse(timedata["HavedCount"].ToString()) >= int.Parse(timedata["TotalCount"].ToString()))
                setExchangeBtnEnable(true);
            else
                setExchangeBtnEnable(false);
        }

        // The collection panel is shown even when timedata is null.
        UpdatePartDisplay(ActivityType.CardCollection);
    }

    private void ReflashBG()
    {
        if (m_Btns != null)
        {
            foreach (KeyValuePair<ActivityType, List<GameObject>> kv in m_Btns)
            {
                List<GameObject> items = kv.Value;
                if (items == null || items.Count == 0)
                {
                    continue;
                }
                // In the selected section the title gets the selected sprite, and an entry does
                // only if its activityID equals m_Select's.
                if (curSelectType == kv.Key)
                {
                    for (int i = 0; i < items.Count; ++i)
                    {
                        if (i == 0)
                        {
                            items[0].GetComponent<BigTitleBtnSet>().m_btn.GetComponent<UISprite>().spriteName = "dayeqian_xuanzhong";
                        }
                        else
                        {
                            if (items[i].GetComponent<SmallTitleBtnSet>().activityID == m_Select.m_strActivityId)
                            {
                                items[i].GetComponent<SmallTitleBtnSet>().RewardBtn.spriteName = "xiaoyeqian_xuanzhong";
                            }
                            else
                            {
                                items[i].GetComponent<SmallTitleBtnSet>().RewardBtn.spriteName = "xiaoyeqian_weixuanzhong";
                            }
                        }
                    }
                }
                else
                {
                    // Every button of the other sections is shown as not selected.
                    for (int i = 0; i < items.Count; ++i)
                    {
                        if (i == 0)
                        {
                            items[0].GetComponent<BigTitleBtnSet>().m_btn.GetComponent<UISprite>().spriteName = "dayeqian_weixuanzhong";
                        }
                        else
                        {
                            items[i].GetComponent<SmallTitleBtnSet>().RewardBtn.spriteName = "xiaoyeqian_weixuanzhong";
                        }
                    }
                }

            }
        }
        m_grid.Reposition();
    }

    public void OnClickExchange()
    {
        // Does nothing unless both the selected card id and the activity id are non-empty.
        if (!string.IsNullOrEmpty(m_Select.m_strCardId) && !string.IsNullOrEmpty(m_Select.m_strActivityId))
        {
            WWWForm form = new WWWForm();
            form.AddField("ActivityId", m_Select.m_strActivityId);
            UISystem.Instance.StartLoading(null);
            // The loading indicator stays up across this request and the follow-up card list
            // request. It is closed only on failure here or in the inner callback.
            GameServer.Instance.Request("collectCard.php?do=Exchange", form, (ret) =>
            {
                if (!ret.Success)
                {
                    UISystem.Instance.OnLoadOK(gameObject);
                    return;
                }

                // Queues the card just exchanged for the bonus display.
                BonusShow.AddBonus("Card_" + m_Select.m_strCardId);
                BonusShow.Show(null);

                UserActivity.Instance.GetCollectCards((res) =>
                {
                    UISystem.Instance.OnLoadOK(gameObject);
                    // m_Jsdata is rebuilt from the fresh list, so the timedata that GetSelectInfo
                    // finds has the new counts. GetSelectInfo then sends CollectDetail again,
                    // which refreshes the materials, labels and button.
                    m_Jsdata.Clear();
                    for (int i = 0; i < res.Data.Count; i++)
                    {
                        m_Jsdata.Add(res.Data[i]);
                    }
                    GetSelectInfo(m_Select.m_strActivityId, m_Select.m_typeActivity, m_Select.m_strCardId);
                });
            });
        }
    }
    public void OnClickLevelBtn()
    {
        string[] texturename = new string[] { "text_quanbujiangli", "text_dangqianjiangli" };
        // The toggle state is read from the name of the texture currently shown. The swap is
        // asynchronous, so the name changes only once the load finishes.
        if (texture.mainTexture.name.Equals(texturename[0]))
        {
            // Texture path, for example "Localization/en/textures/text/text_dangqianjiangli".
            ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/" + texturename[1], (Object a) =>
            {
                texture.mainTexture = a as Texture;
            });
            LevelReward.GetComponent<LevelRewardInterface>().ShowDetal();
        }
        else
        {
            ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/" + texturename[0], (Object a) =>
            {
                texture.mainTexture = a as Texture;
            });
            LevelReward.GetComponent<LevelRewardInterface>().Enter();
        }

    }

    public void ReflashExchangeInterface()
    {
        // Takes the activity id and type from UserActivity's exchange data and looks for a
        // matching entry in the skill-exchange list.
        string temp = UserActivity.Instance.m_exchangeSkillData.activityId;
        ActivityType temp2 = UserActivity.Instance.m_exchangeSkillData.type;

        JsonData data = UserActivity.Instance.m_exchangeSkill;
        bool isFind = false;
        JsonData toData = null;
        for (int i = 0; i < data.Count; ++i)
        {
            if (temp.Equals(data[i]["ActivityId"].ToString()))
            {
                isFind = true;
                toData = data[i];
                break;
            }
        }
        // If no entry matches, the selection is left unchanged.
        if (isFind)
            ChangeSelect(temp, "", toData, temp2);
    }

    public void RefalshInterface()
    {
        // Passing null data clears m_strCodSkill, unless the selected id is a type name, in which
        // case m_Select stays as it is.
        ChangeSelect(m_Select.m_strActivityId, m_Select.m_strCardId, null, m_Select.m_typeActivity);
    }
}
