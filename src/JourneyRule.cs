/*
 * Loads the journey rules from the server and fills a grid with one card per entry of actCards,
 * closing itself if the request fails.
 */
using UnityEngine;
using LitJson;

public class JourneyRule : MonoBehaviour
{
    public UIGrid m_ItemGrid = null;

    // Use this for initialization
    public void Init()
    {
        GameServer.Instance.Request("Journey.php?do=GetRules", null, OnAckGetRule);
        UISystem.Instance.StartLoading();
    }

    private void OnAckGetRule(GameServer.Response res)
    {
        // Loading ends before the result is checked, so a failure does not leave the loading state
        // on.
        UISystem.Instance.OnLoadOK();
        if (res.NetError || !res.Success)
        {
            Destroy(gameObject);
            return;
        }
        CreateItem(res.Data);
    }

    public void CreateItem(JsonData data)
    {
        if (data.Contains("actCards"))
        {
            for (int i = 0; i < data["actCards"].Count; i++)
            {
                // The for variable is shared by all iterations, so each callback needs its own
                // copy; without it every card would read the final value of i.
                int index = i;
                ResourceSystem.LoadAsync("GUI/Journey/JourneyCard", delegate(Object prefab)
                {
                    GameObject myObj = Instantiate(prefab) as GameObject;
                    myObj.transform.parent = m_ItemGrid.gameObject.transform;
                    myObj.transform.localScale = Vector3.one;
                    myObj.transform.localPosition = new Vector3(0, 0, -5);
                    myObj.name = index.ToString("000");
                    myObj.GetComponent<JourneyCard>().Init(data["actCards"][index].ToString());
                    // Each card is added in its load callback, so the grid repositions there.
                    m_ItemGrid.Reposition();
                });
            }
            m_ItemGrid.Reposition();
        }
    }

    void OnClickClose()
    {
        Destroy(gameObject);
        // Destroy takes effect at the end of the frame, so the parent is still reachable to
        // refresh JourneyShow.
        if (gameObject.transform.parent.GetComponent("JourneyShow") != null)
        {
            gameObject.transform.parent.GetComponent<JourneyShow>().RefreshJourneyInfo();
        }
    }
}
