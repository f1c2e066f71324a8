/*
 * Shows a card tile with a head image, a skill name and icon, and a frame chosen by race. Init
 * looks up the card and the skill by the ids in a string array, then SetForm and SetSkillDisplay
 * draw them. Clicking the tile opens the card details window built from the same values.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class FourSkillCard : MonoBehaviour
{
	public enum CardType
	{
		Normal,
		Contract
	}

	public UISprite m_uiHeaderSprite;

	public UITexture mForm2;

	public UITexture mSkillIcon;

	public UITexture mHeadIcon;

	public UILabel mSkillName;

	public StarNumManager m_StarNumManager;

	private string m_strID = "";

	private string skillNewID = "";

	private string cndSkill = "";

	private CardData mCardData;

	private SkillData mSkillData;

	private int level;

	private CardType MType;

	/// <summary>
	/// For Normal, data holds [card id, level, skill id]; for Contract it holds [card id, level,
	/// cndSkill, skill id]. int.Parse on data[1] throws on non-numeric text, and the head texture
	/// may arrive after Init returns.
	/// </summary>
	public void Init(CardType type, string[] data)
	{
		MType = type;
		m_strID = data[0];
		mCardData = Singleton<CardDataBase>.Instance.GetCardForID(m_strID);
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(mCardData.CardId), delegate(UnityEngine.Object asset)
		{
			mHeadIcon.mainTexture = (asset as Texture);
		});
		switch (MType)
		{
		case CardType.Normal:
			skillNewID = data[2];
			level = int.Parse(data[1]);
			mSkillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNewID);
			SetForm();
			SetSkillDisplay();
			break;
		case CardType.Contract:
			level = int.Parse(data[1]);
			cndSkill = data[2];
			skillNewID = data[3];
			mSkillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNewID);
			SetForm();
			SetSkillDisplay();
			break;
		}
	}

	private void SetSkillDisplay()
	{
		if (mSkillData != null)
		{
			mSkillName.text = mSkillData.Name;
			mSkillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + mSkillData.SkillCategory);
		}
	}

	/// <summary>
	/// Contract cards always use the second form and skip the race check. Normal cards pick a frame
	/// sprite for Race 1 to 5, and any other number falls back to the default frame.
	/// </summary>
	private void SetForm()
	{
		if (MType == CardType.Contract)
		{
			m_uiHeaderSprite.gameObject.SetActive(value: false);
			mForm2.gameObject.SetActive(value: true);
			return;
		}
		if (mCardData == null)
		{
			return;
		}
		m_uiHeaderSprite.gameObject.SetActive(value: true);
		mForm2.gameObject.SetActive(value: false);
		switch (int.Parse(mCardData.Race))
		{
		case 1:
			m_uiHeaderSprite.spriteName = "wangguo_kuang";
			break;
		case 2:
			m_uiHeaderSprite.spriteName = "senglin_kuang";
			break;
		case 3:
			m_uiHeaderSprite.spriteName = "manhuang_kuang";
			break;
		case 4:
			m_uiHeaderSprite.spriteName = "diyu_kuang";
			break;
		case 5:
			m_uiHeaderSprite.spriteName = "mozu_kuang";
			break;
		default:
			m_uiHeaderSprite.spriteName = "sucai_kuang";
			break;
		}
	}

	public void OnClickCard()
	{
		if (mCardData != null)
		{
			// A level above 10 is passed as star-promoted, so level 11 sets the flag and level 10
			// does not.
			bool isStarpromote = level > 10;
			CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_strID, level, isStarpromote, skillNewID, 0, 0, 0, 0, 0, cndSkill), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
		}
	}
}
