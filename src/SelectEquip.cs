/*
 * Drives an equipment picker window that serves four modes: plain equipping, forging, refining and
 * casting (putong, duanzao, roulian, zhuzao). init stores the caller's data and, outside casting
 * mode, splits the player's equipment into weapon, armour and accessory lists; casting mode
 * instead builds those lists from server JSON on every refresh. onSelectEquipType picks the
 * category, sets which buttons and panels show for the mode, and calls showEquips. showEquips
 * filters by card ID, tier and order, then fills a pooled grid of SelectEquipItem rows. Item
 * clicks keep a single current selection; refining mode also keeps a multi-selection. The result
 * is either sent as an equip-group or lock request, or broadcast back to the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Linq;

public class SelectEquip : UIWindow
{

    public EquipInfo info;
    public EquipMap map;

    public UISprite m_sprwuqi;
    public UISprite m_sprfangju;
    public UISprite m_sprfujian;

    public GameObject m_prefabItem;
    public UIGrid m_gridItem;
    public UIDraggablePanel m_drgpanelItems;

    public UIButton m_btn_TiHuan;
    public UIButton m_btn_XieXia;
    public UIButton m_btn_XuanZeQueren;
    public UIButton m_btn_XuanZeQueren_dz;
    public UIButton m_btn_XuanZeQueren_zz;
    public UIButton m_btn_XiangQing;

    public UIButton m_btn_XuanZhong;
    public UIButton m_btn_QuXiaoXuanZhong;
    public UIButton m_btn_SuoDing;
    public UIButton m_btn_QuXiaoSuoDing;

    public EquipDetail m_obj_equipDetail;

    public GameObject m_obj_Level;
    public StringIDLabel m_strIdLevel;
    public GameObject m_obj_Index;
    public StringIDLabel m_strIdIndex;
    public GameObject m_obj_Name;
    public UITexture m_tex_SelectAll;
    public UITexture m_tex_CancelSelectAll;

    public GameObject m_name_prefabItem;
    public UIGrid m_name_gridItem;
    public UIDraggablePanel m_name_drgpanelItems;

    /// <summary>
    /// Values line up with the EquipType strings "1", "2" and "3" on UserEquipInfo and EquipData,
    /// which the code compares against.
    /// </summary>
    public enum EquipType
    {
        wuqi = 1,
        fangju = 2,
        fujian = 3,
    }

    public enum SelectType
    {
        putong = 1,//普通装备选择
        duanzao = 2,//锻造装备的选择
        roulian = 3,//柔炼装备选择
        zhuzao = 4,//铸造装备选择
    }

    /// <summary>
    /// Current category and mode; init sets both, and most button and filter logic branches on
    /// them.
    /// </summary>
    EquipType equipType = EquipType.wuqi;
    SelectType selectType = SelectType.putong;

    /// <summary>
    /// Per-category lists that showEquips reads. In casting mode showEquips clears and rebuilds
    /// them from zhuzhaoData each time it runs.
    /// </summary>
    List<UserEquipInfo> wuqiList = new List<UserEquipInfo>();
    List<UserEquipInfo> fangjuList = new List<UserEquipInfo>();
    List<UserEquipInfo> fujianList = new List<UserEquipInfo>();

    [HideInInspector]
    public string groupId = "";

    /// <summary>
    /// Cards currently equipped in this group, as given to init; used to build equip-group requests
    /// and to tell equipped cards apart from the rest.
    /// </summary>
    public List<UserEquipInfo> userEquip = new List<UserEquipInfo>();
    /// <summary>
    /// Preselection from the caller. Only its first entry is used, in plain and forging modes, and
    /// showEquips clears it after its first pass so later refreshes do not click it again.
    /// </summary>
    List<UserEquipInfo> lastSelectEquip = new List<UserEquipInfo>();

    /// <summary>
    /// The item clicked last. Every click handler clears it before adding one item, so it holds
    /// zero or one entry.
    /// </summary>
    List<SelectEquipItem> selectEquipItems = new List<SelectEquipItem>();

    /// <summary>
    /// Multi-selection used in refining mode. init appends the caller's preselection to it without
    /// clearing it first.
    /// </summary>
    List<UserEquipInfo> MultEquipItems = new List<UserEquipInfo>();

    LitJson.JsonData zhuzhaoData;
    Dictionary<string, LitJson.JsonData> m_user_dictProp;

    //品阶排序
    Transform[] level_Btn = new Transform[4];
    //获取序列排序
    Transform[] get_Btn = new Transform[3];
    /// <summary>
    /// Card IDs allowed through the type filter; refreshZhongLei resets it to every card ID of the
    /// current category.
    /// </summary>
    List<string> Sort_type = new List<string>();
    /// <summary>
    /// Tier filter: 0 shows every tier, 1 to 3 show only that Level.
    /// </summary>
    int Sort_level;
    /// <summary>
    /// Order of the list: 0 keeps list order, 1 sorts by ForgeProcess ascending, 2 sorts
    /// descending.
    /// </summary>
    int Sort_Get;

    /// <summary>
    /// Hides the detail panel and the three filter popups so they only open through their buttons.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_obj_equipDetail.gameObject.SetActive(false);

        //初始化排序的窗口
        m_obj_Level.gameObject.SetActive(false);
        m_obj_Index.gameObject.SetActive(false);
        m_obj_Name.gameObject.SetActive(false);
    }

    /// <summary>
    /// Must run before the window is used. It stores the inputs, calls onSelectEquipType (which
    /// refreshes the type filter and the list), then initSaiXuan, which finds the filter buttons
    /// and refreshes the list twice more through OnLevelAll and OnLevelXianHou.
    /// </summary>
    public void init(EquipType _type, SelectType _sType, string _groupId, List<UserEquipInfo> _userEquip, List<UserEquipInfo> _lastSelectEquip = null, LitJson.JsonData _zhuzhaoData = null, Dictionary<string, LitJson.JsonData> _m_user_dictProp = null)
    {
        groupId = _groupId;
        userEquip = _userEquip;

        // Each preselected card goes into both lastSelectEquip (single preselection) and
        // MultEquipItems (refining multi-selection).
        if (_lastSelectEquip != null)
        {
            lastSelectEquip = new List<UserEquipInfo>();
            for (int i = 0; i < _lastSelectEquip.Count; ++i)
            {
                MultEquipItems.Add(_lastSelectEquip[i]);
                lastSelectEquip.Add(_lastSelectEquip[i]);
            }
        }
        else
        {
            lastSelectEquip.Clear();
        }

        selectType = _sType;

        // Casting mode does not read the player's inventory here; showEquips builds its lists from
        // zhuzhaoData, so that data must be present before the first refresh.
        if (selectType == SelectType.zhuzao)
        {

            if (_zhuzhaoData != null)
            {
                zhuzhaoData = _zhuzhaoData;
            }

            if (_m_user_dictProp != null)
            {
                m_user_dictProp = _m_user_dictProp;
            }

        }
        else
        {
            // Cards whose EquipType is not "1", "2" or "3" are not placed in any list and never
            // appear.
            string[] cardIds = UserData.Instance.Equips.GetUserEquipIDs();

            wuqiList.Clear();
            fangjuList.Clear();
            fujianList.Clear();

            for (int i = 0; i < cardIds.Length; ++i)
            {
                UserEquipInfo uqe = UserData.Instance.Equips.GetUserEquipInfo(cardIds[i]);

                if (uqe.EquipType == "1")
                {
                    wuqiList.Add(uqe);
                }
                else if (uqe.EquipType == "2")
                {
                    fangjuList.Add(uqe);
                }
                else if (uqe.EquipType == "3")
                {
                    fujianList.Add(uqe);
                }
            }
        }

        onSelectEquipType(_type);

        //初始化筛选条件
        initSaiXuan();
    }

    /// <summary>
    /// Rebuilds the visible grid from the current category, mode and filters. It also clears the
    /// single selection and hides the select and lock buttons, so no button can act on a row that
    /// has been re-initialised.
    /// </summary>
    public void showEquips()
    {
        Transform trans = m_gridItem.transform;
        // In plain, forging and refining modes es refers to the stored category list itself, not a
        // copy.
        List<UserEquipInfo> es = new List<UserEquipInfo>();

        if (equipType == EquipType.wuqi)
        {
            es = wuqiList;
        }
        else if (equipType == EquipType.fangju)
        {
            es = fangjuList;
        }
        else if (equipType == EquipType.fujian)
        {
            es = fujianList;
        }

        //如果是柔炼，则把身上已经装备的装备过滤掉
        if (selectType == SelectType.roulian)
        {
            for (int j = 0; j < es.Count; ++j)
            {
                bool fun = false;
                for (int i = 0; i < userEquip.Count; ++i)
                {
                    if (es[j].UserCardId == this.userEquip[i].UserCardId)
                    {

                        es.RemoveAt(j);
                        fun = true;
                        break;
                    }
                }

                if (fun)
                {
                    break;
                }
            }
        }
        //如果是铸造
        else if (selectType == SelectType.zhuzao)
        {
            wuqiList.Clear();
            fangjuList.Clear();
            fujianList.Clear();

            // Each value under "data" is changed in place to the field layout UserEquipInfo
            // expects. EquipId becomes UserCardId, BaseBlood becomes ForgeProcess, and the
            // material check result is stored as a string in "Enought".
            LitJson.JsonData jd = zhuzhaoData["data"];
            IDictionary data = jd;
            if (data.Count > 0)
            {

                foreach (DictionaryEntry pair in data)
                {
                    LitJson.JsonData j = jd[pair.Key.ToString()];
                    j["UserCardId"] = j["EquipId"];
                    j["SuppleSkill"] = "0";
                    j["SkillNew"] = "0";
                    j["ForgeProcess"] = j["BaseBlood"];
                    j["UserInfo"] = zhuzhaoData["UserInfo"];
                    j["Enought"] = CheckMateriaEnough(j).ToString();

                    UserEquipInfo uqe = new UserEquipInfo(j);

                    if (uqe.EquipType == "1")
                    {
                        wuqiList.Add(uqe);
                    }
                    else if (uqe.EquipType == "2")
                    {
                        fangjuList.Add(uqe);
                    }
                    else if (uqe.EquipType == "3")
                    {
                        fujianList.Add(uqe);
                    }
                }
            }

            if (equipType == EquipType.wuqi)
            {
                es = wuqiList;
            }
            else if (equipType == EquipType.fangju)
            {
                es = fangjuList;
            }
            else if (equipType == EquipType.fujian)
            {
                es = fujianList;
            }
        }
        // A card passes only if its CardId is in Sort_type and its Level matches Sort_level, where
        // 0 matches any level. For example, with Sort_level 2, a card of level 3 is dropped even
        // when its CardId is allowed.
        List<UserEquipInfo> es1 = new List<UserEquipInfo>();
        for (int i = 0; i < es.Count; i++)
        {
            if (Sort_type.Contains(es[i].CardId))
            {
                if (Sort_level == 0)
                {
                    es1.Add(es[i]);
                }
                else if (Sort_level == es[i].Level)
                {
                    es1.Add(es[i]);
                }
            }
        }
        // int.Parse requires ForgeProcess to be numeric. For values "30", "10" and "20", mode 1
        // gives 10, 20, 30 and mode 2 gives 30, 20, 10.
        if (Sort_Get == 1)
        {
            es1 = es1.OrderBy(o => int.Parse(o.ForgeProcess)).ToList();

        }
        else if (Sort_Get == 2)
        {
            es1 = es1.OrderByDescending(o => int.Parse(o.ForgeProcess)).ToList();
        }

        es = es1;

        int count = es.Count;

        // Rows are pooled rather than destroyed. With 3 children and 5 entries, two rows are
        // created; with 5 children and 2 entries, children 4, 3 and 2 are hidden and kept for
        // reuse.
        if (count > trans.childCount)
        {
            int td = count - trans.childCount;

            for (int i = 0; i < td; ++i)
            {
                NewItem();
            }
        }

        if (count < trans.childCount)
        {
            int td = trans.childCount - count;

            for (int i = 0; i < td; ++i)
            {
                trans.GetChild(trans.childCount - i - 1).gameObject.SetActive(false);
            }
        }

        selectEquipItems.Clear();
        m_btn_XuanZhong.gameObject.SetActive(false);
        m_btn_QuXiaoXuanZhong.gameObject.SetActive(false);
        m_btn_SuoDing.gameObject.SetActive(false);
        m_btn_QuXiaoSuoDing.gameObject.SetActive(false);

        // Each visible row is re-initialised. It is auto-clicked if it matches the first
        // preselected card (plain and forging modes), or marked as multi-selected if it is in
        // MultEquipItems (refining mode).
        for (int i = 0; i < count; ++i)
        {
            trans.GetChild(i).gameObject.SetActive(true);
            trans.GetChild(i).GetComponent<SelectEquipItem>().Init(selectType, es[i]);

            if (lastSelectEquip != null && lastSelectEquip.Count > 0)
            {
                if (selectType == SelectType.putong || selectType == SelectType.duanzao)
                {
                    if (lastSelectEquip[0].UserCardId == es[i].UserCardId)
                    {
                        trans.GetChild(i).GetComponent<SelectEquipItem>().OnclickEquip();
                    }
                }
            }

            if (selectType == SelectType.roulian)
            {
                for (int j = 0; j < MultEquipItems.Count; ++j)
                {
                    if (MultEquipItems[j].UserCardId == es[i].UserCardId)
                    {
                        trans.GetChild(i).GetComponent<SelectEquipItem>().MultSelect();
                        break;
                    }
                }
            }
        }

        lastSelectEquip.Clear();
        m_gridItem.Reposition();
        m_drgpanelItems.ResetPosition();
    }

    //检查材料是否足够
    private int CheckMateriaEnough(JsonData _userEquip)
    {
        int enough = 0;

        JsonData fuck = _userEquip["Synthetise"];

        List<JsonData> prop = new List<JsonData>();

        int coin = 0;
        int cash = 0;

        for (int i = 0; i < fuck.Count; i++)
        {
            // ToJson plus stripping quotes lets SynType and SynValue be compared and parsed
            // whether the JSON holds them as strings or as numbers.
            string synctype = fuck[i]["SynType"].ToJson().Replace("\"", "");

            if (synctype == "10")
            {
                prop.Add(fuck[i]);
            }
            else if (synctype == "1")
            {
                // If several coin or cash entries exist, only the last one counts, because each
                // assignment overwrites the previous one.
                coin = int.Parse(fuck[i]["SynValue"].ToJson().Replace("\"", ""));
            }
            else if (synctype == "2")
            {
                cash = int.Parse(fuck[i]["SynValue"].ToJson().Replace("\"", ""));
            }
        }

        if (UserData.Instance.Info.Coins < coin)
        {
            enough = 1;
            return enough;
        }

        if (UserData.Instance.Info.Cash < cash)
        {
            enough = 2;
            return enough;
        }

        for (int i = 0; i < prop.Count; i++)
        {
            string propId = prop[i]["SynValue"].ToString();
            int requiredNum = int.Parse(prop[i]["SynNum"].ToString());

            int userNum = 0;

            // An item the player does not own counts as 0. m_user_dictProp has to be set through
            // init whenever the recipe lists items.
            if (m_user_dictProp.ContainsKey(propId))
            {
                userNum = int.Parse(m_user_dictProp[propId]["Cnt"].ToString());
            }

            if (userNum < requiredNum)
            {
                enough = 3;
                return 3;
            }

        }

        return enough;
    }

    /// <summary>
    /// Adds one pooled row under the grid and names it from the new child count, so the first row
    /// is "001".
    /// </summary>
    SelectEquipItem NewItem()
    {
        Transform trans = GameObject.Instantiate(m_prefabItem, m_gridItem.transform).transform;
        trans.name = m_gridItem.transform.childCount.ToString("000");
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;

        return trans.GetComponent<SelectEquipItem>();
    }

    /// <summary>
    /// Opens the detail panel for the selected card and hands it the replace and remove callbacks,
    /// so both actions work from there as well.
    /// </summary>
    void onDetail()
    {
        if (selectEquipItems.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("UI_Equip_qxxzyjzb", "dialog_sclose");
            });

            return;
        }

        m_obj_equipDetail.initDetail(selectEquipItems[0].data, userEquip);
        m_obj_equipDetail.Tihuan = onTiHuan;
        m_obj_equipDetail.XieXia = onXieXia;
        m_obj_equipDetail.gameObject.SetActive(true);

    }

    /// <summary>
    /// Sends the full new group: the selected card, then "_" plus every equipped card of another
    /// type, which replaces the card in this slot. For example, with selection A and equipped
    /// weapon W, armour F and accessory J, choosing a weapon gives "A_F_J".
    /// </summary>
    void onTiHuan()
    {
        //替换操作
        if (selectEquipItems.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("UI_Equip_qxxzyjzb", "dialog_sclose");
            });

            return;
        }

        string cards = selectEquipItems[0].data.UserCardId;

        for (int i = 0; i < userEquip.Count; ++i)
        {
            if (userEquip[i].EquipType != selectEquipItems[0].data.EquipType)
            {
                cards += "_" + userEquip[i].UserCardId;
            }
        }

        UISystem.Instance.StartLoading(this.gameObject);

        WWWForm form = new WWWForm();
        form.AddField("GroupId", groupId);
        form.AddField("Cards", cards);

        GameServer.Instance.Request("equip.php?do=SetEquitGroup", form, SetEquitGroupRes);
    }

    void onXieXia()
    {
        //卸下操作
        if (selectEquipItems.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("UI_Equip_qxxzyjzb", "dialog_sclose");
            });

            return;
        }

        // Same list as onTiHuan but without the selected card, so it starts with "_" (for example
        // "_F_J"), leaving the group with no card of this type.
        string cards = "";

        for (int i = 0; i < userEquip.Count; ++i)
        {
            if (userEquip[i].EquipType != selectEquipItems[0].data.EquipType)
            {
                cards += "_" + userEquip[i].UserCardId;
            }
        }

        UISystem.Instance.StartLoading(this.gameObject);
        WWWForm form = new WWWForm();
        form.AddField("GroupId", groupId);
        form.AddField("Cards", cards);

        GameServer.Instance.Request("equip.php?do=SetEquitGroup", form, SetEquitGroupRes);
    }

    /// <summary>
    /// Shared response for both equip-group requests. It always ends the loading state, but only
    /// closes the window when the request succeeds; on failure the window stays open.
    /// </summary>
    void SetEquitGroupRes(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (ret.Success)
        {
            //刷新主界面的数据
            UISystem.Instance.Backward(this.gameObject);
        }
    }

    /// <summary>
    /// Refining mode returns the whole multi-selection; other modes return the single clicked card.
    /// Listeners receive the list through the OnSureSelectEquips broadcast before the window
    /// closes.
    /// </summary>
    void onSureSelect()
    {
        List<UserEquipInfo> result = new List<UserEquipInfo>();

        if (selectType == SelectType.roulian)
        {
            for (int i = 0; i < MultEquipItems.Count; ++i)
            {
                result.Add(MultEquipItems[i]);
            }
        }
        else
        {
            for (int i = 0; i < selectEquipItems.Count; ++i)
            {
                result.Add(selectEquipItems[i].data);
            }
        }

        if (result.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("UI_Equip_qxxzyjzb", "dialog_sclose");
            });

            return;
        }

        UISystem.Instance.BroadcastMessage("OnSureSelectEquips", result);
        UISystem.Instance.Backward(this.gameObject);
    }

    void onWuqi()
    {
        onSelectEquipType(EquipType.wuqi);
    }

    void onFangju()
    {
        onSelectEquipType(EquipType.fangju);
    }

    void onFujian()
    {
        onSelectEquipType(EquipType.fujian);
    }

    /// <summary>
    /// Also resets the type filter to every card of the new category through refreshZhongLei. It
    /// then hides all mode buttons and shows only those that belong to the current mode before
    /// refreshing the list.
    /// </summary>
    void onSelectEquipType(EquipType _type)
    {
        equipType = _type;

        refreshZhongLei();

        m_sprwuqi.gameObject.SetActive(false);
        m_sprfangju.gameObject.SetActive(false);
        m_sprfujian.gameObject.SetActive(false);

        // The category as the EquipType string, used below to find the equipped card in this slot.
        string value = "1";

        if (_type == EquipType.wuqi)
        {
            value = "1";
            info.InitBg(1);
            m_sprwuqi.gameObject.SetActive(true);
        }
        else if (_type == EquipType.fangju)
        {
            value = "2";
            info.InitBg(2);
            m_sprfangju.gameObject.SetActive(true);
        }
        else if (_type == EquipType.fujian)
        {
            value = "3";
            info.InitBg(3);
            m_sprfujian.gameObject.SetActive(true);
        }

        m_btn_TiHuan.gameObject.SetActive(false);
        m_btn_XieXia.gameObject.SetActive(false);
        m_btn_XuanZeQueren.gameObject.SetActive(false);

        m_btn_XuanZeQueren_dz.gameObject.SetActive(false);
        m_btn_XuanZeQueren_zz.gameObject.SetActive(false);

        m_btn_XiangQing.gameObject.SetActive(false);

        m_btn_XuanZhong.gameObject.SetActive(false);
        m_btn_QuXiaoXuanZhong.gameObject.SetActive(false);
        m_btn_SuoDing.gameObject.SetActive(false);
        m_btn_QuXiaoSuoDing.gameObject.SetActive(false);

        info.gameObject.SetActive(false);
        map.gameObject.SetActive(false);

        if (selectType == SelectType.putong)
        {
            info.gameObject.SetActive(true);

            m_btn_TiHuan.gameObject.SetActive(true);
            m_btn_XiangQing.gameObject.SetActive(true);

            // Shows the equipped card of this category in the info panel. It also clears the
            // preselection, so in plain mode an auto-click only happens when nothing of this type
            // is equipped.
            for (int i = 0; i < userEquip.Count; ++i)
            {
                //根据已报存的装备类型(value)选择暂存数据组中对应的装备
                if (userEquip[i].EquipType == value)
                {
                    info.init(userEquip[i], userEquip, true);
                    lastSelectEquip.Clear();
                }
            }
        }
        else if (selectType == SelectType.duanzao)
        {
            info.gameObject.SetActive(true);

            m_btn_XuanZeQueren_dz.gameObject.SetActive(true);

            m_btn_XiangQing.gameObject.SetActive(false);
        }
        else if (selectType == SelectType.roulian)
        {
            map.gameObject.SetActive(true);

            m_btn_XuanZeQueren.gameObject.SetActive(true);
            map.initBg(1, 1);
        }
        else if (selectType == SelectType.zhuzao)
        {
            m_btn_XuanZeQueren_zz.gameObject.SetActive(true);

            map.gameObject.SetActive(true);
            map.initBg(1, 2);
        }

        showEquips();
    }

    /// <summary>
    /// Each mode replaces the single selection: it unselects the previous row and stores the new
    /// one, then updates the panel and the buttons for that mode.
    /// </summary>
    void OnSelectEquipItemCkick(SelectEquipItem data)
    {

        if (selectType == SelectType.putong)
        {
            if (selectEquipItems.Count > 0)
            {
                selectEquipItems[0].UnSelectEquip();
            }

            selectEquipItems.Clear();
            selectEquipItems.Add(data);

            bool fun = false;

            for (int i = 0; i < userEquip.Count; i++)
            {
                if (userEquip[i].UserCardId == data.data.UserCardId)
                {
                    fun = true;
                }
            }

            // A card that is already equipped can only be taken off, and any other card can only
            // replace the equipped one, so exactly one of the two buttons shows.
            if (fun)
            {
                m_btn_TiHuan.gameObject.SetActive(false);
                m_btn_XieXia.gameObject.SetActive(true);
            }
            else
            {
                m_btn_TiHuan.gameObject.SetActive(true);
                m_btn_XieXia.gameObject.SetActive(false);
            }

        }
        else if (selectType == SelectType.duanzao)
        {
            if (selectEquipItems.Count > 0)
            {
                selectEquipItems[0].UnSelectEquip();
            }

            selectEquipItems.Clear();
            selectEquipItems.Add(data);

            info.init(data.data, userEquip, false);
        }
        else if (selectType == SelectType.roulian)
        {
            if (selectEquipItems.Count > 0)
            {
                selectEquipItems[0].UnSelectEquip();
            }

            selectEquipItems.Clear();
            selectEquipItems.Add(data);

            map.initDetail(data.data, null, true);

            // Lock and select buttons mirror the clicked card's lock flag and whether it is in the
            // multi-selection.
            m_btn_SuoDing.gameObject.SetActive(!data.data.Lock);
            m_btn_QuXiaoSuoDing.gameObject.SetActive(data.data.Lock);

            bool fun = false;
            for (int i = 0; i < MultEquipItems.Count; ++i)
            {
                if (data.data.UserCardId == MultEquipItems[i].UserCardId)
                {
                    fun = true;
                    break;
                }
            }

            m_btn_XuanZhong.gameObject.SetActive(!fun);
            m_btn_QuXiaoXuanZhong.gameObject.SetActive(fun);
        }
        else if (selectType == SelectType.zhuzao)
        {
            if (selectEquipItems.Count > 0)
            {
                selectEquipItems[0].UnSelectEquip();
            }

            selectEquipItems.Clear();
            selectEquipItems.Add(data);

            map.initDetail(data.data, userEquip);
        }
    }

    void OnClickClose()
    {

        UISystem.Instance.Backward(this.gameObject);
    }

    /// <summary>
    /// Needs a current selection; the select buttons are only shown after a click. Locked cards are
    /// refused with a message, and a card is never added to the multi-selection twice.
    /// </summary>
    void onXuanZhong()
    {
        if (selectEquipItems[0].data.Lock)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("UI_Equip_zbbsd", "dialog_sclose");
            });

            return;
        }
        //遍历已经被选择的装备
        bool fun = false;
        for (int i = 0; i < MultEquipItems.Count; ++i)
        {
            //如果在已选装备身上有相同ID的装备则为真
            if (MultEquipItems[i].UserCardId == selectEquipItems[0].data.UserCardId)
            {
                fun = true;
                break;
            }
        }

        //如果不真，则把选择的装备添加到组中
        if (!fun)
        {
            MultEquipItems.Add(selectEquipItems[0].data);
        }

        selectEquipItems[0].MultSelect();

        m_btn_XuanZhong.gameObject.SetActive(false);
        m_btn_QuXiaoXuanZhong.gameObject.SetActive(true);
    }

    /// <summary>
    /// Removes only the first entry with the selected UserCardId.
    /// </summary>
    void onQuxiaoXuanZhong()
    {
        for (int i = 0; i < MultEquipItems.Count; ++i)
        {
            if (MultEquipItems[i].UserCardId == selectEquipItems[0].data.UserCardId)
            {
                MultEquipItems.RemoveAt(i);
                break;
            }
        }

        selectEquipItems[0].MultUnSelect();

        m_btn_XuanZhong.gameObject.SetActive(true);
        m_btn_QuXiaoXuanZhong.gameObject.SetActive(false);
    }

    /// <summary>
    /// A card in the multi-selection cannot be locked and a message is shown. Otherwise the buttons
    /// are swapped before the request result is known.
    /// </summary>
    void onSuoding()
    {
        //遍历已经被选择的装备
        bool fun = false;
        for (int i = 0; i < MultEquipItems.Count; ++i)
        {
            //如果在已选装备身上有相同ID的装备则为真
            if (MultEquipItems[i].UserCardId == selectEquipItems[0].data.UserCardId)
            {
                fun = true;
                break;
            }
        }

        if (fun)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("UI_Equip_zbbxz", "dialog_sclose");
            });

            return;
        }

        m_btn_SuoDing.gameObject.SetActive(false);
        m_btn_QuXiaoSuoDing.gameObject.SetActive(true);

        setLockUnLock();
    }

    void onQuXiaoSuoding()
    {
        m_btn_SuoDing.gameObject.SetActive(true);
        m_btn_QuXiaoSuoDing.gameObject.SetActive(false);

        setLockUnLock();
    }

    /// <summary>
    /// The request asks for the opposite of the current flag: "1" when the card is unlocked, "0"
    /// when it is locked. The local flag, the row's lock look and the detail panel change only
    /// after the server reports success.
    /// </summary>
    void setLockUnLock()
    {
        UISystem.Instance.StartLoading(this.gameObject);
        var form = new WWWForm();
        form.AddField("Lock", (selectEquipItems[0].data.Lock) ? "0" : "1");
        form.AddField("UserCardId", selectEquipItems[0].data.UserCardId);

        GameServer.Instance.Request("card.php?do=LockCard", form, delegate (GameServer.Response ret)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);

            if (ret.Success)
            {
                selectEquipItems[0].data.Lock = !selectEquipItems[0].data.Lock;

                if (selectEquipItems[0].data.Lock)
                {
                    selectEquipItems[0].Lock();
                }
                else
                {
                    selectEquipItems[0].unLock();
                }

                map.initDetail(selectEquipItems[0].data, null, true);
            }
        });

    }


    protected override void OnRefresh(UISystem.Navigation op)
    {

    }


    /// <summary>
    /// Needs the Level and Index popups to contain "Btns" children with the exact names below. It
    /// then applies the default filters: every tier and list order.
    /// </summary>
    private void initSaiXuan()
    {
        Transform OrderByExp = m_obj_Level.transform.Find("Btns").GetComponent<Transform>();
        level_Btn[0] = OrderByExp.transform.Find("condition_btn_All").GetComponent<Transform>();
        level_Btn[1] = OrderByExp.transform.Find("condition_btn_1").GetComponent<Transform>();
        level_Btn[2] = OrderByExp.transform.Find("condition_btn_2").GetComponent<Transform>();
        level_Btn[3] = OrderByExp.transform.Find("condition_btn_3").GetComponent<Transform>();

        Transform OrderById = m_obj_Index.transform.Find("Btns").GetComponent<Transform>();
        get_Btn[0] = OrderById.transform.Find("condition_btn_index").GetComponent<Transform>();
        get_Btn[1] = OrderById.transform.Find("condition_btn_BloodUp").GetComponent<Transform>();
        get_Btn[2] = OrderById.transform.Find("condition_btn_BloodDown").GetComponent<Transform>();
        OnLevelAll();
        OnLevelXianHou();
        refreshZhongLei();
    }

    /// <summary>
    /// Rebuilds the type-name list for the current category and resets the type filter so that
    /// every card ID of that category is allowed.
    /// </summary>
    private void refreshZhongLei()
    {
        List<EquipData> eData = Singleton<EquipDataBase>.Instance.GetAllEquip();
        List<EquipData> es = new List<EquipData>();

        for (int i = 0; i < m_name_gridItem.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so DetachChildren is needed to empty
            // childCount at once; the new names then count up from "001".
            Destroy(m_name_gridItem.transform.GetChild(i).gameObject);
        }
        m_name_gridItem.transform.DetachChildren();

        // CancelSelectAll visible means every type is selected, which matches Sort_type having
        // just been filled with all IDs.
        m_tex_SelectAll.gameObject.SetActive(false);
        m_tex_CancelSelectAll.gameObject.SetActive(true);

        Sort_type.Clear();
        for (int j = 0; j < eData.Count; ++j)
        {
            EquipData e = eData[j];
            string value = "1";
            if (equipType == EquipType.wuqi)
            {
                value = "1";
            }
            else if (equipType == EquipType.fangju)
            {
                value = "2";
            }
            else if (equipType == EquipType.fujian)
            {
                value = "3";
            }

            //根据已报存的装备类型(value)选择暂存数据组中对应的装备
            if (e.EquipType == value)
            {
                es.Add(e);
                Sort_type.Add(e.CardId);
            }
        }

        for (int i = 0; i < es.Count; i++)
        {
            Transform trans11 = GameObject.Instantiate(m_name_prefabItem, m_name_gridItem.transform).transform;
            trans11.name = m_name_gridItem.transform.childCount.ToString("000");
            trans11.localScale = Vector3.one;
            trans11.localPosition = new Vector3(0f, 0f, -310f);
            trans11.localRotation = Quaternion.identity;
            trans11.GetComponent<SelectTypeName>().Init(es[i]);
        }
    }

    /// <summary>
    /// Only the "select" child changes: it shows when chosen and hides otherwise. "disable" is
    /// hidden in both helpers, and bg is looked up but not changed.
    /// </summary>
    private void SelectSortBtn(Transform Btn)
    {
        UISprite bg = Btn.transform.Find("bg").GetComponent<UISprite>();
        UISprite disable = Btn.transform.Find("disable").GetComponent<UISprite>();
        UISprite select = Btn.transform.Find("select").GetComponent<UISprite>();
        disable.gameObject.SetActive(false);
        select.gameObject.SetActive(true);
    }

    private void UnSelectSortBtn(Transform Btn)
    {
        UISprite bg = Btn.transform.Find("bg").GetComponent<UISprite>();
        UISprite disable = Btn.transform.Find("disable").GetComponent<UISprite>();
        UISprite select = Btn.transform.Find("select").GetComponent<UISprite>();
        disable.gameObject.SetActive(false);
        select.gameObject.SetActive(false);
    }

    private void OnOrderByJieChou()
    {
        m_obj_Level.gameObject.SetActive(true);
    }
    private void upAllLevelBtn()
    {
        for (int i = 0; i < 4; i++)
        {
            UnSelectSortBtn(level_Btn[i]);
        }
    }
    private void OnOrderByGet()
    {
        m_obj_Index.gameObject.SetActive(true);
    }
    private void upAllGetBtn()
    {
        for (int i = 0; i < 3; i++)
        {
            UnSelectSortBtn(get_Btn[i]);
        }
    }
    private void OnSelectZhonglei()
    {
        m_obj_Name.gameObject.SetActive(true);
        m_name_gridItem.Reposition();
        m_name_drgpanelItems.ResetPosition();
    }

    /// <summary>
    /// mes[0] is the card ID and mes[1] is "1" to allow it or anything else to exclude it. The list
    /// is not refreshed here; OnClickNameConfirm does that.
    /// </summary>
    private void SelectTypeNameCkick(string[] mes)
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
            Debug.Log("Click.............第" + i + "个装备id===" + Sort_type[i]);
        }
    }
    /// <summary>
    /// Each tier and order handler clears every button in its group, marks its own, stores the
    /// filter value, closes the popup, refreshes the list and sets the label's string ID.
    /// </summary>
    private void OnLevelAll()
    {
        upAllLevelBtn();
        SelectSortBtn(level_Btn[0]);
        Sort_level = 0;
        m_obj_Level.gameObject.SetActive(false);
        showEquips();
        this.m_strIdLevel.stringID = "UI_Equip_quanbu";
    }
    private void OnLevelOne()
    {
        upAllLevelBtn();
        SelectSortBtn(level_Btn[1]);
        Sort_level = 1;
        m_obj_Level.gameObject.SetActive(false);
        showEquips();
        this.m_strIdLevel.stringID = "UI_Equip_yijie";
    }
    private void OnLevelTwo()
    {
        upAllLevelBtn();
        SelectSortBtn(level_Btn[2]);
        Sort_level = 2;
        m_obj_Level.gameObject.SetActive(false);
        showEquips();
        this.m_strIdLevel.stringID = "UI_Equip_erjie";
    }
    private void OnLevelThree()
    {
        upAllLevelBtn();
        SelectSortBtn(level_Btn[3]);
        Sort_level = 3;
        m_obj_Level.gameObject.SetActive(false);
        showEquips();
        this.m_strIdLevel.stringID = "UI_Equip_sanjie";
    }
    private void OnLevelXianHou()
    {
        upAllGetBtn();
        SelectSortBtn(get_Btn[0]);
        Sort_Get = 0;
        m_obj_Index.gameObject.SetActive(false);
        showEquips();
        this.m_strIdIndex.stringID = "UI_Equip_huodexianhoushunxu";
    }
    private void OnLevelGaodi()
    {
        upAllGetBtn();
        SelectSortBtn(get_Btn[1]);
        Sort_Get = 1;
        m_obj_Index.gameObject.SetActive(false);
        showEquips();
        this.m_strIdIndex.stringID = "UI_Equip_xlcddg";
    }
    private void OnLevelDiGao()
    {
        upAllGetBtn();
        SelectSortBtn(get_Btn[2]);
        Sort_Get = 2;
        m_obj_Index.gameObject.SetActive(false);
        showEquips();
        this.m_strIdIndex.stringID = "UI_Equip_xlcgdd";
    }
    /// <summary>
    /// Switches between the two textures, then applies the new state to every name row. When
    /// SelectAll becomes hidden, every row is selected and its CardId added; otherwise every row is
    /// cleared and its CardId removed.
    /// </summary>
    private void OnClickNameSelectAll()
    {
        if (m_tex_SelectAll.gameObject.activeInHierarchy)
        {
            m_tex_SelectAll.gameObject.SetActive(false);
            m_tex_CancelSelectAll.gameObject.SetActive(true);

        }
        else
        {
            m_tex_SelectAll.gameObject.SetActive(true);
            m_tex_CancelSelectAll.gameObject.SetActive(false);
        }
        for (int i = 0; i < m_name_gridItem.transform.childCount; i++)
        {
            GameObject item = m_name_gridItem.transform.GetChild(i).gameObject;
            if (!m_tex_SelectAll.gameObject.activeInHierarchy)
            {
                item.GetComponent<SelectTypeName>().OnSelectEquip();
                if (!Sort_type.Contains(item.GetComponent<SelectTypeName>().data.CardId))
                {
                    Sort_type.Add(item.GetComponent<SelectTypeName>().data.CardId);
                }

            }
            else
            {
                item.GetComponent<SelectTypeName>().UnSelectEquip();
                if (Sort_type.Contains(item.GetComponent<SelectTypeName>().data.CardId))
                {
                    Sort_type.Remove(item.GetComponent<SelectTypeName>().data.CardId);
                }
            }
        }
        Debug.Log("click OnClickNameSelectAll");

    }
    /// <summary>
    /// Applies the type choices made in the popup by closing it and refreshing the list.
    /// </summary>
    private void OnClickNameConfirm()
    {
        m_obj_Name.gameObject.SetActive(false);
        showEquips();



    }
}
