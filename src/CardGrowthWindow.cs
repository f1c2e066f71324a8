/*
 * Runs the card growth screen, which has four tabbed pages: strengthen, awake, power boost and
 * soul liberate. The selected card is kept in static fields that those pages read directly. Either
 * InitWindow overload first awaits the strengthen-and-wash config from the server, then stores the
 * card, draws it and opens the strengthen tab. Tab handlers switch pages through SetBtnState; the
 * power boost and soul liberate tabs first fetch their data and switch only when that request
 * succeeds. A window opened from base card data sets m_fromUserCardInfo false, and that blocks
 * those two tabs.
 */
using System.Threading.Tasks;
using UnityEngine;

public class CardGrowthWindow : UIWindow
{
	/// <summary>
	/// Indexed in parallel with m_btnBgList and m_pagelist by PageType value, so all three arrays
	/// must follow the enum order.
	/// </summary>
	public UILabel[] m_btnTextList;
	public GameObject[] m_btnBgList;
	public GameObject[] m_pagelist;

	public CardObject m_cardObject;
	public UILabel m_labelCoins;
	public UILabel m_labelCash;

	private enum PageType {
		strengthenPage,
		awakePage,
		powerBoostPage,
		soulLiberatePage,
	};

	/// <summary>
	/// Defaults to strengthenPage (0), so the first SetBtnState call hides page 0 before showing
	/// the chosen one.
	/// </summary>
	PageType curPageType;

	/// <summary>
	/// Static so PowerBoostPage can read the current card; only the UserCardInfo overload of
	/// InitWindow sets it.
	/// </summary>
	public static UserCardInfo m_userCardInfo;
	public static CardData m_cardinfo;

	public static StrengAndWashData m_strengAndWashData;
    public static bool m_fromUserCardInfo;

	protected override void OnLoad (UISystem.Navigation op){}

	protected override void OnRefresh( UISystem.Navigation op )
	{
		// Only the power boost and soul liberate pages reload on refresh; both re-request their
		// server data.
		if(curPageType == PageType.powerBoostPage)
			m_pagelist[(int)PageType.powerBoostPage].transform.GetComponent<PowerBoostPage>().Refresh();
		else if(curPageType == PageType.soulLiberatePage)
			m_pagelist[(int)PageType.soulLiberatePage].transform.GetComponent<SoulLiberatePage>().Refresh(); 
	}
		
	public async void InitWindow(UserCardInfo userCardInfo)
	{
        m_fromUserCardInfo = true;

		WWWForm form = new WWWForm();
		form.AddField("CardId", userCardInfo.CardId);
        // The callback completes the task whether or not the request succeeded, so on failure the
        // window still opens, with m_strengAndWashData left at its previous value.
        TaskCompletionSource<bool> task = new TaskCompletionSource<bool>();
		GameServer.Instance.Request ("strengandwash.php?do=GetStrengAndWashConf", form, (GameServer.Response res) =>
		{
			if(res.Success)
			{
				m_strengAndWashData = new StrengAndWashData(res.Data);
			}
            task.SetResult(true);
		});

        await task.Task;

		// Set after the await, so while the config request is pending the static card fields still
		// hold the previous card.
		m_userCardInfo = userCardInfo;
		m_cardinfo = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);

		m_cardObject.Init(m_userCardInfo, 0); // 显示卡牌
		
		OnClickStrengthenBtn();			// 点击强化按钮

