/*
 * Shows a popup panel of activity entrance buttons and keeps a main entrance button in step with
 * how many of those buttons are visible. Other code switches each activity button on or off
 * through the per-activity setters. Some setters also fill a countdown or day label from a
 * remaining time in seconds. updateLayout then counts the active buttons, sets the glow object,
 * rebinds the entrance button's click handler and picks a one- or two-column grid. Open and Close
 * animate the mask alpha and content scale over 0.2 seconds, and GetNextActivityID walks the
 * active buttons in a ring and maps the index to BtnIDs.
 */
using UnityEngine;

/// <summary>
/// 活动入口界面,
/// 根据各个活动的开放情况和玩家返回的信息显示活动入口
/// 玩家没有达到指定等级时活动不开放
/// 活动时间结束时活动不开放
/// 注意activityBtns中按钮的顺序，index从activityBtns[0000.json]开始往后排，必需和客户端系统返回的活动顺序相同
/// </summary>
public class ActivitiesEntrance : MonoBehaviour
{
    /// <summary>
    /// Grid x position used when fewer than four buttons are active, which gives one button per
    /// line; m_nGridPosX_twoRow is used for four or more.
    /// </summary>
    public int m_nGridPosX_oneRow = 229;//一行时的x位置
    public int m_nGridPosX_twoRow = 39;

	public UISprite spr_mask;
	public Transform trans_content;
	// 按钮的顺序，基本按照 btnDataID （001活动信息表中btnDataID 的排序，需要以此为基础进行排序）
	//具体看 I001RowItem 的 btnDataID 属性
	public GameObject[] activityBtns;

	/// <summary>
	/// Parallel to activityBtns by index: GetNextActivityID returns BtnIDs[i] for button i. It
	/// returns null for any button index at or past these 19 entries.
	/// </summary>
	[HideInInspector]
	//活动按钮数组
	private string[] BtnIDs = 
	{
		"HD_daozeiruqin",
		"HD_moshenruqin_BIG",
		"ui_activity_collectCards",
		"activity_peakOfTheWar",
		"ui_activity_peakArena",
		"ui_activity_develTrials",
		"ui_activity_competeKing",
		"ui_activity_forceBattle",
		"HD_ShouRenShangdian",
		"ui_activity_burningCrusade",
		"kuafuzhan",
		"HD_shenmizhita",
        "ui_activity_StarExpedition",
		"ui_activity_SecreLand",
		"ui_activity_newdevelTrials",
		"ui_activity_InfinitePalace",
		"ui_activity_CardAwakening",
        "ui_activity_Exchange",
        "ui_activity_EvilWave",
	};

	/// <summary>
	/// 入口按钮有活动时发光
	/// </summary>
	public GameObject obj_haveActivity;
	public UIButton btn_entrance;
	/// <summary>
	/// Target and method name copied from the entrance button's UIButtonMessage in Start, so
	/// updateEntranceBtn can pass them back when activities reappear after the no-activity handler
	/// was set.
	/// </summary>
	private GameObject btn_entranceTarget;
	private string btn_entranceMsg;
	// 活动入口按钮的状态（是否可用）
	private bool m_bBtnEnabled = true;
	// 标记入口界面已经被打开过，当下次活动信息返回时
	private bool m_bEntered = false;

	public UIGrid m_btnGrid;

	private bool closing;

	private bool test = false;

	/// <summary>
	/// Set in Awake, so it holds the most recently awakened panel.
	/// </summary>
	public static ActivitiesEntrance Instace;


	void Start()
	{
		// Caches the button's handler before any updateEntranceBtn call can swap it out.
		btn_entranceTarget = btn_entrance.GetComponent<UIButtonMessage>().target;
		btn_entranceMsg = btn_entrance.GetComponent<UIButtonMessage>().functionName;
	}
    /// <summary>
    /// Static copy of whether the last updateLayout found at least one visible button, readable
    /// without a reference to the panel.
    /// </summary>
    public static bool HaveAnyActivity; 
    private void Awake()
    {
	    Instace = this;
    }

