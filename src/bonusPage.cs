/*
 * Drives the main battle pass page. Awake subscribes InitInfo to updateBonusLevel and InitPage to
 * updateBattlePassBonusPage. InitPage takes a reference to the shared BattlePassAllInfo and then
 * refreshes the level and experience bar, the remaining time, the unlock button, the level reward
 * list and the milestone reward frame. InitInfo reads only that cached reference, so InitPage has
 * to run before a level update arrives.
 */
using LitJson;
using UnityEngine;

public class bonusPage : MonoBehaviour
{
	public UILabel m_battlePassLevel;

	public UISlider m_slider;

	public UILabel m_experienceNum;

	public UILabel m_experienceUpperLimitNum;

	public GameObject m_lock;

	public GameObject[] m_battlePassLevelUP;

	public rewardItem m_rewardItem;

	public ListCycleHorizontal m_cycle;

	public GameObject m_grid;

	public UILabel m_remainTime;

	public UIButton m_unLockBtn;

	public UILabel m_unLockBtnName;

	public UIButton m_receiveAllBtn;

	public GameObject m_receiveAllBtnRedPoint;

	public UILabel m_rewardFrameLevel;

	public CommonReward[] m_rewardFrameAwardItems;

	public GameObject[] m_rewardFrameRed;

	public GameObject[] m_rewardFrameLock;

	/// <summary>
	/// The first InitAwardList call builds the cycling list; later calls only refresh its items.
	/// </summary>
	private bool firstEntry = true;

	private BattlePassAllInfo battlePassAllInfo;

	private void Awake()
	{
		BattlePassController.AddListener(eventName.updateBonusLevel, InitInfo);
		BattlePassController.AddListener(eventName.updateBattlePassBonusPage, InitPage);
	}

	public void InitPage()
	{
		battlePassAllInfo = UserBattlePassData.Instance.BattlePassAllInfo;
		InitInfo();
		InitTime();
		InitBtn();
		InitAwardList();
		InitRewardFrame();
	}

	public void Update()
	{
	}

	public void OpenBuyBattlePass()
	{
		// The buy window is not opened when Vip is 2, the state in which InitBtn hides the unlock
		// button.
		if (battlePassAllInfo.Roleinfo.Vip != 2L)
		{
			UISystem.Instance.CreateWindow("GUI/BattlePass/BuyBattlePass");
		}
	}

