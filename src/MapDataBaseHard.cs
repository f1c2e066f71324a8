/*
 * Holds the hard-difficulty map catalogue, with the same shape and build steps as MapDataBase. A
 * JSON array is cached under its own key and rebuilt by Process into a rank-indexed map array plus
 * map and stage ID lookups, and it is refreshed by a single server request. Its MapData and
 * StageData expose their raw JSON node publicly, which lets stage lookups and MapDataBase's
 * nightmare maps wrap it again in the normal catalogue's types. It adds an OpenStatus field per
 * map and reads reward and chip fields of its own.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
public class MapDataBaseHard : Singleton<MapDataBaseHard>
{
    /// <summary>
    /// False until Process has built from a cached or received array, and cleared again by Refresh.
    /// </summary>
    private bool m_bLoaded = false;
    private JsonData m_pobjMapStages;

    /// <summary>
    /// A separate cache key, so the hard catalogue never overwrites the normal one.
    /// </summary>
    private const String m_cstrMapStageKey = "AllMapHardStage";

    private Action<GameServer.Response> m_pfunOnUpdated = null;

    /// <summary>
    /// Indexed by each map's Rank, and unfilled slots stay null.
    /// </summary>
    private MapData[] m_szMaps;
    private Dictionary<string, StageData> m_dictStages;
    private Dictionary<string, MapData> m_dictMaps;

    public bool IsLoaded { get { return m_bLoaded; } }

    public int StageCount { get; set; }

    public MapData[] MapArray { get { return m_szMaps; } }

    public MapDataBaseHard()
    {
        m_dictStages = new Dictionary<string, StageData>();
        m_dictMaps = new Dictionary<string, MapData>();

        // A cached value that is not an array leaves the catalogue unloaded until Refresh
        // succeeds.
        if (DataBaseStorage.HasKey(m_cstrMapStageKey))
        {
            m_pobjMapStages = JsonMapper.ToObject(DataBaseStorage.GetString(m_cstrMapStageKey));
            if (m_pobjMapStages.IsArray)
            {
                Process();
                m_bLoaded = true;
            }
        }
    }

    /// <summary>
    /// Returns the stored object, unlike MapDataBase.GetMapData, which builds a new normal MapData
    /// from this object's JSON.
    /// </summary>
    public MapData GetMapData(String mapID)
    {
        MapData m;
        if (m_dictMaps.TryGetValue(mapID, out m))
        {
            return m;
        }

        return null;
    }

    public MapDataBase.StageData GetStageData(String stageID)
    {
        StageData s;
        if (m_dictStages.TryGetValue(stageID, out s))
        {
            // Each call wraps the stored raw node in a new MapDataBase.StageData, so callers get
            // the normal catalogue's type rather than this class's.
            return new MapDataBase.StageData(s.m_pobjData);
        }

        return null;
    }

    public void Refresh(Action<GameServer.Response> callback)
    {
        // Every callback added before the reply is invoked once by that reply.
        m_pfunOnUpdated += callback;
        m_bLoaded = false;
        m_pobjMapStages = null;
        StageCount = 0;

        WWWForm form = new WWWForm();
        form.AddField("stageNum", GameClient.Instance.m_n32MapStageNum);
        // Only one request is made; the client's map limit is sent as stageNum and also caps the
        // array in Process.
        GameServer.Instance.Request("mapstagehard.php?do=GetMapStageALL", form, OnGetStage);

    }

    void OnGetStage(GameServer.Response ret)
    {
        // On failure the old data is kept, but IsLoaded stays false.
        if (ret.Success){
            m_pobjMapStages = ret.Data;
            DataBaseStorage.SetString(m_cstrMapStageKey, m_pobjMapStages.ToJson());
            Process();
            m_bLoaded = true;
        }

        if (m_pfunOnUpdated != null)
        {
            // Detached before the call so that a callback can register again through Refresh; it
            // runs on success and on failure alike.
            Action<GameServer.Response> pfunOnUpdated = m_pfunOnUpdated;
            m_pfunOnUpdated = null;
            pfunOnUpdated(ret);
        }
    }

    public void Process()
    {
        // Size is the minimum of entries and the map limit: 6 entries with a limit of 4 give 4
        // slots, and entries 4 and 5 are skipped.
        m_szMaps = new MapData[Mathf.Min(m_pobjMapStages.Count,GameClient.Instance.m_n32MapStageNum)];
        m_dictMaps.Clear();
        m_dictStages.Clear();
        StageCount = 0;

        for (int i = 0; i < m_pobjMapStages.Count; i++)
        {
            if (i < GameClient.Instance.m_n32MapStageNum){
                var ms = m_pobjMapStages[i];
                // The first entry without details ends processing and shrinks the array to i
                // slots; for example, details missing at index 2 keep slots 0 and 1.
                if (ms["MapStageDetails"] == null)
                {
                    MapData[] tempMap = new MapData[i];
                    for (int j = 0; j < i; j++)
                    {
                        tempMap[j] = m_szMaps[j];
                    }
                    m_szMaps = tempMap;
                    break;
                }

                MapData m = new MapData(ms);
                var rank = int.Parse(ms["Rank"].ToString());
                // An out-of-range rank is logged, and that map is left out of the array and the
                // dictionaries.
                if (rank >= m_szMaps.Length)
                {
                    DebugLog.LogError("MapUI rank out of range");
                    continue;
                }
                this.m_szMaps[rank] = m;
                // Add throws on a repeated ID, so map and stage IDs must be unique.
                m_dictMaps.Add(ms["MapStageId"].ToString(), m);
                for (int j = 0; j < m.StageCount; j++)
                {
                    if (m.Get(j) == null)
                    {
                        Debug.Log(" =================== 找不到ID" + j);
                        continue;
                    }
                    m_dictStages.Add(m.Get(j).ID, m.Get(j));
                    // Maze stages can be looked up like the others but are not counted.
                    if (!m.Get(j).isMaze)
                    {
                        StageCount++;
                    }
                }
            }
        }
        DebugLog.Log("Map count: " + this.MapArray.Length + " stage count: " + m_dictStages.Count);
    }

    /// <summary>
    /// Typed view of a hard map entry: stages are built once, and scalar fields are parsed on each
    /// read.
    /// </summary>
    public class MapData
    {
        private int m_n32StarMax;
        private StageData[] m_szStages;
        /// <summary>
        /// Public so that MapDataBase can build a normal MapData from the same node.
        /// </summary>
        public JsonData m_pobjData;
        /// <summary>
        /// -1 means none; otherwise it holds the Rank of the last boss stage read, and the maze
        /// field below works the same way.
        /// </summary>
        private int m_n32BossStage = -1;

        private int m_n32MazeStage = -1;

        public MapData(JsonData data)
        {
            m_pobjData = data;
              m_szStages = new StageData[m_pobjData["MapStageDetails"].Count];
            JsonData jd = m_pobjData["MapStageDetails"];
            for (int i = 0; i < jd.Count; i++)
            {
                 StageData sd = new StageData(jd[i]);
                // Stages are placed by Rank, so ranks must cover 0 to count-1 exactly.
                m_szStages[sd.Rank] = sd;
                if (sd.isBoss)
                {
                    m_n32BossStage = sd.Rank;
                }

                if (sd.isMaze)
                {
                    m_n32MazeStage = sd.Rank;
                }

                // Sum of the level counts; for example, 2, 4 and 0 levels give 6.
                m_n32StarMax += sd.LevelCount;
            }
        }

        public StageData Get(int index)
        {
            // Returns null for indices at or past the end.
            if(m_szStages != null && index < m_szStages.Length)
                return m_szStages[index];

            return null;
          
        }

        public StageData LastStage
        {
            get
            {
                if(m_szStages != null && m_szStages.Length>0)
                    return m_szStages[m_szStages.Length - 1];
                return null;
            }
        }

        public String ID { get { return m_pobjData["MapStageId"].ToString(); } }
        public String Name { get { return m_pobjData["Name"].ToString(); } }
        public int Rank { get { return int.Parse(m_pobjData["Rank"].ToString()); } }
        public int Reward { get { return int.Parse(m_pobjData["EverydayReward"].ToString()); } }
        /// <summary>
        /// Here the easy reward has its own field, while Reward and RewardHard share
        /// EverydayReward.
        /// </summary>
        public int RewardEasy { get { return int.Parse(m_pobjData["EasyEverydayReward"].ToString()); } }
        public int RewardHard { get { return int.Parse(m_pobjData["EverydayReward"].ToString()); } }
        public int MazeFloor { get { return int.Parse(m_pobjData["MazeCount"].ToString()); } }
        public int NeedStar { get { return int.Parse(m_pobjData["NeedStar"].ToString()); } }
        public String Prev { get { return m_pobjData["Prev"].ToString(); } }
        public String Next { get { return m_pobjData["Next"].ToString(); } }
        public int StageCount { get { return m_szStages.Length; } }
        public String HideChip { get { return m_pobjData["HideChip"].ToString(); } }
        public StageData BossStage
        {
            get
            {
                if (m_n32BossStage < 0 || m_n32BossStage >= m_szStages.Length) return null;
                return m_szStages[m_n32BossStage];
            }
        }

        public StageData MazeStage
        {
            get
            {
                if (m_n32MazeStage < 0 || m_n32MazeStage >= m_szStages.Length) return null;
                return m_szStages[m_n32MazeStage];
            }
        }

        public int StarMax { get { return m_n32StarMax; } }


        //难探索关开放状态
        public int OpenStatus { get { return int.Parse(m_pobjData["OpenStatus"].ToString()); } }
    }

    public class StageData
    {
        private Level[] m_szLevels;
        /// <summary>
        /// Public so that GetStageData can wrap it again as a MapDataBase.StageData.
        /// </summary>
        public JsonData m_pobjData;
        public StageData(JsonData data)
        {
            m_pobjData = data;
            // Without Levels the level array stays null and LevelCount is 0.
            if (data["Levels"] == null) return;

            m_szLevels = new Level[data["Levels"].Count];
            for(int i=0; i<m_szLevels.Length; i++)
            {
                JsonData jd = data["Levels"][i];
                // Level numbers are 1-based, so Level 1 lands at index 0.
                int lv = int.Parse(jd["Level"].ToString()) - 1;
                m_szLevels[lv] = new Level(jd);
            }
        }

        public Level GetLevel(int n32Index)
        {
            if (m_szLevels != null && n32Index < m_szLevels.Length)
                return m_szLevels[n32Index];
            return null;
        }

        public String ID { get { return m_pobjData["MapStageDetailId"].ToString(); } }
        public String Name { get { return m_pobjData["Name"].ToString(); } }
        public String MapID { get { return m_pobjData["MapStageId"].ToString(); } }
        public int Rank { get { return int.Parse(m_pobjData["Rank"].ToString()); } }
        public int Type { get { return int.Parse(m_pobjData["Type"].ToString()); } }
        /// <summary>
        /// Type codes are 0 branch, 1 trunk, 2 boss (which also counts as trunk), 3 maze and 4
        /// cooperative maze.
        /// </summary>
        public bool isMaze{ get { return Type == 3; } }
        public bool isCoopMaze { get { return Type == 4; } }
        public bool isTrunk { get { return Type == 1 || isBoss; } }
        public bool isBoss { get { return Type == 2; } }
        public bool isBranch { get { return Type == 0; } }
        public String Icon { get { return m_pobjData["Icon"].ToString(); } }
        public String Fighter { get { return m_pobjData["FightName"].ToString(); } }
        public String FighterFace { get { return m_pobjData["FightImg"].ToString(); } }
        public int X { get { return int.Parse(m_pobjData["X"].ToString()); } }
        public int Y { get { return int.Parse(m_pobjData["Y"].ToString()); } }
        public String Prev { get { return m_pobjData["Prev"].ToString(); } }
        public String Next { get { return m_pobjData["Next"].ToString(); } }
        public String NextBranch { get { return m_pobjData["NextBranch"].ToString(); } }
        public int LevelCount { get { return m_szLevels == null ? 0 : m_szLevels.Length; } }

        /// <summary>
        /// 一般关卡为true
        /// 探索关为false
        /// </summary>
        public bool hasLevel { get { return LevelCount != 0; } }
        public JsonData DialoguePrev { get { return m_pobjData["Dialogue"]; } }
        public JsonData DialoguePost { get { return m_pobjData["DialogueAfter"]; } }
    }

    /// <summary>
    /// Thin view of one hard level, where each property parses its field on read.
    /// </summary>
    public class Level
    {
        private JsonData m_pobjData;

        public Level(JsonData data)
        {
            m_pobjData = data;
        }

        public String StageID { get { return m_pobjData["MapStageDetailId"].ToString(); } }
        public int ID { get { return int.Parse(m_pobjData["Level"].ToString()); } }
        public int HeroLevel { get { return int.Parse(m_pobjData["HeroLevel"].ToString()); } }

        public String CardList { get { 
                return m_pobjData["CardList"].ToString();
        } }

        public String RuneList { get { return m_pobjData["RuneList"].ToString(); } }
        /// <summary>
        /// 不同难度的成就ID
        /// </summary>
        public String AchievementID { get { return  m_pobjData["AchievementId"].ToString(); } }

        public String AchievementText{ get { return m_pobjData["AchievementText"].ToString(); } }
        public int Energy { get { return int.Parse(m_pobjData["EnergyExpend"].ToString()); } }
        public int EnergyExplore { get { return int.Parse(m_pobjData["EnergyExplore"].ToString());} }

        public String BonusWin { get { return m_pobjData["BonusWin"].ToString(); } }
        public String BonusLose { get { return m_pobjData["BonusLose"].ToString(); } }
        public String AddedBonus { get { return m_pobjData["AddedBonus"].ToString(); } }
        public String FirstBonusWin { get { return m_pobjData["FirstBonusWin"].ToString(); } }
        /// <summary>
        /// True when FirstBonusWin is non-empty.
        /// </summary>
        public bool FirstBlood { get { return !String.IsNullOrEmpty(FirstBonusWin); } }
        public String BonusExplore { get { return m_pobjData["BonusExplore"].ToString(); } }
        /// <summary>
        /// Read from the data, unlike the normal catalogue's constant "0".
        /// </summary>
        public String BonusChip { get { return m_pobjData["BonusChip"].ToString(); } }
        public String Hint { get { return m_pobjData["Hint"].ToString(); } }
    }
}
