/*
 * Runs one card battle on screen and talks to the game server for every kind of battle in
 * BattleType. Each Start method sets battleType and calls InitBattle, which resets the battle
 * state. It then sends one request, or awaits the abyss service, and every reply goes into
 * OnBattleResult. OnBattleResult keeps the BattleId from the first reply, decides which side the
 * player holds, and passes the record and cards to RecordPlayer. When playback ends,
 * OnPlayerFinish either shows the result or hands control to the player; ManualBattle or
 * AutoBattle then sends the chosen cards to the endpoint for battleType, and that reply loops back
 * into OnBattleResult. OnClose restores the menu music, navigates back and calls the stored
 * callback once.
 */
using System;
using UnityEngine;
using LitJson;
using Newtonsoft.Json.Linq;

public abstract class BattleGroundBase : UIWindow
{
    /// <summary>
    /// Battle state shared by the properties below: -1 until the first reply arrives (InitBattle
    /// resets it), 0 while in progress, 1 when the attacker has won, 2 when the defender has won.
    /// It is mostly copied from the "Win" field of each reply, and is also set by the faction codes
    /// and by an opponent's surrender.
    /// </summary>
    protected int m_n32BattleStatus = -1;
    public int AddWait = -1;

    /// <summary>
    /// Chosen by each Start method. It selects the endpoint in ManualBattle and AutoBattle and
    /// drives flags such as isPVPBattle, IsRealtimeBattle and CanSkip.
    /// </summary>
    public enum BattleType
    {
        Stage,
        StageCounter,
        Maze,
        StageRecord,
        Thief,
        Boss,
        PVP,
        FreeBattle,
        RankBattle,
        Journey,
        Dungeon,
        Faction,
        Arenaking,
        Realtime,
        PeakArena,
        PeakArenaRecord, //巅峰竞技场战报回放
        DevilTrials,
        PVE,
        PVERecord,//PVE战报回放
        Explorers, //圣域探索
        Palace, //王宫审判
        LocalTest,	// 本地测试战斗
        Season, //赛季战役
        EvilWave,
        RankSeasionBattle,
        DLC, //DLC战役
        CrystalAbyssBattle //深渊战役
    }

    /// <summary>
    /// Stored by InitBattle and called at most once, from OnClose, with IsAttackerWin and Result;
    /// Result is still null if the battle never finished.
    /// </summary>
    public delegate void BattleCallback(bool bWin, JsonData result);
    
    public bool isAutoBattle;
    public bool isStarExpedBattle;
    public string UIid;
    /// <summary>
    /// Saved by StartEvilWaveBattle so that EvilWaveManualBattle can send the same UserCards value
    /// again on every later turn of that battle.
    /// </summary>
    private string EvilWaveUserCards;
    public bool IsAutoBattle = false;
    public int SelfSkillAddWaitCD = 0;
    public int EnemySkillAddWaitCD = 0;
    public bool isSkillAddWaitCD = false;
    public string SkillAddWaitUdid = "";
    public int SelfAddWaitCD = 0;
    public int EnemyAddWaitCD = 0;
    public bool isAttack = false;

    protected string SkillName;
    protected string SkillDescription;
    protected string ImageUrl;
    protected string stageid;
    protected int types;
    
    /// <summary>
    /// Some Start methods change this after InitBattle or after a nested Start call, for example
    /// StartStageCounterBattle and the DLC branch of StartSeasonStageBattle. The final value is
    /// what ManualBattle switches on.
    /// </summary>
    public BattleType battleType { get; protected set; }
    /// <summary>
    /// True for eleven types, including the StageRecord and PVE types but not PVERecord or the
    /// campaign stage types.
    /// </summary>
    public bool isPVPBattle
    {
        get
        {
            return battleType == BattleType.PVP || battleType == BattleType.FreeBattle || battleType == BattleType.RankBattle || battleType == BattleType.Faction
                   || battleType == BattleType.Arenaking || battleType == BattleType.Realtime || battleType == BattleType.StageRecord
                   || battleType == BattleType.PVE || battleType == BattleType.Explorers|| battleType == BattleType.RankSeasionBattle
                          || battleType == BattleType.CrystalAbyssBattle;
        }
    }

    // 战斗的全局ID
    public string BattleID { get; protected set; }

    // 战斗场景的ID
    public string BattleGroundID { get; protected set; }

    // 关卡战斗的关卡ID
    public string CurrentStageID { get; protected set; }

    // 迷宫战斗的Mission ID
    public string CurrentMissionID { get; protected set; }
    
    //水晶迷宫的当前关卡id
    public string CurrentAbyssMissionID { get; protected set; }
    // 本关卡是否噩梦难度
    public bool CurrentStageIsNightmare { get; protected set; }

    /// <summary>
    /// False between InitBattle and the first reply. The manual-turn senders use it, together with
    /// IsBattleFinished, to refuse turns outside a running battle.
    /// </summary>
    public bool IsBattleStart
    {
        get
        {
            return m_n32BattleStatus != -1;
        }
    }

    // 战斗正在进行中
    public bool IsBattleInProgress
    {
        get
        {
            return m_n32BattleStatus == 0;
        }
    }

    // 战斗已结束
    public bool IsBattleFinished
    {
        get
        {
            return m_n32BattleStatus > 0;
        }
    }

    /// <summary>
    /// Winner, Loser, IsMeWinner and the OnClose callback all depend only on this value. While the
    /// status is -1 or 0 it is false, so Winner yields Defender.
    /// </summary>
    public bool IsAttackerWin
    {
        get
        {
            return m_n32BattleStatus == 1;
        }
    }

    public bool IsDefenderWin
    {
        get
        {
            return m_n32BattleStatus == 2;
        }
    }

    /// <summary>
    /// Starts as the inverse of UserSettings.AutoBattle in OnLoad, and AutoBattle clears it for the
    /// rest of the battle. Requests send it as the 0/1 "isManual" or "manual" field.
    /// </summary>
    public bool ManualControl { get; protected set; }

    /// <summary>
    /// True only while the client waits for the player's cards. ManualBattle and ManagedBattle
    /// return at once when it is false, and ManualBattle clears it after sending a turn.
    /// </summary>
    public virtual bool InManualControlling { get; protected set; }

    /// <summary>
    /// Realtime battles can be neither skipped nor quit through OnEscape.
    /// </summary>
    public virtual bool CanSkip
    {
        get
        {
            return !IsRealtimeBattle;
        }
    }

    public bool IsRealtimeBattle
    {
        get
        {
            return battleType == BattleType.Realtime;
        }
    }

    /// <summary>
    /// Set by StartRealtimeBattle: true on the offensive side. When it is false, OnBattleResult
    /// leaves the loading screen up and asks the peer to sync instead of starting playback setup
    /// directly.
    /// </summary>
    public bool IsSource { get; protected set; }

    /// <summary>
    /// Switched by OnUserStatusChanged for the player's own UID. While it is true, the player's
    /// realtime turns are played through ManagedBattle instead of waiting for input.
    /// </summary>
    public bool Managed { get; protected set; }

    //如果全部播放完了
    public bool IsOppoPlayFinish { get; set; }

    /// <summary>
    /// Set by OnClose and Skip. The EnterBattle callback in OnBattleResult checks it so that
    /// playback does not start in a window that is already closing.
    /// </summary>
    public bool IsClosing { get; private set; }

    public int Season { get; protected set; }
    
    /// <summary>
    /// Counts pauses so that nested Pause calls need the same number of Resume calls before
    /// RecordPlayer plays again. The same instance is handed to the guide system through Wrapper.
    /// </summary>
    public class Controller : IUIWrapper
    {
        protected BattleGroundBase parent;

        /// <summary>
        /// Shared by every caller that goes through Wrapper: hide/show, the escape dialog and the
        /// battle guide box.
        /// </summary>
        protected int m_n32PauseCount = 0;

        public Controller(BattleGroundBase parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Every call pauses the player, even when it is already paused, and adds one to the count.
        /// </summary>
        public void Pause()
        {
            ++m_n32PauseCount;
            parent.RecordPlayer.Pause();
        }

        /// <summary>
        /// Example: two Pause calls and then one Resume leave the count at 1 and the player paused;
        /// the second Resume reaches 0 and resumes. Extra Resume calls are clamped at 0 and call
        /// RecordPlayer.Resume again.
        /// </summary>
        public void Resume()
        {
            --m_n32PauseCount;
            if (m_n32PauseCount <= 0)
            {
                m_n32PauseCount = 0;
                parent.RecordPlayer.Resume();
            }
        }

        /// <summary>
        /// Reports the player's own flag, not the counter, so a pause made directly on RecordPlayer
        /// also counts.
        /// </summary>
        public bool IsPaused()
        {
            return parent.RecordPlayer.IsPaused;
        }

        /// <summary>
        /// Accepts any parameter and does nothing.
        /// </summary>
        public void Control(string param)
        {
            // none
        }
    }

    /// <summary>
    /// Created on first access, so every caller shares one Controller and one pause count.
    /// </summary>
    public IUIWrapper Wrapper
    {
        get
        {
            if (m_pobjController == null)
            {
                m_pobjController = new Controller(this);
            }
            return m_pobjController;
        }
    }

