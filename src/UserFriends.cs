/*
 * Wraps the friend-list JSON whose "Friends" array holds one object per friend. The constructor
 * wraps each element in a Friend and keeps them both in array order and in a dictionary by UID for
 * GetFriend. The index-based methods read the same array directly by position, so i must lie in 0
 * to FriendCnt - 1, and setEnergySurplus and setEnergySend write to the node that the Friend at
 * that index wraps.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class UserFriends
{
    public JsonData m_pobjData;

    Friend[] m_szFriends = null;

    /// <summary>
    /// Lookup table by UID, filled in the constructor alongside m_szFriends.
    /// </summary>
    Dictionary<string, Friend> m_dictFriends = null;

    public UserFriends(JsonData data)
    {
        m_pobjData = data;

        m_szFriends = new Friend[FriendCnt];
        m_dictFriends = new Dictionary<string, Friend>();

        for (int i = 0; i < FriendCnt; i++)
        {
            m_szFriends[i] = new Friend(m_pobjData["Friends"][i]);
            // A repeated UID in the array makes Add throw ArgumentException.
            m_dictFriends.Add(m_szFriends[i].UID, m_szFriends[i]);
        }
    }

    public Friend GetFriend(string uid)
    {
        Friend friend = null;

        // TryGetValue returns false for an unknown uid, giving null; a null uid throws
        // ArgumentNullException.
        if (m_dictFriends.TryGetValue(uid, out friend))
        {
            return friend;
        }

        return null;
    }

    public Friend[] Friends
    {
        get { return m_szFriends; }
    }

    public int FriendCnt
    {
        // Read from the JSON on each call, so it follows the array rather than the size of
        // m_szFriends.
        get { return m_pobjData["Friends"].Count; }
    }

    public string Uid(int i)
    {
        return m_pobjData["Friends"][i]["Uid"].ToString();
    }

    public string Level(int i)
    {
        return m_pobjData["Friends"][i]["Level"].ToString();
    }

    public string Name(int i)
    {
        return m_pobjData["Friends"][i]["NickName"].ToString();
    }

    public int Rank(int i)
    {
        return int.Parse(m_pobjData["Friends"][i]["Rank"].ToString());
    }

    public int Win(int i)
    {
        return int.Parse(m_pobjData["Friends"][i]["Win"].ToString());
    }

    public int Lose(int i)
    {
        return int.Parse(m_pobjData["Friends"][i]["Lose"].ToString());
    }

    public int WinRate(int i)
    {
        // Same truncating integer percentage as Friend.WinRate, e.g. 1 win and 3 losses give 100 /
        // 4 = 25.
        if ((Win(i) == 0) && (Lose(i) == 0))
            return 0;
        else
            return (Win(i) * 100 / (Win(i) + Lose(i)));
    }

    public bool EnergySurplus(int i)
    {
        // Any nonzero value counts as true.
        if (int.Parse(m_pobjData["Friends"][i]["FEnergySurplus"].ToString()) != 0)
        {
            return true;
        }
        return false;
    }

    public bool EnergySend(int i)
    {
        if (int.Parse(m_pobjData["Friends"][i]["FEnergySend"].ToString()) != 0)
        {
            return true;
        }
        return false;
    }

    public void setEnergySurplus(bool flag, int i)
    {
        if (flag)
        {
            m_pobjData["Friends"][i]["FEnergySurplus"] = 1;
        }
        else
        {
            m_pobjData["Friends"][i]["FEnergySurplus"] = 0;
        }
    }

    public void setEnergySend(bool flag, int i)
    {
        if (flag)
        {
            m_pobjData["Friends"][i]["FEnergySend"] = 1;
        }
        else
        {
            m_pobjData["Friends"][i]["FEnergySend"] = 0;
        }
    }

    public string Sex(int i)
    {
        return m_pobjData["Friends"][i]["Sex"].ToString();
    }

    public string Avatar(int i)
    {
        return m_pobjData["Friends"][i]["Avatar"].ToString();
    }

    public string LastLogin(int i)
    {
        return m_pobjData["Friends"][i]["LastLogin"].ToString();
    }

    public string LegionName(int i)
    {
        return m_pobjData["Friends"][i]["LegionName"].ToString();
    }

    public string Coins(int i)
    {
        return m_pobjData["Friends"][i]["Coins"].ToString();
    }

    public string FriendCondition(int i)
    {
        // Joins the raw strings without parsing, e.g. "12/50".
        return m_pobjData["Friends"][i]["FriendNum"].ToString() + "/" + m_pobjData["Friends"][i]["FriendNumMax"].ToString();
    }
}
