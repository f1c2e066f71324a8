/*
 * Holds one season map in a singleton. SetSeasonMapData indexes the map's static stage layout in
 * MapStageDic, and SetUserSeasonMapData indexes the player's per-stage progress in UserStageDic.
 * The properties turn this data into display strings. IsStageActive combines both lookups to
 * decide whether a stage can be played. UserStageDic starts null, so SetUserSeasonMapData must run
 * with non-null data before GetUserStage or IsStageActive is called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 季节副本数据类
/// </summary>
public class SeasonData : Singleton<SeasonData>
{
    /// <summary>
    /// 季节副本名 0
    /// </summary>
    public string SeasonName
    {
        get
        {
            if (SeasonMapData == null)
                return "";
            return SeasonMapData.Name;
        }
    }

    /// <summary>
    /// 季节副本ID 0
    /// </summary>
    public string MapID
    {
        get
        {
            if (SeasonMapData == null)
                return "";
            return SeasonMapData.ID;
        }
    }

    /// <summary>
    /// 季节副本星星数 0
    /// </summary>
    public string SeasonScore
    {
        get
        {
            // "-1" is returned when no progress data has been set or it has no "point" field.
            if (UserStageData == null || !UserStageData.Contains("point"))
                return "-1";
            return UserStageData["point"].ToString();
        }
    }

    /// <summary>
    /// 季节副本开放剩余时间 0
    /// </summary>
    public string SeasonRemainTime
    {
        get
        {
            if (!UserStageData.Contains("OverTime"))
                return "";
            // OverTime is Unix seconds. The epoch is moved to local time and the seconds are added
            // to get the end moment.
            double endTime = double.Parse(UserStageData["OverTime"].ToString());
            DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            DateTime end = start.AddSeconds(endTime);
            DateTime now = System.DateTime.Now;
            TimeSpan remain = end - now;
            // Only the largest whole unit is shown. 1 day 5 hours shows days, 3 hours 20 minutes
            // shows hours, and 90 seconds shows 1 minute. Once the end has passed, every part is
            // zero or negative and the last branch's text is used.
            if (remain.Days >= 1)
            {
                return LanguageSystem.Instance.IDTable.GetUIString("Season_DaysRemaining") +
                                remain.Days.ToString() + LanguageSystem.Instance.IDTable.GetUIString("day");
            }
            else if (remain.Hours >= 1)
            {
                return LanguageSystem.Instance.IDTable.GetUIString("Season_DaysRemaining") +
                                remain.Hours.ToString() + LanguageSystem.Instance.IDTable.GetUIString("hour");
            }
            else if (remain.Minutes >= 1)
            {
                return LanguageSystem.Instance.IDTable.GetUIString("Season_DaysRemaining") +
                                remain.Minutes.ToString() + LanguageSystem.Instance.IDTable.GetUIString("minutes");
            }
            else if (remain.Seconds >= 1)
            {
                return LanguageSystem.Instance.IDTable.GetUIString("Season_DaysRemaining") +
                                remain.Seconds.ToString() + " 秒";
            }
            else
                return LanguageSystem.Instance.IDTable.GetUIString("arcade_10007");
        }
    }

    /// <summary>
    /// 用户当前能量/能量上限
    /// </summary>
    public string Energy 
    {
        get
        {
            int curEnergy = UserData.Instance.Info.Energy;
            int maxEnergy = UserData.Instance.Info.EnergyMax;

            // Gives "current/max", for example 35 and 120 become "35/120".
            return string.Format("{0}/{1}", curEnergy, maxEnergy);
        }
    }


    /// <summary>
    /// Downloaded background texture. SeasonMapUI.ShowMapBg reuses it only while CurrentUsingMap
    /// matches the map being shown.
    /// </summary>
    public Texture2D SeasonMap;
    public string CurrentUsingMap = "";
    /// <summary>
    /// Map layouts keyed by map ID. SeasonMapUI passes the entry for its map to SetSeasonMapData.
    /// </summary>
    public Dictionary<string, JsonData> DLC_MapStageData = new Dictionary<string, JsonData>();

    public MapDataBase.MapData SeasonMapData;
    private Dictionary<string, MapDataBase.StageData> MapStageDic = new Dictionary<string, MapDataBase.StageData>();
    private JsonData UserStageData;
    private Dictionary<string, UserStage> UserStageDic;


    /// <summary>
    /// 设置季节数据
    /// </summary>
    public void SetSeasonMapData(JsonData data)
    {
        if (data == null)
            return;
        // For an array, only the first element is used as the map.
        if (data.IsArray)
            data = data[0];
        SeasonMapData = new MapDataBase.MapData(data);
        // A new dictionary is made on each call so stages of a previous map don't stay behind. A
        // duplicate stage ID makes Add throw.
        MapStageDic = new Dictionary<string, MapDataBase.StageData>();
        for (int i = 0; i < SeasonMapData.StageCount; i++)
        {
            MapDataBase.StageData stage = SeasonMapData.Get(i);
            if (stage != null)
            {
                string id = stage.ID;
                MapStageDic.Add(id, stage);
            }
        }
    }

    public void SetUserSeasonMapData(JsonData userdata)
    {
        if (userdata == null)
            return;

        UserStageData = userdata;
        // Old progress is cleared even when the new data has no "data" field, so stages without a
        // record then count as unplayed.
        if (UserStageDic == null)
            UserStageDic = new Dictionary<string, UserStage>();
        else
            UserStageDic.Clear();

        if (!UserStageData.Contains("data") ||UserStageData["data"] == null)
            return;
        IDictionary maps = UserStageData["data"];
        if (maps.Count != 0)
        {
            foreach (var item in maps.Keys)
            {
                // The JSON key of each entry is ignored. The index uses the ID read by UserStage,
                // and a repeated ID makes Add throw.
                UserStage stage = new UserStage(maps[item] as JsonData);
                string id = stage.ID;
                UserStageDic.Add(id, stage);
            }
        }
    }

    public UserStage GetUserStage(string _stageID)
    {
        if (UserStageDic.ContainsKey(_stageID))
            return UserStageDic[_stageID];
        return null;
    }

    public MapDataBase.StageData GetMapStage(string _stageID)
    {
        if (MapStageDic.ContainsKey(_stageID))
            return MapStageDic[_stageID];
        return null;
    }

    /// <summary>
    /// Any progress record makes a stage active. Otherwise the stage must exist in this map and
    /// have levels, and its Prev must either be outside this map or have at least 1 star. For
    /// example, a stage whose Prev has Star 0 is inactive.
    /// </summary>
    public bool IsStageActive(string _stageID)
    {
        UserStage us = GetUserStage(_stageID);
        MapDataBase.StageData stage = GetMapStage(_stageID);
        if (us != null)
            return true;
        if (stage == null) return false;
        if (!stage.hasLevel) return false;
        MapDataBase.StageData prevStage = GetMapStage(stage.Prev);
        UserStage prevUS = GetUserStage(stage.Prev);
        return prevStage == null || (prevUS != null && prevUS.Star > 0);
    }
}
