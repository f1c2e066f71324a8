/*
 * Fills one reward row: bracket text, an optional war-zone badge, and an icon, type label, name
 * and count chosen by AwardType. Types 1 to 3 use fixed sprites and take the count from
 * AwardValue. Types 4 and 6 load a card head named by AwardValue, types 4, 6 and 10 take the count
 * from AwardNum, and type 10 loads a prop image. Other types leave the icon widgets unchanged.
 * Clicking the icon opens card details for type 4 only.
 */
using System;
using LitJson;
using UnityEngine;

public class ArenakingRankAwardsItem : MonoBehaviour
{
	public UISprite m_sprHeaderPic;

	public UITexture m_texHeaderPic;

	public UILabel m_labelCoin;

	public UILabel m_labelRankNum;

	public StringIDLabel m_strlabelType;

	public UILabel m_lblAwardDetailName;

	public UITexture m_texHeadCover;

	public UILabel m_lblAwardCount;

	private JsonData m_JsData;

	public UITexture m_objSprTxt;

	public UILabel m_objSprLabel;

	public UISprite m_objSprZone;

	public Texture[] m_txts;

	public string[] m_str;

	public void Init(int warZoneID, string numTxt, JsonData data)
	{
		m_JsData = data;
		m_labelRankNum.text = numTxt;
		string[] zoneNameIds = new string[6]
		{
			"warzone_1",
			"warzone_2",
			"warzone_3",
			"warzone_4",
			"warzone_5",
			"warzone_6"
		};
		// The badge shows only with empty bracket text and a zone that indexes m_txts. For
		// example, zone 3 uses m_txts[2], "warzone_3" and sprite "jjc3". The texture is set to
		// pixel size and moved 100 to the right, and the label is placed at the same point.
		if (string.IsNullOrEmpty(numTxt) && warZoneID > 0 && warZoneID <= m_txts.Length)
		{
			m_objSprTxt.mainTexture = m_txts[warZoneID - 1];
			m_objSprLabel.GetComponent<StringIDLabel>().stringID = zoneNameIds[warZoneID - 1];
			m_objSprTxt.MakePixelPerfect();
			Vector3 localPosition = m_objSprTxt.transform.localPosition;
			localPosition.x += 100f;
			m_objSprTxt.transform.localPosition = localPosition;
			m_objSprLabel.transform.localPosition = localPosition;
			m_objSprZone.spriteName = "jjc" + warZoneID;
			m_objSprZone.gameObject.SetActive(value: true);
		}
		else
		{
			m_objSprZone.gameObject.SetActive(value: false);
		}
		// Name, count and head cover start cleared; only branches that find data fill them.
		m_lblAwardDetailName.text = "";
		string countText = "";
		m_texHeadCover.gameObject.SetActive(value: false);
		switch (int.Parse(data["AwardType"].ToString()))
		{
		case 1:
		{
			m_sprHeaderPic.gameObject.SetActive(value: true);
			m_sprHeaderPic.spriteName = "icon_coin_1";
			m_texHeaderPic.gameObject.SetActive(value: false);
			m_strlabelType.stringID = "Award_1";
			// Count reads "x " plus the value, e.g. AwardValue 500 gives "x 500"; without
			// AwardValue it stays empty.
			if (data.Contains("AwardValue"))
			{
				countText = "x ";
				countText += data["AwardValue"].ToString();
			}
			break;
		}
		case 2:
		{
			m_sprHeaderPic.gameObject.SetActive(value: true);
			m_sprHeaderPic.spriteName = "icon_dimond_2";
			m_texHeaderPic.gameObject.SetActive(value: false);
			m_strlabelType.stringID = "Award_2";
			if (data.Contains("AwardValue"))
			{
				countText = "x ";
				countText += data["AwardValue"].ToString();
			}
			break;
		}
		case 3:
		{
			m_sprHeaderPic.gameObject.SetActive(value: true);
			m_sprHeaderPic.spriteName = "icon_piece_1";
			m_texHeaderPic.gameObject.SetActive(value: false);
			m_strlabelType.stringID = "Award_3";
			if (data.Contains("AwardValue"))
			{
				countText = "x ";
				countText += data["AwardValue"].ToString();
			}
			break;
		}
		case 4:
		{
			// AwardValue is the card id for both the head texture and the database lookup; the
			// texture arrives asynchronously.
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()), delegate(UnityEngine.Object asset)
			{
				m_texHeaderPic.mainTexture = (asset as Texture);
			});
			m_sprHeaderPic.gameObject.SetActive(value: false);
			CardData awardCard = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
			// An unknown card id blanks the name and type label.
			if (awardCard != null)
			{
				m_lblAwardDetailName.text = awardCard.CardName;
				m_strlabelType.stringID = "Award_4";
			}
			else
			{
				m_lblAwardDetailName.text = "";
				m_strlabelType.text = "";
			}
			if (data.Contains("AwardNum"))
			{
				countText = "x ";
				countText += data["AwardNum"].ToString();
			}
			m_texHeaderPic.gameObject.SetActive(value: true);
			break;
		}
		default:
		{
			// Type 6 is a card with the head cover shown and the "chip" label; type 10 is looked
			// up in the prop database.
			if (int.Parse(data["AwardType"].ToString()) == 6)
			{
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()), delegate(UnityEngine.Object asset)
				{
					m_texHeaderPic.mainTexture = (asset as Texture);
				});
				m_sprHeaderPic.gameObject.SetActive(value: false);
				m_texHeadCover.gameObject.SetActive(value: true);
				CardData awardCard = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
				if (awardCard != null)
				{
					m_lblAwardDetailName.text = awardCard.CardName;
					m_strlabelType.stringID = "chip";
				}
				else
				{
					m_lblAwardDetailName.text = "";
					m_strlabelType.text = "";
				}
				if (data.Contains("AwardNum"))
				{
					countText = "x ";
					countText += data["AwardNum"].ToString();
				}
				m_texHeaderPic.gameObject.SetActive(value: true);
			}
			if (int.Parse(data["AwardType"].ToString()) == 10)
			{
				PropData propDataForID = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
				// An unknown prop id loads no image and blanks the name and type label.
				if (propDataForID != null)
				{
					Common.LoadPropImg(propDataForID.PropId, m_texHeaderPic);
				}
				m_sprHeaderPic.gameObject.SetActive(value: false);
				m_texHeadCover.gameObject.SetActive(value: false);
				if (propDataForID != null)
				{
					m_lblAwardDetailName.text = propDataForID.Name;
					m_strlabelType.stringID = "items";
				}
				else
				{
					m_lblAwardDetailName.text = "";
					m_strlabelType.text = "";
				}
				if (data.Contains("AwardNum"))
				{
					countText = "x ";
					countText += data["AwardNum"].ToString();
				}
			}
			break;
		}
		}
		m_lblAwardCount.text = countText;
	}

	/// <summary>
	/// Only type "4" rewards with an AwardValue the card database knows open details; type 6 cards
	/// do not.
	/// </summary>
	private void OnClickTex()
	{
		if (m_JsData["AwardType"].ToString().Equals("4") && m_JsData.Contains("AwardValue"))
		{
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(m_JsData["AwardValue"].ToString());
			if (cardForID != null)
			{
				CardRuneDetailsWindow.ShowBaseCard(cardForID.CardId);
			}
		}
	}
}
