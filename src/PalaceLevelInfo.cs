/*
 * Drives the pop-up for one palace level. Init takes a PalaceLevelData, reads the current holy
 * list and the activatable level keyword IDs from the EndlessPalaceData singleton, and builds a
 * level detail page and a holy equip page, plus an enemy lineup page for fight levels; pageType
 * decides which page is visible. Picking holies fills selList, from which UpdataKeywordStatus
 * recomputes activedIDs and pushes status 0, 1 or 2 to every keyword widget and holy item.
 * keywordDic holds per-tag keyword filters that decide which holies are listed, and the keyword
 * panel can replace it. Entering first equips the selection through EndlessPalaceControl, then
 * starts the battle or non-battle event and destroys the pop-up.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
public class PalaceLevelInfo : MonoBehaviour
{
    [Tooltip("战斗事件的三个按钮    0关卡详情 1圣物装配 2敌方阵容")]
    public UISprite[] mButSpr_Battle;
    [Tooltip("非战斗事件的两个按钮  0关卡详情 1圣物装配")]
    public UISprite[] mButSpr_NoBattle;
    public GameObject mBattleBtnsParent;
    public GameObject mNoBattleBtnsParent;
    // 关卡信息
    public GameObject mLevelDetail;
    // 圣物装配
    public GameObject mShengwuEquip;
    // 敌方阵容
    public GameObject mEnemyLineup;

    // 关键词
    public UIGrid mGird_Info;
    public GameObject mLevelKeywordInfo;
    // 已装配圣物
    public UITexture[] mHolyIcons;
    //战斗banner
    public UITexture mTexBanner;
    /// <summary>
    /// Level detail rows keyed by level keyword ID, filled by InitLevelDetailPanel and restyled by
    /// UpdataKeywordStatus.
    /// </summary>
    Dictionary<string, LevelKeywordInfo> mLevelInfoDic;

    public UIGrid mGird_Holy;
    public GameObject mHolyPre;
    /// <summary>
    /// Listed holy items keyed by propId; InitItems destroys and refills it, so curHolyList must
    /// not repeat a propId, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    Dictionary<string, ShengwuItem1> shengwuDic = new Dictionary<string, ShengwuItem1>();
    //关键词详情
    public GameObject keywordPanelPre;

    public UILabel mLabStar;
    /// <summary>
    /// Prop IDs picked in this pop-up, in click order; capped at EquipHolyNumMax and kept across
    /// InitItems rebuilds so picks survive a keyword filter change.
    /// </summary>
    List<string> selList;
    List<string> curHolyList;//已选中圣物list
    List<string> canActiveIDs;//关卡中待激活的关键词
    /// <summary>
    /// Level keyword IDs from Data.keyIds that the selected holies reach; rebuilt from scratch on
    /// each selection change.
    /// </summary>
    List<string> activedIDs;//已激活的关键词
    /// <summary>
    /// Tag, then holy keyword ID, then state; in InitItems only state 2 makes a keyword count as
    /// shown.
    /// </summary>
    Dictionary<string, Dictionary<string, int>> keywordDic;
    /// <summary>
    /// Scroll panel position and clip range captured before the first build, so every InitItems
    /// rebuild returns the list to its starting scroll position.
    /// </summary>
    Vector3 startPos;
    Vector4 clipPos;
    bool isBattle = true;

    //************ 敌方阵容**************
    public GameObject runePre;
    public GameObject cardPre;
    public UIGrid girdRune;
    public UIGrid girdCard;
    public UIGrid girdContractCard;
    public Transform contractCardTra;//契约卡牌相对位置
    public Transform equipTra;//装备相对位置
    public Transform bottomColliderTra;//底部碰撞体

    /// <summary>
    /// Fixed enemy equip slots; slots past the NPC's equip count are initialised empty.
    /// </summary>
    public PalaceEquipItem[] palaceEquips;
    //************ 敌方阵容**************
    #region 关键词等级展示
    // 关键字
    public UIGrid mGirdLvKw;
    public GameObject lvKwPre;
    /// <summary>
    /// Second set of level keyword widgets keyed by level keyword ID, shown beside the equip and
    /// lineup pages.
    /// </summary>
    Dictionary<string, Keyword3> mKwLvDic;
    #endregion
    // 页面类型 0关卡详情 1圣物装配 2敌方阵容
    int pageType;
    public PalaceLevelData Data;
    public void Init(PalaceLevelData _data)
    {
        // A null level closes the pop-up at once instead of building empty pages.
        if (_data == null)
        {
            Destroy(gameObject);
            return;
        }
        Data = _data;

        selList = new List<string>();
        curHolyList = Singleton<EndlessPalaceData>.Instance.curHolyList;
        canActiveIDs = Singleton<EndlessPalaceData>.Instance.canActiveLvKwIDs;

        activedIDs = new List<string>();
        // tempKeys collects holy keywords of the current holies that link to at least one keyword
        // of this level. Example: a holy with keyword K whose KwLeIDs are L1 and L5, on a level
        // whose keyIds include L5, adds K once, even if another holy also carries K.
        List<string> tempKeys = new List<string>();
        for (int i = 0; i < curHolyList.Count; i++)// 遍历圣物
        {
            string propId = curHolyList[i];
            HolyModel holyM = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(propId);
            // The null check sits in the loop condition, so a holy with no keywords is skipped
            // without entering the loop.
            for (int j = 0; holyM.KeyWords != null && j < holyM.KeyWords.Count; j++)// 遍历圣物关键词
            {
                string kId = holyM.KeyWords[j];
                if (!tempKeys.Contains(kId))//避免同一关键词，取关联关键词List时候重复添加
                {
                    KeyWordHoly kwM = Singleton<EndlessPalaceData>.Instance.GetKeyWordHolyData(kId);
                    bool isContain = false;
                    for (int k = 0; k < kwM.KwLeIDs.Count; k++)// 遍历圣物关键词对应的关卡关键词
                    {
                        if (Data.keyIds.Contains(kwM.KwLeIDs[k]))
                        {
                            isContain = true;
                            break;
                        }
                    }
                    if (isContain)
                        tempKeys.Add(kId);// 该关键词对应的圣物已经在配置中
                }
            }
        }

        // Every keyword of every tag in HolyTypeDic starts at 0, and those in tempKeys start at 2,
        // so by default the holy list shows only holies relevant to this level.
        keywordDic = new Dictionary<string, Dictionary<string, int>>();//队伍内关键词信息
        foreach (KeyValuePair<string, string[]> item in Singleton<EndlessPalaceData>.Instance.HolyTypeDic)
        {
            string tag = item.Key;//分类标签
            Dictionary<string, int> keywordStates = new Dictionary<string, int>();
            for (int i = 0; i < item.Value.Length; i++)
            {
                string keyword = item.Value[i];
                int status = 0;

                if (tempKeys.Contains(keyword))
                {
                    status = 2;
                }
                keywordStates.Add(keyword, status);
            }

            keywordDic.Add(tag, keywordStates);
        }

        // Only Fight == 1 counts as a battle; any other value uses the two-button layout with no
        // enemy lineup.
        isBattle = Data.Fight == 1;

        // selList, activedIDs and keywordDic must already exist here, because
        // InitEquipShengwuPanel lists holies from them.
        if (isBattle)
        {
            mBattleBtnsParent.SetActive(true);
            mNoBattleBtnsParent.SetActive(false);
            InitEnemyLineup();
            InitEquipShengwuPanel();
            InitLevelDetailPanel();
        }
        else
        {
            mBattleBtnsParent.SetActive(false);
            mNoBattleBtnsParent.SetActive(true);
            InitEquipShengwuPanel();
            InitLevelDetailPanel();
        }

        mKwLvDic = new Dictionary<string, Keyword3>(); 
        for (int i = 0; i < Data.keyIds.Count; i++)
        {
            string kId = Data.keyIds[i];
            int status = 0;
            // Nothing is selected yet, so only 0 or 1 can occur here; 2 appears after
            // UpdataKeywordStatus.
            if (canActiveIDs.Contains(kId))//可激活的关键词
            {
                status = 1;
            }
            else
            {
                status = 0;
            }
            // Data.keyIds must not repeat an ID, because mKwLvDic.Add would throw.
            GameObject go = Instantiate(lvKwPre, mGirdLvKw.transform);
            go.transform.localScale = Vector3.one;
            Keyword3 kwT = go.GetComponent<Keyword3>();
            kwT.Init(1, kId, status);
            mKwLvDic.Add(kId, kwT);
        }
        mGirdLvKw.Reposition();

        // pageType still holds its default 0 here, so the pop-up opens on the level detail page.
        UpdateButtonSpr();
        UpdatePage();
    }

    /// <summary>
    /// 更新关卡详情按钮
    /// </summary>
    void UpdateButtonSpr()
    {
        // The tab matching pageType gets its highlighted sprite and the others the plain one; in
        // the three-button layout the middle tab uses its own pair of sprite names. The two-button
        // switch has no case 2, so pageType 2 leaves those sprites unchanged.
        if (isBattle)
        {
            switch (pageType)
            {
                case 0:
                    mButSpr_Battle[0].spriteName = "yeqian1_anniu";
                    mButSpr_Battle[1].spriteName = "yeqian4_anniu";
                    mButSpr_Battle[2].spriteName = "yeqian2_anniu";
                    break;
                case 1:
                    mButSpr_Battle[0].spriteName = "yeqian2_anniu";
                    mButSpr_Battle[1].spriteName = "yeqian3_anniu";
                    mButSpr_Battle[2].spriteName = "yeqian2_anniu";
                    break;
                case 2:
                    mButSpr_Battle[0].spriteName = "yeqian2_anniu";
                    mButSpr_Battle[1].spriteName = "yeqian4_anniu";
                    mButSpr_Battle[2].spriteName = "yeqian1_anniu";
                    break;
            }
        }
        else
        {
            switch (pageType)
            {
                case 0:
                    mButSpr_NoBattle[0].spriteName = "yeqian1_anniu";
                    mButSpr_NoBattle[1].spriteName = "yeqian2_anniu";
                    break;
                case 1:
                    mButSpr_NoBattle[0].spriteName = "yeqian2_anniu";
                    mButSpr_NoBattle[1].spriteName = "yeqian1_anniu";
                    break;
            }
        }
    }

    void UpdatePage()
    {
        // Exactly one of the three page roots is active after each case.
        switch (pageType)
        {
            case 0:
                mLevelDetail.SetActive(true);
                mShengwuEquip.SetActive(false);
                mEnemyLineup.SetActive(false);
                // Refreshes the equipped holy icons each time the detail page is shown, since the
                // selection may have changed on the equip page.
                UpdateEquipedHolyDisplay();
                // The keyword level grid's parent is hidden on the detail page, which has its own
                // keyword rows, and shown on the other two pages.
                mGirdLvKw.transform.parent.gameObject.SetActive(false);
                break;
            case 1:
                mLevelDetail.SetActive(false);
                mShengwuEquip.SetActive(true);
                mEnemyLineup.SetActive(false);
                mGirdLvKw.transform.parent.gameObject.SetActive(true);
                break;
            case 2:
                mLevelDetail.SetActive(false);
                mShengwuEquip.SetActive(false);
                mEnemyLineup.SetActive(true);
                mGirdLvKw.transform.parent.gameObject.SetActive(true);
                break;
        }
    }

    #region 关卡详情
    void InitLevelDetailPanel()
    {
        mLevelInfoDic = new Dictionary<string, LevelKeywordInfo>();
        // Fight 0 picks the non-battle banner and any other value the battle banner, loaded from
        // the current language's localization folder.
        string bannerSprName = Data.Fight == 0 ? "feizhandoushijian_banner" : "zhandoushijian_banner";
        mTexBanner.mainTexture = ResourceSystem.Load("Localization/" + LanguageSystem.Instance.lang + "/textures/text/" + bannerSprName) as Texture;
        // One row per level keyword: status 1 if it is in canActiveIDs, else 0; a repeated ID
        // would make mLevelInfoDic.Add throw.
        for (int i = 0; i < Data.keyIds.Count; i++)
        {
            string kId = Data.keyIds[i];
            int status = 0;
            if (canActiveIDs.Contains(kId))//可激活的关键词
            {
                status = 1;
            }
            else
            {
                status = 0;
            }
            GameObject go = Instantiate(mLevelKeywordInfo, mGird_Info.transform);
            go.transform.localScale = Vector3.one;
            LevelKeywordInfo kw = go.GetComponent<LevelKeywordInfo>();
            kw.Init(kId, status);
            mLevelInfoDic.Add(kId, kw);
        }
        mGird_Info.Reposition();
    }
    #endregion 

    #region 圣物装备
    void InitEquipShengwuPanel()
    {
        // Captured once, before InitItems moves anything, and written back at the end of every
        // InitItems call.
        startPos = mGird_Holy.transform.parent.GetComponent<UIPanel>().transform.localPosition;
        clipPos = mGird_Holy.transform.parent.GetComponent<UIPanel>().clipRange;
        InitItems();
    }
    /// <summary>
    /// 初始化当前shengwuDic
    /// </summary>
    void InitItems()
    {
        // Old items are destroyed and detached first; Unity's Destroy only takes effect at the end
        // of the frame, so DetachChildren keeps the grid from laying out the dying children.
        if (shengwuDic != null && shengwuDic.Count != 0)
        {
            foreach (var item in shengwuDic)
            {
                Destroy(item.Value.gameObject);
            }
            mGird_Holy.transform.DetachChildren();
            shengwuDic.Clear();
        }

        // 拥有的关键词
        List<string> shownKeywords = new List<string>();
        foreach (var keywordGroup in keywordDic)
        {
            foreach (var keywordState in keywordGroup.Value)
            {
                if (keywordState.Value == 2 && !shownKeywords.Contains(keywordState.Key))
                {
                    shownKeywords.Add(keywordState.Key);
                }
            }
        }

        // A holy is listed when any one of its keywords both links to a keyword of this level and
        // is shown; the break stops it from being added once per matching keyword.
        List<HolyModel> showHolys = new List<HolyModel>();
        for (int i = 0; i < curHolyList.Count; i++)// 遍历圣物
        {
            string propId = curHolyList[i];
            HolyModel holyM = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(propId);
            for (int j = 0; holyM.KeyWords != null && j < holyM.KeyWords.Count; j++)// 遍历圣物关键词
            {
                string kId = holyM.KeyWords[j];
                KeyWordHoly kwM = Singleton<EndlessPalaceData>.Instance.GetKeyWordHolyData(kId);
                bool isContain = false;
                for (int k = 0; k < kwM.KwLeIDs.Count; k++)// 遍历圣物关键词对应的关卡关键词
                {
                    if (Data.keyIds.Contains(kwM.KwLeIDs[k]))
                    {
                        isContain = true;
                        break;
                    }
                }

                if (isContain && shownKeywords.Contains(kId))
                {
                    showHolys.Add(holyM);
                    break;
                }
            }
        }

        for (int i = 0; i < showHolys.Count; i++)
        {
            string propId = showHolys[i].PropId;
            HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(propId);
            if (model != null)
            {
                // Only models with Status 1 or 2 get an item; other statuses are left out of the
                // list.
                if (model.Status == 1 || model.Status == 2)
                {
                    GameObject go = Instantiate(mHolyPre, mGird_Holy.transform);
                    ShengwuItem1 item = go.GetComponent<ShengwuItem1>();
                    // Picks already in selList are shown as selected on the rebuilt items.
                    bool isSelect = selList.Contains(propId);
                    item.Init(1, propId, model, isSelect, OnItemClicked);

                    item.SetKeywordStatus(Data.keyIds, activedIDs);
                    shengwuDic.Add(propId, item);
                }
            }
        }

        // Restores the captured scroll state and asks the grid to lay out the new items.
        mGird_Holy.transform.parent.GetComponent<UIPanel>().clipRange = clipPos;
        mGird_Holy.transform.parent.transform.localPosition = startPos;
        mGird_Holy.repositionNow = true;
    }

    /// <summary>
    /// Toggles one holy: removing always succeeds, adding is refused once selList holds
    /// EquipHolyNumMax entries. Example with a max of 3: a fourth pick shows the
    /// Palace_EquipHolyMax message and, because of the early return, changes neither the selection
    /// nor any keyword status.
    /// </summary>
    public void OnItemClicked(string _id)
    {
        if (selList.Contains(_id))
        {
            selList.Remove(_id);
            shengwuDic[_id].SetSelStatus(false);
        }
        else
        {
            if (selList.Count >= Singleton<EndlessPalaceData>.Instance.EquipHolyNumMax)
            {
                Singleton<EndlessPalaceControl>.Instance.ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("Palace_EquipHolyMax"));
                return;
            }

            selList.Add(_id);
            shengwuDic[_id].SetSelStatus(true);
        }

        UpdataKeywordStatus();
    }

    /// <summary>
    /// Callback from the keyword panel: the edited tag map replaces keywordDic and the holy list is
    /// rebuilt with it, keeping selList.
    /// </summary>
    public void OnKeywordPanelConfirm(Dictionary<string, Dictionary<string, int>> _keys)
    {
        keywordDic = _keys;
        InitItems();
    }
    #endregion

    #region 敌方阵容
    /// <summary>
    /// 敌方阵容
    /// </summary>
    void InitEnemyLineup()
    {
        // 符能
        if (Data.NPC.Runes != null && Data.NPC.Runes.Count != 0)
        {
            // One rune item per NPC rune; the grid is only repositioned when there is at least one
            // rune.
            for (int i = 0; i < Data.NPC.Runes.Count; i++)
            {
                GameObject go = Instantiate(runePre, girdRune.transform);
                go.transform.localScale = Vector3.one;
                PalaceRuneItem item = go.GetComponent<PalaceRuneItem>();
                item.Init(Data.NPC.Runes[i]);
            }
            girdRune.Reposition();
        }

        // 卡牌 初始最大高度
        float initHeight = 0;
        if (Data.NPC.Cards != null && Data.NPC.Cards.Count != 0)
        {
            // Cards fill rows of girdCard.maxPerLine and line is the row count rounded up. Example
            // with maxPerLine 5: 7 cards give 7/5+1 = 2 rows; 10 cards give 10/5+1 = 3, then 2
            // because 10 % 5 == 0.
            int count = Data.NPC.Cards.Count;
            int line = count / girdCard.maxPerLine + 1;
            if (count % girdCard.maxPerLine == 0)
            {
                line = line - 1;
            }

            // Each row beyond the first adds one cellHeight: two rows give one cellHeight, and
            // with no cards initHeight stays 0.
            initHeight = (line - 1) * girdCard.cellHeight;
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(cardPre, girdCard.transform);
                go.transform.localScale = Vector3.one;
                FourSkillCard card = go.GetComponent<FourSkillCard>();
                card.Init(FourSkillCard.CardType.Normal, Data.NPC.Cards[i]);
            }
            girdCard.Reposition();

            // 根据站位的显示人数增加底部高度
            bottomColliderTra.localScale += new Vector3(0, initHeight, 0);
        }

        // 契约卡牌
        contractCardTra.localPosition -= new Vector3(0, initHeight, 0);
        // Contract cards and equips sit below the card grid, so their anchors were moved down by
        // initHeight, even when this NPC has no contract cards.
        if (Data.NPC.ConCards != null)
        {
            int conCardCount = Data.NPC.ConCards.Count;
            for (int i = 0; i < conCardCount; i++)
            {
                GameObject go = Instantiate(cardPre, girdContractCard.transform);
                go.transform.localScale = Vector3.one;
                FourSkillCard card = go.GetComponent<FourSkillCard>();
                card.Init(FourSkillCard.CardType.Contract, Data.NPC.ConCards[i]);
            }
            girdContractCard.Reposition();
        }

        // 装备
        equipTra.localPosition -= new Vector3(0, initHeight, 0);
        // Each equip entry is a string array read by position into EquipId, Level, SkillNew and
        // SuppleSkill, so it needs at least four elements.
        List<PalaceEquipInfo> currentEquips = new List<PalaceEquipInfo>();
        if (Data.NPC.Equips != null)
        {
            for (int i = 0; i < Data.NPC.Equips.Count; i++)
            {
                string[] equipFields = Data.NPC.Equips[i];
                JsonData equipData = new JsonData();
                equipData["EquipId"] = equipFields[0];
                equipData["Level"] = equipFields[1];
                equipData["SkillNew"] = equipFields[2];
                equipData["SuppleSkill"] = equipFields[3];
                PalaceEquipInfo equipInfo = new PalaceEquipInfo(equipData);
                currentEquips.Add(equipInfo);
            }
        }

        // Slots are filled in order; slots past the equip count get null, and equips past the slot
        // count are not shown.
        for (int i = 0; i < palaceEquips.Length; i++)
        {
            if (i >= currentEquips.Count)
            {
                palaceEquips[i].init(null, null, true);
            }
            else
            {
                palaceEquips[i].init(currentEquips[i], currentEquips, true);
            }
        }
    }
    #endregion

    /// <summary>
    /// 圣物选中状态变化导致队伍关键词状态变化
    /// </summary>
    void UpdataKeywordStatus()
    {
        // activedIDs is rebuilt from the whole selection rather than patched, so deselecting a
        // holy drops keywords that no other selected holy still reaches.
        activedIDs.Clear();
        for (int i = 0; i < selList.Count; i++)
        {
            HolyModel holyModel = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(selList[i]);
            for (int j = 0; holyModel.KeyWords != null && j < holyModel.KeyWords.Count; j++)
            {
                KeyWordHoly keyHolyM = Singleton<EndlessPalaceData>.Instance.GetKeyWordHolyData(holyModel.KeyWords[j]);
                for (int k = 0; k < keyHolyM.KwLeIDs.Count; k++)
                {
                    string tempKey = keyHolyM.KwLeIDs[k];
                    if (Data.keyIds.Contains(tempKey) && !activedIDs.Contains(tempKey))
                    {
                        activedIDs.Add(tempKey);
                    }
                }
            }
        }

        // Status priority is 2 for reached, then 1 for activatable, then 0; a keyword that is both
        // activatable and reached shows 2.
        foreach (var item in mLevelInfoDic)
        {
            string kId = item.Key;
            int status = 0;
            if (activedIDs.Contains(kId))
            {
                status = 2;
            }
            else if (canActiveIDs.Contains(kId))
            {
                status = 1;
            }
            else
            {
                status = 0;
            }

            item.Value.SetStatus(status);
        }

        // Same rule for the second keyword set, so both sets always show the same statuses.
        foreach (var item in mKwLvDic)
        {
            string kId = item.Key;
            int status = 0;
            if (activedIDs.Contains(kId))
            {
                status = 2;
            }
            else if (canActiveIDs.Contains(kId))
            {
                status = 1;
            }
            else
            {
                status = 0;
            }

            item.Value.SetStatus(status);
        }

        // Holy items recolour their own keywords against the new activedIDs.
        foreach (var item in shengwuDic)
        {
            item.Value.SetKeywordStatus(Data.keyIds, activedIDs);
        }
    }

    // 更新已选中圣物图标显示
    void UpdateEquipedHolyDisplay()
    {
        // Icons follow selList order; icons past the selection are hidden and picks past the icon
        // count are not shown. The texture path is the prop ID appended to Imgs/props/ICON.
        for (int i = 0; i < mHolyIcons.Length; i++)
        {
            if (i >= selList.Count)
            {
                mHolyIcons[i].gameObject.SetActive(false);
            }
            else
            {
                string propId = selList[i];
                mHolyIcons[i].gameObject.SetActive(true);
                mHolyIcons[i].mainTexture = ResourceSystem.Load("Imgs/props/ICON" + propId) as Texture;
            }
        }
    }

    /// <summary>
    /// 装配或进入战斗
    /// </summary>
    public void OnClickedEnter()
    {
        // With nothing selected no equip request is sent and the level is entered at once.
        if (selList.Count == 0)
        {
            Enter();
            return;
        }

        UISystem.Instance.StartLoading(gameObject);
        // The loading overlay covers the request; a result of 1 keeps the pop-up open, and any
        // other value goes on to Enter.
        Singleton<EndlessPalaceControl>.Instance.EquipHoly(selList, (int res) =>
        {
            UISystem.Instance.OnLoadOK(gameObject);

            if (res == 1)
                return;
            Enter();
        });
    }

    void Enter()
    {
        // Non-battle events wait for the server result before closing, with 1 keeping the pop-up
        // open; battles call StartBattle and close immediately without waiting.
        if (!isBattle)//开始是否战斗类型事件
        {
            UISystem.Instance.StartLoading(gameObject);
            Singleton<EndlessPalaceControl>.Instance.StartNotBattle(Data.ID, Data.Type, (int res) =>
            {
                UISystem.Instance.OnLoadOK(gameObject);
                if (res == 1)
                    return;

                OnClickedClose();
            });
        }
        else
        {
            Singleton<EndlessPalaceControl>.Instance.StartBattle(Data.ID);
            OnClickedClose();
        }
    }

    /// <summary>
    /// 点击关卡详情
    /// </summary>
    public void OnClickedDetail()
    {
        // Each tab handler returns early when its page is already shown, so sprites and pages are
        // only refreshed on a real change.
        if (pageType == 0)
            return;

        pageType = 0;
        UpdateButtonSpr();
        UpdatePage();
    }

    /// <summary>
    /// 点击已装配圣物
    /// </summary>
    public void OnClickedEquipedHoly()
    {
        // The equipped icons on the detail page lead to the same equip page as the tab.
        OnClickedEquip();
    }

    /// <summary>
    /// 点击装配圣物
    /// </summary>
    public void OnClickedEquip()
    {
        if (pageType == 1)
            return;

        pageType = 1;
        UpdateButtonSpr();
        UpdatePage();
    }

    /// <summary>
    /// 点击敌方阵容
    /// </summary>
    public void OnClickedLineup()
    {
        if (pageType == 2)
            return;
        pageType = 2;
        UpdateButtonSpr();
        UpdatePage();
    }

    /// <summary>
    /// 点击选择关键词
    /// </summary>
    public void OnClickedKeywordPanel()
    {
        // The panel gets the live keywordDic and reports its result back through
        // OnKeywordPanelConfirm.
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/KeywordPanel", (box) =>
        {
            box.GetComponent<PanelKeyword>().Init(keywordDic, OnKeywordPanelConfirm);
        });
    }

    /// <summary>
    /// 关闭弹窗
    /// </summary>
    public void OnClickedClose()
    {
        Destroy(gameObject);
    }
}
