/*
 * Runs a co-op maze lobby window with two views: a hall that lists open rooms and a room that
 * lists its members. Init loads hall data over HTTP and then asks CoopMazeMessageParser to enter
 * the hall. Replies come back through the OnAck* and On*Notify methods, which create and destroy
 * list items cloned from a template row in each grid. The pendingRoom, pendingJoin and
 * pendingCreate flags link each request to its reply, so unrequested acknowledgements are ignored,
 * and 15-unit countdown boxes clear the flags on timeout. Fighting or auto-running first asks the
 * server for a team id.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class CoopMazeHall : UIWindow
{
  public UILabel briefName;
  public UILabel briefDesc;
  public UILabel briefExp;
  public UITexture breifAwardCard;
  /// <summary>
  /// Hall and Room are sibling views that the inRoom setter switches between. OnLoad finds buttons,
  /// panels and grids under them by path, so those paths must exist.
  /// </summary>
  public GameObject Hall;
  public GameObject Room;
  public GameObject BottomBar;

  public ChatHints objChatHints;

  UIButton buttonJoin;
  UIButton buttonFight;
  UIButton buttonInvite;
  UIButton buttonKick;

  UIDraggablePanel PartyPanel;
  UIDraggablePanel MemberPanel;
  UIGrid PartyGrid;
  UIGrid MemberGrid;

  /// <summary>
  /// Template rows taken from the first child of each grid. Every list entry is a clone of one of
  /// them, activated and reparented to the grid.
  /// </summary>
  GameObject PartyItemPrefab;
  GameObject MemberItemPrefab;

  /// <summary>
  /// partyList is keyed by room id and memberList by uid. Dictionary.Add throws on a key that is
  /// already present, so a repeated id in a list or notice raises an exception instead of replacing
  /// the entry.
  /// </summary>
  Dictionary<int, CoopMazeHallPartyItem> partyList = new Dictionary<int, CoopMazeHallPartyItem>();
  Dictionary<string, CoopMazeHallMemberItem> memberList = new Dictionary<string, CoopMazeHallMemberItem>();

  /// <summary>
  /// Starts at -1 and receives the hall's status from setStatus after Init's response.
  /// </summary>
  int Auto_Status = -1;

  /// <summary>
  /// Holds the whole response of towerdup.php?do=Show. hall and user read from it, so they only
  /// work after Init has succeeded. data stays null until then, and Join uses that to decide
  /// whether Init must run first.
  /// </summary>
  JsonData data;
  JsonData hall { get { return data["portal"]; } }
  JsonData user { get { return data["userinfo"]; } }

  public bool inHall { get; protected set; }
  /// <summary>
  /// Casts the JSON integer id to short, the width the message parser requests take.
  /// </summary>
  public short hallId { get { return (short)(int)hall["id"]; } }

  public int currRoomId { get; protected set; }
  /// <summary>
  /// Reads the Room view's active state. Each assignment swaps the two views, sets the chat hint
  /// mode ("CoopMaze" in a room, empty in the hall) and shuts the chat UI.
  /// </summary>
  public bool inRoom
  {
    get { return Room.activeSelf; }
    protected set
    {
      Hall.SetActive(!value);
      Room.SetActive(value);
      objChatHints.Mode = value ? "CoopMaze" : "";
      ChatUI.Shutdown();
    }
  }
  /// <summary>
  /// Looks up the local player's uid among the room members. It is null in the hall and also before
  /// the member list has arrived.
  /// </summary>
  public CoopMazeHallMemberItem myself
  {
    get
    {
      if (!inRoom) return null;
      CoopMazeHallMemberItem ret;
      if (memberList.TryGetValue(UserData.Instance.Info.UID, out ret)) return ret;
      return null;
    }
  }
  /// <summary>
  /// Returns the first member flagged isMaster in dictionary enumeration order, or null if there is
  /// none.
  /// </summary>
  public CoopMazeHallMemberItem master
  {
    get
    {
      if (!inRoom) return null;
      foreach (var kvp in memberList)
      {
        if (kvp.Value.isMaster) return kvp.Value;
      }
      return null;
    }
  }
  public CoopMazeHallPartyItem selectedParty { get; protected set; }
  public CoopMazeHallMemberItem selectedMember { get; protected set; }

  /// <summary>
  /// A join requested from outside through Join, completed once the hall's room list arrives. An id
  /// of -1 means no request. needBackward is set when the window had to be initialised for this
  /// join, so a failure also closes the window.
  /// </summary>
  public struct PendingRoom
  {
    public int id;
    public string masterUid;
    public bool pending;
    public bool needBackward;

    public void Reset()
    {
      id = -1;
      masterUid = "";
      pending = false;
      needBackward = false;
    }
  }
  public PendingRoom pendingRoom;
  public UIButton buttonAuto;
  bool pendingCreate = false;

  /// <summary>
  /// Caches controls, clears any pending join and forces the hall view. The load opened with
  /// op.startLoading is finished later by Init's response, either with OnLoadOK or with
  /// OnWindowLoadFailedAndBackward.
  /// </summary>
  protected override void OnLoad(UISystem.Navigation op)
  {
    buttonJoin = Hall.transform.Find("RightButton/ButtonJoin").GetComponent<UIButton>();
    buttonJoin.isEnabled = false;

    buttonFight = Room.transform.Find("RightButton/ButtonFight").GetComponent<UIButton>();
    buttonInvite = Room.transform.Find("RightButton/ButtonInvite").GetComponent<UIButton>();
    buttonKick = Room.transform.Find("RightButton/ButtonKick").GetComponent<UIButton>();
    buttonKick.isEnabled = false;

    PartyPanel = Hall.GetComponentInChildren<UIDraggablePanel>();
    MemberPanel = Room.GetComponentInChildren<UIDraggablePanel>();
    PartyGrid = Hall.GetComponentInChildren<UIGrid>();
    MemberGrid = Room.GetComponentInChildren<UIGrid>();
    // Each grid must contain at least one child, or GetChild(0) throws.
    PartyItemPrefab = PartyGrid.transform.GetChild(0).gameObject;
    MemberItemPrefab = MemberGrid.transform.GetChild(0).gameObject;

    pendingRoom.Reset();
    inRoom = false;

    op.startLoading = true;
  }

  public void setStatus(int data)
  {
    this.Auto_Status = data;
  }
  public void Init(int hallId)
  {
    // Every failure path undoes the window load and sends a leave request if the hall was entered.
    // LeaveHall also shuts chat.
    GameServer.Instance.Request("towerdup.php?do=Show", null, (response) =>
    {
      if (!response.Success)
      {
        UISystem.Instance.OnWindowLoadFailedAndBackward(this);
        LeaveHall();
        return;
      }
      this.data = response.Data;
      if (this.data["isOpen"].Equals(false))
      {
        UISystem.Instance.OnWindowLoadFailedAndBackward(this);
        LeaveHall();
        GeneralMessageBoxController.Pop("ui_coopmaze_notOpened");
        return;
      }
      // Chooses the tower whose id matches hallId as "portal". If several match, the last one
      // wins.
      for (int i = 0; i < this.data["towers"].Count; i++)
      {
        if (this.data["towers"][i]["id"].Equals(hallId))
        {
          this.data["portal"] = this.data["towers"][i];
        }
      }
      setStatus(int.Parse(this.data["portal"]["status"].ToString()));
      // A hall whose islock value is 0 is treated as unjoinable and shows joinRoomFailed3.
      if (hall == null || hall["islock"].Equals(0))
      {
        UISystem.Instance.OnWindowLoadFailedAndBackward(this);
        LeaveHall();
        GeneralMessageBoxController.Pop("ui_coopmaze_joinRoomFailed3");
        return;
      }
      // An empty legion name is replaced by the text "null". OnClickInvite later sends this value
      // as LegionName.
      if (string.IsNullOrEmpty(this.data["userinfo"]["legionName"].ToString()))
      {
        this.data["userinfo"]["legionName"] = "null";
      }

      briefName.text = hall["name"].ToString();
      briefDesc.text = hall["desc"].ToString();
      NGUITools.AddWidgetCollider(briefDesc.gameObject);
      briefExp.text = hall["passexp"].ToString();
      // The award card texture is set whenever the asynchronous load returns, possibly after the
      // window is shown.
      ResourceSystem.LoadAsync(Common.GetCardHeadPath("6002"), (asset) => { breifAwardCard.mainTexture = asset as Texture; });


      UISystem.Instance.OnLoadOK(gameObject);

      // A join requested before data existed shows a countdown here. The join request itself is
      // sent later, from OnAckRoomListInHall. On timeout the window closes if needBackward is set,
      // and the pending join is dropped.
      if (pendingRoom.id >= 0)
      {
        UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingBoxCountdownPrefab", (layer) =>
        {
          layer.GetComponent<LoadingBoxCountdown>().Init("ui_coopmaze_tryJoining", 15, () =>
          {
            if (pendingRoom.needBackward)
            {
              UISystem.Instance.Backward(gameObject);
              LeaveHall();
            }
            pendingRoom.Reset();
            GeneralMessageBoxController.Pop("ui_coopmaze_joinRoomFailed5");
          });
        });
      }
      // The reply arrives in OnAckEnterCoopMazeHall, which then requests the room list.
      CoopMazeMessageParser.RequestEnterCoopMazeHall((short)(int)hall["id"]);
    });
  }

  /// <summary>
  /// Records the requested room, then takes one of three paths. With no data yet, it runs Init and
  /// marks needBackward. If already in the same hall and room with the same master, it does
  /// nothing. Otherwise it leaves any current room and re-enters the hall, so the fresh room list
  /// can validate and send the join.
  /// </summary>
  public void Join(int hallId, int roomId, string masterUid)
  {
    pendingRoom.id = roomId;
    pendingRoom.masterUid = masterUid;
    pendingRoom.pending = true;
    pendingRoom.needBackward = false;


    if (data == null)
    {
      pendingRoom.needBackward = true;
      Init(hallId);
      return;
    }

    if (inRoom)
    {
      if (currRoomId == roomId && this.hallId == hallId && master.uid == masterUid)
      {
        pendingRoom.Reset();
        return;
      }

      // Repeats QuitRoomToHall's cleanup but leaves re-entering the hall to the branch below.
      CoopMazeMessageParser.RequestQuitRoom(currRoomId);
      foreach (var kvp in memberList)
      {
        GameObject.Destroy(kvp.Value.gameObject);
      }
      memberList.Clear();
      inRoom = false;
      foreach (var it in BottomBar.GetComponentsInChildren<UIButton>())
      {
        it.isEnabled = true;
      }
    }

    // Clearing inHall stops LeaveHall from sending a leave request until the new enter
    // acknowledgement sets it again.
    if (hallId != this.hallId)
    {
      inHall = false;
      Init(hallId);
    }
    else
    {
      UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingBoxCountdownPrefab", (layer) =>
      {
        layer.GetComponent<LoadingBoxCountdown>().Init("ui_coopmaze_tryJoining", 15, () =>
        {
          if (pendingRoom.needBackward)
          {
            UISystem.Instance.Backward(gameObject);
            LeaveHall();
          }
          pendingRoom.Reset();
          GeneralMessageBoxController.Pop("ui_coopmaze_joinRoomFailed5");
        });
      });

      inHall = false;
      CoopMazeMessageParser.RequestEnterCoopMazeHall(this.hallId);
    }
  }

  /// <summary>
  /// Each frame, for the room master only, enables Fight when every non-master member is ready.
  /// With the master alone, ready stays true, so Fight is enabled and OnClickFight asks for
  /// confirmation.
  /// </summary>
  protected void Update()
  {
    base.Update();
    if (inRoom && myself != null && myself.isMaster)
    {
      bool ready = true;
      foreach (var kvp in memberList)
      {
        if (!kvp.Value.isMaster) ready = ready && kvp.Value.ready;
      }
      buttonFight.isEnabled = ready;
    }
  }

  /// <summary>
  /// Sends quit, destroys all member items, returns to the hall view and re-enables the bottom bar
  /// buttons that ready status disabled. It then re-enters the hall to get a fresh room list.
  /// onRequestMaze calls it by name through SendMessage, so renaming it breaks that call.
  /// </summary>
  void QuitRoomToHall()
  {
    CoopMazeMessageParser.RequestQuitRoom(currRoomId);
    foreach (var kvp in memberList)
    {
      GameObject.Destroy(kvp.Value.gameObject);
    }
    memberList.Clear();
    inRoom = false;
    foreach (var it in BottomBar.GetComponentsInChildren<UIButton>())
    {
      it.isEnabled = true;
    }
    inHall = false;
    CoopMazeMessageParser.RequestEnterCoopMazeHall(hallId);
  }

  public override void OnEscape()
  {
    if (inRoom)
    {
      OnClickQuitRoom();
    }
    else
    {
      UISystem.Instance.Backward(gameObject);
      LeaveHall();
    }
  }

  /// <summary>
  /// Status 2 shows a message and closes the window. Any other status marks the hall as entered,
  /// and every status except 1 also requests the room list.
  /// </summary>
  public void OnAckEnterCoopMazeHall(short status)
  {
    if (status == 2)
    {
      GeneralMessageBoxController.Pop("passport_61103", "", (ret) => { UISystem.Instance.Backward(gameObject); });
      return;
    }

    inHall = true;
    if (status != 1)
      CoopMazeMessageParser.RequestRoomListInHall((short)(int)hall["id"]);
  }

  /// <summary>
  /// Rebuilds the whole party list. DestroyImmediate removes old rows at once, so the Reposition
  /// call below does not lay them out again.
  /// </summary>
  void OnAckRoomListInHall(CoopMazeMessageParser.RoomInfo[] rooms)
  {
    if (partyList.Count > 0)
    {
      foreach (var kvp in partyList)
      {
        GameObject.DestroyImmediate(kvp.Value.gameObject);
      }
      partyList.Clear();
    }

    for (int i = 0; i < rooms.Length; ++i)
    {
      CoopMazeHallPartyItem item = GameObject.Instantiate(PartyItemPrefab).AddComponent<CoopMazeHallPartyItem>();
      item.name = "Party " + i;
      item.gameObject.SetActive(true);
      item.transform.parent = PartyGrid.transform;
      item.transform.localScale = Vector3.one;
      item.transform.localPosition = Vector3.zero;
      item.Init(rooms[i]);
      partyList.Add(item.id, item);
    }
    PartyGrid.Reposition();
    PartyPanel.ResetPosition();

    // Clears the selection because the previously selected item was destroyed, which also disables
    // Join.
    OnSelectParty(null);

    // While in a room, this only refreshes the hidden hall view and never completes a pending
    // join.
    if (inRoom) return;
    if (pendingRoom.id >= 0 && pendingRoom.pending)
    {
      pendingRoom.pending = false;
      // The join goes ahead only if the room still exists under the same master uid as when it was
      // requested. Otherwise the load ends and the join fails with joinRoomFailed5.
      if (!partyList.ContainsKey(pendingRoom.id) ||
        partyList[pendingRoom.id].info.uid != pendingRoom.masterUid)
      {
        UISystem.Instance.OnLoadOK(gameObject);
        if (pendingRoom.needBackward)
        {
          UISystem.Instance.Backward(gameObject);
          LeaveHall();
        }
        pendingRoom.Reset();
        GeneralMessageBoxController.Pop("ui_coopmaze_joinRoomFailed5");
        return;
      }

      CoopMazeMessageParser.RequestJoinRoom(hallId, pendingRoom.id, user);
    }
  }

  /// <summary>
  /// Appends one row. Its name uses the current count as an index, e.g. with 4 rooms listed it
  /// becomes "Party 4".
  /// </summary>
  void OnNewRoomNotify(CoopMazeMessageParser.RoomInfo room)
  {
    CoopMazeHallPartyItem item = GameObject.Instantiate(PartyItemPrefab).AddComponent<CoopMazeHallPartyItem>();
    item.name = "Party " + partyList.Count;
    item.gameObject.SetActive(true);
    item.transform.parent = PartyGrid.transform;
    item.transform.localScale = Vector3.one;
    item.transform.localPosition = Vector3.zero;
    item.Init(room);
    partyList.Add(item.id, item);
    PartyGrid.Reposition();
  }

  /// <summary>
  /// Notices for rooms not in the list are ignored.
  /// </summary>
  void OnRoomMembersChangeNotify(CoopMazeMessageParser.RoomInfo room)
  {
    CoopMazeHallPartyItem item;
    if (!partyList.TryGetValue(room.roomId, out item)) return;
    item.ChangeNumber(room.members);
  }

  /// <summary>
  /// Any status change removes the room from the hall list. The selection is cleared first so Join
  /// cannot target the removed row.
  /// </summary>
  void OnRoomStatusChangeNotify(CoopMazeMessageParser.RoomInfo room)
  {
    CoopMazeHallPartyItem item;
    if (!partyList.TryGetValue(room.roomId, out item)) return;
    if (item == selectedParty)
    {
      OnSelectParty(null);
    }
    partyList.Remove(item.id);
    GameObject.DestroyImmediate(item.gameObject);
    PartyGrid.Reposition();
  }

  /// <summary>
  /// Ignored unless this client asked to create a room. On failure the message key takes the status
  /// as a suffix, e.g. status 3 gives "ui_coopmaze_createRoomFailed3".
  /// </summary>
  void OnAckCreateRoom(CoopMazeMessageParser.RoomInfo room)
  {
    if (!pendingCreate) return;
    pendingCreate = false;
    UISystem.Instance.OnLoadOK(gameObject);

    if (room.status != 1)
    {
      GeneralMessageBoxController.Pop("ui_coopmaze_createRoomFailed" + room.status);
      return;
    }

    currRoomId = room.roomId;
    inRoom = true;
    buttonFight.gameObject.SetActive(true);
    buttonInvite.gameObject.SetActive(true);
    buttonKick.gameObject.SetActive(true);
    buttonKick.isEnabled = false;

    // On success the creator's own member entry is built locally as master from the user data,
    // without waiting for a member list.
    CoopMazeMessageParser.MemberInfo self = new CoopMazeMessageParser.MemberInfo();
    self.uid = UserData.Instance.Info.UID;
    self.nick = UserData.Instance.Info.NickName;
    self.level = (short)UserData.Instance.Info.Level;
    int avatar = 0;
    // An avatar such as "12_3" yields 12; one without an underscore is parsed whole. int.Parse
    // throws if the text is not numeric.
    if (UserData.Instance.Info.Avatar.Contains("_"))
    {
      avatar = int.Parse(UserData.Instance.Info.Avatar.Split("_")[0]);
    }
    else
    {
      avatar = int.Parse(UserData.Instance.Info.Avatar);
    }
    self.avatar = avatar;
    self.proficient = (short)(int)user["proficient"];
    self.sex = (short)UserData.Instance.Info.Sex;
    self.master = 1;

    CoopMazeHallMemberItem item = GameObject.Instantiate(MemberItemPrefab).AddComponent<CoopMazeHallMemberItem>();
    item.name = "Member 0";
    item.gameObject.SetActive(true);
    item.transform.parent = MemberGrid.transform;
    item.transform.localScale = Vector3.one;
    item.transform.localPosition = Vector3.zero;
    item.Init(self);
    memberList.Add(item.uid, item);

    // isInit skips the master check. Because this item is the master, Kick stays disabled.
    if (item.isMyself)
    {
      OnSelectMember(item, true);
    }

    MemberGrid.Reposition();
    MemberPanel.ResetPosition();

  }

  /// <summary>
  /// Set by OnClickJoinParty and OnClickQuickJoin, and cleared by the acknowledgement or by the
  /// countdown timeout.
  /// </summary>
  bool pendingJoin = false;

  /// <summary>
  /// Accepts the reply if either a click join or an external join is pending. needBackward is read
  /// before Reset clears it.
  /// </summary>
  void OnAckJoinRoom(CoopMazeMessageParser.RoomInfo room)
  {
    if (!pendingJoin && pendingRoom.id < 0) return;
    bool needBackward = pendingRoom.id >= 0 && pendingRoom.needBackward;
    pendingRoom.Reset();
    pendingJoin = false;
    UISystem.Instance.OnLoadOK(gameObject);

    if (room.status != 1)
    {
      if (needBackward)
      {
        pendingRoom.Reset();
        UISystem.Instance.Backward(gameObject);
        LeaveHall();
      }
      GeneralMessageBoxController.Pop("ui_coopmaze_joinRoomFailed" + room.status);
      return;
    }

    // A joining player never gets the master's Fight, Invite and Kick buttons. The member rows
    // arrive separately through OnMemberListNotify.
    currRoomId = room.roomId;
    inRoom = true;
    buttonFight.gameObject.SetActive(false);
    buttonInvite.gameObject.SetActive(false);
    buttonKick.gameObject.SetActive(false);
  }

  /// <summary>
  /// Places the master first as "Member 0" and then adds the others in the order received. If no
  /// entry has master set to 1, a default-valued MemberInfo fills the first row.
  /// </summary>
  void OnMemberListNotify(CoopMazeMessageParser.MemberInfo[] members)
  {
    CoopMazeMessageParser.MemberInfo master = new CoopMazeMessageParser.MemberInfo();
    foreach (var mem in members)
    {
      if (mem.master == 1)
      {
        master = mem;
      }
    }

    {
      CoopMazeHallMemberItem item = GameObject.Instantiate(MemberItemPrefab).AddComponent<CoopMazeHallMemberItem>();
      item.name = "Member 0";
      item.gameObject.SetActive(true);
      item.transform.parent = MemberGrid.transform;
      item.transform.localScale = Vector3.one;
      item.transform.localPosition = Vector3.zero;
      item.Init(master);
      memberList.Add(item.uid, item);
      if (item.isMyself)
      {
        OnSelectMember(item, true);
      }

      for (int i = 0; i < members.Length; ++i)
      {
        if (members[i].master != 1)
        {
          item = GameObject.Instantiate(MemberItemPrefab).AddComponent<CoopMazeHallMemberItem>();
          item.name = "Member " + memberList.Count;
          item.gameObject.SetActive(true);
          item.transform.parent = MemberGrid.transform;
          item.transform.localScale = Vector3.one;
          item.transform.localPosition = Vector3.zero;
          item.Init(members[i]);
          memberList.Add(item.uid, item);
          if (item.isMyself)
          {
            OnSelectMember(item, true);
          }
        }
      }
    }

    MemberGrid.Reposition();
    MemberPanel.ResetPosition();
  }

  /// <summary>
  /// Adds a row for a newcomer. The "Member" index in its name is the count before adding.
  /// </summary>
  void OnMemberJoinNotify(CoopMazeMessageParser.MemberInfo info)
  {
    CoopMazeHallMemberItem item = GameObject.Instantiate(MemberItemPrefab).AddComponent<CoopMazeHallMemberItem>();
    item.name = "Member " + memberList.Count;
    item.gameObject.SetActive(true);
    item.transform.parent = MemberGrid.transform;
    item.transform.localScale = Vector3.one;
    item.transform.localPosition = Vector3.zero;
    item.Init(info);
    memberList.Add(item.uid, item);
    if (item.isMyself)
    {
      OnSelectMember(item, true);
    }

    MemberGrid.Reposition();
  }

  /// <summary>
  /// When the master quits, the room is reported as dismissed and the client returns to the hall
  /// after the message closes. Any other member is simply removed.
  /// </summary>
  void OnMemberQuitNotify(CoopMazeMessageParser.MemberInfo info)
  {
    CoopMazeHallMemberItem item;
    if (!memberList.TryGetValue(info.uid, out item)) return;
    if (item.isMaster)
    {
      GeneralMessageBoxController.Pop("ui_coopmaze_roomDismissed", "", (ret) => { QuitRoomToHall(); });
      return;
    }

    if (item == selectedMember)
    {
      OnSelectMember(null);
    }
    memberList.Remove(item.uid);
    GameObject.DestroyImmediate(item.gameObject);
    MemberGrid.Reposition();
  }

  /// <summary>
  /// On success it removes the selected member. This relies on the selection staying unchanged
  /// since OnClickKick sent the request.
  /// </summary>
  void OnAckKickMember(short status)
  {
    UISystem.Instance.OnLoadOK(gameObject);
    if (status != 1)
    {
      GeneralMessageBoxController.Pop("passport_61103");
      return;
    }

    CoopMazeHallMemberItem item = selectedMember;

    OnSelectMember(null);
    memberList.Remove(item.uid);
    GameObject.DestroyImmediate(item.gameObject);
    MemberGrid.Reposition();
  }

  /// <summary>
  /// If the local player was kicked, the client returns to the hall after the message. For anyone
  /// else, the row is removed.
  /// </summary>
  void OnMemberKickedNotify(CoopMazeMessageParser.MemberInfo info)
  {
    CoopMazeHallMemberItem item;
    if (!memberList.TryGetValue(info.uid, out item)) return;
    if (item.uid == UserData.Instance.Info.UID)
    {
      GeneralMessageBoxController.Pop("ui_coopmaze_beKicked", "", (ret) => { QuitRoomToHall(); });
      return;
    }

    if (item == selectedMember)
    {
      OnSelectMember(null);
    }
    memberList.Remove(item.uid);
    GameObject.DestroyImmediate(item.gameObject);
    MemberGrid.Reposition();
  }

  /// <summary>
  /// Copies the ready status. For the local player, it also starts the item's cooldown and disables
  /// the bottom bar buttons while ready.
  /// </summary>
  void OnMemberPrepairedNotify(CoopMazeMessageParser.MemberInfo info)
  {
    CoopMazeHallMemberItem item;
    if (!memberList.TryGetValue(info.uid, out item)) return;
    item.status = info.status;
    if (item.isMyself)
    {
      item.CoolDown();
      foreach (var it in BottomBar.GetComponentsInChildren<UIButton>())
      {
        it.isEnabled = myself.ready ? false : true;
      }
    }
  }

  /// <summary>
  /// A leave request is sent only once the hall has been entered.
  /// </summary>
  void LeaveHall()
  {
    if (inHall) CoopMazeMessageParser.RequestLeaveCoopMazeHall(hallId);
    ChatUI.Shutdown();
  }

  void OnClickCreateParty()
  {
    if (inRoom) return;

    UISystem.Instance.CreateMessageBox("GUI/CoopMaze/CoopMazeCreateRoomMessageBox", (layer) =>
    {
      layer.SetCallback((ret) =>
      {
        // A result of 0 cancels. Any other result r gives join condition r - 1, e.g. 2 gives 1.
        // That value goes into the create request and later into invites.
        if (ret == 0) return;

        pendingCreate = true;
        JoinCnd = ret - 1;

        UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingBoxCountdownPrefab", (layer2) =>
        {
          layer2.GetComponent<LoadingBoxCountdown>().Init("ui_coopmaze_tryCreating", 15, () =>
          {
            pendingCreate = false;
            GeneralMessageBoxController.Pop("ui_coopmaze_createRoomFailed2");
          });
        });

        CoopMazeMessageParser.RequestCreateRoom(hallId, (short)(ret - 1), user);
      });
    });
  }

  /// <summary>
  /// Moves the highlight to the given item, or clears it for null. Join is enabled only while a
  /// party is selected.
  /// </summary>
  void OnSelectParty(CoopMazeHallPartyItem item)
  {
    if (selectedParty != null)
    {
      selectedParty.selected = false;
    }
    selectedParty = item;
    buttonJoin.isEnabled = selectedParty != null;
    if (selectedParty != null)
    {
      selectedParty.selected = true;
    }
  }

  void OnSelectMember(CoopMazeHallMemberItem item)
  {
    OnSelectMember(item, false);
  }
  /// <summary>
  /// Outside initialisation, only the master may change the selection. Selecting the same item
  /// again does nothing, and Kick is enabled only for a non-master member.
  /// </summary>
  void OnSelectMember(CoopMazeHallMemberItem item, bool isInit)
  {
    if (!isInit)
    {
      if (myself == null || !myself.isMaster) return;
    }

    if (selectedMember == item) return;
    if (selectedMember != null)
    {
      selectedMember.selected = false;
    }
    selectedMember = item;
    buttonKick.isEnabled = item != null && !item.isMaster;
    if (selectedMember != null)
    {
      selectedMember.selected = true;
    }
  }

  void OnClickJoinParty()
  {
    if (inRoom || selectedParty == null) return;
    pendingJoin = true;

    UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingBoxCountdownPrefab", (layer2) =>
    {
      layer2.GetComponent<LoadingBoxCountdown>().Init("ui_coopmaze_tryJoining", 15, () =>
      {
        pendingJoin = false;
        GeneralMessageBoxController.Pop("ui_coopmaze_joinRoomFailed5");
      });
    });

    CoopMazeMessageParser.RequestJoinRoom(hallId, selectedParty.id, user);
  }

  /// <summary>
  /// Joins the first room, in dictionary order, that has fewer than 3 members and either has no
  /// legion restriction or matches the player's legion. If none qualifies, it shows noJoinable.
  /// </summary>
  void OnClickQuickJoin()
  {
    if (inRoom) return;
    foreach (var kvp in partyList)
    {
      if (kvp.Value.info.members < 3 && (!kvp.Value.sameLegion || user["legionId"].Equals(kvp.Value.info.legionId)))
      {
        pendingJoin = true;

        UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingBoxCountdownPrefab", (layer2) =>
        {
          layer2.GetComponent<LoadingBoxCountdown>().Init("ui_coopmaze_tryJoining", 15, () =>
          {
            pendingJoin = false;
            GeneralMessageBoxController.Pop("ui_coopmaze_joinRoomFailed5");
          });
        });

        CoopMazeMessageParser.RequestJoinRoom(hallId, kvp.Value.id, user);
        return;
      }
    }
    GeneralMessageBoxController.Pop("ui_coopmaze_noJoinable");
  }

  void OnClickDeck()
  {
    UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
  }

  void OnClickStore()
  {
    UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
    {
      layer.GetComponent<UIStoreNew>().OnClickKapai();
    });
  }

  void OnClickRanks()
  {
    UISystem.Instance.CreateWindow("GUI/CoopMaze/CoopMazeRankInterface", (cb) =>
    {
      cb.GetComponent<CoopMazeRankInterface>().GetDayRank(hallId);
    });
  }

  /// <summary>
  /// With fewer than 3 members, the master must confirm before the fight starts. A click value of 1
  /// accepts.
  /// </summary>
  void OnClickFight()
  {
    if (!inRoom || !myself.isMaster) return;

    if (memberList.Count < 3)
    {
      UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (layer) =>
      {
        (layer as AgreeCancelBox).Init("ui_coopmaze_teamNotFull");
        (layer as AgreeCancelBox).SetCallback((click) =>
        {
          if (click == 1) StartFight();
        });
      });
    }
    else
    {
      StartFight();
    }
  }

  /// <summary>
  /// Gets a team id, then opens the maze window. uids lists the local player first, then every
  /// non-master member, e.g. 3 members give [self, a, b]. This assumes the local player is the
  /// master, which OnClickFight checks.
  /// </summary>
  void StartFight()
  {
    UISystem.Instance.StartLoading(this.gameObject);
    var wwwf = new WWWForm();
    wwwf.AddField("did", hallId);
    GameServer.Instance.Request("towerdup.php?do=GetTeamId", wwwf, (ret) =>
    {
      if (!ret.Success)
      {
        UISystem.Instance.OnLoadOK(gameObject);
        return;
      }
      int tid = (int)ret.Data["tid"];

      UISystem.Instance.CreateWindow("GUI/CoopMaze/CoopMazeMain", (layer) =>
      {
        var main = layer as CoopMazeMain;
        string[] uids = new string[memberList.Count];
        uids[0] = myself.uid;
        int i = 1;
        foreach (var kvp in memberList)
        {
          if (!kvp.Value.isMaster) uids[i++] = kvp.Key;
        }
        main.Init(hall, hallId, currRoomId, tid, uids);

      });
    });
  }

  /// <summary>
  /// Posts a world chat message holding a link to the local player and a join link that carries
  /// this tower and team as JSON.
  /// </summary>
  void OnClickInvite()
  {
    string strings1 = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("ui_coopmaze_inviteMember"), hall["name"].ToString());
    string strings2 = LanguageSystem.Instance.IDTable.GetUIString("ui_coopmaze_clickToJoin");
    var kataData = new JsonData();
    kataData["tower"] = hall;
    var teamData = new JsonData();
    teamData["Id"] = currRoomId;
    teamData["Uid"] = UserData.Instance.Info.UID;
    teamData["Uname"] = UserData.Instance.Info.UserName;
    teamData["LegionID"] = int.Parse(user["legionId"].ToString());
    teamData["LegionName"] = user["legionName"].ToString();
    teamData["JoinCnd"] = JoinCnd;
    kataData["team"] = teamData;
    string ret = LitJson.JsonMapper.ToJson(kataData);
    // Double quotes are replaced with '@' so the JSON can sit inside the double-quoted href.
    ret = ret.Replace("\"", "@");
    string urlData2 = "<a href=\"event:user_" + UserData.Instance.Info.UID + UserData.Instance.Info.NickName + "\"><u>" + UserData.Instance.Info.NickName + "</u></a>" + $"{strings1}<a href=\"event:teammaze_{ret}\"><u>{strings2}</u></a>";
    ChatServer.Instance.SendToWorldChannel(urlData2);
    buttonInvite.isEnabled = false;
    // Invite stays disabled until GameClient.NextTick runs the callback with an argument of 10.
    GameClient.Instance.NextTick(() =>
    {
      buttonInvite.isEnabled = true;
    }, 10);
  }
  /// <summary>
  /// The join condition chosen when creating the room. It stays 0 for a room that was joined.
  /// </summary>
  int JoinCnd = 0;

  void OnClickPrepare()
  {
    // Sends 2 while ready and 1 otherwise, toggling the local player's ready state.
    CoopMazeMessageParser.RequestPrepairedStatus((short)(myself.ready ? 2 : 1));
  }

  void OnClickKick()
  {
    // The load is finished by OnAckKickMember.
    if (!inRoom || selectedMember == null) return;

    UISystem.Instance.StartLoading(gameObject);
    CoopMazeMessageParser.RequestKickMember(currRoomId, selectedMember.uid);
  }

  void OnClickQuitRoom()
  {
    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
      (layer) =>
      {
        var box = layer.GetComponent<AgreeCancelBox>();
        // myself is tested as a Unity object, which fails both for null and for a destroyed item.
        // The master is shown the dismiss text.
        box.Init((myself && myself.isMaster) ?
          "ui_coopmaze_dismiss"
          : "ui_coopmaze_quitParty");
        box.SetCallback((ret) =>
        {
          if (ret == 0) return;
          QuitRoomToHall();
        });
      });
  }

  /// <summary>
  /// Chains three requests: a team id, entering the tower with only the local uid, then the auto
  /// award. If entering fails, the window closes.
  /// </summary>
  void OnAutoMaze()
  {
    UISystem.Instance.StartLoading(this.gameObject);
    var wwwf = new WWWForm();
    wwwf.AddField("did", hallId);
    GameServer.Instance.Request("towerdup.php?do=GetTeamId", wwwf, (ret) =>
    {
      if (!ret.Success)
      {
        UISystem.Instance.OnLoadOK(gameObject);
        return;
      }
      int tid = (int)ret.Data["tid"];
      var wwwf2 = new WWWForm();
      wwwf2.AddField("did", hallId);
      wwwf2.AddField("tid", tid);
      string uid = UserData.Instance.Info.UID;
      wwwf2.AddField("uids", uid);
      GameServer.Instance.Request("towerdup.php?do=InTower", wwwf2, (ret2) =>
      {
        if (!ret2.Success)
        {
          UISystem.Instance.OnLoadOK(gameObject);
          UISystem.Instance.Backward(this.gameObject);
          return;
        }
        onRequestMaze(tid);
      });
    });
  }


  /// <summary>
  /// Requests the auto-run award and shows the result box. Closing the box goes back, then asks the
  /// window now on top to run QuitRoomToHall if it has one.
  /// </summary>
  void onRequestMaze( int tid)
  {
    var wwwf = new WWWForm();
    wwwf.AddField("did", hallId);
    wwwf.AddField("tid", tid);
    wwwf.AddField("type", "auto");
    UISystem.Instance.StartLoading(gameObject);
    GameServer.Instance.Request("towerdup.php?do=Award", wwwf, (ret) =>
    {
      UISystem.Instance.OnLoadOK(gameObject);
      if (ret.Success)
      {
        JsonData awardData = ret.Data;
        UISystem.Instance.CreateMessageBox("GUI/CoopMaze/CoopMazeResultBox", (layer) =>
        {
          layer.SetCallback((click) =>
          {
            UISystem.Instance.Backward(this.gameObject);
            UISystem.Instance.TopWindow.SendMessage("QuitRoomToHall", null, SendMessageOptions.DontRequireReceiver);
          });
          (layer as CoopMazeResultBox).Init(true, 600, awardData);
        });
      }
    });
  }
}
