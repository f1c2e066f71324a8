/*
 * Fills one reward row from a JSON entry. The status sets the text colour and the status string
 * ID, a point count becomes "N Point", and the reward object decides how the reward is described.
 * Init reads status 1 to 3 and actPoint, while InitJourney reads status 0 or 1 and point. In both,
 * reward keys are tested in a fixed order and only the first key found is shown, so an entry
 * holding both coins and a card is shown as coins.
 */
using System;
using UnityEngine;

public class ItemPrefab : MonoBehaviour
{
	public void Init(LitJson.JsonData data)
	{
		// Visibility is reset first so a reused row does not keep the previous entry's state; the
		// sprite reappears only for card and chip rewards.
		this.m_UILabelUnAchievement.gameObject.SetActive(false);
		this.m_strlabelStatus.gameObject.SetActive(true);
		this.m_uiSprite.gameObject.SetActive(false);
		// Statuses 3 and 2 both colour every label yellow (1, 1, 0) and differ only in string ID,
		// and status 3 also swaps the status label for the m_UILabelUnAchievement texture. Status
		// 1 is green. Any other value keeps the colours and string ID already set.
		if (data["status"].ToString() == "3")
		{
			this.m_strlabelName.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelPoint.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelStatus.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelCardInfo.color = new Color(1f, 1f, 0f, 1f);
			this.m_strLabelPrefix.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelStatus.stringID = "dwarfNotFin";
			this.m_UILabelUnAchievement.gameObject.SetActive(true);
			this.m_strlabelStatus.gameObject.SetActive(false);
		}
		else if (data["status"].ToString() == "2")
		{
			this.m_strlabelName.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelPoint.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelStatus.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelCardInfo.color = new Color(1f, 1f, 0f, 1f);
			this.m_strLabelPrefix.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelStatus.stringID = "dwarfFin";
		}
		else if (data["status"].ToString() == "1")
		{
			this.m_strlabelName.color = new Color(0f, 1f, 0f, 1f);
			this.m_strlabelPoint.color = new Color(0f, 1f, 0f, 1f);
			this.m_strlabelStatus.color = new Color(0f, 1f, 0f, 1f);
			this.m_strlabelCardInfo.color = new Color(0f, 1f, 0f, 1f);
			this.m_strLabelPrefix.color = new Color(0f, 1f, 0f, 1f);
			this.m_strlabelStatus.stringID = "dwarfGot";
		}
		// actPoint is printed as given, so 120 becomes "120 Point".
		this.m_strlabelPoint.text = data["actPoint"].ToString() + " Point";
		// Name string IDs are activity1 for coins, activity3 for ticket, activity2 for cash,
		// activity12 for ContractTicket and activity10 for Prop; each receives the amount through
		// Format.
		if (data["reward"].Contains("coins"))
		{
			this.m_strlabelName.stringID = "activity1";
			this.m_strlabelName.Format(new string[]
			{
				data["reward"]["coins"].ToString()
			});
		}
		else if (data["reward"].Contains("ticket"))
		{
			this.m_strlabelName.stringID = "activity3";
			this.m_strlabelName.Format(new string[]
			{
				data["reward"]["ticket"].ToString()
			});
		}
		else if (data["reward"].Contains("card"))
		{
			this.m_uiSprite.gameObject.SetActive(true);
			// The card reward is an array whose first element is the card ID. If no card matches,
			// an error is logged and the labels are left unchanged.
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["card"][0].ToString());
			if (cardForID != null)
			{
				this.m_strLabelPrefix.text = cardForID.Star.ToString();
				this.m_strlabelCardInfo.text = LanguageSystem.Instance.IDTable.GetUIString("卡牌") + " " + cardForID.CardName;
			}
			else
			{
				DebugLog.LogError("don't find Card " + data["reward"]["card"][0].ToString());
			}
		}
		else if (data["reward"].Contains("cash"))
		{
			this.m_strlabelName.stringID = "activity2";
			this.m_strlabelName.Format(new string[]
			{
				data["reward"]["cash"].ToString()
			});
		}
		else if (data["reward"].Contains("ContractTicket"))
		{
			this.m_strlabelName.stringID = "activity12";
			this.m_strlabelName.Format(new string[]
			{
				data["reward"]["ContractTicket"].ToString()
			});
		}
		else if (data["reward"].Contains("cardChips"))
		{
			this.m_uiSprite.gameObject.SetActive(true);
			// Chip rewards are objects in an array and only element 0 is read: chipId gives the
			// card and num gives the count, so num 5 ends the text in " X5".
			CardData cardForID2 = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["cardChips"][0]["chipId"].ToString());
			if (cardForID2 != null)
			{
				this.m_strLabelPrefix.text = cardForID2.Star.ToString();
				this.m_strlabelCardInfo.text = LanguageSystem.Instance.IDTable.GetUIString("chip") + " " + cardForID2.CardName + " X" + data["reward"]["cardChips"][0]["num"].ToString();
			}
			else
			{
				DebugLog.LogError("don't find Card chip " + data["reward"]["cardChips"][0]["chipId"].ToString());
			}
		}
		else if (data["reward"].Contains("Prop"))
		{
			// Prop rewards pass the prop's name and the num from the first array element as two
			// Format arguments.
			PropData propDataForID = Singleton<PropDataBase>.Instance.GetPropDataForID(data["reward"]["Prop"][0]["PropId"].ToString());
			this.m_strlabelName.stringID = "activity10";
			this.m_strlabelName.Format(new string[]
			{
				propDataForID.Name,
				data["reward"]["Prop"][0]["num"].ToString()
			});
		}
	}

	public void InitJourney(LitJson.JsonData data)
	{
		// Unlike Init, this does not reset m_UILabelUnAchievement or the status label's
		// visibility.
		this.m_uiSprite.gameObject.SetActive(false);
		// Status 0 is yellow with the not-finished string ID and status 1 is teal (0.1, 0.9, 0.8)
		// with the got string ID; other values change neither.
		if (data["status"].ToString() == "0")
		{
			this.m_strlabelName.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelPoint.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelStatus.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelCardInfo.color = new Color(1f, 1f, 0f, 1f);
			this.m_strLabelPrefix.color = new Color(1f, 1f, 0f, 1f);
			this.m_strlabelStatus.stringID = "dwarfNotFin";
		}
		else if (data["status"].ToString() == "1")
		{
			this.m_strlabelName.color = new Color(0.1f, 0.9f, 0.8f, 1f);
			this.m_strlabelPoint.color = new Color(0.1f, 0.9f, 0.8f, 1f);
			this.m_strlabelStatus.color = new Color(0.1f, 0.9f, 0.8f, 1f);
			this.m_strlabelCardInfo.color = new Color(0.1f, 0.9f, 0.8f, 1f);
			this.m_strLabelPrefix.color = new Color(0.1f, 0.9f, 0.8f, 1f);
			this.m_strlabelStatus.stringID = "dwarfGot";
		}
		this.m_strlabelPoint.text = data["point"].ToString() + " Point";
		if (data["reward"].Contains("coins"))
		{
			this.m_strlabelName.stringID = "activity1";
			this.m_strlabelName.Format(new string[]
			{
				data["reward"]["coins"].ToString()
			});
		}
		else if (data["reward"].Contains("ticket"))
		{
			this.m_strlabelName.stringID = "activity3";
			this.m_strlabelName.Format(new string[]
			{
				data["reward"]["ticket"].ToString()
			});
		}
		else if (data["reward"].Contains("card"))
		{
			this.m_uiSprite.gameObject.SetActive(true);
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["card"][0].ToString());
			if (cardForID != null)
			{
				this.m_strLabelPrefix.text = cardForID.Star.ToString();
				this.m_strlabelCardInfo.text = LanguageSystem.Instance.IDTable.GetUIString("卡牌") + " " + cardForID.CardName;
			}
			else
			{
				DebugLog.LogError("don't find Card " + data["reward"]["card"][0].ToString());
			}
		}
		else if (data["reward"].Contains("cash"))
		{
			this.m_strlabelName.stringID = "activity2";
			this.m_strlabelName.Format(new string[]
			{
				data["reward"]["cash"].ToString()
			});
		}
		else if (!data["reward"].Contains("honor"))
		{
			// Reached only when the reward has no honor key, so an honor reward leaves the name
			// label unchanged.
			if (data["reward"].Contains("cardChip"))
			{
				this.m_uiSprite.gameObject.SetActive(true);
				// Here the chip ID and its count come from two parallel arrays, cardChip[0] and
				// cardChipNum[0], rather than from one object as in Init.
				CardData cardForID2 = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["cardChip"][0].ToString());
				if (cardForID2 != null)
				{
					this.m_strLabelPrefix.text = cardForID2.Star.ToString();
					this.m_strlabelCardInfo.text = LanguageSystem.Instance.IDTable.GetUIString("chip") + " " + cardForID2.CardName + " X" + data["reward"]["cardChipNum"][0].ToString();
				}
				else
				{
					DebugLog.LogError("don't find Card chip " + data["reward"]["cardChip"][0].ToString());
				}
			}
			else if (data["reward"].Contains("Prop"))
			{
				PropData propDataForID = Singleton<PropDataBase>.Instance.GetPropDataForID(data["reward"]["Prop"][0]["PropId"].ToString());
				this.m_strlabelName.stringID = "activity10";
				this.m_strlabelName.Format(new string[]
				{
					propDataForID.Name,
					data["reward"]["Prop"][0]["num"].ToString()
				});
			}
		}
	}

	public StringIDLabel m_strlabelName;

	public StringIDLabel m_strlabelPoint;

	public StringIDLabel m_strlabelStatus;

	public StringIDLabel m_strlabelCardInfo;

	public UILabel m_strLabelPrefix;

	public UISprite m_uiSprite;

	public UITexture m_UILabelUnAchievement;
}
