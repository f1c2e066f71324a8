/*
 * Runs the main hub window. OnLoad fires many server and account requests, picks language-specific
 * logos, and subscribes to an online-status event. Each time the window returns to the top, OnAtop
 * refreshes the side buttons, guides and notices. Most click handlers open another window by
 * prefab path through UISystem. Update blinks the eyes of one poster-girl variant on a random
 * timer and copies the latest world chat lines into two preview rows. A three-state hide button
 * slides groups of bars between anchor objects, and the MenuOpen property slides the drop-down
 * menu in and out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using LitJson;
using P31RestKit;
using PP;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// UIWindow subclass whose lifecycle hooks (OnLoad, OnAtop, OnHide, OnRefresh, OnIndexChanged)
/// drive the refreshes. Handlers named OnClick... take no arguments and are reached by name from UI
/// events, not from code in this class.
/// </summary>
public class MainInterface : UIWindow
{
    public GameObject m_objKanbanObj;
    public GameObject m_objKanban9;
    public GameObject m_objKanban11;
    public Animator m_objEyeAnim;
    public GameObject m_pobjOldMain;
    public GameObject m_pobjNewMain;
    public Transform m_pobjBackground;
    public ChatHints m_pobjChatHints;
    public GameObject m_pobjNewBindparent;
    public GameObject m_pobjNewBindEmailRing;
    public GameObject m_pobjNewBindIDRing;
    public GameObject m_pobjNewBindPhoneRing;
    public GameObject m_objNewLastingLogin;
    public GameObject m_objAward;
    public GameObject m_objNewAward;
    public GameObject m_objDeco;
    public GameObject m_objNewDeco;
    public GameObject m_objShare;
    public GameObject m_objNewShare;
    public GameObject m_pobjRealtimeBattleHints;
    public GameObject m_pobjActivity;
    public GameObject m_pobjInteraction;
    public GameObject m_pobjFirstPay;
    /// <summary>
    /// Set up with this window in OnLoad. It is reloaded on the next OnAtop after
    /// SetYourWifeChanged, its click count is reset in OnHide, and OnClickBlank asks it first
    /// whether a click landed on it.
    /// </summary>
    public PosterGirlController m_YourWife;
    public GameObject m_pobjLive2D;

    public FirstPayController m_firstPayPanel;
    public FirstPayController m_NewfirstPayPanel;
    public MainInterfaceAnim m_btnAnim;
    public GameObject m_pobjLiftButtonParent;
    public GameObject m_pobjRechargeGiftOpen;
    public GameObject m_pobjAddExpInfoOpen;
    public GameObject m_objOpenUpWasteland;
    public GameObject m_objOpenUpWastelandImgChs;
    public GameObject m_objOpenUpWastelandImgEn;
    public UISprite m_sprRedDot;

    public UISprite m_sprSeasonReawardTip;
    public ActivitiesEntrance activityPanel;

    //BtnMenu
    public GameObject m_objMenuParent;
    public GameObject m_objMenuParent_NewYear;
    public UISprite m_sprBtnMenu;
    public UISprite m_sprBtnMenu_NewYear;
    public AnimationCurve m_menuOpenCurve;
    public AnimationCurve m_menuCloseCurve;
    public float m_fBtnOpenTime;
    public float m_fBtnCloseTime;
    /// <summary>
    /// Backing flag for MenuOpen. Change it only through the property, so the slide tweens and the
    /// button sprites stay in step with it.
    /// </summary>
    private bool m_bMenuOpen;

    //新春
    public GameObject m_pobjClouds;
    public GameObject m_pobjMoonBgOld;
    public GameObject m_pobjMoonBgNew;
    public GameObject m_pobjMoonBgOld_new;
    public GameObject m_pobjMoonBgNew_new;

    /// <summary>
    /// Duration in seconds shared by every hide/show slide of the bars, the menu button and the
    /// talk button.
    /// </summary>
    private float _tweenTime = 0.5f;

    //科目Logo
    public GameObject[] m_objChengNei;
    public GameObject[] m_objChengWai;
    public GameObject[] m_objSeason;

    /// <summary>
    /// Element 0 is visible while the user is online and element 1 while offline. SetUserOnLine
    /// always sets them to opposite states.
    /// </summary>
    public GameObject[] m_onLineObj;
    /// <summary>
    /// Raw string from the season PointAward reply. Only the exact text "True" shows the season
    /// reward tip.
    /// </summary>
    public string NoReceive;

    /// <summary>
    /// Minutes part of the time left on the newbie task, taken from the last status reply.
    /// OnRefresh checks it with &gt; 0 before scheduling the 1_2 guide dialog.
    /// </summary>
    public int newBieTasktime = 0;

    private bool isEnterSeason;
    private bool isEnterPray;
    private bool isEnterCurrency;
    private int seasonState;
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static MainInterface Instace;
    public GameObject BtnMenu;
    public GameObject topRightBar;
    public GameObject topLeftBar;
    public GameObject FolderBtns;
    public GameObject bottomLeftBar;
    private bool _btnMenuIn;
    /// <summary>
    /// Hide-button cycle state. 0 means everything is shown, 1 means the menu button has slid out,
    /// and 2 means the bars are hidden and the talk button is shown. _onClickChangeMenuBtn moves it
    /// 0→1→2→0.
    /// </summary>
    private int _btnMenuStatu;
    public UISprite _spriteHide;
    public GameObject _btnTalk;
    public GameObject m_battlePassBtn;
    public GameObject m_battlePassBtnRedPoint;
    /// <summary>
    /// KanbanAmi sets this true only for id "10". While it is false, the talk button tweens do
    /// nothing.
    /// </summary>
    private bool interactionPossible;
    private bool m_bStart;
    /// <summary>
    /// Set by SetYourWifeChanged. The next OnAtop consumes it, so the poster girl reloads once,
    /// when the window is visible again.
    /// </summary>
    private bool m_bReloadYourWife;
    private bool isBindId;
    public int num;
    /// <summary>
    /// Non-null while the firework effect from OnClickGift is alive. This blocks a second effect
    /// until the effect's callback clears it.
    /// </summary>
    private Effect m_pobjGiftEffect;
    /// <summary>
    /// Every use goes through ?. so a null camera is tolerated. The gift effect is then parented to
    /// no camera, and OnIndexChanged skips the camera toggle.
    /// </summary>
    private GameObject m_pobjBackgroundCamera;
    /// <summary>
    /// Snapshot of the left-button parent's children, taken by LeftButton. Children added later are
    /// missing until LeftButton runs again.
    /// </summary>
    public GameObject[] childGoArr;
    /// <summary>
    /// Countdown in seconds to the next eye animation. It starts at 0, so the first frame with the
    /// variant-11 poster girl active triggers at once.
    /// </summary>
    private float timer;
    /// <summary>
    /// This flag is the only difference between the two devil-trial handlers, which open the same
    /// window.
    /// </summary>
    public bool isOldDevil;
    public UITexture m_DLC_Btn_BG;
    public GameObject m_DLC_New;
    /// <summary>
    /// JSON array of the game servers this account has used, parsed from the GAME_SERVER entry. It
    /// stays null until a successful reply carries that entry.
    /// </summary>
    private JsonData m_UsedServerList;
    public bool isFightFail;
    public UIDraggablePanel chat_Panel;
    public ChatMessage message1;
    public ChatMessage message2;
    /// <summary>
    /// Update compares this with the chat count and rebuilds the preview rows while the two differ.
    /// </summary>
    private int chatShowIndex;
    /// <summary>
    /// Set at the start of OpenCrystalAbyssNotice. That method therefore runs its check at most
    /// once for each window instance.
    /// </summary>
    private bool isReadCrystalAbyssNotice;
    /// <summary>
    /// True until the first OnAtop, which runs the guide check and the sign-award popup just once.
    /// </summary>
    private bool bFirstBlood = true;

    public bool MenuOpen
    {
        get { return m_bMenuOpen; }
        // Protected, so outside code changes the menu through OnMenu or CloseMenu.
        protected set
        {
            // Assigning the current value returns early, so the slide is not restarted halfway.
            if (m_bMenuOpen == value)
            {
                return;
            }
            m_bMenuOpen = value;
            if (m_bMenuOpen)
            {
                // The regular and new-year menu parents always move together. Opening slides both
                // to x = 0 and closing slides both to x = -820, each with its own duration and
                // curve.
                TweenPosition.Begin(m_objMenuParent, m_fBtnOpenTime, new Vector3(0, 50)).animationCurve =
                    m_menuOpenCurve;
                TweenPosition.Begin(m_objMenuParent_NewYear, m_fBtnOpenTime, new Vector3(0, 50)).animationCurve =
                    m_menuOpenCurve;
                m_sprBtnMenu.spriteName = "xiala_shou";
                m_sprBtnMenu_NewYear.spriteName = "xiala_shou";
            }
            else
            {
                TweenPosition.Begin(m_objMenuParent, m_fBtnCloseTime, new Vector3(-820, 50)).animationCurve =
                    m_menuCloseCurve;
                TweenPosition.Begin(m_objMenuParent_NewYear, m_fBtnCloseTime, new Vector3(-820, 50)).animationCurve =
                    m_menuCloseCurve;
                m_sprBtnMenu.spriteName = "xiala_kai";
                m_sprBtnMenu_NewYear.spriteName = "xiala_kai";
            }
        }
    }

    /// <summary>
    /// Startup sequence. Most calls here are fire-and-forget requests whose callbacks update the UI
    /// later, so nothing after them can rely on their results.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        _btnMenuStatu = 0;
        Singleton<StoreController>.Instance.CheckHuaweiPendingOrder();
        Singleton<StoreController>.Instance.CheckPendingOrderInHonorPlatform();
        Singleton<CardDataBase>.Instance.NetSGetAllHarmoniousCard();

        m_pobjClouds.SetActive(true);
        m_pobjMoonBgOld.SetActive(false);
        // Clears the navigation's loading flag for this window as it loads.
        op.startLoading = false;
        // Saved at once so the flag is written even if the app stops soon after.
        PlayerPrefs.SetString("loginedGame", "true");
        PlayerPrefs.Save();
        GetComponent<UserInfoNotice>().Init();
        Singleton<CardDataBase>.Instance.QueryAwakingCard();
        m_YourWife.Init(this);

        m_firstPayPanel.Init(this);
        m_NewfirstPayPanel.Init(this);
        // The bind ring starts hidden. CheckBindIDCard below shows it again only when the account
        // check reports the ID card as unbound.
        m_pobjNewBindIDRing.SetActive(false);
        m_pobjNewBindparent.SetActive(false);

        OnNewbieTask();

        CheckBindIDCard();

        m_btnAnim.ChangeRotateDirection();
        UserData.Instance.RequestUserActivity();
        UserData.Instance.RequestAppellation();
        UserData.Instance.RequestCamp();

        Singleton<BlackList>.Instance.Load();

        ChatServer.Instance.StartWork();

        Singleton<GuideSystem>.Instance.InitGuideData();

        UserData.Instance.StartRequestUserInfo();
        UserData.Instance.BattleGroundInfo();
        UserData.Instance.BattleGuideInfo();
        if (GameClient.Instance.m_eAuthPlatforms == AuthPlatforms.PP && !GameClient.Instance.isChsOverseas)
        {
            UserAntindulgence.Instance.StartRequestPPHeart();
        }

        UserData.Instance.ReadPomptIDArray();
        UserData.Instance.ReadStageIDArray();
        // SendMessage calls OnUpdateUserInfo on every component of this GameObject that defines
        // it.
        SendMessage("OnUpdateUserInfo");
        requestPPNickName();
        FirstPayTimeLimit();
        // Must run before SetRealtimeBattleHint, which loops over childGoArr.
        LeftButton();
        SeasonRewardNoReceive();
        DLCMapStages();
        Singleton<StoreController>.Instance.GetPassportPayChannels();

        #region 科目Logo显示

        if (GameClient.Instance.m_strLanguage == "chs")
        {
            m_objChengNei[0].SetActive(true);
            m_objChengNei[1].SetActive(false);
            m_objChengWai[0].SetActive(true);
            m_objChengWai[1].SetActive(false);
            m_objSeason[0].SetActive(true);
            m_objSeason[1].SetActive(false);
        }
        else if (GameClient.Instance.m_strLanguage == "en")
        {
            m_objChengNei[1].SetActive(true);
            m_objChengNei[0].SetActive(false);
            m_objChengWai[1].SetActive(true);
            m_objChengWai[0].SetActive(false);
            m_objSeason[1].SetActive(true);
            m_objSeason[0].SetActive(false);
        }

        #endregion

        // Removed again in OnDestroy. Otherwise the event would keep a handler on a destroyed
        // window.
        UserAntindulgence.Instance.UserOnLineEvent += SetUserOnLine;
        ShowDLCBtnStyle();
        // Not awaited here, so the battle pass button changes state whenever that reply arrives.
        SetbattlePassBtnState();
    }

    void SetUserOnLine(bool _isOnline)
    {
        m_onLineObj[0].gameObject.SetActive(_isOnline);
        m_onLineObj[1].gameObject.SetActive(!_isOnline);
    }

    public void DebugDeviceCode(string _deciceCode)
    {
        string debug = string.Format("设备码： {0}", _deciceCode);
        // Shows the device code in a closable alpha box, with the label built two lines above.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
        {
            AlphaBox _becode = layer.GetComponent<AlphaBox>();
            _becode.setInfoText(debug);
            _becode.setHintsID("dialog_sclose");
        });
    }

    protected override void OnAtop(UISystem.Navigation op)
    {
        base.OnAtop(op);
        // Runs on every return to the top, because salary, login and deco state may have changed
        // while other windows were open.
        SetLeftBtnsStatusAndReposition();
        if (m_bReloadYourWife)
        {
            m_bReloadYourWife = false;
            m_YourWife.PrepareReloadYourWife();
        }

        if (bFirstBlood)
        {
            bFirstBlood = false;
            Singleton<GuideSystem>.Instance.hasActiveGuide();
            if (UserData.Instance.hasNewSignAward)
            {
                UserSignAwardBox.Show();
            }
        }

        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterMainUI);
        m_pobjBackground.gameObject.SetActive(true);
        // Both notice checks are skipped while a White_Dialog exists anywhere in the scene.
        if (!FindObjectOfType<White_Dialog>() && UpdateAnnouncementMgr.m_isFirstMainUIEnter)
        {
            UpdateAnnouncementMgr.RequerUpdateTips(true);
        }

        //等待公告显示打开水晶渊狱引导
        if (!FindObjectOfType<White_Dialog>() && !isReadCrystalAbyssNotice && UserData.Instance.Info.Level > 60)
        {
            OpenCrystalAbyssNotice();
        }
    }

    protected override void OnHide(UISystem.Navigation op)
    {
        // Shuts chat down, resets the poster-girl click count and closes the activity panel each
        // time the window is hidden.
        ChatUI.Shutdown();
        m_YourWife.ResetClickCount();
        activityPanel.Close();
    }

    /// <summary>
    /// async void, so the caller never sees exceptions or completion from the awaited battle pass
    /// refresh at the end.
    /// </summary>
    protected override async void OnRefresh(UISystem.Navigation op)
    {
        if (Singleton<PrayData>.Instance.isConsume)
        {
            // A pray consumption may have spent currency, so user info is fetched again.
            UserData.Instance.RequestUserInfo();
        }

        if (isEnterSeason)
        {
            SeasonRewardNoReceive();
        }

        // One-shot flag set by OnClickCurrencyExchange. It is cleared here so the refresh happens
        // once for each visit.
        if (isEnterCurrency)
        {
            UserData.Instance.RequestUserInfo();
            isEnterCurrency = false;
        }

        if (GuideSystem.Guide_1_2 && newBieTasktime > 0)
        {
            Debug.LogWarning("CardSetting_Dialog1_2");
            // The guide dialog is created after a 0.5 second NextTick delay, not during the
            // refresh itself.
            GameClient.Instance.NextTick(delegate
            {
                UISystem.Instance.CreateDialogGuideBox("Guide/CardSetting_Dialog1_2", delegate (StepDialog dialog)
                {
                    dialog.GetComponent<Guide_1_2>().init();
                });
            }, 0.5f);
        }

        int i = 0;
        if (newBieTasktime > 0)
        {
            OnNewbieTask();
        }
        else
        {
            i++;
            if (i == 1)
            {
                OnNewbieTask();
            }
        }

        m_btnAnim.ChangeRotateDirection();
        Singleton<GuideSystem>.Instance.InitGuideData();
        SendMessage("OnUpdateUserInfo");

        // Awaited last, so every synchronous refresh above has already run when the request
        // starts.
        await SetbattlePassBtnState();
    }

    protected override void OnIndexChanged(bool isShow)
    {
        // Shows or hides the background and its camera along with the window's visibility. Either
        // one may be null.
        m_pobjBackground?.gameObject.SetActive(isShow);
        m_pobjBackgroundCamera?.SetActive(isShow);
    }

    private void Awake()
    {
        Instace = this;
    }

    void OnDestroy()
    {
        // Outside play mode the chat shutdown and the unsubscribe are both skipped.
        if (Application.isPlaying)
        {
            ChatUI.Shutdown();
            UserAntindulgence.Instance.UserOnLineEvent -= SetUserOnLine;
        }
    }

    void OnMainBG()
    {
        // Only the NewYear weather shows the new main layout. Any other weather shows the old one.
        if (NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.NewYear)
        {
            m_pobjOldMain.SetActive(false);
            m_pobjNewMain.SetActive(true);
        }
        else
        {
            m_pobjOldMain.SetActive(true);
            m_pobjNewMain.SetActive(false);
        }
    }

    public void SetYourWifeChanged()
    {
        m_bReloadYourWife = true;
    }

    public void LeftButton()
    {
        // Rebuilds the array to match the current child count, in sibling order.
        childGoArr = new GameObject[m_pobjLiftButtonParent.transform.childCount];
        for (int i = 0; i < childGoArr.Length; i++)
        {
            childGoArr[i] = m_pobjLiftButtonParent.transform.GetChild(i).gameObject;
        }
    }

    public void ActivityOpen(int acticity)
    {
        // Zero or a negative value hides the activity entry. A positive value leaves it in
        // whatever state it is already in.
        if (acticity <= 0)
            m_pobjActivity.gameObject.SetActive(false);
    }

    void OnClickAvatar()
    {
        PlayerInfo.ShowMyself();
    }

    void OnSociety()
    {
        UISystem.Instance.CreateWindow("GUI/Society/friend/FriendListInterface");
    }

    void OnClickSocietyMain()
    {
        UISystem.Instance.CreateWindow("GUI/Society/SocietyMainInterface");
    }

    public void FirstPayTimeLimit()
    {
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            m_objOpenUpWastelandImgChs.SetActive(true);
            m_objOpenUpWastelandImgEn.SetActive(false);
        }
        else
        {
            m_objOpenUpWastelandImgChs.SetActive(false);
            m_objOpenUpWastelandImgEn.SetActive(true);
        }

        // int.Parse throws if TimeLimit is null or not a whole number. The value is treated as
        // seconds.
        int firstPaytime = int.Parse(UserData.Instance.Info.TimeLimit);
        Debug.LogWarning("firstPaytime" + firstPaytime);
        // Example: 200000 seconds / 86400 = 2, so the label reads "2天" or "2days". Below 86400 the
        // timer is still set, but the label text is left unchanged.
        if (firstPaytime / 86400 > 0)
        {
            m_firstPayPanel.m_Timelimit.setlimitTime(firstPaytime);
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                m_firstPayPanel.m_Timelimittxt.text = (firstPaytime / 86400) + "天";
            }
            else if (GameClient.Instance.m_strLanguage == "en")
            {
                m_firstPayPanel.m_Timelimittxt.text = (firstPaytime / 86400) + "days";
            }
        }
        else
        {
            m_firstPayPanel.m_Timelimit.setlimitTime(firstPaytime);
        }

        // The first-pay entry is hidden in every case after the timer is set.
        m_pobjFirstPay.gameObject.SetActive(false);
    }

    public void DLCMapStages()
    {
        // Both requests share one handler, and their rows merge into one dictionary keyed by
        // MapStageId.
        GameServer.Instance.Request("seasonmapstage.php?do=GetMapStageALL", null, GetMapStageALLData);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=GetMapStageALL", null, GetMapStageALLData);
    }

    private void GetMapStageALLData(GameServer.Response res)
    {
        // Called for every reply, failed ones included, before the success check.
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.Success)
        {
            for (int i = 0; i < res.Data.Count; i++)
            {
                // If both replies hold the same MapStageId, the reply processed later overwrites
                // the earlier row.
                var key = res.Data[i]["MapStageId"].ToString();
                if (Singleton<SeasonData>.Instance.DLC_MapStageData.ContainsKey(key))
                {
                    Singleton<SeasonData>.Instance.DLC_MapStageData[key] = res.Data[i];
                }
                else
                {
                    Singleton<SeasonData>.Instance.DLC_MapStageData.Add(key, res.Data[i]);
                }
            }
        }
    }

    public void SeasonRewardNoReceive()
    {
        GameServer.Instance.Request("seasonmapstage.php?do=PointAward", null, OnSeasonAwards);
    }

    public void OnSeasonAwards(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // Compares the string form of the value, so only "True" turns the tip on.
            NoReceive = ret.Data["NoReceive"].ToString();
            if (NoReceive == "True")
            {
                Debug.LogWarning("NoReceive" + NoReceive);
                m_sprSeasonReawardTip.gameObject.SetActive(true);
            }
            else
            {
                m_sprSeasonReawardTip.gameObject.SetActive(false);
            }
        }
    }

    void OnClickFirstAccrualRecharge()
    {
        UISystem.Instance.CreateWindow("GUI/MainInterface/FirstAccrualRecharge", delegate (UIWindow box)
        {
            box.GetComponent<FirstAccrualRecharge>().init();
        });
    }

    void OnClickExpState()
    {
        UISystem.Instance.CreateMessageBox("GUI/MainInterface/ExpStatesDetails", delegate (UIMessageBox box)
        {
            box.GetComponent<ExpStatesDetails>().Init();
        });
    }

    public void OnNewbieTask()
    {
        GameServer.Instance.Request("noviceTasks.php?do=GetUserTaskStatus", null, OnNewbieTaskShow);
    }

    public void OnNewbieTaskShow(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // The award flag comes from the string form of the value, so only "True" counts.
            bool haveUserAward = (ret.Data["HaveUserAward"].ToString() == "True") ? true : false;
            // A missing task time hides the newbie task entry and marks it as not shown.
            if (ret.Data["UserTaskTime"] == null)
            {
                m_objOpenUpWasteland.SetActive(false);
                UserInfo.NewbieTaskShow = false;
            }
            else
            {
                int usertasktime = int.Parse(ret.Data["UserTaskTime"].ToString());
                // Reads UserTaskTime as Unix seconds and turns it into local time, then subtracts
                // the current time.
                DateTime endTimeStamp =
                    TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddSeconds(usertasktime);
                TimeSpan ts1 = new TimeSpan(endTimeStamp.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime.Now.Ticks);
                TimeSpan ts = ts1.Subtract(ts2);
                // TimeSpan.Minutes is only the minutes part, from -59 to 59. For example, 2 h 5
                // min left gives 5, and 2 h 0 min gives 0.
                newBieTasktime = ts.Minutes;
                m_objOpenUpWasteland.SetActive(true);
                UserInfo.NewbieTaskShow = true;
            }

            // The red dot follows the award flag whenever the request succeeds, whether or not a
            // task time is present.
            m_sprRedDot.gameObject.SetActive(haveUserAward);
        }
    }

    public void MaininterFaceBG(string isprop)
    {
    }

    public void KanbanAmi(string currentID)
    {
        // Cleared first, so every id except "10" leaves the talk button tweens disabled.
        interactionPossible = false;
        switch (currentID)
        {
                // Each case shows one poster-girl variant and hides the others. Any id other than
                // "9", "10" or "11" hides all of them.
                case "9":
                    m_objKanban9.SetActive(true);
                    m_objKanban11.SetActive(false);
                    m_pobjLive2D.SetActive(false);
                    m_pobjInteraction.SetActive(false);
                    break;
                case "10":
                    m_pobjLive2D.SetActive(true);
                    m_pobjInteraction.SetActive(true);
                    m_objKanban9.SetActive(false);
                    m_objKanban11.SetActive(false);
                    interactionPossible = true;
                    break;
                case "11":
                    m_pobjLive2D.SetActive(false);
                    m_pobjInteraction.SetActive(false);
                    m_objKanban9.SetActive(false);
                    m_objKanban11.SetActive(true);
                    break;
                default:
                    m_objKanban9.SetActive(false);
                    m_pobjLive2D.SetActive(false);
                    m_pobjInteraction.SetActive(false);
                    m_objKanban11.SetActive(false);
                    break;
            }
        }

    void OnShop()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew");
        // Selects the tab through FindWindow straight after creation, while OnRewardStore selects
        // its tab in the creation callback.
        UISystem.Instance.FindWindow<UIStoreNew>().OnClickJinnzhuan();
    }

    void OnClickTreasureShop()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew");
        UISystem.Instance.FindWindow<UIStoreNew>().OnClickMibao();
    }

    void OnClickActivity()
    {
        UserActivity.Instance.isCreate = true;
        UserActivity.Instance.init();
    }

    void OnClickArenan()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/Arena");
    }

    void OnButtonMap()
    {
        UISystem.Instance.CreateWindow("GUI/MapStage/MapSelectorUI");
    }

    void OnClickBossWar()
    {
        UISystem.Instance.CreateWindow("GUI/BossWar/BossWar"); //魔王之战UI入口
    }

    void OnClickThieveWar()
    {
        UISystem.Instance.CreateWindow("GUI/ThieveWar/ThieveList"); //强盗入侵UI入口
    }

    void OnRewardStore()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate (UIWindow layer)
        {
            layer.GetComponent<UIStoreNew>().OnClickKapai();
        });
    }

    void OnClickChopShopBtn()
    {
        UISystem.Instance.CreateWindow("GUI/ChopShop/ChopShop");
    }

    void OnClickGame()
    {
        UISystem.Instance.CreateWindow("GUI/PlayGround/PlayGroundInterface");
    }

    void OnClickAdvertisement()
    {
        UISystem.Instance.CreateMessageBox("GUI/MainInterface/Advertisement", delegate (UIMessageBox box) { });
    }

    void OnClickMysticMaze()
    {
        UISystem.Instance.CreateWindow("GUI/MysticMaze/MysticMazeUI", delegate (UIWindow layer) { });
    }

    void OnClickJourney()
    {
        UISystem.Instance.CreateWindow("GUI/Journey/JourneyInterface", delegate (UIWindow layer) { });
    }

    void OnWisperToFriend(string uid)
    {
        // Delayed by one tick, then clicks the chat hints to open chat before starting the whisper
        // to uid.
        GameClient.Instance.NextTick(delegate
        {
            m_pobjChatHints.SendMessage("OnClick");
            ChatUI.Instance.OnWisperToFriend(uid);
        });
    }

    void OnClickGift()
    {
        // Only one firework may exist at a time, and later clicks are ignored until it finishes.
        if (m_pobjGiftEffect != null)
        {
            return;
        }

        Effect.Create("EFF_XinNian/EFF_YanHua_Da", delegate (Effect effect)
        {
            // Stored even when the effect comes back null, which leaves the guard open for another
            // try.
            m_pobjGiftEffect = effect;
            if (effect == null)
            {
                return;
            }

            // If the camera has a child marker named after the effect, its position is reused.
            // Otherwise the effect sits at the camera origin, or the scene's while the camera is unassigned.
            Transform transGift = m_pobjBackgroundCamera?.transform.Find("EFF_YanHua_Da");

            effect.transform.parent = m_pobjBackgroundCamera?.transform;
            if (transGift != null)
            {
                effect.transform.localPosition = transGift.localPosition;
            }
            else
            {
                effect.transform.localPosition = Vector3.zero;
            }

            // When the effect finishes, the guard is cleared so the gift can be clicked again.
            effect.SetCallback(delegate { m_pobjGiftEffect = null; });
        });
    }

    void OnClickWorship()
    {
        UISystem.Instance.CreateWindow("GUI/RankList/RankMain");
    }

    void OnClickCompete()
    {
        UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingEnterGame");
    }

    void OnClickLastingLogin()
    {
        UISystem.Instance.CreateWindow("GUI/Activity/LastingLogin/LastingLoginWindow");
    }

    void SetRealtimeBattleHint(bool set)
    {
        // Returns early when the hint is already in the requested state.
        if (m_pobjRealtimeBattleHints.activeSelf == set)
        {
            return;
        }

        for (int i = 0; i < childGoArr.Length; i++)
        {
            if (childGoArr[i].activeInHierarchy)
            {
                num = i += 1;
            }
        }

        m_pobjRealtimeBattleHints.SetActive(set);
    }

    void OnClickRealtimeBattleHints()
    {
        // With no pending invites the click does nothing. Otherwise only the oldest invite, at
        // index 0, is offered.
        if (RealtimeBattleMessageParser.inviteList.Count == 0)
        {
            return;
        }

        RealtimeBattleMessageParser.Invite invite = RealtimeBattleMessageParser.inviteList[0];
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
            (layer) =>
            {
                AgreeCancelBox msgBox = layer.GetComponent<AgreeCancelBox>();
                msgBox.Init("realtimebattle_invited");
                msgBox.Format(invite.nick);
                // Result 1 is an accept and any other value a decline. invite.exist is checked
                // when the player answers, since the invite may have gone away while the box was
                // open.
                msgBox.SetCallback(delegate (int result)
                {
                    if (invite.exist)
                    {
                        RealtimeBattleMessageParser.ConfirmRealtimeBattle(invite, result == 1);
                    }
                });
            });
    }

    public bool OpenMengHuiLiZhan { get; set; }

    public bool OpenMoShenShiLian { get; set; }

    public bool OpenMoShenSiNue { get; set; }

    public bool OpenInfinitePalace { get; set; }

    public bool OpenAwarkingCard { get; set; }

    public bool OpenEvilWave { get; set; }

    public bool OpenMiJingTanSuo { get; set; }

    public bool OpenXingChenYuanZheng { get; set; }

    public bool OpenSaijiYuanZheng { get; set; }

    public bool OpenRanShaoZhengTu { get; set; }

    public void OnClickDevilTrials()
    {
        isOldDevil = true;
        UISystem.Instance.CreateWindow("GUI/DevilTrials/DevilTrialsInterface");
    }

    public void OnClickNewDevilTrials()
    {
        isOldDevil = false;
        UISystem.Instance.CreateWindow("GUI/DevilTrials/DevilTrialsInterface");
    }

    void OnClickStarExpedition()
    {
        UISystem.Instance.CreateWindow("GUI/StarExpedition/StarExpeditionInterface");
    }

    void OnClickRankSeasion()
    {
        Debug.Log("===>打开赛季排位战");
        UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattleSeason");
    }

    void OnClickCompettionSeason()
    {
        UISystem.Instance.CreateWindow("GUI/CompettionSeason/CompettionSeason");
    }

    void OnClickSecretLand()
    {
        UISystem.Instance.CreateWindow("GUI/RuinExplorers/RuinExplorers");
    }

    void OnClickInfinitePalace()
    {
        UISystem.Instance.CreateWindow("GUI/EndlessPalace/UIEndlessPalace");
    }

    void OnClickCardAwakening()
    {
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardAwakening");
    }

    void OnClickExchangeStore()
    {
        UISystem.Instance.CreateWindow("GUI/ExchangeStore/ExchangeStore");
    }

    void OnClickCapsuleToy()
    {
        UISystem.Instance.CreateWindow("GUI/CapsuleToy/CapsuleToyWindow");
    }

    void OnClickCurrencyExchange()
    {
        // One-shot flag that makes the next OnRefresh fetch user info again.
        isEnterCurrency = true;
        UISystem.Instance.CreateWindow("GUI/Pray/CurrencyExchange/CurrencyExchangeWindowPrefab");
    }

    void OnClickEvilWave()
    {
        UISystem.Instance.CreateWindow("GUI/EvilWave/EvilWave");
    }

    void OnClickCloseActivityPanel()
    {
        activityPanel.Close();
    }

    void OnClickOpenActivityPanel()
    {
        // The layout is updated before opening, so the panel shows its current entries.
        activityPanel.updateLayout();
        activityPanel.Open();
    }

    void OnMenu()
    {
        // Toggles through the property, which plays the matching slide.
        MenuOpen = !MenuOpen;
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.CilckMainMenu);
        UserActivity.Instance.isCreate = false;
        // Refreshes user activity without creating its window, and shows the notes in the refresh
        // callback.
        UserActivity.Instance.OnReflash(() => { GetComponent<UserInfoNotice>().ShowNote(); });
    }

    void OnClickBlank()
    {
        // A click on the poster girl is handled by the poster girl itself, and the menu stays as
        // it is.
        if (m_YourWife.ClickedPosterGirl(Input.mousePosition))
        {
            return;
        }

        CloseMenu();
    }

    public void CloseMenu()
    {
        if (MenuOpen)
        {
            MenuOpen = false;
        }
    }

    public void OnClickPray()
    {
        UISystem.Instance.CreateWindow("GUI/Pray/Pray");
    }

    public void OnClickCrystalAbyss()
    {
        UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssMain");
    }

    public void OnClickBattlePass()
    {
        Singleton<StoreController>.Instance.GetPassportPayChannels();
        PassportPay.GetBattlePassGift(async result =>
        {
            // On a failed gift request nothing opens.
            if (result.Success is false)
            {
                return;
            }

            UserBattlePassData.Instance.BattlePassGiftList = new List<GoodsData>();
            JsonData returnObjs = result.data["returnObjs"];
            // The first element of returnObjs holds a JSON string. It is parsed a second time, and
            // each element of that array becomes a GoodsData.
            returnObjs = JsonMapper.ToObject(returnObjs[0].ToString());
            for (int i = 0; i < returnObjs.Count; i++)
            {
                var info = new GoodsData(returnObjs[i], false, true);
                UserBattlePassData.Instance.BattlePassGiftList.Add(info);
            }

            UISystem.Instance.StartLoading(gameObject);
            var ret = await BattlePassController.GetAllBattlePassInfo();
            // A failed info fetch shows an error box, but the loading state is still cleared and
            // the battle pass window still opens.
            if (ret.success is false)
            {
                BattlePassController.OpenMessageBox(ret.error);
            }

            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.CreateWindow("GUI/BattlePass/BattlePass");
        });
    }

    void OnClickBuyGem()
    {
        // The gem store opens only once an ID card or a phone is bound. Otherwise a box offers the
        // binding choices.
        if (UserPassportData.isIDCardBound || UserPassportData.isPhoneBound)
        {
            UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate (UIWindow layer)
            {
                layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox",
                delegate (UIMessageBox box) { });
        }
    }

    public void SetLeftBtnsStatusAndReposition()
    {
        // Returns without changes before user info has loaded.
        if (UserData.Instance.Info == null)
        {
            return;
        }

        m_objAward.SetActive(UserData.Instance.Info.SalaryCount > 0);
        m_objNewAward.SetActive(UserData.Instance.Info.SalaryCount > 0);
        m_objNewLastingLogin.SetActive(UserData.Instance.Info.LastingLogin);
        int count = 0;
        if (m_objAward.activeSelf)
        {
            count++;
        }

        if (m_objNewAward.activeSelf)
        {
            count++;
        }

        if (m_objNewLastingLogin.activeSelf)
        {
            count++;
        }

        // Deco is shown only when fewer than three buttons are already visible. Example: salary
        // count 2 and lasting login true gives award, new award and lasting login, so count = 3
        // and deco is hidden. With salary 0 the count is 1, so deco shows and the count becomes 2.
        if (UserData.Instance.Info.DecoStatus)
        {
            if (count < 3)
            {
                m_objDeco.SetActive(true);
                m_objNewDeco.SetActive(true);
                count++;
            }
            else
            {
                m_objDeco.SetActive(false);
                m_objNewDeco.SetActive(false);
            }
        }
        else
        {
            m_objDeco.SetActive(false);
            m_objNewDeco.SetActive(false);
        }

        if (UserData.Instance.Info.WeChatShareIsOpen && UserData.Instance.Info.WeChatTodayShareCount < 1)
        {
            m_objShare.SetActive(false);
            m_objNewShare.SetActive(false);
        }
        else
        {
            m_objShare.SetActive(false);
            m_objNewShare.SetActive(false);
        }

        // Both grids are repositioned so hidden buttons leave no gaps.
        m_objAward.transform.parent.GetComponent<UIGrid>().Reposition();
        m_objNewAward.transform.parent.GetComponent<UIGrid>().Reposition();
    }

    void OnClickFightRecords()
    {
        UISystem.Instance.CreateWindow("GUI/Menu_FightRecords/Menu_FightRecords");
    }

    void OnClickDeco()
    {
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/FragDecompose");
    }

    void OnClickStrengthenRoom()
    {
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenMainInterface");
    }

    public void CheckBindIDCard()
    {
        // Outside the PP platform, or for a language other than chs, the ID card is treated as
        // bound and the ring stays hidden.
        if ((GameClient.Instance.m_eAuthPlatforms != AuthPlatforms.PP) || (GameClient.Instance.m_strLanguage != "chs"))
        {
            UserPassportData.isIDCardBound = true;
            m_pobjNewBindIDRing.SetActive(false);
            return;
        }

        // In these two cases the method returns with the ring still hidden from OnLoad and the
        // bound flag unchanged.
        if (GameClient.Instance.isChsOverseas)
        {
            return;
        }

        if (SteamManager.IsSteamPlatform())
        {
            return;
        }

        PassportAccount.checkBindCard(UserPassportData.UserName, delegate (CallbackData callback)
        {
            if (callback.Success is false)
            {
                // A failed check shows the bind ring and lays out the left buttons again.
                m_pobjNewBindIDRing.SetActive(true);
                SetLeftBtnsStatusAndReposition();
                return;
            }

            // A reply without returnCode changes nothing. A code other than the two handled below
            // leaves the ring as it was.
            if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
            {
                string returnCode = callback.data["returnCode"].ToString();
                if (returnCode == "0")
                {
                    m_pobjNewBindIDRing.SetActive(true);
                }
                else if (returnCode == "90424")
                {
                    m_pobjNewBindIDRing.SetActive(false);
                    UserPassportData.isIDCardBound = true;
                }

                SetLeftBtnsStatusAndReposition();
            }
            //绑定身份证 0:未绑定(走原来的绑定方式)  90424:已绑定（但无实名认证）公司这边未绑定（走token绑定） 其他返回码：跨平台   	
        });
    }

    void OnNewsLetter()
    {
        Debug.Log("OnClick News Letter");
        UserActivity.Instance.isCreate = true;
        UserActivity.Instance.init();
    }

    void OnInsideCity()
    {
        UISystem.Instance.CreateWindow("GUI/MainInterface/InnerCity");
    }

    void OnOpenUpWasteland()
    {
        UISystem.Instance.CreateWindow("GUI/OpenUpWasteland/NewbieTask");
        // The guide dialog is destroyed in every case. With the 1_2 guide active, the call is made
        // again and the guide flag cleared, so OnRefresh stops scheduling that dialog.
        UISystem.Instance.DestroyGuideDialog();
        if (GuideSystem.Guide_1_2)
        {
            UISystem.Instance.DestroyGuideDialog();
            GuideSystem.Guide_1_2 = false;
        }
    }

    void OnOutCity()
    {
        UISystem.Instance.CreateWindow("GUI/OutCity/OutCityUI");
    }

    public void ShowDLCBtnStyle()
    {
        // Accounts without SeasonDlcInfo keep the button as it is in the prefab.
        if (!UserData.Instance.Info.m_pobjData["actStatus"].Contains("SeasonDlcInfo"))
        {
            return;
        }

        JsonData DLC_Data = UserData.Instance.Info.m_pobjData["actStatus"]["SeasonDlcInfo"];
        string DLC_Status = DLC_Data["Status"].ToString();
        string MapId = DLC_Data["MapId"].ToString();
        string textureName = "";
        string url = "";

        // A status of -1 or 0, or map id "0", falls back to the title image for map "2000".
        if (DLC_Status == "-1" || DLC_Status == "0" || MapId == "0")
        {
            MapId = "2000";
        }

        // The new badge shows only when ThreeDays exists and equals "1".
        if (DLC_Data.Contains("ThreeDays") && DLC_Data["ThreeDays"].ToString() == "1")
        {
            m_DLC_New.SetActive(true);
        }
        else
        {
            m_DLC_New.SetActive(false);
        }

        if (GameClient.Instance.m_strLanguage == "chs")
        {
            url = "http://cdn.gamecdn.example/mkhx/public/DLC/Title_" + MapId + ".jpg";
            textureName = "Localization/chs/textures/DLC/Title_" + MapId;
        }
        else
        {
            url = "http://cdn.gamecdn.example/enmoka/DLC/Title_" + MapId + ".jpg";
            textureName = "Localization/en/textures/DLC/Title_" + MapId;
        }

        // The packaged localized texture is tried first. Only when it is missing is the image
        // downloaded, and a failed download leaves the current texture.
        ResourceSystem.LoadAsync(textureName, delegate (UnityEngine.Object texture)
        {
            if (texture)
            {
                m_DLC_Btn_BG.mainTexture = (texture) as Texture;
            }
            else
            {
                WebRequest.GetUrl(url, delegate (UnityWebRequest res)
                {
                    if (res.result == UnityWebRequest.Result.Success)
                    {
                        Texture2D tex = ((DownloadHandlerTexture)res.downloadHandler).texture;
                        m_DLC_Btn_BG.mainTexture = tex;
                    }
                });
            }
        });
    }

    void OnSeasonMap()
    {
        string DLC_Status = UserData.Instance.Info.m_pobjData["actStatus"]["SeasonDlcInfo"]["Status"].ToString();
        // Status "-1" shows the not-enough-level box and "0" shows the not-open box. Any other
        // status opens the DLC window with that status.
        if (DLC_Status == "-1")
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>()
                        .Init("DLC_NotEnoughLV", "dialog_sclose");
                });
            return;
        }
        else if (DLC_Status == "0")
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>()
                        .Init("DLC_NotOpenDLC", "dialog_sclose");
                });
        }
        else
        {
            UISystem.Instance.CreateWindow("GUI/DLC/DreamWarDLC", delegate(UIWindow layer)
            {
                // The map id is read again when the window is created, not when the click happens.
                string mapid = UserData.Instance.Info.m_pobjData["actStatus"]["SeasonDlcInfo"]["MapId"].ToString();
                layer.GetComponent<DreamWarDLC>().Init(mapid, DLC_Status);
            });
        }
    }

    void OnClickMail()
    {
        UISystem.Instance.CreateWindow("GUI/Menu_Mail/Menu_Mail");
    }

    void OnClickSettings()
    {
        UISystem.Instance.CreateWindow("GUI/Menu_Set/NewSetPanel/NewMenuSet");
    }

    void OnClickThieveList()
    {
        UISystem.Instance.CreateWindow("GUI/ThieveWar/ThieveList");
    }

    void OnClickInteraction()
    {
        Debug.Log("OnClick OnClickInteraction");
    }

    void OnCollection()
    {
        UISystem.Instance.CreateWindow("GUI/Album/AlbumInterface");
    }

    void OnClickTask()
    {
        UISystem.Instance.CreateWindow("GUI/Dailytasks/Dailytasks");
    }

    void requestPPNickName()
    {
        PassportAccount.GetUsedGameServers(delegate (CallbackData callback)
        {
            // On failure nothing is scheduled, so the nickname check never runs in this session.
            if (callback.Success == false)
            {
                return;
            }

            if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null &&
                callback.data["returnObjs"].Contains("GAME_SERVER"))
            {
                string gameserver = callback.data["returnObjs"]["GAME_SERVER"].ToString();

                m_UsedServerList = JsonMapper.ToObject(gameserver);
            }

            // Runs even when the reply had no GAME_SERVER. The check then ends early because
            // m_UsedServerList is null.
            GameClient.Instance.NextTick(checkNickNameToPP, 10);
        });
    }

    void checkNickNameToPP()
    {
        // Keeps rescheduling itself with the same delay until user info has loaded.
        if (UserData.Instance.Info == null)
        {
            GameClient.Instance.NextTick(checkNickNameToPP, 10);
            return;
        }

        string roleInfoGame = "";
        if (m_UsedServerList == null)
        {
            roleInfoGame = "";
            return;
        }

        // Picks the role name stored for the current game server id. If no server matches,
        // roleInfoGame stays "".
        for (int i = 0; i < m_UsedServerList.Count; i++)
        {
            JsonData item = m_UsedServerList[i];
            if (UserPassportData.GameServerID == item["gsId"].ToString())
            {
                roleInfoGame = item["roleInfo"].ToString();
                break;
            }
        }

        // Any difference from the current nickname, including no match at all, sends the nickname
        // to the account service. The reply is ignored.
        if (roleInfoGame != UserData.Instance.Info.NickName)
        {
            PassportAccount.UpdataNickNameToPP(UserData.Instance.Info.NickName,
                callback => { });
        }
    }

    void Update()
    {
        if (m_objKanban11.activeSelf)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                m_objEyeAnim.SetTrigger("Play");
                // The int overload of Random.Range excludes the maximum, so the next blink comes
                // after 3 or 4 seconds.
                timer = UnityEngine.Random.Range(3, 5);
            }
        }

        if (chatShowIndex != ChatServer.Instance.Chats.Count)
        {
            List<ChatServer.Chat> _chats = new List<ChatServer.Chat>();
            // Walks from the newest chat towards older ones and keeps at most two world-channel
            // messages, so _chats[0] is the newest.
            for (int i = ChatServer.Instance.Chats.Count - 1; i > 1; i--)
            {
                if (_chats.Count < 2 && ChatServer.Instance.Chats[i].channelName == "world")
                    _chats.Add(ChatServer.Instance.Chats[i]);
            }

            message1.transform.localPosition = Vector3.zero;
            if (_chats.Count == 1)
            {
                message1.GetComponent<ChatMessage>().SetWidth(520);
                message1.GetComponent<ChatMessage>().InitMain(_chats[0]);
            }

            // With two messages the older one goes in message1 at the top. The newest goes in
            // message2, moved down by message1.Height - 5. Example: a height of 60 puts message2
            // at y = -55.
            if (_chats.Count == 2)
            {
                message1.GetComponent<ChatMessage>().SetWidth(520);
                message1.GetComponent<ChatMessage>().InitMain(_chats[1]);
                message2.GetComponent<ChatMessage>().SetWidth(520);
                message2.GetComponent<ChatMessage>().InitMain(_chats[0]);
                message2.transform.localPosition = message1.transform.localPosition +
                                                   new Vector3(0, -message1.Height + 5.0f, 0);
            }

            // Resets the scroll panel so the rebuilt rows line up from the start.
            chat_Panel.ResetPosition();
        }
    }

    private void _onClickChangeMenuBtn()
    {
        // First click: only the menu button slides out. Second click: the remaining bars slide out
        // and the talk button slides in. Third click: everything returns.
        if (_btnMenuStatu == 0)
        {
            _btnMenuTweenOut();
            _btnMenuStatu = 1;
            _spriteHide.spriteName = "yincang_icon2";
            return;
        }

        if (_btnMenuStatu == 1)
        {
            _bottomBtnsTweenOut();
            _TopBarTweenOut();
            _TopLeftTweenOut();
            _bottomLeftTweenOut();
            _btnTalkIn();
            _btnMenuStatu = 2;
            Debug.Log(_btnMenuStatu);
            _spriteHide.spriteName = "xianshi_icon";
            return;
        }

        if (_btnMenuStatu == 2)
        {
            _btnTalkOut();
            _btnMenuTweenIn();
            _bottomBtnsTweenIn();
            _TopBarTweenIn();
            _TopLeftTweenIn();
            _bottomLeftTweenIn();
            _spriteHide.spriteName = "yincang_icon1";
            _btnMenuStatu = 0;
        }
    }

    /// <summary>
    /// Every slide helper follows the same pattern. It resets the TweenPosition, takes from and to
    /// from named anchor children under old_maininterface, and plays forward. Renaming an anchor
    /// makes transform.Find return null, and the call then throws.
    /// </summary>
    private void _btnMenuTweenIn()
    {
        TweenPosition tp = BtnMenu.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/button_Main/out").localPosition;
        tp.to = transform.Find("old_maininterface/button_Main/in").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _btnMenuTweenOut()
    {
        TweenPosition tp = BtnMenu.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/button_Main/in").localPosition;
        tp.to = transform.Find("old_maininterface/button_Main/out").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _bottomBtnsTweenOut()
    {
        TweenPosition tp = FolderBtns.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/button_Main/BottomBtnsIn").localPosition;
        tp.to = transform.Find("old_maininterface/button_Main/BottomBtnsOut").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _bottomBtnsTweenIn()
    {
        TweenPosition tp = FolderBtns.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/button_Main/BottomBtnsOut").localPosition;
        tp.to = transform.Find("old_maininterface/button_Main/BottomBtnsIn").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _TopBarTweenOut()
    {
        TweenPosition tp = topRightBar.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/TopRightAnchor/topBarIn").localPosition;
        tp.to = transform.Find("old_maininterface/TopRightAnchor/topBarOut").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _TopBarTweenIn()
    {
        TweenPosition tp = topRightBar.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/TopRightAnchor/topBarOut").localPosition;
        tp.to = transform.Find("old_maininterface/TopRightAnchor/topBarIn").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _TopLeftTweenOut()
    {
        TweenPosition tp = topLeftBar.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/TopLeftAnchor/topLeftIn").localPosition;
        tp.to = transform.Find("old_maininterface/TopLeftAnchor/topLeftOut").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _TopLeftTweenIn()
    {
        TweenPosition tp = topLeftBar.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/TopLeftAnchor/topLeftOut").localPosition;
        tp.to = transform.Find("old_maininterface/TopLeftAnchor/topLeftIn").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _bottomLeftTweenOut()
    {
        TweenPosition tp = bottomLeftBar.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/BottomLeftAnchor/bottomLeftIn").localPosition;
        tp.to = transform.Find("old_maininterface/BottomLeftAnchor/bottomLeftOut").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _bottomLeftTweenIn()
    {
        TweenPosition tp = bottomLeftBar.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/BottomLeftAnchor/bottomLeftOut").localPosition;
        tp.to = transform.Find("old_maininterface/BottomLeftAnchor/bottomLeftIn").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _btnTalkIn()
    {
        // Nothing happens unless the current poster girl allows interaction, which is id "10" in
        // KanbanAmi.
        if (interactionPossible == false)
        {
            return;
        }
        
        _btnTalk.SetActive(true);
        TweenPosition tp = _btnTalk.gameObject.GetComponent<TweenPosition>();
        
        tp.Reset();
        tp.from = transform.Find("old_maininterface/btnInteractionanchor/Interactionout").localPosition;
        tp.to = transform.Find("old_maininterface/btnInteractionanchor/Interactionin").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void _btnTalkOut()
    {
        if (interactionPossible == false)
        {
            return;
        }
        
        // The button is deactivated before its tween is set up, so the slide-out is not visible.
        _btnTalk.SetActive(false);
        TweenPosition tp = _btnTalk.gameObject.GetComponent<TweenPosition>();
        tp.Reset();
        tp.from = transform.Find("old_maininterface/btnInteractionanchor/Interactionin").localPosition;
        tp.to = transform.Find("old_maininterface/btnInteractionanchor/Interactionout").localPosition;
        tp.duration = _tweenTime;
        tp.Play(true);
    }

    private void OnClickDiamondExchangeForMainInterface()
    {
        GameServer.Instance.Request("InoriExchange.php?do=GetChangeInfoByStone", null,
            OnDiamondExchangeForMainInterface);
    }

    private void OnDiamondExchangeForMainInterface(GameServer.Response res)
    {
        if (res.Success == false)
        {
            return;
        }

        // Both counts are parsed from the reply and passed on, together with the user's current
        // stone count, to the exchange box.
        int inoriStoneNum = int.Parse(res.Data["InoriStoneChangeNum"].ToString());
        int diamondNum = int.Parse(res.Data["StoneChangeToCashNum"].ToString());

        UISystem.Instance.CreateMessageBox("GUI/Pray/ExchangItems_MsgBox",
            (UIMessageBox layer) =>
            {
                layer.GetComponent<ExchangItems_MsgBox>()
                    .DiamondExchangeInit(UserData.Instance.Info.InoriStone, inoriStoneNum, diamondNum);
            });
    }

    /// <summary>
    /// Marks the notice as read before any await, so a second OnAtop during the request cannot open
    /// it twice. The stored key is UID plus the date with no separators. While the key holds one of
    /// the next 7 days the notice is skipped. When it holds today, an earlier day or another UID, the
    /// key is deleted and the notice shown.
    /// </summary>
    public async void OpenCrystalAbyssNotice()
    {
        if (isReadCrystalAbyssNotice)
        {
            return;
        }

        isReadCrystalAbyssNotice = true;
        if (PlayerPrefs.HasKey("AbyssNotice"))
        {
            string UID_Date = UserData.Instance.Info.UID + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day;
            string AbyssNotice = PlayerPrefs.GetString("AbyssNotice");
            if (UID_Date != AbyssNotice && Enumerable.Range(1, 7).Select(i => DateTime.Now.AddDays(i)).Any(day => AbyssNotice == UserData.Instance.Info.UID + day.Year + day.Month + day.Day))
            {
                return;
            }
            else
            {
                PlayerPrefs.DeleteKey("AbyssNotice");
            }
        }

        // Loading is cleared right after the await, before the success check, so a failed request
        // does not leave the loading state on.
        UISystem.Instance.StartLoading(gameObject);
        RestServiceClient.Response ret = await AbyssServiceController.GetBanner();
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.success is false)
        {
            return;
        }

        UserAbyssData.GetBannerResp bannerData = ret.body.ParseData<UserAbyssData.GetBannerResp>();
        UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssNotice", delegate (UIWindow layer)
        {
            layer.gameObject.GetComponent<CrystalAbyssNotice>().OnTip(bannerData);
        });
    }

    private async Task SetbattlePassBtnState()
    {
        var ret = await BattlePassController.GetAllBattlePassInfo();
        // The button is visible only when the info fetch succeeds. Its red point then follows
        // UserBattlePassData.CheckRedPoint.
        if (ret.success is true)
        {
            m_battlePassBtn.SetActive(true);
            m_battlePassBtnRedPoint.SetActive(UserBattlePassData.CheckRedPoint());
        }
        else
        {
            m_battlePassBtn.SetActive(false);
        }
    }

    public void OnclickTimeActivities()
    {
        UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow", delegate (UIWindow layer)
        {
            // Opens the card-select window and triggers its first soul-sizer item through the
            // creation callback.
            layer.GetComponent<SelectCardWindow>().OnClickSoulSizerItem_1();
        });
    }
}
