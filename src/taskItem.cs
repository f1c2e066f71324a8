/*
 * Shows one battle pass task row and handles its two buttons. InitItem stores the task and fills
 * the labels, then SetBtnState picks which of receive, go and complete is visible from Finished
 * and Rewared. Receiving awaits the bonus request, copies the returned role and level-award info
 * into the shared battle pass data, marks the task rewarded and fires events that taskPage and the
 * red points listen to. Go closes the battle pass window and opens the screen named by the task's
 * Jump value.
 */
using UnityEngine;

public class taskItem : MonoBehaviour 
{
	public UILabel m_name;
	public UILabel m_progress;
	public UILabel m_expNum;
	public GameObject m_receiveBtn;
	public GameObject m_goBtn;

	public GameObject m_complete;

	private Daily task;
	public void InitItem(Daily _task)
	{
		task = _task;
		m_name.text = task.Description;
		m_expNum.text = task.Exp.ToString ();
		m_progress.text = task.Progress.ToString () + "/" + task.Value.ToString ();
		// For these two quest ids progress is shown as 1/1 or 0/1 from Finished instead of
		// Progress/Value.
		if(_task.QuestId == 30011 || _task.QuestId == 30007){
			if (task.Finished) {
				m_progress.text = 1.ToString () + "/" + 1.ToString ();
			} else {
				m_progress.text = 0.ToString () + "/" + 1.ToString ();
			}
		} else {
			m_progress.text = task.Progress.ToString () + "/" + task.Value.ToString ();
		}
		SetBtnState ();
	}

	private void SetBtnState()
	{
		// Unfinished shows go; finished but unrewarded shows receive; rewarded shows complete, so
		// a finished, rewarded task shows only complete.
		m_receiveBtn.SetActive (task.Finished && !task.Rewared ? true : false);
		m_complete.SetActive (task.Rewared ? true : false);
		m_goBtn.SetActive(task.Finished?false:true);
	}

