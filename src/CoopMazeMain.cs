/*
 * Runs the co-op maze screen, where a team moves through a shared map, fights monsters and races a
 * timer. Init (which also asks the fight server to start) or Join loads maze state from the
 * towerdup InTower request into CreateMaze; that state seeds the child map, stamina and elapsed
 * time, and Update then advances them every frame. Local moves, battles, revives and chat go to
 * the HTTP server, are applied to the map, and are broadcast as SyncData ops 1 to 4;
 * OnSyncStatusNotify applies other players' broadcasts. finishStatus is only set in
 * FinishAndShowResult, which keeps the first nonzero status and opens the result box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class CoopMazeMain : UIWindow
{
  public UILabel labelMazeName;
  public UILabel labelBoss;
  public UILabel labelElite;
  public UILabel labelMob;
  public UILabel labelTime;
  public UILabel labelMembers;
  public UILabel labelStamina;
  public UIButton btnRefresh;
  public CoopMazeMainChatInput objChatInput;
  public GameObject chatObj;

  /// <summary>
  /// hallId is sent as "did" and tid as "tid" in every towerdup request; roomId is only used for
  /// the fight-server quit requests.
  /// </summary>
  public short hallId { get; protected set; }  
  public int tid { get; protected set; }
  public int roomId { get; protected set; }
  /// <summary>
  /// 0 means still running, 1 a win and 2 a failure, matching isWin and isFailed.
  /// </summary>
  public int finishStatus { get; protected set; }
  public bool isFinish { get { return finishStatus > 0; } }
  public bool isWin { get { return finishStatus == 1; } }
  public bool isFailed { get { return finishStatus == 2; } }
  public int reviveCost { get; protected set; }
  
  public CoopMazeMap map { get; protected set; }
  /// <summary>
  /// Holds the last InTower response and stays null until CreateMaze runs, so the getters that read
  /// it throw if used earlier; Update checks for null first.
  /// </summary>
  JsonData data;

  /// <summary>
  /// Null means the award has not been fetched yet; a JsonData(false) marks a failed Award request
  /// and is turned back into null before the result box gets it.
  /// </summary>
  JsonData awardData;

  public int nBossMax { get { return (int)data["MonsterNum"]["BossNum"]; } }
  public int nEliteMax { get { return (int)data["MonsterNum"]["EliteNum"]; } }
  public int nMobMax { get { return (int)data["MonsterNum"]["EasyNum"]; } }
  public int nStaminaMax { get { return (int)data["StaMax"]; } }
  /// <summary>
  /// Stamina regained per second; Update multiplies it by unscaled frame time.
  /// </summary>
  public int nStanimaRate { get { return (int)data["StaSec"]; } }
  public int nStaminaConsume { get { return (int)data["StaMove"]; } }

  /// <summary>
  /// Kept as a float so fractional regeneration adds up between frames; the label shows it
  /// truncated.
  /// </summary>
  public float fStanima { get; protected set; }
  public bool bRegenStanima { get; protected set; }
  public float fElapse { get; protected set; }
  public int nTotal { get { return (int)data["PeriodTime"]; } }
  /// <summary>
  /// Latches the time-out so CheckOver is started only once; from then on CheckOver reschedules
  /// itself.
  /// </summary>
  public bool over { get; protected set; }

  protected override void OnLoad(UISystem.Navigation op)
  {
    // Keeps the loading state until OnLoadOK is called from the InTower callback in Init or Join.
    op.startLoading = true;
    map = GetComponentInChildren<CoopMazeMap> ();
    map.Create();
    objChatInput.Init(OnClickSendChat);
  }

  /// <summary>
  /// Needs at least one uid: the ids are joined with trailing underscores and the last one removed,
  /// e.g. {"a","b"} gives "a_b_" then "a_b"; with no ids Remove(-1) throws.
  /// </summary>
  public void Init(JsonData mazeInfo, short hallId, int roomId, int tid, string[] uids)
  {
    this.hallId = hallId;
    this.roomId = roomId;
    this.tid = tid;
    labelMazeName.text = mazeInfo["name"].ToString();
    var form = new WWWForm();
    form.AddField("did", hallId);
    form.AddField("tid", tid);
    string szUids = "";
    foreach (var id in uids)
    {
      szUids = szUids + id + "_";
    }
    szUids = szUids.Remove(szUids.Length - 1);
    form.AddField("uids", szUids);
    // Placeholder price shown in the revive box until GetReviveCost returns the server value after
    // a death.
    reviveCost = 20;
    GameServer.Instance.Request("towerdup.php?do=InTower", form, ret =>
      {
        if (!ret.Success)
        {
          UISystem.Instance.OnLoadOK(gameObject);
          UISystem.Instance.Backward(gameObject);
          return;
        }
        // The start message carries the same phpTeamID, towerId and name keys that Join reads back
        // from teamInfo.
        var start = new JsonData();
        start["phpTeamID"] = tid;
        start["towerId"] = hallId;
        start["name"] = mazeInfo["name"];
        CoopMazeMessageParser.RequestStartFight(start.ToJson());
        CreateMaze(ret.Data);
      });
  }

  public void Join(int roomId, string teamInfo)
  {
    this.roomId = roomId;
    var jd = JsonMapper.ToObject(teamInfo);
    tid = (int)jd["phpTeamID"];
    // towerId comes back as an int JSON value, so it is cast to int before narrowing to short.
    hallId = (short)(int)jd["towerId"];
    if (jd.Contains("name"))
    {
      labelMazeName.text = jd["name"].ToString();
    }
    var form = new WWWForm();
    form.AddField("tid", tid);
    form.AddField("did", hallId);
    GameServer.Instance.Request("towerdup.php?do=InTower", form,
      ret =>
      {
        if (!ret.Success)
        {
          UISystem.Instance.OnLoadOK(gameObject);
          UISystem.Instance.Backward(gameObject);
          return;
        }
        CreateMaze(ret.Data);
      });
  }

  private void CreateMaze(JsonData data)
  {
    // Also reached from OnClickRefresh, so every refresh overwrites stamina and elapsed time with
    // the server's values.
    UISystem.Instance.OnLoadOK(gameObject);
    this.data = data;
    fStanima = (int)data["Sta"];
    fElapse = (int)data["HasInTime"];
    bRegenStanima = true;
    map.Init(data);
    UpdateTime();
    UpdateStatistic();
    DisableRefreshButton(10);
    // A nonzero IsFinish means the maze has already ended, so the result is shown straight away.
    if (!data["IsFinish"].Equals(0))
    {
      OnMazeStatusChanged((int)data["IsFinish"]);
    }
  }

  void Update()
  {
    base.Update();
    if (data != null)
    {
      // The clock stops once the maze is finished, but stamina still regenerates and the labels
      // keep updating.
      if (!isFinish)
      {
        fElapse += Time.unscaledDeltaTime;
        // For example, with PeriodTime 600 the first frame where fElapse reaches 600 sets over and
        // starts polling via CheckOver.
        if (fElapse >= nTotal && !over)
        {
          over = true;
          CheckOver();
        }
      }
      if (bRegenStanima)
      {
        // With StaSec 2 and a 0.5 s frame, stamina rises by 1; the clamps below keep it between 0
        // and StaMax, including after OnGainStanima or a move cost.
        fStanima += nStanimaRate * Time.unscaledDeltaTime;
      }
      if (fStanima > nStaminaMax)
      {
        fStanima = nStaminaMax;
      }
      if (fStanima < 0) fStanima = 0;
      UpdateTime();
    }
  }

  void UpdateTime()
  {
    // 125.7 seconds shows as "02:05".
    labelTime.text = ((int)(fElapse / 60)).ToString("00") + ":" + ((int)(fElapse % 60)).ToString("00");
    labelStamina.text = ((int)fStanima).ToString() + "/" + nStaminaMax.ToString();
    labelMembers.text = map.nMemberCount.ToString();
  }

  void UpdateStatistic()
  {
    labelBoss.text = map.nBossCount.ToString() + "/" + nBossMax.ToString();
    labelElite.text = map.nEliteCount.ToString() + "/" + nEliteMax.ToString();
    labelMob.text = map.nMobCount.ToString() + "/" + nMobMax.ToString();
  }

  public void DisableRefreshButton(int cd)
  {
    btnRefresh.isEnabled = false;
    // Cancelling first restarts the cooldown instead of stacking several pending enables.
    CancelInvoke("EnableRefreshButton");
    Invoke("EnableRefreshButton", cd);
  }

  private void EnableRefreshButton()
  {
    btnRefresh.isEnabled = true;
  }

  private void QuitMaze()
  {
    // Leaves the fight room first; once the HTTP quit answers, the window closes and the window
    // now on top gets QuitRoomToHall, which it may ignore.
    CoopMazeMessageParser.RequestQuitFight(roomId);
    var form = new WWWForm();
    form.AddField("tid", tid);
    form.AddField("did", hallId); 
    UISystem.Instance.StartLoading(this.gameObject);
    GameServer.Instance.Request("towerdup.php?do=Quit", form, ret =>
      {
        UISystem.Instance.OnLoadOK(gameObject);
        UISystem.Instance.Backward(gameObject);
        UISystem.Instance.TopWindow.SendMessage("QuitRoomToHall", SendMessageOptions.DontRequireReceiver);
      });
  }

  private void GetReviveCost()
  {
    var form = new WWWForm();
    form.AddField("did", hallId);
    form.AddField("tid", tid);
    // On failure it asks again at once and keeps retrying until a Cash value arrives.
    GameServer.Instance.RequestNoFilter("towerdup.php?do=GetReviveCash", form,
      ret =>
        {
          if (!ret.Success)
          {
            GetReviveCost();
            return;
          }
          reviveCost = (int)ret.Data["Cash"];
        });
  }

  private void CheckOver()
  {
    var form = new WWWForm();
    form.AddField("tid", tid);
    form.AddField("did", hallId);
    UISystem.Instance.StartLoading(gameObject);
    GameServer.Instance.RequestNoFilter("towerdup.php?do=RecoverSta", form,
      ret =>
      {
        UISystem.Instance.OnLoadOK(gameObject);
        // Only a non-network failure with status 2 counts as the maze being lost; success or any
        // other error schedules another check in 10 seconds.
        if (!ret.Success && !ret.NetError && ret.Status == 2)
        {
          FinishAndShowResult(2);
        }
        else
        {
          Invoke("CheckOver", 10.0f);
        }
      });
  }

  private void FinishAndShowResult(int status)
  {
    // Zero is not a finished state, and once finished the status is never overwritten, so the
    // result box opens only once.
    if (status == 0) return;
    if (isFinish) return;
    finishStatus = status;
    ShowResult();
  }

  private void ShowResult()
  {
    // Retries on the next tick until this window is on top again, for example after a battle
    // window closes, so the box does not open beneath another window.
    if (UISystem.Instance.TopWindow != this)
    {
      GameClient.Instance.NextTick(ShowResult);
      return;
    }
    // On a win, rewards are fetched once and ShowResult runs again from the callback.
    if (isWin && awardData == null)
    {
      var form = new WWWForm();
      form.AddField("did", hallId);
      form.AddField("tid", tid);
      UISystem.Instance.StartLoading(gameObject);
      GameServer.Instance.Request("towerdup.php?do=Award", form,
        ret => {
          UISystem.Instance.OnLoadOK(gameObject);
          if (ret.Success)
          {
            awardData = ret.Data;
          }
          // RPC 失败设为false, 只是为了界面显示获得奖励为0
          else
          {
            awardData = new JsonData(false);
          }
          ShowResult();
        });
      return;
    }
    if (awardData != null && awardData.Equals(false))
    {
      awardData = null;
    }
    UISystem.Instance.CreateMessageBox("GUI/CoopMaze/CoopMazeResultBox", layer => 
    {
      // Any button on the result box leaves the fight room and returns to the hall.
      layer.SetCallback(click => {
        CoopMazeMessageParser.RequestQuitFight(roomId);
        UISystem.Instance.Backward(gameObject);
        UISystem.Instance.TopWindow.SendMessage("QuitRoomToHall", SendMessageOptions.DontRequireReceiver);
      });
      (layer as CoopMazeResultBox).Init(isWin, fElapse, awardData);
    });
  }

  public override void OnEscape()
  {
    OnClickBackWard();
  }


  public void OnSyncStatusNotify(CoopMazeMessageParser.SyncData data)
  {
    JsonData param = null;
    // Op 1 is chat with plain text in param2; the other ops carry the sender's JSON response,
    // whose "data" field goes to the map.
    if (data.op != 1)
    {
      param = JsonMapper.ToObject(data.param2);
    }
    switch (data.op)
    {
      case 1: 
        map.OnUserSpeak(data.uid, data.param2); 
        break;
      case 2:
        // The sender already applied its own change in the local callback, so its echo is skipped.
        if (data.uid == UserData.Instance.Info.UID) break;
        map.OnUserMove(param["data"]); 
        break;
      case 3:
        if (data.uid == UserData.Instance.Info.UID) break;
        map.OnUserBattle(param["data"]);
        break;
      case 4:
        if (data.uid == UserData.Instance.Info.UID) break;
        map.OnUserRevive(param["data"]); 
        break;
      default:
        break;
    }
  }

  private void OnFightQuitNotify(string uid)
  {
    map.OnUserRemove(uid);
  }

  public void OnFightFinishNotify(string info)
  {
    FinishAndShowResult(1);
  }
  #region Click Event

  private void OnClickHeroMove(CoopMazeMap.Direction direct)
  {
    if (!map.me.canMove)
    {
      return;
    }
    // Stepping into a monster's cell starts a battle instead of a move.
    var next = map.me.grid.Next(direct);
    if (next.item != null && next.item.isMonster)
    {
      OnClickMonster(next);
      return;
    }    
    var form = new WWWForm();
    form.AddField("did", hallId);
    form.AddField("tid", tid);
    // Direction is sent 1-based.
    form.AddField("type", (int)direct+1);
    form.AddField("cseat", map.me.grid.index);
    form.AddField("nseat", map.me.grid.Next(direct).index);
    UISystem.Instance.StartLoading(gameObject);
    GameServer.Instance.Request("towerdup.php?do=Move", form, ret =>
      {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
          return;
        }
        // Stamina is charged only after the server accepts the move, and the whole response is
        // broadcast as op 2 for other players' OnUserMove.
        fStanima -= nStaminaConsume;
        map.OnUserMove(ret.Data);  
        var syncData = new CoopMazeMessageParser.SyncData();
        syncData.op = 2;
        syncData.param1 = 1;
        syncData.param2 = ret.ToJson();
        CoopMazeMessageParser.RequestSyncStatus(syncData);
      });
  }

  public void OnGainStanima(int num)
  {
    fStanima += num;
  }

  void OnClickMonster(CoopMazeMap.Grid next)
  {
    // A monster already in a battle cannot be attacked again.
    if (next.item.fighting)
    {
      return;
    }
    var form = new WWWForm();
    form.AddField("did", hallId);
    form.AddField("tid", tid);
    form.AddField("siteid", next.index);
    UISystem.Instance.StartLoading(gameObject);
    GameServer.Instance.Request("towerdup.php?do=Battle", form,
      ret =>
      {
        if (!ret.Success)
        {
          UISystem.Instance.OnLoadOK(gameObject);
          return;
        }
        fStanima -= nStaminaConsume;
        // A death fetches the revive price now, so OnHeroDie can show it.
        if ((bool)ret.Data["ExtData"]["IsDie"])
        {
          GetReviveCost();
        }
        map.OnUserBattle(ret.Data);
        // The broadcast copy drops the Battle, AttackPlayer and DefendPlayer data; the full
        // response still goes to the battle replay below.
        var sync = JsonMapper.ToObject(ret.ToJson());
        sync["data"]["Battle"] = null;
        sync["data"]["AttackPlayer"] = null;
        sync["data"]["DefendPlayer"] = null;
        var syncData = new CoopMazeMessageParser.SyncData();
        syncData.op = 3;
        syncData.param1 = 1;
        syncData.param2 = sync.ToJson();
        CoopMazeMessageParser.RequestSyncStatus(syncData);

        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround",
          layer => 
          {
            layer.GetComponent<BattleGroundBase>().PlayBattleRecord(ret);
          });
      });
  }

  /// <summary>
  /// Waits until this window is on top, then zeroes stamina and stops regeneration until a revive
  /// succeeds.
  /// </summary>
  public void OnHeroDie()
  {
    if (UISystem.Instance.TopWindow != this)
    {
      GameClient.Instance.NextTick(OnHeroDie);
      return;
    }
    fStanima = 0;
    bRegenStanima = false;
    UISystem.Instance.CreateMessageBox("GUI/CoopMaze/CoopMazeReviveMessageBox", layer => 
    {
      var threeButtonBox = layer as CoopMazeThreeButtonMessageBox;
      threeButtonBox.labelTitle.Format(new[] { reviveCost.ToString() });
      threeButtonBox.SetCallback(click =>
      {
        // Button 0 asks to quit, and cancelling reopens the revive box; button 1 revives with type
        // 2 and any other button with type 1.
        if (click == 0)
        {
          UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", layer2 =>
          {
            (layer2 as AgreeCancelBox).Init("ui_coopmaze_noEarningsWhenQuit");
            (layer2 as AgreeCancelBox).SetCallback(ret =>
            {
              if (ret == 0)
              {
                // Cancel
                OnHeroDie();
              }
              else
              {
                // Agree
                QuitMaze();
              }
            });
          });
        }
        else
        {
          var form = new WWWForm();
          form.AddField("did", hallId);
          form.AddField("tid", tid);
          form.AddField("type", click == 1 ? 2 : 1);
          UISystem.Instance.StartLoading(gameObject);
          GameServer.Instance.Request("towerdup.php?do=Revive", form, ret =>
            {
              UISystem.Instance.OnLoadOK(gameObject);
              // A failed revive reopens the box so the player can choose again.
              if (!ret.Success)
              {
                OnHeroDie();
                return; 
              }
              bRegenStanima = true;
              fStanima = (int)ret.Data["Sta"];
              map.OnUserRevive(ret.Data);
              var syncData = new CoopMazeMessageParser.SyncData();
              syncData.op = 4;
              syncData.param1 = 1;
              syncData.param2 = ret.ToJson();
              CoopMazeMessageParser.RequestSyncStatus(syncData);
            });
        }
      });
    });
  }

  public void OnBattleWin()
  {
    UpdateStatistic();
  }

  public void OnMazeStatusChanged(int status)
  {
    FinishAndShowResult(status);
    // Only a win tells the fight server the run is finished.
    if (!isFinish) return;
    if (isWin)
    {
      var req = new JsonData();
      req["phpTeamID"] = tid;
      req["towerId"] = hallId;
      CoopMazeMessageParser.RequestFinishFight(req.ToJson());
    }
  }

  void OnClickBackWard()
  {
    // After the maze has ended, leaving needs no confirmation.
    if (isFinish)
    {
      QuitMaze();
      return;
    }
    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", layer =>
    {
      var box = layer.GetComponent<AgreeCancelBox>();
      box.Init("ui_coopmaze_noEarningsWhenQuit");
      box.SetCallback(ret =>
      {
        if (ret == 0)
        {
          // Cancel
        }
        else
        {
          // Agree
          QuitMaze();
        }
      });
    });
  }

  void OnClickDeck()
  {
    UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
  }

  void OnClickRules()
  {
    UISystem.Instance.CreateMessageBox("GUI/CoopMaze/CoopMazeRulesBox", box =>
      {
      });
  }
  
  void OnClickRefresh()
  {
    var form = new WWWForm();
    form.AddField("tid", tid);
    form.AddField("did", hallId);
    UISystem.Instance.StartLoading(this.gameObject);
    GameServer.Instance.Request("towerdup.php?do=InTower", form, ret =>
      {
        if (!ret.Success)
        {
          UISystem.Instance.OnLoadOK(gameObject);
          return;
        }
        DisableRefreshButton(10);
        CreateMaze(ret.Data);
      });
  }



  void OnClickButtonChat()
  {
    objChatInput.Toggle();
  }

  void OnClickSendChat(string text)
  {
    var data = new CoopMazeMessageParser.SyncData();
    data.op = 1;
    data.param1 = 1;
    // Angle brackets become entities before ChatUI.ProcessLink; the text is then broadcast as op
    // 1, which OnSyncStatusNotify passes to map.OnUserSpeak without JSON parsing.
    text = text.Replace("<", "&lt;");
    text = text.Replace(">", "&gt;");
    text = ChatUI.ProcessLink(text);
    data.param2 = text;
    CoopMazeMessageParser.RequestSyncStatus(data);
  }
  #endregion

}
