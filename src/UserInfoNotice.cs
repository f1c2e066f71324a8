/*
 * Keeps the main screen's player header (level, name, gem, stone and coin counts, portrait) and
 * the activity button panel in step with the player data held by the UserData and UserActivity
 * singletons. Server response callbacks read that shared data and push it into labels and into
 * toggle calls on m_activityPanel. Red badges are clones of the m_LabelSigh template placed under
 * the society, menu and activity buttons. Badge creation and removal are deferred with
 * GameClient.Instance.NextTick, and each create method returns early when its badge already
 * exists, so queuing it twice still yields one badge. Most activity flags are read from the raw
 * m_pobjData map, probing keys with Contains before reading them.
 */
using UnityEngine;

public class UserInfoNotice : MonoBehaviour
{
    /// <summary>
    /// The plain labels and their "New" twins receive identical text in OnUpdateUserInfo, so both
    /// sets must be assigned in the scene.
    /// </summary>
    public UILabel m_pobjLvLabel;
    public UILabel m_pobjNameLabel;
    public UILabel m_pobjNewLvLabel;
    public UILabel m_pobjNewNameLabel;
    public UILabel m_pobjGemLabel;
    public UILabel m_pobjInoriStoneLabel;
    public UILabel m_pobjCoinLabel;
    public UILabel m_pobjNewGemLabel;
    public UILabel m_pobjNewCoinLabel;

    public UIButton m_pobjSocietyButton;
    public UIButton m_pobjMenuButton;
    public UIButton m_pobjActivityButton;
    /// <summary>
    /// Receives every per-activity toggle, including through the write-only properties below, so it
    /// must be assigned before any response handler runs.
    /// </summary>
    public ActivitiesEntrance m_activityPanel;

    public UITexture m_objHeaderPic;
    public UITexture m_objNewHeaderPic;

    public GameObject m_LabelNew;
    public GameObject m_LabelSigh;

    /// <summary>
    /// These hold the live badge instances. They are not nulled on Destroy, but Unity's overloaded
    /// GameObject comparison reports a destroyed object as null, so the create and destroy checks
    /// still see it as gone.
    /// </summary>
    private GameObject m_objLabelNew = null;
    private GameObject m_objLabelSigh = null;
    private GameObject m_objLabelAvtivity = null;

    private GameObject m_objStrengthTarget = null;
    private GameObject m_objArenaTarget = null;
    private GameObject m_objMuseTarget = null;
    private string m_strStrengthFunction = null;
    private string m_strArenaFunction = null;
    private string m_strMuseFunction = null;

	/// <summary>
	/// Write-only setters that only forward to m_activityPanel. Reading them will not compile.
	/// </summary>
	public bool BossButtonActive
	{
		set{
			m_activityPanel.setBtnDevil(value);
		}
	}
	public bool ThieveButtonActive
	{
		set{
			m_activityPanel.setBtnThieve(value);
		}
	}
	public bool ChopShopButtonActive
	{
		set{
			m_activityPanel.setBtnShouRenShangDian(value);
		}
	}
	public bool MysticMazeButtonActive
	{
		set{
			m_activityPanel.setBtnMysteryMaze(value);
		}
	}
	public bool FactionButtonActive
	{
		set{
            m_activityPanel.setBtnManHuangZhengBa(value);
		}
	}
	public bool PeakArenaButtonActive
	{
		set{
			m_activityPanel.setBtnPeakArena(value);
		}
	}

