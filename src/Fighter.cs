/*
 * Renders one side of the battle: nickname, avatar, HP counter, status icons, four rune slots, and
 * card views in the stock, waiting row, battle row and tomb. MoveCard moves a card between
 * regions: it clears the card from the source fighter's lists, destroys the old view, sets the new
 * status and hands off to a CardMoveTo method that instantiates a prefab and springs it into
 * place. Waiting and battle slots are nulled, not removed, and TidyCard later compacts those lists
 * and slides views to their cells. CardSimulateEnter and CardSimulateExit manage preview battle
 * cards kept in PendingSimulateCards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class Fighter : FighterBase 
{
	public StringIDLabel m_pobjLabelNickName;
	public TweenNumber   m_pobjLabelHP;
	public UITexture     m_pobjHeadImg;
	public UIGrid        m_pobjWaitingList;
	public UIGrid        m_pobjBattleList;
	public FightRune[]   m_szobjRunes;
	public Transform     m_pobjTomb;
	public Transform     m_pobjStock;
	public TombShow      m_pobjTombShow;
	public UITexture     m_pobjStatusManaged;
	public UITexture     m_pobjStatusOffline;
	public UITexture     m_pobjStatusSurrender;
	public GameObject    m_pobjBattleContract;
	JsonData             m_eCards;
	public GameObject m_EquipPanel;
	/// <summary>
	/// World position of the stock anchor. MoveCard uses the source fighter's value as the start
	/// point when a card has no view.
	/// </summary>
	public virtual Vector3 StockPosition { get { return m_pobjStock.position; } }
	public virtual float BattleCellWidth   { get { return m_pobjBattleList.cellWidth; } }
	public virtual float WaitingCellWidth   { get { return m_pobjWaitingList.cellWidth; } }
	public override FighterBase.Status status 
	{
		get{ return m_pobjStatus ; }
		// An unchanged value returns early. Otherwise all three icons are hidden first so at most
		// one shows, and any other status shows none.
		set { 
			if (m_pobjStatus == value)  return;
			m_pobjStatus = value; 
            m_pobjStatusManaged.gameObject.SetActive(false);
            m_pobjStatusOffline.gameObject.SetActive(false);
            m_pobjStatusSurrender.gameObject.SetActive(false);
            switch (m_pobjStatus)
            {
            case FighterBase.Status.Managed:
                m_pobjStatusManaged.gameObject.SetActive(true);
                break;
            case FighterBase.Status.Offline:
                m_pobjStatusOffline.gameObject.SetActive(true);
                break;
            case FighterBase.Status.Surrender:
                m_pobjStatusSurrender.gameObject.SetActive(true);
                break;
            default:
                break;
            }
        }
    }
    public override void Init (LitJson.JsonData data)
    {
        base.Init(data);
        m_pobjLabelNickName.text = "Lv." + data["Level"] + " " + data["NickName"];
        string avatarID = data["Avatar"].ToString();
        string sex = data["Sex"].ToString();
        m_eCards = data["Cards"];
        // Both this load and the thief avatar load below write the same texture, so whichever
        // finishes last is shown.
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(avatarID, sex), (UnityEngine.Object texture)=>{
            m_pobjHeadImg.mainTexture = texture as Texture;
        });
        // The max is set before choosing the display. Boss and Journey opponents show an unknown
        // value, and Thief opponents show HP only when Thievetype is "3", which also swaps the
        // head image. All other cases show the current HP.
        m_pobjLabelHP.SetMax(HPMax);
        // 不可观察的对手血量UI
        if ((battleGround.battleType == BattleGroundBase.BattleType.Boss || battleGround.battleType == BattleGroundBase.BattleType.Journey) && !m_bIsControlSide)
            m_pobjLabelHP.SetUnknown();
        else if (battleGround.battleType == BattleGroundBase.BattleType.Thief && !m_bIsControlSide)
        {
            if (Thievetype == "3")
            {
                m_pobjLabelHP.SetCurrent(HP);
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(ThievesAvatar, ThievesSex), (UnityEngine.Object texture) =>
                {
                    m_pobjHeadImg.mainTexture = texture as Texture;
                });
            }
            else
            {
                m_pobjLabelHP.SetUnknown();
            }           
        }
        else
            m_pobjLabelHP.SetCurrent(HP);
        // 符文
        for (int i = 0; i < 4; ++i)
        {
            // Slots 0 to 3 are always initialised. With two runes in the data, slots 0 and 1 get
            // their rune and slots 2 and 3 receive null, which disables them.
            if (i >= data["Runes"].Count)
                m_szobjRunes[i].Init(null);
            else
            {
                string UUID = data["Runes"][i]["UUID"].ToString();
                RuneData rune = GetRune(UUID);
                // The back-reference lets the rune data reach its slot.
                rune.FightRune = m_szobjRunes[i];
                m_szobjRunes[i].Init(rune);
            }
        }
    }
    void OnContractClick()
    {
        if(!m_pobjBattleContract.activeInHierarchy)
            m_pobjBattleContract.SetActive(true);
        // On every click, activates the contract panel if needed and re-initialises it with the
        // card JSON stored by Init.
        m_pobjBattleContract.GetComponent<BattleGround_Contract>().Init(m_eCards);
    }
    public override void ChangeHP(int value, bool critical, Action onFinish)
    {
        HP += value;
        // HP changes at once while the counter animates over 0.3 seconds. A positive value plays
        // the heal float, zero or negative plays the damage float, and onFinish fires when that
        // effect ends.
        m_pobjLabelHP.StepTo(HP, 0.3f);

        if (value > 0)
        {
            CreateHeroEffect("fx_floatnumber_heal", (Effect effect) => 
            {
                effect.SendMessage("SetNumber", value);
                effect.SendMessage("SetCritical", critical);
                effect.SetCallback(onFinish);
            });
        }
        else
        {
            CreateHeroEffect("fx_floatnumber_damage", (Effect effect) => 
            {
                effect.SendMessage("SetNumber", value);
                effect.SendMessage("SetCritical", critical);
                effect.SetCallback(onFinish);
            });
        }
    }
    protected override void CardMoveToStock(CardData pobjCard, Vector3 from, Action onFinish)
    {
        // Stock cards keep no view: this temporary card flies to the stock anchor's origin and is
        // destroyed on arrival, before onFinish runs.
        GameObject cardGo = UnityEngine.Object.Instantiate( ResourceSystem.Load("GUI/Battle/Prefabs/WaitingCard") )as GameObject;
        cardGo.transform.parent = m_pobjStock;
        cardGo.transform.localScale = Vector3.one;
        cardGo.name = pobjCard.UUID;
        
        FightCard pobjStockCard = cardGo.GetComponent<FightCard>();
        pobjStockCard.Init(pobjCard);
        pobjStockCard.SetStatus(CardData.Status.Waiting);
        pobjStockCard.Trans.position = from;
        pobjStockCard.SetCallback(()=>{
            GameObject.Destroy(pobjStockCard.gameObject);
            onFinish();
        });

        pobjStockCard.SpringMoveTo(Vector3.zero);
    }

    protected override void CardMoveToWaiting(CardData pobjCard, Vector3 from, Action onFinish)
    {
        // 生成待战区 Card
        GameObject cardGo = UnityEngine.Object.Instantiate( ResourceSystem.Load("GUI/Battle/Prefabs/WaitingCard") )as GameObject;
        cardGo.transform.parent = m_pobjWaitingList.transform;
        cardGo.transform.localScale = Vector3.one;
        cardGo.name = pobjCard.UUID;
        
        FightCard pobjWaitingCard = cardGo.GetComponent<FightCard>();
        pobjWaitingCard.Init(pobjCard);
        pobjWaitingCard.SetStatus(CardData.Status.Waiting);
        
        // Target x is computed before Add, so it is the next cell. With two entries and cellWidth
        // 100, the new card goes to x = 200. Nulled entries still count until TidyCard removes
        // them.
        Vector3 to = new Vector3( m_listWaitingCards.Count * m_pobjWaitingList.cellWidth, 0, 0);

        pobjCard.FightCard = pobjWaitingCard;
        m_listWaitingCards.Add(pobjCard);

        pobjWaitingCard.Trans.position = from;
        pobjWaitingCard.SetCallback(onFinish);
        pobjWaitingCard.SpringMoveTo(to);
    }

    protected override void CardMoveToBattle(CardData pobjCard, Vector3 from, Action onFinish)
    {
        // 生成战斗区 Card
        GameObject cardGo = UnityEngine.Object.Instantiate( ResourceSystem.Load("GUI/Battle/Prefabs/BattleCard") )as GameObject;
        cardGo.transform.parent = m_pobjBattleList.transform;
        cardGo.transform.localPosition = Vector3.zero;
        cardGo.transform.localScale = Vector3.one;
        cardGo.name = pobjCard.UUID;
        
        FightCard pobjBattleCard = cardGo.GetComponent<FightCard>();
        pobjBattleCard.Init(pobjCard);
        pobjBattleCard.SetStatus(CardData.Status.Fighting);  

        pobjCard.FightCard = pobjBattleCard;

        // The position uses NextBattleCardIndex, read before the card is added to
        // m_listBattleCards.
        Vector3 to = new Vector3( BattleCellWidth * NextBattleCardIndex, 0, 0);
        m_listBattleCards.Add(pobjCard);
        pobjBattleCard.Trans.position = from;
        pobjBattleCard.SetCallback(onFinish);
        pobjBattleCard.SpringMoveTo(to);
    }

    protected override void CardMoveToCemetery(CardData pobjCard, Vector3 from, Action onFinish)
    {
        // 生成墓地 Card
        GameObject cardGo = UnityEngine.Object.Instantiate( ResourceSystem.Load("GUI/Battle/Prefabs/DeadCard") )as GameObject;
        cardGo.transform.parent = m_pobjTomb;
        cardGo.transform.localScale = Vector3.one;
        cardGo.name = pobjCard.UUID;
        FightCard pobjDeadCard = cardGo.GetComponent<FightCard>();
        pobjDeadCard.Init(pobjCard);
        pobjDeadCard.SetStatus(CardData.Status.Cemetery);

        pobjCard.FightCard = pobjDeadCard;

        // Only the top tomb card stays visible. LastDeadCard is read before Add, so it is the
        // previous top, and its view is hidden under the new one.
        if (LastDeadCard != null)
            LastDeadCard.FightCard.gameObject.SetActive(false);
        
        m_listDeadCards.Add(pobjCard);
        
        // An open tomb list is refreshed so it includes the new card.
        if (m_pobjTombShow.show)
            m_pobjTombShow.SetCards(m_listDeadCards);

        pobjDeadCard.Trans.position = from;
        pobjDeadCard.SetCallback(onFinish);
        pobjDeadCard.SpringMoveTo(Vector3.zero);
    }
    public override void CardSimulateEnter(string cardID, Action onFinish)
    {
        // Previews exist only on the controlled side; otherwise the method finishes immediately.
        if (!m_bIsControlSide)
        {
            onFinish();
            return;
        }
        CardData cd = GetCard(cardID);
        // The card must be waiting and active. cd.FightCard is its waiting-row view and serves as
        // the start point below.
        if (cd == null || cd.m_eStatus != CardData.Status.Waiting || !cd.IsActive)
        {
            DebugLog.LogWarning("Card " + cardID + " not in waiting");
            onFinish();
            return;
        }

        // 生成战斗区 Card
        GameObject cardGo = UnityEngine.Object.Instantiate( ResourceSystem.Load("GUI/Battle/Prefabs/BattleCard") )as GameObject;
        cardGo.transform.parent = m_pobjBattleList.transform;
        cardGo.transform.localScale = Vector3.one;
        cardGo.name = cd.UUID;
        FightCard pobjBattleCard = cardGo.GetComponent<FightCard>();
        pobjBattleCard.Init(cd);
        pobjBattleCard.SetStatus(CardData.Status.Fighting);
        pobjBattleCard.isSimulate = true;
        cd.SimulateCard = pobjBattleCard;

        // Previews line up after the real battle cards and any earlier previews. With
        // NextBattleCardIndex 3, one pending preview and width 100, this one targets x = 400.
        Vector3 to = new Vector3( BattleCellWidth * (NextBattleCardIndex + PendingSimulateCards.Count), 0, 0);
        PendingSimulateCards.Add(cd);

        // Stays hidden until the battle area finishes focusing, then appears at the waiting card's
        // position and springs to its cell. onFinish runs after the move.
        pobjBattleCard.gameObject.SetActive(false);
        battleGround.BattleAreaFocusOn( FieldLength, ()=>
        {
            pobjBattleCard.Trans.position = cd.FightCard.Trans.position;
            pobjBattleCard.gameObject.SetActive(true);
            pobjBattleCard.SetCallback(onFinish);
            pobjBattleCard.SpringMoveTo(to);
        });                                                
    }

    public override void CardSimulateExit(string cardID, Action onFinish)
    {
        if (!m_bIsControlSide)
        {
            onFinish();
            return;
        }
        CardData card = GetCard(cardID);
        // Needs both the waiting view and a preview. Cancelling a card that was never previewed
        // just finishes.
        if (card == null || card.m_eStatus != CardData.Status.Waiting || card.FightCard == null || card.SimulateCard == null)
        {
            DebugLog.LogWarning("Card " + cardID + " not inwaiting");
            onFinish();
            return;
        }

        // The preview is unlinked and dropped from the pending list before its view is destroyed.
        // Its last position becomes the start of the return flight.
        FightCard pobjBattleCard = card.SimulateCard;
        card.SimulateCard = null;
        PendingSimulateCards.Remove(card);

        Vector3 from = pobjBattleCard.Trans.position;
        GameObject.Destroy(pobjBattleCard.gameObject);

        // 生成待战区 Card
        GameObject cardGo = UnityEngine.Object.Instantiate( ResourceSystem.Load("GUI/Battle/Prefabs/WaitingCard") )as GameObject;
        // A temporary waiting card flies onto the real waiting view's local position, which works
        // because both share m_pobjWaitingList as parent. It is destroyed on arrival.
        cardGo.transform.parent = m_pobjWaitingList.transform;
        cardGo.transform.localScale = Vector3.one;
        cardGo.name = card.UUID;
        
        pobjBattleCard = cardGo.GetComponent<FightCard>();
        pobjBattleCard.Init(card);
        pobjBattleCard.SetStatus(CardData.Status.Waiting);
        pobjBattleCard.isSimulate = true;

        pobjBattleCard.Trans.position = from;
        pobjBattleCard.SetCallback(()=>{
            GameObject.Destroy(pobjBattleCard.gameObject);
            onFinish();
        });
        pobjBattleCard.SpringMoveTo(card.FightCard.Trans.localPosition);
        // Closes the gap among the remaining previews. null means no caller waits for the
        // relayout.
        TidyCard(null);
    }

    public override void TidyRune()
    {
        // Disabled slots, such as those given no rune, are skipped.
        for (int i = 0; i < m_szobjRunes.Length; ++i)
        {
            if (m_szobjRunes[i].enabled)
                m_szobjRunes[i].Tidy();
        }
    }

    public override void TidyCard(Action cb)
    {
        //处理 战斗区候选状态卡牌
        battleGround.BattleAreaFocusOn(0, null);
        
        // n32Count counts started moves. Each arrival decrements it, and the last arrival
        // schedules cb on the next tick. If nothing has to move, the check at the end schedules cb
        // instead.
        int n32Count = 0;
        Action onMoveCb = ()=>
        {
            if (--n32Count == 0)
            {
                if (cb != null)
                    GameClient.Instance.NextTick(cb);
            }
        };

        // waiting
        if (m_listWaitingCards.Count > 0)
        {
            // Removal runs from the end so RemoveAt never shifts entries not yet visited. This
            // compacts slots nulled by MoveCard.
            for (int i = m_listWaitingCards.Count - 1; i >= 0; --i)
            {
                if (m_listWaitingCards[i] == null)
                    m_listWaitingCards.RemoveAt(i);
            }
            for (int i = 0; i < m_listWaitingCards.Count; ++i)
            {
            	// SpringMove takes an offset: a card in slot 1 with width 100 sitting at local x
            	// 200 gets diff x = -100. Waiting cards compare only x, while battle and pending
            	// cards compare the full vector.
            	Vector3 diff = new Vector3( WaitingCellWidth * i, 0, 0) - m_listWaitingCards[i].FightCard.Trans.localPosition;
	            if (diff.x != 0)
	            {
                    ++n32Count;
		            m_listWaitingCards[i].FightCard.SetCallback( onMoveCb );
		            m_listWaitingCards[i].FightCard.SpringMove(diff);
	            }
            }
        }

        // battle
        if (m_listBattleCards.Count > 0)
        {
            for (int i = m_listBattleCards.Count - 1; i >= 0; --i)
            {
                if (m_listBattleCards[i] == null)
                    m_listBattleCards.RemoveAt(i);
            }
            for (int i = 0; i < m_listBattleCards.Count; ++i)
            {
                Vector3 diff = new Vector3( BattleCellWidth * i, 0, 0) - m_listBattleCards[i].FightCard.Trans.localPosition;
                if (diff != Vector3.zero)
                {
                    ++n32Count;
                    m_listBattleCards[i].FightCard.SetCallback( onMoveCb );
                    m_listBattleCards[i].FightCard.SpringMove(diff);
                }
            }
        }

        // pending
        if (PendingSimulateCards.Count > 0)
        {
            for (int i = 0; i < PendingSimulateCards.Count; ++i)
            {
                // Previews are placed from NextBattleCardIndex onward in pending order, matching
                // the layout in CardSimulateEnter.
                Vector3 diff = new Vector3( BattleCellWidth * (NextBattleCardIndex + i), 0, 0) - PendingSimulateCards[i].SimulateCard.Trans.localPosition;
                if (diff != Vector3.zero)
                {
                    ++n32Count;
                    PendingSimulateCards[i].SimulateCard.SetCallback( onMoveCb );
                    PendingSimulateCards[i].SimulateCard.SpringMove(diff);
                }
            }
        }
        if (n32Count == 0)
        {
            if (cb != null)
                GameClient.Instance.NextTick(cb);
        }
    }
    //效果
    public override void CreateHeroEffect(string effectName, Effect.OnEffectCreate cb)
    {
        Effect.Create(effectName, (effect) =>
        {
            if (effect == null)
            {
                cb(null);
                return;
            }
            // Hero effects attach at the origin of the Head/skillAnchorPoint child. A null effect
            // is passed on to cb unchanged.
            effect.transform.parent = transform.Find("Head").Find("skillAnchorPoint");
            effect.transform.localPosition = Vector3.zero;
            cb(effect);
        });
    }
    public override void CreateTombEffect(string effectName, Effect.OnEffectCreate cb)
    {
        Effect.Create(effectName, (effect)=>
        {
            if (effect == null)
            {
                cb(null);
                return;
            }
            // Same pattern as CreateHeroEffect, anchored to the tomb.
            effect.transform.parent = m_pobjTomb.transform;
            effect.transform.localPosition = Vector3.zero;
            cb(effect);
        });
    }
    public override void MoveCard(CardData pobjCard, CardData.Status targetRegion, bool resetData, Action onFinish)
    {
        // A missing card logs an error and completes on the next tick so callers still continue.
        if( pobjCard  == null)
        {
            Debug.LogError(" Move Card: Card not found!");
            GameClient.Instance.NextTick(onFinish);
            return;
        }

		Fighter standFighter = (Fighter)pobjCard.currFighter; 
        // Moving a card that already has a view in the target region of this fighter does nothing
        // but still completes.
        if (pobjCard.m_eStatus == targetRegion && pobjCard.FightCard != null &&  standFighter == this)
        {   
            Debug.LogWarning(" Move Card: Card has already in " + targetRegion.ToString() );
            GameClient.Instance.NextTick(onFinish);
        	return;
        }

        Vector3 from;

        // 在节点中 移除card记录
        if (pobjCard.m_eStatus == CardData.Status.Fighting)
        {
            // Waiting and battle slots are set to null instead of removed, so other cards keep
            // their indexes until TidyCard compacts the list.
            int index = standFighter.GetBattleCardIndex(pobjCard);
            if (index >= 0 && index < standFighter.m_listBattleCards.Count)
                standFighter.m_listBattleCards[index] = null;
        }
        else if (pobjCard.m_eStatus == CardData.Status.Waiting)
        {
            int index = standFighter.GetWaitingCardIndex(pobjCard);
            if (index >= 0 && index < standFighter.m_listWaitingCards.Count)
                standFighter.m_listWaitingCards[index] = null;
        }

        else if (pobjCard.m_eStatus == CardData.Status.Cemetery && standFighter.m_listDeadCards.Contains(pobjCard))
        {
            // After leaving the tomb, the new top card's view is shown again, because
            // CardMoveToCemetery hides all but the top.
            standFighter.m_listDeadCards.Remove(pobjCard);
            if (standFighter.LastDeadCard != null)
                standFighter.LastDeadCard.FightCard.gameObject.SetActive(true);
        	if (standFighter.m_pobjTombShow.show)
        		standFighter.m_pobjTombShow.SetCards(standFighter.m_listDeadCards);
        }
        // standFighter still holds the previous fighter, so the start point below comes from the
        // source side's stock.
        pobjCard.ChangeStandFighter(this);


        from = standFighter.StockPosition;

        // 原站在节点
        if (pobjCard.FightCard != null)
        {
        	// An existing view gives the start point and is destroyed, because each region
        	// instantiates its own prefab.
        	from = pobjCard.FightCard.Trans.position;
            GameObject.Destroy(pobjCard.FightCard.gameObject);
            pobjCard.FightCard = null;
        }

        // 设置新节点 card状态
        pobjCard.m_eStatus = targetRegion;
        // The status is set before the region method runs, so those methods see the new status.
        // resetData also resets the card's data.
        if (resetData) pobjCard.Reset();

        // Each target dispatches to one region method, which takes over onFinish from here.
        if (targetRegion == CardData.Status.Waiting)           CardMoveToWaiting(pobjCard , from, onFinish);
        if (targetRegion == CardData.Status.Instock)           CardMoveToStock(pobjCard , from, onFinish);
        if (targetRegion == CardData.Status.Fighting)          CardMoveToBattle(pobjCard , from, onFinish);
        if (targetRegion == CardData.Status.Cemetery)          CardMoveToCemetery(pobjCard , from, onFinish);
    }  
    public void OnClickTombShow()
    {
        if (m_pobjTombShow.show)
        {
            m_pobjTombShow.Show(false);
        }
        else
        {
            m_pobjTombShow.Show(true);
            // On opening, every child UIPanel, inactive ones included, is disabled and re-enabled
            // before the tomb list is filled and its scroll panel reset.
            UIPanel[] panels = transform.GetComponentsInChildren<UIPanel>(true);
            foreach (UIPanel panel in panels)
            {
                panel.enabled = false;
                panel.enabled = true;
            }
            m_pobjTombShow.SetCards(m_listDeadCards);
            m_pobjTombShow.m_pobjShowPanel.ResetPosition();
        }
    }
    void OnClickEquip()
    {
        Debug.Log("Click Enemy Equip");
        // The equip panel is filled from the fighter's data before it is shown.
        m_EquipPanel.GetComponent<BattleGround_Equip>().Init(m_pobjData);
        m_EquipPanel.gameObject.SetActive(true);
    }
    void OnHideEquip()
    {
        m_EquipPanel.gameObject.SetActive(false);
    }
}
