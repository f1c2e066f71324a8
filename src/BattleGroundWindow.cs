/*
 * Runs the battle screen's controls on top of the shared battle logic in BattleGroundBase.
 * InitUIObjects chooses the PVE button panel or the PVP button panel once, based on
 * IsRealtimeBattle. ProcessButtons then runs again from every Update, so button state follows the
 * start, finish, round and control flags. Click handlers either change local state (the
 * auto-battle lock, play speed, the chat tween, the contract panel) or send requests through
 * RealtimeBattleMessageParser. ShowResult fills a result box with rewards read from Result for
 * each battle type, and the window closes through OnClose when that box reports 0 or 1.
 */
using System;
using UnityEngine;
using static UISystem;

/// <summary>
/// Awake publishes the window in the static Instace field. OnLoad, InitUIObjects and
/// UpdateUIObjects are overrides of the base class, and Update refreshes the buttons after the base
/// per-frame step.
/// </summary>
public class BattleGroundWindow : BattleGroundBase
{
    /// <summary>
    /// Active only when IsRealtimeBattle is false; PVPControlPanel is its counterpart for realtime
    /// battles.
    /// </summary>
    public GameObject PVEControlPanel;
    /// <summary>
    /// Enabled only while InManualControlling is true. Two child sprites, bg_kaishigongji and
    /// bg_huihejieshu, swap on hasManualBattleCard.
    /// </summary>
    public UIButton m_pobjManualButton;         //手动战斗
    public UIButton m_pobjAutoButton;           //自动战斗
    /// <summary>
    /// Hidden at init and shown by ProcessButtons once the battle is finished. Its enabled state
    /// then follows CanSkip.
    /// </summary>
    public UIButton m_pobjSkipButton;           //跳过战斗
    /// <summary>
    /// The children speedx1 to speedx32 are toggled by setSpeedIcon, and the children must exist
    /// under those exact names.
    /// </summary>
    public UIButton m_pobjSpeedButton;          //倍速
    public UITexture Tex_Background;             //背景图

    // Operations during PVP battle
    public GameObject PVPControlPanel;          //pvp战斗按钮面板
    /// <summary>
    /// Shown while Managed is false, and m_pobjUnManagedButton is shown while it is true, so
    /// exactly one of the pair is visible after the battle starts.
    /// </summary>
    public UIButton m_pobjManagedButton;        //受控
    public UIButton m_pobjUnManagedButton;      //自控
    /// <summary>
    /// Clickable only on the local player's round. Its three children show attack, end of round, or
    /// opponent's round.
    /// </summary>
    public UIButton m_pobjFinishButton;         //结束回合
    public UIButton m_pobjSurrenderButton;      //认输
    /// <summary>
    /// Visible in realtime battles only while manual control is active and the local fighter has no
    /// active waiting card.
    /// </summary>
    public Effect m_pobjManualHint;             //手动战斗提示
    /// <summary>
    /// Deactivated in OnLoad before the base load runs.
    /// </summary>
    public GameObject m_pobjBattleTip;

    // Chat button
    public UIButton m_pobjButtonChat;
    /// <summary>
    /// Its authored to and from positions are read once in InitUIObjects as the hidden and shown
    /// spots, and OnClickChat then rewrites to and from on every click.
    /// </summary>
    public TweenPosition m_pobjChatInput;

    /// <summary>
    /// Opened by both contract click handlers and closed by OnReturn.
    /// </summary>
    public GameObject m_contractPanel; //契灵面板
    public GameObject m_Forest;
    public GameObject m_Dungeon;
    public GameObject m_Lava;
    public GameObject m_Glacier;

    /// <summary>
    /// ChatHide takes the tween's to value and ChatShow takes its from value. OnClickChat treats
    /// the panel as hidden whenever to equals ChatHide, so these must be captured before any click
    /// changes the tween.
    /// </summary>
    Vector3 ChatHide;
    Vector3 ChatShow;

    /// <summary>
    /// Backing field for cardsSpring. It stays null until OnLoad finds the spring on the cards
    /// panel.
    /// </summary>
    private SpringPosition _cardsSpring = null;
    /// <summary>
    /// The spring that slides the cards panel in BattleAreaFocusOn. Outside code can read it, but
    /// only this class and its subclasses can set it.
    /// </summary>
    public SpringPosition cardsSpring
    {
        get
        {
            return _cardsSpring;
        }
        protected set
        {
            _cardsSpring = value;
        }
    }


    /// <summary>
    /// Resets the tip and the auto flag before the base load, then looks up the spring after it. If
    /// the path BattleRegion/BattleArea/CardsPanel is missing, Find returns null and the
    /// GetComponent call throws.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {

