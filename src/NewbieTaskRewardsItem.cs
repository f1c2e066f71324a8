/*
 * Shows one newbie task row built from a JSON record and handles its buttons. init fills the
 * labels, progress bar and reward icons, and picks which of the three mBtns is visible from
 * TaskStatus. It also keeps the record and the coin and cash amounts for later use.
 * OnClickRreceive posts a claim request once progress reaches the target. OnTaskReceive then shows
 * the award box, adds the amounts to the local user info and rebuilds the parent NewbieTask.
 * OnClickGO resolves TargetAddress through the type property and opens the named window, some
 * behind level checks, or a maze stage for addresses containing an underscore.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

public class NewbieTaskRewardsItem : MonoBehaviour
{
	//初始化界面
	public void init(JsonData listDate)
	{
		// The record is kept because OnTaskReceive and OnClickGO read TaskAward and TargetAddress
		// from it later.
		Data = listDate;
		stageId = listDate["TaskStage"].ToString();
		taskId = listDate["TaskId"].ToString();
		mLabTitle.text = listDate["TaskTitle"].ToString();
		mLabtask.text = listDate["TaskInfo"].ToString();
		// int.Parse throws on non-numeric counts.
		processNow = int.Parse(listDate["CurrentNum"].ToString());
		processMax = int.Parse(listDate["TaskNum"].ToString());
		mLabProcessNow.text = processNow.ToString();
		mLabProcessMax.text = processMax.ToString();
		// This is the progress fraction; for example, 3 of 5 gives 0.6. The bar shows it only for
		// status "0".
		float process = processNow / (float)processMax;
		isreceive = listDate["TaskStatus"].ToString();
		// Status "0" shows the first button with a partial bar and "1" shows the second. Any other
		// value shows the third, and both of the last two fill the bar.
		if (isreceive == "0")
		{
			mBtns[0].SetActive(true);
			mBtns[1].SetActive(false);
			mBtns[2].SetActive(false);
			mProcessBar.SetProcess(process);
		}
		else if (isreceive == "1")
		{
			mBtns[0].SetActive(false);
			mBtns[1].SetActive(true);
			mBtns[2].SetActive(false);
			mProcessBar.SetProcess(1f);
		}
		else
		{
			mBtns[0].SetActive(false);
			mBtns[1].SetActive(false);
			mBtns[2].SetActive(true);
			mProcessBar.SetProcess(1f);
		}
		// Creates one reward widget per TaskAward entry; the reward field ends up holding the last
		// one created.
		for (int i = 0; i < listDate["TaskAward"].Count; i++)
		{
			JsonData award = listDate["TaskAward"][i];
			GameObject rewardObject = CommonReward.CreatReward(mRewardParent);
			reward = rewardObject.GetComponent<CommonReward>();
			reward.transform.localPosition = new Vector3(240f, 0f, 0f);
			reward.Init(award, true);
			// Only type "1" (coins) and type "2" (cash) are remembered. When several awards share
			// a type, the later value replaces the earlier, and other types add nothing to the
			// local totals.
			if (award["AwardType"].ToString() == "1")
			{
				coin = int.Parse(award["AwardValue"].ToString());
			}
			else if (award["AwardType"].ToString() == "2")
			{
				cash = int.Parse(award["AwardValue"].ToString());
			}
		}
	}

	//领取任务
	public void OnClickRreceive()
	{
		// Below the target count no request is sent.
		if (this.processNow >= this.processMax)
		{
			WWWForm wwwform = new WWWForm();
			wwwform.AddField("Type", "2");
			wwwform.AddField("StageId", this.stageId);
			wwwform.AddField("TaskId", this.taskId);
			GameServer.Instance.Request("noviceTasks.php?do=UserTaskReceive", wwwform, new Action<GameServer.Response>(this.OnTaskReceive));
		}
	}

	//领取任务收到回复后 触发
	private void OnTaskReceive(GameServer.Response ret)
	{
		bool success = ret.Success;
		if (success)
		{
			UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", delegate(UIMessageBox box)
			{
				box.GetComponent<SeasonReceiveAward>().Init(this.Data["TaskAward"]);
			});
			// Each amount is added on the client only when nonzero, using the values init took
			// from the award list.
			bool hasCash = this.cash != 0;
			if (hasCash)
			{
				UserData.Instance.Info.Cash += this.cash;
			}
			bool hasCoin = this.coin != 0;
			if (hasCoin)
			{
				UserData.Instance.Info.Coins += this.coin;
			}
		}
		// This also runs on failure, so the parent list is rebuilt either way.
		base.GetComponentInParent<NewbieTask>().init();
	}


	private void OnClickGO()
	{
		switch (this.type)
		{
		case NewbieTaskRewardsItem.Type.OutCity:
			UISystem.Instance.CreateWindow("GUI/OutCity/OutCityUI", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.CardGroupEditing:
			UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.StoreDraw:
			UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.Achievement:
			UISystem.Instance.CreateWindow("GUI/Menu_Achievement/Menu_Achievement", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.Arena:
			UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattle", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.DailyTasks:
			UISystem.Instance.CreateWindow("GUI/Dailytasks/Dailytasks", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.Dungeon:
			// Dungeon opens only from level 30; below that a tip box is shown instead.
			if (UserData.Instance.Info.Level < 30)
			{
				UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
				{
					layer.GetComponent<AlphaBox>().Init("evoLowLevelTips", "dialog_sclose");
				});
			}
			else
			{
				UISystem.Instance.CreateWindow("GUI/Arena/Dungeon/DungeonMain", null, default(Color));
			}
			break;
		case NewbieTaskRewardsItem.Type.Maze:
			UISystem.Instance.CreateWindow("GUI/Maze/MazeUI", delegate(UIWindow layer)
			{
				layer.GetComponent<MazeUI>().Init("51");
			}, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.SellCard:
			UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardExchangeAll", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.StrengCard:
		{
			// The card growth windows need level 7, and Meditation further down needs level 21.
			bool levelTooLow = UserData.Instance.Info.Level < 7;
			if (levelTooLow)
			{
				GeneralMessageBoxController.Pop("openGrowthByLevel", (string)null, GeneralMessageBoxController.Style.Agree, null);
			}
			else
			{
				UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow", null, default(Color));
			}
			break;
		}
		case NewbieTaskRewardsItem.Type.EvolutionCard:
		{
			bool levelTooLow = UserData.Instance.Info.Level < 7;
			if (levelTooLow)
			{
				GeneralMessageBoxController.Pop("openGrowthByLevel", (string)null, GeneralMessageBoxController.Style.Agree, null);
			}
			else
			{
				UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow", null, default(Color));
			}
			break;
		}
		case NewbieTaskRewardsItem.Type.AddFriend:
			UISystem.Instance.CreateWindow("GUI/Society/friend/FriendListInterface", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.JoinLegion:
			UISystem.Instance.CreateWindow("GUI/Society/legion/LegionTab", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.CompositionCard:
			UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardExchangeAll", null, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.ClearCard:
		{
			bool levelTooLow = UserData.Instance.Info.Level < 7;
			if (levelTooLow)
			{
				GeneralMessageBoxController.Pop("openGrowthByLevel", (string)null, GeneralMessageBoxController.Style.Agree, null);
			}
			else
			{
				UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow", null, default(Color));
			}
			break;
		}
		case NewbieTaskRewardsItem.Type.Meditation:
		{
			bool levelTooLow = UserData.Instance.Info.Level < 21;
			if (levelTooLow)
			{
				GeneralMessageBoxController.Pop("openTempleByLevel", (string)null, GeneralMessageBoxController.Style.Agree, null);
			}
			else
			{
				UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Rune/RuneTowerWindowPrefab", null, default(Color));
			}
			break;
		}
		case NewbieTaskRewardsItem.Type.Tower:
			UISystem.Instance.CreateWindow("GUI/CoopMaze/CoopMazePortalInterface", delegate(UIWindow layer)
			{
				(layer as CoopMazePortalInterface).Init("86", "9", true);
			}, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.MyBlackMarket:
			UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate(UIWindow window)
			{
				window.GetComponent<UIStoreNew>().OnClickHeishi();
			}, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.MyPropGift:
			UISystem.Instance.CreateWindow("GUI/Album/AlbumInterface", delegate(UIWindow window)
			{
				window.GetComponent<AlbumInterface>().OnClickWarehouse();
			}, default(Color));
			break;
		case NewbieTaskRewardsItem.Type.InoriDraw:
			UISystem.Instance.CreateWindow("GUI/Pray/Pray", null, default(Color));
			break;
		default:
		{
			// Reached for None and for any value without its own case. Only addresses containing
			// an underscore do anything; the part after the first underscore is used as a stage
			// id.
			string targetAddress = this.Data["TargetAddress"].ToString();
			bool hasStage = targetAddress.Contains('_');
			if (hasStage)
			{
				string[] mazeid = targetAddress.Split(new char[]
				{
					'_'
				});
				// The stage counts as locked when the player's current stage id is below the
				// target minus one. For example, current 12 and target 15 gives 12 < 14, so a tip
				// naming the target stage is shown instead of the maze.
				bool mazeLocked = int.Parse(UserData.Instance.Stages.stageID) < int.Parse(mazeid[1].ToString()) - 1;
				if (mazeLocked)
				{
					MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(mazeid[1].ToString());
					string uistring = LanguageSystem.Instance.IDTable.GetUIString("NewbieTask_MazeGoToNotUnlock");
					string[] message_param = new string[]
					{
						stageData.Name
					};
					GeneralMessageBoxController.Pop("NewbieTask_MazeGoToNotUnlock", message_param, GeneralMessageBoxController.Style.Agree, null);
				}
				else
				{
					UISystem.Instance.CreateWindow("GUI/Maze/MazeUI", delegate(UIWindow layer)
					{
						layer.GetComponent<MazeUI>().Init(mazeid[1]);
					}, default(Color));
				}
			}
			break;
		}
		}
	}

	private NewbieTaskRewardsItem.Type type
	{
		get
		{
			NewbieTaskRewardsItem.Type result;
			try
			{
				// Enum.Parse accepts numeric text as well as names, so "5" yields Maze. An
				// undefined number such as "99" yields a value with no case and lands in the
				// default branch. Unparsable text falls back to None.
				result = (NewbieTaskRewardsItem.Type)Enum.Parse(typeof(NewbieTaskRewardsItem.Type), this.Data["TargetAddress"].ToString());
			}
			catch
			{
				result = NewbieTaskRewardsItem.Type.None;
			}
			return result;
		}
	}

	public UILabel mLabTitle;
	public UILabel mLabtask;
	public UILabel mLabProcessNow;
	public UILabel mLabProcessMax;
	public SimpleProcessBar mProcessBar;
	public GameObject[] mBtns;
	public Transform mRewardParent;
	
	private string isreceive;

	private JsonData Data;

	private CommonReward reward;

	private int processNow;

	private int processMax;

	private string taskId;

	private string stageId;

	private int cash;

	private int coin;
	/// <summary>
	/// Numeric values follow declaration order, which matters when TargetAddress holds a number.
	/// </summary>
	private enum Type
	{
		None,
		OutCity,
		CardGroupEditing,
		StoreDraw,
		Dungeon,
		Maze,
		Achievement,
		Tower,
		SellCard,
		Meditation,
		StrengCard,
		EvolutionCard,
		AddFriend,
		JoinLegion,
		CompositionCard,
		ClearCard,
		Arena,
		DailyTasks,
		MyBlackMarket,
		MyPropGift,
		InoriDraw
	}
}
