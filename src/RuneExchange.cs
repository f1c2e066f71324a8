/*
 * Tabbed window with four pages: tab indices 0 to 3 map to temples, exchange, strengthen and sell,
 * and pageIndex remembers the visible one. Loading resets pageIndex to -1 so that the first
 * RefreshCurrTab(0) always runs, then shows the coin balance and initialises the exchange page.
 * Refreshes re-read the coins and are passed on only when the strengthen or sell page is open;
 * enchant completion goes only to the strengthen page.
 */
using UnityEngine;

public class RuneExchange : UIWindow
{
	public GameObject templesPanel;

	public GameObject exchangePanel;

	public GameObject StrengthPanel;

	public GameObject SellPanel;

	public UISprite m_sprXian1;

	public UISprite m_sprXian2;

	public UISprite m_sprXian3;

	public UISprite m_sprXian4;

	public UILabel m_labelCoins;

	public MuseMainInterface templesPage;

	/// <summary>
	/// Indexed by tab number alongside m_bg_Arr; RefreshCurrTab walks both by this array's length,
	/// so m_bg_Arr needs at least as many entries.
	/// </summary>
	public UILabel[] m_Lab_Arr = new UILabel[4];

	public UISprite[] m_bg_Arr = new UISprite[4];

	public RuneExchangeTab exchangePage;

	public CardRuneMsg strengthPage;

	public SellMsg sellPage;

	private int pageIndex;

	protected override void OnLoad(UISystem.Navigation op)
	{
		// -1 matches no tab, so the following call is not skipped by RefreshCurrTab's same-tab
		// check.
		pageIndex = -1;
		OnClickTemples();
		OnRefreshCoin();
		exchangePage.Init();
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.GetPiece);
	}

	protected override void OnRefresh(UISystem.Navigation op)
	{
		OnRefreshCoin();
		switch (pageIndex)
		{
		case 0:
		case 1:
			break;
		case 2:
			strengthPage.Refresh();
			break;
		case 3:
			sellPage.Refresh();
			break;
		}
	}

	public void RefreshCoinView()
	{
	}

	private void OnEnchantOver()
	{
		switch (pageIndex)
		{
		case 0:
		case 1:
			break;
		case 2:
			strengthPage.OnEnchantOver();
			break;
		}
	}

	private void OnClickTemples()
	{
		RefreshCurrTab(0);
	}

	private void OnClickExchange()
	{
		RefreshCurrTab(1);
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterExchangePieceUI);
		if (base.transform.GetComponentInChildren<RuneExchangeTab>() != null)
		{
			// Runs on every click, even when the tab was already open, since only RefreshCurrTab
			// returns early.
			GameServer.Instance.Request("meditation.php?do=ExchangeList", null, base.transform.GetComponentInChildren<RuneExchangeTab>().OnAckGetPieceList);
		}
	}

	private void OnClickStrength()
	{
		RefreshCurrTab(2);
	}

	private void OnClickSell()
	{
		RefreshCurrTab(3);
	}

	private void OnBackButton()
	{
		UISystem.Instance.Backward(base.gameObject);
	}

	public void OnRefreshCoin(string coin)
	{
		m_labelCoins.text = coin;
	}

	public void OnRefreshCoin()
	{
		m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
	}

	public void RefreshCurrTab(int index)
	{
		// Reselecting the open tab does nothing, so repeat clicks do not reinitialise a page.
		if (pageIndex == index)
		{
			return;
		}
		pageIndex = index;
		m_sprXian1.alpha = 0f;
		m_sprXian2.alpha = 0f;
		m_sprXian3.alpha = 0f;
		m_sprXian4.alpha = 0f;
		templesPanel.SetActive(false);
		exchangePanel.SetActive(false);
		StrengthPanel.SetActive(false);
		SellPanel.SetActive(false);
		// Every tab is reset to the unselected colour with its background hidden before the chosen
		// one is highlighted.
		for (int i = 0; i < m_Lab_Arr.Length; i++)
		{
			m_Lab_Arr[i].color = new Color(0.4745098f, 0.5254902f, 0.54901963f, 1f);
			m_bg_Arr[i].gameObject.SetActive(false);
		}
		UILabel obj = m_Lab_Arr[index];
		Color color = (m_Lab_Arr[index].color = new Color(1f, 1f, 1f, 1f));
		obj.color = color;
		m_bg_Arr[index].gameObject.SetActive(true);
		if (index == 0)
		{
			m_sprXian1.alpha = 1f;
			templesPage.InIt(null);
			templesPanel.SetActive(true);
		}
		else if (index == 1)
		{
			m_sprXian2.alpha = 1f;
			exchangePanel.SetActive(true);
		}
		else if (index == 2)
		{
			m_sprXian3.alpha = 1f;
			strengthPage.CleanView();
			strengthPage.Init(false);
			StrengthPanel.SetActive(true);
		}
		else
		{
			m_sprXian4.alpha = 1f;
			sellPage.Init();
			sellPage.ClearSellRune();
			SellPanel.SetActive(true);
		}
	}
}
