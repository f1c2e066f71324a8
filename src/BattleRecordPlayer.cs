/*
 * Replays a recorded battle given as a JSON array of rounds, each holding a Round number, an
 * isAttack flag and an Opps list of actions. Play starts playback, or appends more rounds when a
 * record is already loaded. PlayNext advances the round and action indexes, PreparePlay builds a
 * BattleAction for the current entry and PlayAction runs it. OnActionFinish feeds back into
 * PlayNext, forming a loop that ends in OnFinish. Init must find the battleground component before
 * Play is called.
 */
using System;
using UnityEngine;
using LitJson;

public class BattleRecordPlayer : MonoBehaviour
{
    public enum Speed
    {
        X1 = 1,
        X2 = 2,
        X4 = 4,
        X8 = 8,
        X32 = 32,
    }

    protected Speed m_eCurrSpeed = Speed.X1;
    public StringIDLabel labSpeedUp;

    protected JsonData jsonRounds { get; set; }
    /// <summary>
    /// Resolves against CurrentRound on every read, so it follows the round index as soon as it
    /// moves.
    /// </summary>
    protected JsonData jsonActions
    {
        get { return jsonRounds[CurrentRound]["Opps"]; }
    }
    public bool Finished { get; protected set; }

    protected int CurrentRound;
    protected int CurrentAction;

    protected bool m_bPaused = false;

    public bool IsPaused
    {
        get
        {
            return m_bPaused;
        }
    }

    public int currRound { get; set; }

    public bool IsAttackerRound { get; set; }

    protected BattleAction Action;

    public BattleGroundBase battleGround { get; protected set; }

    public Speed PlaySpeed
    {
        get
        {
            return m_eCurrSpeed;
        }
        set
        {
            m_eCurrSpeed = value;

            // The global time scale equals the enum value, e.g. X4 runs the scene four times
            // faster; the label is hidden at X1.
            Time.timeScale = (int)m_eCurrSpeed;

            if (labSpeedUp)
            {
                labSpeedUp.gameObject.SetActive(value != Speed.X1);
                labSpeedUp.Format(((int)m_eCurrSpeed).ToString());
            }

            BattleGroundWindow bgw = battleGround as BattleGroundWindow;
            if (bgw != null)
            {
                bgw.setSpeedIcon(m_eCurrSpeed);
            }
        }
    }
    public static Speed speedRecord = Speed.X1;

    public void Init()
    {
        battleGround = GetComponent<BattleGroundBase>();
    }

    public void Play(JsonData record)
    {
        // The Unity null check stops playback once this component is destroyed.
        if (!this || battleGround.IsClosing)
            return;
        // A loaded record means playback is under way, so further array entries are appended and
        // the running loop reaches them later.
        if (jsonRounds != null)
        {
            if (record == null || !record.IsArray)
                return;
            for (int i = 0; i < record.Count; i++)
            {
                jsonRounds.Add(record[i]);
            }
            return;
        }

        jsonRounds = record;

        if (jsonRounds == null || !jsonRounds.IsArray)
        {
            OnFinish();
            return;
        }

        CurrentRound = 0;
        CurrentAction = 0;
        Action = null;
        Finished = false;

        PlayNext();
    }

    public void Stop()
    {
        Finished = true;
    }

    public void Pause()
    {
        if (!battleGround.CanPause)
            return;
        m_bPaused = true;
    }

    public void Resume()
    {
        m_bPaused = false;
    }

    private void PlayNext()
    {
        if (!this)
            return;

        if (Action == null)
        {
            // Action is null only on the first step after Play, so this branch checks that the
            // first round has actions before starting.
            if (CurrentRound >= jsonRounds.Count || jsonActions == null || CurrentAction >= jsonActions.Count)
            {
                OnFinish();
                return;
            }

            currRound = int.Parse(jsonRounds[CurrentRound]["Round"].ToString());

            // isAttack may arrive as a boolean or as a number, where only 1 counts as the
            // attacker's round.
            if (jsonRounds[CurrentRound]["isAttack"].IsBoolean)
            {
                IsAttackerRound = (bool)jsonRounds[CurrentRound]["isAttack"];
            }
            else
            {
                IsAttackerRound = jsonRounds[CurrentRound]["isAttack"].Equals(1);
            }

            // A round numbered 1 shows the new-round switch before its first action; a record
            // starting at a later round plays at once.
            if (currRound == 1)
                battleGround.SwitchNewRound(true, PreparePlay);
            else
                PreparePlay();
        }
        else
        {
            CurrentAction++;

            // Past the last action of a round, moves to the next round, or finishes when none is
            // left.
            if (jsonActions == null || CurrentAction >= jsonActions.Count)
            {
                CurrentRound++;

                if (CurrentRound >= jsonRounds.Count)
                {
                    OnFinish();
                    return;
                }

                CurrentAction = 0;

                // An empty round recurses with Action still set, so the increment above skips
                // straight on to the following round.
                if (jsonActions == null || jsonActions.Count == 0)
                {
                    PlayNext();
                    return;
                }

                currRound = int.Parse(jsonRounds[CurrentRound]["Round"].ToString());

                if (jsonRounds[CurrentRound]["isAttack"].IsBoolean)
                {
                    IsAttackerRound = (bool)jsonRounds[CurrentRound]["isAttack"];
                }
                else
                {
                    IsAttackerRound = jsonRounds[CurrentRound]["isAttack"].Equals(1);
                }
                battleGround.SwitchNewRound(CurrentRound == 0, PreparePlay);
            }
            else
                PreparePlay();
        }
    }

