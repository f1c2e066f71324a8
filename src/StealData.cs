/*
 * Thief exposes one thief entry of a server payload as typed properties, parsing numbers with
 * int.Parse on each read. ThievesInfo takes the payload and builds a Thief for each element of its
 * "Thieves" array. It indexes them by position and by UserThievesId for Get and GetByID. Only the
 * cooldown and the count are read straight from the JSON.
 */
using LitJson;
using System.Collections.Generic;

using UnityEngine;

public class Thief
{
    private JsonData m_pobjData;

    public Thief(JsonData data)
    {
        m_pobjData = data;
    }

        
    public string ID
    {
        get{ return m_pobjData["UserThievesId"].ToString(); }
    }
    public string Sex
    {
        get { return m_pobjData["Sex"].ToString(); }
    }
    public string Avatar
    {
        get { return m_pobjData["Avatar"].ToString(); }
    }

    public string TypeID
    {
        get { return m_pobjData["ThievesId"].ToString(); }
    }

    public string UID
    {
        get { return m_pobjData["Uid"].ToString(); }
    }

    public string NickName
    {
        get { return m_pobjData["NickName"].ToString(); }
    }

    public int FleeTime
    {
        // Numeric getters parse on every access and throw if the key is missing or not an integer.
        get { return int.Parse(m_pobjData["FleeTime"].ToString()); }
    }
    public int Time
    {
        get { return int.Parse(m_pobjData["Time"].ToString()); }
    }
    /// <summary>
    /// 0新昭示,1昭示中,2已死亡,3已完成
    /// </summary>
    public int Status
    {
        get { return int.Parse(m_pobjData["Status"].ToString()); }
    }
    public bool isDead
    {
        // True only for Status 2; isNew is true only for Status 0.
        get { return Status == 2; }
    }
    public bool isNew
    {
        get { return Status == 0; }
    }

    //造成伤害最高的玩家
    public string MaxAttackUid
    {
        get { return m_pobjData["MaxAttackUid"].ToString(); }
    }

    //最高伤害者名字
    public string MaxAttackName
    {
        get { return m_pobjData["MaxAttackName"].ToString(); }
    }

    //AttackerUid
    public string LastAttackerUid
    {
        get { return m_pobjData["LastAttackerUid"].ToString(); }
    }

    //最后一杀者名字
    public string LastAttackerName
    {
        get
        {
            // Returns "--" when the key is absent, whereas the other attacker fields assume the
            // key exists.
            return m_pobjData.Contains("LastAttackerName") ? m_pobjData["LastAttackerName"].ToString() : "--";
        }
    }


    public string[] Awards
    {
        get {
            // An empty Awards array yields null, not an empty array. Each element is converted
            // with ToString, and the raw JSON is logged.
            if(m_pobjData["Awards"].Count <= 0)
            {
                return null;
            }
            string[] awards = new string[m_pobjData["Awards"].Count];
            for(int i = 0;i < m_pobjData["Awards"].Count;i++)
            {
                awards[i] = m_pobjData["Awards"][i].ToString();
            }
            Debug.Log(m_pobjData["Awards"].ToJson());
            return awards;
        }
    }

    public int HPMax
    {
        get { return int.Parse(m_pobjData["HPCount"].ToString()); }
    }
    public int HP
    {
        get { return int.Parse(m_pobjData["HPCurrent"].ToString()); }
    }
    public int Type
    {
        get { return int.Parse(m_pobjData["Type"].ToString()); }
    }
    public bool isElite
    {
        get {
            // True only when Type is 2.
            return Type == 2;
        }
    }
    public int Round
    {
        get { return int.Parse(m_pobjData["Round"].ToString()); }
    }

    public string ThievesName
    {
        get {
            string thievesName = "";
            // The three thieves fields return an empty string when the key is missing or holds a
            // null value.
            if (m_pobjData.Contains("thievesName") && m_pobjData["thievesName"] != null)
            {
                thievesName = m_pobjData["thievesName"].ToString();
            }
            return thievesName;
        }
    }
    public string ThievesAvatar
    {
        get
        {
            string thievesAvatar = "";
            if (m_pobjData.Contains("thievesAvatar") && m_pobjData["thievesAvatar"] != null)
            {
                thievesAvatar = m_pobjData["thievesAvatar"].ToString();
            }
            return thievesAvatar;
        }
    }
    public string ThievesSex
    {
        get
        {
            string thievesSex = "";
            if (m_pobjData.Contains("thievesSex") && m_pobjData["thievesSex"] != null)
            {
                thievesSex = m_pobjData["thievesSex"].ToString();
            }
            return thievesSex;
        }
    }
}

public class ThievesInfo
{
    /// <summary>
    /// Both stay null when "Thieves" is not an array or is empty, and Get and GetByID then return
    /// null.
    /// </summary>
    private Thief[] m_szThieves;
    private Dictionary<string, Thief> m_dictThieves;
    private JsonData m_pobjData;

    public ThievesInfo(JsonData data)
    {
        m_pobjData = data;

        if (m_pobjData["Thieves"].IsArray)
        {
            if (m_pobjData["Thieves"].Count > 0)
            {
                m_szThieves = new Thief[m_pobjData["Thieves"].Count];
                m_dictThieves = new Dictionary<string, Thief>();
                for (int i = 0; i < m_pobjData["Thieves"].Count; i++)
                {
                    m_szThieves[i] = new Thief(m_pobjData["Thieves"][i]);
                    // A repeated UserThievesId makes Dictionary.Add throw, so the constructor
                    // fails for such input.
                    m_dictThieves.Add(m_szThieves[i].ID, m_szThieves[i]);
                }
            }
        }
    }

    public int CoolDown
    {
        get { return int.Parse(m_pobjData["Countdown"].ToString()); }
    }

    public int Count
    {
        // Read from the JSON rather than from the parsed array.
        get { return m_pobjData["Thieves"].Count; }
    }

    public Thief Get(int n32Index)
    {
        // An index at or past the array length returns null.
        if (m_szThieves != null && n32Index < m_szThieves.Length)
        {
            return m_szThieves[n32Index];
        }

        return null;
    }

    public Thief GetByID(string thiefID)
    {
        Thief thief;
        // A null id returns null instead of reaching TryGetValue.
        if (m_dictThieves != null && thiefID != null && m_dictThieves.TryGetValue(thiefID, out thief))
        {
            return thief;
        }

        return null;
    }
}