        m_pobjBattleTip.SetActive(false);
        isAutoBattle = false;
        base.OnLoad(op);
        cardsSpring = transform.Find("BattleRegion/BattleArea/CardsPanel").GetComponent<SpringPosition>();
    }


    /// <summary>
    /// Calls the base per-frame step first, so ProcessButtons reads the battle flags as they stand
    /// after it.
    /// </summary>
    protected void Update()
    {
        base.Update();
        ProcessButtons();
    }
    /// <summary>
    /// Holds the most recently awakened window. Nothing in this class clears it.
    /// </summary>
    public static BattleGroundWindow Instace;
    void Awake()
    {
        Instace = this;
    }
    /// <summary>
    /// Sets the starting visibility for the chosen mode. ProcessButtons later changes some of these
    /// objects (skip, auto, managed/unmanaged, finish), so the values here are only the state
    /// before the battle starts.
    /// </summary>
    protected override void InitUIObjects()
    {
        // In realtime battles the opponent's deck is hidden.
        if (IsRealtimeBattle)
        {
            this.Opponent.DeckVisible = false;
        }
        // The naming is crossed on purpose: the tween's to is the hidden spot and its from is the
        // shown spot.
        ChatHide = m_pobjChatInput.to;
        ChatShow = m_pobjChatInput.from;
        // In PVE the chat input and the chat button are both turned off, because chat requests go
        // to the realtime server.
        if (!IsRealtimeBattle)
        {
            PVEControlPanel.SetActive(true);
            PVPControlPanel.SetActive(false);

            m_pobjAutoButton.gameObject.SetActive(true);
            m_pobjManualButton.gameObject.SetActive(true);
            m_pobjSkipButton.gameObject.SetActive(false);

            m_pobjChatInput.gameObject.SetActive(false);
            m_pobjButtonChat.gameObject.SetActive(false);
        }
        else
        {
            PVEControlPanel.SetActive(false);
            PVPControlPanel.SetActive(true);

            // Managed mode starts off, so only the managed button is shown until ProcessButtons
            // reads Managed.
            m_pobjManagedButton.gameObject.SetActive(true);
            m_pobjUnManagedButton.gameObject.SetActive(false);
            m_pobjFinishButton.gameObject.SetActive(true);

            m_pobjButtonChat.gameObject.SetActive(true);
        }
        // Applies stage locks and flag-driven states right away instead of waiting for the first
        // Update.
        ProcessButtons();
    }


    /// <summary>
    /// Shown only when IsExistEntry finds an entry-theme spell on the defender. Clicking it leads
    /// to OnAEntryTheme.
    /// </summary>
    public GameObject m_ButtonEntryTheme;

    /// <summary>
    /// Refreshes the entry-theme button each time the base asks for a UI update.
    /// </summary>
    protected override void UpdateUIObjects()
    {
        base.UpdateUIObjects();

        m_ButtonEntryTheme.SetActive(IsExistEntry());
    }



    /// <summary>
    /// Refreshes the buttons every frame. The PVE branch applies stage-based locks even before the
    /// battle starts, then returns until IsBattleStart is true. The realtime branch does nothing
    /// until the battle starts.
    /// </summary>
    protected void ProcessButtons()
    {
        if (!IsRealtimeBattle)
        {
            GameObject tempGameObject = null;
            string tempMethodName = null;

            // LocalTest battles skip the stage locks, so every button stays usable there.
            if (battleType != BattleType.LocalTest)
            {
                // A null Stages collection counts as having no stage record, which locks the skip
                // button.
                UserStage ustage = UserData.Instance.Stages == null ? null : UserData.Instance.Stages.GetStage("5");
                // The auto button is checked only inside this branch. It is locked only when stage
                // "5" and stage "2" both lack a star. For example, if stage "5" has 1 star,
                // neither lock applies, whatever stage "2" holds.
                if (ustage == null || ustage.Star < 1)
                {
                    Common.disabledBtn(m_pobjSkipButton.gameObject);

                    // Passes the name ShowSkipLockTip and this object, so the locked button is
                    // tied to the lock message in this class. tempGameObject and tempMethodName
                    // are passed by ref.
                    Common.setLevelfunctionName(m_pobjSkipButton.gameObject, "ShowSkipLockTip", this.gameObject, ref tempGameObject, ref tempMethodName);

                    ustage = UserData.Instance.Stages == null ? null : UserData.Instance.Stages.GetStage("2");
                    if (ustage == null || ustage.Star < 1)
                    {
                        Common.disabledBtn(m_pobjAutoButton.gameObject);
                        Common.setLevelfunctionName(m_pobjAutoButton.gameObject, "ShowAutoFightLockTip", this.gameObject, ref tempGameObject, ref tempMethodName);
                    }
                }
            }

            // The locks above are applied before this return, so they show before the battle
            // starts. The rest of the PVE branch needs a running battle.
            if (!IsBattleStart)
            {
                return;
            }

            if (InManualControlling)
            {
                m_pobjManualButton.isEnabled = true;
            }
            else
            {
                m_pobjManualButton.isEnabled = false;
            }

            // Both child objects must exist under these names, or Find returns null and the chain
            // throws.
            m_pobjManualButton.transform.Find("bg_kaishigongji").gameObject.SetActive(Myself.hasManualBattleCard);
            m_pobjManualButton.transform.Find("bg_huihejieshu").gameObject.SetActive(!Myself.hasManualBattleCard);
            // After the battle ends, the auto button is replaced by the skip button. This runs
            // every frame, so CanSkip can enable skip later.
            if (IsBattleFinished)
            {
                m_pobjAutoButton.gameObject.SetActive(false);
                m_pobjSkipButton.gameObject.SetActive(true);
                m_pobjSkipButton.isEnabled = CanSkip;
            }

        }
        else
        {
            if (!IsBattleStart)
            {
                return;
            }

            // Visibility follows the Managed flag every frame, so the button swaps once the
            // control change is reflected in Managed.
            m_pobjManagedButton.gameObject.SetActive(!Managed);
            m_pobjUnManagedButton.gameObject.SetActive(Managed);

            // On the local round, one of the first two sprites shows depending on
            // hasManualBattleCard. On the opponent's round both are hidden and bg_duishouhuihe
            // shows.
            m_pobjFinishButton.transform.Find("bg_kaishigongji").gameObject.SetActive(Myself.hasManualBattleCard && IsMyRound);
            m_pobjFinishButton.transform.Find("bg_huihejieshu").gameObject.SetActive(!Myself.hasManualBattleCard && IsMyRound);
            m_pobjFinishButton.transform.Find("bg_duishouhuihe").gameObject.SetActive(!IsMyRound);

            m_pobjFinishButton.isEnabled = IsMyRound;

            // The hint shows only while the player is in manual control and has no active waiting
            // card.
            m_pobjManualHint.gameObject.SetActive(InManualControlling && !Myself.hasActiveWaitingCard);
        }
    }

    //检查是否存在入场主题
    protected bool IsExistEntry()
    {
        // A null spell list means there is no entry theme, and an empty list also falls through to
        // false.
        if (Defender.HeroSpells == null)
        {
            return false;
        }

        // Returns true at the first spell whose text parses to an int between 25000 and 30000,
        // inclusive. For example, with spells [1200, 25010] the loop returns true at index 1. Text
        // that does not parse as an int throws FormatException.
        for (int j = 0; j < Defender.HeroSpells.Count; j++)
        {
            if (int.Parse(Defender.HeroSpells[j].ToString()) >= 25000 && int.Parse(Defender.HeroSpells[j].ToString()) <= 30000)
            {
                return true;
            }

        }
        return false;

    }



    /// <summary>
    /// Ignores clicks while AutoBattle_lock is set. The lock is released by set_AutoBattle_lock,
    /// which is queued through GameClient.Instance.NextTick with a 2.0 argument, so repeated taps
    /// in that window do not call AutoBattle again.
    /// </summary>
    protected void OnClickAutoBattle()
    {
        if (AutoBattle_lock)
        {
            return;
        }
        AutoBattle_lock = true;
        // IsAutoBattle takes the lock value, which is true at this point, and the isAutoBattle
        // field is also set to true.
        IsAutoBattle = AutoBattle_lock;
        isAutoBattle = true;
        AutoBattle();
        GameClient.Instance.NextTick(set_AutoBattle_lock, 2.0f);

    }
    /// <summary>
    /// True from an auto-battle click until the queued release runs. It is public, so other code
    /// can read or set it.
    /// </summary>
    public bool AutoBattle_lock;
    /// <summary>
    /// Callback queued by OnClickAutoBattle; it makes the auto button respond again.
    /// </summary>
    protected void set_AutoBattle_lock()
    {
        AutoBattle_lock = false;
    }
    protected void OnClickManualBattle()
    {

        // Sets isAutoBattle to true before handing control to ManualBattle in the base class.
        isAutoBattle = true;
        ManualBattle();
    }
    protected void OnClickSkip()
    {
        Skip();
    }

    /// <summary>
    /// Opens the battle description box. Wrapper pauses when the box is created and resumes only if
    /// the box reports true; a false result leaves the battle paused.
    /// </summary>
    protected void OnClickBattleTip()
    {

        UISystem.Instance.CreateMessageBox("GUI/OpenUpWasteland/BattleDescription", UILayer.ZOrder.Layer_MessageBox_Medium, (UIMessageBox box) =>
        {

            Wrapper.Pause();
            // Fills the box from the base's SkillName, SkillDescription, types and ImageUrl
            // fields.
            box.GetComponent<BattleDescription>().init(this.SkillName, this.SkillDescription, this.types, this.ImageUrl, (bool result) =>
                {
                    if (result)
                    {

                        Wrapper.Resume();

                    }
                });
        });
    }

    /// <summary>
    /// Steps the play speed X1 → X2 → X4 → X8 → X32 → X1. From X4 the cycle goes to X8 only in
    /// LocalTest battles or for card users; everyone else returns to X1 after X4. Any other speed
    /// value is left as is.
    /// </summary>
    protected void OnClickSpeed()
    {
        switch (RecordPlayer.PlaySpeed)
        {
            case BattleRecordPlayer.Speed.X1:
                RecordPlayer.PlaySpeed = BattleRecordPlayer.Speed.X2;
                break;
            case BattleRecordPlayer.Speed.X2:
                RecordPlayer.PlaySpeed = BattleRecordPlayer.Speed.X4;
                break;
            case BattleRecordPlayer.Speed.X4:
                if (battleType == BattleType.LocalTest || UserData.Instance.Info.isCardUser)
                    RecordPlayer.PlaySpeed = BattleRecordPlayer.Speed.X8;
                else RecordPlayer.PlaySpeed = BattleRecordPlayer.Speed.X1;
                break;
            case BattleRecordPlayer.Speed.X8:
                RecordPlayer.PlaySpeed = BattleRecordPlayer.Speed.X32;
                break;
            case BattleRecordPlayer.Speed.X32:
                RecordPlayer.PlaySpeed = BattleRecordPlayer.Speed.X1;
                break;
        }
        // Copies the chosen speed into the static speedRecord, which is shared by every player
        // instance. This happens even when the switch changed nothing.
        BattleRecordPlayer.speedRecord = RecordPlayer.PlaySpeed;
    }

    /// <summary>
    /// Turns on the icon child that matches speed and turns off the other four. A speed outside the
    /// five cases leaves all icons as they were.
    /// </summary>
    public void setSpeedIcon(BattleRecordPlayer.Speed speed)
    {
        switch (speed)
        {
            case BattleRecordPlayer.Speed.X1:
                m_pobjSpeedButton.transform.Find("speedx1").gameObject.SetActive(true);
                m_pobjSpeedButton.transform.Find("speedx2").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx4").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx8").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx32").gameObject.SetActive(false);
                break;
            case BattleRecordPlayer.Speed.X2:
                m_pobjSpeedButton.transform.Find("speedx1").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx2").gameObject.SetActive(true);
                m_pobjSpeedButton.transform.Find("speedx4").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx8").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx32").gameObject.SetActive(false);
                break;
            case BattleRecordPlayer.Speed.X4:
                m_pobjSpeedButton.transform.Find("speedx1").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx2").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx4").gameObject.SetActive(true);
                m_pobjSpeedButton.transform.Find("speedx8").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx32").gameObject.SetActive(false);
                break;
            case BattleRecordPlayer.Speed.X8:
                m_pobjSpeedButton.transform.Find("speedx1").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx2").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx4").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx8").gameObject.SetActive(true);
                m_pobjSpeedButton.transform.Find("speedx32").gameObject.SetActive(false);
                break;
            case BattleRecordPlayer.Speed.X32:
                m_pobjSpeedButton.transform.Find("speedx1").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx2").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx4").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx8").gameObject.SetActive(false);
                m_pobjSpeedButton.transform.Find("speedx32").gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Slides the cards panel so that card index target stays inside the visible area. It records
    /// target in BattleAreaFocusIndex and can call onFinish after the spring settles. Myself must
    /// be a Fighter, and cardsSpring must have been set in OnLoad.
    /// </summary>
    public override void BattleAreaFocusOn(int target, System.Action onFinish)
    {
        // Counts how many cells fit beside a 340-unit margin, minus one, with the result truncated
        // to an int and capped at 5. Example: width 1280 and cell width 150 give 940 / 150 = 6.27,
        // which truncates to 6, then 6 − 1 = 5.
        int frontCardNum = (int)((UISystem.Instance.Width - 340) / (Myself as Fighter).BattleCellWidth) - 1;
        if (frontCardNum > 5)
        {
            frontCardNum = 5;
        }
        this.BattleAreaFocusIndex = target;
        Vector3 vec = Vector3.zero;
        // Targets at or before frontCardNum use offset 0, which puts the panel back at its start.
        // Example: with frontCardNum 5 and cell width 150, target 7 gives x = −(7 − 5) × 150 =
        // −300.
        if (target > frontCardNum)
        {
            vec.x = -(target - frontCardNum) * (Myself as Fighter).BattleCellWidth;
        }
        // A callback from an earlier focus is fired right away and cleared, so the previous
        // caller's onFinish still runs instead of being replaced.
        if (cardsSpring.onFinished != null)
        {
            cardsSpring.onFinished(cardsSpring);
            cardsSpring.onFinished = null;
        }
        SpringPosition.Begin(cardsSpring.gameObject, vec, cardsSpring.strength);
        if (onFinish != null)
        {
            // The new callback clears itself first, so it runs once, then defers onFinish to the
            // next tick instead of calling it inside the spring's own callback.
            cardsSpring.onFinished = delegate (SpringPosition spring)
            {
                cardsSpring.onFinished = null;
                GameClient.Instance.NextTick(onFinish);
            };
        }
    }

    /// <summary>
    /// Opens the result box and fills it by battle type, then sets the close callback. The box's
    /// Init runs first with IsMeWinner. Each branch calls its own setters, and some re-initialise
    /// the box with Init2, Init3, Init4 or Init6. Most branches end with SetHint("0").
    /// </summary>
    protected override void ShowResult()
    {
        UISystem.Instance.CreateMessageBox("GUI/Battle/ResultBox/BattleResultBoxPrefab",
            (layer) =>
            {
                BattleResultBox msgBox = layer.GetComponent<BattleResultBox>();

                // A loss is flagged on MainInterface when that interface exists.
                if (!IsMeWinner && MainInterface.Instace != null)
                {
                    MainInterface.Instace.isFightFail = true;
                }
                msgBox.Init(IsMeWinner);
                // For stage battles, coins and exp are the sum of entries in Bonus, FirstBonusWin
                // and addBonus. Each entry looks like Coins_N or Exp_N. Example: Bonus [Coins_100,
                // Exp_20] plus FirstBonusWin [Coins_50] gives 150 coins and 20 exp. Entries with
                // any other prefix are ignored.
                if (battleType == BattleType.Stage || battleType == BattleType.StageCounter)
                {
                    int coins = 0;
                    int exp = 0;
                    // Bonus is read without a Contains check, unlike FirstBonusWin and addBonus
                    // below.
                    if (Result["Bonus"] != null && Result["Bonus"].Count > 0)
                    {
                        for (int i = 0; i < Result["Bonus"].Count; ++i)
                        {
                            string bonusTypeStr = Result["Bonus"][i].ToString();
                            if (bonusTypeStr.StartsWith("Coins"))
                            {
                                coins += int.Parse(bonusTypeStr.Replace("Coins_", ""));
                            }
                            else if (bonusTypeStr.StartsWith("Exp"))
                            {
                                exp += int.Parse(bonusTypeStr.Replace("Exp_", ""));
                            }
                        }
                    }
                    if (Result.Contains("FirstBonusWin") && Result["FirstBonusWin"].Count > 0)
                    {
                        for (int i = 0; i < Result["FirstBonusWin"].Count; ++i)
                        {
                            string bonusTypeStr = Result["FirstBonusWin"][i].ToString();
                            if (bonusTypeStr.StartsWith("Coins"))
                            {
                                coins += int.Parse(bonusTypeStr.Replace("Coins_", ""));
                            }
                            else if (bonusTypeStr.StartsWith("Exp"))
                            {
                                exp += int.Parse(bonusTypeStr.Replace("Exp_", ""));
                            }
                        }
                    }
                    if (Result.Contains("addBonus") && Result["addBonus"].Count > 0)
                    {
                        for (int i = 0; i < Result["addBonus"].Count; ++i)
                        {
                            string bonusTypeStr = Result["addBonus"][i].ToString();
                            if (bonusTypeStr.StartsWith("Coins"))
                            {
                                coins += int.Parse(bonusTypeStr.Replace("Coins_", ""));
                            }
                            else if (bonusTypeStr.StartsWith("Exp"))
                            {
                                exp += int.Parse(bonusTypeStr.Replace("Exp_", ""));
                            }
                        }
                    }
                    msgBox.SetCoins(coins);
                    msgBox.SetExp(exp);

                    // The target level is one past the current stars, or 1 when there is no
                    // record. Example: 2 stars with LevelCount 3 gives target 3, read at index 2.
                    // With 3 stars the target is 4, which is more than 3, so the hint is "0".
                    int targetLevel;
                    MapDataBase.StageData stageData = MapDataBase.Instance.GetStageData(CurrentStageID);
                    UserStage userStage = UserData.Instance.Stages.GetStage(CurrentStageID);
                    if (userStage == null)
                    {
                        targetLevel = 1;
                    }
                    else
                    {
                        targetLevel = userStage.Star + 1;
                    }
                    // A stage with a counter, or one whose levels are all cleared, gets hint "0".
                    // Otherwise a win shows the achievement text for the next level, with StarUp
                    // == 1 as the second argument, and a loss shows that level's hint.
                    if ((userStage != null && userStage.hasCounter) || (targetLevel > stageData.LevelCount))
                    {
                        msgBox.SetHint("0");
                    }
                    else if (IsAttackerWin)
                    {
                        msgBox.SetCondition(stageData.GetLevel(targetLevel - 1).AchievementText,
                            int.Parse(Result["StarUp"].ToString()) == 1);
                    }
                    else
                    {
                        msgBox.SetHint(stageData.GetLevel(targetLevel - 1).Hint);
                    }
                }
                else if (battleType == BattleType.Season || battleType == BattleType.DLC)
                {
                    int coins = 0;
                    int exp = 0;
                    if (Result["Bonus"] != null && Result["Bonus"].Count > 0)
                    {
                        for (int i = 0; i < Result["Bonus"].Count; ++i)
                        {
                            string bonusTypeStr = Result["Bonus"][i].ToString();
                            if (bonusTypeStr.StartsWith("Coins"))
                            {
                                coins += int.Parse(bonusTypeStr.Replace("Coins_", ""));
                            }
                            else if (bonusTypeStr.StartsWith("Exp"))
                            {
                                exp += int.Parse(bonusTypeStr.Replace("Exp_", ""));
                            }
                        }
                    }
                    if (Result.Contains("FirstBonusWin") && Result["FirstBonusWin"].Count > 0)
                    {
                        for (int i = 0; i < Result["FirstBonusWin"].Count; ++i)
                        {
                            string bonusTypeStr = Result["FirstBonusWin"][i].ToString();
                            if (bonusTypeStr.StartsWith("Coins"))
                            {
                                coins += int.Parse(bonusTypeStr.Replace("Coins_", ""));
                            }
                            else if (bonusTypeStr.StartsWith("Exp"))
                            {
                                exp += int.Parse(bonusTypeStr.Replace("Exp_", ""));
                            }
                        }
                    }
                    if (Result.Contains("addBonus") && Result["addBonus"].Count > 0)
                    {
                        for (int i = 0; i < Result["addBonus"].Count; ++i)
                        {
                            string bonusTypeStr = Result["addBonus"][i].ToString();
                            if (bonusTypeStr.StartsWith("Coins"))
                            {
                                coins += int.Parse(bonusTypeStr.Replace("Coins_", ""));
                            }
                            else if (bonusTypeStr.StartsWith("Exp"))
                            {
                                exp += int.Parse(bonusTypeStr.Replace("Exp_", ""));
                            }
                        }
                    }
                    msgBox.SetCoins(coins);
                    msgBox.SetExp(exp);

                    int targetLevel;
                    MapDataBase.StageData stageData = SeasonData.Instance.GetMapStage(CurrentStageID);
                    UserStage userStage = SeasonData.Instance.GetUserStage(CurrentStageID);
                    if (userStage == null)
                    {
                        targetLevel = 1;
                    }
                    else
                    {
                        targetLevel = userStage.Star + 1;
                    }
                    if ((userStage != null && userStage.hasCounter) || (targetLevel > stageData.LevelCount))
                    {
                        msgBox.SetHint("0");
                    }
                    else if (IsAttackerWin)
                    {
                        msgBox.SetCondition(stageData.GetLevel(targetLevel - 1).AchievementText,
                            int.Parse(Result["StarUp"].ToString()) == 1);
                    }
                    else
                    {
                        msgBox.SetHint(stageData.GetLevel(targetLevel - 1).Hint);
                    }
                }
                else if (battleType == BattleType.Maze)
                {
                    msgBox.SetCoins(int.Parse(Result["Award"]["Coins"].ToString()));
                    msgBox.SetExp(int.Parse(Result["Award"]["Exp"].ToString()));
                    msgBox.SetHint("0");
                }

                else if (battleType == BattleType.FreeBattle || battleType == BattleType.StageRecord || battleType == BattleType.Faction || battleType == BattleType.PeakArenaRecord)
                {
                    msgBox.SetCoins(0);
                    msgBox.SetExp(0);
                    msgBox.SetHint("0");
                }
                else if (battleType == BattleType.RankBattle)
                {
                    msgBox.SetCoins(int.Parse(Result["Award"]["Coins"].ToString()));
                    msgBox.SetExp(int.Parse(Result["Award"]["Exp"].ToString()));
                    msgBox.SetHint("0");
                }
                else if (battleType == BattleType.RankSeasionBattle)
                {
                    msgBox.SetCoins(int.Parse(Result["Award"]["Coins"].ToString()));
                    msgBox.SetExp(int.Parse(Result["Award"]["Exp"].ToString()));
                    msgBox.SetHint("0");
                }
                else if (battleType == BattleType.PeakArena)
                {
                    msgBox.SetCoins(int.Parse(Result["Award"]["Coins"].ToString()));
                    msgBox.SetExp(int.Parse(Result["Award"]["Exp"].ToString()));
                    msgBox.SetHint("0");
                    // Colours the win marker at the base's current win index, on the winner's
                    // side, with sprite deng-lv.
                    if (IsMeWinner)
                    {
                        m_myselfWinNum.GetChild(m_peakArenaMyWinNum).GetComponent<UISprite>().spriteName = "deng-lv";
                    }
                    else
                    {
                        m_opponentWinNum.GetChild(m_peakArenaOpponentWinNum).GetComponent<UISprite>().spriteName = "deng-lv";
                    }

                }
                else if (battleType == BattleType.Boss || battleType == BattleType.Thief)
                {
                    msgBox.SetCoins(int.Parse(Result["Award"]["Coins"].ToString()));
                    msgBox.SetExp(int.Parse(Result["Award"]["Exp"].ToString()));
                    // Boss battles add honor and set no hint here. Thief battles show a score and
                    // hint "0".
                    if (battleType == BattleType.Boss)
                    {
                        msgBox.SetHornor(int.Parse(Result["Award"]["Honor"].ToString()));
                    }
                    else
                    {
                        msgBox.SetThiefScore(int.Parse(Result["Award"]["score"].ToString()));
                        msgBox.SetHint("0");
                    }

                }
                else if (battleType == BattleType.Journey)
                {
                    msgBox.Init2(IsAttackerWin);
                    msgBox.SetCoins(int.Parse(Result["Award"]["Coins"].ToString()));
                    msgBox.SetExp(0);
                    msgBox.SetPoints(Result["Award"]["attackPoint"].ToString());
                    // The MVP cooldown is shown only when mvpCDTime is not zero.
                    if (int.Parse(Result["Award"]["mvpCDTime"].ToString()) != 0)
                    {
                        msgBox.SetT(int.Parse(Result["Award"]["mvpCDTime"].ToString()));
                    }
                    msgBox.SetHint("0");
                }
                else if (battleType == BattleType.Dungeon)
                {
                    msgBox.Init3(IsAttackerWin);
                    msgBox.SetCoins(int.Parse(Result["Award"]["Coins"].ToString()));
                    msgBox.SetExp(int.Parse(Result["Award"]["Exp"].ToString()));
                    msgBox.SetAnger(Result["Award"]["Anger"].ToString());
                    msgBox.SetHint("0");
                    // The trial-stone row is toggled by whether Award holds TrialStone, and its
                    // count is read only when it does.
                    bool SLZS = Result["Award"].Contains("TrialStone");
                    msgBox.SetSlzs(SLZS);
                    if (SLZS)
                    {
                        msgBox.SetSlzsNum(Result["Award"]["TrialStone"].ToString());
                    }
                }

                else if (battleType == BattleType.DevilTrials)
                {
                    msgBox.Init4(IsAttackerWin);
                    msgBox.SetCoins(int.Parse(Result["Award"]["Coins"].ToString()));
                    msgBox.SetExp(int.Parse(Result["Award"]["Exp"].ToString()));

                    // Only the first entry of Prop is shown, as an icon and a count.
                    if (Result["Award"].Contains("Prop"))
                    {
                        msgBox.SetMaterialIcon(Result["Award"]["Prop"][0]["PropId"].ToString());
                        msgBox.SetMaterialNum(Result["Award"]["Prop"][0]["Num"].ToString());
                        msgBox.SetMaterial(true);
                    }
                    else
                    {
                        msgBox.SetMaterial(false);
                    }

                    // MainInterface.isOldDevil decides between the EvidenceGlory value and the
                    // TrialCoins value.
                    if (!MainInterface.Instace.isOldDevil)
                    {
                        msgBox.SetRyzz(Result["Award"]["EvidenceGlory"].ToString());//入殓证章
                    }
                    else
                    {
                        msgBox.SetSlzz(Result["Award"]["TrialCoins"].ToString());
                    }
                    msgBox.SetHint("0");
                }
                else if (battleType == BattleType.Arenaking)
                {
                    msgBox.Init2(IsAttackerWin);
                    msgBox.SetCoins(0);
                    msgBox.SetExp(0);
                    msgBox.SetPoints(Result["Award"]["attackPoint"].ToString());
                    msgBox.SetHint("0");
                }
                else if (battleType == BattleType.Explorers)
                {
                    msgBox.Init6(IsAttackerWin);
                    msgBox.SetPoint(Result["Bonus"]["point"].ToString());
                }
                else if (battleType == BattleType.Realtime)
                {
                    // Calls Init with IsMeWinner a second time, then asks the server to end the
                    // realtime battle as the result box is filled.
                    msgBox.Init(IsMeWinner);
                    msgBox.SetCoins(0);
                    msgBox.SetExp(0);
                    msgBox.SetHint("0");

                    RealtimeBattleMessageParser.RequestBattleOver();
                }
                else if (battleType == BattleType.Palace)
                {
                    msgBox.SetHint("0");
                }
                else if (battleType == BattleType.EvilWave)
                {
                    // ImmediatelyCallback is set to false for EvilWave. Coins here count only
                    // NorMalAward entries with AwardType "1", and the coin row is set only when
                    // the total is above 0. Example: entries of type 1 worth 30 and 20 and one of
                    // type 2 give 50. The full award list is then passed to
                    // EvilWaveAward.ShowAward.
                    msgBox.ImmediatelyCallback = false;
                    if (Result.Contains("Awards") && Result["Awards"].IsObject)
                    {
                        if (Result["Awards"].Contains("NorMalAward"))
                        {
                            int coins = 0;
                            for (int i = 0; i < Result["Awards"]["NorMalAward"].Count; i++)
                            {
                                if (Result["Awards"]["NorMalAward"][i]["AwardType"].ToString() == "1")
                                {
                                    coins += int.Parse(Result["Awards"]["NorMalAward"][i]["AwardValue"].ToString());
                                }
                            }
                            if (coins > 0)
                            {
                                msgBox.SetCoins(coins);
                            }
                        }
                        EvilWaveAward.ShowAward(Result["Awards"], null, UILayer.ZOrder.Layer_MessageBox_Medium, 0f, new EvilWaveAwardDataHandler());
                    }
                }
                else if (battleType == BattleType.PVE || battleType == BattleType.PVERecord)
                {
                    // StarUp "0" shows the Condition text. A win in live PVE (not a record) passes
                    // true for the jump flag to SetHintPve, and a loss uses a plain hint. Any
                    // other StarUp shows the point bonus.
                    if (Result["StarUp"].ToString() == "0")
                    {
                        if (IsMeWinner)
                        {
                            bool jumpFunction = false;
                            if (battleType == BattleType.PVE)
                            {
                                jumpFunction = true;
                            }
                            msgBox.SetHintPve(Result["Condition"].ToString(), jumpFunction);
                        }
                        else
                        {
                            msgBox.SetHint(Result["Condition"].ToString());
                        }
                    }
                    else
                    {
                        msgBox.SetPveBP(Result["Bonus"]["point"].ToString());
                        msgBox.SetHint("0");
                    }
                }
                else
                {
                    msgBox.SetHint("0");
                }

                // Without Result, only the close callback is attached.
                if (Result == null)
                {
                    msgBox.SetCallback(delegate (int ret)
                    {
                        if (ret == 0 || ret == 1)
                        {
                            OnClose();
                        }
                    });
                }
                else
                {
                    // Fail tips for a PomptId are shown the first time that id is met. The id is
                    // then added to GetPomptIdList, so later results with the same id skip the
                    // tips. UIid takes the Jump value whenever PomptId is present.
                    if (Result.Contains("PomptId"))
                    {
                        UIid = Result["Jump"].ToString();
                        if (UserData.Instance.GetPomptIdList.Count == 0)
                        {
                            msgBox.hasFailTips = true;

                            // The banner texture loads asynchronously from Banner_ plus the Banner
                            // value. The message text is set at once, before the texture arrives.
                            if (Result.Contains("Banner"))
                            {

                                string Url = Result["Banner"].ToString();

                                ResourceSystem.LoadAsync("GUI/Battle/ResultBox/FailTips/Banner_" + Url, (UnityEngine.Object tex) =>
                                {
                                    msgBox.texturetips.mainTexture = tex as Texture;
                                });

                                msgBox.bannertips.text = Result["Msg"].ToString();
                                Debug.LogWarning("==================" + msgBox.bannertips.text);
                            }
                            UserData.Instance.GetPomptIdList.Add(Result["PomptId"].ToString());
                        }
                        else
                        {
                            if (UserData.Instance.GetPomptIdList.Contains(Result["PomptId"].ToString()))
                            {
                                Debug.LogWarning("have");
                            }
                            else
                            {

                                msgBox.hasFailTips = true;

                                if (Result.Contains("Banner"))
                                {

                                    string Url = Result["Banner"].ToString();

                                    ResourceSystem.LoadAsync("GUI/Battle/ResultBox/FailTips/Banner_" + Url, (UnityEngine.Object tex) =>
                                    {
                                        msgBox.texturetips.mainTexture = tex as Texture;
                                    });

                                    msgBox.bannertips.text = Result["Msg"].ToString();
                                }
                                Debug.LogWarning("==================" + msgBox.bannertips.text);
                                UserData.Instance.GetPomptIdList.Add(Result["PomptId"].ToString());
                            }
                            // Saves the id list after the seen-id check in this branch.
                            UserData.Instance.SavePomptIDArray();
                        }
                    }

                    // A Tips value replaces whatever hint the battle-type branch set, because this
                    // SetHint call comes last.
                    if(Result.Contains("Tips"))
                    {
                        msgBox.SetHint(Result["Tips"].ToString());
                    }


                    // Return values 0 and 1 close the window; any other value leaves it open.
                    msgBox.SetCallback(delegate (int ret)
                    {
                        if (ret == 0 || ret == 1)
                        {
                            OnClose();
                        }
                    });
                }
            });
    }

    /// <summary>
    /// Sends a control request based on the current status. Other statuses send nothing. The
    /// managed/unmanaged buttons change later through the Managed flag read in ProcessButtons.
    /// </summary>
    protected void OnClickManaged()
    {
        if (Myself.status == FighterBase.Status.Normal)
        {
            RealtimeBattleMessageParser.RequestUserControl(3);   // ask server to auto control me
        }
        else if (Myself.status == FighterBase.Status.Managed)
        {
            RealtimeBattleMessageParser.RequestUserControl(4);   // cancel the auto control of me
        }
    }

    /// <summary>
    /// Asks for confirmation first. Only result 1 surrenders: it sends request 5, marks the local
    /// fighter as surrendered, and sets m_n32BattleStatus to 2 when IsMeAttacker is true or 1
    /// otherwise. It then stops playback and shows the result without waiting for the server.
    /// </summary>
    protected void OnClickSurrender()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
            (layer) =>
            {
                AgreeCancelBox msgBox = layer.GetComponent<AgreeCancelBox>();
                msgBox.Init("realtimebattle_confirm_surrender");
                msgBox.SetCallback(delegate (int result)
                {
                    if (result == 1)
                    {
                        RealtimeBattleMessageParser.RequestUserControl(5);

                        Myself.status = FighterBase.Status.Surrender;
                        m_n32BattleStatus = (IsMeAttacker ? 2 : 1);
                        RecordPlayer.Stop();
                        ShowResult();
                    }
                });
            });
    }


    /// <summary>
    /// Plays the chat input toward the shown or the hidden spot, depending on whether its current
    /// target is the hidden spot.
    /// </summary>
    protected void OnClickChat()
    {
        if (m_pobjChatInput.to == ChatHide)
        {
            m_pobjChatInput.gameObject.SetActive(true);
            // Clears any pending hide callback, so a hide still in progress cannot deactivate the
            // panel after it reopens.
            m_pobjChatInput.onFinished = null;
            m_pobjChatInput.to = ChatShow;
        }
        else
        {
            m_pobjChatInput.to = ChatHide;
            // The panel is deactivated only after the hide tween finishes, and the callback
            // removes itself.
            m_pobjChatInput.onFinished = delegate(UITweener tween)
            {
                m_pobjChatInput.onFinished = null;
                m_pobjChatInput.gameObject.SetActive(false);
            };
        }

        // Starting from the current position lets a click during a tween reverse smoothly from
        // where the panel is instead of jumping.
        m_pobjChatInput.from = m_pobjChatInput.transform.localPosition;
        m_pobjChatInput.Reset();
        m_pobjChatInput.Play(true);
    }


    /// <summary>
    /// Ignores empty input. Otherwise it sends the text and clears the field.
    /// </summary>
    protected void OnChatSubmit()
    {
        UIInput input = m_pobjChatInput.gameObject.GetComponentInChildren<UIInput>();
        if (string.IsNullOrEmpty(input.text))
        {
            return;
        }
        // Angle brackets are escaped before link processing, so typed markup is sent as text. For
        // example, <b> becomes &lt;b&gt;.
        RealtimeBattleMessageParser.RequestChat(ChatUI.ProcessLink(input.text.Replace("<", "&lt;").Replace(">", "&gt;")));
        input.text = "";
    }
    //我方的妖灵点击
    protected void OnContract_my()
    {
        // Both the own-side and enemy-side handlers open the same panel.
        m_contractPanel.SetActive(true);
    }

    //敌方妖灵点击
    protected void OnContract_enemy()
    {
        m_contractPanel.SetActive(true);
    }
    //返回
    protected void OnReturn()
    {
        m_contractPanel.SetActive(false);
    }

    protected void ShowAutoFightLockTip()
    {
        // Pops the lock message with "1-2" as its argument. ProcessButtons ties this to the auto
        // button when stage "2" has no star.
        GeneralMessageBoxController.Pop("ui_battle_lockFunctionTip", new string[] { "1-2" }, null);
    }

    protected void ShowSkipLockTip()
    {
        // Pops the same lock message with "1-5" for the skip button, which is locked while stage
        // "5" has no star.
        GeneralMessageBoxController.Pop("ui_battle_lockFunctionTip", new string[] { "1-5" }, null);
    }

    /// <summary>
    /// Opens the entry-theme window and passes the defender's hero spells to it. Nothing happens
    /// when the spell list is null.
    /// </summary>
    protected void OnAEntryTheme()
    {
        if (Defender.HeroSpells != null)
        {
            UISystem.Instance.CreateWindow("GUI/StarExpedition/StarExpeditionBattleEntry", (UIWindow layer) =>
            {
                layer.GetComponent<StarExpeditionBattleEntry>().SetEntryTheme(Defender.HeroSpells);
            });
        }
    }
}