    /// <summary>
    /// Filled only when a reply reports the battle as finished, or on a realtime reconnect to a
    /// finished battle. OnPlayerFinish writes a Summary object into it.
    /// </summary>
    public JsonData Result { get; protected set; }
    /// <summary>
    /// Taken from this GameObject in OnLoad. Every Start method depends on OnLoad having run first,
    /// because InitBattle sets its speed.
    /// </summary>
    public BattleRecordPlayer RecordPlayer { get; protected set; }
    public bool CanPause { get; protected set; }
    public FighterBase Attacker { get; protected set; }
    public FighterBase Defender { get; protected set; }
    public FighterBase Myself { get; protected set; }
    public FighterBase Opponent { get; protected set; }
    /// <summary>
    /// Decided only by IsAttackerWin, so this is meaningful only once IsBattleFinished is true.
    /// </summary>
    public FighterBase Winner { get { return IsAttackerWin ? Attacker : Defender; } }
    public FighterBase Loser { get { return (!IsAttackerWin) ? Attacker : Defender; } }
    /// <summary>
    /// Read from "max_share_casts" in the first reply. SetCastCounter pairs it with the shared
    /// counter.
    /// </summary>
    public int MaxShareCasts { get; set; }
    public int ShareCastCounter { get; set; }

    /// <summary>
    /// Applies the optional "atk", "def" and "share" counters from data and shows each one in the
    /// player's or the opponent's slot of SpellCastLimit, depending on the side the player holds.
    /// Example: when the player defends, "atk" goes to SetOppo and "def" to SetSelf. Missing keys
    /// leave the old values unchanged. Attacker, Defender and objSpellCastLimit must already be
    /// set, which OnLoad does.
    /// </summary>
    public void SetCastCounter(JsonData data)
    {
        if (data.Contains("atk"))
        {
            Attacker.CastCounter = (int)data["atk"];

            if (IsMeAttacker)
            {
                objSpellCastLimit.SetSelf(Attacker.CastCounter, Attacker.MaxSpecCasts);
            }
            else
            {
                objSpellCastLimit.SetOppo(Attacker.CastCounter, Attacker.MaxSpecCasts);
            }
        }
        if (data.Contains("def"))
        {
            Defender.CastCounter = (int)data["def"];

            if (IsMeAttacker)
            {
                objSpellCastLimit.SetOppo(Defender.CastCounter, Defender.MaxSpecCasts);
            }
            else
            {
                objSpellCastLimit.SetSelf(Defender.CastCounter, Defender.MaxSpecCasts);
            }
        }
        if (data.Contains("share"))
        {
            ShareCastCounter = (int)data["share"];
            objSpellCastLimit.SetShare(ShareCastCounter, MaxShareCasts);
        }
    }

    /// <summary>
    /// Compares references. It becomes false once OnBattleResult or RefreshBattle swaps the sides
    /// because the player's UID is the defender's.
    /// </summary>
    public bool IsMeAttacker { get { return Myself == Attacker; } }
    /// <summary>
    /// Example: the player defends and RecordPlayer says it is the attacker's round, so this is
    /// false and the player must wait.
    /// </summary>
    public bool IsMyRound { get { return RecordPlayer.IsAttackerRound == IsMeAttacker; } }
    /// <summary>
    /// Like Winner, this only holds meaning after the battle has finished.
    /// </summary>
    public bool IsMeWinner { get { return IsAttackerWin == IsMeAttacker; } }

    public int BattleAreaFocusIndex { get; protected set; }

    public RoundIndicator roundIndicator { get; protected set; }
    public SpellCastLimit objSpellCastLimit { get; protected set; }

    // 玩家操做的倒计时
    public virtual float TOTAL { get { return 30f; } protected set { } }
    /// <summary>
    /// The flag is stored as the active state of the progress bar's GameObject, so m_pobjProgress
    /// must be assigned in the prefab before OnLoad sets it.
    /// </summary>
    public bool CountingDown { get { return m_pobjProgress.gameObject.activeSelf; } protected set { m_pobjProgress.gameObject.SetActive(value); } }
    public bool Waiting { get { return m_pobjWaiting.gameObject.activeSelf; } protected set { m_pobjWaiting.gameObject.SetActive(value); } }

    public Transform m_pobjFSEffectLocator;

    /// <summary>
    /// Its value shows countdown / TOTAL while counting down; Update sets it every frame.
    /// </summary>
    public SlicedProgressBar m_pobjProgress;
    public WaitingBar m_pobjWaiting;
    public Transform m_opponentWinNum;
    public Transform m_myselfWinNum;

    protected Controller m_pobjController;
    /// <summary>
    /// The "Battle" part of the latest reply, handed to RecordPlayer.Play. A manual turn replaces
    /// it with the record of that turn.
    /// </summary>
    protected JsonData m_pobjRecord = null;
    /// <summary>
    /// Cards of each side, taken from the side the player holds, not always from the attacker.
    /// </summary>
    protected JsonData m_pobjEnemyCard = null;
    protected JsonData m_pobjSelfCard = null;
    protected BattleCallback m_pfuncCallback = null;
    protected int m_peakArenaMyWinNum = 0;
    protected int m_peakArenaOpponentWinNum = 0;
    /// <summary>
    /// Seconds left for the player's realtime turn. OnPlayerFinish sets it to TOTAL and Update
    /// counts it down.
    /// </summary>
    protected float countdown = 0f;
    protected bool isClosing = false;
    protected float autoBattleCounter = 0;

    /// <summary>
    /// Prepares the window before any battle starts: it shows the loading screen, hides the
    /// countdown and waiting bars, and finds the player and enemy fighters among the children. The
    /// player is assumed to attack until a reply says otherwise.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        CountingDown = false;
        Waiting = false;
        CanPause = true;
        IsClosing = false;
        ManualControl = !UserSettings.AutoBattle;
        RecordPlayer = GetComponent<BattleRecordPlayer>();
        roundIndicator = GetComponentInChildren<RoundIndicator>();
        objSpellCastLimit = GetComponentInChildren<SpellCastLimit>(true);

        // Chooses the side by m_bIsControlSide. If several children share a flag value, the last
        // one found wins.
        foreach (var i in GetComponentsInChildren<FighterBase>())
        {
            if (i.m_bIsControlSide)
            {
                Myself = i;
            }
            else
            {
                Opponent = i;
            }
        }

        // Default sides. OnBattleResult and RefreshBattle swap them when the defender's UID is the
        // player's.
        Attacker = Myself;
        Defender = Opponent;

        // Must run before any Start method, because InitBattle then sets the player's speed.
        RecordPlayer.Init();

        autoBattleCounter = Time.realtimeSinceStartup;

        if (m_myselfWinNum != null && m_myselfWinNum.gameObject.activeSelf)
        {
            m_myselfWinNum.gameObject.SetActive(false);
        }
        if (m_opponentWinNum != null && m_opponentWinNum.gameObject.activeSelf)
        {
            m_opponentWinNum.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Goes through Wrapper so that this pause and the Resume in OnRefresh balance in the shared
    /// pause count.
    /// </summary>
    protected override void OnHide(UISystem.Navigation op)
    {
        Debug.Log("战斗界面被隐藏，暂停战斗");
        Wrapper.Pause();
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
   
        Debug.Log("战斗界面重新显示，继续战斗");
        Wrapper.Resume();
    }



    /// <summary>
    /// Puts the time scale back to normal when the window unloads, so no scaling set during the
    /// battle stays in effect afterwards.
    /// </summary>
    protected override void OnUnload()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Does nothing in realtime battles. A finished battle is skipped straight to its result. A
    /// running battle is paused and the player is asked to confirm quitting.
    /// </summary>
    public override void OnEscape()
    {
        if (CanSkip)
        {
            if (IsBattleFinished)
            {
                Skip();
            }
            else
            {
                Wrapper.Pause();

                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (layer) =>
                {
                    (layer as AgreeCancelBox).Init("ui_battle_confirmQuit");
                    (layer as AgreeCancelBox).SetCallback((click) =>
                    {
                        // Button 0 cancels and resumes the battle; any other value closes it
                        // through OnClose.
                        if (click == 0)
                        {
                            // Cancel
                            Wrapper.Resume();
                        }
                        else
                        {
                            // Agree
                            OnClose();
                        }
                    });
                });
            }
        }
    }

    /// <summary>
    /// Runs the realtime turn timer on unscaled time, so a changed time scale does not slow it
    /// down. Example: TOTAL is 30 and 15 seconds are left, so the bar shows 0.5.
    /// </summary>
    protected void Update()
    {
        base.Update();

        if (CountingDown)
        {
            countdown -= Time.unscaledDeltaTime;
            m_pobjProgress.value = countdown / TOTAL;

            // When time runs out, ManualBattle sends the cards placed so far. Later frames call it
            // again until the bar is hidden, but they return at once because InManualControlling
            // has been cleared.
            if (countdown <= 0f)
            {
                ManualBattle();
            }
        }
    }

