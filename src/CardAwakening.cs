/*
 * Drives a card awakening screen: the player picks a max-level target card, then a second copy of
 * the same card as material, previews the skill and awakening-level change, and confirms the
 * upgrade with the server. OnLoad fetches the awakenable card ids into cardId_list, which
 * OnCanShow_Select uses to filter the target selection window. Each return to this window goes
 * through OnRefresh to ShowSelectCard, which revalidates m_SelectData and m_MaterialData and
 * rebuilds the left and right card views. After a successful upgrade, OnAwaken stores the old and
 * new values, and a later refresh flagged by OnEnchantOver shows them and resets the target.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardAwakening : UIWindow
{
    public UILabel m_lab_coinNum;

    /// <summary>
    /// Holds the target card's user-card id at m_strIDs[0]; it is filled by the SelectBase window
    /// opened in OnClickSelectCard.
    /// </summary>
    private SelectElementData m_SelectData = new SelectElementData();
    /// <summary>
    /// Holds the material card's user-card id; ShowSelectCard drops it unless it is a single entry
    /// that differs from the target and shares the target's CardId.
    /// </summary>
    private SelectElementData m_MaterialData = new SelectElementData();
    public Transform m_CardparentLeft;
    public Transform m_CardparentRight;
    public GameObject m_objCardLeftDetails;
    public GameObject m_objCardRightDetails;
    public GameObject m_objCardElement;
    /// <summary>
    /// Spawned card views for the left (target) and right (material) slots; clearLeftElement and
    /// clearRightElement destroy them before new ones are built, so each slot holds at most one
    /// view.
    /// </summary>
    private GameObject m_pobjLeftElement;
    private GameObject m_pobjRightElement;
    public JsonData cardIdDate;
    private string cardId;
    /// <summary>
    /// Key/value pairs copied from the AwakingCardInfos response; OnCanShow_Select compares each
    /// key's string form with a card's CardId.
    /// </summary>
    List<DictionaryEntry> cardId_list = new List<DictionaryEntry>();

    /// <summary>
    /// Set by OnPreview and OnAwaken from the server response: the skill strings hold each skill's
    /// SimpleDesc, the level strings the awakening levels as text.
    /// </summary>
    private string oldSkill;
    private string newSkill;
    private string oldLevel;
    private string newLevel;

    /// <summary>
    /// Skill records for the skill given up and the skill gained; showAwakenResult reads them after
    /// the upgrade, so they must still hold what OnAwaken stored.
    /// </summary>
    private SkillData oldSkillDate;
    private SkillData newSkillDate;

    /// <summary>
    /// Set by OnEnchantOver so the next OnRefresh shows the upgrade result instead of revalidating
    /// the selection; OnRefresh clears it again, so the result is shown once.
    /// </summary>
    private bool isEnchantOver = false;    // 是否强化结束

    //=============================================
    protected override void OnLoad(UISystem.Navigation op)
    {
        // Both slots are emptied before the awakenable-card list is requested; the list arrives
        // asynchronously in OnCardAwakening, and until then cardId_list is empty and
        // OnCanShow_Select rejects every card.
        clearLeftElement();
        clearRightElement();
        GameServer.Instance.Request("awakingCard.php?do=GetAwakingCard", null, OnCardAwakening);
        this.m_lab_coinNum.text = UserData.Instance.Info.Coins.ToString();
    }
    //=============================================
    protected override void OnRefresh(UISystem.Navigation op)
    {
        if (isEnchantOver == true)
        {
            isEnchantOver = false;
            showAwakenResult();
        }
        else
        {
            ShowSelectCard();
        }
    }
    //=============================================
    private void OnCardAwakening(GameServer.Response ret)
    {
        if(ret.Success == true)
        {
            cardIdDate = ret.Data["AwakingCardInfos"];
            // The response node is read as a dictionary; its entries are kept as they are, and
            // only their keys are used later.
            foreach (DictionaryEntry data in (IDictionary)cardIdDate)
            {
                cardId_list.Add(data);
            }
        }
    }
    private void OnClickSelectCard()
    {
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", delegate (UIWindow layer)
        {
            SelectBase wnd = layer.GetComponent<SelectBase>();
            m_SelectData.m_IsCanSelectCallback = null;
            // The target window shows only cards passing OnCanShow_Select; no can-select callback
            // is set.
            m_SelectData.m_IsCanShowCallback = OnCanShow_Select;
            wnd.Init(m_SelectData, false, true, SelectBase.InterfaceType.eCard, null);
        });
    }
    //=============================================
    // clearLeftElement
    //=============================================
    void clearLeftElement()
    {
        m_objCardLeftDetails.SetActive(false);
        if (m_pobjLeftElement != null)
        {
            GameObject.Destroy(m_pobjLeftElement);
            m_pobjLeftElement = null;
        }
    }
    //=============================================
    // clearRightElement
    //=============================================
    void clearRightElement()
    {
        m_objCardRightDetails.SetActive(false);
        if (m_pobjRightElement != null)
        {
            GameObject.Destroy(m_pobjRightElement);
            m_pobjRightElement = null;
        }
    }
    //=====================================
    // showSelectCard
    //=====================================
    public void ShowSelectCard()
    {
        // Called from OnRefresh each time this window comes back into view; it rebuilds both slots
        // from scratch and prunes the two id lists so they stay consistent with each other.
        clearLeftElement();
        clearRightElement();

        if (m_SelectData.m_strIDs.Count > 0)
        {
            UserCardInfo userCardInfoL = null;
            // The Cards collection is preferred; CardGroup is consulted only when Cards is null.
            if (UserData.Instance.Cards != null)
            {
                userCardInfoL = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            }
            else if (UserData.Instance.CardGroup != null)
            {
                userCardInfoL = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            }

            // An unknown target id is logged and returns with both slots empty and both lists
            // untouched.
            if (userCardInfoL == null)
            {
                DebugLog.LogError("userCard == null");
                return;
            }
            // A target below CardData.MaxLevel invalidates the whole selection, so the material is
            // dropped with it.
            if (userCardInfoL.Level < CardData.MaxLevel)
            {
                m_SelectData.m_strIDs.Clear();
                m_MaterialData.m_strIDs.Clear();
                return;
            }
            Debug.LogWarning("符合");
            showLeftElement(userCardInfoL);
            // A user card cannot be its own material, so the target id is removed from the
            // material list if it was picked there too.
            if (m_MaterialData.m_strIDs.Contains(m_SelectData.m_strIDs[0]))
            {
                m_MaterialData.m_strIDs.Remove(m_SelectData.m_strIDs[0]);
            }

            // More than one material stops the method with the target shown, the right slot empty
            // and the material list kept as it is.
            if (m_MaterialData.m_strIDs.Count > 1)
            {
                DebugLog.LogError("have err..card Evolution Wash");
                return;
            }
            if (m_MaterialData.m_strIDs.Count == 1)
            {
                UserCardInfo userCardInfoR = null;
                if (UserData.Instance.Cards != null)
                {
                    userCardInfoR = UserData.Instance.Cards.GetUserCardInfo(m_MaterialData.m_strIDs[0]);
                }
                else if (UserData.Instance.CardGroup != null)
                {
                    userCardInfoR = UserData.Instance.CardGroup.GetUserCardInfo(m_MaterialData.m_strIDs[0]);
                }

                if (userCardInfoR == null)
                {
                    DebugLog.LogError("userCard == null: " + m_MaterialData.m_strIDs[0]);
                    m_MaterialData.m_strIDs.Clear();
                    return;
                }
                // The material must be another copy of the same card: with a target of CardId X,
                // only a material whose CardId is also X reaches showRightElement; any other
                // clears the material list.
                if (userCardInfoR.CardId != userCardInfoL.CardId)
                {
                    Debug.LogWarning("!=");
                    m_MaterialData.m_strIDs.Clear();
                    return;
                }
                showRightElement(userCardInfoR);
            }
            else
            {
                m_MaterialData.m_strIDs.Clear();
            }
        }
        else
        {
            m_SelectData.m_strIDs.Clear();
            m_MaterialData.m_strIDs.Clear();
        }
    }
    //=============================================
    // showLeftElement
    //=============================================
    void showLeftElement(UserCardInfo usercardInfo)
    {
        if (usercardInfo == null)
            return;
        Debug.LogWarning("not null");
        m_objCardLeftDetails.SetActive(true);

        // The shared card prefab is cloned under the slot parent at local z -1 with unit scale,
        // and the instance is stored so clearLeftElement can destroy it later.
        var goElement = Instantiate(m_objCardElement);
        m_pobjLeftElement = goElement;
        goElement.transform.parent = m_CardparentLeft;
        goElement.transform.localPosition = new Vector3(0f, 0f, -1f);
        goElement.transform.localScale = new Vector3(1f, 1f, 1f);
        // The object name carries the UserCardId; setCard gets the same id together with the
        // card's level.
        goElement.name = "CardElement_" + usercardInfo.UserCardId;
        goElement.GetComponent<UICardElement>().setCard(usercardInfo.UserCardId, usercardInfo.Level, false, false);
    }
    //=============================================
    // showRightElement
    //=============================================
    void showRightElement(UserCardInfo usercardInfo)
    {
        if (usercardInfo == null)
            return;
        m_objCardRightDetails.SetActive(true);

        // Same construction as the left slot, stored for clearRightElement.
        var goElement = Instantiate(m_objCardElement);
        m_pobjRightElement = goElement;
        goElement.transform.parent = m_CardparentRight;
        goElement.transform.localPosition = new Vector3(0f, 0f, -1f);
        goElement.transform.localScale = new Vector3(1f, 1f, 1f);
        goElement.name = "CardElement_" + usercardInfo.UserCardId;
        goElement.GetComponent<UICardElement>().setCard(usercardInfo.UserCardId, usercardInfo.Level, false, false);
    }
    //=============================================
    private void OnClickSelectMaterial()
    {
        // A target must be picked first, since OnCanShow_Material compares every candidate with
        // m_SelectData.m_strIDs[0] and shows nothing without it.
        if(m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget", "dialog_sclose");
            });
            return;
        }
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", delegate (UIWindow layer)
        {
            SelectBase wnd = layer.GetComponent<SelectBase>();
            m_MaterialData.m_IsCanSelectCallback = null;
            m_MaterialData.m_IsCanShowCallback = OnCanShow_Material;
            wnd.Init(m_MaterialData, false, false, SelectBase.InterfaceType.eCard, null);
        });
    }

    //=============================================
    // OnCanShow_Select
    //=============================================
    bool OnCanShow_Select(string userID, bool bCheckbox)
    {
        UserCardInfo userCardInfo = null;
        // bCheckbox chooses where the id is looked up: CardGroup when true, Cards when false.
        if (bCheckbox)
        {
            userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(userID);
        }
        else
        {
            userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        }
        if (userCardInfo == null)
            return false;
        CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
        if (cardData == null)
            return false;

        // The card passes if any key in cardId_list equals its card data's CardId and it is at max
        // level with an AwakingLevel that is neither empty nor "3"; only the key comparison
        // changes between iterations. With keys {"101", "205"}, a max-level card of CardId "205"
        // at awakening level "1" is shown, while the same card at level "3" is not.
        for(int i = 0; i < cardId_list.Count; i++)
        {
            var kv = cardId_list[i];
            cardId = kv.Key.ToString();
            if (userCardInfo.Level >= CardData.MaxLevel && cardId == cardData.CardId && userCardInfo.AwakingLevel != "" && userCardInfo.AwakingLevel != "3")
            {
                Debug.LogWarning("awake" + userCardInfo.AwakingLevel);
                return true;
            }
        }
        return false;
    }
    //=============================================
    // OnCanShow_Material
    //=============================================
    bool OnCanShow_Material(string userID, bool bCheckbox)
    {
        if (m_SelectData.m_strIDs.Count == 0)
        {
            return false;
        }
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);                // 觉醒卡牌信息
        CardData cardData = userCardInfo == null ? null : Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);     // 觉醒卡牌表

        UserCardInfo card = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);        // 被选择的卡牌信息
        CardData data = Singleton<CardDataBase>.Instance.GetCardForID(card.CardId);                   // 被选择的卡牌表

        if (userCardInfo == null || cardData == null)
            return false;

        if (userCardInfo.Level < CardData.MaxLevel)             // 只有满级的卡牌可以选择
            return false;

        // A candidate is shown only when it is a different user card from the target, has the same
        // CardId, and has a non-empty AwakingLevel other than "3" equal to the target's. For a
        // target at awakening level "2", only other max-level copies at level "2" appear.
        if (m_SelectData.m_strIDs[0] != userID && data.CardId == userCardInfo.CardId && userCardInfo.AwakingLevel != "" && userCardInfo.AwakingLevel != "3" && userCardInfo.AwakingLevel == card.AwakingLevel)
        {
            return true;
        }

        return false;
    }

    //=============================================
    /// 预览结果按钮
    private void OnButtonPreview()
    {
        if (m_SelectData.m_strIDs.Count == 0)                                   // 判断是否有被选择卡牌
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget", "dialog_sclose");
            });
            return;
        }
        if (m_MaterialData.m_strIDs.Count == 0)                                 // 判断是否有材料
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("rushNoStuff", "dialog_sclose");
            });
            return;
        }

        // Only the target id is sent; the material just has to be present locally for the preview.
        WWWForm form = new WWWForm();                                           // 设置信息
        form.AddField("userCardId", m_SelectData.m_strIDs[0].ToString());       // 被选择的卡牌
        GameServer.Instance.Request("awakingCard.php?do=GetUserAwakingCard", form, OnPreview);
    }
    //=============================================
    // 预览使用的接口
    private void OnPreview(GameServer.Response ret)
    {
        if (ret.Success == true)
        {
            // The response supplies the old and new skill ids and awakening levels; the skill ids
            // are resolved through SkillDataBase before the result window opens.
            UserCardInfo card = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);        // 被选择的卡牌信息
            oldSkillDate = Singleton<SkillDataBase>.Instance.GetSkillData(ret.Data["oldSkill"].ToString());       // 放弃的技能
            oldSkill = oldSkillDate.SimpleDesc;
            newSkillDate = Singleton<SkillDataBase>.Instance.GetSkillData(ret.Data["newSkill"].ToString());       // 添加的技能
            newSkill = newSkillDate.SimpleDesc;
            oldLevel = ret.Data["oldAwakingLevel"].ToString();                                  // 当前的觉醒等级
            newLevel = ret.Data["newAwakingLevel"].ToString();                                  // 觉醒后的等级
            UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", (layer) =>
            {
                layer.GetComponent<StrengthenResult>().CardAwekening(card.UserCardId, oldSkillDate, newSkillDate, oldLevel, newLevel);
            });
        }
    }
    //=============================================
    /// 觉醒接口
    private void OnButtonAwaken()
    {
        UserCardInfo card = null;
        if(m_MaterialData.m_strIDs.Count > 0)
        {
            card = UserData.Instance.Cards.GetUserCardInfo(m_MaterialData.m_strIDs[0] + "");     // 当前选中的材料
        }
        // The lock check runs first and only when a material id exists, so a locked material
        // blocks the upgrade before the presence checks below.
        if (card != null && card.Lock == true)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("AwakingCardTip04", "dialog_sclose");
            });
            return;
        }
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget", "dialog_sclose");
            });
            return;
        }
        if (m_MaterialData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("rushNoStuff", "dialog_sclose");
            });
            return;
        }
        // The confirmation box is formatted with the target's card name, and the upgrade is
        // requested only when the callback reports 1, sending the target as awakingUserCardId and
        // the material as delUserCardId.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
        {
            var wnd = layer.GetComponent<AgreeCancelBox>();
            wnd.Init("CardAwakening_SecondConfirmation");
            UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
            wnd.Format(new string[] { cardData.CardName });
            wnd.SetCallback(delegate(int res)
            {
                if (res == 1)
                {
                    WWWForm form = new WWWForm();
                    form.AddField("awakingUserCardId", m_SelectData.m_strIDs[0] + "");
                    form.AddField("delUserCardId", m_MaterialData.m_strIDs[0] + "");
                    GameServer.Instance.Request("awakingCard.php?do=UpgradeUserAwakingCard", form, OnAwaken);
                }
            });
        });
    }
    private void OnAwaken(GameServer.Response ret)
    {
        if(ret.Success == true)
        {
            // The results are stored in fields rather than shown here; they wait for
            // showAwakenResult, which OnRefresh calls once OnEnchantOver has set isEnchantOver.
            UserCardInfo card = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);        // 被选择的卡牌信息
            oldSkillDate = Singleton<SkillDataBase>.Instance.GetSkillData(ret.Data["oldSkill"].ToString());       // 放弃的技能
            oldSkill = oldSkillDate.SimpleDesc;
            newSkillDate = Singleton<SkillDataBase>.Instance.GetSkillData(ret.Data["newSkill"].ToString());       // 添加的技能
            newSkill = newSkillDate.SimpleDesc;
            oldLevel = ret.Data["oldAwakingLevel"].ToString();                                  // 当前的觉醒等级
            newLevel = ret.Data["newAwakingLevel"].ToString();                                  // 觉醒后的等级
            UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate (UIWindow layer)
            {
                (layer as CardRuneBornWindow).InitEnchant(card);
            });
            // Only the material id is cleared; the target id stays so showAwakenResult can still
            // look it up.
            m_MaterialData.m_strIDs.Clear();            // 清空被牺牲卡牌id
        }
    }

    private void OnClickRule()
    {
        UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/CardAwakeningRule", delegate (UIMessageBox box)
        {
        });
    }

    public void showAwakenResult()
    {
        // The target is looked up before the user card and card group refresh requests are issued;
        // the result window gets its UserCardId with the skills and levels stored by OnAwaken.
        UserCardInfo card = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);        // 被选择的卡牌信息
        UserData.Instance.RequestUserCards();
        UserData.Instance.RequestUserCardGroup();
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", (layer) =>
        {
            layer.GetComponent<StrengthenResult>().CardAwekening(card.UserCardId, oldSkillDate, newSkillDate, oldLevel, newLevel);
        });
        // Clearing the target last leaves both id lists empty, so a later ShowSelectCard finds no
        // target and leaves both slots empty.
        m_SelectData.m_strIDs.Clear();
    }
    private void OnGUIClickDefDetailsLeft()
    {
        // Details open only while the slot holds a spawned card view; the id comes from that
        // view's UICardElement.
        if (m_pobjLeftElement != null)
        {
            CardRuneDetailsWindow.ShowUserCard(m_pobjLeftElement.GetComponent<UICardElement>().cardId, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
        }
    }
    private void OnGUIClickDefDetailsRight()
    {
        if (m_pobjRightElement != null)
        {
            CardRuneDetailsWindow.ShowUserCard(m_pobjRightElement.GetComponent<UICardElement>().cardId, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
        }
    }
    public void OnEnchantOver()
    {
        // Only sets the flag; the result is shown on the next OnRefresh.
        isEnchantOver = true;
    }

    private void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
