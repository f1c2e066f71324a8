/*
 * Reads fields of a cross-server battle payload held as LitJson data, all under "actTeamInfo".
 * Getters that test a key with Contains return null when it is absent; the rest index directly and
 * assume the key is present. The player's own team is picked from teamInfo by UserData's faction
 * value. The server-qualified uid and name are built from that team.
 */
using System;
using System.Linq;
using LitJson;

public class CrossServerInfo
{
    public CrossServerInfo(JsonData data)
    {
        m_pobjData = data;
    }
    public JsonData m_pobjData;

    public string GetBattleType()
    {
        // Only the last key is tested, so actTeamInfo and actInfo must exist.
        if (m_pobjData["actTeamInfo"]["actInfo"].Contains("Type"))
        {
            return m_pobjData["actTeamInfo"]["actInfo"]["Type"].ToString();
        }
        return null;
    }

    public string GetBattleId()
    {
        if (m_pobjData["actTeamInfo"]["actStatus"].Contains("teamInfo"))
        {
            return m_pobjData["actTeamInfo"]["actStatus"]["teamInfo"]["BattleId"].ToString();
        }
        return null;
    }

    public bool isGold()
    {

        // Any BetType other than "1" counts as gold; "1" returns false.
        return m_pobjData["actTeamInfo"]["actInfo"]["BetType"].ToString() == "1" ? false : true;
    }

    public string GetBetType()
    {

        return m_pobjData["actTeamInfo"]["actInfo"]["BetType"].ToString();
    }

    public JsonData GetTeamInfo()
    {
        if (m_pobjData["actTeamInfo"]["actStatus"].Contains("teamInfo"))
        {
            return m_pobjData["actTeamInfo"]["actStatus"]["teamInfo"];
        }
        return null;
    }

    public string GetBattleServer()
    {
        if (m_pobjData["actTeamInfo"]["actStatus"].Contains("teamInfo"))
        {
            // Only Domain is returned here; GetBattleServerPort reads Port from the same
            // BattleServer object.
            return m_pobjData["actTeamInfo"]["actStatus"]["teamInfo"]["BattleServer"]["Domain"].ToString();
        }
        return null;
    }

    private string myServerName
    {
        get
        {
            // Needs GetMyTeam to return a team, so the faction must be "1" or "2" and teamInfo
            // must be present.
            return GetMyTeam()["ServerName"].ToString();

        }
    }

    public string myCrossUID
    {
        get
        {
            // Joins server name and uid with '|', so server "S1" and uid "1001" give "S1|1001".
            return myServerName + "|" + UserData.Instance.Info.UID;
        }
    }

    public string myCrossName {
        get
        {
            return myServerName + "|" + UserData.Instance.Info.NickName;
        }
    }

    public string GetBattleServerPort()
    {
        if (m_pobjData["actTeamInfo"]["actStatus"].Contains("teamInfo"))
        {
            return m_pobjData["actTeamInfo"]["actStatus"]["teamInfo"]["BattleServer"]["Port"].ToString();
        }
        return null;
    }
    public string Gettime()
    {
        if (m_pobjData["actTeamInfo"].Contains("time"))
        {
            return m_pobjData["actTeamInfo"]["time"].ToString();
        }
        return null;
    }

    public string GetSign()
    {
        if (m_pobjData["actTeamInfo"].Contains("sign"))
        {
            return m_pobjData["actTeamInfo"]["sign"].ToString();
        }
        return null;
    }

    public JsonData GetMyTeam()
    {
        // Faction "1" selects RedTeam and "2" selects BlueTeam. Null, empty or any other value
        // returns null.
        if (!String.IsNullOrEmpty(UserData.Instance.MyCrossServerFaction))
        {
            if (UserData.Instance.MyCrossServerFaction == "1")
            {
                return m_pobjData["actTeamInfo"]["actStatus"]["teamInfo"]["RedTeam"];
            }
            else if (UserData.Instance.MyCrossServerFaction == "2")
            {
                return m_pobjData["actTeamInfo"]["actStatus"]["teamInfo"]["BlueTeam"];
            }
        }
        return null;
    }

    public string GetActRound()
    {
        return m_pobjData["actTeamInfo"]["actInfo"]["Round"].ToString();
    }

    public string OpenLevel()
    {
        return m_pobjData["actTeamInfo"]["actInfo"]["OpenLevel"].ToString();
    }


}
