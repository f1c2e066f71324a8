/*
 * Lists the servers taking part in the battle pass, with the player's current server moved to the
 * top and highlighted.
 */
using UnityEngine;

public class ParticipateServerMessageBox : UIMessageBox
{
    public serverItem m_serverItem;
    public GameObject m_grid;
    public void Init()
    {
        for (int i = 0; i < UserBattlePassData.Instance.ParticipateServer.Length; i++)
        {
            if ($"http://{UserBattlePassData.Instance.ParticipateServer[i].realm}/" == UserPassportData.GameServerIP)
            {
                ParticipateServerData temp = UserBattlePassData.Instance.ParticipateServer[0];
                UserBattlePassData.Instance.ParticipateServer[0] = UserBattlePassData.Instance.ParticipateServer[i];
                UserBattlePassData.Instance.ParticipateServer[i] = temp;
                break;
            }
        }
        
        for (int i = 0; i < UserBattlePassData.Instance.ParticipateServer.Length; i++)
        {
            GameObject go = Instantiate(m_serverItem).gameObject;
            // Only index 0 is flagged as current. After the swap, that is the matched server if
            // one was found.
            if (i==0)
            {
                go.GetComponent<serverItem>().InitItem(UserBattlePassData.Instance.ParticipateServer[i],true);
            }
            else
            {
                go.GetComponent<serverItem>().InitItem(UserBattlePassData.Instance.ParticipateServer[i]);
            }
            
            go.transform.parent = m_grid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.name = "serverItem_" + i.ToString();
        }
        
    }
    public void OnClickClose()
    {
        Cancel();
    }
}
