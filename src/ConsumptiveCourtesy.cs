/*
 * Builds the tab list of consumption activities and shows the selected one in one of two content
 * panels. Enter requests the range activities. OnRangeConsume collects the InoriStone and Cash
 * entries and then requests the quota activities. OnQuotaConsume appends those, so range entries
 * always come before quota entries; it then rebuilds the tab buttons and opens the first entry.
 * ChangeSelect swaps the panel for a tab's UI_Index, and RefalshBG highlights the matching button.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConsumptiveCourtesy : MonoBehaviour
{
    public UIGrid m_list;

    JsonData data;
    public GameObject m_bigBtnPrefab;
    public GameObject ConsumeContent;
    public GameObject QuotaContent;
    /// <summary>
    /// Tab buttons in list order; RefalshBG compares their m_ActivityId with the current selection.
    /// </summary>
    private List<GameObject> m_Buttons = new List<GameObject>();

    [HideInInspector]
    public int currentSelect = 1;//save current open tabel 
    /// <summary>
    /// Starts with a null activityId; the first entry opened by OnQuotaConsume does not set it.
    /// </summary>
    private mySelection m_selection;
    private List<JsonData> listData;

    /// <summary>
    /// Running counter shared by both responses that becomes each entry's UI_Index. For example,
    /// two InoriStone, one Cash and two quota entries get 0 to 4.
    /// </summary>
    private int list_index = 0;
    public void Enter()
    {
        GameServer.Instance.Request("rebate.php?do=RangeConsume", null, OnRangeConsume);
        UISystem.Instance.StartLoading(gameObject);
        // Both panels stay hidden until a response decides which one to show.
        ConsumeContent.gameObject.SetActive(false);
        QuotaContent.gameObject.SetActive(false);
    }
    private void OnRangeConsume(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        JsonData data = res.Data;
        listData = new List<JsonData>();

        list_index = 0;

        // InoriStone and Cash entries are read by position to get an ActivityId. That id is then
        // used as the key to fetch the full activity object from the same collection, and both
        // kinds are tagged as consume activities.
        if (data.Count > 0)
        {
            for (int i = 0;i< data["InoriStone"].Count; i++)
            {
                string key = data["InoriStone"][i]["ActivityId"].ToString();

                JsonData temp_data = data["InoriStone"][key];

                temp_data["ConsumptiveType"] = AwardContent.ActivityType.Cosumptive_Consume.ToString();
                temp_data["UI_Index"] = list_index.ToString();
                list_index++;

                listData.Add(temp_data);
            }

            for (int i = 0; i < data["Cash"].Count; i++)
            {
                string key = data["Cash"][i]["ActivityId"].ToString();

                JsonData temp_data = data["Cash"][key];

                temp_data["ConsumptiveType"] = AwardContent.ActivityType.Cosumptive_Consume.ToString();
                temp_data["UI_Index"] = list_index.ToString();
                list_index++;

                listData.Add(temp_data);
            }
        }

        // Chained here so quota entries are appended only after the range entries exist.
        GameServer.Instance.Request("rebate.php?do=QuotaConsume", null, OnQuotaConsume);
        UISystem.Instance.StartLoading(gameObject); 
    }

    private void OnQuotaConsume(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        IDictionary temp =  res.Data;
        // Every top-level key of the quota response is treated as one quota activity.
        if (res.Data.Count > 0)
        {
            
            foreach (string key in temp.Keys)
            {
                JsonData data = res.Data[key];
                data["ConsumptiveType"] = AwardContent.ActivityType.Cosumptive_Quota.ToString();
                data["UI_Index"] = list_index.ToString();
                 list_index++;
                listData.Add(data);
            }
        }
        ClearList();
        m_Buttons.Clear();
        for (int i = 0; i < listData.Count; i++)
        {
            GameObject prefab = GameObject.Instantiate(m_bigBtnPrefab);
            prefab.transform.parent = m_list.gameObject.transform;
            prefab.transform.localPosition = Vector3.zero;
            prefab.transform.localScale = Vector3.one;
            // Zero-padded to five digits (3 becomes "00003") so that names compare in list order.
            prefab.name = i.ToString("00000");
            // Only the first button gets true for its first Pay_Init flag.
            if(i == 0)
            prefab.GetComponent<BigTitleBtnSet>().Pay_Init(true, false, listData[i], this.gameObject);
            else
                prefab.GetComponent<BigTitleBtnSet>().Pay_Init(false, false, listData[i], this.gameObject);
            // ToJson returns the string with its JSON quotes, such as "\"Cosumptive_Quota\"";
            // Substring drops the first and last character so it matches the enum name.
            string key = listData[i]["ConsumptiveType"].ToJson();
            key = key.Substring(1, key.Length - 2);
            if (key == AwardContent.ActivityType.Cosumptive_Consume.ToString())
            {
                prefab.GetComponent<BigTitleBtnSet>().type = AwardContent.ActivityType.Cosumptive_Consume;
                if (i == 0)
                {
                    ConsumeContent.gameObject.SetActive(true);
                    QuotaContent.gameObject.SetActive(false);
                    ConsumeContent.GetComponent<ConsumeContent>().setData(listData[i]);
                }
            }
            else if (key == AwardContent.ActivityType.Cosumptive_Quota.ToString())
            {
                prefab.GetComponent<BigTitleBtnSet>().type = AwardContent.ActivityType.Cosumptive_Quota;
                if (i == 0)
                {
                    ConsumeContent.gameObject.SetActive(false);
                    QuotaContent.gameObject.SetActive(true);
                    QuotaContent.GetComponent<QuotaContent>().setData(listData[i]);
                }
            }
            // The button id is the UI_Index, not the server ActivityId; this is the value
            // ChangeSelect and RefalshBG compare.
            prefab.GetComponent<BigTitleBtnSet>().m_ActivityId = listData[i]["UI_Index"].ToString();
            m_Buttons.Add(prefab);
        }

        m_list.Reposition();
    }

    struct mySelection
    {
        public string activityId;
        public AwardContent.ActivityType type;
    }
    /// <summary>
    /// 改变背景
    /// </summary>
    private void RefalshBG()
    {
        if (m_Buttons.Count == 0) return;
        for (int i = 0; i < m_Buttons.Count; i++)
        {
            if (m_Buttons[i].GetComponent<BigTitleBtnSet>().m_ActivityId == m_selection.activityId)
            {
                m_Buttons[i].GetComponent<BigTitleBtnSet>().m_btn.gameObject.GetComponent<UISprite>().
                  spriteName = "dayeqian_xuanzhong";

            }
            else
            {
                m_Buttons[i].GetComponent<BigTitleBtnSet>().m_btn.gameObject.GetComponent<UISprite>().
                  spriteName = "dayeqian_weixuanzhong";
            }
        }
    }
    public void ChangeSelect(string actitivityId, AwardContent.ActivityType type,JsonData data)
    {
        // Re-selecting the current tab returns early so its panel is not rebuilt.
        if (m_selection.activityId == actitivityId)
        {
            return;
        }
        m_selection.activityId = actitivityId;
        m_selection.type = type;
        RefalshBG();
        if (type == AwardContent.ActivityType.Cosumptive_Consume)
        {
            ConsumeContent.gameObject.SetActive(true);
            QuotaContent.gameObject.SetActive(false);
            ConsumeContent.GetComponent<ConsumeContent>().setData(data);
        }
        else if (type == AwardContent.ActivityType.Cosumptive_Quota)
        {
            ConsumeContent.gameObject.SetActive(false);
            QuotaContent.gameObject.SetActive(true);
            QuotaContent.GetComponent<QuotaContent>().setData(data);
        }
    }

    /// <summary>
    /// 清理界面
    /// </summary>
    private void ClearList()
    {
        // Destroy is deferred, so childCount holds steady during the loop; DetachChildren removes
        // the buttons at once before Reposition.
        for (int i = 0; i < m_list.transform.childCount; i++)
        {
            Destroy(m_list.transform.GetChild(i).gameObject);
        }
        m_list.transform.DetachChildren();
        m_list.Reposition();
    }

    #region NewActive

    //消费有礼按钮
    private void OnClickTotal()
    {
        Debug.Log("click OnClickTotal");
        if (currentSelect == 1)
        {
            currentSelect = 0;
            // Re-running the range request rebuilds the whole list through both chained responses.
            GameServer.Instance.Request("rebate.php?do=RangeConsume", null, OnRangeConsume);
            UISystem.Instance.StartLoading(gameObject);
        }
    }
    //定额返利按钮
    private void OnClickQuota()
    {
        Debug.Log("click OnClickQuota");
        if (currentSelect == 0)
        {
            currentSelect = 1;
            JsonData data = UserActivity.Instance.m_payWelfare;
            Debug.Log("abc");
        }
    }

    private void OnGeQuotaConsume(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(null);

        if (!res.Success)
        {
            return;
        }
        Debug.Log("abc");
    }

    #endregion

}
