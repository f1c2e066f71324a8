/*
 * One server row that shows an arrow while selected and sends every click, selected or not, up to
 * OnClickServerElement with its id. setServer fills the row and picks the arrow state.
 */
using UnityEngine;

public class ServerSelectElement : MonoBehaviour 
{

	//选择箭头
	public UITexture arrow;
	//服务器名字
	public UILabel serverName;
	//在列表里的索引
	public int m_n32Index = -1;
	//服务器 id
	public string m_strID = "";

	public bool m_bIsSelect = false;

	public void setServer(int index,string id , string name,bool isSelect)
	{
		m_n32Index = index;
		m_strID = id;
		serverName.text = name;

		if(isSelect)
		{
			selected();
		}
		else
		{
			unSelected();
		}

	}

	void OnClick()
	{
		SendMessageUpwards("OnClickServerElement",m_strID, SendMessageOptions.RequireReceiver);
	}

	public void selected()
	{
		arrow.gameObject.SetActive(true);
		m_bIsSelect = true;
	}
	public void unSelected()
	{
		arrow.gameObject.SetActive(false);
		m_bIsSelect = false;
	}
}
