/*
 * Drives a card enhancement screen where the player picks one owned card and upgrades either its
 * attack or its HP. init fetches the list of enhanceable cards and builds six material slots. A
 * selection held in m_SelectElementData is turned by ShowSelectCard into a card preview and a
 * server request. The reply, kept in cardMessage, fills the level, value, cost and material
 * displays through OnClickATK or OnClickHP. OnClickUpgrade sends the upgrade for the current tab,
 * and once OnEnchantOver has been called a later Refresh shows the result window. m_bCurIsAtk is
 * shared state: it picks the tab, the JSON section read and the upgrade type sent.
 */
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json.Linq;
using UnityEngine;

//强化卡片
public class EnhanceCard : MonoBehaviour
{
    public UISprite m_sprBtnBgAtk;
    public UISprite m_sprBtnBgHp;

    public Transform m_tsfCardParent;
    public GameObject m_objBtnDetails;
    public GameObject m_objBtnUpgrade;  //强化按钮

    public GameObject m_objAtkInfo;

    public GameObject m_objHpInfo;

    public UILabel m_labCurLv;
    public UILabel m_labCurValue;
    public UILabel m_labNextLv;
    public UILabel m_labNextValue;
    public GameObject m_objArrow; //箭头
    public GameObject m_objCoins; //银币
    public UILabel m_labHaveCions;
    public UILabel m_labNeedCoins;
    public GameObject m_objStone; //钻石
    public UILabel m_labHaveStone;
    public UILabel m_labNeedStone;

    public GameObject HigestGrade;
    public UILabel m_labstatic_nextLv;
    public UILabel m_labstatic_nextATK;
    public UILabel m_labstatic_nextHP;

    public GameObject m_objBG3;
    public GameObject m_objBG4;

    public GameObject m_preObjMaterials;    //材料prefab
    public UIGrid m_gridItem;   //材料网格
    /// <summary>
    /// Card ids that may be enhanced, filled from the GetForces reply. OnCanShow hides any card
    /// whose CardId is not a key, so no card is offered until that reply arrives.
    /// </summary>
    public Dictionary<string, JsonData> enHanceCadCfg = new Dictionary<string, JsonData>();

    private CardObject m_targetCard;    //目标卡牌
    private List<EnhanceMaterial> m_listMaterials;  //材料列表

    /// <summary>
    /// True while the attack tab is shown. OnClickATK and OnClickHP return early when the tab
    /// already matches, so callers that need a redraw flip this flag first.
    /// </summary>
    private bool m_bCurIsAtk;   //当前是不是attack 页型

    private SelectElementData m_SelectElementData = new SelectElementData(); //选择结果
    private GameObject m_pobjElement;   //创建的Element
    public GameObject m_objCardElement; //加载的Element模板
    public Transform m_pobjParent;      //Element的父节点

    private UserCardInfo usercardInfo;
    /// <summary>
    /// Reply of GetUserCardForce for the selected card, with AtkInfo and HpInfo sections plus the
    /// player's Coins and Cash. While it is null, the tab methods skip all number filling and
    /// ShowMaterials does nothing.
    /// </summary>
    private JsonData cardMessage;

    /// <summary>
    /// Reply of the last successful upgrade; showWashResult reads its Level field.
    /// </summary>
    private JsonData EnhaceRes;


