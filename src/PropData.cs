/*
 * Keeps the server's prop list as raw JSON nodes keyed by PropId, with PropData wrapping one node
 * to read typed fields. Props are fetched either on demand while not yet loaded or through
 * Refresh, and each successful reply replaces the whole table.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
public class PropData
{

    private JsonData m_pobjData;

    public String PropId { get { return m_pobjData["PropId"].ToString();} }

    public String Name { get {  return m_pobjData["Name"].ToString();} }

    /// <summary>
    /// Double-quote characters are stripped before parsing, so a value whose text still carries
    /// quotes parses as a number.
    /// </summary>
    public int Price { get { return int.Parse(m_pobjData["Price"].ToString().Replace("\"", "")); } }

    public int Type { get { return int.Parse(m_pobjData["Type"].ToString().Replace("\"", "")); } }

    public String Description { get { return m_pobjData["Description"].ToString(); } }
    public int MaxNum { get { return int.Parse(m_pobjData["MaxNum"].ToString().Replace("\"", "")); } }

    public PropData(JsonData data)
    {
        m_pobjData = data;
    }
}

public class PropDataBase : Singleton<PropDataBase>
{
    private bool m_bLoaded = false;
    public bool IsLoaded { get { return m_bLoaded; } }
    private System.Collections.Generic.Dictionary<string,LitJson.JsonData> m_dictProp = new Dictionary<string, JsonData>();
    private Action<GameServer.Response> m_pfunOnUpdated = null;

    /// <summary>
    /// Returns null for a null ID or an unknown ID instead of throwing.
    /// </summary>
    public JsonData GetPropForID(String PropID)
    {
        if(PropID == null)
        {
            return null;
        }

        if (this.m_dictProp.ContainsKey(PropID))
        {
            return this.m_dictProp[PropID];
        }
        else
        {
            return null;
        }
    }

    public PropData GetPropDataForID(String PropID)
    {
        JsonData data = GetPropForID(PropID);
        if(data == null)
        {
            return null;
        }
        // Each call returns a new wrapper over the stored node.
        return new PropData(data);
    }

    public void checkNetGetProps()
    {
        // Requests only while unloaded; because sending the request clears the flag, calling again
        // before the reply sends another request.
        if(!m_bLoaded)
        {
            NetSGetAllProps();
        }
    }

    public void Refresh(Action<GameServer.Response> callback)
    {
        m_pfunOnUpdated += callback;
        NetSGetAllProps();
    }
    
    void NetSGetAllProps()
    {
        m_bLoaded = false;
        GameServer.Instance.Request("prop.php?do=GetAllProp", null, NetRGetAllProps);
    }

    void NetRGetAllProps(GameServer.Response res)
    {
        if (res.Success){
            m_bLoaded = true;
            m_dictProp.Clear();
            // The table is rebuilt from the Props array of the reply body, and a repeated PropId
            // makes Add throw.
            JsonData data=res.Body["data"]["Props"];
            m_dictProp=new Dictionary<string, JsonData>();
            for (int i = 0; i < data.Count; i++)
            {
                JsonData tmp = data[i];
                this.m_dictProp.Add(tmp["PropId"].ToString(), tmp);
            }
        }

        if (m_pfunOnUpdated != null)
        {
            // Detached before invoking, and run on success or failure.
            Action<GameServer.Response> pfunOnUpdated = m_pfunOnUpdated;
            m_pfunOnUpdated = null;
            pfunOnUpdated(res);
        }
    }

}
