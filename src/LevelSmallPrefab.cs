/*
 * Fills one level-reward cell. Init writes the level label, then takes one of two paths. If the
 * entry has "NewSkill" and isDetail is false, it shows a skill card. Otherwise InitPrefab fills
 * the preallocated items slots from the entry's "Award" array. Each slot is hidden by Clear and
 * reset by Reset, then shows a card head with stars (type "1") or a value with an icon sprite
 * (types "3" and "4"); cardId keeps the card OnClickCard opens.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using UnityEngine;


public class LevelSmallPrefab : MonoBehaviour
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
		m_levelLabel.text = int.Parse(data["Level"].ToString()).ToString() + "\u7ea7\u5956\u52b1";
        if (data.Contains("NewSkill") && !isDetail)
        {
            m_grid.SetActive(false);
            SkillCard.SetActive(true);
            // In skill mode the card shown is identified by "WelfareId", not by an award value.
            cardId = data["WelfareId"].ToString();
            SkillCard.GetComponent<SmallCardAward>().Init(cardId,"",0);
            SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(data["NewSkill"].ToString());
            // The icon path ends with the skill category's string form.
            m_skillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString());
            m_skillName.text = skill.Name;
            // Skips the award grid entirely in skill mode.
            return;
        }
		SkillCard.SetActive(false);
		JsonData jsondata = data["Award"];


		InitPrefab (jsondata);

	}
	private void InitPrefab(JsonData data)
	{
		m_grid.SetActive (true);
		Clear ();

		// Award i goes into items[i]; slots are positional, so the number of awards must not
		// exceed items.Length.
		for (int i = 0; i < data.Count; i++) {
			GameObject go = items [i];
			go.SetActive (true);
			// Hides every sub-element first, so a slot reused for another award type shows only
			// its own parts.
			Reset (go);
			if(data[i]["AwardType"].ToString().Equals("1")){
				CardData cardInfo=Singleton<CardDataBase>.Instance.GetCardForID(data[i]["AwardValue"].ToString());
				if(cardInfo==null)
				{
					Debug.Log("_______________________________________________卡牌ID不存在");
					// An unknown card ID ends the loop, so later awards in this entry are not
					// shown.
					return;
				}
                cardId = data[i]["AwardValue"].ToString();
				// The texture arrives asynchronously; the lambda captures this iteration's go, so
				// each slot receives its own texture.
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardInfo.CardId), (UnityEngine.Object asset) => {
					go.GetComponent<CardAwardPrefab>().m_uitexCardTex.mainTexture = asset as Texture;
				});
				go.GetComponent<CardAwardPrefab>().m_uitexCardTex.gameObject.SetActive (true);
				go.GetComponent<CardAwardPrefab>().m_StarNumManager.setStarNum(cardInfo.Star);
				go.GetComponent<CardAwardPrefab>().m_StarNumManager.gameObject.SetActive(true);
			}
			else if(data[i]["AwardType"].ToString().Equals("3")){
				go.GetComponent<CardAwardPrefab>().m_LabelValue.gameObject.SetActive(true);
				go.GetComponent<CardAwardPrefab>().m_LabelValue.text=data[i]["AwardValue"].ToString();
				go.GetComponent<CardAwardPrefab>().m_uiHeaderSprite.spriteName="icon_piece_1";
				go.GetComponent<CardAwardPrefab>().m_uiHeaderSprite.gameObject.SetActive(true);
			}
			else if(data[i]["AwardType"].ToString().Equals("4")){
				go.GetComponent<CardAwardPrefab>().m_LabelValue.gameObject.SetActive(true);
				go.GetComponent<CardAwardPrefab>().m_LabelValue.text=data[i]["AwardValue"].ToString();
				go.GetComponent<CardAwardPrefab>().m_uiHeaderSprite.spriteName="icon_coin_1";
				go.GetComponent<CardAwardPrefab>().m_uiHeaderSprite.gameObject.SetActive(true);
			}

		}
	
	}
    private void OnClickCard()
    {
        // Opens details for cardId as Init or InitPrefab last left it.
        CardRuneDetailsWindow.ShowBaseCard(cardId);
    }
	private void  Reset(GameObject go)
	{
		go.GetComponent<CardAwardPrefab>().m_uitexCardTex.gameObject.SetActive (false);
		go.GetComponent<CardAwardPrefab>().m_StarNumManager.gameObject.SetActive(false);
		go.GetComponent<CardAwardPrefab>().m_texChip.gameObject.SetActive(false);
		go.GetComponent<CardAwardPrefab>().m_uiHeaderSprite.gameObject.SetActive(false);
		go.GetComponent<CardAwardPrefab>().m_LabelValue.gameObject.SetActive(false);
	}
	/// <summary>
	/// The loop runs to the grid's child count while indexing items, so the two must line up; only
	/// active slots are hidden.
	/// </summary>
	private void Clear()
	{
        for (int i = 0; i < m_grid.transform.childCount;i++ )
        {
            if (items.Length != 0 && items[i].activeInHierarchy)
            {
                items[i].SetActive(false);
            }
        }
	
	}
}
