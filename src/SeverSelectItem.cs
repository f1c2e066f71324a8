/*
 * Entry for one server group. It shows the group name followed by its members in parentheses,
 * separated by commas. Clicking lights the entry and reports it upwards through OnSeverSelectItem,
 * and UnActive turns the light off.
 */
using UnityEngine;

public class SeverSelectItem : MonoBehaviour 
{
    public UILabel m_severArea;
    public GameObject m_SelectLight;

    public AbyssServiceController.RankGroup m_data { get; set; }

    public int m_group_id { get; set; }

    public void Init(AbyssServiceController.RankGroup data)
    {
        m_data = data;
        m_group_id = data.id;


        // Commas go only between members; for example, members 1 and 2 give "name(1,2)", and no
        // members give "name()".
        string membersStr = "";
        for (int i = 0; i < data.members.Count; i++)
        {
            membersStr += data.members[i];
            if (i < data.members.Count - 1)
            {
                membersStr += ",";
            }
        }

        m_severArea.text = data.name + "(" + membersStr + ")";
    }

    public void OnClickSelf()
    {
        Active();
        SendMessageUpwards("OnSeverSelectItem", this);
    }

    public void Active()
    {
        m_SelectLight.SetActive(true);
    }
    public void UnActive()
    {
        m_SelectLight.SetActive(false);
    }
}
