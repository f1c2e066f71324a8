/*
 * Fetches the entry theme list once and stacks one skill item per entry vertically inside
 * m_objGrids. It grows a BoxCollider on the grid to cover all items so the panel can be dragged.
 * The reply is cached, so a later Start rebuilds from it without a request. OnEnable resets the
 * panel's scroll position only once data has arrived.
 */
using UnityEngine;

public class StarExpeditionAllTheme : MonoBehaviour
{
    public GameObject m_objGrids;
    public GameObject itemPrefab;
    public UIDraggablePanel m_objDraggablePanel;
    BoxCollider boxCollider;
    float itemInitialHight;
    GameServer.Response m_EntryInfosResponse = null;
    void Start()
    {
        boxCollider = m_objGrids.GetComponent<BoxCollider>();
        // Each item's base height is the prefab frame's Y scale plus 20 of spacing. The item's
        // description height is added to it.
        itemInitialHight = itemPrefab.transform.Find("frame").transform.localScale.y + 20f;
        if (m_EntryInfosResponse == null)
        {
            GameServer.Instance.Request("pve.php?do=EntryInfos", null, SetEntryTheme);
        }
        else
        {
            SetEntryTheme(m_EntryInfosResponse);
        }
    }

    private void OnEnable()
    {
        if (m_EntryInfosResponse != null)
        {
            m_objDraggablePanel.ResetPosition();
        }
    }

    public void SetEntryTheme(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            // A failed reply closes the window and keeps no cache, so the next Start requests
            // again.
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
        m_EntryInfosResponse = res;

        // Object.Destroy takes effect at the end of the frame, so childCount stays fixed while the
        // loop runs and every old item is removed.
        if (m_objGrids.transform.childCount != 0)
        {
            for (int i = 0; i < m_objGrids.transform.childCount; i++)
            {
                Object.Destroy(m_objGrids.transform.GetChild(i).gameObject);
            }
        }
        m_objGrids.transform.localPosition = new Vector3(0f, 0f, 0f);
        boxCollider.size = new Vector3(boxCollider.size.x, 0f, 0f);
        var data = res.Data;
        for (int _i = 0; _i < data.Count; _i++)
        {
            GameObject item = Instantiate(itemPrefab);
            item.transform.parent = m_objGrids.transform;
            item.GetComponent<DetailSkillItem>().SetThemeSkill(data[_i]["SkillId"].ToString(), "0");
            float height = item.transform.Find("skill_discription").gameObject.GetComponent<NGUIHTML>().Height + itemInitialHight;
            // Each item is placed at the running collider height below the top, and that height
            // then grows by the item's height. Items 100 and 150 tall sit at y 0 and y -100, and
            // the collider ends 250 tall, centred at -125.
            item.transform.localPosition = new Vector3(0f, -boxCollider.size.y, 0f);
            item.transform.localScale = Vector3.one;

            item.name = _i.ToString();
            boxCollider.size += new Vector3(0f, height, 0f);
            boxCollider.center = new Vector3(0f, -boxCollider.size.y * 0.5f, 0f);
        }
    }


}
