/*
 * Shows a scrolling list of point-threshold rewards. Each row gets the player's points, its
 * threshold and whether that threshold was already claimed. The data is an object keyed by
 * threshold plus a "Receive" field listing claimed thresholds.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PointsAwardDLC : UIWindow
{
    public GameObject m_prefabList;
    public UIGrid m_gridList;
    public UIDraggablePanel m_drgpanelItems;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
    }

    public void Init(JsonData data)
    {
        // UserPoints and every PointAward key must be integer strings, or int.Parse throws.
        int userpoints = int.Parse(data["UserPoints"].ToString());
        Transform temp = null;
        for (int i = 0; i < m_gridList.transform.childCount;)
        {
            temp = m_gridList.transform.GetChild(0);
            temp.parent = null;
            Destroy(temp.gameObject);
        }
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
        m_gridList.transform.localPosition = new Vector3(0f, 0f);

        JsonData myAwardData = data["PointAward"];

        // With no PointAward the old rows are already cleared, so the list is left empty.
        if (myAwardData == null)
            return;

        IDictionary itterAwardData = myAwardData;
        List<DictionaryEntry> listItterData = new List<DictionaryEntry>();
        foreach (DictionaryEntry kv in itterAwardData)
        {
            listItterData.Add(kv);
        }

        for (int i = 0; i < listItterData.Count; i++)
        {
            DictionaryEntry dic = listItterData[i];
            int keypoint = int.Parse(dic.Key.ToString());
            bool ison = false;
            // "Receive" is either the string "False" or a list of claimed keys. For example, with
            // ["100","300"] the row for key "300" is marked as received.
            if (data["Receive"].ToString()!= "False")
            {
                for(int j = 0; j < data["Receive"].Count; j++)
                {
                    if(dic.Key.ToString() == data["Receive"][j].ToString())
                    {
                        ison = true;
                        break;
                    }
                }
            }

            GameObject obj = GameObject.Instantiate(m_prefabList);
            obj.transform.parent = m_gridList.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            // The award is read by position i, in the same order the keys were listed.
            obj.GetComponent<DLCPointAwardItem>().SetData(myAwardData[i], userpoints, keypoint, ison);
        }
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
