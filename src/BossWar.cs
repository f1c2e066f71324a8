/*
 * Shows the boss battle screen. On load or refresh it requests the boss state from the server,
 * then fills the portrait, health bar, countdowns, weakness cards, breach stats and currency
 * labels from the reply. Pressing fight sends a fight request; if the server accepts it, the
 * window polls the status every m_fWaitTime seconds, up to six times, until the server says the
 * battle can start. It then opens the battle scene and applies the result to the user's coins and
 * experience. m_bInWaiting and m_n32LoopNum are shared by the polling path and OnFightEnd, so the
 * battle scene opens at most once per accepted fight.
 */
using UnityEngine;
using System;

public class BossWar : UIWindow
{
    public UITexture m_texBoss;
    public UILabel m_labelBossName;
    public GameObject m_spriteOver1;
    public GameObject m_spriteOver2;
    public GameObject m_spriteOver3;
    public Transform m_haemalTrans;
    /// <summary>
    /// Full-health x scale of the health bar, read in OnLoad before any setHp call; setHp scales
    /// the bar against this value.
    /// </summary>
    private float m_fHaemalLength;
    public TimeCountdown m_BossOverTime;
    public UILabel m_labelHP;
    public UILabel m_labelMyHonor;
    public FeebleCard[] m_FeebleCards;
    public TimeCountdown m_TimeCount;
    public UIButton m_pobjButtonAutoBattle;
    /// <summary>
    /// Seconds between status polls in waitServerFight; with six polls at 10 seconds, waiting ends
    /// after about a minute.
    /// </summary>
    private float m_fWaitTime = 10;
    public UILabel m_labelbreachLevel;
    public UILabel m_labelbreachUpDamage;
    public UILabel m_labelbreachUpAttack;
    public UILabel m_labelCash;
    public UILabel m_labelGold;
    public BossBreath m_pobjBreath;
    public GameObject m_objRulePanel;

    private int m_n32LoopNum = 0;         // 轮询次数

    private int m_n32FleeTime = 0;        // boss逃走时间
    private int m_n32MaxHp = 0;           // boss血量上限
    private int m_n32MyHonor = 0;         // 我的军功
    /// <summary>
    /// True from an accepted fight request until the battle window is opened or polling gives up;
    /// checked so NetSGetFightData runs only once.
    /// </summary>
    private bool m_bInWaiting = false;

    /// <summary>
    /// The three award blocks are kept from the GetBoss reply and passed unchanged to the ranking
    /// window in OnRanking.
    /// </summary>
    private LitJson.JsonData m_pobjRankAwards;
    private LitJson.JsonData m_pobjWinAward;
    private LitJson.JsonData m_pobjHonorAwards;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The breach result panel stays hidden until onBreachRes fills and opens it.
        m_pobjBreath.gameObject.SetActive(false);
        m_fHaemalLength = m_haemalTrans.localScale.x;
        // The rule panel's mask and content are cached here because OnClickRule and
        // OnClickCloseRule tween them directly.
        m_widRuleMask = m_objRulePanel.transform.Find("BlackMask").GetComponent<UIWidget>();
        m_transRuleContent = m_objRulePanel.transform.Find("Content");