    /// <summary>
    /// Must run before each request is sent. OnBattleResult treats an empty BattleID as the first
    /// reply of a battle, and status -1 as not started. It also replaces the stored callback, which
    /// may be null.
    /// </summary>
    protected void InitBattle(BattleCallback callback)
    {
        m_pfuncCallback = callback;
        BattleID = "";
        // Reset so that IsBattleStart is false and the first reply takes the first-entry path
        // through EnterBattle.
        m_n32BattleStatus = -1;

        InManualControlling = false;
        // Resets the static counter in BattleAction for the new battle.
        BattleAction.Counter = 0;

        RecordPlayer.PlaySpeed = BattleRecordPlayer.speedRecord;
        // Realtime battles always play at X2 and cannot be paused. Every other type uses the speed
        // stored in BattleRecordPlayer.speedRecord.
        if (IsRealtimeBattle)
        {
            RecordPlayer.PlaySpeed = BattleRecordPlayer.Speed.X2;
            CanPause = false;
        }
        // Hook for subclasses, called once per Start, before any reply arrives.
        InitUIObjects();
    }

    /// <summary>
    /// The stage's nightmare flag, stored in CurrentStageIsNightmare, picks the endpoint both here
    /// and in MapManualBattle, so every turn of one battle goes to the same script.
    /// </summary>
    public void StartStageBattle(string stageID, BattleCallback callback)
    {
        battleType = BattleType.Stage;

        CurrentStageID = stageID;
        CurrentStageIsNightmare = UserData.UserMapStageManager.IsStageNightmare(stageID);
        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("MapStageDetailId", stageID);
        form.AddField("isManual", ManualControl ? 1 : 0);
        // Example: a nightmare stage calls mapstagehard.php?do=EditUserMapStages; any other stage
        // calls mapstage.php.
        GameServer.Instance.Request((CurrentStageIsNightmare ? "mapstagehard" : "mapstage") + ".php?do=EditUserMapStages", form, OnBattleResult);
    }

    /// <summary>
    /// A dlc_map_type of "2" plays a season stage. Any other value relabels the battle as DLC,
    /// which sends later turns to DLCMapManualBattle.
    /// </summary>
    public void StartSeasonStageBattle(string dlc_map_type, string stageID, BattleCallback callback) 
    {
        battleType = BattleType.Season;

        CurrentStageID = stageID;
        CurrentStageIsNightmare = false;
        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("MapStageDetailId", stageID);
        form.AddField("isManual", ManualControl ? 1 : 0);

        // This is an exact string compare, so a type given as " 2" or "02" goes to the DLC branch.
        if (dlc_map_type == "2")
        {
            GameServer.Instance.Request("seasonmapstage.php?do=EditUserMapStages", form, OnBattleResult);
        }
        else 
        {
            battleType = BattleType.DLC;
            GameServer.Instance.Request("seasonmapstagedlc.php?do=EditUserMapStages", form, OnBattleResult);
        }

     
    }

    /// <summary>
    /// The loading screen is started after the request is issued, and OnBattleResult clears it when
    /// the reply arrives.
    /// </summary>
    public void StartFreeBattle(BattleCallback callback,string uid,bool chip)
    { 
        battleType = BattleType.FreeBattle;

        InitBattle(callback);
        
        WWWForm form = new WWWForm();
        form.AddField("isManual", ManualControl ? 1 : 0);
        form.AddField("Competitor", uid);

        // "NoChip" is sent only when chip is false; otherwise the field is left out.
        if (!chip)
        {
            form.AddField("NoChip", "1");
        }
        GameServer.Instance.Request("arena.php?do=FreeFight", form, OnBattleResult);
        UISystem.Instance.StartLoading(gameObject);
    }

    /// <summary>
    /// Sends no manual flag. ManualBattle and AutoBattle have no branch for RankBattle, so they
    /// send nothing for it.
    /// </summary>
    public void StartRankBattle(BattleCallback callback, string rank)
    {
        battleType = BattleType.RankBattle;

        InitBattle(callback);
      
        WWWForm form = new WWWForm();
        form.AddField("CompetitorRank", rank);
        GameServer.Instance.Request("arena.php?do=RankFight", form, OnBattleResult);
        UISystem.Instance.StartLoading(gameObject);
    }

    /// <summary>
    /// Sends the same request as a normal stage battle and then relabels the type. ManualBattle
    /// handles both labels in one case, so later turns still go through MapManualBattle.
    /// </summary>
    public void StartStageCounterBattle(string stageID, BattleCallback callback)
    {
        StartStageBattle(stageID, callback);
        battleType = BattleType.StageCounter;
    }

    public void StartRankSeasionBattle(BattleCallback callback,string rank)
    {
        battleType = BattleType.RankSeasionBattle;
        InitBattle(callback);

        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("CompetitorRank", rank);
        GameServer.Instance.Request("seasonArena.php?do=RankFight", form, OnBattleResult);

    }

    /// <summary>
    /// CurrentStageID is cleared here, so MazeManualBattle sends an empty MapStageDetailId on later
    /// turns.
    /// </summary>
    public void StartMazeBattle(string mapId, int floor, int index, BattleCallback callback)
    {
        battleType = BattleType.Maze;

        // Cleared before InitBattle, so the stage id from an earlier stage battle cannot reach
        // maze requests.
        CurrentStageID = "";
        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("MapStageId", mapId);
        form.AddField("manual", ManualControl ? 1 : 0);
        form.AddField("Layer", floor);
        form.AddField("ItemIndex", index);

        GameServer.Instance.Request("maze.php?do=Battle", form, OnBattleResult);
    }

    /// <summary>
    /// Sends no form at all.
    /// </summary>
    public void StartBossBattle(BattleCallback callback)
    {
        battleType = BattleType.Boss;

        InitBattle(callback);
        GameServer.Instance.Request("boss.php?do=GetFightData", null, OnBattleResult);
    }

    public void StartThiefBattle(string thiefID, BattleCallback callback)
    {
        battleType = BattleType.Thief;

        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("UserThievesId", thiefID);

        GameServer.Instance.Request("arena.php?do=ThievesFight", form, OnBattleResult);
    }

    public void StartJourneyBattle(string id, BattleCallback callback)
    {
        battleType = BattleType.Journey;

        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("userJourneyId", id);

        GameServer.Instance.Request("Journey.php?do=JourneyFight", form, OnBattleResult);
    }

    public void StartDungeonBattle(string id, BattleCallback callback)
    {
        battleType = BattleType.Dungeon;

        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("Layer", id);
        form.AddField("isManual", ManualControl ? 1 : 0);

        GameServer.Instance.Request("dungeon.php?do=Fight", form, OnBattleResult);
    }

    public void StartArenakingBattle(string id, BattleCallback callback)
    {
        battleType = BattleType.Arenaking;

        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("Opponent", id);

        GameServer.Instance.Request("arenaking.php?do=Fight", form, OnBattleResult);
    }

    /// <summary>
    /// Uses the Arenaking type, so a revenge fight gets the same result handling as a normal one.
    /// </summary>
    public void StartFightRevengeBattle(string id, BattleCallback callback)
    {
        battleType = BattleType.Arenaking;

        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("Opponent", id);

        GameServer.Instance.Request("arenaking.php?do=FightRevenge", form, OnBattleResult);
    }

    /// <summary>
    /// Only sets the type and resets state; no request is sent from here.
    /// </summary>
    public void StartPVPBattle(BattleCallback callback)
    {
        battleType = BattleType.PVP;
        InitBattle(callback);
    }

    /// <summary>
    /// An empty form is sent to a path with a leading slash, and PVEManualBattle uses the same
    /// style of path.
    /// </summary>
    public void StartPVEBattle(BattleCallback callback)
    {
        battleType = BattleType.PVE;

        InitBattle(callback);

        WWWForm form = new WWWForm();
        GameServer.Instance.Request("/pve.php?do=Fight", form, OnBattleResult);
    }

    /// <summary>
    /// CurrentMissionID is set here and sent again as "MissionId" by ExplorersBattle on each later
    /// turn.
    /// </summary>
    public void StartExplorersBattle(string id, BattleCallback callback)
    {
        battleType = BattleType.Explorers;
        InitBattle(callback);

        CurrentMissionID = id;
        WWWForm form = new WWWForm();
        form.AddField("MissionId", CurrentMissionID);

        GameServer.Instance.Request("SecretLand.php?do=Fight", form, OnBattleResult);
    }

