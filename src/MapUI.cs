/*
 * Drives the window for one selected map. It builds one selection button per map entry and shows
 * the chosen map's name, star progress, reward and mode icons. From here it opens stage, maze,
 * battle and explore flows. OnLoad creates the buttons, then either registers itself with an
 * out-city or world-map selector found under the UI camera or requests user stage data and marks
 * the navigation as loading. OnBattleResult applies battle results to stage stars, energy,
 * experience and coins, then chains bonus popups, dialogue and an optional map-clear request.
 * Explore is a loop: ExporeCounter sends the first request, OnGetExplore applies it, and
 * FuncWaitClick clicks through queued bonus messages and requests again until stopExplore is true.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public class MapUI : UIWindow
{
	public UIGrid m_pobjGrid;
	public GameObject m_pobjButtonMapPrefab;
	/// <summary>
	/// Instantiated once per loaded map; LoadMap destroys the previous instance before creating the
	/// next.
	/// </summary>
	public GameObject m_pobjMapInstancePrefab;

	public UITexture m_pobjBackground;
	public UILabel m_pobjLabelName;
	public GameObject SelectMapInvade;
	public GameObject normalModeIcon;
	public UILabel m_pobjStarCount;
	public UILabel m_pobjAward;
	public UITexture m_pobjCounter;
	public UIButton m_pobjButtonClearCounter;
	public UIButton m_pobjButtonExplore;

	public GameObject m_objNightmare;
	public GameObject m_objChip;

	/// <summary>
	/// Stage ID sent with every explore request; ExporeCounter sets it from the user stages'
	/// current stage and FuncWaitClick reuses it for each repeat.
	/// </summary>
	private string m_strStageID;
	/// <summary>
	/// True while explore is idle. ExporeCounter flips it, and OnGetExplore sets it back to true on
	/// a failed request, a thief or journey event, or low energy, which ends the FuncWaitClick
	/// loop.
	/// </summary>
	private bool stopExplore = true;
	/// <summary>
	/// Delay passed to NextTick between each automatic bonus click and the next explore step.
	/// </summary>
	private float FadeTime = 0.65f;
	//增加的奖励的确定性变量
	bool FirstBonusWin = false;
	bool AddedBonus = false;

	public UITexture m_texCard;
	public StarNumManager m_cardStar;

	public UITexture m_texExploreMask;
	public UITexture m_texExploreTxt;
	public UITexture m_texExploreBg1;

	public GameObject shineAttention;

    /// <summary>
    /// Index into m_szobjButtons of the highlighted button, taken from the map data Rank; -1 until
    /// a map is loaded, so LoadMap skips the deselect.
    /// </summary>
    int m_n32LastSelected = -1;

	/// <summary>
	/// Handed to the guide system on MazeStageUnlock; if the guide pauses it, LoadStage opens no
	/// stage window.
	/// </summary>
	MapUIWrapper m_pobjWrapper = new MapUIWrapper();
	/// <summary>
	/// Last StageUI opened by LoadStage; OnBattleResult calls OnBattleResultInit(false) on it when
	/// set.
	/// </summary>
	StageUI _stageui;

	/// <summary>
	/// Write-only: shows or hides the clear-counter button, and does nothing when the button is
	/// unassigned.
	/// </summary>
	public bool hasCounter
	{
		set
		{
			if (m_pobjButtonClearCounter == null)
			{
				return;
			}
			m_pobjButtonClearCounter.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// With language "en" the explore button is hidden whatever value is set; otherwise setting
	/// true also loads the idle explore textures.
	/// </summary>
	public bool hasExplore
	{
		get
		{
			return m_pobjButtonExplore.gameObject.activeInHierarchy;
		}
		set
		{
			if (m_pobjButtonExplore == null)
			{
				return;
			}
			if (GameClient.Instance.m_strLanguage == "en")
			{
				m_pobjButtonExplore.gameObject.SetActive(false);
			}
			else
			{
				m_pobjButtonExplore.gameObject.SetActive(value);
				if (value)
				{
					LoadExploreBtn(true);
				}
			}
		}
	}


	/// <summary>
	/// Holds a requested map ID between openMapUIByMapId and OnStageLoaded, which nulls it so
	/// LoadMap's same-map check can't skip. After LoadMap it holds the shown map.
	/// </summary>
	string m_strSelectMapID;
	public string SelectMapID
	{
		get
		{
			return m_strSelectMapID;
		}
	}

	public bool CurrentIsNightmare
	{
		get
		{
			if (SelectMapID == "")
				return false;
			return UserData.UserMapStageManager.IsMapNightmare(SelectMapID);
		}
	}

	/// <summary>
	/// Returns -10086 when the selected ID is empty, otherwise the manager's upgrade cost;
	/// OnUpgradeMap shows this number in the confirmation box.
	/// </summary>
	public int CurrentUpgradeCost
	{
		get
		{
			if (SelectMapID == "")
				return -10086;
			return UserData.UserMapStageManager.UpgradeMapCost(SelectMapID);
		}
	}

	/// <summary>
	/// Stage of the battle in progress; OnBattleResult uses it to look up stage data and the user's
	/// stage.
	/// </summary>
	string m_strBattleStageID;
	ButtonMap[] m_szobjButtons;
	MapInstance m_pobjMapInstance;
	bool m_bInited;
	OutCityUI mapSelectorUI;
	MapSelectorUI worldMapUI;
	/// <summary>
	/// Set by LoadStage for one specific stage and consumed by the next OnRefresh, which opens the
	/// recharge window and returns early.
	/// </summary>
	bool showFirstTopUp;
	int m_n32StarCount;
	/// <summary>
	/// Energy cost of one explore at the stage's current star level. It keeps its previous value
	/// when the stage has no stars or no user stage.
	/// </summary>
	int m_n32ExploreEnergy;

	/// <summary>
	/// Creates one button per MapArray entry, named with a three-digit suffix: index 0 becomes
	/// prefab name + "001" with ID "1". The grid starts hidden, and the explore button starts in
	/// its idle state.
	/// </summary>
	protected override void OnLoad(UISystem.Navigation op)
	{
		m_szobjButtons = new ButtonMap[Singleton<MapDataBase>.Instance.MapArray.Length];
		for (int i = 0; i < m_szobjButtons.Length; i++)
		{
			GameObject obj = GameObject.Instantiate(m_pobjButtonMapPrefab);
			obj.transform.parent = m_pobjGrid.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.name = m_pobjButtonMapPrefab.name + (i + 1).ToString("000");
			m_szobjButtons[i] = obj.GetComponent<ButtonMap>();
			m_szobjButtons[i].ID = (i + 1).ToString();
		}
		// Runs after every button is parented so the grid lays them out in one pass.
		m_pobjGrid.Reposition();
		hasCounter = false;
		hasExplore = true;
		shineAttention.SetActive(false);
		m_pobjGrid.gameObject.SetActive(false);

		// The out-city selector wins if both exist; with neither, stage data is requested and the
		// navigation is marked as loading.
		mapSelectorUI = UISystem.Instance.uiCamera.cachedCamera.GetComponentInChildren<OutCityUI>();
		worldMapUI = UISystem.Instance.uiCamera.cachedCamera.GetComponentInChildren<MapSelectorUI>();
		if (mapSelectorUI != null)
		{
			mapSelectorUI.setMapUI(this);
		}
		else if (worldMapUI != null)
		{
			worldMapUI.setMapUI(this);
		}
		else
		{
			UserData.Instance.RequestUserStage();
			op.startLoading = true;
		}
	}

	public void showAttention(bool bl, Vector3 v)
	{
		shineAttention.SetActive(bl);
		shineAttention.transform.localPosition = v;
	}

	/// <summary>
	/// Order matters: the first-recharge window takes priority and returns, so a pending battle or
	/// the guide waits for a later refresh.
	/// </summary>
	protected override void OnRefresh(UISystem.Navigation op)
	{
		if(showFirstTopUp)
		{
			showFirstTopUp = false;
			UISystem.Instance.CreateWindow("GUI/MainInterface/FirstAccrualRecharge", (UIWindow box) =>
			{
				box.GetComponent<FirstAccrualRecharge>().init();
			});
			return;
		}
        // A stage stored by StartBattle opens its battle here, and the field is cleared so the
        // launch happens once.
        if (!string.IsNullOrEmpty(pendingAttackStageId))
        {
            UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (UIWindow layer) =>
            {
                layer.GetComponent<BattleGroundBase>().StartStageBattle(pendingAttackStageId, OnBattleResult);
            });
            pendingAttackStageId = "";
        }

        // 卡片界面 一键云筹与自动出售界面之间的强制引导
        if (GuideSystem.Guide_1_5)
        {
            UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup", (layer) => {
                UISystem.Instance.CreateDialogGuideBox("Guide/CardSetting_Dialog1_5", (dialog) =>
                {
                    dialog.GetComponent<Guide_1_5>().InitSelf();
                });
            });
        }
    }

	/// <summary>
	/// Stores the requested map and runs the load path as if stage data had arrived successfully.
	/// </summary>
	public void openMapUIByMapId(string mapId)
	{
		m_strSelectMapID = mapId;
		OnStageLoaded(true);
	}

	void OnGetUserInfo(GameServer.Response ret)
	{
    }

	/// <summary>
	/// Ends loading first, then closes the window if loading failed or no stage data exists.
	/// Otherwise it unlocks buttons of active maps and loads one map.
	/// </summary>
	void OnStageLoaded(bool success)
	{
		m_bInited = true;
		UISystem.Instance.OnLoadOK(gameObject);
		if (!success || UserData.Instance.Stages == null)
		{
			UISystem.Instance.Backward(gameObject, null);
			return;
		}

		for (int i = 0; i < m_szobjButtons.Length; i++)
		{
			// Guards against having more buttons than map entries.
			if (i >= Singleton<MapDataBase>.Instance.MapArray.Length)
			{
				break;
			}
			MapDataBase.MapData data = Singleton<MapDataBase>.Instance.MapArray[i];
			UserMap map = UserData.UserMapStageManager.GetMap(data.ID);
			m_szobjButtons[i].ID = data.ID;
			if (map.isActive)
			{
				m_szobjButtons[i].SetUnLock(this);
			}
		}

		// Map choice order: the requested ID, else the ID saved in PlayerPrefs, else the first
		// map. For example, a saved "3" whose map is inactive falls back to MapArray[0].
		string szID = m_strSelectMapID;
        if (string.IsNullOrEmpty(szID) && PlayerPrefs.HasKey("SelectMapID"))
        {
            szID = PlayerPrefs.GetString("SelectMapID");
        }
        MapDataBase.MapData stData = null;
		if (!string.IsNullOrEmpty(szID))
		{
			stData = Singleton<MapDataBase>.Instance.GetMapData(szID);
		}
		if (stData == null || !UserData.UserMapStageManager.GetMap(stData.ID).isActive)
		{
			stData = Singleton<MapDataBase>.Instance.MapArray[0];
		}
		// Cleared so LoadMap's same-map early return can't fire for the map just chosen.
		m_strSelectMapID = null;
		LoadMap(stData.ID);

		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterMapUI);
    }

	/// <summary>
	/// Skips reloading the shown map. Otherwise it destroys the old map instance and saves the ID
	/// for the next OnStageLoaded, then fills labels and icons.
	/// </summary>
	public void LoadMap(string mapID)
	{
		if (mapID == m_strSelectMapID)
		{
			return;
		}
		if (m_pobjMapInstance != null)
		{
			UnityEngine.GameObject.Destroy(m_pobjMapInstance.gameObject);
			m_pobjMapInstance = null;
		}
		m_strSelectMapID = mapID;
		PlayerPrefs.SetString("SelectMapID", m_strSelectMapID);
		PlayerPrefs.Save();

		MapDataBase.MapData data = Singleton<MapDataBase>.Instance.GetMapData(SelectMapID);
		UserMap map = UserData.UserMapStageManager.GetMap(data.ID);
		m_pobjLabelName.text = data.Name;
		m_pobjStarCount.text = map.Star.ToString() + " / " + data.StarMax.ToString();
		// With a counter the award shows 0. Otherwise it is scaled by stars with integer division:
		// Reward 300, Star 5, StarMax 12 gives 1500 / 12 = 125.
		if (map.hasCounter)
		{
			m_pobjAward.text = "0";
			m_pobjCounter.gameObject.SetActive(true);
		}
		else
		{
			int m;
            m = data.Reward;
			m_pobjAward.text = ((m * map.Star) / data.StarMax).ToString();
			m_pobjCounter.gameObject.SetActive(false);
		}

		// Loaded asynchronously; until it arrives, or if it comes back null, the previous
		// background stays.
		ResourceSystem.LoadAsync("Imgs/Maps/img_map_" + SelectMapID, (UnityEngine.Object asset) =>
		{
			if (asset != null)
			{
				m_pobjBackground.mainTexture = asset as Texture;
			}
		});

        GameObject obj = GameObject.Instantiate(m_pobjMapInstancePrefab);
		obj.transform.parent = base.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.name = "Map_" + mapID;
		m_pobjMapInstance = obj.GetComponent<MapInstance>();
		m_pobjMapInstance.Init(this);

		// Rank is used directly as the button index, so Rank must lie within the button array.
		if (m_n32LastSelected >= 0 && m_n32LastSelected < m_szobjButtons.Length)
		{
			m_szobjButtons[m_n32LastSelected].OnSelected(false);
		}

		m_n32LastSelected = Singleton<MapDataBase>.Instance.GetMapData(m_strSelectMapID).Rank;
		m_szobjButtons[m_n32LastSelected].OnSelected(true);

		// Nightmare mode shows the hidden chip card's stars and head. The chip icon appears only
		// when the map is finished, all stars are earned and the chip is set and not "0".
		if (CurrentIsNightmare)
		{
			normalModeIcon.SetActive(false);
			SelectMapInvade.SetActive(true);
			bool isIncomplete = !map.isFinish;
			string chip = data.HideChip;
			if (!string.IsNullOrEmpty(chip) && chip != "0")
			{
				CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(chip);
				m_cardStar.setStarNum(cardData == null ? 0 : cardData.Star);
				ResourceSystem.LoadAsync(Common.GetCardHeadPath(chip), (UnityEngine.Object tex) =>
				{
					m_texCard.mainTexture = tex as Texture;
				});
			}

			if (!isIncomplete && map.Star >= data.StarMax && !string.IsNullOrEmpty(chip) && chip != "0")
			{
				m_objChip.SetActive(true);//有噩梦大楼内卡牌才显示
			}
			else
			{
				m_objChip.SetActive(false);
			}
			m_objNightmare.SetActive(true);
		}
		else
		{
			// In normal mode, the normal-mode icon shows only when OpenStatus is 1.
			if (map.OpenStatus == 1)
			{
				SelectMapInvade.SetActive(false);
				normalModeIcon.SetActive(true);
			}
			else
			{
				SelectMapInvade.SetActive(false);
				normalModeIcon.SetActive(false);
			}
			m_objNightmare.SetActive(false);
		}
	}

	/// <summary>
	/// Stage IDs must parse as integers. The pre-stage dialogue plays once per user, only for an
	/// uncleared stage beyond the last one saved: with lastDialogue 7, uncleared stage "9" queues
	/// dialogue and then saves 9.
	/// </summary>
	public void LoadStage(string stageID)
	{
		MapDataBase.StageData data = Singleton<MapDataBase>.Instance.GetStageData(stageID);
		UserStage userStage = UserData.UserMapStageManager.GetStage(stageID);

        // Flags the first-recharge window for stage "10" of map "2" when that stage is not yet
        // cleared and the user info holds actStatus.
        if (data.MapID == "2" && data.ID == "10" && userStage == null && UserData.Instance.Info.m_pobjData.Contains("actStatus"))
		{
			showFirstTopUp = true;
		}

		int lastDialogue = PlayerPrefs.GetInt(UserData.Instance.Info.UID + "_LastDialogue", 0);
		if (userStage == null && data.DialoguePrev != null && data.DialoguePrev.Count > 0 && int.Parse(stageID) > lastDialogue)
		{
			DialogueShowController.Add(data.DialoguePrev);
		}

		// The callback saves dialogue progress even when nothing was queued, then routes the
		// stage.
		DialogueShowController.Show((int ret) =>
		{
			if (int.Parse(stageID) > lastDialogue)
			{
				PlayerPrefs.SetInt(UserData.Instance.Info.UID + "_LastDialogue", int.Parse(stageID));
				PlayerPrefs.Save();
			}
			
			// Counter stages go straight to a counter battle. Other stages open the maze, co-op
			// maze or standard stage window.
			if (userStage != null && userStage.hasCounter)
			{
				StartCounterBattle(stageID);
			}
			else
			{
				if (data.isMaze && data.MapID == "2")
				{
					Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.MazeStageUnlock, m_pobjWrapper);
				}
				//检查是否打开界面过程是否中断
				if (!m_pobjWrapper.IsPaused())
				{
					if (data.isMaze)
					{
						UISystem.Instance.CreateWindow("GUI/Maze/MazeUI", (UIWindow layer) =>
						{
                            layer.GetComponent<MazeUI>().Init(stageID);
						});
					}
					else if(data.isCoopMaze)
					{
						UISystem.Instance.CreateWindow("GUI/CoopMaze/CoopMazePortalInterface", (UIWindow layer) =>
						{
							(layer as CoopMazePortalInterface).Init(stageID, m_strSelectMapID, true);
						});
                    }
					else
					{
						UISystem.Instance.CreateWindow("GUI/MapStage/StageUI", (UIWindow layer) =>
						{
							StageUI stageUI = layer.GetComponent<StageUI>();

							MapDataBase.MapData map = Singleton<MapDataBase>.Instance.GetMapData(SelectMapID);
							_stageui = stageUI;

                            // StageUI gets SelectRewardId as its callback, which starts a counter
                            // battle for the stage it passes.
                            stageUI.Init(stageID, CurrentIsNightmare, m_strSelectMapID, map.Name, new StageUI.StageId(SelectRewardId));

						});
					}
				}
			}

		});
	}

	void SelectRewardId(string stageId)
	{
		Debug.LogWarning("stageId");

		StartCounterBattle(stageId);
	}

	/// <summary>
	/// Users who are not card users only see a message. Otherwise it requests ClearMonster, hides
	/// the counter button, refreshes stage and user data, and shows a
	/// "CoinsExp_&lt;coins&gt;_&lt;exp&gt;" bonus.
	/// </summary>
	public void ClearCounter()
	{
		// 未开放功能
		if (!UserData.Instance.Info.isCardUser)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => {
				layer.GetComponent<AlphaBox>().Init("notOpenAutoClearMaze", "dialog_sclose");
            });
			return;
		}

		UISystem.Instance.StartLoading(gameObject);
		GameServer.Instance.Request("mapstage.php?do=ClearMonster", null, (ret) =>
		{
			if (!ret.Success)
			{
				UISystem.Instance.OnLoadOK(gameObject);
				return;
			}
            Debug.Log(ret.Data.ToJson());

            hasCounter = false;
			UserData.Instance.RequestUserStage();
			UserData.Instance.RequestUserInfo();
			BonusShow.AddBonus("CoinsExp_" + ret.Data["Coins"] + "_" + ret.Data["Exp"]);
			BonusShow.Show();
		});
	}

	public void StartCounterBattle(string stageID)
	{
		m_strBattleStageID = stageID;
		UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (UIWindow layer) =>
		{
			layer.GetComponent<BattleGroundBase>().StartStageCounterBattle(stageID, OnBattleResult);
		});
	}
    /// <summary>
    /// Only records the stage; the battle window opens on the next OnRefresh.
    /// </summary>
    public void StartBattle(string stageID)
    {
        pendingAttackStageId = stageID;
        m_strBattleStageID = stageID;
    }

	/// <summary>
	/// Result handler for normal and counter battles. A null result is logged and ignored.
	/// Nightmare maps take stage data from the hard table, and counter stages cost no energy.
	/// </summary>
	void OnBattleResult(bool bWin, LitJson.JsonData result)
	{
		if (result == null)
		{
			DebugLog.LogWarning("Battle result is null when back to MapUI");
			return;
		}
		MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strBattleStageID);
		if (CurrentIsNightmare)
		{
			stageData = Singleton<MapDataBaseHard>.Instance.GetStageData(m_strBattleStageID);
		}
		UserStage stage = UserData.UserMapStageManager.GetStage(m_strBattleStageID);
		MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData(SelectMapID);
		UserMap userMap = UserData.UserMapStageManager.GetMap(SelectMapID);
		bool bDialogue = false;
		bool bMapClear = false;
		bool useEnergy = true;
		if (stage != null)
		{
			if (stage.hasCounter)
			{
				useEnergy = false;
			}
		}
		// A loss on stage "5" turns on guide 1_5 once per nickname-based key, and only outside
		// nightmare; any other such loss turns it off.
		if(m_strBattleStageID == "5" && !bWin)
		{
			string key = UserData.Instance.Info.NickName + "1_5";
			if (!PlayerPrefs.HasKey(key) && !CurrentIsNightmare)
			{
				GuideSystem.Guide_1_5 = true;
				PlayerPrefs.SetString(key, "1");
			}
			else
			{
				GuideSystem.Guide_1_5 = false;
			}
		}
		if (bWin)
		{
			// A counter win clears the flag, recomputes the award and rescans every map, so the
			// counter button stays visible only while some map still has a counter.
			if (stage != null && stage.hasCounter)
			{
				stage.hasCounter = false;
				if (userMap.hasCounter)
				{
					m_pobjAward.text = "0";
					m_pobjCounter.gameObject.SetActive(true);
				}
				else
				{
					int reward= CurrentIsNightmare ? mapData.Reward : mapData.RewardEasy;
					m_pobjAward.text = ((reward * userMap.Star) / mapData.StarMax).ToString();
					m_pobjCounter.gameObject.SetActive(false);
					hasCounter = false;
					for (int i = 0; i < Singleton<MapDataBase>.Instance.MapArray.Length; i++)
					{
						UserMap m = UserData.UserMapStageManager.GetMap(Singleton<MapDataBase>.Instance.MapArray[i].ID);
						if (m != null)
						{
							if (m.hasCounter)
							{
								hasCounter = true;
								break;
							}
						}
					}
				}
				m_pobjMapInstance.Init(this);
				m_szobjButtons[m_n32LastSelected].SetUnLock(this);
			}
			else
			{
				// 首通
				if (int.Parse(result["StarUp"].ToString()) == 1)
				{
                    if (stage == null)
                    {
                        bDialogue = true;
                        stage = CurrentIsNightmare ? UserData.Instance.HardStages.CreateStage(m_strBattleStageID) : UserData.Instance.Stages.CreateStage(m_strBattleStageID);

                        MapDataBase.StageData nextStageData = Singleton<MapDataBase>.Instance.GetStageData(stageData.Next);

                        if (stageData.isBoss)
                        {
                            bMapClear = true;
                            UserMap nextUserMapData = UserData.UserMapStageManager.GetMap(mapData.Next);
                            MapDataBase.MapData nextMapData = Singleton<MapDataBase>.Instance.GetMapData(mapData.Next);
                            if (nextUserMapData != null && nextUserMapData.isActive)
                            {
                                m_szobjButtons[nextMapData.Rank].UnLock(this);
                            }
                        }

                        if (nextStageData != null)
                        {
                            NoticeUI.Create("stageUnlocked", new string[] { nextStageData.Name });
                            //crear the stage ui unlocked effect.
                            if (nextStageData.MapID == stageData.MapID)
                            {
                                CreateUnlockStageEffect(nextStageData);
                            }
                        }
                    }
                    else
                    {
                        stage.Star++;
                    }

					if (!CurrentIsNightmare)
					{
						SteamStatsAndAchievements.Instance.CheckUnLockAchievementForAchievementsMap(stage);
					}

					// Reaching the stage's LevelCount stars announces its branch stage and marks
					// it when it is on this map.
					if (stage.Star >= stageData.LevelCount)
					{
						MapDataBase.StageData branKeStage = Singleton<MapDataBase>.Instance.GetStageData(stageData.NextBranch);
						if (branKeStage != null)
						{
							NoticeUI.Create("stageUnlocked", new string[] { branKeStage.Name });
							//crear the stage ui unlocked effect.
							if (branKeStage.MapID == stageData.MapID)
							{
								CreateUnlockStageEffect(branKeStage);
							}
						}
					}
					m_pobjMapInstance.Init(this);
					m_pobjStarCount.text = userMap.Star.ToString() + " / " + mapData.StarMax.ToString();
					// Nightmare uses Reward and normal maps RewardEasy, for example RewardEasy 120
					// at 6 of 12 stars gives 720 / 12 = 60.
					int reward = CurrentIsNightmare ? mapData.Reward : mapData.RewardEasy;
					m_pobjAward.text = ((reward * userMap.Star) / mapData.StarMax).ToString();
					UISystem.Instance.BroadcastMessage("OnUserStageUpdate");
				}
			}
		}
		// Energy comes from the level at the current star count: no stage uses level 0, and Star 2
		// uses level index 1.
		int energy = 0;
		if (stage == null)
		{
			energy = stageData.GetLevel(0).Energy;
		}
		else
		{
			energy = stageData.GetLevel(stage.Star - 1).Energy;
		}
		// Exp and PrevExp use Parse; any exception is swallowed and leaves the later fields
		// unchanged. NextExp falls back to 0 when it can't be parsed.
		try
		{
			UserData.Instance.Info.Exp = long.Parse(result["Exp"].ToString());
			UserData.Instance.Info.PrevExp = long.Parse(result["PrevExp"].ToString());
			long newNextExp = 0;
			long.TryParse(result["NextExp"].ToString(), out newNextExp);
			UserData.Instance.Info.NextExp = newNextExp;
		}
		catch(Exception)
		{
		}
        if (useEnergy)
        {
            UserData.Instance.Info.Energy = UserData.Instance.Info.Energy - energy;
        }
		int bonusCoins = 0;
		// Bonus lists are read in the order Bonus, FirstBonusWin, addBonus. Coins entries are
		// summed ("Coins_50" and "Coins_20" give 70), Exp entries are skipped, and Card entries
		// may raise MaxStar; every other entry becomes a popup.
		Queue<JsonData> queueBonus = new Queue<JsonData>();
		if (result.Contains("Bonus"))
		{
			queueBonus.Enqueue(result["Bonus"]);
		}
		if (result.Contains("FirstBonusWin"))
		{
			queueBonus.Enqueue(result["FirstBonusWin"]);
		}
		if (result.Contains("addBonus"))
		{
			queueBonus.Enqueue(result["addBonus"]);
		}

		while (queueBonus.Count > 0)
		{
			JsonData list = queueBonus.Dequeue();
			if (list == null || list.Count == 0)
			{
				continue;
			}
			for (int i = 0; i < list.Count; i++)
			{
				string name = list[i].ToString();
				if (name.StartsWith("Coins") || name.StartsWith("Exp"))
				{
					if (name.StartsWith("Coins"))
					{
						bonusCoins += int.Parse(name.Split('_')[1]);
					}
					continue;
				}
				else if (name.StartsWith("Card"))
				{
					string cardId = name.Split('_')[1];
					CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(cardId);
					if (cardData != null)
					{
						int realCardStar = cardData.Star;
						if (realCardStar > UserData.Instance.Cards.MaxStar)
						{
							UserData.Instance.Cards.MaxStar = realCardStar;
						}
					}
				}
				BonusShow.AddBonus(name);
			}
		}
		UserData.Instance.Info.Coins += bonusCoins;
		// After the popups close: queue post-dialogue for a first clear, request AwardClear for a
		// cleared map, then play dialogue, fire the guide event, refresh a raised level and, if
		// the next map is active, close and play its unlock animation.
		BonusShow.Show((int ret1) =>
		{
			if (bDialogue && stageData.DialoguePost != null && stageData.DialoguePost.Count > 0)
			{
				DialogueShowController.Add(stageData.DialoguePost);
			}
			if (bMapClear)
			{
				WWWForm form = new WWWForm();
				form.AddField("MapStageId", mapData.ID);
				GameServer.Instance.Request("mapstage.php?do=AwardClear", form, delegate (GameServer.Response ret)
				{
					if (!ret.Success)
					{
						return;
					}
					UserData.Instance.RequestUserInfo();
				});
			}
			DialogueShowController.Show((int ret2) =>
			{
                Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterMapUI);
				if (int.Parse(result["UserLevel"].ToString()) > UserData.Instance.Info.Level)
				{
					UserData.Instance.RequestUserInfo();
				}

				// When a map is cleared and the next map is active, the window closes and the
				// selector found in OnLoad (out-city or world map), if any, plays that map's unlock
				// animation.
				UserMap map = UserData.UserMapStageManager.GetMap(mapData.Next);
				if (bMapClear && map != null && map.isActive)
				{
					UISystem.Instance.Backward(gameObject);
					if (mapSelectorUI != null)
						mapSelectorUI.playUnlockAnimationByMapId(map.ID);
					else if (worldMapUI != null)
						worldMapUI.playUnlockAnimationByMapId(map.ID);
				}
			});
		});
        // Turns the chip icon on after a full nightmare clear; this path never turns it off.
        if (CurrentIsNightmare)
        {
            bool isIncomplete = !userMap.isFinish;
            string chip = mapData.HideChip;
            if (!isIncomplete && userMap.Star >= mapData.StarMax && !string.IsNullOrEmpty(chip) && chip != "0")
            {
                m_objChip.SetActive(true);//有噩梦大楼内卡牌才显示
            }
        }
		// A fully starred normal map makes user data update the map's hard state.
		if (userMap.Star >= mapData.StarMax && !CurrentIsNightmare)
		{
			UserData.Instance.updateMapHardState();
		}

		if(_stageui != null)
			_stageui.OnBattleResultInit(false);
	}

	/// <summary>
	/// Refreshes the selector's current map view before the window closes.
	/// </summary>
	public void Backward()
	{
		if (mapSelectorUI != null)
			mapSelectorUI.updateCurrentMapView();
		else if (worldMapUI != null)
			worldMapUI.updateCurrentMapView();
		UISystem.Instance.Backward(gameObject, null);
	}

	/// <summary>
	/// ret 1 confirms. On success the Coin value from the response is subtracted and stage data is
	/// requested again.
	/// </summary>
	void OnClickSureMapUpGrade(int ret)
	{
		if (ret == 1)
		{
			UISystem.Instance.StartLoading(gameObject);
			WWWForm form = new WWWForm();
			form.AddField("MapStageId", SelectMapID);
			GameServer.Instance.Request ("mapstagehard.php?do=SetMapHardState", form, delegate(GameServer.Response res)
				{
					if (!res.Success)
					{
						UISystem.Instance.OnLoadOK(gameObject);
						return;
					}
					GeneralMessageBoxController.Pop("HD_map_upgradeSuccess");
					UserData.Instance.Info.Coins -= int.Parse(res.Data ["Coin"] + "");
					UserData.Instance.RequestUserStage();
				});
		}
	}

	/// <summary>
	/// Nightmare maps are ignored. A map that can't upgrade shows the requirement message;
	/// otherwise a confirmation box shows the cost.
	/// </summary>
	void OnUpgradeMap()
	{
		DebugLog.Log("你点击了打开噩梦");
		if (CurrentIsNightmare)
		{
			return;
		}
		if (!UserData.UserMapStageManager.MapCanUpgrade(SelectMapID))
		{
			GeneralMessageBoxController.Pop("HD_map_upgradeRequire");
		}
		else
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (UIMessageBox layer) =>
			{
				AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
				box.Init("HD_map_upgradeTip");
				box.Format(CurrentUpgradeCost.ToString());
				box.SetCallback(OnClickSureMapUpGrade);
			});
		}
	}

	void CreateUnlockStageEffect(MapDataBase.StageData stage)
	{
		// Deferred a tick so the lookup runs after OnBattleResult has re-initialised the map
		// instance. Only stages with numeric ID 3 or more get the highlight, placed in
		// shineAttention's parent space 70 units below the button.
		GameClient.Instance.NextTick(() =>
		{
			ButtonStage subBtn = m_pobjMapInstance.getButtonStage(stage.ID);
			if (subBtn != null && int.Parse(subBtn.m_strStageID) >= 3)
			{
				Transform tf = subBtn.GetBgTransform();
				Vector3 vec = shineAttention.transform.parent.InverseTransformPoint(tf.position);
				vec.y = vec.y - 70;
				showAttention(true, vec);
			}
		});
	}

	/// <summary>
	/// Toggles explore. hasClick blocks further toggles until a NextTick with delay 4.0 resets it.
	/// When starting, it reads the current stage's explore energy and posts to the hard or normal
	/// Explore endpoint.
	/// </summary>
	public void ExporeCounter()
	{
		if (hasClick)
			return;
		hasClick = true;
		stopExplore = !stopExplore;
		LoadExploreBtn(stopExplore);

		GameClient.Instance.NextTick(()=> {
			hasClick = false;
		},4.0f);

		if (!stopExplore)
		{
			UISystem.Instance.StartLoading(gameObject);
			WWWForm form = new WWWForm();
			UserStages stages = UserData.Instance.Stages;
			m_strStageID = stages.stageID;
			UserStage stage = UserData.UserMapStageManager.GetStage(m_strStageID);
			MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
			if (stage != null)
			{
				m_n32StarCount = stage.Star;
				if (m_n32StarCount > 0)
				{
					m_n32ExploreEnergy = stageData.GetLevel(stage.Star - 1).EnergyExplore;
				}
            }
            form.AddField("MapStageDetailId", m_strStageID);
            if (!stopExplore)
            {
                GameServer.Instance.Request((CurrentIsNightmare ? "mapstagehard" : "mapstage") + ".php?do=Explore", form, OnGetExplore);
            }
		}
	}

	/// <summary>
	/// true shows the idle textures and hides the mask; false shows the paused textures and the
	/// mask. Textures come from the current language's folder.
	/// </summary>
	void LoadExploreBtn(bool isExploreing)
	{
		if (isExploreing)
		{
			ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/yijiantansuo_zi", (UnityEngine.Object a) =>
			{
				if (a != null)
				{
					m_texExploreTxt.mainTexture = a as Texture;
				}
			});
			ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/yijiantansuo_icon", (UnityEngine.Object a) =>
			{
				if (a != null)
				{
					m_texExploreBg1.mainTexture = a as Texture;
				}
			});
		}
		else
		{
			ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/zanting_zi", (UnityEngine.Object a) =>
			{
				if (a != null)
				{
					m_texExploreTxt.mainTexture = a as Texture;
				}
			});
			ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/yijiantansuozanting_icon", (UnityEngine.Object a) =>
			{
				if (a != null)
				{
					m_texExploreBg1.mainTexture = a as Texture;
				}
			});
		}
		m_texExploreMask.gameObject.SetActive(!isExploreing);
	}

	/// <summary>
	/// Ends loading, then stops the loop on failure, thief or journey events, or energy below one
	/// explore's cost. That check comes before the deduction, so this result is still paid for.
	/// </summary>
	void OnGetExplore(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if (!ret.Success)
		{
			stopExplore = true;
			LoadExploreBtn(true);
			return;
		}
		if (ret.Data.Contains("ThievesInfo"))
		{
			stopExplore = true;
			LoadExploreBtn(true);
			UISystem.Instance.CreateWindow("GUI/ThieveWar/ThieveWar", (UIWindow layer) =>
			{
				ThieveWar thieveWar = layer.GetComponent<ThieveWar>();
				Thief thief = new Thief(ret.Data["ThievesInfo"]);
				thieveWar.SetThief(thief, int.Parse(ret.Data["Countdown"].ToString()));
			});
		}
		if (ret.Data.Contains("JourneyInfo"))
		{
			stopExplore = true;
			LoadExploreBtn(true);
			UISystem.Instance.CreateWindow("GUI/Journey/JourneyShow", (UIWindow layer) =>
			{
				JourneyShow score = layer.GetComponent<JourneyShow>();
				score.Init(ret.Data["JourneyInfo"]);
			});
		}
		if (int.Parse(ret.Data["UserLevel"].ToString()) > UserData.Instance.Info.Level)
		{
			UserData.Instance.RequestUserInfo();
		}
		UserData.Instance.Info.Exp = long.Parse(ret.Data["Exp"].ToString());
		UserData.Instance.Info.PrevExp = int.Parse(ret.Data["PrevExp"].ToString());
		int newNextExp = 0;
		int.TryParse(ret.Data["NextExp"].ToString(), out newNextExp);
		UserData.Instance.Info.NextExp = newNextExp;
		if (UserData.Instance.Info.Energy < m_n32ExploreEnergy)
		{
			stopExplore = true;
			LoadExploreBtn(true);
		}
		UserData.Instance.Info.Energy = UserData.Instance.Info.Energy - m_n32ExploreEnergy;
		string coins = "0";
		string exp = "0";
		string chip = "0";
		// Coins, Exp and Chip keep only their last entry's value, unlike the summing in
		// OnBattleResult. A chip above 0 shows as "CardChip_<n>_1" in nightmare and as "Chip_<n>"
		// otherwise.
		for (int i = 0; i < ret.Data["Bonus"].Count; i++)
		{
			string name = ret.Data["Bonus"][i].ToString();
			if (name.StartsWith("Coins"))
			{
				coins = name.Split('_')[1];
			}
			else if (name.StartsWith("Exp"))
			{
				exp = name.Split('_')[1];
			}
			else if (name.StartsWith("Chip"))
			{
				chip = name.Split('_')[1];
				DebugLog.Log("get chips" + chip);
			}
		}
		UserData.Instance.Info.Coins += int.Parse(coins);
		BonusShow.AddBonus("CoinsExp_" + coins + "_" + exp);
		if (int.Parse(chip) > 0)
		{
			if (CurrentIsNightmare)
			{
				BonusShow.AddBonus("CardChip_" + chip + "_1");
			}
			else
			{
				BonusShow.AddBonus("Chip_" + chip);
			}
		}
		// The second pass adds every remaining bonus type as its own popup.
		for (int i = 0; i < ret.Data["Bonus"].Count; i++)
		{
			string name = ret.Data["Bonus"][i].ToString();
			if (name.StartsWith("Coins") || name.StartsWith("Exp") || name.StartsWith("Chip"))
			{
				continue;
			}
			BonusShow.AddBonus(name);
		}
		BonusShow.Show(delegate (int res)
		{
		});
		GameClient.Instance.NextTick(()=>{
			FuncWaitClick();
		},FadeTime);
	}

	/// <summary>
	/// Clicks one queued bonus message per FadeTime. Once the queue is empty and explore isn't
	/// stopped, it sends the next request, which returns to OnGetExplore.
	/// </summary>
	void FuncWaitClick()
	{
		if (BonusShow.m_queueMsg.Count > 0) {
			BonusShow.m_queueMsg.Dequeue ().OnClick ();
			GameClient.Instance.NextTick(()=>{
				FuncWaitClick();
			},FadeTime);
		} else {
			if (!stopExplore) {
				UISystem.Instance.StartLoading(gameObject);
				WWWForm form = new WWWForm();
				form.AddField("MapStageDetailId", m_strStageID);

				GameServer.Instance.Request((CurrentIsNightmare ? "mapstagehard" : "mapstage") + ".php?do=Explore", form, OnGetExplore);
			}
		}
	}

	/// <summary>
	/// Pause flag the guide system can set; LoadStage checks it before opening a window.
	/// </summary>
	class MapUIWrapper : IUIWrapper
	{
		public bool m_bPaused;

		public void Pause()
		{
			m_bPaused = true;
		}
		public void Resume()
		{
 			m_bPaused = false;
		}
		public bool IsPaused(){
			return m_bPaused;
		}

		public void Control(string msg)
		{
		}
	}


	/// <summary>
	/// Debounce flag for ExporeCounter, reset by a delayed tick.
	/// </summary>
	bool hasClick;
    /// <summary>
    /// Stage waiting for its battle window, filled by StartBattle and consumed by OnRefresh.
    /// </summary>
    string pendingAttackStageId = "";


}
