/*
 * Fills a panel that compares a card before and after strengthening: gained exp, both levels,
 * attack and HP at each level, skills unlocked on the way, and progress to the next level.
 * InitRune fills only a rune's exp gain, and an empty ID blanks the labels through clear.
 */
using UnityEngine;

public class StrengthenCardObj : MonoBehaviour
{
	public UILabel m_labelExp; 
	public UILabel m_labelLevel1; 
	public UILabel m_labelLevel2; 
	public UILabel m_labelAttack1; 
	public UILabel m_labelAttack2; 
	public UILabel m_labelHp1; 
	public UILabel m_labelHp2; 
	public UILabel m_labelSkill;
	public UISprite m_uisprExpRed;
	public UISprite m_uisprExpBack;
	public UILabel m_labeExpNum;
	public UILabel m_uilabLevel1;

	public void Init(string id, int exp, int preExp, int level1,  int level2)
	{
		if (string.IsNullOrEmpty(id))
		{
			clear();
			return;
		}

		// Cards is searched when it exists, and CardGroup only when Cards is null, not when the ID
		// is absent from Cards.
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}
		
		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}

		CardData data = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);

		// For example, exp 350 with preExp 200 shows 150.
		m_labelExp.text = (exp - preExp).ToString();

		m_labelLevel1.text = "LV" + level1.ToString();
		m_labelLevel2.text = "LV" + level2.ToString();
		if (m_uilabLevel1 != null)
		{
			m_uilabLevel1.text = "LV" + level2.ToString();
		}


		string skill = "";
		// A skill is listed only when the level change crosses its unlock level: LockSkill1 at 5,
		// LockSkill2 at 10, and the card's new skill at 15 if the card has evolved. Going from
		// level 4 to 11 lists both lock skills.
		if (level1 < 5 && level2 >= 5 && !string.IsNullOrEmpty(data.LockSkill1))
		{
			SkillData skillData= Singleton<SkillDataBase>.Instance.GetSkillData(data.LockSkill1);
			if (skillData != null)
			{
				skill += skillData.Name;
			}
		}

		if (level1 < 10 && level2 >= 10 && !string.IsNullOrEmpty(data.LockSkill2))
		{
			SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(data.LockSkill2);
			skill += "    ";
			if (skillData != null)
			{
				skill += skillData.Name;
			}
		}

		if (userCard.Evolution && level1 < 15 && level2 >= 15)
		{
			SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(userCard.SkillNew);
			if (skillData != null)
			{
				skill += skillData.Name;
			}
		}

		if (string.IsNullOrEmpty(skill))
		{
			m_labelSkill.gameObject.SetActive(false);
		}
		else
		{
			m_labelSkill.gameObject.SetActive(true);
			m_labelSkill.text = skill;
		}

		// Levels past the end of the table are clamped to its last index, and the clamped level2
		// also drives the exp bar below.
		if(level1 >= data.HpArray.Length) level1 = data.HpArray.Length - 1;
		if(level2 >= data.HpArray.Length) level2 = data.HpArray.Length - 1;

		m_labelAttack1.text = data.AttackArray[level1].ToString();
		m_labelAttack2.text = data.AttackArray[level2].ToString();
		m_labelHp1.text = data.HpArray[level1].ToString();
		m_labelHp2.text = data.HpArray[level2].ToString();

		if (m_labeExpNum != null && m_uisprExpRed != null)
		{
			int next = level2 + 1;
			int levelmax = userCard.Evolution ? CardData.MaxLevelAfterEvolution : CardData.MaxLevel;
			if (next > levelmax)
			{
				m_uisprExpRed.fillAmount = 1;
				m_labeExpNum.text = "max";
			}
			else
			{
				// Since next - 1 equals level2, the span is one level's worth of exp. For example,
				// ExpArray[3]=100, ExpArray[4]=250 and exp 160 at level 3 fill 0.4 and read
				// 60/150.
				float scale = Mathf.Clamp((float)(exp - (float)data.ExpArray[level2]) / (data.ExpArray[next] - data.ExpArray[next-1]), 0, 1);
				m_uisprExpRed.fillAmount = scale;
				m_labeExpNum.text = ((int)(exp - (float)data.ExpArray[level2])).ToString() + "/" + (data.ExpArray[next] - data.ExpArray[next - 1]).ToString();
			}
		}
	}

	public void InitRune(string id, int exp, int level1, int level2)
	{
		if (string.IsNullOrEmpty(id))
		{
			clear();
			return;
		}
		
		UserRuneInfo userRune = null;
		if (UserData.Instance.Runes != null)
		{
			userRune = UserData.Instance.Runes.GetUserRuneInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userRune = UserData.Instance.CardGroup.GetUserRuneInfo(id);
		}
		
		if (userRune == null)
		{
			DebugLog.LogError("userruneInfo == null");
			return;
		}

		// Gain is measured from the rune's stored Exp, and the skill label is always hidden here.
		m_labelExp.text = (exp - userRune.Exp).ToString() + "EXP";

		m_labelSkill.gameObject.SetActive(false);
	}

	void clear()
	{
		// Only the texts are reset; the skill label's active state and the exp bar keep their
		// values.
		m_labelExp.text = ""; 
		m_labelLevel1.text = ""; 
		m_labelLevel2.text = ""; 
		m_labelAttack1.text = ""; 
		m_labelAttack2.text = ""; 
		m_labelHp1.text = ""; 
		m_labelHp2.text = ""; 
		m_labelSkill.text = ""; 
	}
}
