/*
 * Shows a list of game servers in a message box and passes the chosen server back to a caller.
 * InitMaster or Init rebuilds the grid from a JSON array. Each init fills m_GameServers keyed by
 * server id and makes one row per entry through AddServerUI. Rows report clicks upward to
 * OnClickServerElement, which stores the id and broadcasts OnSelectServer back down so every row
 * updates its highlight. OnClickOk closes the box and passes the stored server to the callback.
 * SetSelect must run before an init for a row to start highlighted.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class AccountLogin_ServerList : UIMessageBox 
{
	public delegate void OnSelectServer(GameServerItem server);

	/************************************************************************/
	/* 成员变量                                                              */
	/************************************************************************/

	public GameObject m_objServerElement;
	public UIGrid m_objGrids;

	//选择的服务器id：唯一
	private string m_strSelectID = "";
	//服务器列表
	private Dictionary<string, GameServerItem> m_GameServers = new Dictionary<string, GameServerItem>();

	private OnSelectServer m_CallBack;

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.resetSprite = true;
	}

	public void ClearServer()
	{
	}
	//设置
	public void SetSelect(string id)
	{
		m_strSelectID = id;
	}
	/// <summary>
	/// 初始化服务器列表
	/// </summary>
	/// <param name="lists">List.</param>

    public void InitMaster(JsonData lists,OnSelectServer callback)
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during this loop
        // and every old row is reached. DetachChildren then unparents them all at once, so the
        // grid repositions only the new rows.
        for (int i = 0; i < m_objGrids.transform.childCount; i++)
        {
            Destroy(m_objGrids.transform.GetChild(i).gameObject);
        }
        m_objGrids.transform.DetachChildren();
        m_GameServers.Clear();
        for (int i = 0; i < lists.Count; i++)
        {
            // Reads upper-case keys and stores them under the item's own key names, so only six
            // fields exist on the item. Every row made here is shown with a role and an empty role
            // text.
            GameServerItem item = new GameServerItem(lists[i]["GS_ID"].ToString(), lists[i]["GS_NAME"].ToString(), lists[i]["GS_IP"].ToString(), lists[i]["GS_CHAT_IP"].ToString(), lists[i]["GS_CHAT_PORT"].ToString(),lists[i]["GS_STATUS"].ToString());
            // The dictionary is cleared at the start of each init, so it holds only this list.
            m_GameServers.Add(item.gsId, item);
            AddServerUI(i, item.gsId, item.gsName, true,"",item.gsState);
        }
        m_objGrids.repositionNow = true;
        m_CallBack = callback;
        return;
    }
    public void Init(JsonData lists, JsonData usedLists, OnSelectServer callback)
	{
		//删除
        for (int i = 0; i < m_objGrids.transform.childCount; i++)
        {
            Destroy(m_objGrids.transform.GetChild(i).gameObject);
        }
        m_objGrids.transform.DetachChildren();
        m_GameServers.Clear();
        for (int i = 0; i < lists.Count; i++)
        {
            GameServerItem item = new GameServerItem(lists[i]);
            bool hasRole = false;
            string roleInfo = "";
            if (usedLists != null)
            {
                for (int j = 0; j < usedLists.Count; j++)
                {
                    JsonData tempitem = usedLists[j];
                    // The first used-list entry whose gsId matches gives the server a role and
                    // supplies its roleInfo text. A null usedLists leaves every server without
                    // one.
                    if (item.gsId == tempitem["gsId"].ToString())
                    {
                        hasRole = true;
                        roleInfo = tempitem["roleInfo"].ToString();
                        break;
                    }
                   
                }
            }
            // A second entry with the same gsId makes Dictionary.Add throw, which ends the loop.
            m_GameServers.Add(item.gsId, item);
            AddServerUI(i, item.gsId, item.gsName, hasRole, roleInfo, item.gsState);
        }
        m_objGrids.repositionNow = true;
        m_CallBack = callback;
    }
  
	//添加服务器到列表
    public void AddServerUI(int index, string id, string name, bool hasRole,string userName,string gsState)
	{
		GameObject go = Instantiate< GameObject>(m_objServerElement);
		go.transform.parent = m_objGrids.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

        go.name = "ServerElement_" + index;

        go.GetComponent<LoginServerElement>().setServer(index, id, name, id.Equals(m_strSelectID),hasRole,userName,gsState);
        
        
    }

	void OnClickServerElement(string id)
	{
		// A row calls this through SendMessageUpwards. The broadcast goes back to every row, so
		// the new one lights up and the old one dims.
		m_strSelectID = id;
		BroadcastMessage("OnSelectServer", m_strSelectID, SendMessageOptions.DontRequireReceiver);
	}

	void OnClickOk()
	{
		// The box is destroyed before the callback runs. An id that is not among the loaded
		// servers, such as the initial empty id, closes the box without calling back.
		UISystem.Instance.DestroyMessageBox(gameObject);
		if(m_CallBack != null && m_GameServers.ContainsKey(m_strSelectID))
			m_CallBack(m_GameServers[m_strSelectID]);
	}

	void OnReturn()
	{
		UISystem.Instance.DestroyMessageBox(gameObject);
	}
}
