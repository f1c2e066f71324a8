/*
 * Shows a card's current skill beside a proposed replacement skill and lets the player keep the
 * old skill or accept the new one. Init must run first: it stores the event handle and card, which
 * the cancel and card-detail buttons use later. The two skill panels are filled by the same path:
 * look up the skill, build its HTML text with GetSkillDescribe, then render it through
 * SkillDescribe. Clicking a link in either text goes to a single handler, which opens a details
 * box chosen by the link's prefix.
 */
using UnityEngine;

public class EvilWaveSkillMeditate : UIWindow
{
	public GameObject CardContent;

	[Space(10)]
	public UITexture OldSkillIcon;
	public UILabel OldSkillName;
	public SkillDescribe OldSkillDescribe;

	[Space(10)]
	public UITexture NewSkillIcon;
	public UILabel NewSkillName;
	public SkillDescribe NewSkillDescribe;

	private EvilWaveMeditateEventHandle m_eventHandle;
	private SelectCards.CardShowSimple m_card;

	/// <summary>
	/// Shows the loading indicator for the whole setup and clears it only after both skills are
	/// filled. The UserCardInfo is built from the card summary alone, so every field the summary
	/// lacks is passed as zero or null.
	/// </summary>
	public void Init(EvilWaveMeditateEventHandle eventHandle, SelectCards.CardShowSimple card, string oldSkillId, string newSkillId)
	{
        UISystem.Instance.StartLoading(gameObject);
        m_card = card;
		m_eventHandle = eventHandle;

		// 伙伴卡
		var cardcube = CardObject.Create(CardObject.Type.Middle, CardContent.transform);
		// The card is created with its own UIPanel, which is removed here so the card draws inside
		// this window's panel.
		Destroy(cardcube.GetComponent<UIPanel>());
		var usercard = new UserCardInfo(card.user_card_id, card.card_id, card.level, true, card.skill_new, card.wash, 0, 0, 0, 0, null, 0, 0, null, null, null, null, 0);
		cardcube.Init(usercard, 0);

		SetOldSkill(card.card_id, oldSkillId);
		SetNewSkill(card.card_id, newSkillId);
        UISystem.Instance.OnLoadOK(gameObject);
	}

	private void SetOldSkill(string cardid, string SkillId)
	{
		SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(SkillId);
		OldSkillName.text = skill.Name;
		OldSkillDescribe.Init(GetSkillDescribe(cardid, skill));
		OldSkillDescribe.OnClickLink += OldSkillDescribe_OnClickLink;
		OldSkillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString());
	}

	private void SetNewSkill(string cardid, string SkillId)
	{
		SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(SkillId);
		NewSkillName.text = skill.Name;
		NewSkillDescribe.Init(GetSkillDescribe(cardid, skill));
		// Both panels share one link handler, so links in the new skill's text open the same boxes
		// as links in the old skill's text.
		NewSkillDescribe.OnClickLink += OldSkillDescribe_OnClickLink;
		NewSkillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString());
	}

	/// <summary>
	/// Any open details box is cancelled first, so only one is shown at a time. Links starting with
	/// "card" open the card box and all other links open the keyword box; the "card:" links built
	/// in GetSkillDescribe go down the first path.
	/// </summary>
	private void OldSkillDescribe_OnClickLink(string linkText)
	{
		CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();

		if (popup != null)
		{
			popup.Cancel();
		}

		string path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
		if (linkText.StartsWith("card"))
		{
			path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";
		}

		UISystem.Instance.CreateMessageBox(path, UILayer.ZOrder.Layer_Dialogue, (layer) =>
		{
			popup = layer as CardRuneDetailsBox;
			popup.Init(linkText);
		});
	}

	/// <summary>
	/// Starts from the full description for the current season and adds DescExtra in small grey
	/// text. The extra text is left-aligned when there is no base description and right-aligned
	/// after dashes when there is one.
	/// </summary>
	private string GetSkillDescribe(string cardid, SkillData data)
	{
		var defaultdesc = data.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal, 0, false);
		string description = "";
		description += defaultdesc;

		if (!string.IsNullOrEmpty(data.DescExtra))
		{
			if (string.IsNullOrEmpty(description))
			{
				description += "<p/><p align=\"left\"><font size=\"18\" color=\"#aaaaaa\">" + data.DescExtra + "</font></p>";
			}
			else
			{
				description += "<p/><p align=\"right\"><font size=\"18\" color=\"#aaaaaa\">— — " + data.DescExtra + "</font></p>";
			}
		}

		// The "ExtraCard" placeholder becomes an underlined link to a card whose ID is this card's
		// ID minus 10000. For example, "110001" links to card "100001". int.Parse throws if the ID
		// is not numeric.
		if(description.Contains("ExtraCard"))
		{
			cardid = (int.Parse(cardid) - 10000).ToString();
			var cardname = Singleton<CardDataBase>.Instance.GetCardForID(cardid).CardName;
			var replacestr = @"<a href=""card:" + cardid + @""">" + @"<u>" + cardname + "</u></a>";
			description = description.Replace("ExtraCard", replacestr);
		}

		return description;
	}

	protected override void OnLoad(UISystem.Navigation op)
	{
	}

	public void CloseWindow()
	{
		UISystem.Instance.BackwardTo("GUI/EvilWave/MapEvent/EvilWaveSelectEvent");
	}

	public void OnClickRember()
	{
		CloseWindow();
	}

	/// <summary>
	/// The loading indicator is cleared whatever the reply is, but the window closes only on
	/// success, so a failed request leaves the player on this screen.
	/// </summary>
	public void OnClickCancel()
	{
        UISystem.Instance.StartLoading(gameObject);
        m_eventHandle.WashSkill((GameServer.Response ret)=>{
            UISystem.Instance.OnLoadOK(gameObject);
            if(ret.Success)
            {
                CloseWindow();
            }
        }, false, true);
    }

	public void OnClickCardDetail()
	{
		// 伙伴卡
		CardRuneDetailsWindow.ShowUserCard(new UserCardInfo(m_card.user_card_id, m_card.card_id, m_card.level, true, m_card.skill_new, m_card.wash, 0, 0, 0, 0, null, 0, 0, null, null, null, null, 0),
		CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
	}
}
