/*
 * Arena menu window. On load it shows or hides an unlock marker based on the user's compete flag,
 * gates level-limited entries by player level, and raises the arena guide event. Each click
 * handler opens one arena mode window by its resource path.
 */
using UnityEngine;

public class ArenaInterface : UIWindow
{
	public GameObject[] m_objButtons = new GameObject[5];
	public GameObject[] m_objLevels = new GameObject[2];

	protected override void OnLoad(UISystem.Navigation op)
	{
		// The unlock marker is visible only while the compete flag is false.
		if (!UserData.Instance.Info.Compete)
			Btn_IsopenUnlock.SetActive(true);
		else
			Btn_IsopenUnlock.SetActive(false);

		// Levels 15 and above both end with both level markers hidden. Below 15, the second marker
		// shows and the button on its parent is disabled, so at level 12 that entry can't be
		// clicked.
		if (UserData.Instance.Info.Level >= 30)
		{
			m_objLevels[0].SetActive(false);
			m_objLevels[1].SetActive(false);
		}
		else if (UserData.Instance.Info.Level >= 15)
		{
			m_objLevels[0].SetActive(false);
			m_objLevels[1].SetActive(false);
		}
		else
		{
			m_objLevels[0].SetActive(false);
			m_objLevels[1].SetActive(true);
			m_objLevels[1].transform.parent.GetComponent<UIButton>().isEnabled = false;
		}

		// Fired after the UI state is set, so guide steps see the final button layout.
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterArena);
	}

    private void OnClickFreeBattle()
	{
		UISystem.Instance.CreateWindow("GUI/Arena/FreeBattle/FreeBattle");
	}

	private void OnClickRankBattle()
	{
		UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattle");
	}

	private void OnClickMelleBattle()
	{
        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentMainInterface");
	}

	private void OnClickLegionsBattle()
	{
		UISystem.Instance.CreateWindow("GUI/Arena/LegionsBattle/LegionsBattle");
	}

	private void OnClickDungeon()
	{
		UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingEnterGame");
	}

	private void OnBackButton()
	{
		// Hands this window to the UI system's back navigation.
		UISystem.Instance.Backward(gameObject);
	}

	public GameObject Btn_IsopenUnlock;
}
