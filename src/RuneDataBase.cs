/*
 * Keeps the rune catalogue in memory as raw JSON, a lookup by rune id, and a star-sorted filter
 * over rune property and star. The constructor loads a cached copy from DataBaseStorage. Refresh
 * asks the server for the full list, and the reply handler rebuilds the lookup, caches the list
 * again and calls each queued callback. Lookups read whatever was built last, so until a reply
 * arrives they serve the cached list or nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

// 符文数据库
public class RuneDataBase : Singleton<RuneDataBase>
{
    /// <summary>
    /// Set true only when a non-empty array was read from the cache, or when a server reply
    /// succeeded; cleared while a refresh is pending.
    /// </summary>
    private bool m_bLoaded = false;

    public bool IsLoaded
    {
        get { return m_bLoaded; }
    }

    /// <summary>
    /// Raw array of rune objects as loaded or received; null before any load and while a refresh is
    /// pending.
    /// </summary>
    private JsonData m_szRuneDatas = null;
    private const string m_cstrRuneDatasKey = "AllRunes";

    private RuneData[] m_RuneInfos = null;
    /// <summary>
    /// Keyed by each rune's RuneId; a repeated id makes Add in InitRuneDatas throw.
    /// </summary>
    private Dictionary<string, RuneData> m_dictRuneInfos = new Dictionary<string, RuneData>();

    /// <summary>
    /// Callbacks pile up across Refresh calls until the next reply runs them together.
    /// </summary>
    private System.Action<GameServer.Response> m_pfunOnUpdated;

    // Load From Local DataBase (DataBaseStorage)
    public RuneDataBase()
    {
        // Cached data only counts as loaded if it parses to a non-empty array; otherwise the
        // lookups stay empty.
        if (DataBaseStorage.HasKey(m_cstrRuneDatasKey))
        {
            string strData = DataBaseStorage.GetString(m_cstrRuneDatasKey);
            m_szRuneDatas = JsonMapper.ToObject(strData);

            if (m_szRuneDatas.IsArray && m_szRuneDatas.Count > 0)
            {
                m_bLoaded = true;
                InitRuneDatas();
            }
        }
    }

    public JsonData GetAllRunes()
    {
        return m_szRuneDatas;
    }

    public RuneData GetRuneForID(string runeID)
    {
        if (runeID == null)
        {
            return null;
        }
        if (m_dictRuneInfos.ContainsKey(runeID))
        {
            return m_dictRuneInfos[runeID];
        }
        return null;
    }

    /// <summary>
    /// Linear scan over the lookup, returning the first rune whose name matches exactly; with
    /// duplicate names, which one wins depends on dictionary order.
    /// </summary>
    public RuneData GetRuneForName(string runeName)
    {
        foreach(RuneData data in m_dictRuneInfos.Values)
        {
            if (data.RuneName.Equals(runeName))
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Searches the raw JSON rather than the lookup, comparing the stored RuneId string to the
    /// number's decimal text: 7 matches "7" but not "07".
    /// </summary>
    public JsonData GetRuneDataForID(int runeID)
    {
        if (m_bLoaded == false)
            return null;

        for (int i = 0; i < m_szRuneDatas.Count; ++i)
        {
            if (string.Equals((string)m_szRuneDatas[i]["RuneId"], runeID.ToString()))
                return m_szRuneDatas[i];
        }
        DebugLog.Log("not find rune, id: " + runeID.ToString());
        return null;
    }

    /// <summary>
    /// Each call sends its own request, and the first reply runs every callback queued so far.
    /// </summary>
    public void Refresh(System.Action<GameServer.Response> callback)
    {
        m_pfunOnUpdated += callback;
        NetSGetAllRunes();
    }

    // 获取所有符文信息
    void NetSGetAllRunes()
    {
        // From here until a successful reply, GetAllRunes returns null and GetRuneDataForID
        // returns null. The lookup still holds the previous runes, because only InitRuneDatas
        // clears it.
        m_bLoaded = false;
        m_szRuneDatas = null;
        GameServer.Instance.Request("rune.php?do=GetAllRune", null, NetRGetAllRunes);
    }

    void NetRGetAllRunes(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_bLoaded = true;
            m_szRuneDatas = ret.Data[@"Runes"];

            // Rebuilt before the array check below, so an empty reply clears the lookup but is not
            // written to the cache.
            InitRuneDatas();

            DebugLog.Log("Runes: " + m_szRuneDatas.Count.ToString());

            if (m_szRuneDatas.IsArray && m_szRuneDatas.Count > 0)
            {
                DataBaseStorage.SetString(m_cstrRuneDatasKey, m_szRuneDatas.ToJson());
            }
        }
        // The response is passed on whether or not it succeeded; the callbacks are dropped before they
        // run, so each fires only once and one registered meanwhile is kept.
        if (m_pfunOnUpdated!=null)
        {
            System.Action<GameServer.Response> pfunOnUpdated = m_pfunOnUpdated;
            m_pfunOnUpdated = null;
            pfunOnUpdated(ret);
        }
    }

    /// <summary>
    /// Rebuilds the array and the lookup together from the raw JSON, one RuneData per element, in
    /// the same order.
    /// </summary>
    void InitRuneDatas()
    {
        m_RuneInfos = new RuneData[m_szRuneDatas.Count];
        m_dictRuneInfos.Clear();
        for (int i = 0; i < m_RuneInfos.Length; ++i)
        {
            m_RuneInfos[i] = new RuneData(m_szRuneDatas[i]);
            m_dictRuneInfos.Add(m_RuneInfos[i].RuneId, m_RuneInfos[i]);
        }
    }

    /// <summary>
    /// A rune is kept when every bit it produces is present in the mask. For example, a rune with
    /// property "2" and star 3 needs both Property_2 and Star_3 in the mask. A rune whose property
    /// and star match no case produces None and passes any mask. Results come back ordered by the
    /// star comparer.
    /// </summary>
    public RuneData[] GetRunes(RuneMask mask)
    {
        SortList<RuneData> tempList = new SortList<RuneData>(new RuneData.ComparerByStar());

        foreach (var item in m_dictRuneInfos.Keys)
        {
            var rune = m_dictRuneInfos[item];

            var theMask = RuneMask.None;
            switch (rune.Property)
            {
                case "1":
                    theMask |= RuneMask.Property_1;
                    break;
                case "2":
                    theMask |= RuneMask.Property_2;
                    break;
                case "3":
                    theMask |= RuneMask.Property_3;
                    break;
                case "4":
                    theMask |= RuneMask.Property_4;
                    break;
            }

            switch (rune.Star)
            {
                case 1:
                    theMask |= RuneMask.Star_1;
                    break;
                case 2:
                    theMask |= RuneMask.Star_2;
                    break;
                case 3:
                    theMask |= RuneMask.Star_3;
                    break;
                case 4:
                    theMask |= RuneMask.Star_4;
                    break;
                case 5:
                    theMask |= RuneMask.Star_5;
                    break;
            }

            if ((mask & theMask) == theMask)
            {
                tempList.Add(rune);
            }
        }

        var ret = new RuneData[tempList.Count];
        tempList.CopyTo(ret, 0);

        return ret;
    }

    /// <summary>
    /// Maps race codes "1" to "4" to localized UI strings; any other value, including null, gives
    /// an empty string.
    /// </summary>
    public static string GetRuneRaceStringId(string race)
    {
        switch (race)
        {
            case "1":
                return LanguageSystem.Instance.IDTable.GetUIString("地");
            case "2":
                return LanguageSystem.Instance.IDTable.GetUIString("水");
            case "3":
                return LanguageSystem.Instance.IDTable.GetUIString("风");
            case "4":
                return LanguageSystem.Instance.IDTable.GetUIString("火");
            default:
                return "";

        }
    }
}
