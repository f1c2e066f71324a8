/*
 * Shows and upgrades a card's attack and HP boost levels on two sub-pages that share one cost
 * display and one upgrade button. The reply from GetUserCardForce is kept in cardMessage.
 * onCardForceMessage redraws the sub-page named by m_bCurIsAtk, and the page methods add the
 * card's base stat, read from CardGrowthWindow's static card data, to the boost values in the
 * reply. OnClickLvUpBtn sends the upgrade. washCardRes then deducts the shown cost locally,
 * updates the card and sets isEnchantOver, so the next Refresh also opens the result window.
 */
using LitJson;
using UnityEngine;

public class PowerBoostPage : MonoBehaviour {

	public GameObject[] m_pageList;
	public GameObject[] m_btnList;

	public EnhanceMaterial[] itemList;
	public UILabel m_cash;
	public UILabel m_coins;
	public UIButton m_lvUpBtn;

	public PropertyItem m_atkPageProp_1;
	public PropertyItem m_atkPageProp_2;
	public PropertyItem m_hpPageProp_1;
	public PropertyItem m_hpPageProp_2;
    public UIGrid m_gridItem ;

	/// <summary>
	/// True while the attack sub-page is shown; the page methods return early when it already
	/// matches, so callers flip it first to force a redraw.
	/// </summary>
	public bool m_bCurIsAtk;

	public GameObject m_objBtnUpgrade;
	public GameObject m_levelFull;
	/// <summary>
	/// Set after a successful upgrade and cleared by Refresh when it opens the result window.
	/// </summary>
	bool isEnchantOver = false;
	JsonData cardMessage;
	/// <summary>
	/// Last upgrade reply, read by showWashResult for the new level.
	/// </summary>
	JsonData EnhaceRes;
    #region page

 	public void OnClickAtkPage()
	{
        if (m_bCurIsAtk)
            return;
		m_pageList[0].SetActive(true);
		m_pageList[1].SetActive(false);
		m_btnList[0].SetActive(true);
		m_btnList[1].SetActive(false);
		m_bCurIsAtk = true;

		if(cardMessage!=null)
		{
			// Base attack at the card level, clamped to the array: with ten entries, level 12
			// reads index 9.
			int baseAtk = CardGrowthWindow.m_cardinfo.AttackArray[Mathf.Clamp(CardGrowthWindow.m_userCardInfo.Level, 0, CardGrowthWindow.m_cardinfo.AttackArray.Length-1)];
			// ToJson keeps the quotes of string values, so they are stripped before parsing; for
			// example "3" becomes 3.
			int curLv = int.Parse(cardMessage["AtkInfo"]["CurLv"].ToJson().Replace("\"",""));
			int nextLv = int.Parse(cardMessage["AtkInfo"]["NextLv"].ToJson().Replace("\"",""));
			int nextAtk = baseAtk + int.Parse(cardMessage["AtkInfo"]["NextAtk"].ToJson().Replace("\"",""));
			int curAtk = baseAtk + int.Parse(cardMessage["AtkInfo"]["CurAtk"].ToJson().Replace("\"",""));
			m_objBtnUpgrade.gameObject.SetActive(true);
			m_levelFull.gameObject.SetActive(false);
			// A boost level of 10 or more counts as maxed: the upgrade button is hidden and the
			// full marker is shown.
			if(curLv>=10)
			{
				m_levelFull.gameObject.SetActive(true);
				m_objBtnUpgrade.gameObject.SetActive(false);
			}
			m_atkPageProp_1.m_propertyValue_1.text = "Lv."+curLv.ToString();
			m_atkPageProp_1.m_propertyValue_2.text = "Lv."+nextLv.ToString();
			// The third column is the gain; current 2 and next 3 give 1.
			m_atkPageProp_1.m_propertyValue_3.text = (nextLv - curLv).ToString();

			m_atkPageProp_2.m_propertyValue_1.text = curAtk.ToString();
			m_atkPageProp_2.m_propertyValue_2.text = nextAtk.ToString();
			m_atkPageProp_2.m_propertyValue_3.text = (nextAtk - curAtk).ToString();

			// washCardRes reads these cost labels back to deduct the currencies, so they must hold
			// plain integers.
			m_coins.text = cardMessage["AtkInfo"]["Coins"].ToJson().Replace("\"","");
			m_cash.text = cardMessage["AtkInfo"]["Cash"].ToJson().Replace("\"","");

		}
		ShowMaterials();
	}