		UpdateCurrency();
	}

    public async void InitWindow(CardData cardData)
    {
        // This overload leaves m_userCardInfo unchanged; the false flag is what keeps the tabs
        // that need an owned card from opening.
        m_fromUserCardInfo = false;
        
        WWWForm form = new WWWForm();
		form.AddField("CardId", cardData.CardId);
        TaskCompletionSource<bool> task = new TaskCompletionSource<bool>();
		GameServer.Instance.Request ("strengandwash.php?do=GetStrengAndWashConf", form, (GameServer.Response res) =>
		{
			if(res.Success)
			{
				m_strengAndWashData = new StrengAndWashData(res.Data);
			}
            task.SetResult(true);
		});
        await task.Task;

		m_cardinfo = cardData;
		m_cardObject.Init(m_cardinfo, 0); // 显示卡牌
		OnClickStrengthenBtn();			// 点击强化按钮
		UpdateCurrency();
    }
	
	public void RefreshCardObject()
	{
		// Draws m_userCardInfo, not m_cardinfo, so it shows the stored user card even if the
		// window was opened from base card data.
		m_cardObject.Init(m_userCardInfo, 0); // 显示卡牌
	}

	public void UpdateCurrency()
	{
		m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
		m_labelCash.text = UserData.Instance.Info.Cash.ToString();
	}

	public void OnClickRule()
	{
        UISystem.Instance.CreateMessageBox( "GUI/CompettionSeason/CommonRole", layer => 
        {
			layer.GetComponent<CommonRole>().init(RULETYPE.UNLOCK_STIGMATA);;
		});
	}

	public void OnClickInoriStone()
	{
	}

	public void OnClickCard()
	{
        // The detail view depends on how the window was opened: an owned card or only base card
        // data.
        if (m_fromUserCardInfo)
        {
            CardRuneDetailsWindow.ShowUserCard(m_userCardInfo , CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
        }
        else
            CardRuneDetailsWindow.ShowBaseCard(m_cardinfo , 0 , "" , "" , 0 , 0); // 显示卡牌详情
	}

	public void OnClickClose() // 关闭界面
	{
		UISystem.Instance.Backward (gameObject);
	}

	public void OnClickStrengthenBtn() // 点击强化按钮
	{
		SetBtnState(0);
		m_pagelist[0].GetComponent<StrengthenPage>().RefreshPage();
	}

	public void OnClickAwakeBtn() // 点击觉醒按钮
	{
		//只有3星以上才可觉醒
		if(m_cardinfo.Star < 3)
		{
			// A card below three stars gets a message box, and the current tab stays shown.
			UISystem.Instance.CreateMessageBox( "GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer => 
			{
				layer.GetComponent<AlphaBox>().Init("CardAwake_UnableAwake", "dialog_sclose");
			});
		}
		else
		{
			SetBtnState(1);
			m_pagelist[1].GetComponent<AwakePage>().RefreshPage();
		}
	}

	public void OnClickPowerBoostBtn()
	{
        // Power boost needs an owned card id, so a window opened from base data shows a message
        // instead.
        if (!m_fromUserCardInfo)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
            {
                layer.GetComponent<AlphaBox>().Init("CardAwake_NotHaveCard", "dialog_sclose");
            });
            return;
        }

		WWWForm form = new  WWWForm ();
		form.AddField("userCardId",m_userCardInfo.UserCardId);
		GameServer.Instance.Request ("force.php?do=GetUserCardForce",form, (GameServer.Response ret) => {
			if( ret.Success )
			{
				PowerBoostPage powerboostPage = m_pagelist[2].GetComponent<PowerBoostPage>();
				// Set true before onCardForceMessage, which flips it and calls OnClickAtkPage, so
				// the attack sub-page opens first.
				powerboostPage.m_bCurIsAtk = true;
				Singleton<PropDataBase>.Instance.checkNetGetProps();
				// The tab switches only after a successful reply; a failed request leaves the
				// current page shown.
				SetBtnState(2);
				powerboostPage.onCardForceMessage(ret);
			}
		});
	}

	public void OnClickSoulLiberateBtn() // 点击解放按钮
	{
		if (!m_fromUserCardInfo) 
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer => 
			{
				layer.GetComponent<AlphaBox>().Init("CardAwake_NotHaveCard", "dialog_sclose");
            });
			return;
		}

		WWWForm form = new  WWWForm ();
		form.AddField("userCardId", m_userCardInfo.UserCardId);
		GameServer.Instance.Request("SoulFetters.php?do=GetUserCardSoulFetters", form, (GameServer.Response ret) => {
			if( ret.Success )
			{
				SetBtnState(3);
				SoulLiberatePage soulLiberatePage = m_pagelist[3].GetComponent<SoulLiberatePage>();
				soulLiberatePage.isSoulSworn = true;
				soulLiberatePage.onSoulSwornResd(ret);
			}
		});
	}

	public void SetBtnState(int index)
	{
		// Greys and hides the current tab before lighting the new one; when index equals the
		// current tab, both steps hit the same entry and it ends up shown.
		m_btnTextList[(int)curPageType].color = Color.gray;
		m_btnTextList[index].color = Color.white;

		m_btnBgList[(int)curPageType].SetActive(false);
		m_btnBgList[index].SetActive(true);

		m_pagelist[((int)curPageType)].SetActive(false);
		m_pagelist[index].SetActive(true);

		curPageType = (PageType)index;
	}
	void OnClickDiamondExchangeForMainInterface()
	{
		GameServer.Instance.Request("InoriExchange.php?do=GetChangeInfoByStone",null,OnDiamondExchangeForMainInterface);
	}
	void OnDiamondExchangeForMainInterface(GameServer.Response res)
	{
		if(!res.Success){
			return;
		}
		// Both counts are parsed through their string form, so a value that is not an integer
		// makes int.Parse throw here.
		int inoriStoneNum = int.Parse(res.Data["InoriStoneChangeNum"].ToString());
		int diamondNum = int.Parse(res.Data["StoneChangeToCashNum"].ToString());
			UISystem.Instance.CreateMessageBox("GUI/Pray/ExchangItems_MsgBox",layer => {
			ExchangItems_MsgBox exchangBox = layer.GetComponent<ExchangItems_MsgBox>();
			// The box gets the player's current stone count together with the two server counts.
			exchangBox.DiamondExchangeInit(UserData.Instance.Info.InoriStone, inoriStoneNum, diamondNum);
		});

	}
}
