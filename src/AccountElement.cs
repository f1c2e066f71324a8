/*
 * One row in an account list. setAccount fills the row. A click on any row except the current
 * account is sent up the hierarchy as OnClickAccountElement, and the OnSelectServer broadcast from
 * the parent shows the background only on the row whose id matches.
 */
using UnityEngine;

public class AccountElement : MonoBehaviour
{
    public UISprite m_sprBackground;
    public UILabel m_labelServerName;

    private LitJson.JsonData m_Passprot = null;

    int m_n32Index = -1;
    string m_strID = "";
    bool m_bIsSelect = false;

    public void setAccount(int index, string id, LitJson.JsonData passPort, bool isSelect)
    {
        m_n32Index = index;
        m_strID = id;
        m_labelServerName.text = id;
        m_Passprot = passPort;
        if (isSelect)
        {
            OnSelectServer(m_strID);
        }
        // Yellow marks the row of the account already in use, which OnClick also ignores.
        m_labelServerName.color = id == UserPassportData.PP_GS_USER_NAME ? Color.yellow : Color.white;
    }

    void OnClick()
    {
        if (m_strID == UserPassportData.PP_GS_USER_NAME) return;
        if (!m_bIsSelect)
        {
            SendMessageUpwards("OnClickAccountElement", m_strID);
        }
    }

    void OnSelectServer(string id)
    {
        m_sprBackground.gameObject.SetActive(id.Equals(m_strID));
    }
}
