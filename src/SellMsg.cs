/*
 * Builds a sell screen for two id lists, one of cards and one of runes. SelectBase windows fill
 * the lists, using the show and select filters below. DynamisObj draws each list two ids per row
 * from a JSON array, and SetPrice adds up the static Price of every chosen id. OnSell asks for
 * confirmation when a choice has 4 or more stars, or is a card at level 5 or above. It then posts
 * the ids joined with underscores. A successful sale adds the last computed total to the local
 * coin count and clears both lists. Init must run first so that the row callbacks are set.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class SellMsg : MonoBehaviour
{
	//整个银币数量
	public UILabel m_uilabCoin;
	//底部的价格
	public UILabel m_uilabPrice;
	//卡牌的价格
	public int m_n32CardPrice = 0;
	//符文的价格
	public int m_n32RunePrice = 0;

	/// <summary>
	/// Not read by any method shown here. The coin label is filled from
	/// UserData.Instance.Info.Coins.
	/// </summary>
	public int  m_n32Coins;//银币
	//文字
	public StringIDLabel m_strIDLabelCard;
	public StringIDLabel m_strIDLabelRune;
	//动态加载两个卡 
	public DynamisObj m_DynamisObj_Card;
	public DynamisObj m_DynamisObj_Rune;
	//卡牌的id
	private SelectElementData m_CardData = new SelectElementData();
	/// <summary>
	/// These lists are handed to SelectBase, so what the user picks there is what gets priced and
	/// sold here.
	/// </summary>
	private SelectElementData m_RuneData = new SelectElementData();

	/// <summary>
	/// Resets the labels, the row callbacks and the price, shows the current coins, and asks
	/// UserData to request the user's card group.
	/// </summary>
	public void Init()
	{
			
		m_strIDLabelCard.stringID = "ui_sell_cards";
		m_strIDLabelRune.stringID = "ui_sell_runes";

		m_DynamisObj_Card.m_CreateObjCallback = AddObjCallBack_Card;
		m_DynamisObj_Rune.m_CreateObjCallback = AddObjCallBack_Rune;

		m_n32CardPrice = 0;
		m_n32RunePrice = 0;
		SetPrice();
		m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();

		UserData.Instance.RequestUserCardGroup();
	}

	public void Refresh()
	{
		DynamisAddCards();
		DynamisAddRunes();
		SetPrice();
	}
		
	/// <summary>
	/// Handles a GameServer response. It first tells UISystem that loading is done, then leaves the
	/// window on a network error or an unsuccessful result.
	/// </summary>
	private void OnGetUserCardGroup(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.NetError || !ret.Success)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
	}

	//强化卡牌完成了，刷新列表
	public void SetStrengthenCard()
	{
		// Redraws the card rows and reprices. If a CardExchange window is open, its coin display
		// is refreshed too.
		DynamisAddCards();
		SetPrice();
		var wnd = UISystem.Instance.FindWindow<CardExchange>();
		if (wnd != null)
		{
			wnd.OnRefreshCoin();
		}//如果处于这个界面则刷新一下银币信息
	}
	//强化符文完成了，刷新列表
	public void SetStrengthenRune()
	{
		DynamisAddRunes();
		SetPrice();
		var wnd = UISystem.Instance.FindWindow<RuneExchange>();
		if (wnd != null)
		{
			wnd.OnRefreshCoin();
		}//如果处于这个界面则刷新一下银币信息
	}
	//设置卡牌和符文的价格加总
	public void SetPrice()
	{
		// Both totals are rebuilt from zero on every call. Ids with no user record are skipped,
		// and the static lookups are not null-checked.
		m_n32CardPrice = 0;
		foreach (string strId in m_CardData.m_strIDs)
		{
			UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(strId);
			if (userCard != null)
			{
				CardData kardData = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
				m_n32CardPrice += kardData.Price;
			}
		}
		m_n32RunePrice = 0;
		foreach (string strId in m_RuneData.m_strIDs)
		{
			UserRuneInfo userRune = UserData.Instance.Runes.GetUserRuneInfo(strId);
			if (userRune != null)
			{
				RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRune.RuneId);
				m_n32RunePrice += runeData.Price;
			}
		}
		m_uilabPrice.text = (m_n32CardPrice + m_n32RunePrice).ToString();
	}
	/// <summary>
	/// Each returns the static Price of one user card or rune.
	/// </summary>
	private int calculateCradCoins(string id)
	{
		
		UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		return Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId).Price;
	}
	private int calculateRuneCoins(string id)
	{
		UserRuneInfo userCard = UserData.Instance.Runes.GetUserRuneInfo(id);
		return Singleton<RuneDataBase>.Instance.GetRuneForID(userCard.RuneId).Price;
	}
	//从出售的list中去除某个卡牌
	private void OnRemoveCard(string id)
	{
		// Removes one occurrence of the id, then redraws and reprices the rows.
		if (m_CardData.m_strIDs.Contains(id))
		{
			m_CardData.m_strIDs.Remove(id);
		}
		DynamisAddCards();
		SetPrice();
	}

	private void OnRemoveRune(string id)
	{
		if (m_RuneData.m_strIDs.Contains(id))
		{
			m_RuneData.m_strIDs.Remove(id);
		}
		DynamisAddRunes();
		SetPrice();
	}
    
	//清空准备出售的符文
	public void ClearSellRune()
	{
		// Empties the rune list, then redraws and reprices.
		m_RuneData.m_strIDs.Clear();
		DynamisAddRunes();
		SetPrice();
	}

	//出售
	void OnSell()
	{
		// Both elite checks open the same confirmation box, and either one routes the answer into
		// SellCard. With no elite choice, the sale goes through at once.
		if (haveEliteStarCard())
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", new System.Action<UIMessageBox>(delegate(UIMessageBox layer)
				{
					AgreeCancelBox agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
					agreeCancelBox.Init("四星符文卡牌出售提示");
					agreeCancelBox.SetCallback(SellCard);
				}));
			return;
		}
		if (haveEliteStarRune())
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", new System.Action<UIMessageBox>(delegate(UIMessageBox layer)
				{
					AgreeCancelBox agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
					agreeCancelBox.Init("四星符文卡牌出售提示");
					agreeCancelBox.SetCallback(SellCard);
				}));
			return;
		}

		SellCard(1);
	}
		
	void SellCard(int ret)
	{
		// Only an answer of 1 sends the request. Any other value leaves the lists as they are.
		if (ret == 1)
		{
			WWWForm form = new WWWForm();
			form.AddField("Cards", getPreyCards());
			form.AddField("Runes", getPreyRunes());
			GameServer.Instance.Request("card.php?do=SaleCardRunes", form, OnSellResult);
		}
	}

	void OnSellResult(GameServer.Response ret)
	{
		DebugLog.Log("----------  " + ret.ToJson());
		if (ret.Success)
		{
			// Coins go up by the total from the last SetPrice. This happens before the prices are
			// zeroed, because zeroing first would add nothing.
			UserData.Instance.Info.Coins += (m_n32CardPrice + m_n32RunePrice);
			m_CardData.m_strIDs.Clear();
			m_RuneData.m_strIDs.Clear();
			m_n32CardPrice = 0;
			m_n32RunePrice = 0;
			// These calls redraw the now empty rows and refresh any open exchange window's coins.
			SetStrengthenCard();
			SetStrengthenRune();
			SetPrice();
			m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();
		}
	}
	/// <summary>
	/// A card counts as elite at 4 or more stars, or at level 5 or above. These are the same
	/// thresholds that OnCanSelect_Card rejects.
	/// </summary>
	private bool haveEliteStarCard()
	{
		for (int i = 0; i < m_CardData.m_strIDs.Count; i++)
		{
			UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_CardData.m_strIDs[i]);
			if (Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId).Star >= 4)
			{
				return true;
			}
			if (userCard.Level >= 5)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// A rune counts as elite only by its star count, which must be 4 or more.
	/// </summary>
	private bool haveEliteStarRune()
	{
		for (int i = 0; i < m_RuneData.m_strIDs.Count; i++)
		{
			UserRuneInfo userRune = UserData.Instance.Runes.GetUserRuneInfo(m_RuneData.m_strIDs[i]);
			if (Singleton<RuneDataBase>.Instance.GetRuneForID(userRune.RuneId).Star >= 4)
			{
				return true;
			}
		}
		return false;
	}

	//选择卡牌 出售
	void OnSelectCard()
	{

		// The select callbacks are set on the shared list before SelectBase.Init receives it. The
		// end callback only logs the final count.
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", new System.Action<UIWindow>(delegate(UIWindow layer)
			{
				SelectBase selectBase = layer.GetComponent<SelectBase>();
				m_CardData.m_IsCanSelectCallback = new SelectElementData.IsCanSure(OnCanSelect_Card);
				m_CardData.m_IsCanShowCallback = new SelectElementData.IsCanSure(OnCanShow_Card);

				selectBase.Init(m_CardData,
					true,
					true,
					SelectBase.InterfaceType.eCardMaterial,
					new SelectBase.OnSelectInterfaceEnd(delegate (SelectElementData data)
					{
						DebugLog.Log(data.m_strIDs.Count);
					}));
			}));
	}
	//选择符文，出售
	void OnSelectRune()
	{

		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", new System.Action<UIWindow>(delegate(UIWindow layer)
			{
				SelectBase selectBase = layer.GetComponent<SelectBase>();
				m_RuneData.m_IsCanSelectCallback = new SelectElementData.IsCanSure(OnCanSelect_Rune);
				m_RuneData.m_IsCanShowCallback = new SelectElementData.IsCanSure(OnCanShow_Rune);

				selectBase.Init(m_RuneData,
					true,
					true,
					SelectBase.InterfaceType.eRuneMaterial,
					new SelectBase.OnSelectInterfaceEnd(delegate (SelectElementData data)
					{
						DebugLog.Log(data.m_strIDs.Count);
					}));
			}));
	}

	//return返回键
	void OnClickBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}
    
	//获取出售的卡牌的字符串
	private string getPreyCards()
	{
		// Joins the ids with "_", so ["a","b","c"] becomes "a_b_c". An empty list gives "".
		string PreyCards = "";

		for (int i = 0; i < m_CardData.m_strIDs.Count; i++)
		{
			if (i != 0)
			{
				PreyCards += "_";
			}
			PreyCards += m_CardData.m_strIDs[i];
		}

		return PreyCards;
	}
	//获取出售的符文的字符串
	private string getPreyRunes()
	{
		string PreyRunes = "";

		for (int i = 0; i < m_RuneData.m_strIDs.Count; i++)
		{
			if (i != 0)
			{
				PreyRunes += "_";
			}
			PreyRunes += m_RuneData.m_strIDs[i];
		}

		return PreyRunes;
	}

	/******动态添加两个的卡牌*******/
	public void DynamisAddCards()
	{
		//组装json通过动态加载的接口一次性加载完毕
		JsonData AllOneAndTwo = LitJson.JsonMapper.ToObject("[]");  //存储数组[{"one":"101","Two":"102"},{"one":"101","Two":"102"}]
		// Pairs the ids into rows. For [a,b,c] the array becomes [{One:a,Two:b},{One:c,Two:""}].
		// Odd indices are skipped because each one was already used as Two. An empty list still
		// calls Init with an empty array, which passes no rows.
		string[] strIDs = null;
		strIDs = m_CardData.m_strIDs.ToArray();
		if (strIDs.Length != 0)
		{
			for (int i = 0; i < strIDs.Length; i++)
			{
				JsonData OneAndTwo = new JsonData();
				if (i % 2 == 0)//0 1一组 2 3一组......
				{
					OneAndTwo["One"] = strIDs[i];
					if (i == strIDs.Length - 1)
					{
						OneAndTwo["Two"] = "";
					}
					else
					{
						OneAndTwo["Two"] = strIDs[i + 1];
					}
					AllOneAndTwo.Add(OneAndTwo);
				} 
			}
		}
		m_DynamisObj_Card.Init(AllOneAndTwo);
	}
	/******动态添加两个的符文*******/
	public void  DynamisAddRunes()
	{
		//组装json通过动态加载的接口一次性加载完毕
		JsonData AllOneAndTwo = LitJson.JsonMapper.ToObject("[]");  //存储数组[{"one":"101","Two":"102"},{"one":"101","Two":"102"}]
		// Builds the same pairing for runes. The doubled assignment below stores the same value
		// once.
		string[] strIDs = null;
		strIDs = m_RuneData.m_strIDs.ToArray();
		if (strIDs.Length != 0)
		{
			for (int i = 0; i < strIDs.Length; i++)
			{
				JsonData OneAndTwo = new JsonData();
				if (i % 2 == 0)//0 1一组 2 3一组......
				{
					OneAndTwo["One"] = strIDs[i];
					if (i == strIDs.Length - 1)
					{
						OneAndTwo["Two"] = "";
					}
					else
					{
						OneAndTwo["Two"] = OneAndTwo["Two"] = strIDs[i + 1];

					}
					AllOneAndTwo.Add(OneAndTwo);
				} 
			}
		}
		m_DynamisObj_Rune.Init(AllOneAndTwo);
	}


	/******调动态加载Obj的时候都会调用这个方法自己处理obj上的数据******/
	public void AddObjCallBack_Card(GameObject obj,JsonData data)
	{
		// DynamisObj calls this for each row object with one pair. A missing second id arrives as
		// "".
		string str = data.ToString();
		//这里处理obj上面的数据
		obj.GetComponent<MateriaCardTwo>().SetCard(data["One"].ToString(),data["Two"].ToString());
	}
	public void AddObjCallBack_Rune(GameObject obj,JsonData data)
	{
		string str = data.ToString();
		obj.GetComponent<MateriaCardTwo>().SetRune(data["One"].ToString(),data["Two"].ToString());
	}

	/// <summary>
	/// A card is hidden when the checkbox flag is set and its level is above 0, when it is in the
	/// card group, or when its static data marks it as a contract.
	/// </summary>
	private bool OnCanShow_Card(string userID, bool bCheckbox)
	{
		UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(userID);
		CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
		if (userCard == null || cardData == null)
		{
			return false;
		}
		if (bCheckbox)
		{
			if (userCard.Level > 0)
			{
				return false;
			}
		}
		if (UserData.Instance.CardGroup.GetUserCardInfo(userID) != null)
		{
			return false;
		}
		if (cardData.isContract)//废卡不需回收
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A rune is hidden when the checkbox flag is set and its level is above 0, or when it is in
	/// the card group.
	/// </summary>
	private bool OnCanShow_Rune(string userID, bool bCheckbox)
	{
		UserRuneInfo userRune = UserData.Instance.Runes.GetUserRuneInfo(userID);
		RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRune.RuneId);
		if (userRune == null || runeData == null)
		{
			return false;
		}
		if (bCheckbox)
		{
			if (userRune.Level > 0)
			{
				return false;
			}
		}
		if (UserData.Instance.CardGroup.GetUserRuneInfo(userID) != null)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// A card can be selected only when it is below level 5, below 4 stars and not locked. The flag
	/// is not read.
	/// </summary>
	private bool OnCanSelect_Card(string userID, bool bCheckbox)
	{
		UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(userID);
		CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
		if (userCard == null || cardData == null)
		{
			return false;
		}
		if (userCard.Level >= 5)
		{
			return false;
		}
		if (cardData.Star >= 4)
		{
			return false;
		}
		if (userCard.Lock)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A rune can be selected only at level 0 and below 4 stars, whatever the flag is.
	/// </summary>
	private bool OnCanSelect_Rune(string userID, bool bCheckbox)
	{
		UserRuneInfo userRune = UserData.Instance.Runes.GetUserRuneInfo(userID);
		RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRune.RuneId);
		if (userRune == null || runeData == null)
		{
			return false;
		}
		if (userRune.Level > 0)
		{
			return false;
		}
			
		if (runeData.Star >= 4)
		{
			return false;
		}
		return true;
	}

}
