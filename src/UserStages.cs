/*
 * Indexes a player's stage records from a JSON array. Each record becomes a UserStage, stored by
 * stage ID and attached to its UserMap. One UserMap is created up front for each map in
 * MapDataBase, so maps exist even without data, while stages exist only for records in the array
 * or ones added by CreateStage. The unlock checks combine this progress with MapDataBase stage
 * definitions.
 */
using System.Collections.Generic;
using LitJson;

public class UserStages
{
    private JsonData m_pobjData;
    private Dictionary<string, UserStage> m_pobjUserStages;
    private Dictionary<string, UserMap> m_pobjUserMaps;
    /// <summary>
    /// Ends up as the stage ID of the last array record, or stays null when the array is null or
    /// empty.
    /// </summary>
    public string stageID { get; protected set; }

    public UserStages(JsonData data)
    {
        m_pobjData = data;

        m_pobjUserStages = new Dictionary<string, UserStage>();
        m_pobjUserMaps = new Dictionary<string, UserMap>();

        // Maps are built before the null check, so GetMap finds every known map even without
        // progress data.
        for (int i = 0; i < MapDataBase.Instance.MapArray.Length; ++i)
        {
            UserMap map = new UserMap(MapDataBase.Instance.MapArray[i].ID);
            m_pobjUserMaps.Add(map.ID, map);
        }

        if (m_pobjData == null)
        {
            return;
        }

        for (int i = 0; i < m_pobjData.Count; ++i)
        {
            JsonData item = m_pobjData[i];
            UserStage user = new UserStage(item);
            // A duplicate stage ID makes Dictionary.Add throw. Records whose MapID has no UserMap
            // are still indexed but belong to no map.
            m_pobjUserStages.Add(user.ID, user);

            if (m_pobjUserMaps.ContainsKey(user.MapID))
            {
                m_pobjUserMaps[user.MapID].AddStage(user);
            }

            if (i == m_pobjData.Count - 1)
            {
                stageID = item["MapStageDetailId"].ToString();
            }
        }
    }

    public UserStage GetStage(string stageID)
    {
        UserStage stage;
        if (this.m_pobjUserStages.TryGetValue(stageID, out stage))
            return stage;
        return null;
    }

    public UserMap GetMap(string mapID)
    {
        UserMap map = null;
        if (this.m_pobjUserMaps.TryGetValue(mapID, out map))
            return map;
        return null;
    }

    /// <summary>
    /// 已闯关卡数
    /// </summary>
    public int Count
    {
        get
        {

            if (m_pobjUserStages == null)
            {
                return 0;
            }

            return m_pobjUserStages.Count;
        }
    }
    public int HiddenLevelUnlockCount
    {
        get
        {
            int count = 0;
            foreach (var item in m_pobjUserStages.Values)
            {
                // Stages missing from MapDataBase are skipped, and only branch stages with three
                // stars count.
                if (MapDataBase.Instance.GetStageData(item.ID) != null && MapDataBase.Instance.GetStageData(item.ID).isBranch && item.Star == 3)
                {
                    count += 1;
                }
            }
            return count;

        }
    }

    /// <summary>
    /// 是否已开启
    /// </summary>
    public bool IsStageActive(string stageID)
    {
        // A recorded stage is always active. Maze and co-op maze stages open once their map is
        // finished, and stages without a level never open. A branch stage needs its Prev stage to
        // have at least Prev's LevelCount stars; example: LevelCount 3 with 2 stars keeps the
        // branch locked. Any other stage opens when there is no Prev stage or Prev has any star.
        if (this.GetStage(stageID) != null)
        {
            return true;
        }

        MapDataBase.StageData currentStage = MapDataBase.Instance.GetStageData(stageID);
        if (currentStage == null)
        {
            return false;
        }

        UserMap map = this.GetMap(currentStage.MapID);

        if (currentStage.isMaze || currentStage.isCoopMaze)
        {
            return map.isFinish;
        }
        else if (currentStage.hasLevel == false)
            return false;

        MapDataBase.StageData prevStage = MapDataBase.Instance.GetStageData(currentStage.Prev);
        UserStage prevUserStage = this.GetStage(currentStage.Prev);

        if (currentStage.isBranch)
        {
            return prevUserStage != null && prevUserStage.Star >= prevStage.LevelCount;
        }
        else
        {
            return prevStage == null || (prevUserStage != null && (
                prevUserStage.Star > 0
                ));
        }
    }

    /// <summary>
    /// Follows the same rules as IsStageActive, except that a non-branch stage also opens when its
    /// Prev stage belongs to a different map.
    /// </summary>
    public bool IsHardStageActive(string stageID)
    {
        // 如果已经闯过
        if (this.GetStage(stageID) != null)
        {
            return true;
        }

        MapDataBase.StageData currentStage = MapDataBase.Instance.GetStageData(stageID);
        if (currentStage == null)
        {
            return false;
        }

        UserMap map = this.GetMap(currentStage.MapID);

        if (currentStage.isMaze || currentStage.isCoopMaze)
        {
            return map.isFinish;
        }
        else if (currentStage.hasLevel == false)
            return false;

        MapDataBase.StageData prevStage = MapDataBase.Instance.GetStageData(currentStage.Prev);
        UserStage prevUserStage = this.GetStage(currentStage.Prev);

        if (currentStage.isBranch)
        {
            // 支线关卡, 上一个必须打过
            return prevUserStage != null && prevUserStage.Star >= prevStage.LevelCount;
        }
        else
        {
            // 该章的第一关
            return (
                prevStage == null
                ) || currentStage.MapID != prevStage.MapID //前置关卡不在同一地图里
                || (prevUserStage != null && prevUserStage.Star > 0
                );
        }

    }

    /// <summary>
    /// Builds a new record with one star and no counter, registers it in both lookups and returns
    /// it. The new JsonData is not appended to the array given to the constructor, and a stage ID
    /// that is already recorded makes Add throw.
    /// </summary>
    public UserStage CreateStage(string stageID)
    {
        MapDataBase.StageData data = MapDataBase.Instance.GetStageData(stageID);

        JsonData tmpData = new JsonData();
        tmpData["MapStageDetailId"] = stageID;
        tmpData["MapStageId"] = data.MapID;
        tmpData["FinishedStage"] = 1;
        tmpData["CounterAttackTime"] = 0;

        UserStage stage = new UserStage(tmpData);
        this.m_pobjUserStages.Add(stage.ID, stage);
        m_pobjUserMaps[stage.MapID].AddStage(stage);
        return stage;
    }

}
