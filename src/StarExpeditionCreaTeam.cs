/*
 * Lets the player build a card team for an expedition mode, within server-set limits on four-star,
 * five-star and total cards. OnLoad asks the server for those limits, and Init stores the preset
 * flag, the preset group and a change callback before the user's cards are requested. When the
 * card response succeeds, the owned-card loop is filled with cards that pass the star, race and
 * season filters, and the selected-card loop is filled from selectCardID. Every equip or unequip
 * goes through OnGUIClickCardEquip, which checks the limits and keeps selectCardID; ShowCount then
 * recounts from that list. Saving posts the joined card ids to one of two server endpoints, runs
 * the callback on success and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;

public class StarExpeditionCreaTeam : UIWindow
{
    /// <summary>
    /// Race codes that count as selectable under the all-races filter; a card whose base race is
    /// not listed is hidden even when no race is picked.
    /// </summary>
    private readonly List<string> RacesCanSelect = new List<string>(new string[] {"1", "2", "3",
        "4", "5", "6", "98"});
    [HideInInspector]
    public List<selectCard> selectCardID = new List<selectCard>();
    public Transform m_tsfSelectedCardsParent;
    public StarExpeditionSelectCardLoop m_selectedCardsLoop;
    public GameObject m_objCardSeeDetails;
    public CardLoop m_parentCardLoop;
    public UILabel m_card4starCount;
    public UILabel m_card5starCount;
    public UISprite maskSprite;
    [HideInInspector]
    public int card4star;
    public int card4starMax;
    public int card5star;
    public int card5starMax;
    public int cardMax;

    /// <summary>
    /// Invoked by NetRSelectCards only after a save succeeds.
    /// </summary>
    System.Action m_funcOnCardsChanged;

    #region Private
    private string m_strCardsRecord;
    private int m_nWidthRecord;
    private Common.UICardSortType m_eUICardSortType;
    private Common.UIStar m_eCardUIStar;
    private Common.UICardRace m_eUICardRace;
    /// <summary>
    /// Server JSON entries, each read through its "UserCardId" field; used to restore the preset
    /// team and to decide on save whether the selection stays inside the preset group.
    /// </summary>
    private List<JsonData> preCardGroup = new List<JsonData>();
    #endregion Private

    public UIButton m_pobiPreSet;
    /// <summary>
    /// When true, the window edits the preset group: the preset button is hidden, the preset is
    /// restored after loading, saving posts to setPreCard and cancelling closes without a reset
    /// request.
    /// </summary>
    bool isPreset = false;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // Keeps the window in its loading state; OnGetUserCards ends it with OnLoadOK or backs out
        // on failure.
        op.startLoading = true;
        m_parentCardLoop.onFinished = OnDragFinished;

        OnGUISeeDetails(false);

        // The local season filter starts at key 0, so m_SeasionCardNames must contain 0 for the
        // label lookup to succeed.
        m_eSelectSeasion = 0;
        m_stringSeasionSelectName.text = Singleton<CardDataBase>.Instance.m_SeasionCardNames[m_eSelectSeasion];

        GameServer.Instance.Request("/pve.php?do=GetOptionLimit", new WWWForm(), IniCardsMax);
    }
    public void IniCardsMax(GameServer.Response ret)
    {
        // Each value is turned into text and parsed, so a field that is not an integer makes
        // int.Parse throw.
        card4starMax = int.Parse(ret.Body["fourStar"].ToString());
        card5starMax = int.Parse(ret.Body["fiveStar"].ToString());
        cardMax = int.Parse(ret.Body["total"].ToString());
        // The selected loop shows one background slot per allowed card, and ShowCount refreshes
        // the "(n/max)" labels with the new maxima.
        m_selectedCardsLoop.ViewIntilizeCardBG(cardMax);
        ShowCount();
    }

    public void Init(System.Action OnCardsChanged,bool _isPreset,List<JsonData> _preCardGroup)
    {
        isPreset = _isPreset;
        preCardGroup = _preCardGroup;
        if(isPreset)
        {
            m_pobiPreSet.gameObject.SetActive(false);
            if(preCardGroup.Count==0)
            {
            }
        }
        else
        {
            m_pobiPreSet.gameObject.SetActive(true);
        }
        m_funcOnCardsChanged = OnCardsChanged;

        // Init has to run before the card list is built, because setUserCardsLoop and
        // showPreSetCard read isPreset and preCardGroup.
        UserData.Instance.RequestUserCards();
    }

    void OnGetUserCards(GameServer.Response ret)
    {
        // On failure the window backs out on the next tick instead of inside this response
        // handler.
        if (!ret.Success)
        {
            GameClient.Instance.NextTick(
            () =>
            {
                UISystem.Instance.OnWindowLoadFailedAndBackward(this);
            });
            return;
        }

        UISystem.Instance.OnLoadOK(gameObject);
        setUserCardsLoop();
        UpSelectedCardsLoopData();
        // Preset restoration is scheduled through NextTick with 0.5f, after both loops have been
        // built.
        GameClient.Instance.NextTick(showPreSetCard,0.5f);

    }
    /// <summary>
    /// OnClickUnequipAll runs first so the limit counts start at zero, then each preset card is
    /// added to selectCardID before its element is marked as equipped.
    /// </summary>
    void showPreSetCard()
    {
        if(isPreset)
        {
            OnClickUnequipAll();
            for (int i = 0; i < preCardGroup.Count; i++)
            {
                OnGUIClickCardEquip(preCardGroup[i]["UserCardId"].ToString(), true);
                OnGUIEquipCard(preCardGroup[i]["UserCardId"].ToString());
            }
        }
    }
    /// <summary>
    /// Sorting is done by the card store; this method only picks the direction of traversal. The
    /// "Down" sort types walk the ids from first to last, and every other type walks them from last
    /// to first. For example, with store order a, b, c, OrderByHpDown lists a, b, c and OrderByHpUp
    /// lists c, b, a.
    /// </summary>
    void setUserCardsLoop()
    {
        m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails);
        setCardSoft();
        var cards = UserData.Instance.Cards.GetUserCardIDs();

        bool isUp = false;
        if (m_eUICardSortType == Common.UICardSortType.OrderByAttackDown ||
            m_eUICardSortType == Common.UICardSortType.OrderByHpDown ||
            m_eUICardSortType == Common.UICardSortType.OrderByCostDown ||
            m_eUICardSortType == Common.UICardSortType.OrderByLevelDown)
        {
            isUp = true;
        }
        int count = 0;
        // The season of the parent expedition window. When it is above 0, a card is kept only if
        // its comma-separated SeasonCard list contains that number, and count records each such
        // match.
        int select = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season;
        for (int i = isUp ? 0 : cards.Length - 1;
            isUp ? (i < cards.Length) : (i >= 0);
            i += isUp ? 1 : -1)
        {
            var info = UserData.Instance.Cards.GetUserCardInfo(cards[i]);
            // Three filters: the star choice, the race choice and this window's own season choice,
            // m_eSelectSeasion.
            if (info != null && isSelectStar(info.CardId) && isSelectRace(info.CardId)&&IsSelectSeasion(info.BaseCard.SeasonCard))
            {

                    bool isAdd = true;
                if (select > 0)
                {
                    isAdd = false;
                    var strings = info.BaseCard.SeasonCard.Split(',');
                    foreach (var ss in strings)
                    {
                        // Each entry is parsed as an integer, so an entry that is not a number
                        // throws.
                        if (int.Parse(ss) == select)
                        {
                            isAdd = true;
                        count++;
                        }
                    }
                }
                    if (isAdd)
                    {
                        if (info != null && isSelectStar(info.CardId) && isSelectRace(info.CardId) && IsSelectSeasion(info.BaseCard.SeasonCard))
                        {
                            m_parentCardLoop.addCardElement(cards[i], info.Level,
                            selectCardID.Any(a => a.id == cards[i]), true);
                        }
                    }
            }
        }
        // For example, if the parent season is 3 and no owned card lists season 3, nothing was
        // added; a message box is shown and the method returns before recentering and
        // broadcasting.
        if (count == 0 && select > 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
            {
                layer.GetComponent<AlphaBox>().Init("NotExitSeasonCard", "dialog_sclose");
            });
            return;
        }
        m_parentCardLoop.Recenter(true);
        // The current filter values are broadcast to child objects so their controls match the
        // active choices.
        gameObject.BroadcastMessage("OnGUIStar", m_eCardUIStar);
        gameObject.BroadcastMessage("OnGUICardRace", m_eUICardRace);
    }

    /// <summary>
    /// The details panel is hidden together with the cleared list, because the selected card object
    /// it refers to is removed.
    /// </summary>
    void ClearCardsRunes()
    {
        m_parentCardLoop.Clear();
        OnGUISeeDetails(false);
    }
    void OnClickCardSoftElement(int id)
    {
        // The id is the enum value that OnGUIClickSoft registered for each option.
        m_eUICardSortType = (Common.UICardSortType)id;
        ReShowCardsRunes();
    }

    /// <summary>
    /// Each pair of up and down UI options maps to one store sort key; the direction comes from the
    /// loop order in setUserCardsLoop. Any other value resets the UI sort type to get-time order.
    /// </summary>
    void setCardSoft()
    {
        switch (m_eUICardSortType)
        {
            case Common.UICardSortType.OrderByAttackUp:
            case Common.UICardSortType.OrderByAttackDown:
                {
                    UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByAttack);
                }
                break;
            case Common.UICardSortType.OrderByHpUp:
            case Common.UICardSortType.OrderByHpDown:
                {
                    UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByHp);
                }
                break;
            case Common.UICardSortType.OrderByCostUp:
            case Common.UICardSortType.OrderByCostDown:
                {
                    UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByCost);
                }
                break;
            case Common.UICardSortType.OrderByLevelUp:
            case Common.UICardSortType.OrderByLevelDown:
                {
                    UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByLevel);
                }
                break;
            default:
                {
                    UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
                    m_eUICardSortType = Common.UICardSortType.OrderByGetTime;// date为原始
                }
                break;
        }
    }

    void OnClickStarElement(int id)
    {
        m_eCardUIStar = (Common.UIStar)id;
        ReShowCardsRunes();
    }

    void OnClickCardRaceElement(int id)
    {
        m_eUICardRace = (Common.UICardRace)id;
        ReShowCardsRunes();
    }

    /// <summary>
    /// Rebuilds the owned list from scratch and leaves selectCardID unchanged; chosen cards are
    /// marked again from that list.
    /// </summary>
    void ReShowCardsRunes()
    {
        ClearCardsRunes();
        setUserCardsLoop();
    }
    // 判断卡片等级是否符合筛选条件
    bool isSelectStar(string cardID)
    {
        // Otherwise the base card's Star must equal the enum's integer value, and a card with no
        // base data is excluded.
        if (m_eCardUIStar == Common.UIStar.AllStar)
        {
            return true;
        }
        var baseInfo = Singleton<CardDataBase>.Instance.GetCardForID(cardID);
        return baseInfo != null && baseInfo.Star == (int)m_eCardUIStar;
    }

    bool isSelectRace(string cardID)
    {
        var baseInfo = Singleton<CardDataBase>.Instance.GetCardForID(cardID);
        if (m_eUICardRace == Common.UICardRace.AllRace)
        {
            // Race is a string. Under the all-races filter it is checked against RacesCanSelect;
            // for a specific race it is parsed and compared with the enum value, so a race that is
            // not numeric throws there.
            return baseInfo != null && RacesCanSelect.Contains(baseInfo.Race);
        }
        else
        {
            return baseInfo != null && int.Parse(baseInfo.Race) == (int)m_eUICardRace;
        }
    }

    void OnDragFinished()
    {
        // The details panel opens only if the drag left a card selected in the loop.
        if (m_parentCardLoop.SelectCardObj != null)
        {
            OnGUISeeDetails(true);
        }
    }
    // 更新cardSeeDetails的显示与隐藏
    public void OnGUISeeDetails(bool bShow)
    {
        m_objCardSeeDetails.SetActive(bShow);
    }
    // 点击"详细"
    private async void OnGUIClickDefDetails()
    {
        if (!m_parentCardLoop.SelectCardObj)
        {
            return;
        }
        UICardElement element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(element.cardId);
        if (userCardInfo == null || userCardInfo.BaseCard == null)
        {
            DebugLog.LogWarning("cannot find card data...");
            return;
        }
        (await CardRuneDetailsWindow.ShowUserCard(userCardInfo, new CardRuneDetailsWindow.Options()
        {
            seasonSpecific = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season,
            spellDescSpecialMode = true,
        })).onClosed += (btn) =>
        {
            element.updateLock();
        };
    }
    /// <summary>
    /// Looks the card up in CardGroup first and then in Cards. Equipping requires a star of 4 or 5,
    /// room under that star's limit and room under the total. For example, with limits 3/2/4 and
    /// two four-star plus two five-star cards selected, another four-star card passes 2 &lt; 3 but
    /// is refused by 2 + 2 &gt;= 4. Equipping a card that is already selected returns false.
    /// Unequipping returns true once the card is found, even if it was not in the list.
    /// </summary>
    public bool OnGUIClickCardEquip(string cardId, bool isEquip)
    {
        UserCardInfo card = null;
        if (UserData.Instance.CardGroup != null)
        {
            card = UserData.Instance.CardGroup.GetUserCardInfo(cardId.ToString());
        }

        if (card == null && UserData.Instance.Cards != null)
        {
            card = UserData.Instance.Cards.GetUserCardInfo(cardId.ToString());
        }

        if (card == null)
        {
            DebugLog.LogError("usercardInfo == null---: " + cardId.ToString());
            return false;
        }
        // card is non-null here; an id missing from both stores is logged above and returns
        // false.
        var cardData = Singleton<CardDataBase>.Instance.GetCardForID(card.CardId);

        int starTmp = cardData.Star;
        if (isEquip)
        {
            switch (starTmp)
            {
                case 4:
                    {
                        if (card4star >= card4starMax)
                        {
                            return false;
                        }
                        break;
                    }
                case 5:
                    {
                        if (card5star >= card5starMax)
                        {
                            return false;
                        }
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }
            if (card4star + card5star >= cardMax)
            {
                return false;
            }
        }
        if (isEquip && !selectCardID.Any(a => a.id == cardId))
        {
            selectCardID.Add(new selectCard
            {
                id = cardId,
                star = starTmp,
            });

            UpSelectedCardsLoopData();
            ShowCount();
            return true;
        }
        else if (!isEquip)
        {
            // If the id is absent, Find returns null, Remove removes nothing, and the lists are
            // refreshed anyway.
            selectCardID.Remove(selectCardID.Find(x => (x.id == cardId)));

            UpSelectedCardsLoopData();
            ShowCount();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Rebuilds the whole selected loop in selectCardID order, re-registering the click handler
    /// each time. Each card's level is read from Cards.
    /// </summary>
    public void UpSelectedCardsLoopData()
    {
        m_selectedCardsLoop.Init(OnSelectedGUIClickCardEquip);
        m_selectedCardsLoop.Clear();
        for (int i = 0; i < selectCardID.Count; i++)
        {
            m_selectedCardsLoop.AddCardElement(new
                StarExpeditionSelectCardLoop.CardElementStruct
            {
                id = selectCardID[i].id,
                level = UserData.Instance.Cards.GetUserCardInfo(selectCardID[i].id).Level,
                isSelect = true,
            }
            );
        }
        m_selectedCardsLoop.Recenter();
    }
    /// <summary>
    /// Clicking a chosen card opens its details with an Unequip button, and a skill button for
    /// arena-king cards. The method always returns false, so the loop changes nothing by itself;
    /// removal happens when the details window sends OnGUIUnEquipCard. Lookup order here is Cards
    /// first, then CardGroup.
    /// </summary>
    public bool OnSelectedGUIClickCardEquip(string id, bool isEquip)
    {
        if (string.IsNullOrEmpty(id))
        {
            return false;
        }

        UserCardInfo usercardInfo = null;
        if (UserData.Instance.Cards != null)
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(id.ToString());
        }
        if (usercardInfo == null && UserData.Instance.CardGroup != null)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(id.ToString());
        }

        if (usercardInfo == null)
        {
            return false;
        }


        CardRuneDetailsWindow.ButtonType buttonType = CardRuneDetailsWindow.ButtonType.None;
        if (usercardInfo.IsArenaking)
        {
            buttonType = CardRuneDetailsWindow.ButtonType.ConfigureSkill;
        }

        CardRuneDetailsWindow.ShowUserCard(id, CardRuneDetailsWindow.ButtonType.Unequip, buttonType).ContinueWith(task =>
        {
            task.Result.onClosed += btn =>
            {
                if (btn == CardRuneDetailsWindow.ButtonType.Unequip)
                {
                    SendMessageUpwards("OnGUIUnEquipCard", id);
                }
                else if (usercardInfo.IsArenaking && btn == CardRuneDetailsWindow.ButtonType.ConfigureSkill)
                {
                    SendMessageUpwards("OnGUIEditSkill", id);
                }
            };
        });
        return false;
    }
    public void OnSelectedGUISeeDetails(bool bShow)
    {
    }
    /// <summary>
    /// Only marks the element in the owned loop; it does not touch selectCardID, so callers add the
    /// card through OnGUIClickCardEquip first.
    /// </summary>
    void OnGUIEquipCard(string id)
    {
        CardLoop.EquipStruct tmpStruct = new CardLoop.EquipStruct();
        tmpStruct.id = id;
        tmpStruct.equip = true;
        m_parentCardLoop.SendMessage("OnEquipElement", tmpStruct);
        m_parentCardLoop.BroadcastMessage("OnGUIUpCardEquip", id, SendMessageOptions.DontRequireReceiver);
    }
    void OnGUIUnEquipCard(string id)
    {
        // 清除装备
        if (!OnGUIClickCardEquip(id, false))
        {
            return;
        }
        // 更新开牌界面
        CardLoop.EquipStruct tmpStruct = new CardLoop.EquipStruct();
        tmpStruct.id = id;
        tmpStruct.equip = false;
        m_parentCardLoop.SendMessage("OnEquipElement", tmpStruct);
        m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Counts are rebuilt from the list rather than kept incrementally. For example, two four-star
    /// cards with a limit of 3 show "(2/3)".
    /// </summary>
    void ShowCount()
    {
        card4star = selectCardID.Where(a => a.star == 4).Count();
        card5star = selectCardID.Where(a => a.star == 5).Count();
        m_card4starCount.text = "(" + card4star.ToString() + "/" + card4starMax.ToString() + ")";
        m_card5starCount.text = "(" + card5star.ToString() + "/" + card5starMax.ToString() + ")";
    }
    void OnCardSave()
    {
        // An empty team cannot be saved. The mask blocks input during confirmation and is hidden
        // again in OnClickSureCardSave whatever the answer.
        if (selectCardID.Count == 0)
        {
            return;
        }
        maskSprite.gameObject.SetActive(true);
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", layer =>
        {
            var alphaBox = layer.GetComponent<AgreeCancelBox>();
            alphaBox.Init("StarExpeditioSaveCards");
            // The total of four-star and five-star cards equals the team size, because only those
            // stars can be added.
            alphaBox.Format((card5star + card4star).ToString());
            alphaBox.SetCallback(OnClickSureCardSave);
        });
    }

    void OnClickSureCardSave(int ret)
    {
        maskSprite.gameObject.SetActive(false);
        if (ret == 1)
        {
            // Builds "id1_id2_..." and trims the trailing separator. isSameGroup stays true only
            // if every selected id appears in preCardGroup, so it tests a subset: with preset {a,
            // b, c}, selection {a, b} still counts as the same group, while an empty preset makes
            // any selection differ.
            StringBuilder sb = new StringBuilder();
            bool isSameGroup = true;
            for (int i = 0; i < selectCardID.Count; i++)
            {
                sb.Append(selectCardID[i].id.ToString() + "_");
                if (isSameGroup)
                {
                    bool isHave = false;
                    for (int j = 0; j < preCardGroup.Count; j++)
                    {
                        if (preCardGroup[j]["UserCardId"].ToString() == selectCardID[i].id.ToString())
                        {
                            isHave = true;
                        }
                    }
                    if (!isHave)
                    {
                        isSameGroup = false;
                    }

                }
            }

            WWWForm form = new WWWForm();
            form.AddField("CardIds", sb.ToString().TrimEnd('_'));
            // Preset mode always posts to setPreCard with preCard 0. Otherwise a selection inside
            // the preset group is posted directly, and a different one first asks the player,
            // sending preCard 1 if they agree and 0 if not.
            if (isPreset)
            {
                form.AddField("preCard", "0");
                UISystem.Instance.StartLoading(gameObject);
                GameServer.Instance.Request("/pve.php?do=setPreCard", form, NetRSelectCards);
            }
            else
            {
                if (isSameGroup)
                {
                    form.AddField("preCard", "0");
                    UISystem.Instance.StartLoading(gameObject);
                    GameServer.Instance.Request("/pve.php?do=SetUserCardOption", form, NetRSelectCards);
                }
                else
                {
                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", layer =>
                    {
                        var alphaBox = layer.GetComponent<AgreeCancelBox>();
                        alphaBox.Init("UI_StaeExpedition_GroupTips");
                        alphaBox.Format(null);
                        alphaBox.SetCallback((param) =>
                        {
                            if (param == 1)
                            {
                                // The form is captured by the lambda, so the field is added only
                                // after the player answers.
                                form.AddField("preCard", "1");
                            }
                            else
                            {
                                form.AddField("preCard", "0");
                            }
                            UISystem.Instance.StartLoading(gameObject);
                            GameServer.Instance.Request("/pve.php?do=SetUserCardOption", form, NetRSelectCards);
                        });
                    });


                }
            }


        }
    }

    private void NetRSelectCards(GameServer.Response ret)
    {
        // Ends the loading state started before the request. On failure, or on a status other than
        // "1", the window stays open and nothing else happens.
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success && ret.Body["status"].ToString() == "1")
        {
            if (!ret.Success)
            {
                return;
            }
            if (isPreset)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
                {
                    layer.GetComponent<AlphaBox>().Init("UI_StaeExpedition_FinishSetPreGroup", "dialog_sclose");
                });
            }

            // In preset mode a confirmation message is shown first; then the owner's callback runs
            // and the window closes.
            if (m_funcOnCardsChanged != null)
            {
                m_funcOnCardsChanged.Invoke();
            }

            UISystem.Instance.Backward(gameObject);
        }
    }

    private void OnGUIClickSoft()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", layer =>
        {
            var group = layer.GetComponent<SelectGroup>();

            // Each option carries its enum value as its id, which OnClickCardSoftElement casts
            // back; the current sort is highlighted.
            group.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
            group.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
            group.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
            group.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
            group.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
            group.AddElement("cardArrange_9", (int)Common.UICardSortType.OrderByCostUp);
            group.AddElement("cardArrange_10", (int)Common.UICardSortType.OrderByCostDown);
            group.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByLevelUp);
            group.AddElement("cardArrange_3", (int)Common.UICardSortType.OrderByLevelDown);

            group.setSelectElement((int)m_eUICardSortType);

            group.ShowGroup(OnClickCardSoftElement);
        });
    }

    private void OnGUIClickStar()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", layer =>
        {
            var group = layer.GetComponent<SelectGroup>();

            // Option ids are UIStar values that OnClickStarElement casts back.
            group.AddElement("allStartLv", (int)Common.UIStar.All);
            group.AddElement("startLv_1", (int)Common.UIStar.One);
            group.AddElement("startLv_2", (int)Common.UIStar.Two);
            group.AddElement("startLv_3", (int)Common.UIStar.Three);
            group.AddElement("startLv_4", (int)Common.UIStar.Four);
            group.AddElement("startLv_5", (int)Common.UIStar.Five);


            group.setSelectElement((int)m_eCardUIStar);

            group.ShowGroup(OnClickStarElement);
        });
    }

    private void OnGUIClickRaceProperty()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", layer =>
        {
            var group = layer.GetComponent<SelectGroup>();

            // Option ids are UICardRace values that OnClickCardRaceElement casts back.
            group.AddElement("all_races", (int)Common.UICardRace.All);
            group.AddElement("kindom", (int)Common.UICardRace.Kingdom);
            group.AddElement("senlin", (int)Common.UICardRace.Senlin);
            group.AddElement("hell", (int)Common.UICardRace.Hell);
            group.AddElement("manghuan", (int)Common.UICardRace.Manghuan);

            group.AddElement("mozu", (int)Common.UICardRace.Mozu);
            group.AddElement("shenzu", (int)Common.UICardRace.protoss);

            group.setSelectElement((int)m_eUICardRace);

            group.ShowGroup(OnClickCardRaceElement);
        });
    }
    void OnClickUnequipAll()
    {
        // With nothing selected, nothing is refreshed. Otherwise the selected loop, the counts and
        // the owned list are rebuilt so no card stays marked as chosen.
        if (selectCardID.Count == 0)
        {
            return;
        }
        selectCardID.Clear();
        UpSelectedCardsLoopData();
        ShowCount();
        setUserCardsLoop();
    }

    void OnPreset()
    {
        // An empty preset only shows a message. Otherwise the selection is replaced by the preset
        // cards in the same order showPreSetCard uses.
        if(preCardGroup.Count==0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
            {
                layer.GetComponent<AlphaBox>().Init("UI_StaeExpedition_NotSetPreGroup", "dialog_sclose");
            });
            return;
        }
        OnClickUnequipAll();
        for (int i = 0; i < preCardGroup.Count; i++)
        {
            OnGUIClickCardEquip(preCardGroup[i]["UserCardId"].ToString(), true);
            OnGUIEquipCard(preCardGroup[i]["UserCardId"].ToString());
        }
    }

    void OnGUICancel()
    {
        if (!isPreset)
        {
            // Outside preset mode the server is asked to reset, and RequestReset closes the window
            // whatever the response.
            GameServer.Instance.Request("/pve.php?do=ResetPve", new WWWForm(), RequestReset);
        }
        else
        {
            UISystem.Instance.Backward(this.gameObject);
        }
    }

    void RequestReset(GameServer.Response obj)
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    #region 季节关卡
    /// <summary>
    /// Key into m_SeasionCardNames used as the local season filter; -1 selects cards whose
    /// SeasonCard is exactly "0".
    /// </summary>
    private int m_eSelectSeasion = 0;
    public UILabel m_stringSeasionSelectName;
    public void OnGUIClickSeasion()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", layer =>
        {
            var group = layer.GetComponent<SelectGroup>();

            foreach (var s in Singleton<CardDataBase>.Instance.m_SeasionCardNames)
            {
                group.AddElement(s.Value, s.Key, false);
            }
            group.setSelectElement(m_eSelectSeasion);
            group.ShowGroup(OnClickSeasionElement);
        });
    }
    void OnClickSeasionElement(int id)
    {
        // Choosing the season already shown skips the rebuild.
        if (m_eSelectSeasion == id)
        {
            return;
        }
        m_stringSeasionSelectName.text = Singleton<CardDataBase>.Instance.m_SeasionCardNames[id];
        m_eSelectSeasion = id;
        ReShowCardsRunes();
    }

    #endregion
    /// <summary>
    /// For example, with selection -1 only "0" passes; with selection 3, "2,3" passes; with the
    /// default 0, "0" or "0,2" passes, but "2" does not.
    /// </summary>
    private bool IsSelectSeasion(string SeasonCard)
    {
        var strings = new List<string>( SeasonCard.Split(','));
        if (m_eSelectSeasion == -1)
        {
            if (strings.Count == 1 && strings[0] == "0")
            {
                return true;
            }
            else
                return false;
        }
        if (strings.Contains(m_eSelectSeasion.ToString()))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
      /// <summary>
      /// An id and star pair for one chosen card.
      /// </summary>
      public class selectCard
    {
        public string id;
        public int star;
    }
}
