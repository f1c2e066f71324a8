/*
 * One entry in the point-exchange shop. Init reads a JSON goods record to set the goods id,
 * remaining-times label, limit and price. It also picks an award icon and count by award type and
 * points the buy button at the owning window. SetButton then narrows the button state by the rank
 * limit, and a click on the item opens card or prop details for what Init recorded.
 */
using UnityEngine;

public class ExplorersPointExchangeItem : MonoBehaviour,IShopItem {


	public UISprite m_sprHeaderPic = null;
	public UITexture m_texHeaderPic = null;
	public UILabel m_lblAwardCount = null;
	public UITexture m_texHeadCover = null;

	public GameObject m_objLimitPoint = null;
	public UILabel m_labelLimitPoint = null;

	public BoxCollider m_btnCollider = null;

	string occultId;

	string strCount;

	public StringIDLabel const_xn;

	public GameObject const_bg;

	public UILabel const_je;

	int limitCount;

	/// <summary>
	/// Set when times is negative; SetButton then keeps the remainder background hidden.
	/// </summary>
	bool isMAx = false;
	public UIButtonMessage buy;

	public StarNumManager starts;

	CardData cardData;
	public LitJson.JsonData item;
	public string GetID()
	{
		return occultId;
	}
	
	public int Price 
	{
		get;private set;
	}

	public void Init(LitJson.JsonData data,GameObject ob)
	{
		buy.target = ob;
		this.occultId = data ["goodsId"].ToString ();
		const_xn.stringID = "StarExpeditionRemainder3";

		// A negative times hides the remainder display. "0" disables the button collider and
		// switches the label text, and any other count is formatted into the label.
		if (int.Parse(data["times"].ToString()) < 0)
		{
			const_xn.gameObject.SetActive(false);
			const_bg.gameObject.SetActive(false);
			isMAx = true;
		}else
		{
			m_btnCollider.enabled = !(data["times"].ToString() == "0");
			if(data["times"].ToString() == "0")
			{
				const_xn.stringID = "StarExpeditionRemainder2";
			}else
			{
				const_xn.Format(new string[]{data["times"].ToString()});
			}
		}

		// A missing limit becomes 0, which SetButton treats as having no limit marker.
		if (data.Contains ("limit"))
			this.limitCount = int.Parse (data ["limit"].ToString ());
		else
			this.limitCount = 0;
		if (data.Contains ("point"))
		{
			const_je.text = data["point"].ToString();
		}

		// Types 1 to 3 show an atlas sprite and take the count from AwardValue. Types 4 and 7 show
		// a card head and stars with the count from AwardNum, 10 shows a prop image, and 13 a
		// fixed texture. Other types set no icon.
		int type = int.Parse(data["AwardType"].ToString());
		switch (type) 
		{
			case 1:					//金钱
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_coin_1";

				m_texHeaderPic.gameObject.SetActive(false);
			
				if (data.Contains("AwardValue"))
				{
					strCount = "x";
					strCount += data["AwardValue"].ToString();
				}
			break;
			case 2:					//金币
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_dimond_2";
				
				m_texHeaderPic.gameObject.SetActive(false);
				
				if (data.Contains("AwardValue"))
				{
					strCount = "x";
					strCount += data["AwardValue"].ToString();
				}
				break;
			case 3:					//经验
				m_sprHeaderPic.gameObject.SetActive(true);
				m_sprHeaderPic.spriteName = "icon_piece_1";
			
				m_texHeaderPic.gameObject.SetActive(false);
			
				if (data.Contains("AwardValue"))
				{
					strCount = "x";
					strCount += data["AwardValue"].ToString();
				}
				break;
			case 4:					//卡牌头像
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()),delegate(UnityEngine.Object asset) 
			{
				m_texHeaderPic.mainTexture = asset as Texture;
			});

			m_sprHeaderPic.gameObject.SetActive(false);
			CardData cardinfo = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                                    
			cardData = cardinfo;
			if(cardinfo != null)
			{
				starts.gameObject.SetActive(true);
				starts.setStarNum(cardData.Star);
			}
			if (data.Contains("AwardNum"))
			{
				strCount = "x";
				strCount += data["AwardNum"].ToString();
			}
			m_texHeaderPic.gameObject.SetActive(true);
			break;
        // Same as type 4, except that the head cover is shown on top.
        case 7:					//碎片卡牌
                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()), delegate (UnityEngine.Object asset)
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    });

                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_texHeadCover.gameObject.SetActive(true);
                    CardData cardinfo2 = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());

                    cardData = cardinfo2;
                    if (cardinfo2 != null)
                    {
                        starts.gameObject.SetActive(true);
                        starts.setStarNum(cardData.Star);
                    }
                    if (data.Contains("AwardNum"))
                    {
                        strCount = "x";
                        strCount += data["AwardNum"].ToString();
                    }
                    m_texHeaderPic.gameObject.SetActive(true);
                    break;
                case 10:					//道具
                    PropData propData = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
                    // Stored so that OnClickItem can open the prop details box.
                    item = Singleton<PropDataBase>.Instance.GetPropForID(data["AwardValue"].ToString());
                    Common.LoadPropImg(propData.PropId, this.m_texHeaderPic);
                    m_sprHeaderPic.gameObject.SetActive(false);
			m_texHeadCover.gameObject.SetActive(false);

			if (data.Contains("AwardNum"))
			{
				strCount = "x";
				strCount += data["AwardNum"].ToString();
			}
			break;
			case 13:	//龙晶
			ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon",delegate(UnityEngine.Object asset) 
			{
				m_texHeaderPic.mainTexture = asset as Texture;
			});
			m_sprHeaderPic.gameObject.SetActive(false);
			m_texHeadCover.gameObject.SetActive(false);

			if (data.Contains("AwardValue"))
			{
				strCount = "x";
				strCount += data["AwardValue"].ToString();
			}
			break;
		}
		// strCount persists between calls, so a case that finds no count key leaves the previous
		// text, or null on a fresh item.
		m_lblAwardCount.text = strCount;
	}

	public void SetButton(bool active)
	{
		// The collider can only be turned off here, never back on, so an item that Init disabled
		// for zero times stays disabled.
		if (m_btnCollider.enabled)
			m_btnCollider.enabled = active;
		if (limitCount == 0)
			m_objLimitPoint.SetActive (false);
		else if (limitCount > 0) {
			m_objLimitPoint.SetActive (!active);
			const_bg.gameObject.SetActive(active && !isMAx);
			m_labelLimitPoint.GetComponent<StringIDLabel> ().Format (new string[]{ limitCount.ToString () });
		}
	}

    private void OnClickItem()
    {
        // Card and prop details are separate checks, so each field that is set opens its own view.
        if(cardData != null)
        {
            CardRuneDetailsWindow.ShowBaseCard(cardData, 0);
        }
        if(item != null)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate (UIMessageBox box)
            {
                box.GetComponent<PropDetailBox>().init(item);
            });
        }
    }
}
