/*
 * Holds the normal-difficulty map catalogue of maps (MapData), their stages (StageData) and their
 * levels (Level), each a thin typed view over a LitJson node. The constructor rebuilds the
 * catalogue from the locally cached JSON. Refresh fetches it again from the server, caches the raw
 * reply and rebuilds it through Process, which fills the rank-indexed map array and the ID lookups
 * for maps and stages. Lookups read those dictionaries, except that nightmare maps are served from
 * MapDataBaseHard. Refresh also merges season and DLC stage data into SeasonData, outside this
 * catalogue.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
public class MapDataBase : Singleton<MapDataBase>
{
    /// <summary>
    /// False until Process has run on a cached or freshly received array; Refresh resets it, so
    /// readers should check IsLoaded before trusting MapArray or the lookups.
    /// </summary>
    private bool m_bLoaded = false;
    /// <summary>
    /// Raw JSON array of all map entries, either cached or last received; Process reads it, and it
    /// is null between Refresh and a successful reply.
    /// </summary>
    private JsonData m_pobjMapStages;

    /// <summary>
    /// Storage key under which the raw reply is cached, so a later construction can build the
    /// catalogue without a request.
    /// </summary>
    private const String m_cstrMapStageKey = "AllMapStage";

    /// <summary>
    /// Multicast delegate that collects every callback passed to Refresh until the next main stage
    /// reply arrives.
    /// </summary>
    private Action<GameServer.Response> m_pfunOnUpdated = null;

    /// <summary>
    /// Maps are indexed by their Rank field, not by their position in the JSON, and slots that no
    /// entry ranks into stay null.
    /// </summary>
    private MapData[] m_szMaps;
    private Dictionary<string, StageData> m_dictStages;
    private Dictionary<string, MapData> m_dictMaps;

    public bool IsLoaded { get { return m_bLoaded; } }

    /// <summary>
    /// Count of non-maze stages over all processed maps, recomputed by each Process call.
    /// </summary>
    public int StageCount { get; set; }

    public MapData[] MapArray { get { return m_szMaps; } }

    public MapDataBase()
    {
        m_dictStages = new Dictionary<string, StageData>();
        m_dictMaps = new Dictionary<string, MapData>();

        // Only a cached array is processed; any other cached value leaves the database unloaded
        // until Refresh succeeds.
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

    public MapData GetMapData(String mapID)
    {
        // "0" is treated as no map and returns null before any lookup.
        if (mapID == "0") return null;

        // Nightmare maps are built from the hard catalogue's raw JSON, so each call returns a new
        // MapData object rather than a stored one.
        if (UserData.UserMapStageManager.IsMapNightmare(mapID))
        {
            return new MapData(MapDataBaseHard.Instance.GetMapData(mapID).m_pobjData);
        }

        MapData m;
        if (m_dictMaps.TryGetValue(mapID, out m))
        {
            return m;
        }

        return null;
    }

    public StageData GetStageData(String stageID)
    {
        StageData s;
        if (m_dictStages.TryGetValue(stageID, out s))
        {
            return s;
        }

        return null;
    }

    /// <summary>
    /// Callbacks accumulate, so several Refresh calls made before the reply are all answered
    /// together by that one reply.
    /// </summary>
    public void Refresh(Action<GameServer.Response> callback)
    {
        m_pfunOnUpdated += callback;
        m_bLoaded = false;
        m_pobjMapStages = null;
        StageCount = 0;

        WWWForm form = new WWWForm();
        // The client's map limit is sent to the server, and Process uses the same value to cap the
        // map array.
        form.AddField("stageNum", GameClient.Instance.m_n32MapStageNum);
        // Only this reply feeds the catalogue and the callbacks; the two season requests below
        // only update SeasonData and do not touch IsLoaded.
        GameServer.Instance.Request("mapstage.php?do=GetMapStageALL", form, OnGetStage);
        GameServer.Instance.Request("seasonmapstage.php?do=GetMapStageALL", null, GetMapStageALLData);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=GetMapStageALL", null, GetMapStageALLData);
    }

    void OnGetStage(GameServer.Response ret)
    {
        // On failure the previous maps and dictionaries stay as they were, but IsLoaded remains
        // false from Refresh.
        if (ret.Success){
            m_pobjMapStages = ret.Data;
            // The raw reply is cached before processing so the constructor can rebuild from it
            // next time.
            DataBaseStorage.SetString(m_cstrMapStageKey, m_pobjMapStages.ToJson());
            Process();
            m_bLoaded = true;
        }

        if (m_pfunOnUpdated != null)
        {
            // The delegate is detached before it is invoked, so a callback that calls Refresh
            // again registers for the next reply instead of being cleared along with this one.
            // Callbacks run whether or not the request succeeded.
            Action<GameServer.Response> pfunOnUpdated = m_pfunOnUpdated;
            m_pfunOnUpdated = null;
            pfunOnUpdated(ret);
        }
    }

    private void GetMapStageALLData(GameServer.Response res)
    {
        if (res.Success)
        {
            for (int i = 0; i < res.Data.Count; i++)
            {
                var id = res.Data[i]["MapStageId"].ToString();
                // Entries are keyed by MapStageId, and a later reply with the same ID replaces the
                // earlier node, so the season and DLC replies merge in whichever order they
                // arrive.
                if (SeasonData.Instance.DLC_MapStageData.ContainsKey(id))
                {
                    SeasonData.Instance.DLC_MapStageData[id] = res.Data[i];
                }
                else
                {
                    SeasonData.Instance.DLC_MapStageData.Add(id, res.Data[i]);
                }
            }
        }
    }

    /// <summary>
    /// Needs m_pobjMapStages to be set to an array, since it reads its Count and indexes it.
    /// </summary>
    public void Process()
    {
        // Capacity is the smaller of the number of entries received and the client's map limit;
        // for example, 8 entries with a limit of 5 give 5 slots, and the check below skips entries
        // 5 to 7.
        m_szMaps = new MapData[Mathf.Min(m_pobjMapStages.Count,GameClient.Instance.m_n32MapStageNum)];
        m_dictMaps.Clear();
        m_dictStages.Clear();
        StageCount = 0;
        MapData m;

        for (int i = 0; i < m_pobjMapStages.Count; i++)
        {
            if (i < GameClient.Instance.m_n32MapStageNum){
                var ms = m_pobjMapStages[i];
                // An entry without stage details ends the list: the array is cut to i slots and
                // processing stops. With 5 slots and details missing at index 3, slots 0 to 2 are
                // kept. Because slots are filled by rank, this keeps ranks 0 to i-1, which are not
                // necessarily the maps read so far.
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

                m = new MapData(ms);
                var rank = int.Parse(ms["Rank"].ToString());
                // A rank at or past the array length is logged, and that map is left out of both
                // the array and the dictionaries.
                if (rank >= m_szMaps.Length)
                {
                    DebugLog.LogError("MapUI rank out of range");
                    continue;
                }
                this.m_szMaps[rank] = m;
                // Dictionary.Add throws on a repeated key, so map IDs, and the stage IDs added
                // below, must be unique across the whole list.
                m_dictMaps.Add(ms["MapStageId"].ToString(), m);
                for (int j = 0; j < m.StageCount; j++)
                {
                    // A null stage means no detail entry had this rank.
                    if (m.Get(j) == null)
                    {
                        Debug.Log(" =================== 找不到ID" + j);
                        continue;
                    }
                    m_dictStages.Add(m.Get(j).ID, m.Get(j));
                    // Maze stages stay available for lookup but are excluded from StageCount.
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
    /// Typed view of one map entry. The constructor builds its stage array once, while the scalar
    /// properties parse the JSON on every read.
    /// </summary>
    public class MapData
    {
        /// <summary>
        /// Total of LevelCount over all stages, summed in the constructor.
        /// </summary>
        private int m_n32StarMax;

        private StageData[] m_szStages;
        private JsonData m_pobjData;
        /// <summary>
        /// -1 means no boss stage; otherwise it holds the Rank of the last boss-type stage read.
        /// The maze field below works the same way.
        /// </summary>
        private int m_n32BossStage = -1;

        private int m_n32MazeStage = -1;

        public MapData(JsonData data)
        {
            m_pobjData = data;
            // Each stage is stored at its own Rank, so ranks must run from 0 to count-1. For
            // example, three detail entries need ranks 0, 1 and 2; a rank of 3 would fall outside
            // the array.
            m_szStages = new StageData[m_pobjData["MapStageDetails"].Count];
            JsonData jd = m_pobjData["MapStageDetails"];
            for (int i = 0; i < jd.Count; i++)
            {
                StageData sd = new StageData(jd[i]);
                m_szStages[sd.Rank] = sd;
                if (sd.isBoss)
                {
                    m_n32BossStage = sd.Rank;
                }

                if (sd.isMaze)
                {
                    m_n32MazeStage = sd.Rank;
                }

                // For example, stages with 3, 3 and 0 levels give a StarMax of 6.
                m_n32StarMax += sd.LevelCount;
            }
        }

        public StageData Get(int index)
        {
            // Indices at or past the end return null instead of throwing.
            if(m_szStages != null && index < m_szStages.Length)
                return m_szStages[index];

            return null;
        }

        public StageData LastStage
        {
            get
            {
                if(m_szStages != null && m_szStages.Length > 0)
                    return m_szStages[m_szStages.Length - 1];
                return null;
            }
        }

        public String ID { get { return m_pobjData["MapStageId"].ToString(); } }
        public String Name { get { return m_pobjData["Name"].ToString(); } }
        public int Rank { get { return int.Parse(m_pobjData["Rank"].ToString()); } }
        public int Reward { get { return int.Parse(m_pobjData["EverydayReward"].ToString()); } }
        /// <summary>
        /// In this catalogue Reward, RewardEasy and RewardHard all read EverydayReward.
        /// </summary>
        public int RewardEasy { get { return int.Parse(m_pobjData["EverydayReward"].ToString()); } }
        public int RewardHard { get { return int.Parse(m_pobjData["EverydayReward"].ToString()); } }
        public int MazeFloor { get { return int.Parse(m_pobjData["MazeCount"].ToString()); } }
        public int NeedStar { get { return int.Parse(m_pobjData["NeedStar"].ToString()); } }
        public String Prev { get { return m_pobjData["Prev"].ToString(); } }
        public String Next { get { return m_pobjData["Next"].ToString(); } }
        /// <summary>
        /// Array length, which is the number of detail entries and includes maze stages and null
        /// slots.
        /// </summary>
        public int StageCount { get { return m_szStages.Length; } }
        public String HideChip { get { return m_pobjData["HideChip"].ToString(); } }
        public StageData BossStage
        {
            get
            {
                // Guards against the -1 "none" value set in the constructor.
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
    }

    /// <summary>
    /// Typed view of one stage entry; only the level array is built up front.
    /// </summary>
    public class StageData
    {
        private Level[] m_szLevels;
        private JsonData m_pobjData;
        public StageData(JsonData data)
        {
            m_pobjData = data;
            // A stage without Levels keeps a null level array, so LevelCount is 0 and hasLevel is
            // false.
            if (data["Levels"] == null) return;

            m_szLevels = new Level[data["Levels"].Count];
            for(int i=0; i<m_szLevels.Length; i++)
            {
                JsonData jd = data["Levels"][i];
                // The 1-based Level field picks the slot, so Level 1 goes to index 0, and levels
                // must be numbered 1 to count without gaps.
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
        /// Type codes as tested here are 0 branch, 1 trunk, 2 boss, 3 maze and 4 cooperative maze;
        /// a boss also counts as trunk.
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
        /// <summary>
        /// 0 when the stage had no Levels array.
        /// </summary>
        public int LevelCount { get { return m_szLevels == null ? 0 : m_szLevels.Length; } }

        /// <summary>
        /// 一般关卡为true
        /// 探索关为false
        /// </summary>
        public bool hasLevel { get { return LevelCount != 0; } }
        /// <summary>
        /// Returned as raw JSON nodes, not parsed here.
        /// </summary>
        public JsonData DialoguePrev { get { return m_pobjData["Dialogue"]; } }
        public JsonData DialoguePost { get { return m_pobjData["DialogueAfter"]; } }
    }

    /// <summary>
    /// Typed view of one level entry, where every property parses its field on each read.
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

        public String CardList { get { return m_pobjData["CardList"].ToString();  } }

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
        /// True whenever the first-win bonus string is present and non-empty.
        /// </summary>
        public bool FirstBlood { get { return !String.IsNullOrEmpty(FirstBonusWin); } }
        public String BonusExplore { get { return m_pobjData["BonusExplore"].ToString(); } }
        /// <summary>
        /// Always "0" in this catalogue, whereas the hard catalogue reads a BonusChip field.
        /// </summary>
        public String BonusChip { get { return "0"; } }
        public String Hint { get { return m_pobjData["Hint"].ToString(); } }
    }
}
