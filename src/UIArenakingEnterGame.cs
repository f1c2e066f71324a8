/*
 * Requests the arena king entry state and opens the window that matches the returned Schedule: "3"
 * opens card configuration, "1" the arena hall and "2" the rule screen, while any other value
 * opens nothing. The static m_bUpdateSchedule flag, set from UIArenakingRule.UpdateSchedule, makes
 * OnRefresh fetch again when navigation returns here. Without that flag, the window sets
 * useArenaKingCardGroups to false and steps back.
 */
using UnityEngine;

public class UIArenakingEnterGame : UIWindow
{
	public int Season { get; protected set; }

	public static bool m_bUpdateSchedule;

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		var form = new WWWForm();
		GameServer.Instance.Request("arenaking.php?do=EnterGame", form, EnterGame);
	}

	protected override void OnRefresh(UISystem.Navigation op)
	{
		if (m_bUpdateSchedule)
		{
			// Cleared first, so the next return without a fresh UpdateSchedule closes this window.
			m_bUpdateSchedule = false;
			var form = new WWWForm();
			GameServer.Instance.Request("arenaking.php?do=EnterGame", form, EnterGame);
		}
		else
		{
			UserData.Instance.useArenaKingCardGroups = false;
			UISystem.Instance.Backward(gameObject);
		}
	}

	void EnterGame(GameServer.Response ret)
	{
		// Loading ends before the result is checked, so a failed request still clears the loading
		// state started by OnLoad.
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			UserData.Instance.useArenaKingCardGroups = true;
			if (ret.Data.Contains("usableRuneIds") && ret.Data["usableRuneIds"].IsString)
			{
				UserData.Instance.setArenakingRunes(ret.Data["usableRuneIds"].ToString());
			}
			if (ret.Data.Contains("ActSeason"))
			{
				Season = (int)ret.Data["ActSeason"];
			}
			if (ret.Data.Contains("Schedule"))
			{
				if (ret.Data["Schedule"].ToString() == "3")
				{
					UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingConfigureCard", (layer) => (layer as UIArenakingConfigureCard).Init(true, null));
				}
				else if (ret.Data["Schedule"].ToString() == "1")
				{
                    UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingArenaHall", (layer) => (layer as ArenakingArenaHall).Init(ret.Data));
				}
				else if (ret.Data["Schedule"].ToString() == "2")
				{
                    UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingRule", (layer) => (layer as UIArenakingRule).Init(ret.Data));
				}
			}
		}
		else
		{
			UserData.Instance.useArenaKingCardGroups = false;
			UISystem.Instance.Backward(gameObject);
		}
	}
}