    /// <summary>
    /// Keeps the last UUID seen across entries and calls, so an entry without one is matched using
    /// the previous entry's UUID.
    /// </summary>
    string UUID;
    public void CardMessage(JsonData data, JsonData enemydate)
    {
        if (data != null)
        {
            for (int i = 0; i < data.Count; i++)
            {
                JsonData cardattack = data[i];
                if (cardattack.Contains("UUID") && cardattack["UUID"] != null)
                {
                    UUID = cardattack["UUID"].ToString();
                }
                int add = int.Parse(cardattack["Wait"].ToString());
                // A single entry always sets the wait value; with several, only the one whose UUID
                // matches SkillAddWaitUdid does, and a later match overrides an earlier one.
                if (data.Count == 1)
                {
                    battleGround.SelfAddWaitCD = add;
                }
                else if (battleGround.SkillAddWaitUdid == UUID)
                {
                    battleGround.SelfAddWaitCD = add;
                }
            }
        }
        if (enemydate != null)
        {
            for (int i = 0; i < enemydate.Count; i++)
            {
                JsonData cardenemydate = enemydate[i];
                if (cardenemydate.Contains("UUID") && cardenemydate["UUID"] != null)
                {
                    UUID = cardenemydate["UUID"].ToString();
                }
                int add = int.Parse(cardenemydate["Wait"].ToString());
                if (enemydate.Count == 1)
                {
                    battleGround.EnemyAddWaitCD = add;
                }
                else if (battleGround.SkillAddWaitUdid == UUID)
                {
                    battleGround.EnemyAddWaitCD = add;
                }
            }
        }
    }

    void PreparePlay()
    {
        battleGround.isAttack = IsAttackerRound;
        // Opp code 1025 records its UUID for CardMessage and stores its Value on the enemy side in
        // attacker rounds and on the own side otherwise.
        if (jsonActions[CurrentAction]["Opp"].ToString() == "1025")
        {
            battleGround.SkillAddWaitUdid = jsonActions[CurrentAction]["UUID"].ToString();
            if (!IsAttackerRound)
            {
                battleGround.SelfSkillAddWaitCD = int.Parse(jsonActions[CurrentAction]["Value"].ToString());
            }
            else
            {
                battleGround.EnemySkillAddWaitCD = int.Parse(jsonActions[CurrentAction]["Value"].ToString());
            }
        }

        // The Opp code picks the BattleAction subclass, which is created by reflection and needs a
        // parameterless constructor.
        var type = BattleAction.GenActionType(jsonActions[CurrentAction]["Opp"].ToString());
        Action = Activator.CreateInstance(type) as BattleAction;
        Action.Init(jsonActions[CurrentAction], this, CurrentAction);

        // 如果actionId是攻击者的攻击行动，则发送事件
        if (Action.OP == BattleAction.OpCode.OP_Attack && Action.UUID.StartsWith("atk_") == true)
        {
            // 告诉攻击者卡牌要进入战斗了
            Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.AttackerCardPrepareFight, battleGround.Wrapper);
        }

        // When an action reports finishing without waiting, the calls through PreparePlay,
        // PlayAction and PlayNext nest; deferring every 501st action to the next tick keeps that
        // depth bounded.
        stackCount++;
        if (stackCount > 500)
        {
            stackCount = 0;
            GameClient.Instance.NextTick(PlayAction);
        }
        else
        {
            PlayAction();
        }
    }

    int stackCount = 0;

    void PlayAction()
    {
        // Stop only sets Finished, so the loop halts here at the next action and drops the record
        // without calling OnFinish.
        if (Finished)
        {
            jsonRounds = null;
            Finished = true;
            Action = null;
            return;
        }
        if (m_bPaused)
        {
            // While paused, polls again through NextTick with a 0.1 delay instead of running the
            // action.
            GameClient.Instance.NextTick(PlayAction, 0.1f);
            return;
        }
        Action.Play();
    }

    public void OnActionFinish()
    {
        // 如果动作是对方的卡移到场上，那么发送卡牌进场事件
        if (Action.OP == BattleAction.OpCode.OP_CardMove && IsAttackerRound)
        {
            var to = Action.ValueInt;

            var changeSide = Action.GetExtraBool("change_side");
            var from = Action.GetExtraInt("from");

            // 进场
            if (!changeSide && from == 1 && to == 2)
            {
                Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.AttackerCardEnterWait, battleGround.Wrapper);
            }
        }

        PlayNext();
    }

    void OnFinish()
    {
        jsonRounds = null;
        Finished = true;
        Action = null;

        battleGround.Myself.ClearSimulateBattleCard();

        // The player finish is deferred to the next tick, after the playback state is cleared.
        GameClient.Instance.NextTick(battleGround.OnPlayerFinish);
    }
}
