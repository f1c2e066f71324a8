/*
 * Rebuilds a scrolling rank list from a JSON array, one row per element, and fills a separate row
 * for the player's own rank. Both use the same item method, told apart by its flag.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class DLCTimeLimitedRankGroup : MonoBehaviour
{
    public GameObject m_prefabList;
    public UIGrid m_gridList;
    public UIDraggablePanel m_drgpanelItems;
    public DLCGloryRankItem m_MyRank;

    public void SetData(JsonData data)
    {
        Transform temp = null;
        // Detaching each child lowers childCount at once, so this loop with no increment stops
        // when the grid is empty. Destroy alone only takes effect later.
        for (int i = 0; i < m_gridList.transform.childCount;)
        {
            temp = m_gridList.transform.GetChild(0);
            temp.parent = null;
            Destroy(temp.gameObject);
        }
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
        m_gridList.transform.localPosition = new Vector3(0f, 0f);

        for (int i = 0; i < data.Count; i++)
        {
            GameObject obj = GameObject.Instantiate(m_prefabList);
            obj.transform.parent = m_gridList.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.GetComponent<DLCGloryRankItem>().ShowTimeLimitedRankItem(data[i], false);
        }
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
    }

    public void SetMyRank(JsonData data)
    {
        m_MyRank.ShowTimeLimitedRankItem(data, true);
    }
}
