/*
 * Builds the enemy preview for one mission. Enter looks up the mission config and clears the
 * previous grids. It then fills the theme labels, twelve card slots, four rune slots and six
 * contract slots, padding empty slots with card backs. Cards and contracts both go through
 * SetEnemy for frame and skill display. The rune entries are kept so OnRuneClick can find a
 * clicked rune again.
 */
using UnityEngine;
using System.Linq;

public class ExplorersEnemyInfo : MonoBehaviour {
	public UILabel m_labelReward = null;
	/// <summary>
	/// Fixed slot counts: config entries beyond them are not shown, and any shortfall is filled
	/// with card backs.
	/// </summary>
	int m_int32MaxCard = 12;
	int m_int32MaxRune = 4;
	int m_int32MaxContract = 6;
	public GameObject[] runes;
	public GameObject enemy;
	public GameObject theme;
	public GameObject cardBack;
	public Transform enemySwpan;
	public Transform enemyCondition;
	public Transform themeGrid;
	private UserCardInfo[] cardInfos;
	private UserRuneInfo[] runeInfos;
	private UserCardInfo[] contractInfos;
	private GameObject[] themes;


	void Clear()
	{
		for (int i = 0; i < runes.Length; i++)
		{
			runes[i].gameObject.SetActive(false);
		}
		// Destroy is deferred to the end of the frame, so childCount stays constant through each
		// loop. DetachChildren then drops the children at once, so the grid reposition and the new
		// instances do not see them.
		for (int i = 0; i < enemySwpan.childCount; i++)
		{
			Destroy(enemySwpan.GetChild(i).gameObject);
		}
		enemySwpan.DetachChildren();
		for (int i = 0; i < enemyCondition.childCount; i++)
		{
			Destroy(enemyCondition.GetChild(i).gameObject);
		}
		enemyCondition.DetachChildren();
		for (int i = 0; i < themeGrid.childCount; i++)
		{
			Destroy(themeGrid.GetChild(i).gameObject);
		}
		themeGrid.DetachChildren();
	}

	public void Enter (int id)
	{
		MissionConfig config = ExplorersController.Instance.GetMissionConfigByID(id);
		// An unknown id leaves the previous display untouched.
		if (config != null)
		{
			Clear();
			cardInfos = config.cards;
			runeInfos = config.runes;
			contractInfos = config.contracts;
			int length = ExplorersController.Instance.MissionTheme.Length;
			themes = new GameObject[length];
			for (int i = 0; i < length; i++)
			{
				MissionTheme ms_temp = ExplorersController.Instance.MissionTheme[i];
				SkillData skilldata = Singleton<SkillDataBase>.Instance.GetSkillData(ms_temp.SkillId);
				// When a theme has no skill data, no label is made and its themes entry stays
				// null.
				if ( skilldata != null)
				{
					GameObject ob = GameObject.Instantiate(theme, themeGrid);
					ob.SetActive(true);
					ob.transform.localPosition = Vector3.zero;
					ob.transform.localScale = Vector3.one;
					// The theme indexer is read at id - 1, clamped at 0: id 3 reads index 2, while
					// id 0 and id 1 both read index 0.
					ob.GetComponentInChildren<UILabel>().text = skilldata.Name + " " + ms_temp[id - 1 < 0 ? 0: id - 1] + " " ;
					themes[i] = ob;
				}
			}
			themeGrid.GetComponent<UIGrid>().repositionNow = true;
			for (int i = 0; i < m_int32MaxCard; i++)
			{
				// For example, 5 cards give 5 enemy slots followed by 7 card backs.
				if (i < cardInfos.Length)
				{
					GameObject obj = GameObject.Instantiate(enemy, enemySwpan);
					obj.GetComponent<UIButtonMessage>().target = this.gameObject;
					obj.transform.localPosition = Vector3.zero;
					obj.GetComponent<UIDragPanelContents>().draggablePanel = enemySwpan.parent.GetComponent<UIDraggablePanel>();
					ExplorersEnemyCard card = obj.GetComponentInChildren<ExplorersEnemyCard>();
					CardData data = Singleton<CardDataBase>.Instance.GetCardForID(cardInfos[i].CardId);
					obj.GetComponent<EnemyObjectID>().ID = cardInfos[i].UserCardId;
					card.Init(data,cardInfos[i]);
					card.Active(data);
					SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(cardInfos[i].SkillNew);
					SetEnemy(obj.transform,ref data,ref skillData);
				}
				else
				{
					GameObject obj = GameObject.Instantiate(cardBack, enemySwpan);

				}
			}
			enemySwpan.GetComponent<UIGrid>().repositionNow = true;
			m_labelReward.text = "X" + config.Point;
			for (int i = 0; i < m_int32MaxRune; i++)
			{

				// Equivalent to i >= runeInfos.Length, so slots past the rune count are hidden;
				// with 2 runes, slots 2 and 3 are off.
				if (i > runeInfos.Length - 1)
				{
					runes[i].gameObject.SetActive(false);
				}
				else
				{
					runes[i].gameObject.SetActive(true);
					RuneData data = Singleton<RuneDataBase>.Instance.GetRuneForID(runeInfos[i].RuneId);
					runes[i].GetComponent<RuneObject>().Init(data,runeInfos[i].Level);
					// The rune id is stored so OnRuneClick can look the rune up again in runeInfos.
					runes[i].GetComponent<EnemyObjectID>().ID = runeInfos[i].RuneId;
				}
			}
			for (int i = 0; i < m_int32MaxContract; i++)
			{
				// Contracts use the same slot setup as cards but go into the condition grid and
				// its own draggable panel.
				if (i < contractInfos.Length)
				{
					GameObject obj = GameObject.Instantiate(enemy, enemyCondition);
					obj.GetComponent<UIButtonMessage>().target = this.gameObject;
					obj.transform.localPosition = Vector3.zero;
					obj.GetComponent<UIDragPanelContents>().draggablePanel = enemyCondition.parent.GetComponent<UIDraggablePanel>();
					ExplorersEnemyCard card = obj.GetComponentInChildren<ExplorersEnemyCard>();
					CardData data = Singleton<CardDataBase>.Instance.GetCardForID(contractInfos[i].CardId);
					obj.GetComponent<EnemyObjectID>().ID = contractInfos[i].UserCardId;
					card.Init(data,contractInfos[i]);
					card.Active(data);
					SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(contractInfos[i].SkillNew);
					SetEnemy(obj.transform,ref data,ref skillData);
				}
				else
				{
					GameObject obj = GameObject.Instantiate(cardBack, enemyCondition);
				}
			}
			enemyCondition.GetComponent<UIGrid>().repositionNow = true;
		}
	}
	