	/// <summary>
	/// async void, run from a UI click; nothing awaits it, so the UI updates below happen only
	/// after the response arrives.
	/// </summary>
	public async void OnClickReceiveBtn()
	{  
		// The second argument is true only for tasks whose Class is Seasonly.
		RestServiceClient.Response resp = await BattlePassController.ReceiveTaskBonus((int)task.QuestId,task.Class==Class.Seasonly);
		if (resp.success == true)
		{
			ReceiveAwards reciveAward = resp.body.ParseData<ReceiveAwards>();
			UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo = reciveAward.Roleinfo;
			UserBattlePassData.Instance.BattlePassAllInfo.LevelAward.MaxInfo = reciveAward.MaxInfo;
			// Sums AwardValue over awards of type 2001 only; e.g. two such awards of 5 and 10 put
			// 15 into the message.
			long giftNum = 0;
			for (int i = 0; i < reciveAward.Awards.Length; i++)
			{
				if (reciveAward.Awards [i].AwardType == 2001)
				{
					giftNum += reciveAward.Awards [i].AwardValue;
				}
			}
			BattlePassController.OpenMessageBox (Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_receiveTaskReward"),new string[]{ giftNum.ToString() }));
			// The flag is set locally so SetBtnState hides receive and shows complete without
			// reloading the list.
			task.Rewared = true;
			SetBtnState ();
			// taskPage registers InitInfo for updateTaskLevel and CheckRedPointForTask for
			// checkRedPointForTaskPage in its Awake.
			BattlePassController.Trigger (eventName.updateTaskLevel);
            BattlePassController.Trigger(eventName.checkRedPointForTaskPage);
			BattlePassController.Trigger (eventName.checkRedPointForTask);
            BattlePassController.Trigger(eventName.checkRedPointForBonus);
        } else
        {
			BattlePassController.OpenMessageBox (resp.error);
		}
	}

	public void OnClickGoBtn()
	{
		// The battle pass window is closed first; "HomePage" and any unmatched Jump value do
		// nothing more.
		UISystem.Instance.FindWindow<BattlePass>().OnClickClose();
		switch (task.Jump)
		{
		case "HomePage":
			break;
		case "map":
			UISystem.Instance.CreateWindow ("GUI/OutCity/OutCityUI");
			break;
		case "shop":
			// When coupons are supported, the store opens only from the coupon request's callback.
			if (PP.PassportPay.IsAppSupportCoupon())
			{
				PP.PassportPay.RequestDiscountCoupon(1, () => {
					UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew");
				}, 0.0f);
			}
			else{
				UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew");
			}
			break;
		case "equip":
			UISystem.Instance.CreateWindow ("GUI/MainInterface/InnerCity");
			// FindWindow is called right after CreateWindow, with no callback in between.
			UISystem.Instance.FindWindow<InnerCity> ().OnGetUserEquips ();
			break;
		case "CardStrengthenShop":
			UISystem.Instance.CreateWindow ("GUI/MainInterface/InnerCity");
			UISystem.Instance.FindWindow<InnerCity> ().OnClickCardRune ();
			break;
		case "EquipCastingShop":
			UISystem.Instance.CreateWindow ("GUI/MainInterface/InnerCity");
			UISystem.Instance.FindWindow<InnerCity> ().OnGetUserEquips ();
			UISystem.Instance.FindWindow<HeroEquip> ().OnClickZhouzhao ();
			break;
		case "inoriShop":
			UISystem.Instance.CreateWindow ("GUI/Pray/Pray");
			break;
		case "Arena":
			UISystem.Instance.CreateWindow ("GUI/MainInterface/InnerCity");
			UISystem.Instance.FindWindow<InnerCity> ().OnClickArenan ();
			break;
		case "MysTower":
			// The maze opens only when the user's openMysticalMaze value reads "1"; otherwise a
			// message box is shown.
			if (UserData.Instance.Info.m_pobjData["openMysticalMaze"].ToString() == "1")
			{
				UISystem.Instance.CreateWindow("GUI/MysticMaze/MysticMazeUI",(layer)=>{
				});
			}
			else
			{
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
				{
					layer.GetComponent<AlphaBox>().Init("arcade_10009","dialog_sclose");
				});
			}
			break;
		case "EleTower":
			UISystem.Instance.CreateWindow ("GUI/OutCity/OutCityUI");
			break;
		case "OrcShop":
			UISystem.Instance.CreateWindow ("GUI/MainInterface/InnerCity");
			UISystem.Instance.FindWindow<InnerCity> ().OnClickChopShopBtn ();
			break;
		case "SecLand":
			UISystem.Instance.CreateWindow ("GUI/RuinExplorers/RuinExplorers");
			break;
		case "PVE":
			UISystem.Instance.CreateWindow ("GUI/StarExpedition/StarExpeditionInterface");
			break;
		case "Palace":
			UISystem.Instance.CreateWindow ("GUI/EndlessPalace/UIEndlessPalace");
			break;
		case "BossTower":
			UISystem.Instance.FindWindow<MainInterface> ().OnClickDevilTrials ();
			break;
		case "NewBoss":
			UISystem.Instance.FindWindow<MainInterface> ().OnClickNewDevilTrials ();
			break;
		case "EvilWave":
			UISystem.Instance.CreateWindow ("GUI/EvilWave/EvilWave");
			break;
		case "Abyss":
			UISystem.Instance.CreateWindow ("GUI/CrystalAbyss/CrystalAbyssMain");
			break;
		case "SeasonArena":
            UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattleSeason");
            break;
		case "CardComposeShop":
			UISystem.Instance.CreateWindow ("GUI/MainInterface/InnerCity");
			UISystem.Instance.FindWindow<InnerCity> ().OnClickSell ();
			break;
		case "EnergyBuy":
			popWindow_Buy.PopBuyEnergy();
			break;
		case "BPBuy":
			UISystem.Instance.CreateWindow("GUI/BattlePass/BuyBattlePass");
			break;
		case "Yunyou":
			UISystem.Instance.CreateWindow ("GUI/ExchangeStore/ExchangeStore");
			break;
		}
    }

	/// <summary>
	/// Removes the whole row GameObject; taskPage calls it when rebuilding a tab.
	/// </summary>
	public void Destroy()
	{
		Destroy (this.gameObject);
	}
}