 	public void OnClickHpPage()
	{
        if (!m_bCurIsAtk)
            return;
		m_pageList[0].SetActive(false);
		m_pageList[1].SetActive(true);
		m_btnList[0].SetActive(false);
		m_btnList[1].SetActive(true);
		m_bCurIsAtk = false;

		if(cardMessage!=null)
		{
			// Base health is read from HpArray, with the same clamp.
			int baseHp = CardGrowthWindow.m_cardinfo.HpArray[Mathf.Clamp(CardGrowthWindow.m_userCardInfo.Level, 0, CardGrowthWindow.m_cardinfo.HpArray.Length-1)];

			int curLv = int.Parse(cardMessage["HpInfo"]["CurLv"].ToJson().Replace("\"",""));
			int nextLv = int.Parse(cardMessage["HpInfo"]["NextLv"].ToJson().Replace("\"",""));
			int nextHp = baseHp + int.Parse(cardMessage["HpInfo"]["NextHp"].ToJson().Replace("\"",""));
			int curHp = baseHp + int.Parse(cardMessage["HpInfo"]["CurHp"].ToJson().Replace("\"",""));
			m_objBtnUpgrade.gameObject.SetActive(true);
			// Same level cap of 10 as the attack page.
			if(curLv>=10)
			{
				m_objBtnUpgrade.gameObject.SetActive(false);
			}
			m_hpPageProp_1.m_propertyValue_1.text = "Lv."+curLv.ToString();
			m_hpPageProp_1.m_propertyValue_2.text = "Lv."+nextLv.ToString();
			m_hpPageProp_1.m_propertyValue_3.text = (nextLv - curLv).ToString();

			m_hpPageProp_2.m_propertyValue_1.text = curHp.ToString();
			m_hpPageProp_2.m_propertyValue_2.text = nextHp.ToString();
			m_hpPageProp_2.m_propertyValue_3.text = (nextHp - curHp).ToString();
			
			m_coins.text = cardMessage["HpInfo"]["Coins"].ToJson().Replace("\"","");
			m_cash.text = cardMessage["HpInfo"]["Cash"].ToJson().Replace("\"","");
		}
		ShowMaterials();
	}

	public void Refresh()
	{
		WWWForm form = new  WWWForm ();
		form.AddField("userCardId",CardGrowthWindow.m_userCardInfo.UserCardId);
		GameServer.Instance.Request ("force.php?do=GetUserCardForce",form, onCardForceMessage);
		// Shows the upgrade result once, after a successful upgrade reply set isEnchantOver.
		if(isEnchantOver){
			isEnchantOver = false;
			showWashResult();
		}
	}
	
	public void onCardForceMessage(GameServer.Response ret)
	{
		if( ret.Success )
		{
			this.cardMessage = ret.Data;
			// Inverts the flag before calling the page method, so its early-return guard passes
			// and the same sub-page is redrawn with the new data.
			if(m_bCurIsAtk)
			{
				m_bCurIsAtk = false;
				this.OnClickAtkPage();
			}
			else
			{
				m_bCurIsAtk = true;
				this.OnClickHpPage();
			}
			
		}
	}

