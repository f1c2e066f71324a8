/*
 * Fills a level-reward cell using CardAwardPrefabSkillNew slots and a localized label. Init shows
 * a skill card when "NewSkill" is present and isDetail is false; otherwise InitPrefab hides every
 * slot through Clear and fills items[i] for each award. Card awards are not drawn here; they are
 * rebuilt as new JsonData and passed to the slot's own Init. OnClickCard opens details only when a
 * card id was set.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using UnityEngine;


public class LevelSmallPrefabSkillNew : MonoBehaviour
{
	public UILabel m_levelLabel;
	public GameObject m_grid;
	public GameObject[] items;
    public GameObject SkillCard;
    public UITexture m_skillIcon;
    public UILabel m_skillName;

    string cardId;
	public void Init(JsonData data,bool isDetail)
	{
        // Cleared on every Init so a reused cell does not open the previous entry's card.
        cardId = null;
        // Only the exact code "en" gets the English text, so level 15 gives "Level15Award" with no
        // spaces; every other language puts the escaped suffix after the number.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_levelLabel.text = "Level" + int.Parse(data["Level"].ToString()).ToString() + "Award";
        }
        else
        {
            m_levelLabel.text = int.Parse(data["Level"].ToString()).ToString() + "\u7ea7\u5956\u52b1";
        }
        // Skill mode needs "NewSkill" on the entry and isDetail false; detail lists always take
        // the award path.
        if (data.Contains("NewSkill") && !isDetail)
        {
            m_grid.SetActive(false);
            SkillCard.SetActive(true);
            // The skill card is identified by "WelfareId", not by an award value.
            cardId = data["WelfareId"].ToString();
            SkillCard.GetComponent<SmallCardAward>().Init(cardId,"",0);
            SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(data["NewSkill"].ToString());
            m_skillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString());
            m_skillName.text = skill.Name;
            return;
        }
		JsonData jsondata = data["Award"];


		InitPrefab (jsondata);

	}
	private void InitPrefab(JsonData data)
	{
		m_grid.SetActive (true);
		// The skill card is hidden whenever the award grid is shown, so a cell reused after skill
		// mode does not keep it visible.
		SkillCard.SetActive (false);
		Clear ();

		for (int i = 0; i < data.Count; i++) {
			GameObject go = items [i];
			go.SetActive (true);
			Reset (go);
			if(data[i]["AwardType"].ToString().Equals("1")){
                // Passes a rebuilt object instead of the raw award: it is relabelled as type "4",
                // and "NewSkill" is copied under the key "SkillNew".
                JsonData cardData = new JsonData();
                cardData["AwardType"] = "4";
                cardData["AwardValue"] = data[i]["AwardValue"].ToString();
                // Each card award overwrites cardId, so with several cards OnClickCard opens the
                // last one.
                this.cardId = data[i]["AwardValue"].ToString();
                if (data[i].Contains("NewSkill"))
                {
                    cardData["SkillNew"] = data[i]["NewSkill"].ToString();
                }
                go.GetComponent<CardAwardPrefabSkillNew>().Init(cardData);
			}
			else if(data[i]["AwardType"].ToString().Equals("3")){
                // The skill head is hidden for value awards because Reset does not touch it.
                go.GetComponent<CardAwardPrefabSkillNew>().m_skillHead.SetActive(false);
				go.GetComponent<CardAwardPrefabSkillNew>().m_LabelValue.gameObject.SetActive(true);
                go.GetComponent<CardAwardPrefabSkillNew>().m_LabelValue.text = data[i]["AwardValue"].ToString();
                go.GetComponent<CardAwardPrefabSkillNew>().m_uiHeaderSprite.spriteName = "icon_piece_1";
                go.GetComponent<CardAwardPrefabSkillNew>().m_uiHeaderSprite.gameObject.SetActive(true);
			}
			else if(data[i]["AwardType"].ToString().Equals("4")){
                go.GetComponent<CardAwardPrefabSkillNew>().m_skillHead.SetActive(false);
				go.GetComponent<CardAwardPrefabSkillNew>().m_LabelValue.gameObject.SetActive(true);
                go.GetComponent<CardAwardPrefabSkillNew>().m_LabelValue.text = data[i]["AwardValue"].ToString();
                go.GetComponent<CardAwardPrefabSkillNew>().m_uiHeaderSprite.spriteName = "icon_coin_1";
                go.GetComponent<CardAwardPrefabSkillNew>().m_uiHeaderSprite.gameObject.SetActive(true);
			}

		}
	
	}
    private void OnClickCard()
    {
        // A cell that showed no card ignores clicks.
        if (cardId == null)
        {
            return;
        }
        CardRuneDetailsWindow.ShowBaseCard(cardId);
    }
	private void  Reset(GameObject go)
	{
        go.GetComponent<CardAwardPrefabSkillNew>().m_uitexCardTex.gameObject.SetActive(false);
        go.GetComponent<CardAwardPrefabSkillNew>().m_StarNumManager.gameObject.SetActive(false);
        go.GetComponent<CardAwardPrefabSkillNew>().m_texChip.gameObject.SetActive(false);
        go.GetComponent<CardAwardPrefabSkillNew>().m_uiHeaderSprite.gameObject.SetActive(false);
        go.GetComponent<CardAwardPrefabSkillNew>().m_LabelValue.gameObject.SetActive(false);
	}
	/// <summary>
	/// Unlike LevelSmallPrefab, this hides every slot up to the grid's child count, active or not;
	/// that count must not exceed items.Length.
	/// </summary>
	private void Clear()
	{
        for (int i = 0; i < m_grid.transform.childCount;i++ )
        {
            if (items.Length != 0)
            {
                items[i].SetActive(false);
            }
        }
	
	}
}