	public async void OnClickReceiveAllBtn()
	{
		// Nothing is shown when the request fails.
		RestServiceClient.Response resp = await BattlePassController.ReceiveAllLevelAward();
		if (resp.success)
		{
			UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", delegate(UIMessageBox box)
			{
				box.GetComponent<SeasonReceiveAward>().Init(JsonMapper.ToObject(JsonMapper.ToJson(resp.body.ParseData<ReceiveLevelawardData>().Awards)));
			});
		}
	}

	public void OnClickBuyLevelBtn()
	{
		UISystem.Instance.CreateMessageBox("GUI/BattlePass/BuyBattlePassLevelMessageBox", delegate(UIMessageBox layer)
		{
			layer.gameObject.GetComponent<BuyBattlePassLevelMessageBox>().InitMessageBox();
		});
	}

	private void InitInfo()
	{
		m_battlePassLevel.text = battlePassAllInfo.Roleinfo.Level.ToString();
		m_experienceNum.text = battlePassAllInfo.Roleinfo.Exp + "/" + battlePassAllInfo.Confinfo.LevelExp;
		m_experienceUpperLimitNum.text = battlePassAllInfo.Roleinfo.ExpCum + "/" + battlePassAllInfo.Confinfo.ExpLimit;
		// The bar shows the fraction of the current level's experience; for example, 300 of 1000
		// gives 0.3.
		m_slider.sliderValue = battlePassAllInfo.Roleinfo.Exp / (float)battlePassAllInfo.Confinfo.LevelExp;
		m_lock.SetActive(battlePassAllInfo.Roleinfo.Vip == 0);
	}

	private void InitBtn()
	{
		if (battlePassAllInfo.Roleinfo.Vip == 0)
		{
			m_unLockBtn.gameObject.SetActive(value: true);
			m_unLockBtnName.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_buyBtnState");
			m_battlePassLevelUP[0].SetActive(value: true);
			m_battlePassLevelUP[1].SetActive(value: false);
		}
		else if (battlePassAllInfo.Roleinfo.Vip == 1)
		{
			m_unLockBtn.gameObject.SetActive(value: true);
			m_unLockBtnName.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_buyBtnStateAdvance");
			m_battlePassLevelUP[0].SetActive(value: true);
			m_battlePassLevelUP[1].SetActive(value: false);
		}
		else
		{
			m_unLockBtn.gameObject.SetActive(value: false);
			m_battlePassLevelUP[0].SetActive(value: false);
			m_battlePassLevelUP[1].SetActive(value: true);
		}
		// The red point shows while MaxInfo.RecNum is positive.
		m_receiveAllBtnRedPoint.SetActive(battlePassAllInfo.LevelAward.MaxInfo.RecNum > 0);
	}

	private void InitTime()
	{
		// LeftTime is a string of seconds, and appending seven zeros turns it into 100 ns ticks;
		// for example, "90061" gives 1 day 1 h 1 min 1 s, so the days format shows 1 and 1. A
		// negative value makes every part non-positive and falls through to the last branch.
		long ticks = long.Parse(long.Parse(battlePassAllInfo.Confinfo.LeftTime).ToString() + "0000000");
		System.TimeSpan timeSpan = new System.TimeSpan(ticks);
		if (timeSpan.Days > 0)
		{
			m_remainTime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_dh"), timeSpan.Days.ToString(), timeSpan.Hours.ToString());
		}
		else if (timeSpan.Hours > 0)
		{
			m_remainTime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_hs"), timeSpan.Hours.ToString(), timeSpan.Minutes.ToString());
		}
		else if (timeSpan.Minutes > 0)
		{
			// Below one hour the hours-and-minutes format is used, with zero hours.
			m_remainTime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_hs"), timeSpan.Hours.ToString(), timeSpan.Minutes.ToString());
		}
		else
		{
			// Reached when under one minute remains, including zero or negative time.
			m_remainTime.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_moribund");
		}
	}

	private void InitAwardList()
	{
		if (firstEntry)
		{
			firstEntry = false;
			// Gets Awardscfg.Length − 1 along with Callback, which fills each item from its index.
			m_cycle.Init(battlePassAllInfo.LevelAward.Awardscfg.Length - 1, 20, Callback);
		}
		else
		{
			m_cycle.UpdateItems();
		}
	}

	private void Callback(int index, GameObject item)
	{
		item.GetComponent<rewardItem>().InitItem(index);
	}

	private void InitRewardFrame()
	{
		// The first three slots start hidden, so slots that get no award below stay hidden.
		for (int i = 0; i < 3; i++)
		{
			m_rewardFrameAwardItems[i].transform.parent.gameObject.SetActive(value: false);
		}
		Awardscfg[] awardscfg = UserBattlePassData.Instance.BattlePassAllInfo.LevelAward.Awardscfg;
		// Milestones fall every 10 levels: the first multiple of 10 above the level picks config
		// j*10 − 1, otherwise the last config is used. For example, with 35 configs, level 17
		// gives index 19, level 20 gives 29 and level 33 gives 34.
		float milestoneCount = Mathf.Floor(awardscfg.Length / 10f);
		int milestoneIndex = 0;
		for (int j = 0; j <= milestoneCount; j++)
		{
			if (battlePassAllInfo.Roleinfo.Level < j * 10)
			{
				milestoneIndex = j * 10 - 1;
				break;
			}
			milestoneIndex = awardscfg.Length - 1;
		}
		Awardscfg milestone = awardscfg[milestoneIndex];
		// The milestone's level is shown while it is below MaxInfo.Maxlevel; otherwise the
		// player's own level is shown.
		if (milestone.Level < battlePassAllInfo.LevelAward.MaxInfo.Maxlevel)
		{
			m_rewardFrameLevel.text = milestone.Level + LanguageSystem.Instance.IDTable.GetUIString("BattlePass_level");
		}
		else
		{
			m_rewardFrameLevel.text = battlePassAllInfo.Roleinfo.Level + LanguageSystem.Instance.IDTable.GetUIString("BattlePass_level");
		}
		if (milestone.Vip0Awards != null && milestone.Vip0Awards.Length != 0)
		{
			JsonData baseAward = JsonMapper.ToObject(JsonMapper.ToJson(milestone.Vip0Awards[0]));
			// When RecNum is at least 1, the base award's AwardValue is multiplied by it and the
			// red marker shows; for example, 50 times 3 gives 150.
			if (battlePassAllInfo.LevelAward.MaxInfo.RecNum >= 1)
			{
				baseAward["AwardValue"] = (int)baseAward["AwardValue"] * battlePassAllInfo.LevelAward.MaxInfo.RecNum;
				m_rewardFrameRed[0].SetActive(value: true);
			}
			else
			{
				m_rewardFrameRed[0].SetActive(value: false);
			}
			m_rewardFrameAwardItems[0].transform.parent.gameObject.SetActive(value: true);
			m_rewardFrameAwardItems[0].SetData(baseAward);
		}
		if (milestone.Vip1Awards == null || milestone.Vip1Awards.Length == 0)
		{
			return;
		}
		// Advanced awards fill slots from index 1, so the arrays need Vip1Awards.Length + 1
		// entries. Their red marker shows only for a non-zero Vip, and the lock shows for Vip 0.
		for (int k = 0; k < milestone.Vip1Awards.Length; k++)
		{
			JsonData advanceAward = JsonMapper.ToObject(JsonMapper.ToJson(milestone.Vip1Awards[k]));
			if (battlePassAllInfo.LevelAward.MaxInfo.RecAdvanceNum >= 1)
			{
				advanceAward["AwardValue"] = (int)advanceAward["AwardValue"] * battlePassAllInfo.LevelAward.MaxInfo.RecAdvanceNum;
				m_rewardFrameRed[k + 1].SetActive(battlePassAllInfo.Roleinfo.Vip != 0);
			}
			else
			{
				m_rewardFrameRed[k + 1].SetActive(value: false);
			}
			m_rewardFrameLock[k + 1].SetActive(battlePassAllInfo.Roleinfo.Vip == 0);
			m_rewardFrameAwardItems[k + 1].transform.parent.gameObject.SetActive(value: true);
			m_rewardFrameAwardItems[k + 1].SetData(advanceAward);
		}
	}
}
