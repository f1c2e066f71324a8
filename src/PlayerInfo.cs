/*
 * Builds a player profile window that shows either the local user or another player, selected by
 * comparing a UID with the stored user's UID. The static ShowMyself or ShowOther creates the
 * window, and Init then sets up the buttons that match the relationship. Init calls
 * RequestPlayerInfo, and OnNetGetPlayerInfo fills the stats, title text and display-card slots
 * from the reply. The title list, friend and blacklist actions, gift-code redemption and account
 * switching run from button handlers. Each of these posts a form to the game server and refreshes
 * the relevant widgets in its callback.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class PlayerInfo : UIWindow
{
	/// <summary>
	/// Global switch, read in OnLoad, that decides whether the gift-code entry object is shown and
	/// whether the UUID button can appear at all.
	/// </summary>
	public static bool isShowGSCode = false;

    public GameObject m_ObjInter;

    public Transform m_tsfContent;
    public UILabel m_labPlayerName;
    public UITexture m_texAvatar;
    public UILabel m_labServerName;
    public StringIDLabel m_strlabDungeonLv;
    public UILabel m_labMapStars;
    public StringIDLabel m_strlabFriendsNum;
    public StringIDLabel m_labLastLoginDate;
    public UILabel m_labArenaRank;
    public UILabel m_labArenaWinRate;
    public UILabel m_labCollectionRank;
    public UILabel m_labCollectedCount;
    public UILabel m_labCollectedRate;
    public UILabel m_labLevelRank;
    public UILabel m_labLevel;
    public StringIDLabel m_strlabLevelBeated;
    public UILabel m_appellationtxt;

    public string UID { get; protected set; }
    public string NickName { get; protected set; }
    public bool IsMe { get; protected set; }

    // btns
    public GameObject m_objBtnsIsMe;
    public GameObject m_objBtnsIsOthers;
    public GameObject m_objBtnAddFriend;
    public GameObject m_objBtnDelFriend;
    public GameObject m_objBtnFight;

    public GameObject m_objBtnChangeName;
    public GameObject m_objBtnAddToBlackList;
    public GameObject m_objBtnRemoveFromBlackList;
    public GameObject m_objChangeNamePrefab;
    public GameObject m_objViewDetailsMask;
    public DisplayCardItem[] m_cards;

    public GameObject m_objAppellation;
    public GameObject m_Appellation_prefabItem;
    public UIGrid m_Appellation_gridItem;
    public UIDraggablePanel m_Appellation_drgpanelItems;

    public UITexture m_BtnAccountSwitchTexture;
    public GameObject m_BtnUUID;

    /// <summary>
    /// Currently selected title row; OnSelectTab replaces it and OnClickAppellationConfirm reads
    /// its data, so it must be set before confirming.
    /// </summary>
    private AppellationTypeName m_AppellationTypeName;
    /// <summary>
    /// Display-box array from the last profile reply, kept so OnClickEditCards can hand it to the
    /// card-setup window.
    /// </summary>
    JsonData m_jsCardsData;

    /// <summary>
    /// Last screen width seen by Update; it starts at 0, so the first Update always applies a
    /// scale.
    /// </summary>
    int m_nWidthRecord;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;

        // The server label always shows the local user's server, even when another player's
        // profile is shown.
        m_labServerName.text = UserPassportData.ServerName;
        // Built at load from the local user's own title list, independent of whose profile is
        // shown.
        refreshAppelliation();
		if (!GameClient.Instance.isPassport || GameClient.Instance.m_strLanguage != "chs")
		{
			m_ObjInter.SetActive (false);
		}

		// This visibility comes from the static flag alone.
		m_ObjInter.gameObject.SetActive(isShowGSCode);
		// The UUID button needs both the gift-code flag and a game name that matches one of the
		// four listed strings.
		if (isShowGSCode)
			m_BtnUUID.SetActive (GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS" || GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS-TAPTAP" || GameClient.Instance.m_strGameName == "CARDNEW-IPHONE-CHS" || GameClient.Instance.m_strGameName == "CARDNEW-STEAM-CHS");
		else
			m_BtnUUID.SetActive (false);
    }

    /// <summary>
    /// Must run after the window is created, because it fixes UID and IsMe, which every handler
    /// below uses to refuse actions on the wrong profile.
    /// </summary>
    public void Init(string uid, bool canFight)
    {
        // UID is stored first and then compared with the local user's UID; the result sets IsMe,
        // so one line picks the self or other branch.
        if ((IsMe = (UID = uid) == UserData.Instance.Info.UID))
        {
            NickName = UserData.Instance.Info.NickName;
            m_labPlayerName.text = "Lv." + UserData.Instance.Info.Level.ToString() + " " + NickName;
            // The self branch fills name, level and avatar from local data right away; for another
            // player these come later from OnNetGetPlayerInfo.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()),
                (asset) =>
                {
                    // The load is asynchronous, so the window may already be destroyed or the
                    // asset missing; Unity's object truthiness check covers both.
                    if (m_texAvatar && asset)
                    {
                        m_texAvatar.mainTexture = asset as Texture;
                    }
                }
                );
            m_labLevel.text = UserData.Instance.Info.Level.ToString();
        }
        else
        {
            m_objBtnFight.SetActive(canFight);

            // If the friend list is not loaded yet, the friend buttons are left as they are and a
            // list request is sent; OnGetUserFriends sets them once a successful reply arrives.
            if (UserData.Instance.Friends != null)
            {
                SetFriendRelation();
            }
            else
            {
                UserData.Instance.RequestFriendList();
            }

            SetBlackListState();
        }

        // On the Steam platform the account-switch button texture is replaced for chs and en only;
        // any other language keeps the prefab's texture.
        if (SteamManager.IsSteamPlatform())
        {
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                m_BtnAccountSwitchTexture.mainTexture = ResourceSystem.Load<Texture>("Localization/chs/textures/textBtn_round/round_fuwuqiqiehuan");
            }
            else if (GameClient.Instance.m_strLanguage == "en")
            {
                m_BtnAccountSwitchTexture.mainTexture = ResourceSystem.Load<Texture>("Localization/en/textures/textBtn_round/round_fuwuqiqiehuan");
            }
        }

        m_objBtnsIsMe.SetActive(IsMe);
        m_objBtnsIsOthers.SetActive(!IsMe);

        // Runs for both self and others; the stats always come from the server.
        RequestPlayerInfo();
    }

    void RequestPlayerInfo()
    {
        // Loading is ended by OnLoadOK, or by the failure path, in OnNetGetPlayerInfo.
        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("tuid", UID);

        GameServer.Instance.Request("peruser.php?do=GetUserInfo", form, OnNetGetPlayerInfo);
    }

    /// <summary>
    /// Clears and rebuilds one grid row per entry of the local user's title list, passing each row
    /// this window and its list index as a string.
    /// </summary>
    void refreshAppelliation()
    {
        List<AppellationInfo> d = new List<AppellationInfo>();
        d = UserData.Instance.Appellation;
        for (int i = 0; i < m_Appellation_gridItem.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so old rows still count in childCount
            // while the new rows are named below.
            Destroy(m_Appellation_gridItem.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < d.Count; i++)
        {
            Transform info = Instantiate(m_Appellation_prefabItem, m_Appellation_gridItem.transform).transform;
            // The name is the child count after the new row is added, padded to three digits: in
            // an empty grid the first row is "001". UIGrid sorting can rely on this.
            info.name = m_Appellation_gridItem.transform.childCount.ToString("000");
            info.localScale = Vector3.one;
            info.localPosition = new Vector3(0, 0, -310);
            info.localRotation = Quaternion.identity;
            info.GetComponent<AppellationTypeName>().AppelliationInit(d[i],this.gameObject, i.ToString());
        }
    }
    /// <summary>
    /// Rows are matched by GameObject name. Picking the already selected row returns early, so it
    /// stays selected rather than toggling off.
    /// </summary>
    public void OnSelectTab(AppellationTypeName appellation)
    {
        if (m_AppellationTypeName)
        {
            if (m_AppellationTypeName.name == appellation.name)
            {
                return;
            }
            m_AppellationTypeName.OnSelectTab(false);
            Debug.Log("OnSelectTab按钮"+appellation.Type+"收到OnSelect====" + "未选中");
        }
        m_AppellationTypeName = appellation;
        m_AppellationTypeName.OnSelectTab(true);
        Debug.Log("OnSelectTab按钮" + m_AppellationTypeName.Type + "收到OnSelect====" + "选中");
    }
    /// <summary>
    /// Sends the selected title's server key as the "glory" field; the reply goes to
    /// OnClickSetUpAppellation.
    /// </summary>
    void OnClickAppellationConfirm()
    {
        WWWForm form = new WWWForm();
        Debug.LogWarning("m_AppellationTypeName" + m_AppellationTypeName.appdata.EnName);
        form.AddField("glory", m_AppellationTypeName.appdata.EnName);
        GameServer.Instance.Request("user.php?do=SetGlory", form, OnClickSetUpAppellation);
    }
    void OnClickSetUpAppellation(GameServer.Response res)
    {
        // A status of "0" is the failure case: the panel stays open and the label is not changed.
        if (res.Body["status"].ToString()=="0")
        {
            Debug.LogError("revise Error");
            // Current user's glory information error.
            return;
        }
        // On success the display label shows the title's Chinese name, and the picker panel is
        // closed.
        m_appellationtxt.text = m_AppellationTypeName.appdata.Name;
        OnClickAppellationCancel();
    }
    void OnGetUserFriends(GameServer.Response res)
    {
        // The window may have been destroyed while the request was in flight; "!this" catches that
        // before any widget is touched.
        if (!this || !res.Success)
        {
            return;
        }

        SetFriendRelation();
    }

    void SetFriendRelation()
    {
        // The buttons switch on whether the friend list has an entry for this UID; one of the two
        // buttons is always visible.
        bool isFriend = UserData.Instance.Friends.GetFriend(UID) != null;

        m_objBtnAddFriend.SetActive(!isFriend);
        m_objBtnDelFriend.SetActive(isFriend);
    }

    void SetBlackListState()
    {
        // The add and remove blacklist buttons are exclusive; this is re-run after every add or
        // remove, so the buttons follow BlackList's current contents.
        if (Singleton<BlackList>.Instance.Contains(UID))
        {
            m_objBtnAddToBlackList.SetActive(false);
            m_objBtnRemoveFromBlackList.SetActive(true);
        }
        else
        {
            m_objBtnAddToBlackList.SetActive(true);
            m_objBtnRemoveFromBlackList.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the whole profile from the GetUserInfo reply. A failed request backs the window out
    /// entirely. Each field read by index and int.Parse is required to be present and numeric, or
    /// an exception stops the fill partway.
    /// </summary>
    void OnNetGetPlayerInfo(GameServer.Response res)
    {
        if (!res.Success)
        {
            UISystem.Instance.OnWindowLoadFailedAndBackward(this);
            return;
        }
        JsonData appellationInfo = res.Data["UserGlory"];

        // The loading state ends before fields are parsed, so a parse exception further down does
        // not leave the window stuck loading.
        UISystem.Instance.OnLoadOK(gameObject);

        if (!IsMe)
        {
            // The details mask and the rename button appear only on the user's own profile.
            m_objViewDetailsMask.gameObject.SetActive(false);
            m_objBtnChangeName.gameObject.SetActive(false);
            NickName = res.Data["NickName"].ToString();
            m_labPlayerName.text = "Lv." + res.Data["UserLevel"].ToString() + " " + NickName;

            // A title is shown only if defaultGlory exists, is non-null and is not "0"; otherwise
            // the label keeps its prefab text. The raw server value is displayed.
            if (appellationInfo!=null && appellationInfo.Contains("defaultGlory") && appellationInfo["defaultGlory"]!=null && appellationInfo["defaultGlory"].ToString()!="0")
            {
                m_appellationtxt.text = appellationInfo["defaultGlory"].ToString();
            }
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(res.Data["Avatar"].ToString(), res.Data["Sex"].ToString()),
            (asset) =>
            {
                if (m_texAvatar && asset)
                {
                    m_texAvatar.mainTexture = asset as Texture;
                }
            }
            );
            m_labLevel.text = res.Data["UserLevel"].ToString();
        }
        else
        {
            m_objViewDetailsMask.gameObject.SetActive(true);
            m_objBtnChangeName.gameObject.SetActive(true);
            if (appellationInfo != null && appellationInfo.Contains("defaultGlory") && appellationInfo["defaultGlory"] != null && appellationInfo["defaultGlory"].ToString() != "0")
            {
                Debug.LogWarning("defaultGlory" + appellationInfo["defaultGlory"].ToString());
                m_appellationtxt.text = appellationInfo["defaultGlory"].ToString();
            }
        }

        // Layer 120 is shown as-is; any other layer is shown plus one, e.g. 5 becomes "6".
        if (int.Parse(res.Data["DungeonLayer"].ToString()) == 120)
        {
            m_strlabDungeonLv.Format("120");
        }
        else
        {
            m_strlabDungeonLv.Format((int.Parse(res.Data["DungeonLayer"].ToString()) + 1).ToString());
        }
        // Stars from the two map kinds are summed, e.g. 40 and 12 show as 52.
        m_labMapStars.text = (int.Parse(res.Data["mapStar"].ToString()) + int.Parse(res.Data["mapHardStar"].ToString())).ToString();

        m_strlabFriendsNum.Format(
            res.Data["FriendNum"].ToString());

        CalculationLastLoginTime(res.Data["LastLoginDate"].ToString(), res.ServerTime);

        m_labArenaRank.text = res.Data["ArenaRank"].ToString();
        m_labArenaWinRate.text = res.Data["ArenaRate"].ToString();

        m_labCollectionRank.text = res.Data["IllusRank"].ToString();
        m_labCollectedCount.text = res.Data["IllusNum"].ToString();
        m_labCollectedRate.text = res.Data["IllusRate"].ToString();

        m_labLevelRank.text = res.Data["UserRank"].ToString();
        m_strlabLevelBeated.Format(res.Data["UserBeat"].ToString());

        m_jsCardsData = res.Data["Boxs"];

        // Every slot in m_cards is initialised. Slots beyond the reply's box count get Init(null,
        // true), and extra boxes beyond the slot count are ignored.
        int i = 0;
        int length = m_cards.Length;
        int boxCount = m_jsCardsData.Count;
        for (; i < length; ++i)
        {
            if (i >= boxCount)
            {
                m_cards[i].Init(null, true);
            }
            else
            {
                // Status "0" marks a box as active; a card is placed only in a box that is not
                // active and has a non-empty Cards array.
                var active = m_jsCardsData[i]["Status"].ToString() == "0";
                m_cards[i].Init(m_jsCardsData[i]["Id"].ToString(), active);
                m_cards[i].SetNeedAchievementName(m_jsCardsData[i]["AchievementName"].ToString());

                if (!active && m_jsCardsData[i].Contains("Cards") && m_jsCardsData[i]["Cards"].Count > 0)
                {
                    // For the local user only the user-card id is passed. For others the card is
                    // rebuilt from the card database plus the level, evolution, skill, wash
                    // counts, bonuses and skin sent in the reply.
                    if (IsMe)
                    {
                        m_cards[i].SetCard(m_jsCardsData[i]["Cards"][0]["UserCardId"].ToString());
                    }
                    else
                    {
                        var d = Singleton<CardDataBase>.Instance.GetCardForID(m_jsCardsData[i]["Cards"][0]["CardId"].ToString());
                        int t_skinID = int.Parse(m_jsCardsData[i]["Cards"][0]["SkinId"].ToString());
						int t_Level = int.Parse(m_jsCardsData[i]["Cards"][0]["Level"].ToString());
						bool t_isEvolutionMax = m_jsCardsData[i]["Cards"][0]["Evolution"].ToString() != "0";
						string t_SkillNew = m_jsCardsData[i]["Cards"][0]["SkillNew"].ToString();
						int t_nAddAtk = 0;
                        int t_nAddHp = 0;
						int t_WashTimes = int.Parse(m_jsCardsData[i]["Cards"][0]["WashTime"].ToString());
						int t_SuperWashTimes = int.Parse(m_jsCardsData[i]["Cards"][0]["SuperWashTime"].ToString());
						int t_SeniorWashTimes = int.Parse(m_jsCardsData[i]["Cards"][0]["SeniorWashTimes"].ToString());

                        // AddAtk and AddHp are optional; a missing key or a null value leaves the
                        // bonus at 0.
                        if (m_jsCardsData[i]["Cards"][0].Contains("AddAtk"))
                        {
                            if (m_jsCardsData[i]["Cards"][0]["AddAtk"] != null)
                                t_nAddAtk = int.Parse(m_jsCardsData[i]["Cards"][0]["AddAtk"].ToString());
                            else
                                t_nAddAtk = 0;
                        }

                        if (m_jsCardsData[i]["Cards"][0].Contains("AddHp"))
                        {
                            if (m_jsCardsData[i]["Cards"][0]["AddHp"] != null)
                                t_nAddHp = int.Parse(m_jsCardsData[i]["Cards"][0]["AddHp"].ToString());
                            else
                                t_nAddHp = 0;
                        }

						m_cards[i].SetCard(d, t_Level, t_isEvolutionMax,t_SkillNew,t_WashTimes,t_SuperWashTimes,t_SeniorWashTimes, t_nAddAtk, t_nAddHp, t_skinID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the last-login text from the gap between the parsed login time and the server time.
    /// Any parse failure is swallowed and leaves the label unchanged.
    /// </summary>
    void CalculationLastLoginTime(string lastLoginTime, DateTime serverTime)
    {
        try
        {
            DateTime orgTime = DateTime.Parse(lastLoginTime);
            TimeSpan t1 = new TimeSpan(orgTime.Ticks);
            TimeSpan t2 = new TimeSpan(serverTime.Ticks);
            // Duration makes the span absolute, so a login time after server time still gives a
            // positive gap.
            TimeSpan span = t1.Subtract(t2).Duration();

            // This is a calendar test, not a span test: it is true whenever the server's year is
            // larger, or its month number is larger, even if the span is short.
            if (
                (serverTime.Year - orgTime.Year > 0) || (serverTime.Month - orgTime.Month > 0)
                )
            {
                m_labLastLoginDate.stringID = "ui_LastloginDate_MoreThan1Month";
            }
            else
                if (span.Days > 0)
                {
                    m_labLastLoginDate.stringID = "ui_LastloginDate_Date";
                    m_labLastLoginDate.Format(span.Days.ToString());
                }
                else
                    if (span.Hours > 0)
                    {
                        m_labLastLoginDate.stringID = "ui_LastloginDate_Hour";
                        m_labLastLoginDate.Format(span.Hours.ToString());
                    }
                    else
                        if (span.Minutes > 0)
                        {
                            m_labLastLoginDate.stringID = "ui_LastloginDate_Minute";
                            m_labLastLoginDate.Format(span.Minutes.ToString());
                        }
                        else
                        {
                            m_labLastLoginDate.stringID = "ui_LastloginDate_Less1Minute";
                        }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Rescales the content only when the screen width changes, which avoids reapplying the scale
    /// every frame.
    /// </summary>
    void Update()
    {
        base.Update();

        if (Screen.width == m_nWidthRecord)
            return;

        m_nWidthRecord = Screen.width;

        float whRatio = Screen.height / (float)Screen.width;

        // Displays taller than 640:1080 are shrunk to 0.9. For example 768/1024 = 0.75 gives 0.9,
        // while 1080/1920 = 0.5625 gives 1.0.
        whRatio = whRatio > (640f / 1080f) ? 0.9f : 1.0f;
        
        m_tsfContent.localScale = new Vector3(whRatio, whRatio, 1.0f);
    }

    void OnClickAddFriend()
    {
        if (IsMe)
        {
            return;
        }

        // OnAckApplyFriend ends this loading state whether the request succeeded or not.
        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("FUid", UID);

        GameServer.Instance.Request("friend.php?do=Apply", form, OnAckApplyFriend);
    }

    void OnAckApplyFriend(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (!res.Success)
        {
            return;
        }

        // Only a popup is shown; the friend buttons stay unchanged until the other side accepts.
        GeneralMessageBoxController.Pop("已发送好友申请");
    }

    void OnClickDelFriend()
    {
        if (IsMe)
        {
            return;
        }

        // Deletion waits for the confirm box; OnAgreeToDeleteFriend acts only when it reports 1.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
            (box) =>
            {
                ((box as AgreeCancelBox)).Init("删除好友确认");
                ((box as AgreeCancelBox)).SetCallback(this.OnAgreeToDeleteFriend);
            });
    }

    void OnClickAddToBlackList()
    {
        if (IsMe)
        {
            return;
        }

        // Blacklisting is local to the BlackList singleton and sends no server request; the name
        // is stored with the UID.
        Singleton<BlackList>.Instance.Add(UID, NickName);
        SetBlackListState();
    }

    void OnClickRemoveFromBlackList()
    {
        Singleton<BlackList>.Instance.Remove(UID);
        SetBlackListState();
    }

    void OnAgreeToDeleteFriend(int ret)
    {
        if (ret == 1)
        {
            UISystem.Instance.StartLoading(gameObject);

            WWWForm form = new WWWForm();
            form.AddField("FUid", UID);

            GameServer.Instance.Request("friend.php?do=DelFriend", form, OnAckDelFriend);
        }
    }

    void OnAckDelFriend(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (!res.Success)
        {
            return;
        }

        // Buttons are flipped locally on success rather than by reloading the friend list.
        m_objBtnAddFriend.SetActive(true);
        m_objBtnDelFriend.SetActive(false);
    }

    void OnClickChat()
    {
        if (IsMe)
        {
            return;
        }

        // Opens chat and starts a private message addressed by UID and shown with the cached
        // nickname.
        ChatUI.Instance.Open(-200f);
        ChatUI.Instance.WisperToTarget(UID, NickName);
    }

    void OnClickFight()
    {
        if (IsMe)
        {
            return;
        }

        // The battle starts in the window's creation callback, so the battle component exists
        // before StartFreeBattle is called with this UID.
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround",
            (UIWindow layer) =>
            {
                var battle = layer.GetComponent<BattleGroundBase>();
                battle.StartFreeBattle(null, UID, false);
            }
        );
    }

    void OnClickRealtimeBattle()
    {
        if (IsMe)
        {
            return;
        }

        RealtimeBattleMessageParser.RequestRealtimeBattleInvite(UID, NickName);
    }

    /// <summary>
    /// Passed as the avatar picker's callback; it reloads the local user's avatar from UserData
    /// after a change.
    /// </summary>
    public void OnHeaderChanged()
    {
        if (!IsMe)
        {
            return;
        }

        ResourceSystem.LoadAsync(Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()),
        (asset) =>
        {
            if (m_texAvatar)
            {
                m_texAvatar.mainTexture = asset as Texture;
            }
        }
        );
    }

    void OnClickEditAvatar()
    {
        if (!IsMe)
        {
            return;
        }

        UISystem.Instance.CreateMessageBox("GUI/Menu_Set/Headers",
            (box) =>
            {
                (box as HeadersInterface).Init(OnHeaderChanged);
            }
        );
    }
    void OnClickAppellation()
    {
        m_objAppellation.gameObject.SetActive(true);
        // Repositions the grid, then resets the scroll view, so rows built in refreshAppelliation
        // are laid out and scrolled to the start each time the panel opens.
        m_Appellation_gridItem.Reposition();
        m_Appellation_drgpanelItems.ResetPosition();
    }
    void OnClickAppellationCancel()
    {
        m_objAppellation.gameObject.SetActive(false);
    }

    void OnClickEditCards()
    {
        if (!IsMe)
        {
            return;
        }

        // The card-setup window gets the cached box data and RequestPlayerInfo as its callback, so
        // the profile can be reloaded after edits. Before the first reply the cached data is still
        // null.
        UISystem.Instance.CreateWindow("GUI/PlayerInfo/DisplayCardsSet",
            (UIWindow layer) =>
            {
                (layer as DisplayCardsSet).Init(m_jsCardsData, RequestPlayerInfo);
            }
        );
    }

    void OnClickAchievement()
    {
        UISystem.Instance.CreateWindow("GUI/Menu_Achievement/Menu_Achievement");
    }

    void OnClickAccountSwitch()
    {
        //切换账号。
        if (SteamManager.IsSteamPlatform())
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (UIMessageBox layer) =>
            {
                AgreeCancelBox abox = layer.GetComponent<AgreeCancelBox>();
                abox.Init("exitLogin");

                abox.SetCallback((int ret) =>
                {
                    // Only the agree result (1) clears the abnormal-ID flag and logs out.
                    if (ret == 1)
                    {
                        UserPassportData.isAbnormalIDCard = false;
                        GameClient.Instance.Logout();
                    }
                });
            }
            );
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/PlayerInfo/ChangeAccount/ChangeAccountBox", (UIMessageBox layer) =>
            {
                // Other platforms open the account chooser with the stored passport list and
                // SetSelect as the selection callback.
                layer.GetComponent<ChageAccount>().Init(UserPassportData.getPassportArray(), SetSelect);
            }
            );
        }
    }

    public void SetSelect(JsonData pp)
    {
    }

    GameObject m_objChangeName;

    void OnClickChangeNickName()
    {
        // Each click creates a new rename dialog parented under this window at z -20, so it is
        // drawn in front of the profile.
        m_objChangeName = Instantiate(m_objChangeNamePrefab);
        m_objChangeName.transform.parent = gameObject.transform;
        m_objChangeName.transform.localScale = Vector3.one;
        m_objChangeName.transform.localPosition = new Vector3(0, 0, -20);

        m_objChangeName.GetComponent<ChangeNickNameInterface>().Init();
    }

    void OnClickUUID()
    {
        WWWForm form = new WWWForm();
        // An empty form is posted; on success the returned token is copied to the system clipboard
        // and a notice box confirms it.
        GameServer.Instance.Request("aacrole.php?do=GetSToken", form, (GameServer.Response res) => {
            if (res.Success)
            {
                //复制至剪切版
                GUIUtility.systemCopyBuffer = res.Data["stoken"].ToString();
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("ui_copyToClipboard", "dialog_sclose");
                });
            }
        });
    }


    void OnClickClose()
    {
        // Asks for fresh user info before backing out, so screens opened later can reflect changes
        // made here.
        UserData.Instance.RequestUserInfo();

        UISystem.Instance.Backward(gameObject, null);
    }

    /// <summary>
    /// Gift-code redemption. The input box callback posts the code with the server ID and game
    /// name. A network error or an unsuccessful reply shows nothing; otherwise the errorcode picks
    /// the reward display or a message.
    /// </summary>
    async void OnClickInter()
    {
        GiftCodeInputBox m_GiftCodeInputBox = await UISystem.Instance.CreateMessageBox("GUI/PlayerInfo/GiftCode/GiftCodeInputBoxPrefab") as GiftCodeInputBox;
        m_GiftCodeInputBox.Init("giftkey_input");
        m_GiftCodeInputBox.SetCallback2(async (int ret, string txt) =>
        {
            if (ret == 1)
            {
                WWWForm form = new WWWForm();
                form.AddField("Gscode", txt);
                form.AddField("Server", UserPassportData.GameServerID);
                form.AddField("gameName", GameClient.Instance.m_strGameName);

                GameServer.Response res = await GameServer.Instance.Request("activityCode.php?do=GetActiveCodeReward", form);
                // Loading ends as soon as the reply arrives, before it is checked.
                UISystem.Instance.OnLoadOK(gameObject);
                if (!res.NetError)
                {
                    if (res.Success)
                    {
                        string errorString = "";
                        switch (int.Parse(res.Data["errorcode"].ToString()))
                        {
                            // Code 0 hands the whole reply to showGSRewards and returns, so no
                            // error box is shown.
                            case 0:
                                //奖励发放走通用逻辑
                                showGSRewards(res.Data);
                                return;
                            case 10:
                            case 19:
                            case 20:
                                //成功兑换、无效且递归兑换、无此礼包码
                                errorString = LanguageSystem.Instance.IDTable.GetUIString("gsCodeError1");
                                break;
                            case 30:
                            case 50:
                                //超过有效期、礼包码过期
                                errorString = LanguageSystem.Instance.IDTable.GetUIString("gsCodeError2");
                                break;
                            case 31:
                                //兑换过了
                                errorString = LanguageSystem.Instance.IDTable.GetUIString("gsCodeError3");
                                break;
                            case 33:
                                //礼包码已使用、礼包码已领取过
                                errorString = LanguageSystem.Instance.IDTable.GetUIString("gsCodeError4");
                                break;
                            case 35:
                                // 奖品已派发
                                errorString = LanguageSystem.Instance.IDTable.GetUIString("gsCodeError5");
                                break;
                            case 55:
                            case 95:
                            case 96:
                            case 98:
                                //参达数异常、同平台但并不存在此区服、一个玩家领一类码一次限制兑换次数、领取超过了总数量-限用新人兑换码
                                errorString = LanguageSystem.Instance.IDTable.GetUIString("gsCodeError6");
                                break;
                            // Unlisted codes share the same message as 55, 95, 96 and 98.
                            default:
                                //礼包码不存在
                                errorString = LanguageSystem.Instance.IDTable.GetUIString("gsCodeError6");
                                break;
                        }
                        AlphaBox tmpBox = await UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab") as AlphaBox;
                        tmpBox.setInfoText(errorString);
                        tmpBox.setHintsID("dialog_sclose");
                    }
                }
            }
        });
    }

    /// <summary>
    /// Queues a bonus entry for each reward type in the reply and adds the currency amounts to
    /// local user data, so the totals update without a refetch. It then ends loading and shows the
    /// queued bonuses.
    /// </summary>
    private void showGSRewards(JsonData rewards)
    {
        if (rewards.Contains("Cards"))
        {
            for (int i = 0; i < rewards["Cards"].Count; i++)
            {
                // Cards are queued once per unit, e.g. Amount 3 queues "Card_<id>" three times.
                int nCardCount = int.Parse(rewards["Cards"][i]["Amount"].ToString());
                for (int n = 0; n < nCardCount; n++)
                {
                    BonusShow.AddBonus("Card_" + rewards["Cards"][i]["CardId"].ToString());
                }
            }
        }
        if (rewards.Contains("Prop"))
        {
            for (int i = 0; i < rewards["Prop"].Count; i++)
            {
                // Props join id and count with "&", while chips and runes use "_"; each form must
                // match what BonusShow expects.
                BonusShow.AddBonus("Prop_" + rewards["Prop"][i]["PropId"]?.ToString() + "&" + rewards["Prop"][i]["Num"]?.ToString());
            }
        }
        if (rewards.Contains("CardChip"))
        {
            for (int i = 0; i < rewards["CardChip"].Count; i++)
            {
                BonusShow.AddBonus("CardChip_" + rewards["CardChip"][i]["ChipId"]?.ToString() + "_" + rewards["CardChip"][i]["Num"]?.ToString());
            }
        }
        if (rewards.Contains("Runes"))
        {
            for (int i = 0; i < rewards["Runes"].Count; i++)
            {
                BonusShow.AddBonus("Rune_" + rewards["Runes"][i]["RuneId"]?.ToString() + "_" + rewards["Runes"][i]["Amount"]?.ToString());
            }
        }

        // Currency keys are skipped when absent or "0"; each is parsed and added to the matching
        // UserData field.
        if (rewards.Contains("Cash") && rewards["Cash"].ToString() != "0")
        {
            BonusShow.AddBonus("Cash_" + rewards["Cash"].ToString());
            UserData.Instance.Info.Cash += int.Parse(rewards["Cash"].ToString());
        }
        if (rewards.Contains("InoriStone") && rewards["InoriStone"].ToString() != "0")
        {
            BonusShow.AddBonus("InoriStone_" + rewards["InoriStone"].ToString());
            UserData.Instance.Info.InoriStone += int.Parse(rewards["InoriStone"].ToString());
        }
        if (rewards.Contains("DragonGlass") && rewards["DragonGlass"].ToString() != "0")
        {
            BonusShow.AddBonus("DragonGlass_" + rewards["DragonGlass"].ToString());
            // DragonGlass is parsed as long, unlike the int currencies.
            UserData.Instance.Info.DragonGlass += long.Parse(rewards["DragonGlass"].ToString());
        }

        if (rewards.Contains("Coins") && rewards["Coins"].ToString() != "0")
        {
            BonusShow.AddBonus("Coins_" + rewards["Coins"].ToString());
            UserData.Instance.Info.Coins += int.Parse(rewards["Coins"].ToString());
        }

        if (rewards.Contains("Ticket") && rewards["Ticket"].ToString() != "0")
        {
            BonusShow.AddBonus("Ticket_" + rewards["Ticket"].ToString());
            UserData.Instance.Info.Ticket += int.Parse(rewards["Ticket"].ToString());
        }

        // Energy is credited but not queued as a bonus entry.
        if (rewards.Contains("Energy") && rewards["Energy"].ToString() != "0")
        {
            UserData.Instance.Info.Energy += int.Parse(rewards["Energy"].ToString());
        }
        UISystem.Instance.OnLoadOK(gameObject);
        BonusShow.Show(null);
    }

    public static void ShowOther(string UID, bool canFight)
    {
        // Empty UIDs and the local user's own UID are ignored, so the self profile opens only
        // through ShowMyself.
        if (string.IsNullOrEmpty(UID) || UID == UserData.Instance.Info.UID)
        {
            return;
        }

        UISystem.Instance.CreateWindow("GUI/PlayerInfo/PlayerInfo",
            (UIWindow layer) =>
            {
                (layer as PlayerInfo).Init(UID, canFight);
            }
        );
    }

    public static void ShowMyself()
    {
        // Opens the window with the local UID; canFight is false and its button sits in the
        // others-only group.
        UISystem.Instance.CreateWindow("GUI/PlayerInfo/PlayerInfo",
            (UIWindow layer) =>
            {
                (layer as PlayerInfo).Init(UserData.Instance.Info.UID, false);
            }
        );
    }
}
