/*
 * Shows one enemy card slot. Init stores the card data, sets the race header sprite and points the
 * parent's button at this object. Active then loads the card head texture and swaps the header for
 * the portrait and stars. Clicks open the details window only once Active has run.
 */
using UnityEngine;

public class ExplorersEnemyCard : MonoBehaviour {
	public UITexture m_uitexCardTex = null;
	public UISprite m_uiHeaderSprite = null;
	public StarNumManager m_StarNumManager = null;
	string m_strID = "";
	CardData card;
	UserCardInfo _info;

	public void Init(CardData cardInfo,UserCardInfo info)
	{
		// Cleared so that a slot which was initialised but not activated ignores clicks in
		// OnClickCard.
		m_strID = "";
		m_StarNumManager.setStarNum(cardInfo.Star);
		m_StarNumManager.gameObject.SetActive(false);
		card = cardInfo;
		_info = info;
		// The click target is this card's own object, so the parent button's message reaches
		// OnClickCard here.
		gameObject.transform.parent.GetComponent<UIButtonMessage>().target = this.gameObject;

		// Races "1" to "6" each pick a header sprite; any other value leaves the sprite name as it
		// was.
		if (cardInfo.Race == "1")
		{
			m_uiHeaderSprite.spriteName = "icon_wangguo.jpg";
		}
		else if (cardInfo.Race == "2")
		{
			m_uiHeaderSprite.spriteName = "icon_senlin.jpg";
		}
		else if (cardInfo.Race == "3")
		{
			m_uiHeaderSprite.spriteName = "icon_manhuan.jpg";
		}
		else if (cardInfo.Race == "4")
		{
			m_uiHeaderSprite.spriteName = "icon_diyu.jpg";
		}
		else if (cardInfo.Race == "5")
		{
			m_uiHeaderSprite.spriteName = "icon_mozu.jpg";
		}
		else if (cardInfo.Race == "6")
		{
			m_uiHeaderSprite.spriteName = "icon_shenzu.jpg";
		}

		m_uiHeaderSprite.gameObject.SetActive(true);
	}

	public void Active(CardData info)
	{
		m_strID = info.CardId;
		// The texture is assigned when the load callback runs, which may be after this method
		// returns.
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(info.CardId) ,delegate(Object asset)
		{
			m_uitexCardTex.mainTexture = asset as Texture;
		});
		m_uitexCardTex.gameObject.SetActive(true);
		m_uiHeaderSprite.gameObject.SetActive(false);
		m_StarNumManager.gameObject.SetActive(true);
	}

	void OnClickCard()
	{
		Debug.Log(m_strID + " Click!!");
		if (m_strID != "")
		{
			CardRuneDetailsWindow.ShowUserCard(_info,CardRuneDetailsWindow.ButtonType.None,CardRuneDetailsWindow.ButtonType.None);
		}
	}
}