    public void init()
    {

        PropDataBase.Instance.checkNetGetProps();
        m_objBtnDetails.SetActive(false);

        m_labCurLv.text = "";
        m_labCurValue.text = "";
        m_labNextLv.text = "";
        m_labNextValue.text = "";

        m_objCoins.SetActive(false);
        m_labNeedCoins.text = "";
        m_labHaveCions.text = "";

        m_objStone.SetActive(false);
        m_labHaveStone.text = "";
        m_labNeedStone.text = "";

        // cardMessage is still null here, so this only sets up the attack tab. m_bCurIsAtk starts
        // false, which lets the call past its guard.
        OnClickATK();

        // The reply arrives asynchronously and fills enHanceCadCfg in OnSuperSelectRes.
        GameServer.Instance.Request("force.php?do=GetForces", null, OnSuperSelectRes);


        // The six slots become children of the grid in index order. ShowSelectCard and
        // ShowMaterials reach them with GetChild(0..5), so init must run before either of them.
        // Init with PropId "0" hides each slot.
        for (int i = 0; i < 6; i++)
        {
            GameObject go = GameObject.Instantiate(m_preObjMaterials);
            go.transform.parent = m_gridItem.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.name = i.ToString();

            go.GetComponent<EnhanceMaterial>().Init("0", "0", "0", true);
        }

        m_gridItem.Reposition();
    }

    /// <summary>
    /// 强化完后清除界面
    /// </summary>
    public void CleanView()
    {
        // With no id left, Refresh takes the no-selection branch of ShowSelectCard and empties the
        // view.
        this.m_SelectElementData.m_strIDs.Clear();
        this.Refresh();
    }

    public void Refresh()
    {


        // The preview is rebuilt first. The result popup below needs EnhaceRes, which washCardRes
        // sets.
        ShowSelectCard();

        //强化结束弹出强化结果
        if (isEnchantOver)
        {
            // The flag is cleared before the window opens, so one OnEnchantOver call gives one
            // result window.
            isEnchantOver = false;
            showWashResult();
            return;
        }
    }

    private void ShowSelectCard()
    {

        bool haveSelect = true;
        //删除之前可能存在的物体
        if (m_pobjElement != null)
        {
            // The preview element is rebuilt on every call, so the old one is destroyed first to
            // avoid stacking copies under m_pobjParent.
            Destroy(m_pobjElement);
            m_pobjElement = null;
        }
        if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
        {
            haveSelect = false;
        }

        // Only the first selected id is used. Cards is looked up before CardGroup; if Cards exists
        // but lacks the id, CardGroup is not tried.
        if (UserData.Instance.Cards != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            this.usercardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_SelectElementData.m_strIDs[0]);
        }
        else if (UserData.Instance.CardGroup != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            this.usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }
        // usercardInfo keeps its previous value when no id is selected, but haveSelect is already
        // false then, so the branch below still clears the view.
        if (this.usercardInfo == null)
        {
            haveSelect = false;
        }

        if (!haveSelect)
        {
            m_objBtnDetails.SetActive(false);
            m_objBtnUpgrade.gameObject.SetActive(false);

            cardMessage = null;
            m_labCurLv.text = "";
            m_labCurValue.text = "";
            m_labNextLv.text = "";
            m_labNextValue.text = "";

            m_labNeedCoins.text = "";
            m_objCoins.SetActive(false);
            m_objStone.SetActive(false);
            // Setting the flag to false first gets OnClickATK past its guard, so the attack tab is
            // redrawn even if it was already active. With cardMessage null, this only resets what
            // the tab shows.
            m_bCurIsAtk = false;
            OnClickATK();

            // Every slot is reset to the hidden "0" state so no materials from the previous card
            // remain.
            for (int i = 0; i < 6; i++)
            {
                m_gridItem.transform.GetChild(i).GetComponent<EnhanceMaterial>().Init("0", "0", "0", true);
            }
            m_gridItem.Reposition();

            return;
        }

        m_objBtnDetails.SetActive(true);

        // The instance is recorded in m_pobjElement so the next ShowSelectCard call can destroy
        // it.
        GameObject CardElement = GameObject.Instantiate(m_objCardElement);
        m_pobjElement = CardElement;

        CardElement.transform.parent = m_pobjParent;
        CardElement.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
        CardElement.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        CardElement.name = "CardElement_" + m_SelectElementData.m_strIDs[0].ToString();
        m_pobjElement.GetComponent<BoxCollider>().enabled = false;//设置强化界面中NGUI强化卡片不可选择

