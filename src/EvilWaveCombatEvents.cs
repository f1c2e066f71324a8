/*
 * Builds the combat screen for a map step from the server's JSON. Init stores the data, fills the
 * token, score and prop labels from the shared data center, sets the support button state, lays
 * out the defending and attacking cards, and creates the selection sockets. Card picking goes
 * through a selection box; its confirm callback fills the sockets in order and switches the fight
 * button art once the minimum count is reached. The support flow requests extra cards, subtracts
 * the prop cost locally and re-runs Init with the reply. Starting a fight sends the joined user
 * card ids of the filled sockets and, on a win, returns to the map.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

/// <summary>
/// 远征战斗界面
/// </summary>
public class EvilWaveCombatEvents : UIWindow
{
    /// <summary>
    /// 标题
    /// </summary>
    [SerializeField] private UILabel TitleLabel;
	
    /// <summary>
    /// 卡牌的预制
    /// </summary>
    [SerializeField] private GameObject CardPrefab;
	
    /// <summary>
    /// 防守卡的容器
    /// </summary>
    [SerializeField] private UIGrid Def_CardGrid;
	
    /// <summary>
    /// 自己的卡容器
    /// </summary>
    [SerializeField] private UIGrid My_CardGrid;
	
    /// <summary>
    /// 自己可以选择的卡的容器
    /// </summary>
    [SerializeField] private UIGrid My_Select_CardGrid;
	
    /// <summary>
    /// 防守卡的数量
    /// </summary>
    [SerializeField] private UILabel Def_CardCout;
	
    /// <summary>
    /// 自己的卡数量
    /// </summary>
    [SerializeField] private UILabel My_CardCount;
	
    /// <summary>
    /// 卡牌栏的prefab
    /// </summary>
    [SerializeField] private GameObject CardSocketPrefab;
	
    /// <summary>
    /// 代币
    /// </summary>
    [SerializeField] private UILabel TokensLabel;
	
    /// <summary>
    /// 积分
    /// </summary>
    [SerializeField] private UILabel IntegralLabel;
	
    /// <summary>
    /// 灰色的战斗按钮
    /// </summary>
    [SerializeField] private GameObject UnableCombatButtonBg;
	
    /// <summary>
    /// 亮色的战斗按钮
    /// </summary>
    [SerializeField] private GameObject EnableCombatButtonBg;
	
    /// <summary>
    /// 卡牌栏列表
    /// </summary>
    private readonly List<EvilWaveCombatCardSocket> CardSockets = new List<EvilWaveCombatCardSocket>();

    /// <summary>
    /// Server data for the current step; every read goes through its stepInfo object, and it is
    /// replaced each time Init runs again after a support request.
    /// </summary>
    private JsonData m_JsonData;
	
    /// <summary>
    /// 要求选择卡牌的最小数量
    /// </summary>
    private int minSelectCount;

    #region 助战相关

    /// <summary>
    /// 助战按钮
    /// </summary>
    public GameObject SupportBtn;

    /// <summary>
    /// 助战按钮状态集合
    /// </summary>
    public UITexture[] SupportBtnState;

    /// <summary>
    /// 持有良知数量
    /// </summary>
    public UILabel PropNumLabel;

    /// <summary>
    /// 消耗良知数量
    /// </summary>
    public UILabel ConsumePropNumLabel;
	
    /// <summary>
    /// 助战文字说明
    /// </summary>
    public UILabel SupportLabel;

    /// <summary>
    /// 消耗良知的属性
    /// </summary>
    public GameObject consumeProp;
	
    /// <summary>
    /// 奖励卡的信息
    /// </summary>
    private JsonData awardData;
	
    /// <summary>
    /// 持有良知数量
    /// </summary>
    private string propNum;
	
    /// <summary>
    /// 可以助战？
    /// </summary>
    private bool isCanSupport;

    /// <summary>
    /// 获取额外手牌的次数
    /// </summary>
    private string addCardTimes;

    /// <summary>
    /// 可选择的列表
    /// </summary>
    private JsonData selectCardDate;
	
    /// <summary>
    /// 可以选择额外卡？
    /// </summary>
    private bool isAddCardTimes;

    /// <summary>
    /// 已经选择额外卡？
    /// </summary>
    private bool isSelectAddCard;

    /// <summary>
    /// 已经选择的额外卡id
    /// </summary>
    private string selectAddCard;


    #endregion


    #region 初始化

    /// <summary>
    /// Nothing is set up on load; the window is filled only when a caller passes step data to Init.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {

    }

    /// <summary>
    /// Can run more than once, for example from OnSupport with fresh data; both card grids and the
    /// sockets are rebuilt, because each builder first destroys the grid's existing children.
    /// </summary>
    public void Init(JsonData data)
    {
        m_JsonData = data;
        TitleLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.StepInfo.StepName;
        // Kept as text; OnClickSupport and OnSupport parse it to compare with and subtract from
        // the shared PropNum.
        propNum = m_JsonData["stepInfo"]["AddCardsPropNum"].ToString();
        ConsumePropNumLabel.text = m_JsonData["stepInfo"]["AddCardsPropNum"].ToString();
        OnMapDataChanged();
    
        // Set only when the value's text is exactly "True"; any other text hides the support
        // button in CurrentSupportStatus.
        isCanSupport = m_JsonData["stepInfo"]["AddCards"].ToString() == "True";
        //返回了额外可选择的卡，说明已经请求过，那么已经请求过了说明上面的isAddCardTimes也是true了，所以可以直接取值用
        if (m_JsonData["stepInfo"].Contains("ExtraCards"))
        {
            // Must be assigned before CurrentSupportStatus runs, because that method opens the
            // selection box only when this list is present.
            selectCardDate = m_JsonData["stepInfo"]["ExtraCards"];
        }

        // Runs before the attacking grid is built, because InitGridCards reads isSelectAddCard and
        // isAddCardTimes to mark the last attacking card as the support card.
        CurrentSupportStatus();
        InitGridCards(Def_CardGrid, Def_CardCout, m_JsonData["stepInfo"]["DefCards"], false);
        InitGridCards(My_CardGrid, My_CardCount, m_JsonData["stepInfo"]["AtkCards"],true);
        // Built last; it reads the min and max attack card counts and resets minSelectCount.
        InitCardSockets();
    }

    #endregion

    #region 助战相关



    /// <summary>
    /// 获取额外的助战情况
    /// </summary>
    private void CurrentSupportStatus()
    {
        //未提供助战
        if (!isCanSupport)
        {
            // Only hides the button; the state textures, label and cost row below are still set.
            SupportBtn.SetActive(false);
        }
       
        //有获取额外手牌那么isAddCardTimes == true
        if (m_JsonData["stepInfo"].Contains("AddCardTimes"))
        {
            // Only the key's presence counts; its value is read further down as addCardTimes.
            // Nothing in this method sets the flag back to false.
            isAddCardTimes = true;
        }

        //已经选择过额外手牌更改变量
        if (m_JsonData["stepInfo"].Contains("SelectAddCard"))
        {
            // A value of "1" marks the extra card as already chosen, and "0" together with an
            // ExtraCards list reopens the selection box at once. Any other value leaves both flags
            // unchanged.
            selectAddCard = m_JsonData["stepInfo"]["SelectAddCard"].ToString();
            if (selectAddCard == "1")
            {
                isSelectAddCard = true;
            }
            if (selectAddCard == "0" && selectCardDate != null)
            {                
                    UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveSelectSupportCard", layer =>
                        {
                            layer.GetComponent<EvilWaveSelectSupportCard>().init(selectCardDate);
                        });
            }
        }

        // Three button states: support not yet requested shows texture 1 and the cost row,
        // requested but no card chosen shows texture 2, and both flags set shows texture 0.
        if (!isAddCardTimes)
        {
            SupportBtnState[0].gameObject.SetActive(false);
            SupportBtnState[1].gameObject.SetActive(true);
            SupportBtnState[2].gameObject.SetActive(false);
            SupportLabel.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Support");
            consumeProp.SetActive(true);
        }
        else if (isAddCardTimes && !isSelectAddCard)
        {
            //获取可领取额外手牌次数
            addCardTimes = m_JsonData["stepInfo"]["AddCardTimes"].ToString();
            SupportBtnState[0].gameObject.SetActive(false);
            SupportBtnState[1].gameObject.SetActive(false);
            SupportBtnState[2].gameObject.SetActive(true);
            SupportLabel.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_SelectSupport");
            consumeProp.SetActive(false);
        }
        else
        {
            SupportBtnState[0].gameObject.SetActive(true);
            SupportBtnState[1].gameObject.SetActive(false);
            SupportBtnState[2].gameObject.SetActive(false);
            SupportLabel.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Supported");
            consumeProp.SetActive(false);
        }
    }

    /// <summary>
    /// 获取额外的助战卡
    /// </summary>
    private void OnCanSelectCard()
    {
        // Does nothing when the last data carried no ExtraCards list.
        if (selectCardDate == null) return;
            UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveSelectSupportCard", layer =>
            {
                layer.GetComponent<EvilWaveSelectSupportCard>().init(selectCardDate);
            });
    }



    #endregion

    #region 事件处理

    /// <summary>
    /// 当地图数据改变
    /// </summary>
    private void OnMapDataChanged()
    {
        // Reads the shared map data at the moment of the call, so OnSupport lowers PropNum before
        // re-running Init in order for the label to show the spent props.
        TokensLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Tokens.ToString();
        IntegralLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Integral.ToString();
        PropNumLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum.ToString();
    }

    /// <summary>
    /// 初始化卡牌槽
    /// </summary>
    private void InitCardSockets()
    {
        // Both counts arrive as text; a value that is not an integer makes int.Parse throw.
        int min = int.Parse(m_JsonData["stepInfo"]["minAtkCardsNum"].ToString());
        int max = int.Parse(m_JsonData["stepInfo"]["maxAtkCardsNum"].ToString());

        // SelectedCallback and OnClickFight compare the number of filled sockets against this
        // value.
        minSelectCount = min;

        // When min exceeds max, the error is logged and the existing sockets are kept.
        if (min > max)
        {
            DebugLog.LogError("后台返回的最小数量大于最大数量");
            return;
        }
		
        while (My_Select_CardGrid.transform.childCount > 0)
        {
            Transform child = My_Select_CardGrid.transform.GetChild(0);
            // Detaching first is needed because Destroy takes effect only at the end of the frame;
            // without it childCount would never drop and the loop would not end.
            child.parent = null;
            Destroy(child.gameObject);
        }

        CardSockets.Clear();

        // Creates max sockets, and the first min are built as required. For example, min 3 and max
        // 5 gives three required sockets and two optional ones.
        for (int i = 0; i < max; i++)
        {
            GameObject go = Instantiate(CardSocketPrefab, My_Select_CardGrid.transform);
            go.SetActive(true);
            EvilWaveCombatCardSocket socket = go.GetComponent<EvilWaveCombatCardSocket>();
            socket.Init(i < min);
            socket.OnSelectedCard += EvilWaveCombatEvents_OnSelectedCard;
            CardSockets.Add(socket);
        }

        // Deferred through NextTick, so the grid lays out the sockets after this setup has
        // finished.
        GameClient.Instance.NextTick(() =>
        {
            My_Select_CardGrid.Reposition();
        });
    }

    /// <summary>
    /// 点击选择的卡
    /// </summary>
    public void OnClickSelectCards()
    {
        // Passing null opens the selection box, the same as clicking an empty socket.
        EvilWaveCombatEvents_OnSelectedCard(null);
    }

    /// <summary>
    /// 当选择卡牌部分点击
    /// </summary>
    /// <param name="socket"></param>
    private void EvilWaveCombatEvents_OnSelectedCard(EvilWaveCombatCardSocket socket)
    {
        // A null or empty socket opens the selection box; a filled socket shows that card's
        // details instead.
        if (socket == null || !socket.HasCard)
        {
            UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveSelectedCard", box =>
            {
                SelectCards sbox = box as SelectCards;

                // The filter pre-marks cards that already sit in sockets. The setup callback
                // allows from zero up to one card per socket and hooks SelectedCallback.
                sbox.Init(SelectCards.ContentType.FightSelect, false, SelectCardFilliter, () =>
                {

                    // Zero lets the box be confirmed empty, which clears every socket; the minimum
                    // is enforced only when the fight starts.
                    sbox.MinSelectedCount = 0;
                    sbox.MaxSelectedCount = CardSockets.Count;
                    sbox.OnConfirm += SelectedCallback;

                });
            });
        }
        else
        {
            if (socket.HasCard)
                CardRuneDetailsWindow.ShowUserCard(socket.CardInfo);
        }
    }

    /// <summary>
    /// 选择卡牌过滤器处理
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    private SelectCards.CardShowSimple SelectCardFilliter(SelectCards.CardShowSimple card)
    {
        // Matches by user card id against the filled sockets, so reopening the box shows the
        // current picks as already selected.
        if (CardSockets.Where(m => m.HasCard).Any(m => m.CardInfo.UserCardId == card.user_card_id))
        {
            card.selected = true;
        }

        return card;
    }

    /// <summary>
    /// 选择完毕回调
    /// </summary>
    /// <param name="obj"></param>
    private void SelectedCallback(SelectCards box, SelectCards.CardShowSimple[] obj)
    {
        box.Confirm();

        // Fills sockets in the order the box returned the cards, and resets the rest to empty,
        // required below minSelectCount. For example, with 5 sockets, min 3 and 2 picks: sockets
        // 0-1 hold cards, socket 2 is an empty required slot, and sockets 3-4 are empty optional
        // slots.
        for (int i = 0; i < CardSockets.Count; i++)
        {
            if (i <obj.Length)
            {
                CardSockets[i].Init(new UserCardInfo(obj[i].user_card_id, obj[i].card_id, obj[i].level, true, obj[i].skill_new, obj[i].wash), false, false);
            }
            else
            {
                CardSockets[i].Init(i < minSelectCount);
            }
        }

        //获取选择的1牌数量，如果达到最小，那么切换UI样式
        if (CardSockets.Count(m => m.HasCard) >= minSelectCount)
        {
            UnableCombatButtonBg.SetActive(false);
            EnableCombatButtonBg.SetActive(true);
        }
        else
        {
            // With min 3 and only two filled sockets, the grey button stays shown, including after
            // a later pick shrinks the selection.
            UnableCombatButtonBg.SetActive(true);
            EnableCombatButtonBg.SetActive(false);
        }
    }
    /// <summary>
    /// 创建Grid卡片
    /// </summary>
    /// <param name="p_grid"></param>
    /// <param name="LabelCount"></param>
    /// <param name="Cards"></param>
    private void InitGridCards(UIGrid p_grid,UILabel LabelCount, JsonData Cards,bool isMyCard)
    {
        // Detaches each child before Destroy so that childCount drops and the loop ends, as in
        // InitCardSockets.
        while (p_grid.transform.childCount > 0)
        {
            Transform child = p_grid.transform.GetChild(0);
            child.parent = null;
            Destroy(child.gameObject);
        }

        for (int i = 0; i < Cards.Count; i++)
        {
            // Each entry is text split on '_'. Part 0 is the card id, part 1 is parsed as an
            // integer level and also tested for the flag argument, and part 2 is the last
            // argument. An entry with fewer than three parts throws IndexOutOfRangeException.
            string[] card_id = Cards[i].ToString().Split('_');
            GameObject go = Instantiate(CardSocketPrefab, p_grid.transform);
            go.SetActive(true);
            EvilWaveCombatCardSocket socket = go.GetComponent<EvilWaveCombatCardSocket>();
            socket.Init(new UserCardInfo("0", card_id[0], int.Parse(card_id[1]), card_id[1] == "15", card_id[2]), false,true);
            
            // Applies only to the attacking grid, once support was requested and the extra card
            // chosen. It marks the last entry, so it depends on the extra card coming last in
            // AtkCards.
            if (isSelectAddCard && isAddCardTimes && i == Cards.Count -1 && isMyCard)
            {
                socket.IsSupportCard.gameObject.SetActive(true);
            }
            
            // Clicking any displayed card, attacking or defending, opens its details.
            socket.OnSelectedCard += Socket_OnSelectedCard;
        }
        // The count is always shown against 12; for example, 7 cards gives "7/12".
        LabelCount.text = string.Format("{0}/12", Cards.Count);

        GameClient.Instance.NextTick(() =>
        {
            p_grid.Reposition();
        });
    }
    /// <summary>
    /// 显示敌人的卡片信息
    /// </summary>
    /// <param name="socket"></param>
    private void Socket_OnSelectedCard(EvilWaveCombatCardSocket socket)
    {
        CardRuneDetailsWindow.ShowUserCard(socket.CardInfo);
    }
    /// <summary>
    /// 助战请求
    /// </summary>
    private void OnClickSupport()
    {
        // Once support has been requested, the button only reopens the extra card selection while
        // no card has been chosen; after a card is chosen it does nothing.
        if (isAddCardTimes || isSelectAddCard)
        {
            if (!isSelectAddCard)
            {
                OnCanSelectCard();
            }
            return;
        }

        string supportTips = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_SupportTips"),
            new string[] { propNum });
        string Left = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Refresh_Cancel");
        string Right = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Refresh_Ok");

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", layer =>
        {
            PropConsumeBox proConsumeBox = layer.GetComponent<PropConsumeBox>();
            // Places the prop icon, moved further left when the client language is "en".
            proConsumeBox.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-18, 52,
                proConsumeBox.m_texPropIcon.transform.localPosition.z);
           
            if (GameClient.Instance.m_strLanguage == "en")
            {
                proConsumeBox.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-54, 52,
                proConsumeBox.m_texPropIcon.transform.localPosition.z);
            }

            proConsumeBox.Init(supportTips,"507", true, Left, Right, ret =>
            {
            
                // Only a result of 2 continues; any other result does nothing here.
                if (ret == 2)
                {
                    // The local prop count is checked before any request. If it is too low, a
                    // second box offers a jump to the store instead, and no request is sent.
                    if(Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum < int.Parse(propNum)){
                        string content = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_LackProp");
                        string Right2 = LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyNow");

                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", layers =>
                        {
                            PropConsumeBox box = layers.GetComponent<PropConsumeBox>();
                            box.Init(content, "507", false, "", Right2, rets =>
                            {
                                if (rets == 2)
                                {
                                    UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew",store =>
                                    {
                                        store.GetComponent<UIStoreNew>().OnClickMibao();

                                    });
                                }
                            });
                        });
                        return;
                    }

                    // Identifies the step by map id, section coordinates and step id from the
                    // shared data center.
                    WWWForm form = new WWWForm();
                    form.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
                    form.AddField("CoordinateX", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.X);
                    form.AddField("CoordinateY", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.Y);
                    form.AddField("StepId", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.StepInfo.StepId);
                                                     
                    GameServer.Instance.Request("evilWave.php?do=AddFightCards", form, OnSupport);
                }

            }
            );
        });


    }

    /// <summary>
    /// 助战响应
    /// </summary>
    /// <param name="obj"></param>
    private void OnSupport(GameServer.Response obj)
    {
        // A failed reply leaves the prop count and the screen unchanged.
        if (!obj.Success) return;
        // Deducts the same propNum amount the tip showed, then Init rebuilds the screen from the
        // reply's data and re-evaluates the support state.
        Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum -= int.Parse(propNum);
        
        Init(obj.Data);
    }
	
    /// <summary>
    /// 开始战斗
    /// </summary>
    public void OnClickFight()
    {
        // Counts filled sockets, not distinct cards.
        if (CardSockets.Count(m => m.HasCard) < minSelectCount)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
            {
                layer.GetComponent<AlphaBox>().Init("EvilWave_Combat_NoCard_Tip", "dialog_sclose");
            });
        }
        else
        {
            UISystem.Instance.CreateWindow("GUI/Battle/BattleGround",
                layer => layer.GetComponent<BattleGroundBase>().StartEvilWaveBattle(GetSelectCardsString(), FightCallBack));
        }
		
    }
    
    /// <summary>
    /// 战斗响应
    /// </summary>
    /// <param name="bWin"></param>
    /// <param name="result"></param>
    private void FightCallBack(bool bWin, JsonData result)
    {
        // A loss leaves this screen as it is.
        if (bWin)
        {
            // The flag text must parse as a boolean. When it is true, the map is reopened and the
            // current section is clicked again at its X,Y; otherwise the map is told not to update
            // and is shown.
            if (bool.Parse(result["extraEvIlAcation"].ToString()))
            {
                EvilWaveMap map = UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWaveMap") as EvilWaveMap;
                map.ClickSection(new Vector2Int(Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.X,
                    Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.Y));
            }
            else
            {
                EvilWaveMap.Instance.SetUpdate(false);
                UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWaveMap");
            }
        }
    }
	
    /// <summary>
    /// 获取选择的卡组牌ID
    /// </summary>
    /// <returns></returns>
    private string GetSelectCardsString()
    {
        // Joins the distinct user card ids with '_' and skips empty sockets. For example, sockets
        // holding 11, 11 and 42 give "11_42".
        return string.Join("_", CardSockets.Where(m => m.HasCard).Select(m => m.CardInfo.UserCardId).Distinct().ToArray());
    }

    /// <summary>
    /// 离开
    /// </summary>
    public void OnClickClose()
    {
        // Returns to the map without sending anything to the server.
        UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWaveMap");
    }
    #endregion
}
