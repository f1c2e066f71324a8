/*
 * Shows the current stage of the newbie task chain. Opening, refreshing and init all request
 * UserTaskByStage, and OnNewbieTask rebuilds the task list, the progress bar, the stage reward
 * preview and the remaining time from the reply. Progress counts tasks whose status is 2 against
 * the total, and the stage reward can be claimed only when every task counts. A successful claim
 * shows the award box and switches to the unlock view, whose start button requests the next stage
 * and then reloads everything through init. The parsed stage id, task id, conditions and awards
 * are kept in fields between these calls.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 新手任务
/// </summary>
public class NewbieTask : UIWindow
{
    public UILabel m_labStage;
    public UILabel OverTimetxt_cn;
    public UILabel OverTimetxt_en;
    public UILabel TimeTipLabel_en;
    public GameObject timeObj_cn, timeObj_en;
    public Transform unLockLeftTransfom, unLockRightTransfom;//解锁条件订单的左右两个坐标
    public Transform time_bg;//时间的镰刀部分
    public UILabel mLabProcessNow;
    public UILabel mLabProcessMax;
    public SimpleProcessBar mProcessBar;
    public GameObject m_pobjNewbieTaskAwardsItem;
    public GameObject m_pobjNewbieTaskUnlockItem;
    public UIGrid m_gridItem;
    public UIGrid m_unlockItem;
    public UIDraggablePanel m_drgpanelItems;
    public GameObject[] mBtnbgs;

    public Transform mRewardParent;
    public GameObject m_pobjUnlock, m_pobjCompleted;
    public UIButton m_btnStartStage;
    public UIButton m_btnGoToMap;
    private JsonData listDate;
    private JsonData unlockDate;
    private CommonReward reward;
    private JsonData stageAwardDate;

    int processNow;
    int processMax;
    int registerDays;
    int maxMap;
    string stageId;
    string TaskId;
    string allStageAwards;
    private List<NewbieRewardInfo> NewbieRewardList = new List<NewbieRewardInfo>();

    int stageReceived = 0;    //1 已领取，0 未领取 2 本阶段已通过，解开所有的阶段奖励
    private int rewardNum;  //充满进度条后，领取的任务个数

    public bool isUnlocked;//是否解锁新阶段
    public int[] unlockId = new int[2];
    public int unlockNum = 0;//0则未解锁
    private bool languageOffsetApplied = false;
    protected override void OnLoad(UISystem.Navigation op)
    {
        GameServer.Instance.Request("noviceTasks.php?do=UserTaskByStage", null, OnNewbieTask);
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
        GameServer.Instance.Request("noviceTasks.php?do=UserTaskByStage", null, OnNewbieTask);
    }

    public void init()
    {
        GameServer.Instance.Request("noviceTasks.php?do=UserTaskByStage", null, OnNewbieTask);
    }

    void OnNewbieTask(GameServer.Response ret)
    {
        // A failed request closes the window through the UI system's back navigation.
        if (!ret.Success)
        {
            OnClickClose();
            return;
        }

        allStageAwards = ret.Data["allStageAwards"].ToString();
        // TaskId falls back to the string 0 when the reply lacks it; it is posted back when
        // claiming the stage reward.
        TaskId = ret.Data.Contains("TaskId") ? ret.Data["TaskId"].ToString() : "0";
        stageId = ret.Data["stageId"].ToString();

        m_labStage.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("NewbieTask_Stage"), stageId);
        registerDays = int.Parse(ret.Data["RegisterDays"].ToString());
        maxMap = int.Parse(ret.Data["MaxMap"].ToString());
        unlockDate = ret.Data["stageConditions"];

        //开始日期
        int UserTaskTime = int.Parse(ret.Data["UserTaskTime"].ToString());

        // The epoch is converted to local time before UserTaskTime seconds are added, and the span
        // runs from now to that moment. Two and a half days left gives Days 2 and Hours 12, and a
        // moment already past gives negative parts.
        System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        System.DateTime playTime = startTime.AddSeconds(UserTaskTime);
        System.DateTime nowTime = System.DateTime.Now;

        System.TimeSpan timeSpan = playTime - nowTime;

        // The third button background is hidden on each reply and shown again only by
        // UnlockCondition.
        mBtnbgs[2].SetActive(false);
        // OnNewbieTaskStagebonus标配
        stageAwardDate = ret.Data["stageAwards"];
        // The reward widget is created once under mRewardParent and reused on later replies; the
        // preview shows only the first entry of stageAwards.
        if (reward == null)
        {
            GameObject obj = CommonReward.CreatReward(mRewardParent);
            obj.transform.localPosition = Vector3.zero;
            reward = obj.GetComponent<CommonReward>();
        }
        reward.Init(stageAwardDate[0], true);

        // NewbieTaskTable标配
        Transform grid = m_gridItem.transform;
        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame. Without detaching, childCount would not drop, this loop would not end, and
        // Reposition would also lay out the old rows.
        while (grid.transform.childCount > 0)
        {
            Transform tmp = grid.transform.GetChild(0);
            tmp.parent = null;
            GameObject.Destroy(tmp.gameObject);
        }

        if (NewbieRewardList != null)
        {
            NewbieRewardList.Clear();
            rewardNum = 0;
        }
        // processMax is the number of tasks, while rewardNum counts only those with TaskStatus 2.
        processMax = ret.Data["stageTask"].Count;
        for (int i = 0; i < ret.Data["stageTask"].Count; i++)
        {
            NewbieRewardInfo info = new NewbieRewardInfo();
            info.RewardData = ret.Data["stageTask"][i];
            info.ProcessMax = info.RewardData["TaskNum"].ToString();
            info.ProcessNow = info.RewardData["CurrentNum"].ToString();
            info.isReceives = info.RewardData["TaskStatus"].ToString();
            NewbieRewardList.Add(info);
            if (info.isReceives == "2")
            {
                rewardNum++;
            }
        }


        // Sorting happens before the rows are created, so row names are sorted positions rather
        // than reply order.
        NewbieRewardList.Sort(Compare);

        for (int i = 0; i < NewbieRewardList.Count; i++)
        {
            GameObject obj = GameObject.Instantiate(m_pobjNewbieTaskAwardsItem);
            obj.transform.parent = m_gridItem.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.name = i.ToString();
            obj.GetComponent<NewbieTaskRewardsItem>().init(NewbieRewardList[i].RewardData);
        }
        m_gridItem.Reposition();
        // With five tasks of which three have status 2, the labels read 3 and 5 and the bar is set
        // to 0.6.
        processNow=rewardNum;

        // The flag is updated per entry in reply order, so the last matching entry wins: for stage
        // 3, received 1 then 3 yields 1, while 3 then 1 yields 2.
        for (int i = 0; i < ret.Data["Received"]["stageReceived"].Count; i++)
        {
            string temp = ret.Data["Received"]["stageReceived"][i].ToString();

            if (temp == stageId)
            {
                Debug.LogWarning("已领取");
                stageReceived = 1;
            }
            else if (int.Parse(temp) < int.Parse(stageId))
            {
                stageReceived = 2;
            }
        }

        // Button background 0 stays up until every task has status 2; then background 1 replaces
        // it.
        if (processNow < processMax)
        {
            mBtnbgs[0].gameObject.SetActive(true);
            mBtnbgs[1].gameObject.SetActive(false);
        }
        else
        {
            mBtnbgs[0].gameObject.SetActive(false);
            mBtnbgs[1].gameObject.SetActive(true);
        }
        #region  宝箱进度条
        mLabProcessNow.text = processNow.ToString();
        mLabProcessMax.text = processMax.ToString();
        float ratio = processNow / (float)processMax;
        mProcessBar.SetProcess(ratio);
        #endregion

        // When this stage's reward is already received, the unlock view is shown straight away
        // instead of waiting for a claim.
        if (stageReceived == 1)
        {
            UnlockCondition();//显示新阶段的解锁条件
        }
		initLanguageDiffence();
		// The span was computed when the reply arrived and is passed into the next tick through
		// GameClient.NextTick, so the shown countdown reflects that moment.
		GameClient.Instance.NextTick(()=>{
			InitRemainDay(timeSpan);
		});
    }
	//根据语言不同做特殊的浮动的变化
	void initLanguageDiffence()
	{
		// English text is wider, so the two unlock anchors move 30 units toward each other and the
		// time background 10 units right; the shift is applied only once per window instance.
		if (LanguageSystem.Instance.lang =="en" && !languageOffsetApplied)
		{
			languageOffsetApplied = true;
			Vector3 vPos =unLockLeftTransfom.localPosition;
			vPos.x += 30f;
			unLockLeftTransfom.localPosition = vPos;

			vPos = unLockRightTransfom.localPosition;
			vPos.x -= 30f;
			unLockRightTransfom.localPosition = vPos;

			time_bg.localPosition =new Vector3(time_bg.localPosition.x +10,time_bg.localPosition.y,time_bg.localPosition.z);
		}
	}

    private void InitRemainDay(System.TimeSpan timeSpan)
    {
		//判断语言种类显示不同的字段和修改语言的字体项目
		if(LanguageSystem.Instance.lang =="en")
		{
			timeObj_cn.gameObject.SetActive(false);
			timeObj_en.gameObject.SetActive(true);
		}
		else
		{
			timeObj_cn.gameObject.SetActive(true);
			timeObj_en.gameObject.SetActive(false);
		}

        // Only the largest non-zero unit is shown: 1 day 5 hours shows 1 day, 0 days 5 hours shows
        // 5 hours, and 20 minutes shows 20 minutes. Under a minute, or a negative span, falls to
        // the arcade_10007 text.
        if (timeSpan.Days >= 1)
        {
			if(LanguageSystem.Instance.lang =="en")
			{
				OverTimetxt_en.text = timeSpan.Days.ToString ();
				TimeTipLabel_en.text =LanguageSystem.Instance.IDTable.GetUIString("DayLeft");
			}
			else
			{
            	OverTimetxt_cn.text = timeSpan.Days.ToString() + LanguageSystem.Instance.IDTable.GetUIString("day");
			}
        }
        else if (timeSpan.Hours >= 1)
        {
			if(LanguageSystem.Instance.lang =="en")
			{
				
				OverTimetxt_en.text = timeSpan.Hours.ToString ();
				TimeTipLabel_en.text =LanguageSystem.Instance.IDTable.GetUIString("HourLeft");
			}
			else
			{
				OverTimetxt_cn.text = timeSpan.Hours.ToString() + LanguageSystem.Instance.IDTable.GetUIString("hour");
			}
			
        }
        else if (timeSpan.Minutes > 0)
        {
			if(LanguageSystem.Instance.lang =="en")
			{
				OverTimetxt_en.text = timeSpan.Minutes.ToString ();
				TimeTipLabel_en.text =LanguageSystem.Instance.IDTable.GetUIString("MinutesLeft");
			}
			else
			{
            	OverTimetxt_cn.text = timeSpan.Minutes.ToString() + LanguageSystem.Instance.IDTable.GetUIString("minutes");
			}
        }
        else
        {
			if(LanguageSystem.Instance.lang =="en")
			{
				OverTimetxt_en.text = LanguageSystem.Instance.IDTable.GetUIString("arcade_10007");
				// In English this case hides the unit label, and the number label holds the whole
				// text.
				TimeTipLabel_en.gameObject.SetActive(false);
			}
			else
			{
            	OverTimetxt_cn.text = LanguageSystem.Instance.IDTable.GetUIString("arcade_10007");
			}
        }
    }

    public void OnClickRreceive()
    {
        // The claim is sent only when all tasks count as done; Type 1 with the stage and task ids
        // is posted to UserTaskReceive.
        if (processNow < processMax)
        {
            return;
        }
        //取出阶段奖励
       
        WWWForm form = new WWWForm();
        form.AddField("Type", "1");
        form.AddField("StageId", stageId);
        form.AddField("TaskId", TaskId);
        GameServer.Instance.Request("noviceTasks.php?do=UserTaskReceive", form, OnTaskReceive);
    }
    private void OnTaskReceive(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // On success the award box receives the whole stageAwards array, unlike the preview,
            // which uses its first entry; a failed claim changes nothing.
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", box =>{
				box.GetComponent<SeasonReceiveAward>().Init(stageAwardDate);  
            });
            
            UnlockCondition();

        }

    }
    public void UnlockCondition()//解锁条件
    {
        mBtnbgs[2].SetActive(true);
        mBtnbgs[1].SetActive(false);

        // stageId and allStageAwards are compared as strings. When they are equal, only the
        // completed marker is shown and the unlock rows are left untouched.
        if (stageId == allStageAwards)
        {
            m_pobjCompleted.SetActive(true);

        }
        else
        {
            Transform grid = m_unlockItem.transform;
            while (grid.transform.childCount > 0)
            {
                Transform tmp = grid.transform.GetChild(0);
                tmp.parent = null;
                GameObject.Destroy(tmp.gameObject);
            }

            m_pobjUnlock.SetActive(true);
            
            for (int i = 0; i < unlockDate.Count; i++)
            {
                GameObject obj = GameObject.Instantiate(m_pobjNewbieTaskUnlockItem);
                obj.transform.parent = m_unlockItem.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0, 0, 0);
                obj.name = i.ToString();

                // Each condition row gets the register days, the highest map, its index and the
                // row count from the last reply.
                obj.GetComponent<NewbieTaskUnlockItem>().init(unlockDate[i], registerDays, maxMap, i, unlockDate.Count);

            }
            m_unlockItem.Reposition();
            // isUnlocked is read as it stands here; nothing in this class assigns it, so it keeps
            // whatever value other code last gave it.
            if (isUnlocked)//已解锁则开始下一阶段
            {
                m_btnStartStage.gameObject.SetActive(true);
                m_btnGoToMap.gameObject.SetActive(false);
            }
            else
            {
                m_btnStartStage.gameObject.SetActive(false);
                m_btnGoToMap.gameObject.SetActive(true);
            }
        }
    }

    public void OnClickStartStage()
    {
        // Starting a stage posts the current stage id; on success OnUserNewTask calls init, which
        // requests and rebuilds the whole window.
        if (isUnlocked)
        {
            m_pobjUnlock.SetActive(false);
            WWWForm form = new WWWForm();
            form.AddField("StageId", stageId);
            GameServer.Instance.Request("noviceTasks.php?do=UserNewTask", form, OnUserNewTask);
        }
    }

    void OnUserNewTask(GameServer.Response ret)
    {
        if (ret.Success)
        {
            init();
        }
    }

    public void OnClickGoToMap()
    {
	UISystem.Instance.CreateWindow("GUI/OutCity/OutCityUI");
	}

    public void OnClickClose()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    public int Compare(NewbieRewardInfo info1, NewbieRewardInfo info2)
    {
        int compareValue = 0;

        compareValue = CompareReceive(info1, info2);
        if (compareValue != 0) return compareValue;

        compareValue = CompareProcess(info1, info2);
        return compareValue;
    }

    /// <summary>
    /// Status 1 sorts first, then 0, then everything else, so statuses 2, 0, 1 end up as 1, 0, 2.
    /// Equal groups fall through to the progress comparison.
    /// </summary>
    private int CompareReceive(NewbieRewardInfo info1, NewbieRewardInfo info2)
    {
        //可以领取的往前面排
        if (info1.isReceives == "1" && info2.isReceives != "1") return -1;
        if (info1.isReceives != "1" && info2.isReceives == "1") return 1;
        //未领取的往前排
        if (info1.isReceives == "0" && info2.isReceives != "0") return -1;
        if (info1.isReceives != "0" && info2.isReceives == "0") return 1;
        return 0;
    }

    private int CompareProcess(NewbieRewardInfo info1, NewbieRewardInfo info2)
    {
        int compareValue = 0;

        // Progress is CurrentNum over TaskNum, higher first: 3 of 4 (0.75) sorts before 1 of 2
        // (0.5), and equal ratios return 0.
        float f1 = float.Parse(info1.ProcessNow) / float.Parse(info1.ProcessMax);
        float f2 = float.Parse(info2.ProcessNow) / float.Parse(info2.ProcessMax);

        //进度高的在前面
        if (f1 > f2) compareValue = -1;
        else if (f1 < f2) compareValue = 1;

        return compareValue;
    }
}