	void ShowMaterials()
	{
		if(cardMessage!=null)
		{
			JsonData needProps;
		    if(m_bCurIsAtk)
			{
				needProps =  cardMessage["AtkInfo"]["Props"];
			}
			else
			{
				needProps =  cardMessage["HpInfo"]["Props"];
			}
			// There are six material slots; slots past the reply's prop count are filled with
			// zeros, so four props leave slots 4 and 5 at "0".
			for(int i=0;i<6;i++)
	        {
	            if(needProps.Count>i)
	            {
	                itemList[i].Init(needProps[i]["PropId"].ToJson(),needProps[i]["HaveNum"].ToJson().Replace("\"",""),
						needProps[i]["NeedNum"].ToJson().Replace("\"",""),true,null);
	            }
	            else itemList[i].Init("0","0","0",true,null);
	        }
			m_gridItem .Reposition();
		}
	}

 	public void OnClickLvUpBtn()
	{	
		WWWForm form = new  WWWForm ();
		form.AddField("userCardId",CardGrowthWindow.m_userCardInfo.UserCardId);
		// Type 0 upgrades attack and 1 upgrades HP, matching the sub-page that is shown.
		form.AddField("type",m_bCurIsAtk ? 0 : 1);
		GameServer.Instance.Request ("force.php?do=UpgradeCardForce",form, washCardRes);
	}
	void washCardRes(GameServer.Response ret){
		// Runs before the success check, so the user card list is re-requested even when the
		// upgrade failed.
		UserData.Instance.RequestUserCards();
		UISystem.Instance.OnLoadOK (gameObject);
		if(!ret.Success)
			return;
		// Set only on success, so the next Refresh shows this result.
		isEnchantOver = true;
		EnhaceRes = ret.Data;
		// The window's card entry, which receives the new values from this reply below.
		UserCardInfo serverUserCardInfo= CardGrowthWindow.m_userCardInfo;
		// The cost comes from the labels the page methods set, that is, the cost shown when the
		// button was pressed.
		UserData.Instance.Info.Coins-=int.Parse(m_coins.text);
		UserData.Instance.Info.Cash-=int.Parse(m_cash.text);
		// The reply's Atk and HP are stored as the card's added stats, which RefreshCardObject
		// then draws.
		CardGrowthWindow.m_userCardInfo.AddAtk = (int)ret.Data["Atk"];
		CardGrowthWindow.m_userCardInfo.AddHp = (int)ret.Data["HP"];
		CardGrowthWindow watch = UISystem.Instance.FindWindow<CardGrowthWindow>();
		watch.RefreshCardObject();// 刷新卡牌
		watch.UpdateCurrency(); // 刷新货币
		UISystem.Instance.CreateWindow( "GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab" ,layer =>{
			(layer as CardRuneBornWindow).InitEnchant(serverUserCardInfo);
		});
	}

	void showWashResult()
	{
		UserCardInfo serverUserCardInfo= CardGrowthWindow.m_userCardInfo;
		UISystem.Instance.CreateWindow( "GUI/StrengthenRoom/StrengthenResult", (UIWindow layer) => {
			StrengthenResult sr = layer.GetComponent<StrengthenResult>();
			// The reply's Level is taken as the new level and the old one as one below it: Level 4
			// is shown as 3 to 4.
			int newLevel = int.Parse(EnhaceRes["Level"].ToString());
			int oldLevel = newLevel - 1;
			if(m_bCurIsAtk)
			{
				// Passes the next value and the gain from the attack sub-page labels.
				sr.InitEnhanceCard(serverUserCardInfo.UserCardId, m_bCurIsAtk, m_atkPageProp_2.m_propertyValue_2.text, m_atkPageProp_2.m_propertyValue_3.text, oldLevel, newLevel);
			}
			else
			{
				sr.InitEnhanceCard(serverUserCardInfo.UserCardId, m_bCurIsAtk, m_hpPageProp_2.m_propertyValue_2.text, m_hpPageProp_2.m_propertyValue_3.text, oldLevel, newLevel);
			}
		});
	}
	#endregion
}
