/*
 * Fills one reward row from a JSON entry. It first shows the rank or rank range, then chooses an
 * icon, a count and a type label from the integer "type" field. Some types show a sprite; others
 * load a texture asynchronously and look up a card or prop name by "id". Init stores the entry,
 * which OnClickTex reads later. Clicking opens card details only for type 4 entries whose card is
 * found.
 */
using LitJson;
using P31RestKit;
using UnityEngine;

public class ChopShopAwardItem : MonoBehaviour
{
	public UISprite m_sprHeaderPic;
	public UITexture m_texHeaderPic;
	public UILabel m_labelCoin;
	public UILabel m_labelRankNum;
	public StringIDLabel m_strlabelType;
	
	public UILabel m_lblAwardDetailName;
	public UITexture m_texHeadCover;
	public UILabel m_lblAwardCount;
	public StringIDLabel m_strName;
	
	
	private JsonData m_JsData;
	private ChopShopAwardInterface m_parent;
	public void Init(JsonData data,ChopShopAwardInterface parent, bool win)
	{
		m_parent=parent;
		m_strName.stringID = "shourenshangdianpaimingjiangli";
		// Start and end are compared as strings: start 3 and end 3 show "3", while start 4 and end
		// 10 show "4~10".
		if(data["range"]["start"].ToString()==data["range"]["end"].ToString())
		{
			m_labelRankNum.text = data["range"]["start"].ToString();
		}
		else
		{
			m_labelRankNum.text = data["range"]["start"].ToString()+"~"+data["range"]["end"].ToString();
		}
		m_JsData=data;
		
		// These defaults hold for any type the switch leaves alone: an empty name, a bare "x "
		// count and a hidden cover. Types 5, 6, 8, 9, 11 and unknown types therefore show only the
		// rank.
		m_lblAwardDetailName.text = "";
		m_lblAwardCount.text = "x ";
		m_texHeadCover.gameObject.SetActive(false);
		// int.Parse throws if "type" is not an integer string.
		int nType = int.Parse(data["type"].ToString());
		switch (nType)
		{
		case 1://"1:金币"
			m_sprHeaderPic.gameObject.SetActive(true);
            m_sprHeaderPic.spriteName = "icon_coin_1";
            m_texHeaderPic.gameObject.SetActive(false);
            
			// The value is appended to the "x " prefix, so a value of 500 shows "x 500".
			m_lblAwardCount.text += data["value"].ToString();
			m_strlabelType.stringID = "Award_1";

			
			// Types 1 and 2 force the sprite to 70 by 70; type 3 keeps whatever scale the sprite
			// already has.
			m_sprHeaderPic.transform.localScale = new Vector3(70, 70, 0);
			break;
		case 2://"2:砖石":
			m_sprHeaderPic.gameObject.SetActive(true);
            m_sprHeaderPic.spriteName = "icon_dimond_2";
            m_texHeaderPic.gameObject.SetActive(false);

			m_lblAwardCount.text += data["value"].ToString();
			m_strlabelType.stringID = "Award_2";

			m_sprHeaderPic.transform.localScale = new Vector3(70, 70, 0);
			break;
		case 3://"3:卡牌碎片":
			m_sprHeaderPic.gameObject.SetActive(true);
            m_sprHeaderPic.spriteName = "icon_piece_1";
            m_texHeaderPic.gameObject.SetActive(false);

			m_lblAwardCount.text += data["value"].ToString();
			m_strlabelType.stringID = "Award_3";
			break;
		case 4://"4:卡牌":
			// The texture is assigned when loading finishes, which can be after Init has returned.
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["id"].ToString()), (UnityEngine.Object asset) => {
				m_texHeaderPic.mainTexture = (asset as Texture);
			});
			m_sprHeaderPic.gameObject.SetActive(false);
			CardData addCard = Singleton<CardDataBase>.Instance.GetCardForID(data["id"].ToString());
			if (addCard != null)
			{
				m_lblAwardDetailName.text = addCard.CardName;
				m_strlabelType.stringID = "Award_4";
			}
			else
			{
				// With no matching card, the name and type labels are blanked but the count is
				// still shown.
				m_lblAwardDetailName.text = "";
				m_strlabelType.text = "";
			}
			m_lblAwardCount.text += data["value"].ToString();
			m_texHeaderPic.gameObject.SetActive(true);
			break;
		// Same as type 4 except that the cover overlay is shown and the type label uses "chip".
		case 7://"7:卡牌碎片":
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["id"].ToString()), (UnityEngine.Object asset) => {
				m_texHeaderPic.mainTexture = (asset as Texture);
			});
			m_sprHeaderPic.gameObject.SetActive(false);
			m_texHeadCover.gameObject.SetActive(true);
			CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(data["id"].ToString());
			if (cardData != null)
			{
				m_lblAwardDetailName.text = cardData.CardName;
				m_strlabelType.stringID = "chip";
			}
			else
			{
				m_lblAwardDetailName.text = "";
				m_strlabelType.text = "";
			}
			m_lblAwardCount.text += data["value"].ToString();
			m_texHeaderPic.gameObject.SetActive(true);
			break;
		case 10:
			PropData propData = Singleton<PropDataBase>.Instance.GetPropDataForID(data["id"].ToString());
			if (propData != null)
				Common.LoadPropImg(propData.PropId, m_texHeaderPic);
			m_sprHeaderPic.gameObject.SetActive(false);
			m_texHeadCover.gameObject.SetActive(false);
			// For type 10 the count is appended only when the prop is found; otherwise the label
			// stays "x ".
			if(propData != null)
			{
				m_lblAwardDetailName.text = propData.Name;
				m_lblAwardCount.text += data["value"].ToString();
				m_strlabelType.stringID = "items";
			}
			else
			{
				m_lblAwardDetailName.text = "";
				m_strlabelType.text = "";
			}
			break;
		case 12:
		{
			// Loads a fixed texture and resizes it to its pixel size once loaded. The count
			// assignment replaces the text rather than appending, which gives the same result
			// because the prefix was "x ".
			ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (UnityEngine.Object asset) => {
				m_texHeaderPic.mainTexture = (asset as Texture);
                m_texHeaderPic.MakePixelPerfect();
			});
			m_texHeaderPic.gameObject.SetActive(true);
			m_texHeadCover.gameObject.SetActive(false);
			m_sprHeaderPic.gameObject.SetActive(false);
			m_lblAwardCount.text = "x " + data["value"].ToString();
			m_strlabelType.stringID = "ui_devilTrials_award_12";
			break;
		}
		case 5: //"5:梦境爱心":
		case 6://"6:天梯荣誉点":
		case 8://"8:兵魂点":
		case 9://"9:深渊积分":
		case 11://"11:天界积分":
			break;
		default:
			break;
		}
	}
	
	private void OnClickTex()
	{
		// Rows whose stored type does not compare equal to 4 ignore the click.
		if (!m_JsData["type"].Equals(4))
		{
			return;
		}
		CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(m_JsData["id"].ToString());
		if (cardData == null)
		{
			return;
		}
        CardRuneDetailsWindow.ShowBaseCard(cardData.CardId);
    }
}