	/// <summary>
	/// Only hides the activity panel's GameObject. Nothing in this class turns it back on.
	/// </summary>
	public void Init()
	{
        bool bConsoleMode = GameClient.Instance.ConsoleMode;

        m_activityPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// On a failed response, the failure is logged and every label keeps its previous value.
    /// </summary>
    void OnGetUserInfo(GameServer.Response ret)
    {
        if (!ret.Success)
        {
            DebugLog.Log("Get User Info failure");
            return;
        }

        OnUpdateUserInfo();
    }
    /// <summary>
    /// The ranks response itself is ignored. Only the name labels are refreshed, from UserData.
    /// </summary>
    void OnGetUserRanks(GameServer.Response ret)
    {
        CheckName();
    }

    /// <summary>
    /// Leaves the labels untouched when no user info has been loaded yet.
    /// </summary>
    void CheckName()
    {
        if (UserData.Instance.Info == null)
            return;
        m_pobjNameLabel.text = UserData.Instance.Info.NickName;
        m_pobjNewNameLabel.text = UserData.Instance.Info.NickName;
    }
    /// <summary>
    /// The thief button shows only if the first thief exists, is alive and has FleeTime above 0.
    /// For example, isDead false with FleeTime 0 hides it. A null list, an empty list or a null
    /// first entry also hide it.
    /// </summary>
    void OnGetThieves(GameServer.Response ret)
    {
        ThievesInfo thieves = UserData.Instance.Thieves;
        if (thieves != null && thieves.Count > 0 && thieves.Get(0) != null)
        {
            ThieveButtonActive = (!thieves.Get(0).isDead) && thieves.Get(0).FleeTime > 0;
        }
        else
        {
            ThieveButtonActive = false;
        }
    }
    /// <summary>
    /// Setting parent keeps the world transform, so the local offset (-63, 13, -1) and unit scale
    /// are applied after parenting to pin the badge to the button's corner.
    /// </summary>
    void CreateNewMailLabel()
    {
        if (m_objLabelSigh != null)
            return;
        m_objLabelSigh = Instantiate(m_LabelSigh);
        m_objLabelSigh.transform.parent = m_pobjMenuButton.transform;
        m_objLabelSigh.transform.localPosition = new Vector3(-63, 13, -1);
        m_objLabelSigh.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Unlike OnUpdateUserInfo, which checks hasNote only, this also counts payNote and can remove
    /// the badge.
    /// </summary>
    public void ShowNote()
    {
        // When a note is pending and there is no badge, one is queued; when no note is pending,
        // removal of an existing activity badge is queued.
        if (UserActivity.Instance.hasNote || UserActivity.Instance.payNote)
        {
            if (!m_objLabelAvtivity)
                GameClient.Instance.NextTick(CreateNewActivityLabel);
        }
        else if (m_objLabelAvtivity)
            GameClient.Instance.NextTick(DestoryNewActivityLabel);
    }
    /// <summary>
    /// Same template and offset as the mail badge, but placed under the activity button.
    /// </summary>
    void CreateNewActivityLabel()
    {
        if (m_objLabelAvtivity != null)
            return;
        m_objLabelAvtivity = Instantiate(m_LabelSigh);
        m_objLabelAvtivity.transform.parent = m_pobjActivityButton.transform;
        m_objLabelAvtivity.transform.localPosition = new Vector3(-63, 13, -1);
        m_objLabelAvtivity.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Does nothing when no badge exists, so a queued call after an earlier destroy is harmless.
    /// </summary>
    void DestroyNewMailLabel()
    {
        if (m_objLabelSigh != null)
        {
            Destroy(m_objLabelSigh);
        }
    }
    void DestoryNewActivityLabel()
    {
        if (m_objLabelAvtivity != null)
        {
            Destroy(m_objLabelAvtivity);
        }
    }
    void CreateNewFriendLabel()
    {
        if (m_objLabelNew != null)
            return;
        m_objLabelNew = Instantiate(m_LabelSigh);
        m_objLabelNew.transform.parent = m_pobjSocietyButton.transform;
        m_objLabelNew.transform.localPosition = new Vector3(-63, 13, -1);
        m_objLabelNew.transform.localScale = Vector3.one;
    }
    void DestroyNewFriendLabel()
    {
        if (m_objLabelNew != null)
        {
            Destroy(m_objLabelNew);
        }
    }

    /// <summary>
    /// Main refresh, driven by OnGetUserInfo. Labels come first, then badges, then every activity
    /// toggle, and the layout pass runs only after most toggles are set.
    /// </summary>
    void OnUpdateUserInfo()
    {
        // Runs before the null check, so the activity badge can be queued even without user info.
        // This method never removes it.
        if (UserActivity.Instance.hasNote && !m_objLabelAvtivity)
            GameClient.Instance.NextTick(CreateNewActivityLabel);

        UserInfo info = UserData.Instance.Info;
        if (info == null)
            return;
        // For example, Level 12 is shown as "LV.12".
        m_pobjLvLabel.text = "LV." + info.Level.ToString();
        m_pobjGemLabel.text = info.Cash.ToString();
        m_pobjInoriStoneLabel.text = info.InoriStone.ToString();
        m_pobjNewLvLabel.text = "LV." + info.Level.ToString();
        m_pobjNewGemLabel.text = info.Cash.ToString();
        m_pobjCoinLabel.text = info.Coins.ToString();
        m_pobjNewCoinLabel.text = info.Coins.ToString();

        CheckName();

        //图片资源
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(info.Avatar, info.Sex.ToString()), (Object asset) =>
        { m_objHeaderPic.mainTexture = asset as Texture; });
        // The same portrait path is loaded once per texture slot. An asset that is not a Texture
        // leaves mainTexture null.
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(info.Avatar, info.Sex.ToString()), (Object asset) =>
        { m_objNewHeaderPic.mainTexture = asset as Texture; });

        // A positive FriendApplyNum queues the society badge. Zero or less queues its removal, and
        // only if a badge exists.
        if (info.FriendApplyNum > 0)
        {
            if (!m_objLabelNew)
                GameClient.Instance.NextTick(CreateNewFriendLabel);
        }
        else if (m_objLabelNew)
            GameClient.Instance.NextTick(DestroyNewFriendLabel);

        if (info.NewEmail > 0)
        {
            if (!m_objLabelSigh)
                GameClient.Instance.NextTick(CreateNewMailLabel);
        }
        else if (m_objLabelSigh)
            GameClient.Instance.NextTick(DestroyNewMailLabel);

		BossButtonActive = info.Boss;
        
		// Both the section and its maze key must exist. The value is cast straight to bool, so the
		// server must send a boolean there.
		if(info.m_pobjData.Contains("DevoteActStatus") && info.m_pobjData["DevoteActStatus"].Contains("maze"))
		{
            ChopShopButtonActive = (bool)info.DevoteActStatus["maze"];
		}
		if (info.m_pobjData.Contains("openMysticalMaze"))
		{
            // Only the text "1" opens the maze. Any other value closes it, and a missing key
            // leaves the button as it was.
            MysticMazeButtonActive = info.m_pobjData["openMysticalMaze"].ToString() == "1";
		}
		// Each actStatus block probes one key. If actStatus exists but the key is absent, the
		// entry is switched off. If actStatus is missing, the block is skipped and the previous
		// state stays.
		if (info.m_pobjData.Contains("actStatus"))
		{
            bool bIsOpen = false;
            if (info.m_pobjData["actStatus"].Contains("RechargeGiftByStoneOpen"))
            {
                // Status "1" or "2" counts as open. For example, "2" shows the recharge gift entry
                // and "0" hides it.
                bIsOpen = info.m_pobjData["actStatus"]["RechargeGiftByStoneOpen"].ToString() == "1" || info.m_pobjData["actStatus"]["RechargeGiftByStoneOpen"].ToString() == "2";
            }  
            MainInterface.Instace.m_pobjRechargeGiftOpen.SetActive(bIsOpen);
        }
        if (info.m_pobjData.Contains("actStatus"))
        {
            bool bIsOpen = false;
            if (info.m_pobjData["actStatus"].Contains("AddExpInfoOpen"))
            {
                bIsOpen = info.m_pobjData["actStatus"]["AddExpInfoOpen"].ToString() == "1";
            }
            MainInterface.Instace.m_pobjAddExpInfoOpen.SetActive(bIsOpen);
        }
        if (info.m_pobjData.Contains("actStatus"))
		{
			bool bIsOpen = false;
			if(info.m_pobjData["actStatus"].Contains("BossTowerOpen"))
			{
				bIsOpen = info.m_pobjData["actStatus"]["BossTowerOpen"].ToString() == "1";
			}
            
            m_activityPanel.setBtnDevilTrials(bIsOpen);
			MainInterface.Instace.OpenMoShenShiLian = bIsOpen;
		}
		if (info.m_pobjData.Contains("actStatus"))
		{
            bool bIsOpen = false;
			if(info.m_pobjData["actStatus"].Contains("NewBossOpen"))
			{
                bIsOpen = info.m_pobjData["actStatus"]["NewBossOpen"].ToString() == "1";
			}
			
            m_activityPanel.setBtnNewDevilTrials(bIsOpen);
            MainInterface.Instace.OpenMoShenSiNue = bIsOpen;
		}
		if (info.m_pobjData.Contains("actStatus"))
		{
			bool bIsOpen = false;
			if(info.m_pobjData["actStatus"].Contains("PalaceIsOpen"))
			{
				bIsOpen = info.m_pobjData["actStatus"]["PalaceIsOpen"].ToString() == "1";
			}
			
			m_activityPanel.setBtnInfinitePalace(bIsOpen);
			MainInterface.Instace.OpenInfinitePalace = bIsOpen;
		}
		if (info.m_pobjData.Contains("actStatus"))
		{
			bool bIsOpen = false;
			if(info.m_pobjData["actStatus"].Contains("AwarkingCard"))
			{
				bIsOpen = info.m_pobjData["actStatus"]["AwarkingCard"].ToString() == "1";
			}
			
            m_activityPanel.setBtnCardAwakening(bIsOpen);
            MainInterface.Instace.OpenEvilWave = bIsOpen;
		}
		if (info.m_pobjData.Contains("actStatus"))
		{
			bool bIsOpen = false;
			if(info.m_pobjData["actStatus"].Contains("EvilWaveIsOpen"))
			{
				bIsOpen = info.m_pobjData["actStatus"]["EvilWaveIsOpen"].ToString() == "1";
			}
			
            m_activityPanel.setBtnEvilWave(bIsOpen);
            MainInterface.Instace.OpenAwarkingCard = bIsOpen;
		}

		if (info.m_pobjData.Contains("actStatus"))
		{
			bool bIsOpen = false;
			if(info.m_pobjData["actStatus"].Contains("SecretLandOpen"))
			{
				bIsOpen = info.m_pobjData["actStatus"]["SecretLandOpen"].ToString() == "1";
			}
            m_activityPanel.setBtnSecretLand(bIsOpen);
			MainInterface.Instace.OpenMiJingTanSuo = bIsOpen;
		}
		// isOpen is cast to bool and must be present whenever JourneyActStatus is. countDown goes
		// through int.Parse, which throws on non-integer text.
		if(info.m_pobjData.Contains("JourneyActStatus") && (bool)info.m_pobjData["JourneyActStatus"]["isOpen"])
		{
			int countDownNum = int.Parse(info.m_pobjData["JourneyActStatus"]["countDown"].ToString());
			m_activityPanel.setBtnRanShaoZhengcheng(true,countDownNum);
			MainInterface.Instace.OpenRanShaoZhengTu = true;
		}
		else
		{
            m_activityPanel.setBtnRanShaoZhengcheng(false,0);
            MainInterface.Instace.OpenRanShaoZhengTu = false;
        }
        // Unlike the earlier blocks, a missing key here closes the button. The countdown is parsed
        // only when the battle is open and its key exists, otherwise 0 is passed. For example, "1"
        // with no countdown key gives (true, 0).
        if (info.m_pobjData.Contains("actStatus") && info.m_pobjData["actStatus"].Contains("CrossServerBattle"))
        {
            bool bIsOpen = info.m_pobjData["actStatus"]["CrossServerBattle"].ToString() == "1";
            int countDownNum = 0;
            if (bIsOpen && info.m_pobjData["actStatus"].Contains("CrossServerBattleCountDown"))
            {
                countDownNum = int.Parse(info.m_pobjData["actStatus"]["CrossServerBattleCountDown"].ToString());
            }
            m_activityPanel.setBtnKuaFuZhan(bIsOpen,countDownNum);
        }
        else {
            m_activityPanel.setBtnKuaFuZhan(false,0);
        }
        
        if (info.m_pobjData.Contains("actStatus") && info.m_pobjData["actStatus"].Contains("PveOpen"))
        {
            bool bIsOpen = info.m_pobjData["actStatus"]["PveOpen"].ToString() == "1";
            int countDownNum = 0;
            if (bIsOpen && info.m_pobjData["actStatus"].Contains("PveOpenCountDown"))
            {
                countDownNum = int.Parse(info.m_pobjData["actStatus"]["PveOpenCountDown"].ToString());
            }
            // Only the open branch updates the MainInterface flag. The else branch just resets the
            // button.
            m_activityPanel.setBtnStarExpedition(bIsOpen,countDownNum);
            MainInterface.Instace.OpenXingChenYuanZheng = bIsOpen;
        }
        else {
            m_activityPanel.setBtnStarExpedition(false,0);
        }

        if (info.m_pobjData.Contains("actStatus") && info.m_pobjData["actStatus"].Contains("PveSeasonOpen"))
        {
            bool bIsOpen = info.m_pobjData["actStatus"]["PveSeasonOpen"].ToString() == "1";
            int countDownNum = 0;
            if (bIsOpen && info.m_pobjData["actStatus"].Contains("PveSeasonOpenCountDown"))
            {
                countDownNum = int.Parse(info.m_pobjData["actStatus"]["PveSeasonOpenCountDown"].ToString());
            }
            m_activityPanel.setBtnSeasonExpedition(bIsOpen,countDownNum);
            MainInterface.Instace.OpenSaijiYuanZheng = bIsOpen;
        }
        else {
            m_activityPanel.setBtnSeasonExpedition(false,0);
        }

        if (info.m_pobjData.Contains("actStatus") && info.m_pobjData["actStatus"].Contains("SeaonArenaIsOpen"))
        {
            bool bIsOpen = info.m_pobjData["actStatus"]["SeaonArenaIsOpen"].ToString() == "1";
            int countDownNum = 0;
            if (bIsOpen && info.m_pobjData["actStatus"].Contains("SeaonArenaIsOpenCountDown"))
            {
                countDownNum = int.Parse(info.m_pobjData["actStatus"]["SeaonArenaIsOpenCountDown"].ToString());
            }
            // This toggle has no matching MainInterface flag.
            m_activityPanel.setBtnSeasonRank(bIsOpen,countDownNum);
        }
        else {
            m_activityPanel.setBtnSeasonRank(false,0);
        }
        if (info.m_pobjData.Contains("actStatus"))
        {
            bool bIsOpen = false;
            if (info.m_pobjData["actStatus"].Contains("SeasonDlcInfo"))
            {
                // Status is nested one level deeper, inside SeasonDlcInfo. Both "1" and "2" count
                // as open.
                bIsOpen = info.m_pobjData["actStatus"]["SeasonDlcInfo"]["Status"].ToString() == "1"
                        || info.m_pobjData["actStatus"]["SeasonDlcInfo"]["Status"].ToString() == "2";
            }
            MainInterface.Instace.ShowDLCBtnStyle();
            MainInterface.Instace.OpenMengHuiLiZhan = bIsOpen;
        }


        // The exchange store button is switched on unconditionally on every refresh.
        m_activityPanel.setBtnExchangeStore(true);
        FactionButtonActive  = info.Faction;
        m_activityPanel.setBtnCollectCards(info.CollectCard);
        m_activityPanel.setBtnPeakOfTheWar(info.PeakWar);
        PeakArenaButtonActive = info.PeakArena;
        m_activityPanel.setBtnJingjizhiwang(info.Compete,info.CompeteCoutdown);

        // Expects a MainInterface component on this same GameObject. Repositioning happens here,
        // before the layout update of the activity panel.
        GetComponent<MainInterface>().SetLeftBtnsStatusAndReposition();
        m_activityPanel.updateLayout();
        // These three toggles are set after updateLayout, reading UserData.Instance.Info again
        // rather than the local info.
        m_activityPanel.setBtnSignIn(UserData.Instance.Info.LastingLogin);
        m_activityPanel.setBtnTimeActivities(UserData.Instance.Info.CardEnhancement);
        m_activityPanel.setBtnCapsuleToy(UserData.Instance.Info.GachaponStatus);
        
    }

    /// <summary>
    /// The level shown in the unlock dialog depends on the client language: "4" when it is "en",
    /// otherwise "7". It fills the format slot of the "unlockButtonLevel" text.
    /// </summary>
    private void OnUnLock7()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
        {
            AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
            alphaBox.Init("unlockButtonLevel", "dialog_sclose");
            alphaBox.setFormatInfo(new string[] { GameClient.Instance.m_strLanguage == "en" ? "4" : "7" });
        });

    }
    /// <summary>
    /// Same dialog as OnUnLock7, with the level fixed at "11" for every language.
    /// </summary>
    private void OnUnLock11()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
        {
            AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
            alphaBox.Init("unlockButtonLevel", "dialog_sclose");
            alphaBox.setFormatInfo(new string[] { "11" });
        });
    }

    /// <summary>
    /// Same dialog with the level fixed at "21".
    /// </summary>
    private void OnUnLock21()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
        {
            AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
            alphaBox.Init("unlockButtonLevel", "dialog_sclose");
            alphaBox.setFormatInfo(new string[] { "21" });
        });
    }

    /// <summary>
    /// Pops the general message box with the no-activity text key, passing an empty second argument
    /// and a null callback.
    /// </summary>
    private void OnShowNoActivityMsg()
    {
        GeneralMessageBoxController.Pop("ui_activity_noActivity", "", null);
    }
}