    /// <summary>
    /// Awaits the abyss service and then builds a JSON reply shaped like the GameServer ones, so
    /// OnBattleResult can handle it like any other: status, message and data, where data is the
    /// service's "battle". Skins, deck values and the result are merged into it. Being async void,
    /// the rest of this method runs after the await and its exceptions are not returned to the
    /// caller.
    /// </summary>
    public async void StartCrystalAbyssBattle(int id,BattleCallback callback)
    {
        battleType = BattleType.CrystalAbyssBattle;
        InitBattle(callback);
        CurrentAbyssMissionID = id.ToString();
        JsonData responseData = new JsonData();
        responseData.SetJsonType(JsonType.Object);
        UISystem.Instance.StartLoading(gameObject);
        var request = await AbyssServiceController.StartBattle(id);
        // The service's status is mapped the other way round for the wrapper: service status 0
        // gives status 1, and any other value gives 0.
        responseData["status"] = request.status == 0 ? 1 : 0;
        responseData["message"] = request.error;
        if (request.success)
        {
            // The body's data field holds a JSON string, which is parsed again with LitJson.
            var body = LitJson.JsonMapper.ToObject(request.body.data.Value<string>());
            responseData["data"] = body["battle"];
            var myCards = responseData["data"]["AttackPlayer"]["Cards"];
            // Each attacker card whose UserCardId string is a key in skin_data gets that skin id,
            // but only when the id is greater than 0.
            for (int j = 0; j < body["skin_data"].Count; j++)
            {
                for (int i = 0; i < myCards.Count; i++)
                {
                    Debug.Log(myCards[i]["UserCardId"].ToString());
                    if (body["skin_data"].Contains(myCards[i]["UserCardId"].ToString()))
                    {
                        var skinid = body["skin_data"][myCards[i]["UserCardId"].ToString()];
                        if (skinid != null && (int)skinid > 0)
                        {
                            myCards[i]["SkinId"] = skinid;
                        }
                    }
                }
            }

            // Deck values are copied onto AttackPlayer only when their keys are present and not
            // null.
            if(body["deck"].Contains("addHP")&&body["deck"]["addHP"]!=null)
                responseData["data"]["AttackPlayer"]["addHP"] = body["deck"]["addHP"];
            if (body["deck"].Contains("OriginalEquips") && body["deck"]["OriginalEquips"] != null)
            {
                responseData["data"]["AttackPlayer"]["OriginalEquips"] = body["deck"]["OriginalEquips"];
                // Each original equip is also appended to the attacker's Cards. Example: 5 cards
                // and 2 equips give 7 entries in Cards.
                for (int j = 0; j < body["deck"]["OriginalEquips"].Count; j++)
                {
                    responseData["data"]["AttackPlayer"]["Cards"].Add(body["deck"]["OriginalEquips"][j]);
                }
            }
            
            if (body["deck"].Contains("surplusHP")&&body["deck"]["surplusHP"]!=null)
            {
                responseData["data"]["AttackPlayer"]["surplusHP"] = body["deck"]["surplusHP"];
            }
            
            if (body["deck"].Contains("avatarSkin")) {
                responseData["data"]["AttackPlayer"]["Avatar"]=body["deck"]["avatarSkin"];
            }

            //处理
            JsonData ExtData;
            // Reuses the ExtData that came with the battle, or creates an object, so that "result"
            // can be put where OnBattleResult looks for it.
            if (responseData["data"].Contains("ExtData"))
            {
                ExtData = responseData["data"]["ExtData"];
            }
            else
            {
                ExtData = new JsonData();
                ExtData.SetJsonType(JsonType.Object);
            }

            // OnBattleResult takes ExtData.result as the battle Result when the battle has
            // finished.
            if (body.Contains("result"))
            {
                ExtData["result"]=body["result"];
            }

            responseData["data"]["ExtData"] = ExtData;
        }
        else
        {
            
            // On failure the loading screen is cleared and the callback is dropped before OnClose,
            // so the caller gets no result.
            UISystem.Instance.OnLoadOK(this.gameObject);
            m_pfuncCallback = null;
            OnClose();
            return;
        }

        // Wraps the built JSON in a Response so it goes through the same path as the HTTP replies.
        var response = new GameServer.Response();
        response.Init(responseData);
        OnBattleResult(response);
    }

    public void StartPalaceBattle(string id, BattleCallback callback)
    {
        battleType = BattleType.Palace;
        CurrentStageID = id;
        InitBattle(callback);

        WWWForm form = new WWWForm();
        form.AddField("SceneId", id);
        form.AddField("isManual", ManualControl ? 1 : 0);
        GameServer.Instance.Request("palace.php?do=Fight", form, OnBattleResult);
    }

	/// <summary>
	/// Base address for the "/battle" and "/continue" calls of the local test battle.
	/// </summary>
	public string localBattleServiceURL {get;protected set;}
	public int localBattleTimeout {get;protected set;}

	/// <summary>
	/// Starts a test battle with no callback. The raw bytes are posted unchanged to the service's
	/// "/battle" address.
	/// </summary>
	public void StartLocalTestBattle(string url, byte[] data, int timeout)
	{
		battleType = BattleType.LocalTest;
		localBattleServiceURL = url;
		localBattleTimeout = timeout;
		InitBattle(null);

		GameServer.Instance.RequestRaw(localBattleServiceURL + "/battle", data, OnBattleResult);
	}

	/// <summary>
	/// Sends the next turn to the test service as JSON. Example: "3,7" becomes PlayCards ["3","7"];
	/// an empty string becomes one empty entry. BattleId comes from the first reply and the timeout
	/// from StartLocalTestBattle.
	/// </summary>
	public void ContinueLocalTestBattle(string cardIDs, bool auto)
	{
		string[] id = cardIDs.Split(',');
		
		JsonData ids = new JsonData();

		// Keeps the card ids as strings, in the order they were given.
		foreach (string i in id) {
			ids.Add (i);
		}

		// Auto is true when the turn comes from AutoBattle and false when it comes from
		// ManualBattle.
		var requestBody = new JsonData();
		requestBody["BattleId"] = BattleID;
		requestBody["PlayCards"] = ids;
		requestBody["Auto"] = auto;
		requestBody["timeout"] = localBattleTimeout;

		byte[] data = System.Text.Encoding.UTF8.GetBytes (requestBody.ToJson ());

        UISystem.Instance.StartLoading(gameObject);
		GameServer.Instance.RequestRaw (localBattleServiceURL + "/continue", data, OnBattleResult);
	}

