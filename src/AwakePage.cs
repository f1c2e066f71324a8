/*
 * Drives a card-awakening page: it builds one stage row for the base wash stage plus one row per
 * entry in the shared CardGrowthWindow.m_strengAndWashData.WashCardInfos, works out how far the
 * card has already awakened, highlights the next stage and fills the right-hand panel with that
 * stage's costs and materials. RefreshPage has to run first so the row list exists before
 * RefreshStageItemList and RefreshRightPage index into it. Clicking a row only redraws the right
 * panel. Confirming sends a CardWash request on row 0 or a CardEnhancement request on later rows,
 * and on success UpdatePage deducts currency, updates the card and reruns the level, list and
 * panel refresh. Material slots can open an exchange box through OpenExchangePage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class AwakePage : MonoBehaviour
{
    /// <summary>
    /// Guards CreateStageItemList so rows are instantiated once for this component; later refreshes
    /// reuse the same rows.
    /// </summary>
    private bool isFirstEnter = true;

    public StageItemObj m_stageItemObj;
    public GameObject m_grid;
    /// <summary>
    /// Index 0 is the wash stage with no WashCardInfo, and index i+1 holds WashCardInfos[i]. Each
    /// row's GameObject name is its index, so OnClickSkillItem can parse the name back into a
    /// position here.
    /// </summary>
    private List<StageItemObj> m_stageItemlist = new List<StageItemObj>();
    public UILabel          m_skillName;
    /// <summary>
    /// Slot 0 shows regular props (or the first chip) and slot 1 shows limited props (or the second
    /// chip); methods below index both slots directly, so two slots are expected.
    /// </summary>
    public EnhanceMaterial[] m_awardItem;
    public UILabel m_labelCoins;
    public UILabel m_labelCash;

    public GameObject m_stage_1;
    public GameObject m_stage_2;

    public GameObject m_awakeBtn;
    public UIButton   m_awakeBtnBottom;
    public UILabel    m_awakeBtnLabel;

    public UILabel    m_coins;
    public UILabel    m_cash;

    public GameObject m_awakeSucceed;
    public UILabel m_awakeSucceedSkillName;

    public GameObject m_washSucceed;
    public UILabel m_washSucceedSkillName;
    public UILabel m_washSucceedCost;

    /// <summary>
    /// 0 when no awakened skill is matched, otherwise the 1-based position of the card's SkillNew
    /// in WashCardInfos.
    /// </summary>
    private int       m_cardAwakeLevel;
    private int       m_curSelect;
    /// <summary>
    /// Set once every stage is complete; OnClickSkillItem then ignores clicks, and nothing in this
    /// class clears it.
    /// </summary>
    private bool      m_allSkillUnlock;

    /// <summary>
    /// Order matters: the level must be known before rows are highlighted, and the rows must exist
    /// before the right panel reads the selected one.
    /// </summary>
    public void RefreshPage()
    {
        SetCardAwakeLevel();
        CreateStageItemList();
        RefreshStageItemList();
        RefreshRightPage();
    }

    public void CreateStageItemList()
    {
        // Only the first call builds rows; later calls return so rows are not duplicated under
        // m_grid.
        if(!isFirstEnter)return;

        isFirstEnter = false;
        GameObject item = Instantiate(m_stageItemObj.gameObject);
        item.transform.name = "0";
        item.transform.parent = m_grid.transform;
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;
        StageItemObj script = item.transform.GetComponent<StageItemObj>();
        // Row 0 gets no WashCardInfo; RefreshRightPage treats index 0 as the chip-cost wash stage
        // and never reads its m_washCardInfo.
        script.InitItem(null,0);
        m_stageItemlist.Add(script);

        for (int i=0; i<CardGrowthWindow.m_strengAndWashData.WashCardInfos.Length; i++)
        {
            GameObject itemClone = Instantiate(m_stageItemObj.gameObject);
            itemClone.transform.name = (i + 1).ToString();
            itemClone.transform.parent = m_grid.transform;
            itemClone.transform.localScale = Vector3.one;
            itemClone.transform.localPosition = Vector3.zero;
            script = itemClone.transform.GetComponent<StageItemObj>();
            script.InitItem(CardGrowthWindow.m_strengAndWashData.WashCardInfos[i],i+1);
            m_stageItemlist.Add(script);
        }
    }

    public void RefreshStageItemList()
    {
        // Clears the flags of the previous selection before m_curSelect is recomputed.
        m_stageItemlist[m_curSelect].SetSelect(false);
        m_stageItemlist[m_curSelect].SetNext(false);

        // Level 0 covers two cases: a card never washed, and a washed card whose SkillNew matches
        // none of the WashCardInfos skills. Example: SkillNew is set but not in the list, so
        // InspectSkillNew is true, row 1 is selected if enhancement stages exist, and row 0 is
        // marked complete.
        if (m_cardAwakeLevel == 0)
        {
            if (InspectSkillNew())
            {
                if (CardGrowthWindow.m_strengAndWashData.WashCardInfos.Length != 0)
                    m_curSelect = m_cardAwakeLevel+1;
                else
                {
                    // With no enhancement stages the wash row stays selected and its red dot is
                    // hidden.
                    m_curSelect = m_cardAwakeLevel;
                    m_stageItemlist[m_curSelect].m_next.transform.Find("redPoint").gameObject.SetActive(false);
                }
                for (int i = 0; i <= m_cardAwakeLevel; i++)
                    m_stageItemlist[i].SetComplete(true);
            }
            else
                m_curSelect = m_cardAwakeLevel;
            m_stageItemlist[m_curSelect].SetNext(true);
            m_stageItemlist[m_curSelect].SetSelect(true);

        }
        else
        {
            // Example: level 2 with 3 WashCardInfos gives 4 rows and selects row 3; level 3 gives
            // 4, which is not below the count, so every stage is unlocked and the last row stays
            // current without next or select highlights.
            m_curSelect = m_cardAwakeLevel+1;
            if (m_curSelect >= m_stageItemlist.Count)
            {
                m_allSkillUnlock = true;
                m_curSelect = m_cardAwakeLevel ;
            }
            else
            {            
            m_stageItemlist[m_curSelect].SetNext(true);
            m_stageItemlist[m_curSelect].SetSelect(true);
            }
            for (int i = 0; i <= m_cardAwakeLevel; i++)
                    m_stageItemlist[i].SetComplete(true);
        }

    }

    /// <summary>
    /// Leaves m_cardAwakeLevel as it was when the card has no SkillNew or when SkillNew matches
    /// none of the stages; only a non-user card forces it to 0.
    /// </summary>
    public void SetCardAwakeLevel()
    {
        if (!CardGrowthWindow.m_fromUserCardInfo)
        {
            m_cardAwakeLevel = 0;
            return;
        }

        if (!InspectSkillNew())
            return;

        for (int index = 0; index < CardGrowthWindow.m_strengAndWashData.WashCardInfos.Length; index++)
        {

            if (CardGrowthWindow.m_strengAndWashData.WashCardInfos[index].Skill ==
                CardGrowthWindow.m_userCardInfo.SkillNew)
            {
                // The first matching stage wins, and the +1 skips the wash row at index 0.
                m_cardAwakeLevel = index+1;
                return;
            }
        }
    }

    public void RefreshRightPage()
    {
        // Everything below describes the currently selected row.
        m_skillName.text = m_stageItemlist[m_curSelect].m_stageDescribe.text;

        // m_stage_1 is shown for stages not yet reached (and for row 0 while the level is 0),
        // m_stage_2 for completed ones. Example: at level 1, selecting row 2 shows m_stage_1 and
        // selecting row 1 shows m_stage_2.
        if ((m_cardAwakeLevel == 0)&&(m_curSelect == 0))
        {
            m_stage_1.SetActive(true);
            m_stage_2.SetActive(false);
        }
        else if (m_curSelect > m_cardAwakeLevel)
        {
            m_stage_1.SetActive(true);
            m_stage_2.SetActive(false);
        }
        else
        {
            m_stage_1.SetActive(false);
            m_stage_2.SetActive(true);
        }
        m_awakeBtn.SetActive(CheckCanLevelUp());
        // Both slots start hidden and are shown again only by the loops below.
        m_awardItem[0].gameObject.SetActive(false);
        m_awardItem[1].gameObject.SetActive(false);

        // Stages that offer limited props pre-select slot 1, others slot 0; OnClickConfirmBtn
        // later reads slot 1's m_confirm to decide which prop set is spent.
        if (m_stageItemlist[m_curSelect].m_washCardInfo != null
            && m_stageItemlist[m_curSelect].m_washCardInfo.LimitProps != null
            && m_stageItemlist[m_curSelect].m_washCardInfo.LimitProps.Count > 0)
        {
            m_awardItem[0].SetChickActive(false);
            m_awardItem[1].SetChickActive(true);
        }
        else
        {
            m_awardItem[0].SetChickActive(true);
            m_awardItem[1].SetChickActive(false);
        }
        if (m_curSelect > 0)   //道具
        {       
            // Each Props entry re-initialises slot 0, so when there are several entries only the
            // last one stays on screen.
            foreach (DictionaryEntry item in (IDictionary)m_stageItemlist[m_curSelect].m_washCardInfo.Props)//道具
            {
                // The held count comes from UserProp as a string and defaults to "0"; the entry's
                // value is passed as the required amount.
                string limit="";
                if (CardGrowthWindow.m_strengAndWashData.UserProp.ContainsKey(item.Key.ToString()))
                {
                    limit = CardGrowthWindow.m_strengAndWashData.UserProp[item.Key.ToString()];
                }
                else
                    limit = "0";

                m_awardItem[0].gameObject.SetActive(true);           
                m_awardItem[0].Init(item.Key.ToString(), limit, item.Value.ToString(), true, OpenExchangePage);

                m_awardItem[0].m_flagBg.SetActive(false);
                m_awardItem[0].m_dataLab.gameObject.SetActive(false);
            }
            
            m_coins.text = m_stageItemlist[m_curSelect].m_washCardInfo.Coins.ToString();
            m_cash.text = m_stageItemlist[m_curSelect].m_washCardInfo.Cash.ToString();
            // Without limited props the method ends here, leaving slot 1 hidden.
            if (m_stageItemlist[m_curSelect].m_washCardInfo.LimitProps == null)
                return;
            foreach (DictionaryEntry item in (IDictionary)m_stageItemlist[m_curSelect].m_washCardInfo.LimitProps) //限定道具
            {
                string limit;
                if (CardGrowthWindow.m_strengAndWashData.UserProp.ContainsKey(item.Key.ToString()))
                {
                    limit = CardGrowthWindow.m_strengAndWashData.UserProp[item.Key.ToString()];
                }
                else
                    limit = "0";

                m_awardItem[1].gameObject.SetActive(true);
                m_awardItem[1].Init(item.Key.ToString(), limit, item.Value.ToString(), true, OpenExchangePage);
                // Appends the localized end text to the limited prop's date.
                m_awardItem[1].m_dataLab.text = m_stageItemlist[m_curSelect].m_washCardInfo.LimitDate + LanguageSystem.Instance.IDTable.GetUIString("CardAwake_End");
            }

            
        }
        else   //芯片
        {
            // Row 0 costs come from WashNormalFirst for a first wash or a non-user card and from
            // WashNormalLast once the card already has a skill.
            int haveNum = 0;
            if (CardGrowthWindow.m_fromUserCardInfo)
            {
                if (!InspectSkillNew())
                {
                    m_coins.text = CardGrowthWindow.m_strengAndWashData.WashNormalFirst.Coins.ToString();
                    m_cash.text = CardGrowthWindow.m_strengAndWashData.WashNormalFirst.Cash.ToString();

                    haveNum = CardGrowthWindow.m_strengAndWashData.WashNormalFirst.Chips;
                }
                else
                {
                    m_coins.text = CardGrowthWindow.m_strengAndWashData.WashNormalLast.Coins.ToString();
                    m_cash.text = CardGrowthWindow.m_strengAndWashData.WashNormalLast.Cash.ToString();
                    haveNum = CardGrowthWindow.m_strengAndWashData.WashNormalLast.Chips;
                }
            }
            else
            {
                m_coins.text = CardGrowthWindow.m_strengAndWashData.WashNormalFirst.Coins.ToString();
                m_cash.text = CardGrowthWindow.m_strengAndWashData.WashNormalFirst.Cash.ToString();

                haveNum = CardGrowthWindow.m_strengAndWashData.WashNormalFirst.Chips;
            }
            int i = 0;
            // One slot per UserCardChip entry, with i counting slots; the chosen chip cost is
            // passed as the third argument.
            foreach (DictionaryEntry item in (IDictionary)CardGrowthWindow.m_strengAndWashData.UserCardChip)
            {
                m_awardItem[i].gameObject.SetActive(true);
                m_awardItem[i].Init(item.Key.ToString(), item.Value.ToString(), haveNum.ToString(), false, null);
                m_awardItem[0].m_flagBg.SetActive(false);
                m_awardItem[0].m_dataLab.gameObject.SetActive(false);
                ++i;
            }
        }
    }

    /// <summary>
    /// Asks the server for exchange options for the clicked prop, then opens the exchange box with
    /// both the prop data and the response; nothing is shown when the request fails.
    /// </summary>
    public void OpenExchangePage(JsonData item)
    {
        WWWForm form = new WWWForm();
        form.AddField("PropId", item["PropId"].ToString());
        GameServer.Instance.Request("/strengandwash.php?do=GetPropChangeInfoById", form, (res) =>
        {
            if (res.Success)
            {
                UISystem.Instance.CreateMessageBox("GUI/CardAwake/UICardAwakeMaterialExchangeMessageBox",
                    (box) =>
                    {
                        box.GetComponent<CardAwakeMaterialExchangeMessageBox>().InitMessageBox(item, res);
                    }
                    );
            }
        }
                );
    }

    /// <summary>
    /// True only for a user card whose SkillNew is neither empty nor "0".
    /// </summary>
    private bool InspectSkillNew()
    {
        if (!CardGrowthWindow.m_fromUserCardInfo)
            return false;

        if (CardGrowthWindow.m_userCardInfo.SkillNew == ""
            || CardGrowthWindow.m_userCardInfo.SkillNew == "0")
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 当前选中道具大于已学技能等级时 可编辑
    /// </summary>
    /// <returns></returns>
    public bool CheckCanLevelUp()
    {
        // Base cards shown without user info can never be awakened here.
        if (!CardGrowthWindow.m_fromUserCardInfo)
            return false;

        // Example: at level 1, row 2 returns true and row 3 false; row 1 at level 0 also needs an
        // existing skill.
        if (m_curSelect - m_cardAwakeLevel == 1)
        {
            if (!InspectSkillNew())
                return false;
            return true;
        }
        // Row 0 of a card at level 0 allows a wash, whether or not it was washed before.
        if (m_curSelect == 0 && m_cardAwakeLevel == 0)
            return true;
        return false;
    }

    public void OnClickSkillItem(GameObject obj)
    { 
        // Row names are their list indices, set in CreateStageItemList.
        int index = int.Parse(obj.transform.name);
        if (m_curSelect == index|| m_allSkillUnlock) return;

        m_stageItemlist[m_curSelect].SetSelect(false);
        m_stageItemlist[index].SetSelect(true);
        m_curSelect = index;
        RefreshRightPage();
    }

    public void OnClickSkillBtn()
    {
        // Stage rows show the skill that stage grants; row 0 opens a description built from
        // SkillConf instead.
        if (m_curSelect > 0)
        {
            if (CardGrowthWindow.m_fromUserCardInfo)
            {           
                CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options
                {
                    spellUltima = m_stageItemlist[m_curSelect].m_washCardInfo.Skill //技能ID
                };

                CardRuneDetailsWindow.ShowUserCard(CardGrowthWindow.m_userCardInfo, options);
            }
            else
            {
                // Base cards are shown by card id with the stage skill passed directly.
                CardRuneDetailsWindow.ShowBaseCard(CardGrowthWindow.m_cardinfo.CardId, 15, m_stageItemlist[m_curSelect].m_washCardInfo.Skill, "", 0, 0);
            }
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole",
                           (layer) =>
                           {
                               CommonRole role = layer.GetComponent<CommonRole>();
                               role.CardAwakeSkillDes(CardGrowthWindow.m_strengAndWashData.SkillConf);
                           }
                           );

            //显示奖励技能内容
        }
    }

    public void OnClickConfirmBtn()
    {
        // Both the wash and enhancement requests carry the card id from this form.
        WWWForm form = new WWWForm();
        form.AddField("UserCardId", CardGrowthWindow.m_userCardInfo.UserCardId);
        if (m_curSelect == 0)   //洗牌
        {
            // The button message stays disabled until the response arrives and is re-enabled on
            // success or failure, so one click sends one request.
            m_awakeBtnBottom.transform.GetComponent<UIButtonMessage>().enabled = false;
            GameServer.Instance.Request("/strengandwash.php?do=CardWash", form, (res) =>
            {
                if (res.Success)
                    {
                        int haveNum;
                        var skill = Singleton<SkillDataBase>.Instance.GetSkillData(res.Data["SkillNew"].ToString());
                        // Checked before UpdatePage changes the card, so it tells whether a skill
                        // existed before this wash.
                        if (InspectSkillNew())  //之前已解锁技能
                        {
                            haveNum = CardGrowthWindow.m_strengAndWashData.WashNormalLast.Chips;
                            m_awakeSucceedSkillName.text = skill.Name;
                            m_awakeSucceed.SetActive(true);
                            GameClient.Instance.NextTick(() => { m_awakeSucceed.SetActive(false); }, 2);
                        }
                        else   //首次洗牌
                        {
                            haveNum = CardGrowthWindow.m_strengAndWashData.WashNormalFirst.Chips;
                            m_washSucceedSkillName.text = skill.Name;
                            m_washSucceedCost.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CardAwake_CostChange"), new string[] { CardGrowthWindow.m_cardinfo.Cost.ToString(), CardGrowthWindow.m_cardinfo.EvoCost.ToString() });
                            m_washSucceed.SetActive(true);
                            GameClient.Instance.NextTick(() => { m_washSucceed.SetActive(false); }, 2);

                        }
                        // Each chip count becomes the number shown in slot i's m_labNum minus
                        // haveNum, the chips this wash uses. Example: 10 shown and haveNum 3
                        // stores 7.
                        for (int i = 0; i < CardGrowthWindow.m_strengAndWashData.UserCardChip.Count; i++)
                        {
                            CardGrowthWindow.m_strengAndWashData.UserCardChip[i] = 
                                int.Parse(m_awardItem[i].m_labNum.text) - haveNum;
                        }
                        CardGrowthWindow.m_userCardInfo.WashTime = int.Parse(res.Data["WashTime"].ToString());
                        UpdatePage(res);
                    }
                    m_awakeBtnBottom.transform.GetComponent<UIButtonMessage>().enabled = true;
                }
                );
        }
        else   //增幅
        {
            // Enhancement first asks for confirmation; the request is only sent when the box
            // reports 2.
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab",
            UILayer.ZOrder.Layer_MessageBox_Medium,
            (layer) =>
            {
                string confirm = LanguageSystem.Instance.IDTable.GetUIString("Use");

                var box = layer.GetComponent<PropConsumeBox>();
                string itemId;
                string itemNum;
                // Whichever slot is checked decides which prop and amount the prompt names.
                if (m_awardItem[1].m_confirm.activeSelf)
                {
                    itemId = m_awardItem[1].m_propId;
                    itemNum = m_awardItem[1].m_needcount;
                }
                else
                {
                    itemId = m_awardItem[0].m_propId;
                    itemNum = m_awardItem[0].m_needcount;
                }
                string consumeString = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CardAwake_ConcumesTips"), new string[] { itemNum });
                // The icon is placed differently for the "en" language setting.
                if (GameClient.Instance.m_strLanguage == "en")
                {
                    box.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-36, 62, box.m_texPropIcon.transform.localPosition.z);
                }
                else
                {
                        box.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-18, 52, box.m_texPropIcon.transform.localPosition.z);
                }
                box.m_labContent.gameObject.transform.localPosition = new Vector3(-216, 24, box.m_texPropIcon.transform.localPosition.z);
                box.Init(consumeString, itemId,
                    true, "", confirm,
            (ret) =>
            {
                if (ret == 2)
                {
                    m_awakeBtnBottom.transform.GetComponent<UIButtonMessage>().enabled = false;
                    // Level and the optional Type 2 (limited props) are added only after
                    // confirmation.
                    form.AddField("Level", m_curSelect);
                    if (m_awardItem[1].m_confirm.activeSelf)
                        form.AddField("Type", 2);     //使用limit_prop

                    GameServer.Instance.Request("/strengandwash.php?do=CardEnhancement", form, (res) =>
                    {
                        if (res.Success)
                        {

                            var skill = Singleton<SkillDataBase>.Instance.GetSkillData(res.Data["SkillNew"].ToString());
                            m_awakeSucceedSkillName.text = skill.Name;

                            // Local prop counts are reduced by the required amounts of whichever
                            // set was spent, in step with the request's Type.
                            if (m_awardItem[1].m_confirm.activeSelf)
                            {
                                foreach (DictionaryEntry item in (IDictionary)m_stageItemlist[m_curSelect].m_washCardInfo.LimitProps)
                                {
                                    CardGrowthWindow.m_strengAndWashData.UserPropOnValueChange(item.Key.ToString(), -int.Parse(item.Value.ToString()));
                                }
                            }
                            else
                            {
                                foreach (DictionaryEntry item in (IDictionary)m_stageItemlist[m_curSelect].m_washCardInfo.Props)
                                {
                                    CardGrowthWindow.m_strengAndWashData.UserPropOnValueChange(item.Key.ToString(), -int.Parse(item.Value.ToString()));
                                }
                            }

                            m_awakeSucceed.SetActive(true);
                            GameClient.Instance.NextTick(() => { m_awakeSucceed.SetActive(false); }, 3);
                            UpdatePage(res);
                        }
                        m_awakeBtnBottom.transform.GetComponent<UIButtonMessage>().enabled = true;
                    }
                    );
                }
            }
            );
            }
            );
        }

    }

    private void UpdatePage(GameServer.Response res)
    {
        // The response reports the amounts charged, which are subtracted from the local totals.
        UserData.Instance.Info.Coins -= int.Parse(res.Data["Coins"].ToString());
        UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
        // The card must hold the new SkillNew before SetCardAwakeLevel recomputes the level below.
        CardGrowthWindow.m_userCardInfo.UpdateCard(res.Data["SkillNew"].ToString(), false);

        var cardGrowth = UISystem.Instance.FindWindow<CardGrowthWindow>();
        cardGrowth.RefreshCardObject();
        cardGrowth.UpdateCurrency();
        UserData.Instance.RequestUserCards();
        SetCardAwakeLevel();
        RefreshStageItemList();
        RefreshRightPage();
    }

    public void OnClickChick(GameObject obj)
    {
        // Switching only applies when the stage offers limited props, so slot 1 is visible.
        if (!m_awardItem[1].gameObject.activeSelf)
            return;
        // Clicking the slot that is already checked does nothing; otherwise both slots flip.
        if (obj.transform.parent.GetComponent<EnhanceMaterial>().m_confirm.activeSelf)
            return;
        m_awardItem[0].OnClickChick();
        m_awardItem[1].OnClickChick();
    }
}
