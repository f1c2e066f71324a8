/*
 * Season map screen. LoadMap stores the map ID and type and calls RequestMapStagesData. That
 * method fetches progress into SeasonData, loads the cached layout for the map and calls
 * RefreshInterface, which fills the labels, loads the background and rebuilds the MapInstance.
 * LoadStage plays any dialogue before a stage and opens StageUI, whose selection callback starts a
 * battle. OnBattleResult fetches progress again before it shows unlocks and applies energy,
 * experience, coins and rewards. StartBattle instead holds a stage in pendingAttackStageId until
 * the next OnRefresh.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 季节副本地图
/// </summary>
public class SeasonMapUI : UIWindow
{
    //季节副本名称
    public UILabel mLabName;
    //当前拥有的季节副本星数
	public UILabel mLabScore;
    //季节副本开放剩余时间
	public UILabel mLabTime;
    public UITexture mTextureBG;
    public GameObject shineAttention;
	
	private MapInstance m_pobjMapInstance;
    /// <summary>
    /// Stage of the latest battle; OnBattleResult looks the stage up by this ID after fetching
    /// progress again.
    /// </summary>
    private string curStageID;
    bool FirstBonusWin = false;
    bool AddedBonus = false;

    /// <summary>
    /// Last StageUI opened by LoadStage; OnBattleResult notifies it.
    /// </summary>
    StageUI _stageui;

    /// <summary>
    /// Set by StartBattle and used up by the next OnRefresh.
    /// </summary>
    private string pendingAttackStageId = "";

    public string m_Map_Id;
    /// <summary>
    /// "1" selects the DLC endpoint in RequestMapStagesData; the value is also passed to StageUI
    /// and to the battle.
    /// </summary>
    public string m_Map_Type;
	
	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
	}

    //ID类型
    public void LoadMap(string map_id,string map_type)
    {
        m_Map_Id = map_id;
        m_Map_Type = map_type;
        RequestMapStagesData(RefreshInterface);
    }
	
	protected override void OnRefresh(UISystem.Navigation op)
	{
        // The pending battle starts only once, because the ID is cleared straight after.
        if (!string.IsNullOrEmpty(pendingAttackStageId))
        {
            UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer)
            {
                BattleGroundBase page = layer.GetComponent<BattleGroundBase>();
                page.StartSeasonStageBattle(m_Map_Type,pendingAttackStageId, this.OnBattleResult);
            });
            pendingAttackStageId = "";
        }
	}

    //进入季节副本界面，点击进入对应的关卡ui      
	public void RequestMapStagesData(Action callback)
    {
        // For a type other than "1" the request is sent with no form fields.
        WWWForm post = null;
        string url = "seasonmapstage.php?do=GetUserMapStages";
        if (m_Map_Type == "1")
        {
            post = new WWWForm();
            url = "seasonmapstagedlc.php?do=GetUserMapStages";
            post.AddField("MapId", m_Map_Id);
        }
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request(url, post,(GameServer.Response res) =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (!res.Success)
            {
                OnClickedClose();
                return;
            }
            // Progress is stored before the layout is checked. If the layout cache has no entry
            // for this map ID, the window closes and the callback never runs.
            Singleton<SeasonData>.Instance.SetUserSeasonMapData(res.Body);
            //在更新一次季节地图数据
            if (Singleton<SeasonData>.Instance.DLC_MapStageData.ContainsKey(m_Map_Id))
            {
                Singleton<SeasonData>.Instance.SetSeasonMapData(Singleton<SeasonData>.Instance.DLC_MapStageData[m_Map_Id]);
                if (callback != null)
                    callback();
            }
            else
            {
                OnClickedClose();
                return;
            }
        });
    }

    //显示当前副本的背景地图
    void ShowMapBg(string map_id)
    {
        // The cached texture is reused only if it belongs to this map.
        if (Singleton<SeasonData>.Instance.CurrentUsingMap == m_Map_Id && Singleton<SeasonData>.Instance.SeasonMap != null)
        {
            mTextureBG.mainTexture = Singleton<SeasonData>.Instance.SeasonMap;
        }
        else
        {
            string url = "";
            string path = "";
            // The language only changes the download address; the local resource path is the same
            // for both.
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                url = "http://cdn.gameassets.example/cn/public/DLC/Map_" +  map_id + ".jpg";
                path = "Imgs/DLCMap/Map_" + map_id;
            }
            else
            {
                url = "http://cdn.gameassets.example/en/DLC/Map_" +  map_id + ".jpg";
                path = "Imgs/DLCMap/Map_" + map_id;
            }
            // The bundled resource is tried first. Only when it is missing is the image
            // downloaded, and it is then cached in SeasonData.SeasonMap if the texture widget
            // still exists.
            ResourceSystem.LoadAsync(path, delegate(UnityEngine.Object texture)
            {
                if (texture)
                {
                    mTextureBG.mainTexture = texture as Texture;
                }
                else
                {
                    WebRequest.GetUrl(url, (UnityWebRequest res) =>
                    {
                        if (res.result == UnityWebRequest.Result.Success)
                        {
                            Texture2D tmpTexture = (res.downloadHandler as DownloadHandlerTexture).texture;
                            if (mTextureBG != null)
                            {
                                Singleton<SeasonData>.Instance.SeasonMap = tmpTexture;
                                mTextureBG.mainTexture = tmpTexture;
                            }
                        }
                    });
                }
            });
        }
    }

    //刷新季节副本数据
    void RefreshInterface()
    {
        mLabName.text = Singleton<SeasonData>.Instance.SeasonName;
        mLabScore.text = Singleton<SeasonData>.Instance.SeasonScore;
        // With an empty remaining time, the label's parent is hidden rather than the label itself.
        if (!string.IsNullOrEmpty(Singleton<SeasonData>.Instance.SeasonRemainTime))
        {
            mLabTime.gameObject.SetActive(true);
            mLabTime.text = Singleton<SeasonData>.Instance.SeasonRemainTime;
        }
        else
        {
            mLabTime.gameObject.transform.parent.gameObject.SetActive(false);
        }
        shineAttention.gameObject.SetActive(false);
        //显示地图
        ShowMapBg(m_Map_Id);
        // The old map instance is destroyed first so only one MapInstance sits under this window.
        if (m_pobjMapInstance != null)
        {
            UnityEngine.Object.Destroy(m_pobjMapInstance.gameObject);
            m_pobjMapInstance = null;
        }
        GameObject go = GameObject.Instantiate(Resources.Load("GUI/MapStage/Prefabs/MapInstance") as GameObject);
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.name = "SeasonMap";
        m_pobjMapInstance = go.GetComponent<MapInstance>();
        m_pobjMapInstance.Init(this);
    }
	
    //点击关卡
    public void LoadStage(string _stageID)
    {
        MapDataBase.StageData stageData = Singleton<SeasonData>.Instance.GetMapStage(_stageID);
        UserStage curStage = Singleton<SeasonData>.Instance.GetUserStage(_stageID);
        // Stored per user: the highest stage ID whose pre-stage dialogue has been played. IDs are
        // compared as integers. If it is 5, first opening stage 7 queues its dialogue and stores
        // 7; opening stage 3 later queues nothing.
        int lastDLCDialogue = PlayerPrefs.GetInt(UserData.Instance.Info.UID + "_LastDLCDialogue", 0);

        if (curStage == null && stageData.DialoguePrev != null && stageData.DialoguePrev.Count > 0 && int.Parse(_stageID) > lastDLCDialogue)//StageDialoguePrev
        {
            DialogueShowController.Add(stageData.DialoguePrev);
        }

        // Show is called even when nothing was queued; its callback then stores the new highest ID
        // and opens StageUI.
        DialogueShowController.Show(delegate(int ret)
        {
            if (int.Parse(_stageID) > lastDLCDialogue)
            {
                PlayerPrefs.SetInt(UserData.Instance.Info.UID + "_LastDLCDialogue", int.Parse(_stageID));
                PlayerPrefs.Save();
            }
            UISystem.Instance.CreateWindow("GUI/MapStage/StageUI", delegate(UIWindow layer)
            {
                StageUI stageUI = layer.GetComponent<StageUI>();
                _stageui = stageUI;

                MapDataBase.StageData stage = Singleton<SeasonData>.Instance.GetMapStage(_stageID);

                // The rank is shown counting from 1, so Rank 0 appears as "1".
                stageUI.Init(m_Map_Type, _stageID, Singleton<SeasonData>.Instance.SeasonName, (stage.Rank + 1).ToString(), SelectRewardId);
            });
        });
    }

    void SelectRewardId(string stageId)
    {
        Debug.LogWarning("stageId");
        // Stored so that OnBattleResult can find the stage after the battle.
        curStageID = stageId;
        StartSeasonBattle(stageId);
    }
	
	//开始关卡对应战斗 stageID 关卡ID
    public void StartSeasonBattle(string stageID)
	{
        if (!string.IsNullOrEmpty(stageID))
        {
            UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer)
            {
                BattleGroundBase page = layer.GetComponent<BattleGroundBase>();
                page.StartSeasonStageBattle(m_Map_Type, stageID, this.OnBattleResult);
            });
        }
	}

    void CreateUnlockStageEffect(MapDataBase.StageData stage)
    {
        // Deferred by one tick. OnBattleResult calls RefreshInterface just after this and rebuilds
        // the map, so the button is looked up on the new MapInstance.
        GameClient.Instance.NextTick(() =>
        {
            ButtonStage buttonStage = m_pobjMapInstance.getButtonStage(stage.ID);
            // Stage IDs below 3 get no marker. The marker sits 70 units below the stage button,
            // measured in the marker parent's space.
            if (buttonStage != null && int.Parse(buttonStage.m_strStageID) >= 3) //前面两关 不做提示
            {
                Transform trans = buttonStage.GetBgTransform();
                Vector3 tmpV = shineAttention.transform.parent.InverseTransformPoint(trans.position);
                tmpV.y -= 70f;
                showAttention(true, tmpV);
            }
        });
    }

    public void showAttention(bool bl, Vector3 v)
    {
        shineAttention.SetActive(bl);
        shineAttention.transform.localPosition = v;
    }

	public void StartBattle(string stageID)
	{
		this.curStageID = stageID;
		pendingAttackStageId = stageID;
	}

    public void OnBattleResult(bool bWin, JsonData result)
    {
        // A null result skips the progress fetch and all reward handling.
        if (result == null)
        {
            DebugLog.LogWarning("Battle result is null when back to SeasonMapUI");
            return;
        }
        RequestMapStagesData(() =>
        {
            MapDataBase.StageData stage = Singleton<SeasonData>.Instance.GetMapStage(curStageID);
            UserStage tmpstagedata = Singleton<SeasonData>.Instance.GetUserStage(curStageID);
            bool hasEnergyConsumeCounter = true;
            // A stage record with hasCounter set means no energy is taken away locally.
            if (tmpstagedata != null && tmpstagedata.hasCounter)
            {
                hasEnergyConsumeCounter = false;
            }

            if (bWin)
            {
                // With StarUp 1, a stage that had no record before the fetch unlocks its Next
                // stage. A stage at or above LevelCount stars unlocks its NextBranch. The marker
                // effect is shown only when the unlocked stage is on this map.
                if (int.Parse(result["StarUp"].ToString()) == 1)
                {
                    if (tmpstagedata == null)
                    {
                        MapDataBase.StageData nextStage = Singleton<SeasonData>.Instance.GetMapStage(stage.Next);
                        if (nextStage != null)
                        {
                            NoticeUI.Create("stageUnlocked", new string[] { nextStage.Name });
                            if (nextStage.MapID == stage.MapID)
                            {
                                CreateUnlockStageEffect(nextStage);
                            }
                        }
                    }
                    else if (tmpstagedata.Star >= stage.LevelCount)
                    {
                        MapDataBase.StageData nextStage = Singleton<SeasonData>.Instance.GetMapStage(stage.NextBranch);
                        if (nextStage != null)
                        {
                            NoticeUI.Create("stageUnlocked", new string[] { nextStage.Name });
                            if (nextStage.MapID == stage.MapID)
                            {
                                CreateUnlockStageEffect(nextStage);
                            }
                        }
                    }
                }
                RefreshInterface();
            }

            int usedEnergy = 0;
            if (tmpstagedata == null)
            {
                usedEnergy = stage.GetLevel(0).Energy;
            }
            else
            {
                // Energy comes from the level at index Star - 1 of the fetched record, so Star 2
                // uses level 1. Without a record, level 0 is used.
                usedEnergy = stage.GetLevel(tmpstagedata.Star - 1).Energy;
            }
            // A missing or non-numeric Exp or PrevExp field stops the later experience updates and
            // is ignored. NextExp uses TryParse and becomes 0 when it can't be parsed.
            try
            {
                UserData.Instance.Info.Exp = long.Parse(result["Exp"].ToString());
                UserData.Instance.Info.PrevExp = long.Parse(result["PrevExp"].ToString());
                long nextExp = 0L;
                long.TryParse(result["NextExp"].ToString(), out nextExp);
                UserData.Instance.Info.NextExp = nextExp;
            }
            catch (Exception)
            {
            }

            if (hasEnergyConsumeCounter)
                UserData.Instance.Info.Energy = UserData.Instance.Info.Energy - usedEnergy;

            int coins = 0;
            // Rewards are read from Bonus, FirstBonusWin and addBonus, in that order, when they
            // are present.
            Queue<JsonData> queue = new Queue<JsonData>();
            if (result.Contains("Bonus"))
                queue.Enqueue(result["Bonus"]);
            if (result.Contains("FirstBonusWin"))
            {
                queue.Enqueue(result["FirstBonusWin"]);
            }
            FirstBonusWin = true;
            if (result.Contains("addBonus"))
            {
                queue.Enqueue(result["addBonus"]);
            }
            AddedBonus = true;
            while (queue.Count > 0)
            {
                JsonData bonus = queue.Dequeue();
                if (bonus == null || bonus.Count == 0)
                    continue;
                for (int i = 0; i < bonus.Count; i++)
                {
                    string bonusItem = bonus[i].ToString();
                    // Items have the form "Kind_value". Coins values are added up, so "Coins_500"
                    // and "Coins_200" give 700. Coins and Exp items are not passed to BonusShow,
                    // and a Card item can raise MaxStar.
                    if (bonusItem.StartsWith("Coins") || bonusItem.StartsWith("Exp"))
                    {
                        if (bonusItem.StartsWith("Coins"))
                            coins += int.Parse(bonusItem.Split(new char[] { '_' })[1]);
                        continue;
                    }
                    if (bonusItem.StartsWith("Card"))
                    {
                        string card_id = bonusItem.Split(new char[] { '_' })[1];
                        CardData data = Singleton<CardDataBase>.Instance.GetCardForID(card_id);
                        if (data != null)
                        {
                            int star = data.Star;
                            int shareStar = Common.Elite_Star_For_Share;
                            if (data.Star > UserData.Instance.Cards.MaxStar)
                                UserData.Instance.Cards.MaxStar = data.Star;
                        }
                    }
                    BonusShow.AddBonus(bonusItem);
                }
            }
            UserData.Instance.Info.Coins += coins;
            // Chained order: the reward display, then the dialogue, then the guide event. User
            // info is requested again when the server's UserLevel is above the local level.
            BonusShow.Show(delegate(int ret1)
            {
                DialogueShowController.Show(delegate(int ret2)
                {
                    GuideSystem.Instance.OnEvent(GuideEvent.EnterMapUI);

                    if (int.Parse(result["UserLevel"].ToString()) > UserData.Instance.Info.Level)
                        UserData.Instance.RequestUserInfo();
                });
            });

        });
        // This runs right away, before the progress fetch above has returned.
        if (_stageui != null)
        {
            _stageui.OnBattleResultInit(true);
        }
    }
	
	public void OnClickedClose()
	{
        UISystem.Instance.Backward(gameObject);
	}
	
	public void OnClickPary()
	{
        // An existing Pray window is reused by going back to it instead of opening a second one.
        if (UISystem.Instance.HasWindow("GUI/Pray/Pray"))
            UISystem.Instance.BackwardTo("GUI/Pray/Pray");
        else
            UISystem.Instance.CreateWindow("GUI/Pray/Pray");
	}

    public void OnClickedCardGroup()
    {
        UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
    }
}
