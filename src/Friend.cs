/*
 * Wraps one friend's JSON object and exposes its fields as typed properties, reading the wrapped
 * node again on every access instead of caching values. Numeric fields are parsed with int.Parse
 * at read time, so a non-numeric value throws FormatException only when that property is read. The
 * two energy flags are the only writable members, and their setters write back into the same
 * JsonData node.
 */
using LitJson;
using UnityEngine;

public class Friend
{
	/// <summary>
	/// The friend's JSON object; every property reads from this node and the energy setters write
	/// to it.
	/// </summary>
	JsonData m_pobjData;

    public Friend(JsonData data)
	{
		m_pobjData = data;
	}

	public string UID
	{
		get{return m_pobjData["Uid"].ToString();}
	}

	public string Name
	{
		get{ return m_pobjData["NickName"].ToString();}
	}

    public int Level
    {
        get { return int.Parse(m_pobjData["Level"].ToString()); }
    }

    public int Rank
    {
        get { return int.Parse(m_pobjData["Rank"].ToString()); }
    }

    public string Sex
    {
        get { return m_pobjData["Sex"].ToString(); }
    }

    public string Avatar
    {
        get
        {
            return m_pobjData["Avatar"].ToString();
        }
    }

    public string LastLogin
    {
        get
        {
            return m_pobjData["LastLogin"].ToString();
        }
    }

    public string LegionName
    {
        get
        {
            return m_pobjData["LegionName"].ToString();
        }
    }

    public string Coins
    {
        get
        {
            return m_pobjData["Coins"].ToString();
        }
    }

    public int FriendNum
    {
        get
        {
            return int.Parse(m_pobjData["FriendNum"].ToString());
        }
    }

    public int FriendNumMax
    {
        get
        {
            return int.Parse(m_pobjData["FriendNumMax"].ToString());
        }
    }

    public string FriendCondition
    {
        get
        {
            // Built from the parsed counts, e.g. FriendNum 12 and FriendNumMax 50 give "12/50".
            return FriendNum.ToString() + "/" + FriendNumMax.ToString();
        }
    }

    public int Win
    {
        get
        {
            return int.Parse(m_pobjData["Win"].ToString());
        }
    }

    public int Lose
    {
        get
        {
            return int.Parse(m_pobjData["Lose"].ToString());
        }
    }

    public float WinRate
    {
        get
        {
            // With no games played this returns 0 instead of dividing by zero.
            if ((Win == 0) && (Lose == 0))
                return 0;
            else
                return (Win * 100 / (Win + Lose));
        }
    }

    public bool EnergySurplus
    {
        get
        {
            // Any nonzero number counts as true, not only 1.
            if (int.Parse(m_pobjData["FEnergySurplus"].ToString()) != 0)
            {
                return true;
            }
            return false;
        }
        set
        {
            // Writes 1 or 0 as numbers so the getter's int.Parse can read the value back.
            if (value)
            {
                m_pobjData["FEnergySurplus"] = 1;
            }
            else
            {
                m_pobjData["FEnergySurplus"] = 0;
            }
        }
    }

    public bool EnergySend
    {
        get
        {
            if (int.Parse(m_pobjData["FEnergySend"].ToString()) != 0)
            {
                return true;
            }
            return false;
        }
        set
        {
            if (value)
            {
                m_pobjData["FEnergySend"] = 1;
            }
            else
            {
                m_pobjData["FEnergySend"] = 0;
            }
        }
    }

}