        CardElement.GetComponent<UICardElement>().setCard(usercardInfo.UserCardId, usercardInfo.Level, false, false, "");

        //返回强化需要的所有资源
        WWWForm form1 = new WWWForm();
        form1.AddField("userCardId", m_SelectElementData.m_strIDs[0].ToString());
        // The reply goes to onCardForceMessage, which fills cardMessage and redraws the current
        // tab.
        GameServer.Instance.Request("force.php?do=GetUserCardForce", form1, onCardForceMessage);
    }
    /// <summary>
    /// 返回强化需要的所有资源
    /// </summary>
    /// <param name="ret"></param>
    void onCardForceMessage(GameServer.Response ret)
    {
        if (ret.Success)
        {
            cardMessage = ret.Data;

            // The tab methods return at once when the tab already matches. The flag is therefore
            // inverted first, which forces the tab the player was on to redraw with the new data.
            if (m_bCurIsAtk)
            {
                //点击之前就是Atk
                m_bCurIsAtk = false;
                OnClickATK();
            }
            else
            {
                //点击之前是HP
                m_bCurIsAtk = true;
                OnClickHP();
            }
        }

    }

    /// <summary>
    /// 请求强化信息后回调
    /// </summary>
    /// <param name="res"></param>
    void OnNetGetEnhanceData(GameServer.Response res)
    {
        if (!res.Success)
        {
            return;
        }

        UISystem.Instance.OnLoadOK(gameObject);
    }
    /// <summary>
    /// 强化卡牌列表
    /// </summary>
    /// <param name="ret"></param>
    private void OnSuperSelectRes(GameServer.Response ret)
    {
        if (ret.Success)
        {
            enHanceCadCfg = new Dictionary<string, JsonData>();

            // The whole reply is read as a dictionary keyed by its top-level field names, which
            // OnCanShow treats as card ids.
            enHanceCadCfg = JsonMapper.ToObject<Dictionary<string, JsonData>>(ret.Data.ToJson());
        }
    }

    private void OnClickATK()
    {
        // Skips redrawing a tab that is already active; onCardForceMessage and ShowSelectCard
        // invert the flag beforehand when they need a redraw.
        if (m_bCurIsAtk == true)
        {
            return;
        }
        // The next-level widgets are made visible again here; the level-cap branch below hides
        // them.
        HigestGrade.SetActive(false);
        m_labstatic_nextLv.gameObject.SetActive(true);
        m_labstatic_nextATK.gameObject.SetActive(true);
        m_objBG3.gameObject.SetActive(true);
        m_objBG4.gameObject.SetActive(true);
        m_labNextLv.gameObject.SetActive(true);
        m_labNextValue.gameObject.SetActive(true);

        m_bCurIsAtk = true;

        m_sprBtnBgAtk.depth = 2;
        m_sprBtnBgAtk.gameObject.SetActive(true);
        m_sprBtnBgHp.gameObject.SetActive(false);
        m_sprBtnBgHp.depth = 0;

        m_objAtkInfo.SetActive(true);
        m_objHpInfo.SetActive(false);

        if (cardMessage != null)
        {
            CardData baseCard = usercardInfo.BaseCard;
            // The base attack comes from the card's own per-level table. The level is clamped into
            // the array, so a level past its end uses the last entry: level 20 with 16 entries
            // reads index 15.
            int level = Mathf.Clamp(usercardInfo.Level, 0, baseCard.AttackArray.Length - 1);
            int cardforce = baseCard.AttackArray[level];

            // ToJson writes string values with quotes, and Replace strips them, so a CurLv of "3"
            // shows as "Lv.3".
            m_labCurLv.text = "Lv." + cardMessage["AtkInfo"]["CurLv"].ToJson().Replace("\"", "");

            int curLv = int.Parse(cardMessage["AtkInfo"]["CurLv"].ToJson().Replace("\"", ""));

            // The button is shown here and hidden again only at the level cap of 10. A card that
            // has reached 10 on one tab can therefore still be upgraded on the other.
            m_objBtnUpgrade.gameObject.SetActive(true);

            //强化到达封顶，就是级别10,也是达到强化等级的最高级
            if (curLv >= 10)
            {
                m_labstatic_nextLv.gameObject.SetActive(false);
                m_labstatic_nextATK.gameObject.SetActive(false);
                m_objBG3.gameObject.SetActive(false);
                m_objBG4.gameObject.SetActive(false);
                m_labNextLv.gameObject.SetActive(false);
                m_labNextValue.gameObject.SetActive(false);
                HigestGrade.SetActive(true);

                m_objBtnUpgrade.gameObject.SetActive(false);        //到顶了，不能再进行强化
            }

            Debug.LogWarning("attack" + cardforce.ToString() + "----CurAtk" + int.Parse(cardMessage["AtkInfo"]["CurAtk"].ToJson().Replace("\"", "")));

            // The shown attack is the base attack plus the server's enhancement bonus: base 500
            // and CurAtk 30 give 530. The next value uses NextAtk the same way.
            int curforce = cardforce + int.Parse(cardMessage["AtkInfo"]["CurAtk"].ToJson().Replace("\"", ""));
            m_labCurValue.text = curforce.ToString();

            m_labNextLv.text = "Lv." + cardMessage["AtkInfo"]["NextLv"].ToJson().Replace("\"", "");

            int nextforce = cardforce + int.Parse(cardMessage["AtkInfo"]["NextAtk"].ToJson().Replace("\"", ""));
            m_labNextValue.text = nextforce.ToString();

            // The cost reads as have/need: the have label holds the player's total Coins, and the
            // need label is prefixed with "/".
            m_labNeedCoins.text = "/" + cardMessage["AtkInfo"]["Coins"].ToJson().Replace("\"", "");
            m_labHaveCions.text = cardMessage["Coins"].ToJson().Replace("\"", "");

            // The coin row is shown only when the coin cost is above zero.
            if (int.Parse(cardMessage["AtkInfo"]["Coins"].ToJson().Replace("\"", "")) > 0)
            {
                m_objCoins.SetActive(true);
            }
            else
            {
                m_objCoins.SetActive(false);
            }
            // The have label turns red when the cost exceeds the player's total, e.g. a cost of
            // 1000 against 800 coins; equal amounts stay green.
            if (int.Parse(cardMessage["AtkInfo"]["Coins"].ToJson().Replace("\"", "")) > long.Parse(cardMessage["Coins"].ToJson().Replace("\"", "")))
            {
                m_labHaveCions.color = Color.red;
            }
            else
            {
                m_labHaveCions.color = Color.green;
            }

            // Cash is the diamond cost and is handled the same way as coins, with its own row and
            // colour.
            m_labNeedStone.text = "/" + cardMessage["AtkInfo"]["Cash"].ToJson().Replace("\"", "");
            m_labHaveStone.text = cardMessage["Cash"].ToJson().Replace("\"", "");

            if (int.Parse(cardMessage["AtkInfo"]["Cash"].ToJson().Replace("\"", "")) > 0)
            {
                m_objStone.SetActive(true);
            }
            else
            {
                m_objStone.SetActive(false);
            }
            if (int.Parse(cardMessage["AtkInfo"]["Cash"].ToJson().Replace("\"", "")) > long.Parse(cardMessage["Cash"].ToJson().Replace("\"", "")))
            {
                m_labHaveStone.color = Color.red;
            }
            else
            {
                m_labHaveStone.color = Color.green;
            }
        }
        // This runs even when cardMessage is null; ShowMaterials then leaves the slots as they
        // are.
        ShowMaterials();
    }

    /// <summary>
    /// Mirror of OnClickATK for HP: it reads HpInfo, the HP table and CurHp/NextHp, and shares the
    /// same labels, cost rows and level cap of 10.
    /// </summary>
    private void OnClickHP()
    {
        if (m_bCurIsAtk == false)
        {
            return;
        }
        m_labstatic_nextLv.gameObject.SetActive(true);
        m_labstatic_nextHP.gameObject.SetActive(true);
        m_objBG3.gameObject.SetActive(true);
        m_objBG4.gameObject.SetActive(true);
        m_labNextLv.gameObject.SetActive(true);
        m_labNextValue.gameObject.SetActive(true);
        HigestGrade.SetActive(false);

        m_bCurIsAtk = false;

        m_sprBtnBgHp.depth = 2;
        m_sprBtnBgAtk.gameObject.SetActive(false);
        m_sprBtnBgHp.gameObject.SetActive(true);
        m_sprBtnBgAtk.depth = 0;

        m_objHpInfo.SetActive(true);
        m_objAtkInfo.SetActive(false);

        if (cardMessage != null)
        {
            CardData baseCard = usercardInfo.BaseCard;
            int level = Mathf.Clamp(usercardInfo.Level, 0, baseCard.HpArray.Length - 1);
            int cardforce = baseCard.HpArray[level];

            m_labCurLv.text = "Lv." + cardMessage["HpInfo"]["CurLv"].ToJson().Replace("\"", "");

            int curLv = int.Parse(cardMessage["HpInfo"]["CurLv"].ToJson().Replace("\"", ""));

            m_objBtnUpgrade.gameObject.SetActive(true);

            //强化到达封顶，就是级别10,也是达到强化等级的最高级
            if (curLv >= 10)
            {
                m_labstatic_nextLv.gameObject.SetActive(false);
                m_labstatic_nextHP.gameObject.SetActive(false);
                m_objBG3.gameObject.SetActive(false);
                m_objBG4.gameObject.SetActive(false);
                m_labNextLv.gameObject.SetActive(false);
                m_labNextValue.gameObject.SetActive(false);
                HigestGrade.SetActive(true);

                m_objBtnUpgrade.gameObject.SetActive(false);//到顶了，不能再进行强化

            }

            // For example, base HP 1200 and CurHp 80 show 1280.
            int curforce = cardforce + int.Parse(cardMessage["HpInfo"]["CurHp"].ToJson().Replace("\"", ""));
            m_labCurValue.text = curforce.ToString();

            m_labNextLv.text = "Lv." + cardMessage["HpInfo"]["NextLv"].ToJson().Replace("\"", "");

            int nextforce = cardforce + int.Parse(cardMessage["HpInfo"]["NextHp"].ToJson().Replace("\"", ""));
            m_labNextValue.text = nextforce.ToString();

            m_labNeedCoins.text = "/" + cardMessage["HpInfo"]["Coins"].ToJson().Replace("\"", "");
            m_labHaveCions.text = cardMessage["Coins"].ToJson().Replace("\"", "");
            if (int.Parse(cardMessage["HpInfo"]["Coins"].ToJson().Replace("\"", "")) > 0)
            {
                m_objCoins.SetActive(true);
            }
            else
            {
                m_objCoins.SetActive(false);
            }

            if (long.Parse(cardMessage["HpInfo"]["Coins"].ToJson().Replace("\"", "")) > long.Parse(cardMessage["Coins"].ToJson().Replace("\"", "")))
            {
                m_labHaveCions.color = Color.red;
            }
            else
            {
                m_labHaveCions.color = Color.green;
            }

            m_labNeedStone.text = "/" + cardMessage["HpInfo"]["Cash"].ToJson().Replace("\"", "");
            m_labHaveStone.text = cardMessage["Cash"].ToJson().Replace("\"", "");

            if (int.Parse(cardMessage["HpInfo"]["Cash"].ToJson().Replace("\"", "")) > 0)
            {
                m_objStone.SetActive(true);
            }
            else
            {
                m_objStone.SetActive(false);
            }
            if (int.Parse(cardMessage["HpInfo"]["Cash"].ToJson().Replace("\"", "")) > int.Parse(cardMessage["Cash"].ToJson().Replace("\"", "")))
            {
                m_labHaveStone.color = Color.red;
            }
            else
            {
                m_labHaveStone.color = Color.green;
            }
        }
        ShowMaterials();
    }

    /// <summary>
    ///展示强化所需要的材料，下面显示的是对应强化等级的总强化需求
    /// </summary>
    private void ShowMaterials()
    {
        // Picks the Props list of the active tab and fills the six slots in order. With two
        // entries, slots 0 and 1 show materials, and slots 2 to 5 are reset to "0", which hides
        // them.
        if (cardMessage != null)
        {
            JsonData materials;
            if (m_bCurIsAtk)
            {
                // Props are stored per tab, so switching tabs redraws the slots from the other
                // section.
                materials = cardMessage["AtkInfo"]["Props"];
            }
            else
            {
                materials = cardMessage["HpInfo"]["Props"];
            }
            for (int i = 0; i < 6; i++)
            {
                if (materials.Count > i)
                {
                    //给每种道具设置 道具ID，拥有数量，需要数量，是道具，action
                    m_gridItem.transform.GetChild(i).GetComponent<EnhanceMaterial>().Init(materials[i]["PropId"].ToJson(), materials[i]["HaveNum"].ToJson().Replace("\"", ""), materials[i]["NeedNum"].ToJson().Replace("\"", ""), true, null);
                }
                else
                {
                    m_gridItem.transform.GetChild(i).GetComponent<EnhanceMaterial>().Init("0", "0", "0", true, null);
                }
            }


            m_gridItem.Reposition();
        }

    }

    /// <summary>
    /// Opens the card picker and hands it the shared m_SelectElementData together with the filters
    /// OnCanShow and OnCanSelect. The picker's completion callback here only logs the selection
    /// count.
    /// </summary>
    void onSelectCard()
    {
        UISystem.Instance.CreateWindow(
            "GUI/StrengthenRoom/SelectBase", //弹出选择卡牌窗口
            layer =>
            {
                SelectBase select = layer.GetComponent<SelectBase>();

                //设置可选条件
                this.m_SelectElementData.m_IsCanSelectCallback = OnCanSelect;
                this.m_SelectElementData.m_IsCanShowCallback = OnCanShow;

                //初始化编队UI
                select.Init(this.m_SelectElementData,
                    false,
                    true,
                    SelectBase.InterfaceType.eCard,
                    data =>
                    {
                        DebugLog.Log(data.m_strIDs.Count);
                    },
                    -1,
                    "");
            }
            );
    }

    void OnGUIClickDefDetails()
    {
        // The card is looked up by the preview's cardId in Cards only, while the details window
        // itself is opened for usercardInfo.
        UICardElement cardElement = m_pobjElement.GetComponent<UICardElement>();
        UserCardInfo usercard = UserData.Instance.Cards.GetUserCardInfo(cardElement.cardId);
        if (usercard != null)
        {
            CardData baseData = CardDataBase.Instance.GetCardForID(usercard.CardId);
            if (baseData != null)
            {
                CardRuneDetailsWindow.ShowUserCard(this.usercardInfo, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);


            }
        }
        else
        {
            DebugLog.LogWarning("not find usercard...");
        }
    }

    /// <summary>
    /// 设置卡牌可选条件
    /// </summary>
    /// <param name="userID"></param>
    /// <param name="bCheckbox"></param>
    /// <returns></returns>
    bool OnCanShow(string userID, bool bCheckbox)
    {
        UserCardInfo card;
        // bCheckbox picks CardGroup; otherwise Cards is used.
        if (bCheckbox)
        {
            card = UserData.Instance.CardGroup.GetUserCardInfo(userID);
        }
        else
        {
            card = UserData.Instance.Cards.GetUserCardInfo(userID);
        }

        if (card == null)
        {
            return false;
        }
        CardData baseData = CardDataBase.Instance.GetCardForID(card.CardId);
        if (card == null || baseData == null)
        {
            return false;
        }


        // Cards below level 15 are hidden from the picker: level 14 returns false, while level 15
        // goes on to the config check.
        if (card.Level < 15)
        {
            return false;
        }

        if (!enHanceCadCfg.ContainsKey(card.CardId))
        {
            return false;
        }

        return true;
    }

    bool OnCanSelect(string userID, bool bCheckbox)
    {
        // Any shown card may be picked; the filtering is done in OnCanShow.
        return true;
    }

    void OnClickRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/EnhanceRule", delegate (UIMessageBox box)
        {
        });
    }

    void OnClickUpgrade()
    {
        // Repeats ShowSelectCard's lookup, so an upgrade is sent only for a card that still
        // resolves. Otherwise a message box reports that there is no target.
        bool haveSelect = true;
        //点击前先验证是否选择有卡牌
        if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
        {
            haveSelect = false;
        }

        if (UserData.Instance.Cards != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            this.usercardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_SelectElementData.m_strIDs[0]);
        }
        else if (UserData.Instance.CardGroup != null && m_SelectElementData.m_strIDs.Count > 0)
        {
            this.usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }
        if (this.usercardInfo == null)
        {
            haveSelect = false;
        }

        if (!haveSelect)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
            {
                layer.GetComponent<AlphaBox>().Init("没有强化目标", "dialog_sclose"); //提示没有选择卡牌
            });
            return;
        }


        washCard();
    }

    void washCard()
    {
        WWWForm form = new WWWForm();
        // The first selected id is sent; OnClickUpgrade has already checked that it resolves to a
        // card.
        form.AddField("userCardId", this.m_SelectElementData.m_strIDs[0].ToString());  //userCardId
        form.AddField("type", m_bCurIsAtk ? 0 : 1);  //强化的类型0是强化攻击，1是强化生命
        GameServer.Instance.Request("force.php?do=UpgradeCardForce", form, washCardRes);
    }

    void washCardRes(GameServer.Response ret)
    {
        // Card data is requested again and the loading state is ended before success is checked,
        // so a failed upgrade still does both.
        UserData.Instance.RequestUserCards();

        UISystem.Instance.OnLoadOK(gameObject);

        if (!ret.Success)
        {
            return;
        }
        //保存强化结果
        EnhaceRes = ret.Data;

        //强化成功
        UserCardInfo temp = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);



        // Opens the enhancement animation window for the card as it is now found in Cards. The
        // result window follows later through OnEnchantOver and Refresh.
        UISystem.Instance.CreateWindow(
                "GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab",
                layer => {

                    CardRuneBornWindow cardCubeWindow = layer as CardRuneBornWindow;
                    cardCubeWindow.InitEnchant(temp);

                });
    }

    //显示强化结果
    void showWashResult()
    {
        UserCardInfo temp = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult",
                            layer => {
                                StrengthenResult cardCubeWindow = layer.GetComponent<StrengthenResult>();
                                // The server's Level is taken as the level after the upgrade, and
                                // the level before is one less: Level 4 gives 3 to 4.
                                int curLv = int.Parse(EnhaceRes["Level"].ToString());
                                int befLv = curLv - 1;
                                if (m_bCurIsAtk)
                                {
                                    // The old and new values are read from the current and next
                                    // value labels, not from EnhaceRes. Both branches pass the
                                    // same arguments.
                                    cardCubeWindow.InitEnhanceCard(temp.UserCardId, m_bCurIsAtk, m_labCurValue.text, m_labNextValue.text, befLv, curLv);
                                }
                                else
                                {
                                    cardCubeWindow.InitEnhanceCard(temp.UserCardId, m_bCurIsAtk, m_labCurValue.text, m_labNextValue.text, befLv, curLv);
                                }


                            });
    }

    void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Set by OnEnchantOver and consumed by the next Refresh, which then shows the result window.
    /// </summary>
    private bool isEnchantOver = false;
    public void OnEnchantOver()
    {
        isEnchantOver = true;
    }

}
