/*
 * Shows the legion shop. Init requests the card list, and each response rebuilds the ShopCard
 * grid, the honour, the shop level and two countdowns. RefreshAllTime repeats every second to tick
 * both timers. When the refresh timer runs out it asks for the shop again, which restarts the
 * cycle through OnAckLegionShop. ShopCard calls BuyCardSucess after a purchase, and clicking the
 * countdown offers to pay Cash to clear the buy timer.
 */
using UnityEngine;

public class LegionShopInterface : MonoBehaviour {
	GameObject m_objTabControl;
	public UILabel m_objHonour;
	public UILabel m_objCountDown;
	public UILabel m_objShopLevel;
	public UILabel m_objRefreshTime;
	public GameObject m_objLabelShopLevel;
	public GameObject m_objGrids;
	public GameObject m_objShopCardPrefab;
	public UIDraggablePanel m_cardsPanel;
	public Transform m_transBG;

	private GameObject[] m_objShopCards;
	private int m_n32BuyTime;
	private int m_n32RefreshTime;
	public void Init(GameObject control)
	{
		m_objTabControl = control;
		m_objLabelShopLevel.SetActive(false);
		m_objShopLevel.gameObject.SetActive(false);
		//请求当前联盟商店卡牌数据
		GameServer.Instance.Request("legion.php?do=Shop", null, OnAckLegionShop);
		UISystem.Instance.StartLoading(m_objTabControl);
	}

	void OnAckLegionShop(GameServer.Response res) {
		UISystem.Instance.OnLoadOK(m_objTabControl);
		if (res.NetError || !res.Success) {
			// Loading is cleared before the check, and a failed response closes the shop window.
			Destroy(gameObject);
			return;
		}
		UIGrid grids = m_objGrids.GetComponent<UIGrid>();
		if(m_objShopCards != null)
		{
			for(int i = 0; i < m_objShopCards.Length; i++)
			{
				Destroy(m_objShopCards[i]);
			}
			// Destroy takes effect at the end of the frame, so the old cards are detached now to
			// keep Reposition from laying them out with the new ones.
			m_objGrids.transform.DetachChildren();
			m_objShopCards = null;
		}
		m_objShopCards = new GameObject[res.Data["CardIds"].Count];
		for(int i = 0; i < m_objShopCards.Length; i++)
		{
			m_objShopCards[i] = GameObject.Instantiate(m_objShopCardPrefab);
			// Zero-padded names keep name order equal to index order, so "000002" comes before
			// "000010".
			m_objShopCards[i].name = i.ToString("000000");
			m_objShopCards[i].transform.parent = m_objGrids.transform;
			m_objShopCards[i].transform.localPosition = new Vector3(0,0,-1);
			m_objShopCards[i].transform.localScale = Vector3.one;	
			m_objShopCards[i].GetComponent<ShopCard>().Init(
				res.Data["CardIds"][i].ToString(),
				m_objTabControl,
				gameObject				
			);
		}

		if(UserData.Instance.Legions.m_pobjData["MyInfo"].Count != 0)
		{
			m_objHonour.text = UserData.Instance.Legions.m_pobjData["MyInfo"]["Honor"].ToString();
		}
		
		if(UserData.Instance.Legions.m_pobjData["MyLegion"].Count != 0)
		{
			LegionTechnologyInterface script = gameObject.transform.parent.GetComponent<LegionTechnologyInterface>();
			if(res.Data["ShopLevel"].ToString() != "0")
			{
				m_objLabelShopLevel.SetActive(true);
				m_objShopLevel.gameObject.SetActive(true);
				m_objShopLevel.text = res.Data["ShopLevel"].ToString();
			}
		}
		m_n32BuyTime = int.Parse(res.Data["BuyTime"].ToString());
		m_n32RefreshTime = int.Parse(res.Data["RefreshTime"].ToString());
		// A zero or negative buy time shows as 00:00:00, the exact text that makes
		// OnClickCountDown do nothing.
		if(m_n32BuyTime <= 0)
		{
			m_objCountDown.text = "00:00:00";
		}
		else
		{
			m_objCountDown.text = ShowTime(m_n32BuyTime);
		}
		m_objRefreshTime.text = ShowTime(m_n32RefreshTime);
		grids.Reposition();
		// Restarted on each response; RefreshAllTime cancels it before asking for the shop again.
		InvokeRepeating("RefreshAllTime", 1,1);
		m_cardsPanel.ResetPosition();
	}
	private void RefreshAllTime()
	{
		if(m_n32RefreshTime <= 0)
		{
			GameServer.Instance.Request("legion.php?do=Shop", null, OnAckLegionShop);
			UISystem.Instance.StartLoading(m_objTabControl);
			CancelInvoke();
			return;
		}
		if(m_n32BuyTime > 0)
		{
			m_objCountDown.text = ShowTime(--m_n32BuyTime);
		}
		if(m_n32RefreshTime > 0)
		{
			m_objRefreshTime.text = ShowTime(--m_n32RefreshTime);
		}
	}

