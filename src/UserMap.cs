/// <summary>
/// 关卡地图属性
/// </summary>
public class UserMap
{
    private string m_strMapID;
    /// <summary>
    /// Holds one slot per stage of the map, indexed by the stage's Rank from MapDataBase. Slots
    /// stay null until AddStage fills them, so every reader below skips nulls.
    /// </summary>
    private UserStage[] m_szStages;
    public int OpenStatus;

    /// <summary>
    /// Both lookups use ID, so m_strMapID must be set before them. The array size comes from the
    /// normal map table, while OpenStatus comes from the hard-mode table.
    /// </summary>
    public UserMap(string mapID)
    {
        m_strMapID = mapID;
        MapDataBase.MapData mapData = MapDataBase.Instance.GetMapData(ID);
        m_szStages = new UserStage[mapData.StageCount];

        MapDataBaseHard.MapData mapDataHard = MapDataBaseHard.Instance.GetMapData(ID);

        OpenStatus = mapDataHard.OpenStatus;
    }

    /// <summary>
    /// The stage goes into the slot at its Rank. A second stage with the same Rank overwrites the
    /// first, and a Rank outside 0..StageCount-1 throws.
    /// </summary>
    public void AddStage(UserStage stage)
    {
        MapDataBase.StageData stageData = MapDataBase.Instance.GetStageData(stage.ID);
        m_szStages[stageData.Rank] = stage;
    }

    public string ID
    {
        get { return m_strMapID; }
    }

    /// <summary>
    /// Totals stars over recorded stages. Example: slots holding 3 stars, 1 star and null give 4.
    /// </summary>
    public int Star
    {
        get
        {
            int star = 0;
            foreach (UserStage stage in m_szStages)
            {
                if (stage != null)
                    star += stage.Star;
            }
            return star;
        }
    }

    /// <summary>
    /// Counts recorded stages with at least one star.
    /// </summary>
    public int PassStageOfOneStarNum
    {
        get
        {
            int star = 0;
            foreach (UserStage stage in m_szStages)
            {
                if (stage != null)
                {
                    if (stage.Star >= 1)
                    {
                        ++star;
                    }
                }
            }
            return star;
        }
    }
    public int PassStageOfThreeStarNum
    {
        get
        {
            int avg = 0;
            foreach (UserStage stage in m_szStages)
            {
                if (stage != null)
                {
                    if (stage.Star == 3)
                    {
                        ++avg;
                    }
                }
            }
            return avg;
        }
    }

    /// <summary>
    /// 是否通关
    /// </summary>
    public bool isFinish
    {
        // The map counts as finished once its boss stage, found through the boss's Rank, has at
        // least one star.
        get
        {
            MapDataBase.MapData data = MapDataBase.Instance.GetMapData(ID);
            if (m_szStages[data.BossStage.Rank] == null)
                return false;
            return m_szStages[data.BossStage.Rank].Star > 0;
        }
    }
    /// <summary>
    /// 是否已开启
    /// </summary>
    public bool isActive
    {
        get
        {
            // When no map data exists for Prev, this is a first map and is always active.
            // Otherwise it depends on the previous map being finished in the current user's
            // Stages.
            MapDataBase.MapData prevData = MapDataBase.Instance.GetMapData(ID);
            if (MapDataBase.Instance.GetMapData(prevData.Prev) == null)
                return true;
            return UserData.Instance.Stages.GetMap(prevData.Prev).isFinish;
        }
    }

    public bool isActiveInXbox
    {
        get
        {
            MapDataBase.MapData prevData = MapDataBase.Instance.GetMapData(ID);
            if (MapDataBase.Instance.GetMapData(prevData.Prev) == null)
                return true;
            // Uses the same rule as isActive, but reads the previous map from
            // UserData.UserMapStageManager instead of UserData.Instance.Stages.
            return UserData.UserMapStageManager.GetMap(prevData.Prev).isFinish;
        }
    }
    public bool isOpen
    {
        get
        {
            // This is stricter than isActive. The previous map must be finished and must hold at
            // least this map's own NeedStar stars, so NeedStar 20 with 18 stars on the previous
            // map keeps this map closed.
            MapDataBase.MapData prevData = MapDataBase.Instance.GetMapData(ID);
            if (MapDataBase.Instance.GetMapData(prevData.Prev) == null)
                return true;

            var map = UserData.Instance.Stages.GetMap(prevData.Prev);
            if (!map.isFinish)
            {
                return false;
            }
            if (map.Star < prevData.NeedStar)
            {
                return false;
            }
            return true;
        }
    }


    public bool hasCounter
    {
        get
        {
            // Returns true as soon as any recorded stage reports a pending counter.
            foreach (UserStage stage in m_szStages)
            {
                if (stage != null)
                {
                    if (stage.hasCounter == true)
                        return true;
                }
            }

            return false;
        }
    }
}
