/*
 * Wraps one server record held as a JSON object and exposes its fields as strings. Each property
 * looks up its key on every read and converts the value with ToString, so the item keeps no copies
 * of its own. One constructor keeps the given object itself; the other builds a new object that
 * holds only six fields.
 */
using UnityEngine;
using LitJson;

public class GameServerItem
{
    private JsonData m_pobjData;
    public string gsChatIp
    {
        get
        {
            return m_pobjData["gsChatIp"].ToString();
        }
    }
    public string gsChatPort
    {
        get
        {
            return m_pobjData["gsChatPort"].ToString();
        }
    }
    public string gsCreateDate
    {
        get
        {
            return m_pobjData["gsCreateDate"].ToString();
        }
    }
    public string gsDesc
    {
        get
        {
            return m_pobjData["gsDesc"].ToString();
        }
    }
    public string gsId
    {
        get
        {
            return m_pobjData["gsId"].ToString();
        }
    }
    public string gsIp
    {
        get
        {
            return m_pobjData["gsIp"].ToString();
        }
    }
    public string gsName
    {
        get
        {
            return m_pobjData["gsName"].ToString();
        }
    }
    public string gsPlatform
    {
        get
        {
            return m_pobjData["gsPlatform"].ToString();
        }
    }
    public string gsPort
    {
        get
        {
            return m_pobjData["gsPort"].ToString();
        }
    }
    public string gsServiceType
    {
        get
        {
            return m_pobjData["gsServiceType"].ToString();
        }
    }
    public string gsServiceUrl
    {
        get
        {
            return m_pobjData["gsServiceUrl"].ToString();
        }
    }
    public string gsState
    {
        get
        {
            return m_pobjData["gsState"].ToString();
        }
    }
    public string userCount
    {
        get
        {
            return m_pobjData["userCount"].ToString();
        }
    }

    /// <summary>
    /// Keeps the passed object itself, so later changes to that JsonData show through the
    /// properties.
    /// </summary>
    public GameServerItem(JsonData data)
    {
        m_pobjData = data;
    }
    /// <summary>
    /// Only gsId, gsName, gsIp, gsChatIp, gsChatPort and gsState are set here, so only those
    /// properties have data on an item built this way.
    /// </summary>
    public GameServerItem(string gsid, string name, string gsip, string chatip, string chatport, string status)
    {
        m_pobjData = new JsonData();
        m_pobjData["gsId"] = gsid;
        m_pobjData["gsName"] = name;
        m_pobjData["gsIp"] = gsip;
        m_pobjData["gsChatIp"] = chatip;
        m_pobjData["gsChatPort"] = chatport;
        m_pobjData["gsState"]= status;
    }
}
