/*
 * Popup listing point-target awards. Init requests their status, and the reply adds one
 * JourneyAwardItem per pointStatus entry to the grid. Closing destroys the popup and refreshes the
 * JourneyInterface it is parented under.
 */
using LitJson;
using UnityEngine;

public class JourneyPointAward : MonoBehaviour
{
    public UIGrid m_ItemGrid;

    public void Init()
    {
        GameServer.Instance.Request("Journey.php?do=GetPointsAchievedStatus", null, OnAckGetAwards);
        UISystem.Instance.StartLoading(null);
    }
    void OnAckGetAwards(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(null);
        if (res.NetError || !res.Success)
        {
            Destroy(gameObject);
            return;
        }

        CreateItem(res.Data);
    }

    private void CreateItem(JsonData data)
    {
        if (data.Contains("pointStatus"))
        {
            //创建
            for (int i = 0; i < data["pointStatus"].Count; i++)
            {
                // The loop index is copied so each asynchronous callback uses its own entry. Names
                // such as "007" for index 7 keep string order equal to list order. The grid is
                // repositioned again as each item arrives.
                int index = i;
                ResourceSystem.LoadAsync("GUI/Journey/JourneyAwardItem", delegate (UnityEngine.Object prefab)
                {
                    var MessageUiGo = Instantiate(prefab) as GameObject;
                    MessageUiGo.transform.parent = m_ItemGrid.gameObject.transform;
                    MessageUiGo.transform.localScale = Vector3.one;
                    MessageUiGo.transform.localPosition = new Vector3(0, 0, -5);
                    MessageUiGo.name = index.ToString("000");
                    MessageUiGo.GetComponent<ItemPrefab>().InitJourney(data["pointStatus"][index]);
                    m_ItemGrid.Reposition();
                });
            }
            //重排
            m_ItemGrid.Reposition();
        }
        
    }
    void OnClickClose()
    {
        // Destroy is deferred to the end of the frame, so the parent is still reachable for the
        // Refresh call.
        Destroy(gameObject);
        gameObject.transform.parent.GetComponent<JourneyInterface>().Refresh();
    }
}
