/*
 * Sets a localized fight-message label from one of a few string ids and colors the names with NGUI
 * hex tags. The three-argument SetText picks the id by index from a four-entry table. Index 2
 * formats a single name with right preferred over left, and other indices pass the right name then
 * the left. The two-argument overload uses one fixed id and colors the result by win code.
 */
using static UISystem;
using UnityEngine;

public class TextResult :MonoBehaviour {

    private string[] m_strAttackResult = new string[4];
    public StringIDLabel m_strID;

	void Awake () {
        
	}

    /// <summary>
    /// id must be 0 to 3. Example: id 3 formats corpsFightInfo7 with the right name in the first
    /// tag and the left name in the second.
    /// </summary>
    public void SetText(string atkleft,string atkright,int id)
    {
        m_strAttackResult[0] = "corpsFightInfo1";
        m_strAttackResult[1] = "corpsFightInfo2";
        m_strAttackResult[2] = "corpsFightInfo3";
        m_strAttackResult[3] = "corpsFightInfo7";
        if (id != 2)
        {
            m_strID.stringID = m_strAttackResult[id];
            m_strID.Format("[ff0000]" + atkright + "[-]", "[00ff00]" + atkleft + "[-]");
        }
        else
        {
            m_strID.stringID = m_strAttackResult[id];

            string[] args = new string[1];
            // If both names are null, args[0] stays null.
            if (atkright != null)
            {
                args[0] = "[ff0000]" + atkright + "[-]";
            }
            else if (atkleft != null)
            {
                args[0] = "[00ff00]" + atkleft + "[-]";
            }
            m_strID.Format(args);
        }
    }
    public void SetText(string result, int win)
    {

        m_strID.stringID = "corpsFightInfo6";
        string[] args = new string[1];
        // win values other than 1 and 2 leave args[0] null.
        if (win == 1)
            args[0] = "[00ff00]" + result + "[-]";
        else if (win == 2)
            args[0] = "[ff0000]" + result + "[-]";
        m_strID.Format(args);


    }

    void OnDestroy()
    {
        Object.Destroy(gameObject);
    }
}
