/*
 * Fills and styles one row of the login server list and reports clicks to the list. Clicks go up
 * through SendMessageUpwards to OnClickServerElement, and the list broadcasts OnSelectServer back
 * down. Each row then compares that id with its own to set its highlight, colours and m_bIsSelect.
 */
using UnityEngine;

public class LoginServerElement : MonoBehaviour 
{
    public GameObject m_pobjHightLight = null;
    public GameObject m_pobjUserInfo = null;
    public UILabel m_labelServerName = null;
    public UILabel m_labelUserName = null;
    public GameObject m_pobjHot = null;
    public GameObject m_pobjNew = null;
	private int m_n32Index = -1;
	private string m_strID = "";
    private bool m_bIsSelect = false;

    public void setServer(int index, string id, string name, bool isSelect,bool hasRole,string userName, string gsState)
    {
        m_pobjUserInfo.gameObject.SetActive(hasRole);
        m_labelUserName.text = userName;

        m_n32Index = index;
        m_strID = id;
        // State 6 appends the maintenance text to the name and hides the role info even when
        // hasRole is true.
        if (gsState == "6")
        {
            m_labelServerName.text = name + LanguageSystem.Instance.IDTable.GetUIString("ui_Server_maintenance");
            m_pobjUserInfo.gameObject.SetActive(false);
        }
        else
        {
            m_labelServerName.text = name;
        }

        m_pobjHightLight.gameObject.SetActive(isSelect);
        m_labelServerName.color = m_labelUserName.color = new Color(121f / 255, 134f / 255, 140f / 255, 1);
        if (isSelect)
        {
            m_labelServerName.color = m_labelUserName.color = new Color(1f , 1f , 1f , 1);

            // Calling OnSelectServer here also sets m_bIsSelect, so a click on the preselected row
            // is not sent again.
            OnSelectServer(m_strID);
        }
        // The first two rows by index show the new badge, and all later rows show the hot badge.
        if (index < 2)
        {
            m_pobjNew.gameObject.SetActive(true);
            m_pobjHot.gameObject.SetActive(false);
        }
        else
        {
            m_pobjNew.gameObject.SetActive(false);
            m_pobjHot.gameObject.SetActive(true);
        }
    }
	void OnClick()
	{
		if(!m_bIsSelect)
			SendMessageUpwards("OnClickServerElement", m_strID, SendMessageOptions.RequireReceiver);
	}  

	void OnSelectServer(string id)
	{
		if(id.Equals(m_strID))
		{
			m_bIsSelect = true;
			m_labelServerName.color = m_labelUserName.color = new Color(1f , 1f , 1f , 1 );
		}
		else
		{
			m_bIsSelect = false;
            m_labelServerName.color = m_labelUserName.color = new Color(121f / 255, 134f / 255, 140f / 255, 1);
        }
		m_pobjHightLight.gameObject.SetActive(m_bIsSelect);
	}
}
