/*
 * Runs an automatic boss-fight loop for the boss set by Init. StartBattle calls CreateBattle. If
 * the countdown is still running, CreateBattle either buys the wait away or schedules itself
 * again. Otherwise it sends a Fight request, resets the countdown from the reply, and adds a
 * numbered AutoBossResult row to the grid. That row calls OnBattleResult, which schedules the next
 * CreateBattle five seconds later. PauseBattle clears m_bInBattle and cancels the pending timer,
 * and the server callbacks check that flag before they continue the loop.
 */
using UnityEngine;
using LitJson;

public class AutoBossInterface : UIWindow
{
    public UITexture m_pobjIndicator;
    public RollingDots m_pobjDots;
    public UIButton m_pobjStartAttack;
    public UIButton m_pobjPause;
    public UIButton m_pobjContinue;
    public UIGrid m_pobjBattleList;
    public UIDraggablePanel m_pobjPanel;
    public UICheckbox m_pobjAutoClearCD;
    /// <summary>
    /// Read live from the checkbox, so toggling it during a battle changes how the next cooldown
    /// check is handled.
    /// </summary>
    public bool autoClear
    {
        get { return m_pobjAutoClearCD.isChecked; }
    }
    public TimeCountdown m_pobjCountDown;

    /// <summary>
    /// Puts the window in its idle state, with only the start button showing.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = false;
        m_pobjIndicator.gameObject.SetActive(false);
        m_pobjStartAttack.gameObject.SetActive(true);
        m_pobjPause.gameObject.SetActive(false);
        m_pobjContinue.gameObject.SetActive(false);
    }

    /// <summary>
    /// Call this before StartBattle: CreateBattle reads the countdown it sets, and every result row
    /// receives the boss id.
    /// </summary>
    public void Init(string bossid, int cd)
    {
        m_strBossID = bossid;
        m_pobjCountDown.setTime(cd);
    }

    public void StartBattle()
    {
        // The flag is set before the first request so that the callbacks of that request may keep
        // the loop going.
        m_bInBattle = true;
        m_pobjIndicator.gameObject.SetActive(true);
        m_pobjStartAttack.gameObject.SetActive(false);
        m_pobjPause.gameObject.SetActive(true);
        m_pobjContinue.gameObject.SetActive(false);

        m_pobjDots.StartRoll();
        CreateBattle();
    }

    public void PauseBattle()
    {
        m_pobjIndicator.gameObject.SetActive(false);
        m_pobjStartAttack.gameObject.SetActive(false);
        m_pobjPause.gameObject.SetActive(false);
        m_pobjContinue.gameObject.SetActive(true);

        m_pobjDots.StopRoll();
        // This cancels only a scheduled CreateBattle call. A server request already sent still
        // gets its reply, which is why the BuyTime callback and OnBattleResult check m_bInBattle.
        CancelInvoke("CreateBattle");

        m_bInBattle = false;
    }
    private string m_strBossID = "";

    /// <summary>
    /// Counts successful fights in this window, and each count becomes the number and name of a
    /// result row.
    /// </summary>
    private int m_n32Index = 0;

    void CreateBattle()
    {

        // Any cooldown left blocks the fight: with autoClear a BuyTime request zeroes it and
        // retries after 1 second, and otherwise the method waits and checks again.
        if (m_pobjCountDown.NowTime > 0)
        {
            if (autoClear)
            {
                GameServer.Instance.Request("boss.php?do=BuyTime", null, (ret) =>
                {
                    if (!ret.Success)
                    {
                        PauseBattle();
                        return;
                    }
                    m_pobjCountDown.setTime(0);
                    // The Cash value in the reply is subtracted from the player's local cash.
                    UserData.Instance.Info.Cash -= int.Parse(ret.Data["Cash"].ToString());
                    if (m_bInBattle)
                    {
                        Invoke("CreateBattle", 1);
                    }
                });
            }
            else
            {
                // The wait is capped at 5 seconds. For example, NowTime 3 waits 4 seconds, and
                // NowTime 30 waits 5 seconds and then runs this check again.
                int time = Mathf.Min(m_pobjCountDown.NowTime + 1, 5);
                Invoke("CreateBattle", time);
            }
            return;
        }

        GameServer.Instance.Request("boss.php?do=Fight", null, (ret) =>
        {
            if (!ret.Success)
            {
                PauseBattle();
                return;
            }

            // The cooldown before the next fight comes from the server's CanFightTime.
            m_pobjCountDown.setTime(int.Parse(ret.Data["CanFightTime"].ToString()));

            m_n32Index++;

            ResourceSystem.LoadAsync("GUI/BossWar/AutoBossResult", (prefab) =>
            {
                // 加载不成功
                if (prefab == null)
                {
                    return;
                }

                var go = Instantiate(prefab) as GameObject;
                go.transform.parent = m_pobjBattleList.transform;
                // The "0000" format turns index 7 into "0007", so the grid's name order matches
                // fight order.
                go.name = m_n32Index.ToString("0000");
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                m_pobjBattleList.Reposition();
				// From the fourth row onward the panel is reset to its start position.
				if (m_pobjBattleList.transform.childCount >= 4)
                {
					m_pobjPanel.ResetPosition();
                }

                go.GetComponent<AutoBossResult>().Init(m_n32Index, m_strBossID, OnBattleResult);
            });
        });
    }

    /// <summary>
    /// The next fight is scheduled only after a row reports its result, so each fight's result
    /// handling comes before the next request.
    /// </summary>
    void OnBattleResult(JsonData result)
    {
        if (!m_bInBattle)
        {
            return;
        }

        Invoke("CreateBattle", 5);
    }

    bool m_bInBattle = false;

    void Backward()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    void OnClickStart()
    {
        StartBattle();
    }

    void OnClickPause()
    {
        PauseBattle();
    }

}