	string ShowTime(int t)
	{	
		string str = null;
		// The hour part appears only when nonzero: 3725 gives "01:02:05" and 65 gives "01:05".
		string	h	= (t/3600).ToString();
		string	m	= ((t % 3600)/60).ToString();
		string	s	= ((t % 3600) % 60).ToString();
		if(h.Length >= 2)
		{
			str = h +":";
		}
		else if(h != "0" && h.Length == 1)
		{
			str = "0"+h +":";
		}
		if(m.Length == 2)
		{
			str = str +m+":";
		}
		else
		{
			str = str +"0"+m+":";
		}
		if(s.Length == 2)
		{
			str += s;
		}
		else
		{
			str = str +"0"+s;
		}
		return str;
	}

	public void BuyCardSucess(int t, int honour)
	{
		m_n32BuyTime = t;
		m_objCountDown.text = ShowTime(m_n32BuyTime);
		if(UserData.Instance.Legions.m_pobjData["MyInfo"].Count != 0)
		{
			UserData.Instance.Legions.m_pobjData["MyInfo"]["Honor"] = int.Parse(honour.ToString());
			m_objHonour.text = UserData.Instance.Legions.m_pobjData["MyInfo"]["Honor"].ToString();
		}
        GeneralMessageBoxController.Pop("LegionShopExchanged", "", null);
	}
	void OnClickCountDown()
	{
		if(m_objCountDown.text == "00:00:00")
		{
			return;
		}
		// Rounds the buy time up to whole minutes, then up to whole blocks of
		// shop_clear_user_cd_time minutes, each block costing shop_clear_user_cd_cash. With 130
		// seconds and a block of 2, that is 3 minutes and 2 blocks.
		int m = m_n32BuyTime/60+(m_n32BuyTime % 60 == 0?0:1);
		int count = (m/LegionSetting.Instance.shop_clear_user_cd_time()+(
			m%LegionSetting.Instance.shop_clear_user_cd_time() == 0?0:1)) * 
			LegionSetting.Instance.shop_clear_user_cd_cash();
		var values = new string[] 
		{
            count.ToString()
		};
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer) {
			AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
			box.Init("LegionShopPayTip",values);
			box.SetCallback(CountDown);
		});
	}

	void CountDown(int ret)
	{
		// Only 1 sends the request; 0 and any other result do nothing.
		if(ret == 0)
		{
			return;
		}
		if(ret == 1)
		{
			GameServer.Instance.Request("legion.php?do=ClearBuyTime", null, OnAckCountDown);
			UISystem.Instance.StartLoading(m_objTabControl);
			return;
		}
	}

	void OnAckCountDown(GameServer.Response res) {
		UISystem.Instance.OnLoadOK(m_objTabControl);
		
		if (res.NetError || !res.Success) {
			return;
		}
        // Cash falls by the amount the server returns in Cash. The buy timer is zeroed so later
        // ticks leave it alone.
        UserData.Instance.Info.Cash = UserData.Instance.Info.Cash - int.Parse(res.Data["Cash"].ToString());
		m_n32BuyTime = 0;
		m_objCountDown.text = "00:00:00";
	}
	void OnClickBack()
	{
		Destroy(gameObject);
	}

	int m_n32WidthRecord;
	void Update()
	{
		// Runs only when the screen width changes, which includes the first frame because the
		// record starts at 0.
		if(m_n32WidthRecord == Screen.width)
		{
			return ;
		}
		m_n32WidthRecord = Screen.width;
		float width = m_transBG.localScale.x;
		m_cardsPanel.ResetPosition();
		// Clips to the background width less 40, centred at half that width, with a height of 400.
		m_cardsPanel.panel.clipRange = new Vector4(width/2,0,width-40,400);
	}
}
