/*
 * One server row in the participating-server list. The current server gets a marker and a tinted
 * background.
 */
using UnityEngine;

public class serverItem : MonoBehaviour
{
    public UILabel m_serverName;
    public GameObject m_currentServer;
    public UISprite m_uiSprite;
    
    
    public void InitItem(ParticipateServerData participateServerData,bool isCurrentServer = false)
    {
        m_serverName.text = participateServerData.name;
        if (!isCurrentServer)
        {
            return;
        }
        m_currentServer.SetActive(true);
        m_uiSprite.color = new Color(61.0f / 255,80.0f / 255,113.0f / 255);
    }
    
    
}
