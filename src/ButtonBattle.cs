/*
 * Drives one level button in a battle stage view. SetLevel must run before Init, because Init
 * looks up the level's achievement text by the stored index. Init then compares that index with
 * the earned star count to decide whether the button is grayed and made unclickable.
 */
using UnityEngine;

public class ButtonBattle : MonoBehaviour
{
	public UISprite m_head;

	public GameObject m_pobjExtra;

	public UILabel m_pobjOption;

	public UILabel m_level;

	public StarNumManager m_stars;

	private int m_n32Level;

	public void SetLevel(int n32Level)
	{
		m_n32Level = n32Level;
	}

	public void CreateRewardWindow()
	{
	}

	private void _setGray()
	{
		Common.setGrayColor(base.gameObject, gray: true);
		Common.setGrayColor(m_pobjExtra.gameObject, gray: true);
		Common.setGrayColor(m_level.gameObject, gray: true);
		Common.setGrayColor(m_head.gameObject, gray: true);
	}

	public void Init(MapDataBase.StageData stageData, int n32Star)
	{
		MapDataBase.Level level = stageData.GetLevel(m_n32Level);
		m_pobjOption.text = level.AchievementText;
		// A level index below the star count counts as done: with 2 stars, levels 0 and 1 gray out
		// and lose their click handling, while level 2 stays active.
		if (n32Star > m_n32Level)
		{
			_setGray();
		}
		if (n32Star > m_n32Level)
		{
			base.GetComponent<Collider>().enabled = false;
			Object.Destroy(base.GetComponent<UIButtonMessage>());
		}
		else
		{
			base.GetComponent<Collider>().enabled = true;
		}
		_ = m_n32Level;
		string bonusChip = level.BonusChip;
		if (UserData.UserMapStageManager.IsMapNightmare(stageData.MapID) && !string.IsNullOrEmpty(bonusChip))
		{
			_ = bonusChip != "0";
		}
	}
}
