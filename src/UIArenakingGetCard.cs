/*
 * Runs the arena king card draft. OnLoad calls EnterSelect, whose response sets the extra-draw
 * count, fills the grid of chosen cards and shows the optional cards on offer; in hall mode with
 * saved selections, the grid comes from an EnterConfigure request instead. Choosing a card sends
 * SelectCard and plays the move animation. OnMoveCardEnd then adds the card head and shows the
 * next offer stored in m_nextCards. Card heads load asynchronously, so m_nPendingHeads is added to
 * the grid's child count wherever the current count is needed.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;


public class UIArenakingGetCard : UIWindow
{
	public StringIDLabel m_LabelTopTxt;
	public StringIDLabel m_CardGroup;
	public StringIDLabel m_GetCardNum;

	public animationCard[] m_animationCards;
	public UIGrid m_grid;
	string m_strImageHeadPath = "GUI/Arenaking/cardHeadElement";
	// Heads requested from addImageHead whose asynchronous load has not yet completed.
	int m_nPendingHeads;
    
	public GameObject m_objFangpai;
	public GameObject m_objNexthui;
	public GameObject m_objNextliang;
	public GameObject m_objGuideEffect;

	string m_RuneList;
	/// <summary>
	/// Non-empty while a SelectCard request is in flight; OnSelectCard ignores clicks until it is
	/// cleared.
	/// </summary>
	string m_selectCardID;

	string m_nextCards;
	int m_nExtraCount;
	bool m_bIsHall;

	/// <summary>
	/// 1 when optional cards are on offer and 0 otherwise; it adds one to the displayed total.
	/// </summary>
	int m_nOptionalCard;
	LitJson.JsonData m_data;
    
	public void Init(LitJson.JsonData data, bool isHall)
	{
		m_data = data;
		m_RuneList = data["usableRuneIds"].ToString();
	    m_bIsHall = isHall;
		if (m_bIsHall)
		{
		    m_objFangpai.SetActive(true);
            m_objNextliang.SetActive(false);
            m_objNexthui.SetActive(false);
	        m_LabelTopTxt.stringID = "extraCardTips";
		}
		else
		{
            m_objFangpai.SetActive(false);
            m_objNextliang.SetActive(false);
            m_objNexthui.SetActive(true);
            m_LabelTopTxt.stringID = "createGroupTips";
		}
	}
	
	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		WWWForm form = new WWWForm();
        GameServer.Instance.Request("arenaking.php?do=EnterSelect", form, EnterSelect);
    }

	void EnterSelect(GameServer.Response ret)
	{
		if (ret.Success)
		{
			m_nExtraCount = int.Parse(ret.Data["ExtraCount"].ToString());
			m_GetCardNum.Format(m_nExtraCount.ToString());

			if (!ret.Data["SelectedCardIds"].IsString)
			{
				// OnLoadOK is reached on each success path here except hall mode with saved
				// selections, where NetREnterConfigure ends the load instead.
				UISystem.Instance.OnLoadOK(gameObject);
				InitImageHead(null);
			}
			else
			{
				if (m_bIsHall)
				{
					WWWForm form = new WWWForm();
                    GameServer.Instance.Request("arenaking.php?do=EnterConfigure", form, NetREnterConfigure);
				}
				else
				{
					UISystem.Instance.OnLoadOK(gameObject);
					InitImageHead(ret.Data["SelectedCardIds"].ToString());
				}
			}

			if (!ret.Data["OptionalCardIds"].IsString)
			{
				OptionalCardIds("-1");
				m_nOptionalCard = 0;
			}
			else
			{
				OptionalCardIds(ret.Data["OptionalCardIds"].ToString());
			}

			if (string.IsNullOrEmpty(ret.Data["SelectedCardIds"].ToString()) && !m_bIsHall)
			{
				OnShowRulePanel();
			}
		}
		else
		{
			UISystem.Instance.OnWindowLoadFailedAndBackward(this);
		}
	}

	void NetREnterConfigure(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			if (ret.Data.Contains("CardInfos"))
			{
				UserData.Instance.setArenakingCards(ret.Data["CardInfos"]);
				InitImageHeadArrayUser(UserData.Instance.ArenaKingCards.GetUserCardIDs());
			}
		}
	}

    void NetSSelectCard(string id)
	{
		m_selectCardID = id;
        UISystem.Instance.StartLoading(gameObject);
		WWWForm form = new WWWForm();
		form.AddField("CardId", m_selectCardID);
        GameServer.Instance.Request("arenaking.php?do=SelectCard", form, NetRSelectCard);
	}

	void NetRSelectCard(GameServer.Response ret)
	{
        UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			OnMoveCard(m_selectCardID);
			m_selectCardID = "";
			m_nOptionalCard = 0;

			// A non-string payload means no further offer and is stored as -1; m_nextCards is only
			// read later, by OnMoveCardEnd.
			if (!ret.Data.IsString)
			{
				m_nextCards = "-1";
			}
			else
			{
				m_nextCards = ret.Data.ToString();
			}
		}
		else
		{
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
			{
				layer.GetComponent<AlphaBox>().Init("http_io", "dialog_sclose");
			    // The selection is cleared inside the box callback, so clicks stay blocked until
			    // the failure box has been created.
			    m_selectCardID = "";
            });
		}
	}

    void SelectedCardIds(string ids)
    {
        if (string.IsNullOrEmpty(ids))
            return;

        string[] cardIds = ids.Split('_');
    }

    Effect m_objEffect;
	void OptionalCardIds(string ids)
	{
		if (m_objEffect != null)
		{
            GameObject.Destroy(m_objEffect.gameObject);
		}

        if (string.IsNullOrEmpty(ids) || ids == "-1")
		{
			// Outside hall mode, exactly ten cards (counting heads still loading) with no offer
			// left lights the next button and starts the guide glow. The glow fades to alpha 1
			// over 0.7 seconds, then ping-pongs toward 0.7.
			if (m_grid.transform.childCount + m_nPendingHeads == 10 && !m_bIsHall)
			{
				m_objNextliang.SetActive(true);
				m_objNexthui.SetActive(false);
				TweenAlpha ta = TweenAlpha.Begin(m_objGuideEffect, 0.7f, 1f);
				ta.method = UITweener.Method.EaseInOut;
				ta.onFinished = (t) =>
				{
					ta = TweenAlpha.Begin(m_objGuideEffect, 0.7f, 0.7f);
					ta.method = UITweener.Method.EaseInOut;
					ta.style = UITweener.Style.PingPong;
				};
			}
		}

        if (string.IsNullOrEmpty(ids) || ids == "-1")
		{
            m_animationCards[0].transform.parent.gameObject.SetActive(false);
		}
		else
		{
            m_nOptionalCard = 1;
			string[] cardIds = ids.Split('_');
			// Offers beyond the number of animation cards are dropped. Card i starts after i*0.5
			// seconds, so three offers start at 0, 0.5 and 1.0.
			int count = cardIds.Length <= m_animationCards.Length ? cardIds.Length : m_animationCards.Length;
			for (int i = 0; i < count; i++)
			{
				m_animationCards[i].Init(cardIds[i], i * 0.5f);
			}
		}
	}

	void OnSelectCard(string id)
	{
		if (!string.IsNullOrEmpty(m_selectCardID))
			return;
		NetSSelectCard(id);
	}

	//将选中的卡转移到排列中
	void OnMoveCard(string id)
	{
		for (int i = 0; i < m_animationCards.Length; i++)
		{
			m_animationCards[i].MoveCardEndpos(id);
		}
	}

	void OnMoveCardEnd(string id)
	{
		addImageHead(id);
		// Shows current/total, where total is max(current, 10) plus extra draws plus the offer
		// flag: 7 cards, 2 extra draws and an open offer give 7/13.
		m_CardGroup.Format((m_grid.transform.childCount + m_nPendingHeads).ToString(), (Mathf.Max(m_grid.transform.childCount + m_nPendingHeads, 10) + m_nExtraCount + m_nOptionalCard).ToString());
		m_grid.repositionNow = true;
		OptionalCardIds(m_nextCards);
	}
	
	void InitImageHead(string ids)
	{
		if (string.IsNullOrEmpty(ids))
		{
			m_CardGroup.Format("0", (Mathf.Max(m_grid.transform.childCount, 10) + m_nExtraCount + m_nOptionalCard).ToString());
		}
		else
		{
			string[] cardIds = ids.Split('_');
			InitImageHeadArray(cardIds);
		}
	}

	void InitImageHeadArrayUser(string[] ids)
	{
		foreach (string cardid in ids)
		{
			addImageHead(UserData.Instance.ArenaKingCards.GetUserCardInfo(cardid).CardId);
		}

		// The current count uses ids.Length because the heads just requested have not loaded yet,
		// while the total uses the grid children only.
		m_CardGroup.Format(ids.Length.ToString(), (Mathf.Max(m_grid.transform.childCount, 10) + m_nExtraCount + m_nOptionalCard).ToString());
		m_grid.repositionNow = true;
	}

    void InitImageHeadArray(string[] ids)
    {
		foreach (string cardid in ids)
        {
            addImageHead(cardid);
        }

	    m_CardGroup.Format(ids.Length.ToString(), (Mathf.Max(m_grid.transform.childCount, 10) + m_nExtraCount + m_nOptionalCard).ToString());
		m_grid.repositionNow = true;
    }
    
    void addImageHead(string id)
    {
		// Incremented before the load starts, so counts read before the callback still include
		// this head.
		m_nPendingHeads++;
		ResourceSystem.LoadAsync(m_strImageHeadPath, (UnityEngine.Object cardElement) =>
		    {
                m_nPendingHeads--;
                GameObject Go = GameObject.Instantiate(cardElement) as GameObject;
                Go.transform.parent = m_grid.transform;
                // Named after parenting, so with an empty grid the first head is named 99_id and
                // the next 98_id.
                Go.name = (100 - m_grid.transform.childCount).ToString() + "_" + id;
                Go.transform.localScale = Vector3.one;
                Go.transform.localPosition = new Vector3(0, 0, -10);
                Go.GetComponent<UIArenakingCardPlaceElement>().setCardID(id);
		    });
    }

    protected void OnGUICancel()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnShowRulePanel()
    {
        UISystem.Instance.CreateMessageBox("GUI/Arenaking/RuleMsgBox", (UIMessageBox layer) => 
		{
			layer.GetComponent<UIRulePanel>().SetData(m_data);
		});
    }

	void OnShowRunes()
	{
        UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingRunes", (layer) => layer.GetComponent<ArenakingRunes>().Init(m_RuneList));
	}

	void OnGetNewCard()
	{
		WWWForm form = new WWWForm();
        GameServer.Instance.Request("arenaking.php?do=ExtraCard", form, NetRExtraCard);
	}

	void NetRExtraCard(GameServer.Response ret)
	{
        UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			// A granted extra draw uses up one count, marks an offer as open and reshows the offer
			// container that an empty offer hides.
			m_nExtraCount--;
			m_nOptionalCard = 1;
			m_GetCardNum.Format(m_nExtraCount.ToString());
			OptionalCardIds(ret.Data.ToString());
			m_animationCards[0].transform.parent.gameObject.SetActive(true);
		}
	}
	
	void OnNext()
	{
		// Backward returns the window now shown. When that window is the rule screen,
		// UpdateSchedule sets the flag that makes UIArenakingEnterGame fetch again.
		UIArenakingRule r = UISystem.Instance.Backward(gameObject) as UIArenakingRule;
		if (r != null)
		{
			r.UpdateSchedule();
		}
	}
}
