/*
 * Shows the battle pass task page: a level and experience header, remaining time, four task tabs
 * and their red points. InitPage must be called before the other methods, since it caches the
 * shared BattlePassAllInfo that they read. It then fills the header, time and red points and opens
 * the daily tab. Switching tabs destroys the current taskItem rows and builds new ones from the
 * matching quest array. Listeners added in Awake let task rows refresh the header and red points
 * after a reward is received.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class taskPage : MonoBehaviour 
{
	public taskItem m_taskItem;
	public GameObject m_grid;
	public UIScrollBar m_scrollBar;

	public GameObject[] m_battlePassLevelUP;
	public UILabel m_battlePassLevel;
	public UISlider m_slider;
	public UILabel m_experienceNum;
	public UILabel m_experienceUpperLimitNum;
	public UILabel m_remainTime;

	public GameObject[] m_toggleBg;
	public GameObject[] m_toggleRedPoint;

	/// <summary>
	/// Rows currently shown, kept so SwitchPage can destroy them before building new ones.
	/// </summary>
	private List<taskItem> taskList=new List<taskItem>();
	private BattlePassAllInfo battlePassAllInfo;

	/// <summary>
	/// Index 0 to 3 of the last opened tab, starting at 0; SwitchToggle reads it to hide the
	/// previous tab background.
	/// </summary>
	private int currentPage;

	public void Awake() 
	{
		BattlePassController.AddListener (eventName.updateTaskLevel,InitInfo);
		BattlePassController.AddListener (eventName.checkRedPointForTaskPage, CheckRedPointForTask);
	}

	public void InitPage()
	{
		battlePassAllInfo = UserBattlePassData.Instance.BattlePassAllInfo;
		InitInfo ();
		InitTime ();
		CheckRedPointForTask ();
		OnClickDailyTaskBtn ();
	}

	public void OnClickBuyLevelBtn()
	{
		UISystem.Instance.CreateMessageBox("GUI/BattlePass/BuyBattlePassLevelMessageBox",(layer)=>{
			layer.gameObject.GetComponent<BuyBattlePassLevelMessageBox>().InitMessageBox();
		});
	}

	public void OnClickDailyTaskBtn()
	{
		OnClickToggle (0);
	}

	public void OnClickWeeklyTaskBtn()
	{
		OnClickToggle (1);
	}

	public void OnClickCurrentChallengeBtn()
	{
		OnClickToggle (2);
	}

	public void OnClickWeeklyCheckinBtn()
	{
		OnClickToggle (3);
	}

	/// <summary>
	/// Order matters: SwitchToggle needs currentPage to still hold the previous tab before it is
	/// overwritten.
	/// </summary>
	private void OnClickToggle(int open)
	{
		SwitchToggle (open);
		SwitchPage (open);
		currentPage = open;
	}

	private void SwitchPage(int open)
	{
		m_scrollBar.scrollValue = 0;
		for(int i=0;i<taskList.Count;i++)
		{
			taskList [i].Destroy ();
		}
		taskList.Clear ();
		Daily[] tpye;
		// 0 is daily, 1 weekly, 2 seasonal, and any other value uses VipCheck.
		if(open==0)
		{
			tpye = battlePassAllInfo.Quests.Daily;
		}
		else if(open==1)
		{
			tpye = battlePassAllInfo.Quests.Weekly;
		}
		else if(open==2)
		{
			tpye = battlePassAllInfo.Quests.Seaonly;
		}
		else
		{
			tpye = battlePassAllInfo.Quests.VipCheck;
		}
		// ToList copies the array, so sorting does not reorder the shared quest data.
		List<Daily> tasks = tpye.ToList ();
		// Unrewarded tasks come before rewarded ones; within each group unfinished come first.
		tasks.Sort((x, y) => x.Rewared != y.Rewared ? x.Rewared.CompareTo(y.Rewared) : x.Finished.CompareTo(y.Finished));
		for(int i=0;i<tasks.Count;i++)
		{
			// Each row is cloned from the m_taskItem template, parented under the grid and placed
			// 80 units below the last, e.g. row 2 at y -160.
			GameObject buffer=Instantiate(m_taskItem).gameObject;
			taskItem buff = buffer.GetComponent<taskItem>();
			buff.InitItem(tasks[i]);
			buffer.transform.parent = m_grid.transform;
			buffer.transform.localPosition = new Vector3(0, -80*i , 0);
			buffer.transform.localScale = new Vector3(1, 1, 1);
			buffer.name = "task_" + i.ToString();
			taskList.Add (buff);
		}
	}

	private void SwitchToggle(int open)
	{
		m_toggleBg [currentPage].SetActive (false);
		m_toggleBg [open].SetActive (true);
	}

    private void InitInfo()
	{
		m_battlePassLevel.text = battlePassAllInfo.Roleinfo.Level.ToString ();
		m_experienceNum.text = battlePassAllInfo.Roleinfo.Exp.ToString () + "/" + battlePassAllInfo.Confinfo.LevelExp.ToString ();
		m_experienceUpperLimitNum.text = battlePassAllInfo.Roleinfo.ExpCum.ToString () + "/" + battlePassAllInfo.Confinfo.ExpLimit.ToString ();
		// The float cast avoids integer division; e.g. Exp 30 with LevelExp 120 gives 0.25.
		m_slider.sliderValue = battlePassAllInfo.Roleinfo.Exp / (float)battlePassAllInfo.Confinfo.LevelExp;
        // Vip 0 or 1 shows the first object; any other value shows the second.
        if (battlePassAllInfo.Roleinfo.Vip == 0)
		{
			m_battlePassLevelUP [0].SetActive (true);
			m_battlePassLevelUP [1].SetActive (false);
            return;
        }
		if (battlePassAllInfo.Roleinfo.Vip == 1)
		{
			m_battlePassLevelUP [0].SetActive (true);
            m_battlePassLevelUP[1].SetActive(false);
            return;
        }
        m_battlePassLevelUP[0].SetActive(false);
        m_battlePassLevelUP[1].SetActive(true);
    }

    private void InitTime()
	{
		// LeftTime is read as seconds and turned into ticks by appending seven zeros (times
		// 10,000,000); e.g. "90061" gives 1 day 1 hour 1 minute, shown in the days-hours format.
		long timeStamp = long.Parse (long.Parse (battlePassAllInfo.Confinfo.LeftTime).ToString () + "0000000");
		TimeSpan ts = new TimeSpan(timeStamp);
		if(ts.Days>0)
		{
			m_remainTime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_dh"),new string[]{ts.Days.ToString(),ts.Hours.ToString()});
		}
		else if(ts.Hours>0)
		{
			m_remainTime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_hs"),new string[]{ts.Hours.ToString(),ts.Minutes.ToString()});
		}
		else if(ts.Minutes>0)
		{
			// Under an hour the hours-and-minutes format is used, with zero hours.
			m_remainTime.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_hs"),new string[]{ts.Hours.ToString(),ts.Minutes.ToString()});
		}
		else 
		{
			// Reached when less than one minute remains, including zero or negative time.
			m_remainTime.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_moribund");
		}
	}

	private void CheckRedPointForTask()
	{       
		m_toggleRedPoint [0].SetActive (UserBattlePassData.CheckRedPointForDailyTask ());
		m_toggleRedPoint [1].SetActive (UserBattlePassData.CheckRedPointForWeeklyTask ());
		m_toggleRedPoint [2].SetActive (UserBattlePassData.CheckRedPointForSeaonlyTask());
        m_toggleRedPoint [3].SetActive (UserBattlePassData.CheckRedPointForVipCheckTask());
    }

	/// <summary>
	/// Does nothing when Vip is 2.
	/// </summary>
	public void OpenBuyBattlePass()
	{
		if(battlePassAllInfo.Roleinfo.Vip==2)
			return;
		UISystem.Instance.CreateWindow ("GUI/BattlePass/BuyBattlePass");
	}
}