	void Update () {
	}

	/// <summary>
	/// 展开界面
	/// </summary>
	public void Open()
	{
		// The mask and content start transparent and at zero size, so the two 0.2 second tweens
		// animate the panel in from nothing on every Open.
		spr_mask.alpha = 0f;
		trans_content.localScale = Vector3.zero;
		gameObject.SetActive(true);
		TweenAlpha.Begin(spr_mask.gameObject, .2f, 1f);
		TweenScale.Begin(trans_content.gameObject, .2f, Vector3.one);
		m_btnGrid.Reposition();
		m_btnGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		// Once set, the glow stays off: updateEntranceBtn only shows it while m_bEntered is false.
		m_bEntered = true;
		obj_haveActivity.SetActive(false);
	}

	/// <summary>
	/// 关闭界面
	/// </summary>
	public void Close()
	{
		// Ignores repeated calls while the fade-out runs and calls on a hidden panel. The flag is
		// cleared and the object deactivated only when the alpha tween finishes.
		if (closing || !gameObject.activeSelf)
		{
			return;
		}
		closing = true;
		TweenScale.Begin(trans_content.gameObject, .2f, Vector3.zero);
		TweenAlpha.Begin(spr_mask.gameObject, .2f, 0f).onFinished = delegate(UITweener t)
		{ 
			closing = false;
			gameObject.SetActive(false);
		};
	}
    public int Activity;
	/// <summary>
	/// 根据服务器返回的活动状态进行相应的活动按钮显示或隐藏
	/// </summary>
	public void updateLayout()
	{
        // Counts buttons the setters have already switched on, so the setters must run before
        // this.
        int openActivityCount = getActiveEntraceNum();
	    Activity = openActivityCount;
           //更新活动入口是否开启
        this.updateEntranceBtn(openActivityCount > 0);

	    HaveAnyActivity = openActivityCount > 0;
        MainInterface.Instace.ActivityOpen(Activity);
        // With nothing open, the panel is hidden at once, with no tween.
        if (openActivityCount <= 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // Example: 3 active buttons give one per line at x 229; 4 give two per line at x 39.
            bool bLine = openActivityCount < 4;
            //根据活动行数进行相应的缩进处理
            m_btnGrid.maxPerLine = bLine ? 1 :  2 ;
            var pos =m_btnGrid.transform.localPosition;
            pos.x = bLine ? m_nGridPosX_oneRow : m_nGridPosX_twoRow;
            m_btnGrid.transform.localPosition = pos;
        }
	}

	/// <summary>
	/// 获取当前开放了的活动按钮数量
	/// </summary>
	/// <returns>The active entrace number.</returns>
	public int getActiveEntraceNum()
	{
		// Walks from the last index down to 0. activeSelf reads each button's own flag, so a
		// button switched on under a hidden parent still counts.
		int count = 0;
		int i = activityBtns.Length;
		while(--i > -1)
		{
			if (activityBtns[i].activeSelf)
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// 更新活动入口按钮的图片和注册的消息函数
	/// </summary>
	/// <param name="bl"></param>
	private void updateEntranceBtn(bool bl)
	{
		// The glow shows only when there is an activity and Open has not run yet. The comparison
		// avoids calling SetActive when nothing changes.
		if (obj_haveActivity.activeSelf != (bl && !m_bEntered))
		{
			obj_haveActivity.SetActive(bl && !m_bEntered);
		}
		// 防止入口界面按钮属性设置过程中出现多次刷新，通过m_bBtnEnabled判断是否需要重新设置
		if (m_bBtnEnabled == bl)
		{
			return;
		}
		
		// Sets m_bBtnEnabled to bl and branches on it in one step. The early return above means
		// this runs only when the state flips.
		if (m_bBtnEnabled = bl)	//in c#, single "=" represents assignment whereas double "==" represents equality
		{
			// Hands the cached target and function back to Common.availableBtn.
			Common.availableBtn(btn_entrance.gameObject, btn_entranceTarget, btn_entranceMsg);
		}
		else
		{
			// The cached target and message go by ref, so this call may change them before a later
			// availableBtn reads them.
			Common.setLevelfunctionName(btn_entrance.gameObject, "OnShowNoActivityMsg", null, ref btn_entranceTarget, ref btn_entranceMsg);

		}
	}

	public void setBtnThieve(bool v)		// v = check whether has ativity which thief in or not
	{
		// Each setter drives one fixed slot of activityBtns. Here test | v ORs in the test flag,
		// which has the same effect as the if (test) blocks in the other setters.
		activityBtns[0].SetActive(test | v);
	}

	public void setBtnDevil(bool v)
	{
		activityBtns[1].SetActive(test | v);
	}

	public void setBtnCollectCards(bool v)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[2].SetActive(v);
	}

	/// <summary>
	/// 设置战争的巅峰按钮显示状态
	/// </summary>
	/// <param name="v"></param>
	public void setBtnPeakOfTheWar(bool v)
	{
		if (test)
		{
			v = true;
		}

		activityBtns[3].SetActive(false);
	}

	public void setBtnPeakArena(bool v)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[4].SetActive(v);
	}

