/*
 * Sets a sibling StringIDLabel's key from a chosen pair of string IDs when a message type arrives.
 */
using UnityEngine;

public class TxtForMsgType : MonoBehaviour
{
    public int m_nType;
    string m_strIDCard = "选择材料卡牌";
    string m_strIDRune = "选择材料符文";

    /// <summary>
    /// m_nType picks the pair at Awake; values other than 0–2 keep the field defaults, which match
    /// case 1.
    /// </summary>
    void Awake()
    {
        switch (m_nType)
        {
            case 0:
                m_strIDCard = "选择强化卡牌";
                m_strIDRune = "选择强化符文";
                break;
            case 1:
                m_strIDCard = "选择材料卡牌";
                m_strIDRune = "选择材料符文";
                break;
            case 2:
                m_strIDCard = "卡牌";
                m_strIDRune = "符文";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// id 0 selects m_strIDCard and any other id m_strIDRune; a StringIDLabel must be on the same
    /// object.
    /// </summary>
    void OnMsgType(int id)
    {
        StringIDLabel label = this.gameObject.GetComponent<StringIDLabel>();
        if (id == 0)
        {
            label.stringID = m_strIDCard;
        }
        else
        {
            label.stringID = m_strIDRune;
        }
    }
}