	void SetEnemy(Transform tr,ref CardData cardInfo,ref SkillData skill,bool isContract = false)
	{
		string framName = "";
		// int.Parse throws if Race is not numeric. Races 1 to 5 get their own frame, while 6 and
		// any other value share one.
		int raceID = int.Parse(cardInfo.Race);
		switch (raceID)
		{
		case 1:
			framName = "wangguo_kuang";
			break;
		case 2:
			framName = "senglin_kuang";
			break;
		case 3:
			framName = "manhuang_kuang";
			break;
		case 4:
			framName = "diyu_kuang";
			break;
		case 5:
			framName = "mozu_kuang";
			break;
		case 6:
			framName = framName = "sucai_kuang";
			break;
		default:
			framName = framName = "sucai_kuang";
			break;
		}
		tr.Find("fram").GetComponent<UISprite>().spriteName = framName;
		if (skill != null)
		{
			// A contract shows the skill name as it is; otherwise a skill id of "0" blanks the
			// label.
			if(isContract)
				tr.Find("Skill").GetComponent<UILabel>().text = skill.Name;
			else
			{
				tr.Find("Skill").GetComponent<UILabel>().text = skill.Name;
				if(skill.SkillId.Equals("0"))
					tr.Find("Skill").GetComponent<UILabel>().text = "";
			}
			// The background texture is chosen by appending the skill category to a fixed path. It
			// is set whenever skill data exists, even when the label was blanked.
			tr.Find("SkillBg").GetComponent<UITexture>().mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString());
		}
		else
			tr.Find("Skill").GetComponent<UILabel>().text = string.Empty;

	}

	void OnRuneClick(GameObject ob)
	{
		// The clicked rune's id comes from the EnemyObjectID set in Enter. SingleOrDefault throws
		// if two entries share that id and passes null when none does.
		CardRuneDetailsWindow.ShowUserRune(runeInfos.SingleOrDefault(a=>a.RuneId == ob.GetComponent<EnemyObjectID>().ID),CardRuneDetailsWindow.ButtonType.None,CardRuneDetailsWindow.ButtonType.None);
	}

	void OnCancelButton()
	{
		this.gameObject.SetActive(false);
	}
}
