/*
 * Shows the detail window for one stage. It has one Init for normal or nightmare map stages and
 * another for season stages. Both load the player's UserStage and the stage's StageData and hand
 * them to InitInterface, which works out the energy cost, builds star icons, sets up the level
 * buttons and shows or hides first-clear reward and finish markers. OnStartBattle either sends
 * StartBattle to the window below or invokes the callback. OnExplore requests an explore, and
 * OnGetExplore applies experience, coins, energy and bonuses. OnBattleResultInit rebuilds the
 * stars and cost after a battle, using the stage ID stored by Init.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using DG.Tweening;
using System;
using static UISystem;

public class StageUI : UIWindow
{
    public GridAutoCenter m_pobjStarGrid;
    public GridAutoCenter m_noStarGrid;
    public UILabel m_pobjLabelName;
    public UILabel m_chapterNum;
    public UILabel m_chapterName;
    public UILabel m_pobjPower;
    public UIButton m_pobjButtonBattle;
    public UIButton m_pobjButtonExplore;
    public GameObject m_pobjStarPrefab;
    public GameObject m_noStarPrefab;
    public ButtonBattle[] m_szobjButtons;
    public GameObject _btnRewardEasy;
    public GameObject _btnRewardNormal;
    public GameObject _btnRewardHard;
    /// <summary>
    /// Set only when the star count is below the level count; it is 0 once all levels are cleared.
    /// </summary>
    private int m_n32BattleEnergy;
    /// <summary>
    /// Energy cost of the highest cleared level's explore; OnGetExplore subtracts it locally.
    /// </summary>
    private int m_n32ExploreEnergy;
    private int m_n32StarCount;
    private string m_strStageID;
    private bool isSeason;
    private string _mapName;
    private string _chaptenum;
    private string _DLCType = "";
    private bool _firstReward;
    private bool _hardReward;
    private string _mapid;//哪个章节
    private string _stageid;//第几关
    private string _mapname;//章节名字
    /// <summary>
    /// Used by OnStartBattle when the battle does not go through the window underneath.
    /// </summary>
    private StageId callback;
    /// <summary>
    /// Countdown length in seconds for the daily explore counter; CountDown lowers it and it is not
    /// reset here.
    /// </summary>
    public float times = 600F;
    public GameObject _finishEasy;
    public GameObject _finishNormal;
    public GameObject _finishHard;
    private bool CurrentIsNightmare;
    protected override void OnLoad(Navigation op)
    {

    }

    /// <summary>
    /// The season Init sets this and isSeason to true; the map Init sets only this one back to
    /// false.
    /// </summary>
    private bool _isSeason = false;
    protected override void OnRefresh(Navigation op)
    {
    }

    public void OnBattleResultInit(bool isDlc = false)
    {
        _updateBattleOver(isDlc);
    }

    /// <summary>
    /// Picks the data source in the same order as Init: nightmare data replaces normal data, and
    /// DLC data replaces both.
    /// </summary>
    private void _updateBattleOver(bool isDlc)
    {
        UserStage userStage = UserData.UserMapStageManager.GetStage(_stageid);
        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(_stageid);
        if (CurrentIsNightmare)
        {
            stageData = Singleton<MapDataBaseHard>.Instance.GetStageData(_stageid);
        }
        if (isDlc)
        {
            userStage = Singleton<SeasonData>.Instance.GetUserStage(_stageid);
            stageData = Singleton<SeasonData>.Instance.GetMapStage(_stageid);
        }
        m_strStageID = _stageid;
        m_pobjLabelName.text = stageData.Name;

        int needPower = 0;
        // A null userStage keeps the star count and explore energy from the previous call.
        if (userStage != null)
        {
            m_n32StarCount = userStage.Star;
            if (m_n32StarCount > 0)
                m_n32ExploreEnergy = stageData.GetLevel(userStage.Star - 1).EnergyExplore;
        }
        // Example with LevelCount 3: Star 3 shows level 2's EnergyExplore and sets battle energy
        // to 0. Star 1 shows level 1's Energy and stores it as battle energy.
        if (m_n32StarCount >= stageData.LevelCount)
        {
            needPower = stageData.GetLevel(stageData.LevelCount - 1).EnergyExplore;
            m_n32BattleEnergy = 0;
        }
        else
        {
            needPower = m_n32BattleEnergy = stageData.GetLevel(m_n32StarCount).Energy;
        }
        m_pobjPower.text = needPower.ToString();

        // The null check matters because InitInterface may already have destroyed this button, and
        // a destroyed Unity object compares equal to null.
        if ((m_n32StarCount == 0 || isSeason) && m_pobjButtonExplore != null)
        {
            m_pobjButtonExplore.gameObject.SetActive(false);
        }

        //通关退出后，更新星的个数
        while (m_pobjStarGrid.transform.childCount > 0)
        {
            Transform objTrans = m_pobjStarGrid.transform.GetChild(0);
            objTrans.parent = null;
            GameObject.Destroy(objTrans.gameObject);
        }

        for (int n = 0; n < m_n32StarCount; ++n)
        {
            GameObject obj = Instantiate(m_pobjStarPrefab);
            obj.transform.parent = m_pobjStarGrid.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(38, 38, -1);
            obj.name = "Star";
        }
        m_pobjStarGrid.RefreshPosition();
        m_pobjStarGrid.transform.localPosition = Vector3.zero;
        _setFinish();
    }

    public void Init(string stageID, bool _CurrentIsNightmare, string mapid, string mapName, StageId _callback)
    {
        _isSeason = false;
        _mapName = mapName;
        _mapid = mapid;
        _stageid = stageID;
        m_chapterName.text = mapName;
        CurrentIsNightmare = _CurrentIsNightmare;
        m_strStageID = stageID;

        callback = _callback;
        UserStage userStage = UserData.UserMapStageManager.GetStage(stageID);
        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(stageID);
        if (CurrentIsNightmare)
        {
            stageData = Singleton<MapDataBaseHard>.Instance.GetStageData(stageID);
        }
        // Example: MapID "3" with Rank 0 shows "3-1".
        m_chapterNum.text = stageData.MapID + "-" + (stageData.Rank + 1).ToString();
        InitInterface(stageData, userStage);
    }

    public void Init(string DLC_Type, string stageID, string mapname, string mapnum, StageId _callback)
    {
        _isSeason = true;
        _DLCType = DLC_Type;
        _stageid = stageID;
        m_chapterNum.text = mapnum;
        m_chapterName.text = mapname;
        isSeason = true;
        CurrentIsNightmare = false;
        m_strStageID = stageID;
        UserStage userStage = Singleton<SeasonData>.Instance.GetUserStage(stageID);
        MapDataBase.StageData stageData = Singleton<SeasonData>.Instance.GetMapStage(stageID);
        InitInterface(stageData, userStage);
        // The callback is stored only after InitInterface, which does not use it.
        callback = _callback;
    }
    private void InitInterface(MapDataBase.StageData stageData, UserStage userStage)
    {
        m_pobjLabelName.text = stageData.Name;

        int needPower = 0;
        if (userStage != null)
        {
            m_n32StarCount = userStage.Star;
            if (m_n32StarCount > 0)
                m_n32ExploreEnergy = stageData.GetLevel(userStage.Star - 1).EnergyExplore;
        }

        if (m_n32StarCount >= stageData.LevelCount)
        {
            needPower = stageData.GetLevel(stageData.LevelCount - 1).EnergyExplore;
            m_n32BattleEnergy = 0;
        }
        else
        {
            needPower = m_n32BattleEnergy = stageData.GetLevel(m_n32StarCount).Energy;
        }
        m_pobjPower.text = needPower.ToString();

        // Explore is unavailable before the first star and for season stages, so the button is
        // removed outright.
        if (m_n32StarCount == 0 || isSeason)
        {
            m_pobjButtonExplore.gameObject.SetActive(false);
            Destroy(m_pobjButtonExplore.gameObject);
        }

        // Three empty stars are always created in their own grid, and the earned stars go into a
        // separate grid.
        for (int n = 0; n < 3; ++n)
        {
            GameObject obj = Instantiate(m_noStarPrefab);
            obj.transform.parent = m_noStarGrid.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(38, 38, 1);
            obj.name = "noStar";
        }
        for (int n = 0; n < m_n32StarCount; ++n)
        {
            GameObject obj = Instantiate(m_pobjStarPrefab);
            obj.transform.parent = m_pobjStarGrid.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(38, 38, -1);
            obj.name = "Star";
        }

        for (int index = 0; index < m_szobjButtons.Length; ++index)
        {
            m_szobjButtons[index].SetLevel(index);
            m_szobjButtons[index].Init(stageData, m_n32StarCount);
        }

        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStageUI);

        //是否显示首通未领取的图标
        MapDataBase.Level _hard = stageData.GetLevel(0);
        MapDataBase.Level _normal = stageData.GetLevel(1);
        MapDataBase.Level _nightmare = stageData.GetLevel(2);
        string _itema = _nightmare.AddedBonus;

        // Levels 0, 1 and 2 drive the easy, normal and hard reward buttons. The hard button also
        // stays visible when level 2 has an AddedBonus.
        if (!_hard.FirstBlood)
        {
            _btnRewardEasy.SetActive(false);
        }
        if (!_normal.FirstBlood)
        {
            _btnRewardNormal.SetActive(false);
        }
        if (!_nightmare.FirstBlood && string.IsNullOrEmpty(_itema))
        {
            _btnRewardHard.SetActive(false);
        }
        _setFinish();
    }

    /// <summary>
    /// With exactly one star, or on a season stage, this window closes and StartBattle with the
    /// stage ID is sent to the window Backward returns. Otherwise the callback receives the ID.
    /// </summary>
    void OnStartBattle()
    {
        if (m_n32StarCount == 1 || isSeason)
        {

            UISystem.Instance.Backward(this.gameObject).SendMessage("StartBattle", m_strStageID);
        }
        else
        {
            this.callback(this.m_strStageID);
        }
    }
    void OnExplore()
    {
        // The loading state started here is ended in OnGetExplore through OnLoadOK.
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("MapStageDetailId", m_strStageID);
        GameServer.Instance.Request((CurrentIsNightmare ? "mapstagehard" : "mapstage") + ".php?do=Explore", form, OnGetExplore);

        //每日防沉迷--计数
        if (m_strStageID == "177" && m_n32StarCount == 3)
        {
            count += 1;
            if (count == 1)
            {
                StartCoroutine(CountDown());
            }
            if (times != 0 && count == 11)
            {
                UserData.Instance.ExploreNum = "1";
                PlayerPrefs.SetString("Explore", UserData.Instance.ExploreNum);
            }

            if (times == 0)
            {
                count = 0;
            }
        }
    }
    /// <summary>
    /// Lowers times by one for each second that passes until it reaches zero.
    /// </summary>
    private IEnumerator CountDown()
    {
        while (times > 0)
        {
            yield return new WaitForSeconds(1F);
            times -= 1F;
            string timerText = string.Format("{0:D2}:{1:D2}", (int)(times / 60F), (int)(times % 60F));
        }
    }

    /// <summary>
    /// Opens the stage record window for this stage, passing the nightmare flag and star count.
    /// </summary>
    void OnShowGuide()
    {
        UISystem.Instance.CreateWindow("GUI/MapStage/StageRecord", delegate (UIWindow layer)
        {
            layer.GetComponent<StageRecordUI>().Init(CurrentIsNightmare, m_strStageID, m_n32StarCount);
        });
    }


    int count;

    /// <summary>
    /// Makes two passes over the Bonus strings. The first takes the value after "_" from the Coins,
    /// Exp and Chip entries, for example "Coins_120" gives "120", and a later entry of the same
    /// kind replaces an earlier one. The second pass forwards every other entry unchanged to
    /// BonusShow.
    /// </summary>
    void OnGetExplore(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (!ret.Success)
        {
            return;
        }

        if (ret.Data.Contains("ThievesInfo"))
        {
            UISystem.Instance.CreateWindow("GUI/ThieveWar/ThieveWar", delegate (UIWindow layer)
            {
                ThieveWar war = layer.GetComponent<ThieveWar>();
                Thief thief = new Thief(ret.Data["ThievesInfo"]);
                war.SetThief(thief, int.Parse(ret.Data["Countdown"].ToString()));
            });
        }

        if (ret.Data.Contains("JourneyInfo"))
        {
            UISystem.Instance.CreateWindow("GUI/Journey/JourneyShow", delegate (UIWindow layer)
            {
                layer.GetComponent<JourneyShow>().Init(ret.Data["JourneyInfo"]);
            });
        }

        if (int.Parse(ret.Data["UserLevel"].ToString()) > UserData.Instance.Info.Level)
        {
            UserData.Instance.RequestUserInfo();
        }
        UserData.Instance.Info.Exp = long.Parse(ret.Data["Exp"].ToString());
        UserData.Instance.Info.PrevExp = long.Parse(ret.Data["PrevExp"].ToString());

        long NextExp = 0;
        long.TryParse(ret.Data["NextExp"].ToString(), out NextExp);
        UserData.Instance.Info.NextExp = NextExp;
        // The explore cost comes from the value computed at Init or after a battle, not from the
        // response.
        UserData.Instance.Info.Energy -= m_n32ExploreEnergy;

        string coins = "0";
        string coinExps = "0";
        string chip = "0";
        for (int i = 0; i < ret.Data["Bonus"].Count; ++i)
        {
            string bonus = ret.Data["Bonus"][i].ToString();
            if (bonus.StartsWith("Coins"))
            {
                string[] results = bonus.Split('_');
                coins = results[1];
            }
            else if (bonus.StartsWith("Exp"))
            {
                string[] results = bonus.Split('_');
                coinExps = results[1];
            }
            else if (bonus.StartsWith("Chip"))
            {
                string[] results = bonus.Split('_');
                chip = results[1];
                DebugLog.Log("get chips" + chip);
            }
        }

        UserData.Instance.Info.Coins += int.Parse(coins);
        // Example: coins "120" and exp "30" add "CoinsExp_120_30".
        BonusShow.AddBonus("CoinsExp_" + coins + "_" + coinExps);

        if (int.Parse(chip) > 0)
        {
            // Nightmare stages report chips as card chips, with a trailing count field of 1.
            if (CurrentIsNightmare)
                BonusShow.AddBonus("CardChip_" + chip + "_" + 1);
            else
                BonusShow.AddBonus("Chip_" + chip);
        }


        for (int i = 0; i < ret.Data["Bonus"].Count; ++i)
        {
            string bonus = ret.Data["Bonus"][i].ToString();
            if (bonus.StartsWith("Coins") || bonus.StartsWith("Exp") || bonus.StartsWith("Chip"))
            {
                continue;
            }
            BonusShow.AddBonus(bonus);
        }

        BonusShow.Show(delegate (int res) { });
    }

    private void Backward()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
    /// <summary>
    /// The three reward handlers differ only in the first argument, 1, 2 or 3 for easy, normal and
    /// hard.
    /// </summary>
    async void onOpenRewardEasy()
    {
        var win = await PropGiftBagBox.Create();
        win.Init_stageUi(1, int.Parse(m_strStageID), 2, CurrentIsNightmare,_isSeason,_DLCType);
    }
    async void onOpenRewardNormal()
    {
        var win = await PropGiftBagBox.Create();
        win.Init_stageUi(2, int.Parse(m_strStageID), 2, CurrentIsNightmare,_isSeason, _DLCType);
    }
    async void onOpenRewardHard()
    {
        var win = await PropGiftBagBox.Create();
        win.Init_stageUi(3, int.Parse(m_strStageID), 2, CurrentIsNightmare,_isSeason, _DLCType);
    }

    /// <summary>
    /// Example: 2 stars shows the easy and normal markers and hides the hard one.
    /// </summary>
    private void _setFinish()
    {
        _finishEasy.SetActive(m_n32StarCount >= 1);
        _finishNormal.SetActive(m_n32StarCount >= 2);
        _finishHard.SetActive(m_n32StarCount == 3);
    }


    /// <summary>
    /// Receives the stage ID when OnStartBattle does not start the battle directly.
    /// </summary>
    public delegate void StageId(string id);//回调使用到的委托

}
