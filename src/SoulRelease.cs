/*
 * Runs a card-strengthening panel with two modes, soul sworn and grace from god, and isSoulSworn
 * chooses between them. init asks the server for both configs and builds four empty material slots
 * for each mode. After a card is picked, Refresh rebuilds that mode's preview and asks the server
 * for costs, materials and either relation cards or camps. OnClearON or OnClearGodON checks the
 * input, then washCard and sureWash send the upgrade request, and a successful reply opens the
 * rune window. Once OnEnchantOver has set its flag, the next Refresh opens the result window
 * instead of rebuilding the preview.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDefine;
using LitJson;

public class SoulRelease : MonoBehaviour {

    public GameObject m_pobjSoulSworn_btn;
    public GameObject m_pobjGracefromGod_btn;
    public GameObject m_pobjSoulSworn;
    public GameObject m_pobjGraceFromGod;
    public UILabel m_labelUserGold;
    public UILabel m_labelUserGen;
    public GameObject m_preObjCard;
    public GameObject m_preObjCamp;
    public UIGrid m_cardItem;
    public UIGrid m_campItem;
    public GameObject m_preObjMaterials;
    public UIGrid m_materialItem;
    public UIGrid m_GmaterialItem;
    public UILabel m_labelGold;
    public UILabel m_labelDiamond;
    public UILabel m_labelGraceGodGold;
    public UILabel m_labelGraceGodDiamond;

    /// <summary>
    /// True selects soul-sworn mode. OnGoUP and OnGoDown flip it, washCardCampRes clears it, and
    /// Refresh, washCard, sureWash and OnButtonPreview branch on it.
    /// </summary>
    bool isSoulSworn = true;

    /// <summary>
    /// Looks only at the soul-sworn selection. OnButtonPreview pairs it with isSoulSworn, so a
    /// camp-mode pick never counts here.
    /// </summary>
    public bool hasTarget
    {
        get { return m_SelectElementData.m_strIDs.Count > 0; }
    }

    CardObject m_targetCard = null;
    List<EnhanceMaterial> m_listMaterials = null;
    bool isClear;

    //强化的素材
    SelectElementData m_SelectElementData = new SelectElementData();
    SelectElementData m_SelectGodElementData = new SelectElementData();
    /// <summary>
    /// Preview clones for each mode. The Show methods destroy and recreate them on every call, so
    /// each mode has at most one.
    /// </summary>
    GameObject m_pobjElement = null;
    GameObject m_pobjGodElement = null;
    public GameObject m_objCardElement = null;
    public Transform m_pobjParent = null;
    public Transform m_pobjGodParent = null;

    GraceFromGodItem m_graceFromGodItem;
    /// <summary>
    /// Whole reply of the last GetUserCardSoulFetters request. showWashResult reads the attack and
    /// HP figures from it, so a preview needs that reply to have arrived first.
    /// </summary>
    JsonData CardSworn;
    JsonData CardGodGrace;
    /// <summary>
    /// Shared by both modes and overwritten by every Show and OnClear lookup. OnClearGodON reads
    /// GodGraceCamp from it right after its own lookup.
    /// </summary>
    UserCardInfo usercardInfo;
    /// <summary>
    /// Stays null until OnSelectTab runs. OnClearGodON parses it as an int and sureWash posts it as
    /// the Camp field.
    /// </summary>
    string selectCamp;//选择的阵营
    string oldCampName;//旧阵营
    string selectCampName;//选择的阵营名字

    /// <summary>
    /// Set by showCampResult and cleared by OnGetUserCards on a successful reply, so only the card
    /// refresh that follows a camp change opens the result window.
    /// </summary>
    bool isUserCardUpdate = false;
    /// <summary>
    /// Set by OnEnchantOver; the next Refresh clears it and shows a result instead of the preview.
    /// </summary>
    bool isEnchantOver;
    public void init()
    {
        // Both requests go out at once and don't wait for each other. OnSoulRelease puts the
        // returned Coins and Cash into the user gold and diamond labels.
        GameServer.Instance.Request("SoulFetters.php?do=GetSoulFettersCfg", null, OnSoulRelease);
        GameServer.Instance.Request("GodGrace.php?do=GetGodGraceCfg", null, OnGraceFromGod);
        //这里初始化素材格子，根据表初始化成  灰色及状态，
        for (int i = 0; i < 4; i++)
        {
            // Four placeholder slots for each grid. Later code finds them with GetChild(0..3), so
            // they have to remain the first four children of m_materialItem and m_GmaterialItem.
            GameObject newCard = GameObject.Instantiate(m_preObjMaterials);
            newCard.transform.parent = m_materialItem.transform;
            newCard.transform.localScale = Vector3.one;
            newCard.transform.localPosition = new Vector3(0f, 0f, 0f);
            newCard.name = i.ToString();
            EnhanceMaterial enhanceMaterial = newCard.GetComponent<EnhanceMaterial>();
            // ("0", "0", "0", true) is the empty-slot state. The same call resets slots when no
            // target is chosen or the server sends fewer than four props.
            enhanceMaterial.Init("0", "0", "0", true);
        }
        for (int i = 0; i < 4; i++)
        {
            GameObject newCard = GameObject.Instantiate(m_preObjMaterials);
            newCard.transform.parent = m_GmaterialItem.transform;
            newCard.transform.localScale = Vector3.one;
            newCard.transform.localPosition = new Vector3(0f, 0f, 0f);
            newCard.name = i.ToString();
            EnhanceMaterial enhanceMaterial = newCard.GetComponent<EnhanceMaterial>();
            enhanceMaterial.Init("0", "0", "0", true);
        }
        //重排各种格子
        m_materialItem.Reposition();
        m_GmaterialItem.Reposition();


    }
    //获取魂缚强化所需钻石和金币数量
    void OnSoulRelease(GameServer.Response ret)
    {
        //金币数量
        m_labelUserGold.text = ret.Data["Coins"].ToString();
        //钻石数量
        m_labelUserGen.text = ret.Data["Cash"].ToString();
    }

    //获取神赐阵营类别
    void OnGraceFromGod(GameServer.Response ret)
    {
    }

    //点击清除按钮
    public void CleanView()
    {
        // Clearing both picks makes whichever Show method Refresh runs take its empty branch: zero
        // costs, reset slots, hidden grid.
        m_SelectElementData.m_strIDs.Clear();
        m_SelectGodElementData.m_strIDs.Clear();
        Refresh();
    }
    public void Refresh()
    {
        // The flag is cleared before the result window opens, so the Refresh after that rebuilds
        // the preview as usual. While the flag is set, no preview or server request happens.
        if (isEnchantOver)
        {
            isEnchantOver = false;
            if(isSoulSworn)
                showWashResult();
            else
                showCampResult();
            return;
        }

        if(isSoulSworn)
        {
            ShowSelectCard();
        }
        else
        {
            ShowSelectGodCard();
        }
    }

    void ShowSelectCard()
    {
        // bEnhance stays true only if there is a pick and its card info was found.
        bool bEnhance = true;
        //show current card element
        if (m_pobjElement != null)
        {
            // The old preview is destroyed even when nothing is picked, so clearing the selection
            // also removes the shown card.
            Object.Destroy(m_pobjElement);
            m_pobjElement = null;
        }
        if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
        {
            bEnhance = false;
        }
        // The lookup tries Cards first and uses CardGroup only when Cards is null.
        if (UserData.Instance.Cards != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }
        else if (UserData.Instance.CardGroup != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }
        if (usercardInfo == null)
        {
            bEnhance = false;
        }
        // Without a target the panel zeroes the costs, resets all four slots and hides the
        // relation-card grid, then returns before any server request.
        if(!bEnhance)
        {
            m_labelGold.text = "0";
            m_labelDiamond.text = "0";
            for (int i = 0; i < 4; i++)
            {             
                EnhanceMaterial enhanceMaterial = m_materialItem.transform.GetChild(i).GetComponent<EnhanceMaterial>();
                enhanceMaterial.Init("0", "0", "0", true);              
            }
            m_materialItem.Reposition();
            m_cardItem.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_cardItem.gameObject.SetActive(true);
        }
        // The clone sits at z -100 under m_pobjParent. Its BoxCollider is disabled, so it gets no
        // NGUI clicks.
        GameObject goClone = GameObject.Instantiate(m_objCardElement);
        m_pobjElement = goClone;
        goClone.transform.parent = m_pobjParent;
        goClone.name = "CardElement_" + m_SelectElementData.m_strIDs[0];
        goClone.transform.localPosition = new Vector3(0f, 0f, -100f);
        goClone.transform.localScale = new Vector3(1f, 1f, 1f);
        m_pobjElement.GetComponent<BoxCollider>().enabled = false;
        goClone.GetComponent<UICardElement>().setCard(usercardInfo.UserCardId, usercardInfo.Level, false, false, "");

        WWWForm wwForm = new WWWForm();
        wwForm.AddField("userCardId", m_SelectElementData.m_strIDs[0].ToString());//卡牌ID

        // onSoulSwornResd handles the reply and fills the costs, relation cards and material
        // slots.
        GameServer.Instance.Request("SoulFetters.php?do=GetUserCardSoulFetters", wwForm, onSoulSwornResd);
    }

    void ShowSelectGodCard()
    {
        // Same steps as ShowSelectCard, but with the camp-mode pick, preview, parent and grid, and
        // the GodGrace endpoint.
        bool bEnhance = true;
        //show current card element
        if (m_pobjGodElement != null)
        {
            Object.Destroy(m_pobjGodElement);
            m_pobjGodElement = null;
        }
        if (m_SelectGodElementData == null || m_SelectGodElementData.m_strIDs.Count == 0)
        {
            bEnhance = false;
        }
        if (UserData.Instance.Cards != null && m_SelectGodElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectGodElementData.m_strIDs[0]);
        }
        else if (UserData.Instance.CardGroup != null && m_SelectGodElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectGodElementData.m_strIDs[0]);
        }
        if (usercardInfo == null)
        {
            bEnhance = false;
        }
        if (!bEnhance)
        {
            m_labelGraceGodGold.text = "0";
            m_labelGraceGodDiamond.text = "0";
            for (int i = 0; i < 4; i++)
            {
                EnhanceMaterial enhanceMaterial = m_GmaterialItem.transform.GetChild(i).GetComponent<EnhanceMaterial>();
                enhanceMaterial.Init("0", "0", "0", true);
            }
            m_GmaterialItem.Reposition();
            m_campItem.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_campItem.gameObject.SetActive(true);
        }
        GameObject goClone = GameObject.Instantiate(m_objCardElement);
        m_pobjGodElement = goClone;
        goClone.transform.parent = m_pobjGodParent;
        goClone.name = "CardGodElement_" + m_SelectGodElementData.m_strIDs[0];
        goClone.transform.localPosition = new Vector3(0f, 0f, -100f);
        goClone.transform.localScale = new Vector3(1f, 1f, 1f);
        m_pobjGodElement.GetComponent<BoxCollider>().enabled = false;
        goClone.GetComponent<UICardElement>().setCard(usercardInfo.UserCardId, usercardInfo.Level, false, false, "");

        WWWForm wwForm = new WWWForm();
        wwForm.AddField("userCardId", m_SelectGodElementData.m_strIDs[0].ToString());//卡牌ID

        GameServer.Instance.Request("GodGrace.php?do=GetUserCardGodGrace", wwForm, onGraceFromGodResd);
    }

    void onSoulSwornResd(GameServer.Response ret) {
        // The reply is stored before Success is checked, so CardSworn is replaced even when the
        // request fails.
        CardSworn = ret.Data;
        if (ret.Success)
        {
            m_labelGold.text = ret.Data["AtkHpInfo"]["Coins"].ToString();
            m_labelDiamond.text = ret.Data["AtkHpInfo"]["Cash"].ToString();
            JsonData propsData = ret.Data["AtkHpInfo"]["Props"];
            JsonData relationCards = ret.Data["AtkHpInfo"]["RelationCards"];
            //先清除所有的子物体
            Transform tempArray = m_cardItem.transform;
            // Destroy only takes effect at the end of the frame. Unparenting first makes
            // childCount drop at once, so the loop ends and GetChild(i) below reaches only the new
            // cards.
            while (tempArray.transform.childCount > 0) {
                Transform cardObject = tempArray.transform.GetChild(0);
                cardObject.parent=null;
                    
                Object.Destroy(cardObject.gameObject);
            }
            for(int i = 0;i<relationCards.Count;i++)
            {
                GameObject newCard = GameObject.Instantiate(m_preObjCard);
                newCard.transform.parent = m_cardItem.transform;
                newCard.transform.localScale = Vector3.one;
                newCard.transform.localPosition = new Vector3(0f, 0f, 0f);
                newCard.name = i.ToString();
                // Each entry is an id and a level joined by '_'. For example "1001_5" gives id
                // "1001" and level "5". An entry without '_' makes index 1 throw.
                string[] relationCardInfo = relationCards[i].ToString().Split('_');//cardid里面包含等级。需要拆分成两部分
                string cardLevel = relationCardInfo[1];
                CardData cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(relationCardInfo[0]);
                m_cardItem.transform.GetChild(i).GetComponent<CardElement>().HaveCard(cardLevel);
                m_cardItem.transform.GetChild(i).GetComponent<CardElement>().Active(cardInfo);
            }
            // Fills the four slots from Props in order. With two props, slots 0 and 1 are filled
            // and slots 2 and 3 are reset. Props after the fourth are not shown.
            for (int i = 0; i < 4; i++)
            {
                if (propsData.Count > i)
                {
                    EnhanceMaterial enhanceMaterial = m_materialItem.transform.GetChild(i).GetComponent<EnhanceMaterial>();
                    // ToJson keeps JSON string quotes, so Replace strips them from the counts:
                    // "\"3\"" becomes "3". PropId is passed as ToJson returns it.
                    enhanceMaterial.Init(propsData[i]["PropId"].ToJson(), propsData[i]["HaveNum"].ToJson().Replace("\"", ""), propsData[i]["NeedNum"].ToJson().Replace("\"", ""), true);
                }
                else
                {
                    EnhanceMaterial enhanceMaterial = m_materialItem.transform.GetChild(i).GetComponent<EnhanceMaterial>();
                    enhanceMaterial.Init("0", "0", "0", true);
                }
            }
            m_materialItem.Reposition();
            m_cardItem.Reposition();
        }else
        {
            // On failure OnLoadOK is called for this panel, and the labels and grids keep their
            // previous contents.
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }
    void onGraceFromGodResd(GameServer.Response ret)
    {
        CardGodGrace = ret.Data;
        Debug.LogWarning(" ret.Data"+ret.Data);
        if (ret.Success)
        {
            Debug.LogWarning("ret.Succes");
            m_labelGraceGodGold.text = ret.Data["cardGraceInfo"]["Coins"].ToString();
            m_labelGraceGodDiamond.text = ret.Data["cardGraceInfo"]["Cash"].ToString();
            JsonData propsData = ret.Data["cardGraceInfo"]["Props"];//素材属性
            // Each Camps entry is passed on as a camp id string.
            JsonData relationCards = ret.Data["cardGraceInfo"]["Camps"];//阵营属性
            //先清除所有的子物体
            Transform tempArray = m_campItem.transform;
            // Old camp items are detached before Destroy for the same reason as in
            // onSoulSwornResd, so GetChild(i) reaches only the new items.
            while (tempArray.transform.childCount > 0)
            {
                Transform cardObject = tempArray.transform.GetChild(0);
                cardObject.parent = null;

                Object.Destroy(cardObject.gameObject);
            }
            for (int i = 0; i < relationCards.Count; i++)
            {
                GameObject newCard = GameObject.Instantiate(m_preObjCamp);
                newCard.transform.parent = m_campItem.transform;
                newCard.transform.localScale = Vector3.one;
                newCard.transform.localPosition = new Vector3(0f, 0f, 0f);
                newCard.name = i.ToString();
                string relationCardInfo = relationCards[i].ToString();//阵营id
                
                // Each item gets OnSelectTab as its callback and its index as its name. Only the
                // first item gets true as the last argument.
                m_campItem.transform.GetChild(i).GetComponent<GraceFromGodItem>().Init(relationCardInfo,OnSelectTab, i.ToString(),i==0);
            }
            for (int i = 0; i < 4; i++)
            {
                if (propsData.Count > i)
                {
                    EnhanceMaterial enhanceMaterial = m_GmaterialItem.transform.GetChild(i).GetComponent<EnhanceMaterial>();
                    enhanceMaterial.Init(propsData[i]["PropId"].ToJson(), propsData[i]["HaveNum"].ToJson().Replace("\"", ""), propsData[i]["NeedNum"].ToJson().Replace("\"", ""), true);
                }
                else
                {
                    EnhanceMaterial enhanceMaterial = m_GmaterialItem.transform.GetChild(i).GetComponent<EnhanceMaterial>();
                    enhanceMaterial.Init("0", "0", "0", true);
                }
            }
            m_materialItem.Reposition();
            m_campItem.Reposition();
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }
    /// <summary>
    /// Keeps a single camp item selected. It unselects the previous item, records the new item's id
    /// and Campname, which OnClearGodON, washCard and the result window use, then marks the new
    /// item selected.
    /// </summary>
    public void OnSelectTab(GraceFromGodItem Camp)
    {
        if (m_graceFromGodItem)
        {
            // Names are the indices set in onGraceFromGodResd. Clicking item "2" again while it is
            // selected does nothing, but item "0" always goes through the unselect and reselect
            // path.
            if (m_graceFromGodItem.name == Camp.name && Camp.name != "0")
            {
                return;
            }
            m_graceFromGodItem.OnSelectTab(false);
            Debug.Log("OnSelectTab按钮" + Camp.Type + "阵营" + Camp.id + "收到OnSelect====未选中");
        }
        selectCamp = Camp.id;
        selectCampName = Camp.Campname;
        m_graceFromGodItem = Camp;
        m_graceFromGodItem.OnSelectTab(true);
        Debug.Log("OnSelectTab按钮" + m_graceFromGodItem.Type + "收到OnSelect====选中");
    }


    void OnClickRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/SoulSwornRule", (layer) =>
        {

        });
    }


    //显示魂缚洗炼结果，也就是属性
    void showWashResult()
    {
        // Looks the card up in Cards only. The figures come from CardSworn, the last soul-sworn
        // reply, and int.Parse throws if any of them isn't integer text.
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", (layer) =>
        {
            StrengthenResult strengthenResult = layer.GetComponent<StrengthenResult>();
            int addAtk = int.Parse(CardSworn["AtkHpInfo"]["AddAtk"].ToString());
            int addHp = int.Parse(CardSworn["AtkHpInfo"]["AddHp"].ToString());
            int AtkOld= int.Parse(CardSworn["Attack"].ToString());
            int HpOld= int.Parse(CardSworn["HP"].ToString());

            // The new values are the old ones plus the increments: Attack 100 with AddAtk 20 gives
            // 120.
            strengthenResult.SoulSwornCard(userCardInfo.UserCardId, addAtk, addHp, AtkOld, HpOld);
        });
    }

    //显示神赐阵营结果，也就是阵营
    void showCampResult()
    {
        Debug.LogWarning("selectCampName" + selectCampName);
        // Asks for a fresh card group and card list, then sets the flag. The result window opens
        // later, from OnGetUserCards.
        UserData.Instance.RequestUserCardGroup();
        UserData.Instance.RequestUserCards();
        isUserCardUpdate = true;
    }


    void OnGetUserCards(GameServer.Response ret)
    {
        // Skips replies that don't follow a camp change. A failed reply leaves the flag set, so a
        // later successful one still opens the window.
        if (!isUserCardUpdate)
            return;

        if (!ret.Success)
            return;
        isUserCardUpdate = false;
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectGodElementData.m_strIDs[0]);
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", (layer) =>
        {
            StrengthenResult strengthenResult = layer.GetComponent<StrengthenResult>();
            // oldCampName was recorded in OnClearGodON before the upgrade request, so the window
            // shows the camp before and after the change.
            strengthenResult.CardCamp(userCardInfo.UserCardId, oldCampName, selectCampName);          
        });
    }

    /// <summary>
    /// Switches to camp mode: shows the button back to soul sworn and the camp panel. OnGoDown does
    /// the reverse. Neither calls Refresh.
    /// </summary>
    void OnGoUP()
    {
        //进入神赐阵营
        isSoulSworn = false;
        m_pobjSoulSworn_btn.gameObject.SetActive(true);
        m_pobjGracefromGod_btn.gameObject.SetActive(false);
        m_pobjSoulSworn.SetActive(false);
        m_pobjGraceFromGod.SetActive(true);
    }
    void OnGoDown()
    {
        //进入魂缚界面
        isSoulSworn = true;
        m_pobjSoulSworn_btn.gameObject.SetActive(false);
        m_pobjGracefromGod_btn.gameObject.SetActive(true);
        m_pobjSoulSworn.SetActive(true);
        m_pobjGraceFromGod.SetActive(false);
        
    }
    bool OnCanSelect(string userID, bool bCheckbox)
    {
        // Every card may be selected; only OnCanShow and OnCampShow filter.
        return true;
    }

    bool OnCanShow(string userID, bool bCheckbox)
    {
        // bCheckbox chooses the CardGroup or the Cards lookup. A card is listed only if its data
        // exists, its level is at least 15 and SoulMark is 1. A level 14 card is hidden.
        var info = bCheckbox ? UserData.Instance.CardGroup.GetUserCardInfo(userID) : UserData.Instance.Cards.GetUserCardInfo(userID);
        if (info == null)
        {
            return false;
        }
        var data = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
        if (info == null || data == null)
        {
            return false;
        }
        if (info.Level < 15)
        {
            return false;
        }
        if (info.SoulMark != 1)
        {
            return false;
        }
        return true;
    }
    bool OnCampShow(string userID, bool bCheckbox)
    {
        // Same filter as OnCanShow, except the camp list needs SoulMark 2.
        var info = bCheckbox ? UserData.Instance.CardGroup.GetUserCardInfo(userID) : UserData.Instance.Cards.GetUserCardInfo(userID);
        if (info == null)
        {
            return false;
        }
        var data = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
        if (info == null || data == null)
        {
            return false;
        }
        if (info.Level < 15)
        {
            return false;
        }
        if (info.SoulMark != 2)
        {
            return false;
        }
        return true;
    }
    void onSelectCard()
    {
        //comefrom选择卡牌
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", (layer) =>
        {
            SelectBase select = layer.GetComponent<SelectBase>();

            // The callbacks are set on the panel's own selection object, and that object is passed
            // to SelectBase. Refresh later reads m_strIDs[0] from the same object. The confirm
            // callback only logs the count.
            m_SelectElementData.m_IsCanSelectCallback = OnCanSelect;
            m_SelectElementData.m_IsCanShowCallback = OnCanShow;
            select.Init(
                m_SelectElementData,
                false,
                true,
                SelectBase.InterfaceType.eCard,
                (SelectElementData data) =>
                {
                    //sure
                    DebugLog.Log(data.m_strIDs.Count);
                },
                -1,
                "");
        });


    }
    void onSelectCamp()
    {
        //comefrom选择卡牌
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", (layer) =>
        {
            SelectBase select = layer.GetComponent<SelectBase>();

            // Camp mode uses its own selection object and the SoulMark 2 filter, so the two picks
            // don't mix.
            m_SelectGodElementData.m_IsCanSelectCallback = OnCanSelect;
            m_SelectGodElementData.m_IsCanShowCallback = OnCampShow;
            select.Init(
                m_SelectGodElementData,
                false,
                true,
                SelectBase.InterfaceType.eCard,
                (SelectElementData data) =>
                {
                    //sure
                    DebugLog.Log(data.m_strIDs.Count);
                },
                -1,
                "");
        });


    }
    void OnButtonPreview()
    {
        // Works only in soul-sworn mode with a pick, since it shows the soul-sworn result window.
        if (hasTarget && isSoulSworn)
            showWashResult();
    }

    /// <summary>
    /// Repeats the target lookup from ShowSelectCard. If nothing is found it shows a message box
    /// and sends nothing.
    /// </summary>
    void OnClearON()
    {
        bool bEnhance = true;
        //show current card element
        if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
        {
            bEnhance = false;
        }
        if (UserData.Instance.Cards != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }
        else if (UserData.Instance.CardGroup != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }
        if (usercardInfo == null)
        {
            bEnhance = false;
        }

        if (!bEnhance)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                alphaBox.Init("没有强化目标", "dialog_sclose");
            });
            return;
        }
        washCard();
        return;
    }
    void OnClearGodON()
    {
        bool bEnhance = true;
        //show current card element
        if (m_SelectGodElementData == null || m_SelectGodElementData.m_strIDs.Count == 0)
        {
            bEnhance = false;
        }
        if (UserData.Instance.Cards != null && m_SelectGodElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectGodElementData.m_strIDs[0]);
        }
        else if (UserData.Instance.CardGroup != null && m_SelectGodElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectGodElementData.m_strIDs[0]);
        }
        if (usercardInfo == null)
        {
            bEnhance = false;
        }

        if (!bEnhance)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                alphaBox.Init("没有强化目标", "dialog_sclose");
            });
            return;
        }
        // Besides a target, camp mode needs a chosen camp that differs from the card's current
        // GodGraceCamp. If the card is in camp 2 and "2" is chosen, the repeat message is shown
        // with the camp name.
        if (selectCamp == null)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                alphaBox.Init("GracefromGod_NotSelectCamp", "dialog_sclose");
            });
            return;
        }
        if (int.Parse(selectCamp) == usercardInfo.GodGraceCamp)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                alphaBox.Init("GracefromGod_CampRepetition", "dialog_sclose");
                alphaBox.setFormatInfo(new string[] { selectCampName });
            });
            return;
        }
        // The old camp name is read before the upgrade request, so the result window can show it
        // after the card data has changed.
        oldCampName = UserData.Instance.FindForID(usercardInfo.GodGraceCamp.ToString()).Name;
        washCard();
        return;
    }

    void washCard()
    {
        // Soul-sworn upgrades go straight to sureWash. Camp changes first ask for confirmation
        // with the chosen camp's name, and only a result of 1 goes ahead.
        if(isSoulSworn)
        {
            sureWash(1);
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (layer) =>
            {
                AgreeCancelBox agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
                agreeCancelBox.Init("GracefromGod_SecondConfirmation");
                //二次确定
                string[] strs = new string[1];
                strs[0] = selectCampName;
                Debug.LogWarning("selectCampName" + selectCampName);
                agreeCancelBox.Format(strs);
                agreeCancelBox.SetCallback((int res) =>
                {
                    if (res == 1)
                    {
                        sureWash(1);
                    }

                });
            });
        }
        
    }
    void sureWash(int ret)
    {
        // Only 1 sends a request. The form always has userCardId, and in camp mode it also has the
        // chosen Camp.
        if (ret == 1)
        {
            //确定
            if (isSoulSworn)
            {
                WWWForm wwForm = new WWWForm();
                Debug.LogWarning("cardid" + m_SelectElementData.m_strIDs[0].ToString());
                wwForm.AddField("userCardId", m_SelectElementData.m_strIDs[0].ToString());//卡牌ID

                GameServer.Instance.Request("SoulFetters.php?do=UpgradeCardSoulFetters", wwForm, washCardRes);
            }
            else
            {
                WWWForm wwForm = new WWWForm();
                Debug.LogWarning("cardid" + m_SelectGodElementData.m_strIDs[0].ToString());
                Debug.LogWarning("campid" + selectCamp);
                wwForm.AddField("userCardId", m_SelectGodElementData.m_strIDs[0].ToString());//卡牌ID
                wwForm.AddField("Camp", selectCamp);
                GameServer.Instance.Request("GodGrace.php?do=UpgradeCardGodGrace", wwForm, washCardCampRes);
            }
           
        }
      
    }
    void washCardCampRes(GameServer.Response ret)
    {
        if (!ret.Success)
            return;

        // Opens the rune window on success with the card looked up in Cards, then puts the panel
        // in camp mode.
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectGodElementData.m_strIDs[0]);
        UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", (layer) =>
        {
            (layer as CardRuneBornWindow).InitEnchant(userCardInfo);
        });
        isSoulSworn = false;
    }
    void washCardRes(GameServer.Response ret)
    {
        // The card refresh and OnLoadOK run before Success is checked, so they happen on failure
        // too. Only a successful reply opens the rune window.
        UserData.Instance.RequestUserCards();
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
            return;
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", (layer) =>
        {
            (layer as CardRuneBornWindow).InitEnchant(userCardInfo);
        });
    }



    public void OnEnchantOver()
    {
        // Only sets the flag; the result shows on the next Refresh.
        isEnchantOver = true;
    }
}