	public void setBtnDevilTrials(bool v)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[5].SetActive(v);
	}

    public void setBtnNewDevilTrials(bool v)    //新恶魔试炼
    {
        if (test)
        {
            v = true;
        }
        activityBtns[14].SetActive(test | v);
    }

    public void setBtnInfinitePalace(bool v)    //无限宫殿
    {
        if (test)
        {
            v = true;
        }
        activityBtns[15].SetActive(test | v);
    }

    public void setBtnCardAwakening(bool v)    //卡牌觉醒
    {
        if (test)
        {
            v = true;
        }
        activityBtns[16].SetActive(test | v);
    }
    /// <summary>
    /// This setter and setBtnEvilWave take v as given, with no test override.
    /// </summary>
    public void setBtnExchangeStore(bool v)    //兑换商店
    {
        activityBtns[17].SetActive(v);
    }

    public void setBtnEvilWave(bool v)    //复活者的召换
    {
        activityBtns[18].SetActive(v);
    }

	/// <summary>
	/// 设置晶集之王活动按钮显示状态
	/// </summary>
	/// <param name="v"></param>
	public void setBtnJingjizhiwang(bool v, int time)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[6].SetActive(v);
		Transform uiTime = activityBtns[6].transform.Find("Panel").Find("time");

		// Integer division splits the seconds. Example: time 90000 gives days = 90000 / 3600 / 24
		// = 1, so the day label is used. Time 86399 gives days 0, so the countdown runs instead.
		int hours = Mathf.FloorToInt((time / 3600)%24);
		int days = Mathf.FloorToInt(time / 3600 / 24);
		int seconds = time % 60;
		int minutes = Mathf.FloorToInt(time / 60) % 60;
		UILabel l = uiTime.GetComponent<UILabel>();
		StringIDLabel sl = uiTime.GetComponent<StringIDLabel>();
		TimeCountdown timeCountdown = activityBtns[6].transform.Find("Panel").GetComponent<TimeCountdown>();
		// Under one full day, the TimeCountdown gets the raw seconds and a format made of the
		// localized countDown prefix plus HH:mm:ss. Otherwise the StringIDLabel shows firewar_time
		// with the day count.
		if (days <= 0)
		{
			l.color = new Color(255f, 255f, 0f);
			timeCountdown.setTime(time, LanguageSystem.Instance.IDTable.GetUIString("countDown") + "HH:mm:ss");
		}
		else
		{
			l.color = new Color(255f, 255f, 255f);
			sl.stringID = "firewar_time";
			sl.Format(new string[]{days.ToString()});
		}
	}
	
	/// <summary>
	/// 设置蛮荒争霸按钮显示格式
	/// </summary>
	/// <param name="v"></param>
	public void setBtnManHuangZhengBa(bool v)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[7].SetActive(v);
	}

	/// <summary>
	/// 设置兽人商店按钮显示格式
	/// </summary>
	/// <param name="v"></param>
	public void setBtnShouRenShangDian(bool v)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[8].SetActive(v);
	}

	/// <summary>
	/// 设置燃烧远征按钮显示格式
	/// </summary>
	/// <param name="v"></param>
	public void setBtnRanShaoZhengcheng(bool v, int time)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[9].SetActive(v);
		Transform uiTime = activityBtns[9].transform.Find("Panel").Find("time");

		int hours = Mathf.FloorToInt((time / 3600)%24);
		int days = Mathf.FloorToInt(time / 3600 / 24);
		int seconds = time % 60;
		int minutes = Mathf.FloorToInt(time / 60) % 60;
		UILabel l = uiTime.GetComponent<UILabel>();
		StringIDLabel sl = uiTime.GetComponent<StringIDLabel>();
		TimeCountdown timeCountdown = activityBtns[9].transform.Find("Panel").GetComponent<TimeCountdown>();
		if (days <= 0)
		{
			l.color = new Color(255f, 255f, 0f);
			timeCountdown.setTime(time, LanguageSystem.Instance.IDTable.GetUIString("countDown") + "HH:mm:ss");
		}
		else
		{
			l.color = new Color(255f, 255f, 255f);
			sl.stringID = "firewar_time";
			sl.Format(new string[]{days.ToString()});
		}
	}

	/// <summary>
	/// 设置跨服战按钮显示格式
	/// </summary>
	/// <param name="v"></param>
	public void setBtnKuaFuZhan(bool v, int time)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[10].SetActive(v);
		Transform uiTime = activityBtns[10].transform.Find("Panel").Find("time");

		int hours = Mathf.FloorToInt((time / 3600)%24);
		int days = Mathf.FloorToInt(time / 3600 / 24);
		int seconds = time % 60;
		int minutes = Mathf.FloorToInt(time / 60) % 60;
		UILabel l = uiTime.GetComponent<UILabel>();
		StringIDLabel sl = uiTime.GetComponent<StringIDLabel>();
		TimeCountdown timeCountdown = activityBtns[10].transform.Find("Panel").GetComponent<TimeCountdown>();
		if (days <= 0)
		{
			l.color = new Color(255f, 255f, 0f);
			timeCountdown.setTime(time, LanguageSystem.Instance.IDTable.GetUIString("countDown") + "HH:mm:ss");
		}
		else
		{
			l.color = new Color(255f, 255f, 255f);
			sl.stringID = "firewar_time";
			sl.Format(new string[]{days.ToString()});
		}
	}

	/// <summary>
	/// 设置神秘之塔按钮显示格式
	/// </summary>
	/// <param name="v"></param>
	public void setBtnMysteryMaze(bool v)
	{
		if (test)
		{
			v = true;
		}
		activityBtns[11].SetActive(v);
	}

    /// <summary>
    /// 星际远征
    /// </summary>
    /// <param name="v"></param>
    public void setBtnStarExpedition(bool v, int time)
    {
        activityBtns[12].SetActive(v);
        Transform uiTime = activityBtns[12].transform.Find("Panel").Find("time");
        int hours = Mathf.FloorToInt((time / 3600) % 24);
        int days = Mathf.FloorToInt(time / 3600 / 24);
        int seconds = time % 60;
        int minutes = Mathf.FloorToInt(time / 60) % 60;
        UILabel l = uiTime.GetComponent<UILabel>();
        StringIDLabel sl = uiTime.GetComponent<StringIDLabel>();
        TimeCountdown timeCountdown = activityBtns[12].transform.Find("Panel").GetComponent<TimeCountdown>();
        if (days <= 0)
        {
            l.color = new Color(255f, 255f, 0f);
            timeCountdown.setTime(time, LanguageSystem.Instance.IDTable.GetUIString("countDown") + "HH:mm:ss");
        }
        else
        {
            l.color = new Color(255f, 255f, 255f);
            sl.stringID = "firewar_time";
            sl.Format(new string[] { days.ToString() });
        }
    }

	/// <summary>
	/// 赛季远征
	/// </summary>
	/// <param name="v"></param>
	public void setBtnSeasonExpedition(bool v, int time){
        activityBtns[20].SetActive(v);
		Transform uiTime = activityBtns[20].transform.Find("Panel").Find("time");
		int hours = Mathf.FloorToInt((time / 3600) % 24);
		int days = Mathf.FloorToInt(time / 3600 / 24);
		int seconds = time % 60;
		int minutes = Mathf.FloorToInt(time / 60) % 60;
		UILabel l = uiTime.GetComponent<UILabel>();
		StringIDLabel sl = uiTime.GetComponent<StringIDLabel>();
		TimeCountdown timeCountdown = activityBtns[20].transform.Find("Panel").GetComponent<TimeCountdown>();
		if (days <= 0)
		{
			l.color = new Color(255f, 255f, 0f);
			timeCountdown.setTime(time, LanguageSystem.Instance.IDTable.GetUIString("countDown") + "HH:mm:ss");
		}
		else
		{
			l.color = new Color(255f, 255f, 255f);
			sl.stringID = "firewar_time";
			sl.Format(new string[] { days.ToString() });
		}
	}

	/// <summary>
	/// 赛季排行
	/// </summary>
	/// <param name="v"></param>
	public void setBtnSeasonRank(bool v, int time){
		activityBtns[21].SetActive(v);
		Transform uiTime = activityBtns[21].transform.Find("Panel").Find("time");
		int hours = Mathf.FloorToInt((time / 3600)%24);
		int days = Mathf.FloorToInt(time / 3600 / 24);
		int seconds = time % 60;
		int minutes = Mathf.FloorToInt(time / 60) % 60;
		UILabel l = uiTime.GetComponent<UILabel>();
		StringIDLabel sl = uiTime.GetComponent<StringIDLabel>();
		TimeCountdown timeCountdown = activityBtns[21].transform.Find("Panel").GetComponent<TimeCountdown>();
		if (days <= 0)
		{
			l.color = new Color(255f, 255f, 0f);
			timeCountdown.setTime(time, LanguageSystem.Instance.IDTable.GetUIString("countDown") + "HH:mm:ss");
		}
		else
		{
			l.color = new Color(255f, 255f, 255f);
			sl.stringID = "firewar_time";
			sl.Format(new string[]{days.ToString()});
		}
	}

	/// <summary>
	/// 设置秘境按钮的状态
	/// </summary>
	/// <param name="v"></param>
	public void setBtnSecretLand(bool v)
	{
		activityBtns[13].SetActive(test | v);
	}

	/// <summary>
	/// Buttons 22 to 24, set here and in the next two setters, also have no BtnIDs entry.
	/// </summary>
	public void setBtnSignIn(bool v)
	{
		activityBtns[22].SetActive(v);
	}

	public void setBtnTimeActivities(bool v)
	{
		activityBtns[23].SetActive(v);
	}

	public void setBtnCapsuleToy(bool v)
	{
		activityBtns[24].SetActive(v);
	}

    /// <summary>
    /// Moves index, which the caller keeps between calls, to the next active button after it and
    /// returns that button's BtnIDs entry. Passing -1 starts at button 0. The loop checks up to
    /// count + 1 positions, wrapping with modulo. Example: with 5 buttons, index 2 and only button
    /// 2 active, it checks 3, 4, 0, 1, then 2 and returns. With no active button, it returns null
    /// and index still moves forward.
    /// </summary>
    public string GetNextActivityID(ref int index)
    {
        int realActivityCount = activityBtns.Length;

        if(realActivityCount < 1) return null;

        for (int i = -1; i < realActivityCount; ++i)
        {
            if(activityBtns[index = (index + 1) % realActivityCount].activeSelf)
            {
                if (BtnIDs.Length <= index)
                    return null;

                return BtnIDs[index];
            }
        }

        return null;
    }
}