    /// <summary>
    /// Polls the cross-server matchmaking until it gives a final answer. Codes 1 and 2 poll again
    /// after one second; 3 ends with status 0; 4 ends with status 1; 0 plays the returned battle. A
    /// failed request steps back and closes. Any other code only clears the loading screen.
    /// </summary>
    public void StartCrossServerFactionBattle(BattleCallback callback)
    {
        battleType = BattleType.Faction;
        InitBattle(callback);
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Sign", UserData.Instance.CrossServer.GetSign());
        form.AddField("Domain", GameClient.Instance.m_strHost);
        form.AddField("Time", UserData.Instance.CrossServer.Gettime());
        form.AddField("Uid", UserData.Instance.Info.UID);
        GameServer.Instance.Request(UserData.Instance.CrossServer.GetBattleServer() + "crossServerBattle.php?do=GetFightResult", form, (bRet) =>
        {
            if (!bRet.Success)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                UISystem.Instance.Backward(gameObject, null);
                m_n32BattleStatus = 0;
                OnClose();
                return;
            }
            // The code field is compared as a JSON value against each number in turn.
            if (bRet.Body["code"].Equals(1) || bRet.Body["code"].Equals(2))
            {
                //等待
                GameClient.Instance.NextTick((() =>
                {
                    StartCrossServerFactionBattle(callback);
                }), 1.0f);
            }
            else
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                // The loading screen is cleared once, before the final codes are checked.
                if (bRet.Body["code"].Equals(3))
                {
                    //匹配失败
                    m_n32BattleStatus = 0;
                    DebugLog.LogWarning("Warning: Faction battle queue failed!");
                    OnClose();
                    return;
                }
                else if (bRet.Body["code"].Equals(4))
                {
                    //是自己
                    m_n32BattleStatus = 1;
                    //关闭战斗
                    OnClose();
                }
                else if (bRet.Body["code"].Equals(0)) //成功
                {
                    OnBattleResult(bRet);
                }
            }
        });
    }

    /// <summary>
    /// Same polling rules as StartCrossServerFactionBattle, but against the local forceBattle
    /// endpoint, with no signed form.
    /// </summary>
    public void StartFactionBattle(BattleCallback callback)
    {
        battleType = BattleType.Faction;
        InitBattle(callback);
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("forceBattle.php?do=GetFightResult", null, (bRet) =>
        {
            if (!bRet.Success)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                UISystem.Instance.Backward(gameObject, null);
                m_n32BattleStatus = 0;
                OnClose();
                return;
            }
            if (bRet.Body["code"].Equals(1) || bRet.Body["code"].Equals(2))
            {
                //等待
                GameClient.Instance.NextTick((() => {
                    StartFactionBattle(callback);
                }),1.0f);
            }
            else
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                if (bRet.Body["code"].Equals(3))
                {
                    //匹配失败
                    m_n32BattleStatus = 0;
                    DebugLog.LogWarning("Warning: Faction battle queue failed!");
                    OnClose();
                    return;
                } else if (bRet.Body["code"].Equals(4)) {                    
                    //我是自己
                    m_n32BattleStatus = 1;
                    //关闭战斗
                    OnClose();
                }
                else if (bRet.Body["code"].Equals(0))//成功
                {
                    OnBattleResult(bRet);
                }
            }           
        });

    }

    /// <summary>
    /// Replays a recorded stage battle from the given URL through the same reply path. isPVPBattle
    /// counts this type as PVP.
    /// </summary>
    public void StartStageRecord(string url, BattleCallback callback)
    {
        battleType = BattleType.StageRecord;

        InitBattle(callback);

        GameServer.Instance.Request(url, null, OnBattleResult);
    }

    /// <summary>
    /// Same replay flow as StartStageRecord, under the PVERecord type.
    /// </summary>
    public void StartPVERecord(string url, BattleCallback callback)
    {
        battleType = BattleType.PVERecord;
        InitBattle(callback);

        GameServer.Instance.Request(url, null, OnBattleResult);
    }

    /// <summary>
    /// Starts or joins a realtime battle with no callback. The non-offensive side sends the
    /// battleId argument as "uid1" and its own UID as "uid2" to Start. The offensive side asks Info
    /// for the battle by id. IsSource records which side this client is on for OnBattleResult.
    /// </summary>
    public void StartRealtimeBattle(string battleId, bool offensive)
    {
        battleType = BattleType.Realtime;
        InitBattle(null);

        WWWForm form = new WWWForm();

        // IsSource must be set before the reply arrives, because OnBattleResult reads it on the
        // first reply.
        if (!offensive)
        {
            IsSource = false;

            var ids = battleId;
            form.AddField("uid1", ids);
            form.AddField("uid2", UserData.Instance.Info.UID);

            GameServer.Instance.Request("br.php?do=Start", form, OnBattleResult);
        }
        else
        {
            IsSource = true;

            form.AddField("battleid", battleId);
            GameServer.Instance.Request("br.php?do=Info", form, OnBattleResult);
        }
    }

    /// <summary>
    /// Asks Info for the current battle again and hides the waiting bar. BattleID must already be
    /// set by an earlier reply.
    /// </summary>
    public void ContinueRealtimeBattle()
    {
        WWWForm form = new WWWForm();
        form.AddField("battleid", BattleID);

        GameServer.Instance.Request("br.php?do=Info", form, OnBattleResult);

        Waiting = false;
    }

    /// <summary>
    /// Takes a reply the caller already fetched and handles it at once, so the caller's request
    /// must come from the DevilTrials service.
    /// </summary>
    public void StartDevilTrialsBattle(GameServer.Response res,BattleCallback callback)
    {
        battleType = BattleType.DevilTrials;
        InitBattle(callback);
        OnBattleResult(res);
    }

    /// <summary>
    /// Map, coordinates and step come from the EvilWaveDataCenter singleton at call time, so its
    /// current map and section must already be set.
    /// </summary>
    public void StartEvilWaveBattle(string userCards,BattleCallback callback)
    {
        EvilWaveUserCards = userCards;
        battleType = BattleType.EvilWave;
        InitBattle(callback);
        WWWForm form = new WWWForm();

        form.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        form.AddField("CoordinateX", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.X);
        form.AddField("CoordinateY", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.Y);
        form.AddField("StepId", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.StepInfo.StepId);
        form.AddField("UserCards", userCards);
        form.AddField("isManual", ManualControl ? 1 : 0);
        GameServer.Instance.Request("evilWave.php?do=Fight", form, OnBattleResult);
    }

    /// <summary>
    /// Rebuilds a realtime battle after a reconnect from the server's state: the sides, the round,
    /// whose turn it is and the status. It then calls OnPlayerFinish as if playback had just ended,
    /// so the normal turn flow continues.
    /// </summary>
    public void RefreshBattle(GameServer.Response ret,int status)
    {
        battleType = BattleType.Realtime;
        InitBattle(null);
        CountingDown = false;
        Waiting = false;
        UserData.Instance.InBattle = true;
        // Status 2 marks the opponent's playback as already finished, so OnPlayerFinish does not
        // wait for it.
        if(status == 2)
        {
            IsOppoPlayFinish = true;
        }
        // The BattleID is set here directly, and later replies must match it.
        BattleID = ret.Data["BattleId"].ToString();
        // int.Parse throws on a round that is missing or not a number.
        RecordPlayer.currRound = int.Parse(ret.Data["round"].ToString());
        if (ret.Data["DefendPlayer"]["Uid"].ToString() == UserData.Instance.Info.UID)
        {
            Attacker = Opponent;
            Defender = Myself;
        }
        Attacker.Init(ret.Data["AttackPlayer"]);
        Defender.Init(ret.Data["DefendPlayer"]);

        string firstUid = ret.Data["FirstUid"].ToString();
        bool bAttackerFirst = (firstUid == Attacker.UID);
        // Turn parity: when the attacker moved first, odd rounds are the attacker's. Example:
        // attacker first and round 3 gives 3 % 2 == 1, so it is the attacker's round; with the
        // defender first, round 3 is the defender's.
        RecordPlayer.IsAttackerRound = (RecordPlayer.currRound % 2 == (bAttackerFirst ? 1 : 0));

        Debug.Log("=======战斗断线重新初始化： 先手方为 " + (firstUid == Myself.UID ? "我" : "对方") + "  当前回合 " + RecordPlayer.currRound + "  当前状态 " + status);

        // A battle that is already finished gets an empty Result object, so OnPlayerFinish can
        // write Summary into it.
        m_n32BattleStatus = int.Parse(ret.Data["Win"].ToString());
        if (IsBattleFinished)
        {
            Result = LitJson.JsonMapper.ToObject("{}");
        }

        UISystem.Instance.OnLoadOK(gameObject);

        RealtimeBattleMessageParser.RequestUserControl(6);

        roundIndicator.Switch(IsMyRound, RecordPlayer.currRound);

        OnPlayerFinish();       
    }
    
    /// <summary>
    /// Plays a recorded reply the caller already has, with no callback, under the StageRecord type.
    /// </summary>
    public void PlayBattleRecord(GameServer.Response ret)
    {
        battleType = BattleType.StageRecord;
        InitBattle(null);

        OnBattleResult(ret);
    }
    
    /// <summary>
    /// Sends the player's cards as "stage" together with the stored UserCards and the current map
    /// step. Unlike the other turn senders, it does not check whether the battle is running.
    /// </summary>
    protected void EvilWaveManualBattle(string cardIDs)
    {
        WWWForm form = new WWWForm();
        UISystem.Instance.StartLoading(gameObject);
        form.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        form.AddField("CoordinateX", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.X);
        form.AddField("CoordinateY", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.Y);
        form.AddField("StepId", Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.StepInfo.StepId);
        form.AddField("UserCards", EvilWaveUserCards);
        form.AddField("isManual", ManualControl ? 1 : 0);
        form.AddField("battleid", BattleID);
        form.AddField("stage", cardIDs);
        GameServer.Instance.Request("evilWave.php?do=Battle", form, OnBattleResult);
    }

    /// <summary>
    /// Turn sender for the Stage and StageCounter types. It refuses turns only after the battle has
    /// finished, not before it starts.
    /// </summary>
    protected void MapManualBattle(string cardIDs)
    {
        if (IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("MapStageDetailId", CurrentStageID);
            form.AddField("isManual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);
            // Uses the same nightmare choice as StartStageBattle, so the turn reaches the script
            // that began the battle.
            GameServer.Instance.Request((CurrentStageIsNightmare ? "mapstagehard" : "mapstage") + ".php?do=Battle", form, OnBattleResult);
        }
    }

    protected void SeasonMapManualBattle(string cardIDs)
    {
        if (IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("MapStageDetailId", CurrentStageID);
            form.AddField("isManual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);
            GameServer.Instance.Request("seasonmapstage.php?do=Battle", form, OnBattleResult);
        }
    }

    protected void DLCMapManualBattle(string cardIDs)
    {
        if (IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("MapStageDetailId", CurrentStageID);
            form.AddField("isManual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);
            GameServer.Instance.Request("seasonmapstagedlc.php?do=Battle", form, OnBattleResult);
        }
    }

    protected void PalaceManualBattle(string cardIDs)
    {
        if (IsBattleFinished)
        {
            DebugLog.LogWarning("Palace when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("SceneId", CurrentStageID);
            form.AddField("isManual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);
            GameServer.Instance.Request("palace.php?do=Battle", form, OnBattleResult);
        }
    }

    /// <summary>
    /// Refuses a turn both before the first reply and after the end, then sends the cards with the
    /// stored BattleID.
    /// </summary>
    protected void DungeonManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("manual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);
            GameServer.Instance.Request("dungeon.php?do=FightManual", form, OnBattleResult);
        }
    }

    protected void ExplorersBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Explorers Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("isManual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);
            form.AddField("MissionId", CurrentMissionID);
            GameServer.Instance.Request("SecretLand.php?do=Battle", form, OnBattleResult);
        }

    }

    /// <summary>
    /// Async turn sender for the abyss battle. It builds the same wrapper as
    /// StartCrystalAbyssBattle, but without skin or deck merging, and the wrapper always goes to
    /// OnBattleResult, even when the request failed.
    /// </summary>
    protected async void CrytalAbyssBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Explorers Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            // The comma-separated ids are passed to the service as a string array.
            string [] ids = cardIDs.Split(',');
            
            
            var request = await AbyssServiceController.ContinueBattle(ManualControl,BattleID,ids );
            JsonData responseData = new JsonData();
            responseData.SetJsonType(JsonType.Object);
            responseData["status"] = request.status == 0 ? 1 : 0;
            responseData["message"] = request.error;
            UISystem.Instance.OnLoadOK(this.gameObject);
            // On failure the wrapper carries status 0 and the error message, with no data.
            if (request.success)
            {
                var body = LitJson.JsonMapper.ToObject(request.body.data.Value<string>());
                responseData["data"] = body["battle"];
                JsonData ExtData;
                if (responseData["data"].Contains("ExtData"))
                {
                    ExtData = responseData["data"]["ExtData"];
                }
                else
                {
                    ExtData = new JsonData();
                    ExtData.SetJsonType(JsonType.Object);
                }

                // ExtData is written back onto the battle only when the body has a "result".
                if (body.Contains("result"))
                {
                    ExtData["result"] = body["result"];
                    responseData["data"]["ExtData"] = ExtData;
                }
            }
            // Loading was already cleared above, before OnBattleResult runs.
            var response = new GameServer.Response();
            response.Init(responseData);
            OnBattleResult(response);
        }

    }

    protected void PVEManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("PVE Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("manual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);
            GameServer.Instance.Request("/pve.php?do=ManualFight", form, OnBattleResult);
        }
    }

    protected void MazeManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("manual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("MapStageDetailId", CurrentStageID);
            form.AddField("stage", cardIDs);
            GameServer.Instance.Request("maze.php?do=ManualBattle", form, OnBattleResult);
        }
    }

    protected void FreeBattleManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("manual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);
            GameServer.Instance.Request("arena.php?do=FreeFightManual", form, OnBattleResult);
        }
    }

    /// <summary>
    /// Only starts the loading screen; no request is sent, and ManualBattle has no PVP branch.
    /// </summary>
    protected void PVPManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
        }
        else
        {
            UISystem.Instance.StartLoading(gameObject);
        }
    }

    /// <summary>
    /// Hides the countdown and sends the realtime turn to Start2. A successful send also tells the
    /// peer that this side has finished its turn; the reply goes to OnBattleResult whether it
    /// succeeded or not.
    /// </summary>
    protected void RealtimeManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
        }
        else
        {
            CountingDown = false;
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("manual", ManualControl ? 1 : 0);
            form.AddField("battleid", BattleID);
            form.AddField("stage", cardIDs);

            // The peer is told first, so the message goes out before the new record starts
            // playing.
            GameServer.Instance.Request("br.php?do=Start2", form, (GameServer.Response ret) =>
            {
                if (ret.Success)
                {
                    RealtimeBattleMessageParser.RequestOperateFinish();
                }
                OnBattleResult(ret);
            });
        }
    }

    /// <summary>
    /// Single handler for every battle reply. Failures are handled first, then a win with no fight.
    /// Next it picks the background scene, sets the battle up on the first reply, and checks the id
    /// on later ones. It then stores status, record and cards, builds Result when the battle has
    /// finished, and finally plays the record, directly or after EnterBattle.
    /// </summary>
    protected virtual void OnBattleResult(GameServer.Response ret)
    {
        // A failure before the battle starts closes the window. A network error during a running
        // battle gives control back to the player so the turn can be sent again. Other errors
        // close the window, except during the battle guide, where a message box logs the player
        // out instead.
        if (!ret.Success)
        {
            DebugLog.Log("!!!!!!!");
            UISystem.Instance.OnLoadOK(gameObject);

            if (!IsBattleStart)
            {
                OnClose();
            }
            else
            {
                // The turn is not resent automatically; the player sends it again through
                // ManualBattle.
                if (ret.NetError)
                {
                    InManualControlling = true;
                }
                else
                {
					if(Singleton<GuideSystem>.Instance.IsBattleGuide())
					{
							GeneralMessageBoxController.Pop("HD_Guide_BattleError", "", (click)=>{
							GameClient.Instance.Logout();
						});
					}
					else
					{
                    OnClose();
					}
                }
            }

            return;
        }


        // An empty data block ends the battle without a result.
        if (ret.Data == null)
        {
            OnClose();
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }

        // The defender has no cards, so the battle is won without a fight: the award is shown in a
        // result box and the window closes once the box returns.
        if (ret.Data.Contains("defCardEmpty") && ret.Data["defCardEmpty"] != null && ret.Data["defCardEmpty"].ToString() == "1")
        {
            string coins = "0";
            string exp = "0";
            

            // Coins and Exp stay "0" unless ExtData.Award holds non-null values.
            if(ret.Data["ExtData"].Contains("Award"))
            {
                JsonData award = ret.Data["ExtData"]["Award"];

                if(award.Contains("Coins") && award["Coins"] != null)
                {
                    coins = award["Coins"].ToString();
                }

                if (award.Contains("Exp") && award["Exp"] != null)
                {
                    exp = award["Exp"].ToString();
                }
            }

            // The status is still taken from "Win", so the callback in OnClose reports it.
            m_n32BattleStatus = int.Parse(ret.Data["Win"].ToString());
            UISystem.Instance.OnLoadOK(gameObject);
            _winWithoutWar(coins, exp, () =>
            {
                OnClose();
            });

            return;
        }
        else
        {
            // The background is chosen on every reply, but only when isAutoBattle is false. The
            // forest is the default; a FightScenes entry hides it and turns on the scene given by
            // its letter. A letter other than A to D leaves the forest hidden and turns on
            // nothing.
            if (!isAutoBattle)
            {
                DebugLog.LogWarning("FightScenes is null!!!");
                GetComponentInParent<BattleGroundWindow>().m_Forest.SetActive(true);
                // ExtData must be an object, not an array, before its keys are read.
                if (ret.Data.Contains("ExtData") && ret.Data["ExtData"] != null && !ret.Data["ExtData"].IsArray && ret.Data["ExtData"].Contains("FightScenes"))
                {
                    string FightScenes = ret.Data["ExtData"]["FightScenes"].ToString();
                    DebugLog.LogWarning("BattleGroundID" + FightScenes);
                    DebugLog.LogWarning("CurrentStageID" + CurrentStageID);
                    GetComponentInParent<BattleGroundWindow>().m_Forest.SetActive(false);

                    // The letter is compared exactly, case included.
                    switch (FightScenes)
                    {
                        case "A":               //森林
                            GetComponentInParent<BattleGroundWindow>().m_Forest.SetActive(true);
                            break;
                        case "B":               //地牢
                            GetComponentInParent<BattleGroundWindow>().m_Dungeon.SetActive(true);
                            break;
                        case "C":               //灼热之地
                            GetComponentInParent<BattleGroundWindow>().m_Lava.SetActive(true);
                            break;
                        case "D":               //冰川
                            GetComponentInParent<BattleGroundWindow>().m_Glacier.SetActive(true);
                            break;
                        default: 
                            break;
                    }
                    // The guide tip is checked only when a FightScenes entry is present.
                    OnBattleGuide();
                }
            }

       }
       
     
        // True only for the first reply after InitBattle; it decides whether EnterBattle runs
        // before playback.
        bool bFirst = false;        

        if (!IsBattleStart)
        {
            bFirst = true;
        }

        bool bInit = true;

        UserData.Instance.InBattle = true;

        // First reply: store the battle id, make sure Myself is the side whose UID matches the
        // player, read the shared cast limit and the season, and set up both fighters. Any later
        // reply with another BattleId closes the window.
        if (string.IsNullOrEmpty(BattleID))
        {
            BattleID = ret.Data["BattleId"].ToString();
            if (UserData.Instance.Info != null)
            {
                // The sides are swapped only when user info is loaded; without it the player stays
                // the attacker.
                if (ret.Data["DefendPlayer"]["Uid"].ToString() == UserData.Instance.Info.UID)
                {
                    Attacker = Opponent;
                    Defender = Myself;
                }
            }
            // The shared counter shows 0 of the maximum until SetCastCounter updates it.
            if (ret.Data.Contains("max_share_casts"))
            {
                MaxShareCasts = (int)ret.Data["max_share_casts"];
                objSpellCastLimit.SetShare(0, MaxShareCasts);
            }
            if (ret.Data.Contains("season"))
            {
                Season = (int)ret.Data["season"];
            }

            Attacker.Init(ret.Data["AttackPlayer"]);
            Defender.Init(ret.Data["DefendPlayer"]);            
            DebugLog.Log("防守方英雄技能: " + Defender.HeroSpells?.ToJson());
            // A realtime client on the non-source side keeps the loading screen and asks the peer
            // to sync, using the first mover's UID.
            if (IsRealtimeBattle)
            {
                string firstUid = ret.Data["FirstUid"].ToString();
                Debug.Log("=======战斗初始化： 进攻方为 " + firstUid);
                if (!IsSource)
                {
                    bInit = false;
                    RealtimeBattleMessageParser.RequestSyncBattle(BattleID, firstUid);
                }
            }
            // The combat music starts only on the first reply, not on every turn.
            ResourceSystem.LoadAsync("Sound/bgm_combat", (asset) => {
				AudioSystem.PlayBGM(asset as AudioClip);
            });
        }
        else
        {
            // Replies for another battle are refused, which protects the stored record and cards.
            if (BattleID != ret.Data["BattleId"].ToString())
            {
                DebugLog.LogError("BattleId mismatched!");
                OnClose();
                return;
            }
        }

        // bInit is false only on the realtime non-source side, so the loading screen stays up
        // there.
        if (bInit)
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }

        // Each reply replaces the status, and the checks below read the new value.
        m_n32BattleStatus = int.Parse(ret.Data["Win"].ToString());
        m_pobjRecord = ret.Data["Battle"];

        // Self and enemy cards are taken from the side the player holds.
        if (IsMeAttacker)
        {
            // When the player attacks, the attacker's cards become the player's cards; otherwise
            // the roles are reversed.
            m_pobjSelfCard = ret.Data["AttackPlayer"]["Cards"];
            m_pobjEnemyCard = ret.Data["DefendPlayer"]["Cards"];
        }
        else
        {
            m_pobjSelfCard = ret.Data["DefendPlayer"]["Cards"];
            m_pobjEnemyCard = ret.Data["AttackPlayer"]["Cards"];
        }

        // Result is ExtData.result when present, otherwise ExtData itself. An empty ExtData array
        // becomes {} so that keys can be added, and a missing ExtData also gives {}.
        if (IsBattleFinished)
        { 
            if (ret.Data.Contains("ExtData"))
            {
                if(ret.Data["ExtData"].Contains("result"))
                {
                    Result = ret.Data["ExtData"]["result"];
                }
                else
                {
                    Result = ret.Data["ExtData"];
                    // A non-empty array stays an array, and then the opponent name below is not
                    // added.
                    if(Result.IsArray && Result.Count == 0)
                    {
                        Result = LitJson.JsonMapper.ToObject("{}");
                    }
                }
            }else{
            	Result = LitJson.JsonMapper.ToObject("{}");
            }

            // Award cards are added next to the other result fields.
            if (ret.Data.Contains("AwardCards"))
            {
                Result["AwardCards"] = ret.Data["AwardCards"];
            }
            if (UserData.Instance.Info != null)
            {
                // The opponent's nickname is stored when a side's UID starts with the player's
                // UID. The attacker is checked first.
                if (Attacker.UID.StartsWith(UserData.Instance.Info.UID) && Result.IsObject)
                {
                    Result["opponent"] = Defender.Nick;
                }
                else if (Defender.UID.StartsWith(UserData.Instance.Info.UID) && Result.IsObject)
                {
                    Result["opponent"] = Attacker.Nick;
                }
            }
        }

        // The simulated card placement is cleared unless the client runs in console mode.
        if (!GameClient.Instance.ConsoleMode)
        {
            Myself.ClearSimulateBattleCard();
        }

        // The first reply goes through EnterBattle, which subclasses may delay, for example to
        // show an intro; later replies play at once.
        if (bFirst)
        {
            EnterBattle(() =>
            {
                // Checks whether the Unity object was destroyed or the window began closing while
                // EnterBattle was still running, and if so skips playback.
                if (!this || IsClosing)
                {
                    return;
                }

                Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterBattleUI, Wrapper);

                RecordPlayer.Play(m_pobjRecord);
                RecordPlayer.CardMessage(m_pobjSelfCard, m_pobjEnemyCard);
            });
        }
        else
        {
            // Playback of a new turn replaces the current record with the one from this reply.
            RecordPlayer.Play(m_pobjRecord);
            RecordPlayer.CardMessage(m_pobjSelfCard, m_pobjEnemyCard);
        }

        // Subclass hook, then the guide event; both run on every reply, including the first,
        // before EnterBattle has finished.
        UpdateUIObjects();

        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.GetBattleResultOK, Wrapper);
    }

    /// <summary>
    /// Looks through the battle guide entries for the first one whose stage equals CurrentStageID.
    /// It shows the tip unless the map is a nightmare map, then shows the description box once per
    /// user and stage, 1.5 seconds later, with the battle paused. The fields are overwritten by
    /// every entry scanned, so they hold the matched entry's values when the box reads them.
    /// </summary>
    public void OnBattleGuide() {
     
        JsonData guides = UserData.Instance.BattleGUideDate;
        if (guides == null)
            return;
        for (int i = 0; i < guides.Count; i++)
        {           
            SkillName = guides[i]["title"].ToString();
            ImageUrl = guides[i]["image"].ToString();
            SkillDescription = guides[i]["description"].ToString();
            types = int.Parse(guides[i]["type"].ToString());

            stageid = guides[i]["stage"].ToString();
            string cont = guides[i]["id"].ToString();

            bool isNight;
            // For an id containing "_", the second part is checked as the map id. Example: "a_12"
            // checks map "12".
            if (cont.Contains("_"))
                isNight = UserData.UserMapStageManager.IsMapNightmare(cont.Split('_')[1]);
            else
                isNight = UserData.UserMapStageManager.IsMapNightmare(cont);         
            // Only the first matching entry counts, because every branch inside returns.
            if (CurrentStageID == stageid)
            {
                if (!isNight)
                    GetComponentInParent<BattleGroundWindow>().m_pobjBattleTip.SetActive(true);
                // The key is the player's UID joined with the stage id. A guide already shown, or
                // a nightmare map, ends the scan without a box.
                if (UserData.Instance.BattleGuideList.Contains(UserData.Instance.Info.UID + stageid) || isNight)
                    return;                   
                // Delayed by 1.5 seconds through NextTick. The key below is saved at once, so a
                // second reply in that time cannot queue a second box.
                GameClient.Instance.NextTick(() =>
                {
                    UISystem.Instance.CreateMessageBox(
                          "GUI/OpenUpWasteland/BattleDescription",
                           UILayer.ZOrder.Layer_MessageBox_Medium, (box) =>
                    {
                        Wrapper.Pause();
                        box.GetComponent<BattleDescription>().init(SkillName, SkillDescription, types, ImageUrl, (result) =>
                        {
                            if (result)
                            {
                                Wrapper.Resume();
                            }
                        });
                    });

                }, 1.5f);
                // Added and saved before the box appears, so the guide is marked as seen even if
                // the window closes during the delay.
                UserData.Instance.BattleGuideList.Add(UserData.Instance.Info.UID + stageid);
                UserData.Instance.SaveStageIDArray();
                return; 
            }
        }
    }

    /// <summary>
    /// Runs when a record has finished playing, and from RefreshBattle. A finished battle gets a
    /// Summary and its result; otherwise the player gets control, and in realtime only on the
    /// player's own turn after both sides have finished playing.
    /// </summary>
    public virtual void OnPlayerFinish()
    {
        if (IsBattleFinished)
        {
            // Result must already be an object here, which OnBattleResult and RefreshBattle make
            // sure of for finished battles.
            Result["Summary"] = new JsonData();
            Result["Summary"]["Rounds"] = RecordPlayer.currRound;
            Result["Summary"]["HeroHP"] = Myself.HP;
            Result["Summary"]["HeroHPRatio"] = Myself.HP / Myself.HPMax;

            ShowResult();
        }
        else
        {
            if (IsRealtimeBattle)
            {

                // Tells the peer that this client finished playing the current round.
                RealtimeBattleMessageParser.RequestPlayFinish((short)RecordPlayer.currRound);
                Action route = null;
                // route holds the action that NextTick returns, so the body can queue itself again
                // every 0.1 seconds until the opponent has finished too.
                route = GameClient.Instance.NextTick(() =>
                {
                    if (!IsOppoPlayFinish)
                    {
                        GameClient.Instance.NextTick(route, 0.1f);
                        return;
                    }
                    IsOppoPlayFinish = false;

                    // On the player's turn the countdown starts at TOTAL; on the opponent's turn
                    // the waiting bar is shown instead.
                    if (IsMyRound)
                    {
                        InManualControlling = true;
                        countdown = TOTAL;
                        CountingDown = true;

                        // A managed player places cards automatically as soon as the turn opens.
                        if (Managed)
                        {
                            ManagedBattle();
                        }
                    }
                    else
                    {
                        Waiting = true;
                        InManualControlling = false;
                    }
                });
            }
            else
            {
                // Outside realtime, the player may send the next turn at once, with no timer.
                InManualControlling = true;
            }
        }
    }

    /// <summary>
    /// Applies realtime status messages. For the player's own UID, 3 turns management on and plays
    /// at once if input is awaited, and 4 turns it off. For the opponent the codes map to the
    /// statuses below; surrender ends the battle in the player's favour.
    /// </summary>
    public void OnUserStatusChanged(string uid, int status)
    {
        if (uid == Myself.UID)
        {
            // If the player is waiting to act when management starts, the turn is played at once
            // instead of waiting for the timer.
            if (status == 3)
            {
                Myself.status = FighterBase.Status.Managed;
                Managed = true;
                if (InManualControlling)
                {
                    ManagedBattle();
                }
            }
            else if (status == 4)
            {
                Myself.status = FighterBase.Status.Normal;
                Managed = false;
            }
        }

        if (uid == Opponent.UID)
        {
            if (status == 1)    // on-line
            {
                // An online message leaves the opponent's Managed or Surrender status unchanged;
                // only Offline goes back to Normal.
                if (Opponent.status == FighterBase.Status.Offline)
                {
                    Opponent.status = FighterBase.Status.Normal;
                }
            }
            else if (status == 2)   // off-line
            {
                Opponent.status = FighterBase.Status.Offline;
            }
            else if (status == 3)   // managed
            {
                Opponent.status = FighterBase.Status.Managed;
            }
            else if (status == 4)   // not managed
            {
                Opponent.status = FighterBase.Status.Normal;
            }
            else if (status == 5)   // 对方认输
            {
                Opponent.status = FighterBase.Status.Surrender;

                // The player's side wins: 1 when the player attacks, 2 when the player defends.
                // Example: a defending player gets status 2, so IsMeWinner is true.
                m_n32BattleStatus = IsMeAttacker ? 1 : 2;

                RecordPlayer.Stop();
                ShowResult();
                return;
            }
            else if (status == 6)   //对方播放结束
            {
                // While the player is managed, control is requested with code 3.
                if (Myself.status == FighterBase.Status.Managed)
                {
                    RealtimeBattleMessageParser.RequestUserControl(3);
                }

                // Reports this side's playback as finished again, in case the opponent had not yet
                // received the earlier report.
                if (RecordPlayer.Finished)
                {
                    RealtimeBattleMessageParser.RequestPlayFinish((short)RecordPlayer.currRound);
                }
            }
        }
    }

    /// <summary>
    /// Sends the player's placed cards to the turn endpoint for battleType. Boss, Thief, Journey
    /// and the other types without a case send nothing, but still clear the flag and raise the
    /// guide event.
    /// </summary>
    public virtual void ManualBattle()
    {
        if (!InManualControlling)
        {
            return;
        }

        // StageCounter shares the Stage case, and LocalTest sends its turn with auto set to false.
        switch (battleType)
        {
            case BattleType.Stage:
			case BattleType.StageCounter:
                MapManualBattle(Myself.ManualBattleCards);
                break;

            case BattleType.Season:
                SeasonMapManualBattle(Myself.ManualBattleCards);
                break;
            case BattleType.DLC:
                DLCMapManualBattle(Myself.ManualBattleCards);
                break;

            case BattleType.Maze:
                MazeManualBattle(Myself.ManualBattleCards);
                break;

            case BattleType.FreeBattle:
                FreeBattleManualBattle(Myself.ManualBattleCards);
                break;

            case BattleType.Dungeon:
                DungeonManualBattle(Myself.ManualBattleCards);
                break;

            case BattleType.Realtime:
                RealtimeManualBattle(Myself.ManualBattleCards);
                break;
            case BattleType.PVE:
                PVEManualBattle(Myself.ManualBattleCards);
                break;
            
            case BattleType.Explorers:
                ExplorersBattle(Myself.ManualBattleCards);
                break;
            case BattleType.CrystalAbyssBattle:
                CrytalAbyssBattle(Myself.ManualBattleCards);
                break;

            case BattleType.Palace:
                PalaceManualBattle(Myself.ManualBattleCards);
                break;

            case BattleType.LocalTest:
                ContinueLocalTestBattle(Myself.ManualBattleCards, false);
                break;
            case BattleType.EvilWave:
               EvilWaveManualBattle(Myself.ManualBattleCards);
                break;
        }

        // Cleared after sending, so a second click or the countdown cannot send the same turn
        // twice.
        InManualControlling = false;
        
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickButtonManualBattle, Wrapper);
    }

    /// <summary>
    /// Switches the rest of the battle to automatic: ManualControl becomes false, so later requests
    /// send 0 for the manual flag. It does nothing in realtime battles, and unlike ManualBattle it
    /// does not require InManualControlling.
    /// </summary>
    public void AutoBattle()
    {
        if (IsRealtimeBattle)
        {
            return;
        }

        InManualControlling = false;
        ManualControl = false;

        // Same routing as ManualBattle, except that there is no Realtime branch and LocalTest is
        // sent with auto set to true.
        if (battleType == BattleType.Stage || battleType == BattleType.StageCounter)
        {
            MapManualBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.Season)
        {
            SeasonMapManualBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.DLC)
        {
            DLCMapManualBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.Maze)
        {
            MazeManualBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.FreeBattle)
        {
            FreeBattleManualBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.Dungeon)
        {
            DungeonManualBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.PVE)
        {
            PVEManualBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.Explorers)
        {
            ExplorersBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.CrystalAbyssBattle)
        {
            CrytalAbyssBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.Palace)
        {
            PalaceManualBattle(Myself.ManualBattleCards);
        }
        else if (battleType == BattleType.LocalTest)
        {
            // The test service is told this turn is automatic.
            ContinueLocalTestBattle(Myself.ManualBattleCards, true);
        }
        else if (battleType == BattleType.EvilWave)
        {
            EvilWaveManualBattle(Myself.ManualBattleCards);
        }

        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickButtonAutoBattle);
    }

    /// <summary>
    /// Lets the player's fighter place cards on its own, then sends them through ManualBattle once
    /// placement reports completion.
    /// </summary>
    public void ManagedBattle()
    {
        if (!InManualControlling)
        {
            return;
        }

        Myself.ManagedCardEnter(() =>
        {
            ManualBattle();
        });
    }

    /// <summary>
    /// Skips only a finished battle. It stops playback, shows the result and marks closing, but
    /// leaves navigation and the callback to OnClose.
    /// </summary>
    public void Skip()
    {
        if (IsBattleFinished && CanSkip)
        {
            RecordPlayer.Stop();
            ShowResult();
            // Set after ShowResult, so the result is shown before a pending EnterBattle callback
            // sees the flag.
            IsClosing = true;
        }
    }

    /// <summary>
    /// Ends the battle. Later calls find the callback already cleared and report nothing.
    /// </summary>
    public virtual void OnClose()
    {
        // Set first, so an EnterBattle callback still pending does not start playback.
        IsClosing = true;
        ResourceSystem.LoadAsync("Sound/bgm_main", (asset) => {
			AudioSystem.PlayBGM(asset as AudioClip);
        });
        

        // Unity's check on the object, so a destroyed window is not navigated.
        if (gameObject)
        {
            UISystem.Instance.Backward(gameObject);
        }

        UserData.Instance.InBattle = false;

        // Called at most once; a null callback, such as in realtime or local test battles, skips
        // it.
        if (m_pfuncCallback != null)
        {
            m_pfuncCallback(IsAttackerWin, Result);
            m_pfuncCallback = null;
        }
    }

    /// <summary>
    /// Runs in InitBattle for every Start, before any reply arrives.
    /// </summary>
    protected virtual void InitUIObjects()
    {
        // none
    }

    /// <summary>
    /// Runs after every reply has been handled, including the first.
    /// </summary>
    protected virtual void UpdateUIObjects()
    {
        // none
    }

    /// <summary>
    /// The default runs the callback at once; overrides may call it later or not at all.
    /// </summary>
    protected virtual void EnterBattle(Action callback)
    {
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Default does nothing and never calls onFinish.
    /// </summary>
    public virtual void BattleAreaFocusOn(int target, Action onFinish)
    {
        // none
    }

    /// <summary>
    /// Updates the round indicator for the current turn. Runes of both sides are tidied on every
    /// round but the first, and onFinish is called on the next tick.
    /// </summary>
    public virtual void SwitchNewRound(bool isBegining, Action onFinish)
    {
        roundIndicator.Switch(IsMyRound, RecordPlayer.currRound);

        // Skipped on the first round.
        if (!isBegining)
        {
            Attacker.TidyRune();
            Defender.TidyRune();
        }

        // Deferred to the next tick, so the indicator update is handled before the caller goes on.
        GameClient.Instance.NextTick(onFinish);
    }

    /// <summary>
    /// Default does nothing; subclasses show the result screen. Called from OnPlayerFinish, from a
    /// surrender and from Skip.
    /// </summary>
    protected virtual void ShowResult()
    {
        // none
    }

    /// <summary>
    /// Routes a chat line to the side whose UID matches; unknown UIDs are ignored.
    /// </summary>
    public void OnChatNotify(string uid, string content)
    {
        if (uid == Attacker.UID)
        {
            Attacker.ChatBox.Add(content);
        }
        else if (uid == Defender.UID)
        {
            Defender.ChatBox.Add(content);
        }
    }
    /// <summary>
    /// Shows the result box as a win with the given coins and experience, and calls call when any
    /// button is pressed. The user info and rank refresh messages are broadcast right after the box
    /// is requested, not after it closes.
    /// </summary>
    private void _winWithoutWar(string Coins, string Exp, Action call)
    {
        UISystem.Instance.CreateMessageBox("GUI/Battle/ResultBox/BattleResultBoxPrefab", (layer) =>
        {
            BattleResultBox box = layer.GetComponent<BattleResultBox>();
           
            MainInterface.Instace.isFightFail = false;
            // Convert.ToInt32 throws if a value is not a whole number; the caller's default "0"
            // converts to 0.
            box.SetCoins(Convert.ToInt32(Coins));
            box.SetExp(Convert.ToInt32(Exp));
            box.Init(true);
            box.SetCallback((num) => {
                if (call != null)
                {
                  
                    call();
                }
            });
           
        });
        // Sent at once, without waiting for the box to close.
        UISystem.Instance.BroadcastMessage("OnUpdateUserInfo");
        UISystem.Instance.BroadcastMessage("OnUpdaterank");
    }
}
