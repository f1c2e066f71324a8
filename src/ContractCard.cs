/*
 * Drives a four-tab window for contract cards. Tab 0 (Jinjie) and tab 1 (Chongxiu) act on one
 * chosen card, tab 2 (Huishou) acts on a list of chosen cards, and tab 3 (Duihuan) lists shop
 * items returned by the server. ChangeIndex switches tabs and asks the server for the ids of cards
 * eligible on that tab, and the picker windows filter the player's cards against those id lists
 * through OnCanShow or OnCanShow_Card. The chosen ids live in m_SelectElementData (tabs 0 and 1)
 * or m_CardData (tab 2), and OnRefresh redraws them through ShowSelectCard or DynamisAddCards,
 * which also fetch the cost or the yield. Confirmed actions post to contract.php, then update
 * UserData locally and redraw the currency labels.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using LitJson;
using DG.Tweening;

public class ContractCard : UIWindow
{
    /// <summary>
    /// Active tab: 0 is Jinjie, 1 Chongxiu, 2 Huishou, 3 Duihuan. Starting at -1 lets the first
    /// ChangeIndex(0) call in OnLoad get past the same-tab early return.
    /// </summary>
    private int index = -1;
    public UILabel m_labelContract;
    public UILabel m_labelGold;
    public UILabel m_labelGen;

    public GameObject m_objBtnDetails;

    public UISprite m_sprBtnBgJinjie;
    public UISprite m_sprBtnBgHpChongxiu;
    public UISprite m_sprBtnBgHpHuishou;
    public UISprite m_sprBtnBgHpDuihuan;

    public GameObject m_objBtnJinjie;
    public GameObject m_objBtnChongxiu;
    public GameObject m_objBtnHuiShou;


    public UILabel m_labHaveCions;
    public UILabel m_labNeedCoins;
    public UILabel m_labHaveStone;
    public UILabel m_labNeedStone;
    public GameObject m_preObjMaterials;
    public UIGrid m_gridItem;
    /// <summary>
    /// Id of the card last advanced or washed, copied from usercardInfo at response time so that
    /// ShowEnchantResultWindow, which runs later from OnRefresh, can still name it.
    /// </summary>
    string pendingShowCardId = "";

    //进阶
    GameObject m_pobjElement;
    public GameObject m_objCardElement;
    public Transform m_pobjParent;
    public GameObject m_objChild_jinjie;
    public UILabel m_objJinjieDesc;
    public GameObject m_obj_Skill;
    public StringIDLabel m_strName;
    public UITexture m_icon;
    public GameObject m_objTitle_jinjie;
    public GameObject m_objTitle_chongxiu;
    public StringIDLabel label_Tips;

    //回收
    public GameObject m_objChild_huishou;
    public UILabel m_obj_materia;
    public GameObject m_prefabItem;
    public UIGrid m_huishougridItem;
    public UIDraggablePanel m_drgpanelItems;
    public DynamisObj m_DynamisObj_Card;
    /// <summary>
    /// Target for tabs 0 and 1; only its first id is read by this class. Clearing it means
    /// replacing it with a new empty instance.
    /// </summary>
    SelectElementData m_SelectElementData = new SelectElementData();
    /// <summary>
    /// Cards chosen on tab 2; every id in it is sent, joined with "_".
    /// </summary>
    SelectElementData m_CardData = new SelectElementData();


    public GameObject m_objChild_duihuan;
    public UIDraggablePanel m_panel;
    public GameObject m_shopitemPrefab;
    public Transform m_shopList;

    /// <summary>
    /// Eligible ids from SelectCard for tabs 0 and 1. Each response handler builds a new list
    /// before checking Success, so a failed request leaves the list empty and OnCanShow then hides
    /// every card on that tab.
    /// </summary>
    List<string> jinJieCard;
    List<string> chongXiuCard;
    /// <summary>
    /// New skill id from the last Advance or Wash response. m_strSkillOld is "0" for an advance and
    /// the card's previous SkillNew for a wash, and both go to StrengthenResult.
    /// </summary>
    string m_strSkillNew;
    string m_strSkillOld = "0";
    /// <summary>
    /// Set by OnContractOver, then checked and cleared by OnRefresh, which shows the result window
    /// in place of its usual refresh.
    /// </summary>
    bool isEnchantOver = false;
    /// <summary>
    /// Eligible ids for tab 2, used by both of its picker filters.
    /// </summary>
    List<string> huiShouCard;

    /// <summary>
    /// Card found by ShowSelectCard for the first selected id. Advance, wash, the wash confirm text
    /// and the details button all read it, so ShowSelectCard must have run for the current target.
    /// It keeps its old value when the selection becomes empty.
    /// </summary>
    UserCardInfo usercardInfo;
    JsonData cardMessage;

    /// <summary>
    /// Creates six empty material slots named "0" to "5". clearChild_jinjie and the cost handlers
    /// index children 0 to 5 of m_gridItem, so these slots must exist before ChangeIndex(0) runs.
    /// It also hooks AddObjCallBack_Card so each row that m_DynamisObj_Card creates gets filled.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_DynamisObj_Card.m_CreateObjCallback = AddObjCallBack_Card;


        // Zero costs until a card is chosen.
        showCostGenGold(0, 0);
        showGoldGen();
        m_objBtnDetails.SetActive(false);
        for (int i = 0; i < 6; i++)
        {
            GameObject tempGoods = GameObject.Instantiate(m_preObjMaterials);
            tempGoods.transform.parent = m_gridItem.transform;
            tempGoods.transform.localScale = Vector3.one;
            tempGoods.transform.localPosition = new Vector3(0, 0, 0);
            tempGoods.name = i.ToString();
            EnhanceMaterial mater = tempGoods.GetComponent<EnhanceMaterial>();
            // Init("0", "0", "0", true, null) is the empty-slot state, used wherever a slot is
            // reset.
            mater.Init("0", "0", "0", true, null);
        }
        m_gridItem.Reposition();
        ChangeIndex(0);
    }

    /// <summary>
    /// Shows the ConCertificate, Coins and Cash counts from UserData. It runs again after anything
    /// that may change them: OnRefresh, OnTerminate and each shop item's callback.
    /// </summary>
    void showGoldGen()
    {
        this.m_labelContract.text = UserData.Instance.Info.ConCertificate.ToString(); ;
        this.m_labelGold.text = UserData.Instance.Info.Coins.ToString();
        this.m_labelGen.text = UserData.Instance.Info.Cash.ToString();
    }

    void OnClickJinjie()
    {
        ChangeIndex(0);
    }
    void OnClickChongxiu()
    {
        ChangeIndex(1);
    }

    void OnClickHuishou()
    {
        ChangeIndex(2);
    }

    void OnClickDuihuan() {
        ChangeIndex(3);
    }



    /// <summary>
    /// Clicking the active tab again does nothing, so its lists are not refetched. For any other
    /// tab, every tab button is reset to the unselected sprite at depth 0 and every action button
    /// and panel is hidden; then only the chosen tab's parts are turned on and its request is
    /// started.
    /// </summary>
    void ChangeIndex(int idx)
    {
        if (index == idx)
            return;
        index = idx;
        m_sprBtnBgJinjie.spriteName = "button_huodong2";
        m_sprBtnBgHpChongxiu.spriteName = "button_huodong2";
        m_sprBtnBgHpHuishou.spriteName = "button_huodong2";
        m_sprBtnBgHpDuihuan.spriteName = "button_huodong2";

        m_sprBtnBgJinjie.depth = 0;
        m_sprBtnBgHpChongxiu.depth = 0;
        m_sprBtnBgHpHuishou.depth = 0;
        m_sprBtnBgHpDuihuan.depth = 0;


        m_objBtnJinjie.gameObject.SetActive(false);
        m_objBtnHuiShou.gameObject.SetActive(false);
        m_objBtnChongxiu.gameObject.SetActive(false);
        m_objChild_jinjie.gameObject.SetActive(false);
        m_objChild_huishou.gameObject.SetActive(false);
        m_objChild_duihuan.gameObject.SetActive(false);

        if (index == 0)
        {
            m_objChild_jinjie.gameObject.SetActive(true);
            m_sprBtnBgJinjie.spriteName = "button_huodong1";
            m_sprBtnBgJinjie.depth = 2;

            m_objBtnJinjie.gameObject.SetActive(true);
            // Drops any previous target, so a card chosen on one tab does not carry over to the
            // other.
            clearChild_jinjie(true);
            m_objTitle_jinjie.gameObject.SetActive(true);
            m_objTitle_chongxiu.gameObject.SetActive(false);
            m_objJinjieDesc.text = LanguageSystem.Instance.IDTable.GetUIString("ContractJinJIeDesc");
            m_objJinjieDesc.gameObject.SetActive(true);
            m_obj_Skill.gameObject.SetActive(false);
            requestJinjieCard();
            label_Tips.stringID = "Contract_Tips_Jinjie";
        }
        else if (index == 1)
        {
            m_objChild_jinjie.gameObject.SetActive(true);

            m_sprBtnBgHpChongxiu.spriteName = "button_huodong1";
            m_sprBtnBgHpChongxiu.depth = 2;

            m_objBtnChongxiu.gameObject.SetActive(true);
            clearChild_jinjie(true);
            m_objTitle_jinjie.gameObject.SetActive(false);
            m_objTitle_chongxiu.gameObject.SetActive(true);
            m_objJinjieDesc.gameObject.SetActive(false);
            m_obj_Skill.gameObject.SetActive(true);
            // The skill name and icon stay hidden until ShowSelectCard finds a SkillNew skill for
            // the target on this tab.
            m_strName.gameObject.SetActive(false);
            m_icon.gameObject.SetActive(false);
            requestChongxiuCard();
            label_Tips.stringID = "Contract_Tips_ChongXiu";
        }
        else if (index == 2)
        {
            m_objChild_huishou.gameObject.SetActive(true);

            m_sprBtnBgHpHuishou.spriteName = "button_huodong1";
            m_sprBtnBgHpHuishou.depth = 2;

            m_objBtnHuiShou.gameObject.SetActive(true);
            m_obj_materia.text = "0";
            // Tab 2 starts with nothing chosen. DynamisAddCards then empties the rows and shows a
            // yield of 0 without a request, because the joined id string is empty.
            m_CardData.m_strIDs.Clear();
            DynamisAddCards();
            // Tab 2 sets no label_Tips text, so the text from the previous tab stays.
            requestHuiShouCard();
        }
        else if (index == 3) {
            m_sprBtnBgHpDuihuan.spriteName = "button_huodong1";
            m_sprBtnBgHpDuihuan.depth = 2;
            m_objChild_duihuan.gameObject.SetActive(true);
            requestExGoods();
        }
    }

    //请求进阶卡
    void requestJinjieCard()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("type", 1);
        GameServer.Instance.Request("contract.php?do=SelectCard", form, JinjieCardRes);
    }

    /// <summary>
    /// Any old ids are dropped first, and the list stays empty if the request failed.
    /// </summary>
    void JinjieCardRes(GameServer.Response ret)
    {
        jinJieCard = new List<string>();
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success == true)
        {
            JsonData cards = ret.Data["Cards"];
            for (int i = 0; i < cards.Count; i++)
            {
                jinJieCard.Add(cards[i]["UserCardId"].ToString());
            }
        }
    }
    //请求重修卡
    void requestChongxiuCard()
    {
        // Same endpoint with type 2, for tab 1. The result is read only by OnCanShow.
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("type", 2);
        GameServer.Instance.Request("contract.php?do=SelectCard", form, ChongxiuCardRes);
    }

    void ChongxiuCardRes(GameServer.Response ret)
    {
        chongXiuCard = new List<string>();
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success == true)
        {
            JsonData cards = ret.Data["Cards"];
            for (int i = 0; i < cards.Count; i++)
            {
                chongXiuCard.Add(cards[i]["UserCardId"].ToString());
            }
        }
    }

    /// <summary>
    /// With clear_target false on tab 1, the target is kept, so ShowSelectCard redraws the same
    /// card after a wash. On any other tab, or with true, an empty selection replaces it, and
    /// ShowSelectCard then hides the card and zeroes the costs. All six slots are reset to empty
    /// afterwards.
    /// </summary>
    void clearChild_jinjie(bool clear_target = true)
    {
        if (clear_target == true || index != 1)
        {
            m_SelectElementData = new SelectElementData();
        }
        ShowSelectCard();
        for (int i = 0; i < 6; i++)
        {

            Transform goods = m_gridItem.transform.GetChild(i);
            EnhanceMaterial mater = goods.GetComponent<EnhanceMaterial>();
            mater.Init("0", "0", "0", true, null);
        }
        m_gridItem.Reposition();
    }

    void onBtnRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/ContractRule", delegate (UIMessageBox box)
        {
        });
    }



    /// <summary>
    /// With no target, shows a notice and sends nothing. Otherwise a confirm box passes its button
    /// result to jinjie.
    /// </summary>
    void onBtnJinjie()
    {
        if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
        {

            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoJinJieTarget", "dialog_sclose");
            });
        }
        else {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
            {
                AgreeCancelBox tempBox = layer.GetComponent<AgreeCancelBox>();
                tempBox.Init("ui_Contract_jinjie1");
                tempBox.SetCallback(this.jinjie);
            });
        }
        
    }

    /// <summary>
    /// Only a result of 1 from the confirm box goes ahead. The old skill is set to "0" for an
    /// advance, and the first selected id is sent to Advance.
    /// </summary>
    void jinjie(int ret)
    {
        if (1 == ret)
        {
            m_strSkillOld = "0";
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("UserCardId", m_SelectElementData.m_strIDs[0]);
            GameServer.Instance.Request("contract.php?do=Advance",
                form, onCardAdvanceRes);
        }
    }

    /// <summary>
    /// On success, refetches user info, stores SkillNew, opens the CardRuneBorn window for
    /// usercardInfo and writes the new skill into the local card data. The loading indicator is
    /// ended even on failure.
    /// </summary>
    void onCardAdvanceRes(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        DebugLog.Log("UserCards " + ret.ToJson());
        if (ret.Success == true)
        {
            UserData.Instance.RequestUserInfo();
            m_strSkillNew = ret.Data["SkillNew"].ToString();

            // Saved now because usercardInfo can change before OnRefresh shows the result.
            pendingShowCardId = usercardInfo.UserCardId;
            UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate (UIWindow layer)
            {
                (layer as CardRuneBornWindow).InitContract(usercardInfo);
            });

            UserData.Instance.UpdateCard(usercardInfo.UserCardId, m_strSkillNew);
            UserData.Instance.UpdateCard(usercardInfo.UserCardId, 15, 10000);
        }
    }

    /// <summary>
    /// Only raises the flag; the result window waits for the next OnRefresh.
    /// </summary>
    void OnContractOver()
    {
        isEnchantOver = true;
    }

    /// <summary>
    /// Passes the saved card id and the new and old skills to the result window. Then, inside the
    /// creation callback, clearChild_jinjie(false) keeps a tab 1 target but clears a tab 0 target.
    /// </summary>
    void ShowEnchantResultWindow()
    {

        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", delegate (UIWindow layer)
        {
            layer.GetComponent<StrengthenResult>().InitContractCard(pendingShowCardId, m_strSkillNew, m_strSkillOld);
            clearChild_jinjie(false);
        });
    }

    void onBtnChongxiu()
    {
        // Same target check as onBtnJinjie, with its own notice text.
        if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoChongXiuTarget", "dialog_sclose");
            });
        }
        else {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
            {
                AgreeCancelBox tempBox = layer.GetComponent<AgreeCancelBox>();
                tempBox.Init("ui_Contract_chongxiuTips");
                // The confirm text is formatted with the card name and the name of its current
                // SkillNew skill, the one that chongxiu then records as m_strSkillOld.
                string[] param = {
                    usercardInfo.BaseCard.CardName,
                    Singleton<SkillDataBase>.Instance.GetSkillData(usercardInfo.SkillNew).Name
                    };
                tempBox.Format(param);
                tempBox.SetCallback(this.chongxiu);
            });
        }
    }

    void chongxiu(int ret)
    {
        if (1 == ret)
        {
            // The current skill is stored before the request so the result window can show the old
            // and the new skill side by side.
            m_strSkillOld = usercardInfo.SkillNew;
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("UserCardId", m_SelectElementData.m_strIDs[0]);
            GameServer.Instance.Request("contract.php?do=Wash",
                form, onCardWashRes);
        }
    }


    /// <summary>
    /// Follows the same steps as onCardAdvanceRes, for the Wash response.
    /// </summary>
    void onCardWashRes(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        DebugLog.Log("UserCards " + ret.ToJson());
        if (ret.Success == true)
        {
            UserData.Instance.RequestUserInfo();
            m_strSkillNew = ret.Data["SkillNew"].ToString();

            pendingShowCardId = usercardInfo.UserCardId;
            UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate (UIWindow layer)
            {
                (layer as CardRuneBornWindow).InitContract(usercardInfo);
            });

            UserData.Instance.UpdateCard(usercardInfo.UserCardId, m_strSkillNew);
            UserData.Instance.UpdateCard(usercardInfo.UserCardId, 15, 10000);
        }
    }

    /// <summary>
    /// Uses the same type 2 as requestChongxiuCard plus group "1". The result fills huiShouCard.
    /// </summary>
    void requestHuiShouCard()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("type", 2);
		form.AddField("group", "1");
        GameServer.Instance.Request("contract.php?do=SelectCard", form, HuiShouCardRes);
    }

    void HuiShouCardRes(GameServer.Response ret)
    {
        huiShouCard = new List<string>();
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success == true)
        {
            JsonData cards = ret.Data["Cards"];
            for (int i = 0; i < cards.Count; i++)
            {
                huiShouCard.Add(cards[i]["UserCardId"].ToString());
            }
        }
    }

    /// <summary>
    /// Joins the chosen ids with "_", so [A, B, C] gives "A_B_C". An empty selection gives "", and
    /// a notice is shown in place of the request.
    /// </summary>
    void onBtnHuishou()
    {
        WWWForm form = new WWWForm();
        string userCardIds = "";
        for (int i = 0; i < m_CardData.m_strIDs.Count; i++)
        {
            if (i != 0)
            {
                userCardIds += "_";
            }
            userCardIds += m_CardData.m_strIDs[i];
        }
        
        if (userCardIds == "")
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoHuiShouTarget", "dialog_sclose");
            });
            return;
        }
        form.AddField("UserCardIds", userCardIds);
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("contract.php?do=Terminate", form, OnTerminate);
    }

    /// <summary>
    /// Adds the server's num to the local ConCertificate rather than refetching it; ToJson turns
    /// the JSON number into text for int.Parse. Then it empties the selection and redraws tab 2
    /// with a yield of 0.
    /// </summary>
    void OnTerminate(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success == true)
        {
            UserData.Instance.Info.ConCertificate = UserData.Instance.Info.ConCertificate + int.Parse(ret.Data["num"].ToJson());
            showGoldGen();
            m_obj_materia.text = "0";
            m_CardData.m_strIDs.Clear();
            DynamisAddCards();
        }
    }

    
    private void OnClickClose()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    /// <summary>
    /// Always redraws the currency labels first. If an advance or wash has finished, it shows the
    /// result window. Otherwise tab 0 refetches its eligible list and redraws the target, tab 1
    /// only redraws the target, tab 2 redraws the chosen rows and the yield, and tab 3 does nothing
    /// more.
    /// </summary>
    protected override void OnRefresh(UISystem.Navigation op)
    {
        showGoldGen();
        if (isEnchantOver == true)//刷新强化部分
        {
            //强化完后刷新
            isEnchantOver = false;//状态还原
            ShowEnchantResultWindow();
        }
        else { 
            //刷新
            if (index == 0)
            {
                requestJinjieCard();
                ShowSelectCard();
            }
            else if (index == 1)
            {
                ShowSelectCard();
            }
            else if (index == 2)
            {
                DynamisAddCards();
            }
        }

       
    }

    /// <summary>
    /// Looks up the first selected id in UserData.Cards, and falls back to CardGroup only when
    /// Cards is null. With no id, or no card found, it hides the details button, name and icon,
    /// zeroes the costs and returns. Otherwise it builds a card element with its collider off so it
    /// takes no clicks, then fetches the cost for tab 0 or tab 1.
    /// </summary>
    void ShowSelectCard()
    {
        bool bShow = true;
        if (m_pobjElement != null)
        {
            Destroy(m_pobjElement);
            m_pobjElement = null;
        }
        if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
        {
            bShow = false;
        }
        if (UserData.Instance.Cards != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
            
        }else if (UserData.Instance.CardGroup != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }
        if (usercardInfo == null)
        {
            bShow = false;
        }
        if (!bShow)
        {
            m_objBtnDetails.SetActive(false);
            showCostGenGold(0, 0);
            m_strName.gameObject.SetActive(false);
            m_icon.gameObject.SetActive(false);
            return;
        }
        m_objBtnDetails.SetActive(true);
        GameObject pobj = GameObject.Instantiate(m_objCardElement);
        m_pobjElement = pobj;
        pobj.transform.parent = m_pobjParent;
        pobj.transform.localPosition = new Vector3(4, -35, -100);
        pobj.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        pobj.name = "CardElement_" + m_SelectElementData.m_strIDs[0];
        m_pobjElement.GetComponent<BoxCollider>().enabled = false;

        // On tab 1 the card's SkillNew skill name is shown, and its category icon is loaded
        // asynchronously into m_icon.
        if (index == 1 && usercardInfo.SkillNew != null)//替补技能
        {
            SkillData temp = Singleton<SkillDataBase>.Instance.GetSkillData(usercardInfo.SkillNew);
            if (temp != null)
            {
                m_strName.text = temp.Name;
                ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_" + temp.SkillCategory.ToString(),
                    delegate (Object tex){
                        m_icon.mainTexture = tex as Texture;
                    });
            }
            m_strName.gameObject.SetActive(true);
            m_icon.gameObject.SetActive(true);
        }

        pobj.GetComponent<UICardElement>().setCard(usercardInfo.UserCardId, usercardInfo.Level, false, false, "");
        // These cost requests start no loading indicator, unlike the action requests.
        WWWForm form = new WWWForm();
        form.AddField("UserCardId", m_SelectElementData.m_strIDs[0]);
        if (index == 0)
        {
            GameServer.Instance.Request("contract.php?do=Default",
              form, onCardForceMessage);
        }
        else if (index == 1)
        {
            GameServer.Instance.Request("contract.php?do=WashMaterial",
                form, onWashMaterialMessage);
        }
    }

    /// <summary>
    /// Each evolution row is sorted by ConsumeType: "10" rows are materials that fill the slots in
    /// order, "1" sets cost_gen (shown against Cash) and "2" sets cost_gold (shown against Coins).
    /// A later row of the same type overwrites an earlier one. Quotes are stripped from ToJson, so
    /// a value sent as the string "5" or as the number 5 both parse to 5.
    /// </summary>
    void onCardForceMessage(GameServer.Response ret)
    {
        if (ret.Success == true)
        {
            cardMessage = ret.Data;
            if (cardMessage != null)
            {
                JsonData jsData = cardMessage["evolution"];
                List<JsonData> materAry = new List<JsonData>();
                long cost_gen = 0;
                long cost_gold = 0;

                for (int i = 0; i < jsData.Count; i++)
                {
                    string ConsumeType = jsData[i]["ConsumeType"].ToJson().Replace("\"", "");
                    if (ConsumeType == "10")
                    {

                        materAry.Add(jsData[i]);
                    }
                    else if (ConsumeType == "1")
                    {
                        cost_gen = long.Parse(jsData[i]["ConsumeValue"].ToJson().Replace("\"", ""));
                    }
                    else if (ConsumeType == "2")
                    {
                        cost_gold = long.Parse(jsData[i]["ConsumeValue"].ToJson().Replace("\"", ""));
                    }
                }
                showCostGenGold(cost_gold, cost_gen);
                for (int i = 0; i < materAry.Count; i++)
                {
                    Transform goods = m_gridItem.transform.GetChild(i);
                    EnhanceMaterial mater = goods.GetComponent<EnhanceMaterial>();
                    string haveProp = "0";
                    // When HaveProp is absent, the slot shows "0" owned.
                    if (materAry[i]["HaveProp"] != null)
                    {
                        haveProp = materAry[i]["HaveProp"].ToJson().Replace("\"", "");
                    }
                    mater.Init(materAry[i]["ConsumeValue"].ToJson().Replace("\"", ""), haveProp
                                    , materAry[i]["ConsumeNum"].ToJson().Replace("\"", ""), true);
                }
                // Slots past the last material are reset, so materials from a previous card do not
                // linger.
                for (int i = materAry.Count; i < m_gridItem.transform.childCount; i++)
                {
                    m_gridItem.transform.GetChild(i).GetComponent<EnhanceMaterial>().Init("0", "0", "0", true, null);
                }
                m_gridItem.Reposition();
            }
        }

    }

    /// <summary>
    /// Fills the slots from Props with PropId, Cnt and Num, in the same argument order in which the
    /// advance handler passes ConsumeValue, HaveProp and ConsumeNum. The Coins and Cash fields give
    /// the gold and gen costs.
    /// </summary>
    void onWashMaterialMessage(GameServer.Response ret)
    {
        if (ret.Success == true)
        {
            cardMessage = ret.Data;
            JsonData Materials = cardMessage["Props"];

            if (cardMessage != null)
            {
                // Only as many slots as the server lists are filled. Slots past that are reset to
                // empty.
                for (int i = 0; i < Materials.Count; i++)
                {
                    Transform goods = m_gridItem.transform.GetChild(i);
                    EnhanceMaterial mater = goods.GetComponent<EnhanceMaterial>();
                    mater.Init(Materials[i]["PropId"].ToJson().Replace("\"", ""), Materials[i]["Cnt"].ToJson().Replace("\"", ""),
                                    Materials[i]["Num"].ToJson().Replace("\"", ""), true);
                }
                for (int i = Materials.Count; i < m_gridItem.transform.childCount; i++)
                {
                    m_gridItem.transform.GetChild(i).GetComponent<EnhanceMaterial>().Init("0", "0", "0", true, null);
                }
                m_gridItem.Reposition();

                long cost_gold1 = long.Parse(cardMessage["Coins"].ToJson().Replace("\"", ""));
                long cost_Gen1 = long.Parse(cardMessage["Cash"].ToJson().Replace("\"", ""));
                showCostGenGold(cost_gold1, cost_Gen1);
            }
        }
    }


    /// <summary>
    /// Each need label shows the cost after a "/", and the owned amount next to it turns red when
    /// the cost exceeds it and green otherwise. For example, 500 Coins against a cost of 600 shows
    /// "500" in red beside "/600", while a cost of 500 shows green, since an equal amount is
    /// enough.
    /// </summary>
    void showCostGenGold(long gold, long gen)
    {
        m_labNeedCoins.text = "/" + gold.ToString();
        m_labHaveCions.text = UserData.Instance.Info.Coins.ToString();
        if (gold > long.Parse(UserData.Instance.Info.Coins.ToString()))
        {
            m_labHaveCions.color = Color.red;
        }
        else
        {
            m_labHaveCions.color = Color.green;
        }

        m_labNeedStone.text = "/" + gen.ToString();
        m_labHaveStone.text = UserData.Instance.Info.Cash.ToString();
        if (gen > long.Parse(UserData.Instance.Info.Cash.ToString()))
        {
            m_labHaveStone.color = Color.red;
        }
        else
        {
            m_labHaveStone.color =Color.green;
        }
    }

    /// <summary>
    /// The picker is given a reference to m_SelectElementData itself, with the tab 0 and 1 filters
    /// attached. Its completion callback only logs, and the chosen card is drawn by ShowSelectCard
    /// on the next OnRefresh.
    /// </summary>
    void OnJinjieSelectCard()
    {
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectConstract",
            delegate (UIWindow layer)
            {
                SelectConstract tempScript = layer.GetComponent<SelectConstract>();
                m_SelectElementData.m_IsCanSelectCallback = OnCanSelect;//是否是可选的卡牌
                m_SelectElementData.m_IsCanShowCallback = OnCanShow;//是否显示背包中的卡牌lock
                tempScript.Init(m_SelectElementData, false, true, SelectConstract.InterfaceType.eCard,
                    delegate (SelectElementData data)
                    {
                        DebugLog.Log(data.m_strIDs.Count);
                    }
                    );
            });
    }

    /// <summary>
    /// bCheckbox chooses whether the id is looked up in CardGroup or in Cards. A card is hidden
    /// when it or its CardData is missing or it is not a contract card. Beyond that, tabs 0 and 1
    /// require the id to be in their eligible list, and tab 2 also requires the card to be
    /// unlocked. Tab 3 adds no test.
    /// </summary>
    bool OnCanShow(string userID, bool bCheckbox)
    {
        UserCardInfo temp;
        if (bCheckbox) {
            temp = UserData.Instance.CardGroup.GetUserCardInfo(userID);
        }
        else
        {
            temp = UserData.Instance.Cards.GetUserCardInfo(userID);
        }
        if (temp == null)
        {
            return false;
        }
        CardData tempCardData = Singleton<CardDataBase>.Instance.GetCardForID(temp.CardId);
        if (temp == null || tempCardData == null)
        {
            return false;
        }

        if (tempCardData.isContract == false)
            return false;
        if (index == 0)
        {
            if (jinJieCard.Contains(temp.UserCardId) == false)
            {
                return false;
            }
        }
        else if (index == 1)
        {
            if (chongXiuCard.Contains(temp.UserCardId) == false)
            {
                return false;
            }
        }
        else if (index == 2)
        {
            if (temp.Lock == true)
                return false;
            if (huiShouCard.Contains(temp.UserCardId) == false) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Every card that is shown can be selected on tabs 0 and 1.
    /// </summary>
    bool OnCanSelect(string userID, bool bCheckbox)
    {
        return true;
    }

    /// <summary>
    /// Uses the element's cardId to check that the card is still in Cards and has CardData. The
    /// window itself shows usercardInfo, which ShowSelectCard set from the same id.
    /// </summary>
    void OnGUIClickDefDetails()
    {
        UICardElement temphandle = m_pobjElement.GetComponent<UICardElement>();
        UserCardInfo CardInfo = UserData.Instance.Cards.GetUserCardInfo(temphandle.cardId);
        if (CardInfo != null)
        {
            CardData pCardInfo = Singleton<CardDataBase>.Instance.GetCardForID(CardInfo.CardId);
            if (pCardInfo != null)
            {
                CardRuneDetailsWindow.ShowUserCard(usercardInfo);
            }
        }
        else
        {
            DebugLog.LogWarning("not find usercard...");
        }
    }


    /// <summary>
    /// Opens the picker over m_CardData for tab 2, with the filters that exclude cards found in
    /// CardGroup.
    /// </summary>
    void OnSelectCollect()
    {
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectConstract",
                       delegate (UIWindow layer)
                       {
                           SelectConstract tempScript = layer.GetComponent<SelectConstract>();
                           m_CardData.m_IsCanSelectCallback = OnCanSelect_Card;//是否是可选的卡牌
                           m_CardData.m_IsCanShowCallback = OnCanShow_Card;//是否显示背包中的卡牌lock
                           tempScript.Init(m_CardData, true, false, SelectConstract.InterfaceType.eCardMaterial,
                               delegate (SelectElementData data)
                               {
                                   DebugLog.Log(data.m_strIDs.Count);
                               }
                               );
                       });
    }

    /// <summary>
    /// Looks only in Cards. A card is hidden if it is also found in CardGroup, is not a contract
    /// card, is locked or is not in huiShouCard. OnCanSelect_Card applies the same tests, so the
    /// shown cards and the selectable cards match.
    /// </summary>
    bool OnCanShow_Card(string userID, bool bCheckbox)
    {
        UserCardInfo temp = UserData.Instance.Cards.GetUserCardInfo(userID);
        if (temp == null)
        {
            return false;
        }
        CardData tempCardData = Singleton<CardDataBase>.Instance.GetCardForID(temp.CardId);
        if (temp == null || tempCardData == null)
        {
            return false;
        }
        UserCardInfo Userinfo = UserData.Instance.CardGroup.GetUserCardInfo(userID);
        if (Userinfo != null)
        {
            return false;
        }
        if (temp.BaseCard.isContract == false)
            return false;
        if (temp.Lock == true)
            return false;
        if (huiShouCard.Contains(temp.UserCardId) == false)
        {
            return false;
        }
        return true;
    }

    bool OnCanSelect_Card(string userID, bool bCheckbox)
    {
        UserCardInfo temp = UserData.Instance.Cards.GetUserCardInfo(userID);
        if (temp == null)
        {
            return false;
        }
        CardData tempCardData = Singleton<CardDataBase>.Instance.GetCardForID(temp.CardId);
        if (temp == null || tempCardData == null)
        {
            return false;
        }
        UserCardInfo Userinfo = UserData.Instance.CardGroup.GetUserCardInfo(userID);
        if (Userinfo != null)
        {
            return false;
        }
        if (temp.Lock == true)
            return false;
        if (temp.BaseCard.isContract == false)
            return false;
        if (huiShouCard.Contains(temp.UserCardId) == false)
        {
            return false;
        }
        return true;
    }


    //回收碎片dynamis

    void DynamisAddCards()
    {

        string[] ary = null;
        ary = m_CardData.m_strIDs.ToArray();

        Transform parentTransform = m_huishougridItem.transform;
        int childCount = parentTransform.childCount;
        // Destroy takes effect only at the end of the frame, so DetachChildren is what removes the
        // old rows from the grid right away.
        while (--childCount > -1)
        {
            Destroy(parentTransform.GetChild(childCount).gameObject);
        }
        parentTransform.DetachChildren();

        JsonData jsonData = JsonMapper.ToObject("[]");
        string obj_id = "";
        int state = 0;

        // state alternates 0, 1, 0, ... For [A, B, C]: i=0 holds A; i=1 adds "A_B"; i=2 holds C
        // and, being last, adds "C". The result is ["A_B", "C"].
        if (ary.Length != 0)
        {
            for (int i = 0; i < ary.Length; i++)
            {
                if (state == 0)
                {
                    obj_id = ary[i];
                    if (i == ary.Length - 1)
                    {
                        jsonData.Add(obj_id);
                    }
                }
                else if (state == 1)
                {
                    obj_id = obj_id + "_" + ary[i];
                    jsonData.Add(obj_id);
                }

                if (state == 0)
                {
                    state = 1;
                }
                else
                {
                    state = 0;
                }
            }
        }

        m_DynamisObj_Card.Init(jsonData);
        WWWForm form = new WWWForm();
        string userCardIds = "";
       
        
        // Joins the ids with "_", the same way onBtnHuishou does.
        for (int i = 0; i < m_CardData.m_strIDs.Count; i++)
        {
            if (i != 0)
            {
                userCardIds += "_";
            }
            userCardIds += m_CardData.m_strIDs[i];
        }
        
        // With nothing chosen, the yield is shown as 0 and no request is sent.
        if (userCardIds == "")
        {
            m_obj_materia.text = "0";
            return;
        }
       
        form.AddField("UserCardIds", userCardIds);
        
        GameServer.Instance.Request("contract.php?do=GetTermConCer",
            form, OnPreSell);
    }

    /// <summary>
    /// Shows the server's num as raw JSON text. On failure the label keeps its previous value.
    /// </summary>
    private void OnPreSell(GameServer.Response ret)
    {
        if (ret.Success == true)
        {
            m_obj_materia.text = ret.Data["num"].ToJson();
        }
    }

    /// <summary>
    /// Splits a row id such as "A_B" into its two card ids. A lone id gets "" as its second value.
    /// </summary>
    void AddObjCallBack_Card(GameObject obj, JsonData data)
    {

        string[] parm = data.ToString().Split('_');
        MateriaSellItem item_temp = obj.GetComponent<MateriaSellItem>();
        if (parm.Length >= 2)
        {
            item_temp.init(parm[0], parm[1]);
        }
        else {
            item_temp.init(parm[0], "");
        }
    }


    /// <summary>
    /// Redraws the rows and the yield even when the id was not among the chosen cards.
    /// </summary>
    void OnRemoveCard(string id)
    {
        if (m_CardData.m_strIDs.Contains(id))
        {
            m_CardData.m_strIDs.Remove(id);
        }
        DynamisAddCards();
    }


	/// <summary>
	/// Sends an empty form; the loading indicator is ended in OnExGoods.
	/// </summary>
	private void requestExGoods()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        GameServer.Instance.Request("contract.php?do=ExGoods",
           form, OnExGoods);
    }

    /// <summary>
    /// Destroys the old shop items and places one new item per info entry along x at cellWidth
    /// times its index. With cellWidth 200, the third item sits at x 400. Each item gets
    /// showGoldGen as its callback and m_panel for dragging.
    /// </summary>
    private void OnExGoods(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success == true)
        {
            JsonData jsDetailData = ret.Data["info"];
            for (int j = 0; j < m_shopList.childCount; j++)
            {
                Destroy(m_shopList.GetChild(j).gameObject);
            }
            Vector3 posItem = new Vector3(m_shopList.GetComponent<UIGrid>().cellWidth, 0.0f, 0.0f);
            for (int i = 0; i < jsDetailData.Count; i++)
            {
                GameObject temp = GameObject.Instantiate(m_shopitemPrefab, m_shopList);
                temp.transform.localPosition = posItem * i;
                temp.GetComponent<UIDragPanelContents>().draggablePanel = m_panel;
                temp.GetComponent<ContractShopItem>().Init(jsDetailData[i], showGoldGen);
            }
        }
    }
}