        // The window is marked as loading; NetRGetBoss clears that through OnLoadOK on both its
        // failure and success paths.
        op.startLoading = true;
        NetSGetBoss();
    }
    protected override void OnRefresh(UISystem.Navigation op)
    {
        NetSGetBoss();
    }
    public void NetSGetBoss()
    {
        // The portrait is made transparent so the fade-in after the texture loads starts from zero
        // alpha.
        m_texBoss.alpha = 0;
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("boss.php?do=GetBoss", null, NetRGetBoss);
    }
    private void NetRGetBoss(GameServer.Response ret)
    {
        // On a network error or a failed reply, the loading state is cleared and the window
        // navigates back, so it never stays open without boss data.
        if (ret.NetError == true || ret.Success == false)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }
        m_pobjRankAwards = ret.Data["Boss"]["RankAwards"];
        m_pobjWinAward = ret.Data["Boss"]["WinAward"];
        m_pobjHonorAwards = ret.Data["Boss"]["HonorAwards"];
        m_labelMyHonor.text = ret.Data["MyHonor"].ToString();
        // Honor is also kept as an int so it can be passed to the ranking window; the label takes
        // the raw text.
        m_n32MyHonor = int.Parse(ret.Data["MyHonor"].ToString());
        // Max HP is stored because OnBossHPChange later receives only the current value.
        m_n32MaxHp = int.Parse(ret.Data["Boss"]["BossHp"].ToString());
        setHp(int.Parse(ret.Data["Boss"]["BossCurrentHp"].ToString()), m_n32MaxHp);

        m_labelbreachLevel.text = ret.Data["LevelInfo"]["Level"].ToString();
        m_labelbreachUpDamage.text = ret.Data["LevelInfo"]["HpMax"].ToString();
        m_labelbreachUpAttack.text = ret.Data["LevelInfo"]["AtkAdd"].ToString();
        m_labelCash.text = ret.Data["Cash"].ToString();
        m_labelGold.text = ret.Data["Coins"].ToString();
        // The fight cooldown comes from CanFightTime; OnBuyTime and the auto-battle window read
        // the remaining time back through NowTime.
        m_TimeCount.setTime(int.Parse(ret.Data["CanFightTime"].ToString()));
        m_n32FleeTime = int.Parse(ret.Data["BossFleeTime"].ToString());
        m_BossOverTime.setTime(m_n32FleeTime);

        //check bossHP show w
        if (int.Parse(ret.Data["Boss"]["BossCurrentHp"].ToString()) <= 0)
        {
            // Boss defeated (current HP at or below zero): only the first overlay is shown.
            m_spriteOver1.SetActive(true);
            m_spriteOver2.SetActive(false);
            m_spriteOver3.SetActive(false);
        }
        else
        {

            if (int.Parse(ret.Data["Boss"]["BossCurrentHp"].ToString()) <= 0)
            {
                m_spriteOver1.SetActive(false);
                m_spriteOver2.SetActive(true);
                m_spriteOver3.SetActive(false);
            }
            else
            {
                // Boss still alive: only the third overlay is shown.
                m_spriteOver1.SetActive(false);
                m_spriteOver2.SetActive(false);
                m_spriteOver3.SetActive(true);
            }
        }



        // One FeebleCard per slot, matched by position to FeebleCardId, so the reply must hold at
        // least as many ids as there are slots.
        for (int i = 0; i < m_FeebleCards.Length; i++)
        {
            m_FeebleCards[i].SetCard(ret.Data["Boss"]["FeebleCardId"][i].ToString());
        }

        // The boss id is kept for the portrait path, the auto-battle window and OnClickBoss.
        m_strBossID = ret.Data["Boss"]["BossCardId"].ToString();
        CardData pobjData = Singleton<CardDataBase>.Instance.GetCardForID(m_strBossID);
        // If the id is not in the card database, the name and portrait are left as they were.
        if (pobjData != null)
        {
            m_labelBossName.text = pobjData.CardName;
            ResourceSystem.LoadAsync("UIAtlas/bossWar/img_bossPhoto_" + m_strBossID, (o) =>
                {
                    // SetActive(o) relies on Unity's object-to-bool conversion, so the portrait
                    // object is hidden when the load returned nothing.
                    m_texBoss.gameObject.SetActive(o);
                    if (o)
                    {
                        m_texBoss.mainTexture = o as Texture;
                        // Fades alpha from the 0 set in NetSGetBoss up to 1 over one second.
                        TweenAlpha.Begin(m_texBoss.gameObject, 1.0f, 1.0f);
                    }
                });
        }

        UISystem.Instance.OnLoadOK(gameObject);
    }

    /// <summary>
    /// Shows "cur/max" and scales the bar width in proportion. For example, a full length of 2 with
    /// 300 of 1200 HP gives a scale of 0.5. The width is capped at the full length when current HP
    /// exceeds max. At zero or below, the user's Boss flag is cleared and the bar is hidden instead
    /// of scaled.
    /// </summary>
    private void setHp(int curHp, int maxHp)
    {
        m_labelHP.text = curHp.ToString() + "/" + maxHp.ToString();
        Vector3 pos = m_haemalTrans.localScale;
        pos.x = (m_fHaemalLength * curHp) / maxHp;
        if (pos.x > m_fHaemalLength)
        {
            pos.x = m_fHaemalLength;
        }
        if (pos.x <= 0)
        {
            UserData.Instance.Info.Boss = false;
            m_haemalTrans.gameObject.SetActive(false);
        }
        else
        {
            m_haemalTrans.localScale = pos;
            m_haemalTrans.gameObject.SetActive(true);
        }
    }

    private void NetSFight()
    {
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("boss.php?do=Fight", null, NetRFight);
    }
    /// <summary>
    /// On success, the cooldown is reset from the reply and polling starts with the counter at
    /// zero. On failure, only the loading state is cleared; error type "7" is just logged.
    /// </summary>
    private void NetRFight(GameServer.Response ret)
    {
        if (ret.Success)
        {
            int time = int.Parse(ret.Data["CanFightTime"].ToString());
            m_TimeCount.setTime(time);
            m_bInWaiting = true;
            m_n32LoopNum = 0;
            waitServerFight();
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (ret.ErrorType == "7")
            {
                DebugLog.Log("in wait");
            }
        }
    }
    /// <summary>
    /// Each call counts one poll. Calls 1 to 6 schedule NetSGetStatus after m_fWaitTime through
    /// Invoke by method name, so renaming that method breaks polling without a compile error. The
    /// seventh call stops waiting and clears the loading state.
    /// </summary>
    private void waitServerFight()
    {
        m_n32LoopNum++;
        if (m_n32LoopNum <= 6)
        {
            Invoke("NetSGetStatus", m_fWaitTime);
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
            m_bInWaiting = false;
            m_n32LoopNum = 0;
        }
    }
    private void NetSGetStatus()
    {
        GameServer.Instance.Request("boss.php?do=GetStatus", null, NetRGetStatus);
    }
    /// <summary>
    /// Status 1 schedules another poll, status 2 opens the battle if still waiting, and any other
    /// status stops polling and clears the loading state.
    /// </summary>
    private void NetRGetStatus(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // 等待其他玩家战斗
            int status = int.Parse(ret.Data["Status"].ToString());
            if (status == 1)
            {
                // 继续轮询
                waitServerFight();
            }
            else if (status == 2)
            {
                // 可以开始战斗
                if (m_bInWaiting == true)
                {
                    // The flag is cleared before the battle window opens, so a later OnFightEnd or
                    // status-2 reply cannot open a second one.
                    m_bInWaiting = false;
                    NetSGetFightData();
                }
                // CancelInvoke drops any poll still scheduled, and the counter resets for the next
                // fight.
                CancelInvoke("NetSGetStatus");
                m_n32LoopNum = 0;
            }
            else
            {
                CancelInvoke("NetSGetStatus");
                m_n32LoopNum = 0;
                UISystem.Instance.OnLoadOK(gameObject);
            }
        }
        else
        {
            // A failed status reply only clears the loading indicator; no further poll is
            // scheduled.
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    /// <summary>
    /// Does the same as the status-2 branch: opens the battle if still waiting, then stops any
    /// pending poll.
    /// </summary>
    private void OnFightEnd()
    {
        if (m_bInWaiting == true)
        {
            m_bInWaiting = false;
            NetSGetFightData();
        }
        CancelInvoke("NetSGetStatus");
        m_n32LoopNum = 0;
    }

    /// <summary>
    /// The new current HP arrives as text and is drawn against the max from the last GetBoss reply.
    /// </summary>
    private void OnBossHPChange(string str)
    {
        setHp(int.Parse(str), m_n32MaxHp);
    }


    private void NetSGetFightData()
    {
        // The loading indicator is cleared before the battle window is created; OnBattleResult is
        // handed to the battle as its completion callback.
        UISystem.Instance.OnLoadOK(gameObject);

        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (layer) =>
            {
                BattleGroundBase bground = layer.GetComponent<BattleGroundBase>();
                bground.StartBossBattle(OnBattleResult);
            });
    }

    /// <summary>
    /// A null result changes nothing. Award coins, when present, are added to the local total. Exp
    /// and PrevExp are overwritten, and NextExp falls back to 0 when it does not parse. A changed
    /// level triggers a full user-info request.
    /// </summary>
    private void OnBattleResult(bool bWin, LitJson.JsonData result)
    {
        if (result == null)
            return;

        if (result.Contains("Award"))
        {
            if (result["Award"].Contains("Coins"))
            {
                UserData.Instance.Info.Coins += int.Parse(result["Award"]["Coins"].ToString());
            }
        }
        if (result.Contains("User"))
        {
            UserData.Instance.Info.Exp = long.Parse(result["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = long.Parse(result["User"]["PrevExp"].ToString());
            long next = 0;
            long.TryParse(result["User"]["NextExp"].ToString(), out next);
            UserData.Instance.Info.NextExp = next;
            if (UserData.Instance.Info.Level != long.Parse(result["User"]["Level"].ToString()))
            {
                UserData.Instance.RequestUserInfo();
            }
        }
    }
    private void OnFight()
    {
        // 请求战斗
        NetSFight();
    }
    private void OnRanking()
    {
        UISystem.Instance.CreateWindow("GUI/BossWar/BossWarRanks", (layer) =>
            {
                layer.GetComponent<BossWarRanks>().Init(m_n32MyHonor, m_pobjRankAwards, m_pobjWinAward, m_pobjHonorAwards);
            });
    }

    public void OnBreach()
    {
        // Requests a breach level-up; a successful reply fills and opens the breath panel.
        GameServer.Instance.Request("boss.php?do=BreakLevel", null, onBreachRes);
    }

    private void onBreachRes(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_pobjBreath.Init(ret.Data);
            m_pobjBreath.Open();
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }


    }

    private void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }

    private void OnStore()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew");
    }

    private void OnCardGroup()
    {
        UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
    }

    private void OnBuyTime()
    {
        // The remaining cooldown seconds from the countdown are sent with the buy request.
        UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.BossTime, m_TimeCount.NowTime);
    }
    private void OnBuyBossTime(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_TimeCount.setTime(0);
        }
        else
        {
            if (ret.ErrorType == "7")
            {
                UserData.Instance.Info.Boss = false;
            }
        }
    }
    private string m_strBossID = "";
    /// <summary>
    /// Fixed level used when showing the boss as a card in OnClickBoss.
    /// </summary>
    private static int BossLevel = 10;
    private void OnClickAutoBattle()
    {
        // Users who are not card users get a message box, and the auto-battle window is not
        // opened.
        if (!UserData.Instance.Info.isCardUser)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("notOpenAutoClearMaze", "dialog_sclose");
            });
            return;
        }
        UISystem.Instance.CreateWindow("GUI/BossWar/AutoBossInterface", (layer) =>
        {
            layer.GetComponent<AutoBossInterface>().Init(m_strBossID, m_TimeCount.NowTime);
        });
    }

    private void OnClickBoss()
    {
        // Shows the boss card at BossLevel with no action buttons on either side.
        CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("0", m_strBossID, BossLevel), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
    }

    private UIWidget m_widRuleMask;
    private Transform m_transRuleContent;
    /// <summary>
    /// Set while the close tween runs, so repeated close clicks start no new tweens.
    /// </summary>
    private bool m_bClosingRule;
    private void OnClickRule()
    {
        // Alpha and scale are reset before activation, so the panel grows and fades in from
        // nothing over 0.2 seconds.
        m_widRuleMask.alpha = 0;
        m_transRuleContent.localScale = Vector3.zero;
        m_objRulePanel.SetActive(true);
        TweenAlpha.Begin(m_widRuleMask.gameObject, 0.2f, 1.0f);
        TweenScale.Begin(m_transRuleContent.gameObject, 0.2f, Vector3.one);
    }

    private void OnClickCloseRule()
    {
        // Closing is ignored while a close is already running or the window itself is inactive.
        if (m_bClosingRule || !gameObject.activeSelf)
            return;
        m_bClosingRule = true;
        TweenScale.Begin(m_transRuleContent.gameObject, 0.2f, Vector3.zero);
        // The panel is deactivated and the flag cleared only when the alpha tween finishes.
        TweenAlpha.Begin(m_widRuleMask.gameObject, 0.2f, 0.0f).onFinished = (t) =>
            {
                m_bClosingRule = false;
                m_objRulePanel.SetActive(false);
            };
    }
}
