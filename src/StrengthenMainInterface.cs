/*
 * Main strengthening menu: each click handler opens another window by prefab path, and the card
 * and rune strengthen handlers open the same CardRuneMsg window with true or false. Below level
 * 30, OnLoad hands the compose and decompose buttons to Common.setLevelfunctionName with
 * OnUnLock30, which shows a message box formatted with the level. The equipment entry starts
 * loading and requests user equipment, and OnGetUserEquips ends the loading and opens the
 * equipment window.
 */
using UnityEngine;

public class StrengthenMainInterface : UIWindow 
{
	public GameObject m_buttonEvolution;
	public GameObject m_buttonCompose;
	public GameObject m_buttonDecompose;
	
	/// <summary>
	/// Each target and function name pair is passed by ref to Common.setLevelfunctionName for its
	/// button.
	/// </summary>
	GameObject m_objEvolutionTarget;
	string m_strEvolutionFunction;

	GameObject m_objComposeTarget;
	string m_strComposeFunction;
	
	GameObject m_objDecomposeTarget;
	string m_strDecomposeFunction;

	protected override void OnLoad(UISystem.Navigation op)
	{
		UserInfo info = UserData.Instance.Info;
		// Without user info, no button is rerouted.
		if (info != null && info.Level < 30)
		{
			Common.setLevelfunctionName(m_buttonCompose, "OnUnLock30", gameObject, ref m_objComposeTarget, ref m_strComposeFunction);
			Common.setLevelfunctionName(m_buttonDecompose, "OnUnLock30", gameObject, ref m_objDecomposeTarget, ref m_strDecomposeFunction);
		}
	}

	void OnClickCardStrengthen()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardRuneMsg", (UIWindow layer) => 
		{
			layer.GetComponent<CardRuneMsg>().Init(true);
		});
	}

	void OnClickCardEvolution()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardEvolutionWash");
	}

	void OnClickRuneStrengthen()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardRuneMsg", (UIWindow layer) => 
		{
			layer.GetComponent<CardRuneMsg>().Init(false);
		});
	}

	void OnClickSell()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SellInterface");
	}

	void OnBackButton()
	{
		UISystem.Instance.Backward(this.gameObject, null);
	}

	void OnUpdateUserInfo()
	{
		UserInfo userInfo = UserData.Instance.Info;
	}

	void OnClickSuperClear()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SuperClear");
	}

	void OnClickContract()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/ContractCard");
	}

	void OnClickPowerPromote()
	{
		DebugLog.Log("clicl PowerPromote");
		UISystem.Instance.CreateWindow("GUI/Enhance/EnhanceCard");
	}

	void OnUnLock30()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
			
			AlphaBox mBox = layer.GetComponent<AlphaBox>();
			mBox.Init("unlockButtonLevel", "dialog_sclose");
			// The level goes in as format data, so OnUnLock30 and OnUnLock45 share the
			// unlockButtonLevel text key.
			string[] Data  = {"30"};
			mBox.setFormatInfo(Data);

		});
	}

	void OnUnLock45()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
			
			AlphaBox mBox = layer.GetComponent<AlphaBox>();
			mBox.Init("unlockButtonLevel", "dialog_sclose");
			string[] Data  = {"45"};
			mBox.setFormatInfo(Data);
		});
	}

	void OnGUIFragment()
	{
		UISystem.Instance.StartLoading(gameObject);
		// The window opens later in OnGetUserEquips, which ends the loading begun here.
		UserData.Instance.RequestUserEquip();
	}

	void OnGetUserEquips(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/HeroEquip");
	}

	void OnGUICompose()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/FragCompose");
	}
	
	void OnGUIDecompose()
	{
		UserInfo info = UserData.Instance.Info;
		// Below level 30, each decompose click also disables the evolution button and reroutes it
		// to OnUnLock30 before opening the window.
		if (info != null && info.Level < 30)
		{
			Common.disabledBtn(m_buttonEvolution);	
			Common.setLevelfunctionName(m_buttonEvolution, "OnUnLock30", gameObject, ref m_objEvolutionTarget, ref m_strEvolutionFunction);
		}

		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/FragDecompose");
	}
	
}
