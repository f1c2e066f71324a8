/*
 * Fills a reward panel from one activity's JSON and lists its reward tiers in a grid, either the
 * single current tier or every tier. setData must run first: it stores the JSON in `data`, builds
 * both tier lists, sets the progress bar and shows the current tier. onBtnCurrent and onBtnAll
 * then only swap which label and button are visible and redraw the grid from the list they need.
 * showGrid rebuilds the grid each time, creating one ConsumePrefableNewSkill item per tier.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class RandPayInterface : MonoBehaviour
{
    public UILabel ActiveTime;
    public GameObject ProgressBar;
    public UIButton Btn_Current;
    public UIButton Btn_All;
    public GameObject ConsumePrefable;
    public UIGrid m_grid;
    public GameObject Slider;
    public GameObject ScrollBar;
    public UILabel RewardLabel_Current;
    public UILabel RewardLabel_All;

    /// <summary>
    /// Kept whole by setData because showGrid reads "pay" and "IsStone" from it for every item it
    /// creates.
    /// </summary>
    private JsonData data;
    private List<JsonData> List_data;
    /// <summary>
    /// Holds at most one tier, the one setData picks as current.
    /// </summary>
    private List<JsonData> List_data_Current;

    private bool payOnActive;
    public GameObject m_list;
    /// <summary>
    /// 装载数据
    /// </summary>
    /// <param name="_data"></param>
    public void setData(JsonData _data)
    {
        RewardLabel_Current.gameObject.SetActive(true);
        RewardLabel_All.gameObject.SetActive(false);
        data = _data;
        ActiveTime.text = _data["Start_time"].ToString() + "-" + _data["End_time"].ToString();
        Btn_Current.gameObject.SetActive(false);
        Btn_All.gameObject.SetActive(true);

        // "Content" holds a JSON string, not a nested object, so it is parsed a second time below;
        // a missing "pay" key leaves the paid amount at 0 for the progress bar.
        string Content_jsonstr = data["Content"].ToString();
        int activePay = 0;
        if (data.Contains("pay"))
        {
            activePay = int.Parse(data["pay"].ToString());
        }

        JsonData Json_content = JsonMapper.ToObject(Content_jsonstr);
        List_data = new List<JsonData>();
        List_data_Current = new List<JsonData>();

        // Set by the first tier whose "times" is above 0, so later tiers cannot replace it. For
        // example, with times [0, 2, 1] tier 1 is current and the bar compares the paid amount
        // with that tier's Num[0].
        bool sign = false;
        for (int i = 0; i < Json_content.Count; i++)
        {
            int payPoint = int.Parse(Json_content[i]["Num"][0].ToString());
            long reward = long.Parse(Json_content[i]["Num"][1].ToString());
            Json_content[i]["lock"] = "1";
            if (int.Parse(Json_content[i]["times"].ToString()) > 0 && !sign)
            {
                sign = true;
                List_data_Current.Add(Json_content[i]);
                ProgressBar.GetComponent<ProcessBarSet>().ReflashBar(activePay, payPoint);
            }
            // If no tier had times above 0, the last tier becomes current. When the last tier is
            // itself the first with times above 0, sign is already true and this branch is
            // skipped, so it is never added twice.
            if (i == Json_content.Count - 1 && !sign)
            {
                List_data_Current.Add(Json_content[i]);
                ProgressBar.GetComponent<ProcessBarSet>().ReflashBar(activePay, payPoint);
            }
            List_data.Add(Json_content[i]);
        }
        showGrid(List_data_Current);
    }

    /// <summary>
    /// 清除grid
    /// </summary>
    private void clearGrid()
    {
        if (m_grid.transform.childCount == 0)
        {
            return;
        }
        // Destroy is deferred to the end of the frame, so childCount stays the same while this
        // loop runs and every child is reached. DetachChildren then empties the grid at once, so
        // Reposition and the new items do not count the old ones.
        for (int i = 0; i < m_grid.transform.childCount; i++)
        {
            UnityEngine.GameObject v_gridItem = m_grid.transform.GetChild(i).gameObject;
            GameObject.Destroy(v_gridItem);
        }
        m_grid.transform.DetachChildren();
        m_grid.Reposition();
    }

    /// <summary>
    /// 显示item
    /// </summary>
    /// <param name="_data"></param>
    private void showGrid(List<JsonData> _data)
    {
        // With fewer than two items, the slider is hidden and dragging is turned off.
        if (_data.Count < 2)
        {
            Slider.gameObject.SetActive(false);
            m_list.GetComponent<UIDraggablePanel>().enabled = false;
        }
        else
        {
            Slider.gameObject.SetActive(true);
            m_list.GetComponent<UIDraggablePanel>().enabled = true;
        }
        clearGrid();
        for (int i = 0; i < _data.Count; i++)
        {
            // If the activity JSON has no "pay" key, no items are created and the grid stays
            // empty.
            if (data.Contains("pay"))
            {
                CreateConsumePrefab(int.Parse(data["pay"].ToString()), _data[i], data.Contains("IsStone") ? data["IsStone"].ToString() : "");
            }
        }
        m_grid.Reposition();
        // Scrolls back to the start after each rebuild.
        ScrollBar.GetComponent<UIScrollBar>().scrollValue = 0;
    }

    /// <summary>
    /// 创建元素
    /// </summary>
    /// <param name="count"></param>
    /// <param name="data"></param>
    private void CreateConsumePrefab(int count, JsonData data, string IsStone)
    {

        GameObject newPrefab = Instantiate(ConsumePrefable);
        newPrefab.transform.parent = m_grid.transform;
        newPrefab.transform.localPosition = Vector3.zero;
        newPrefab.transform.localScale = Vector3.one;
        newPrefab.GetComponent<ConsumePrefableNewSkill>().initConsume(count, data, IsStone, AwardContent.ActivityType.RandPay);
    }

    /// <summary>
    /// 领奖后加载可领取的奖励
    /// </summary>
    public void onBtnCurrent()
    {
        RewardLabel_Current.gameObject.SetActive(true);
        RewardLabel_All.gameObject.SetActive(false);
        Btn_Current.gameObject.SetActive(false);
        Btn_All.gameObject.SetActive(true);

        showGrid(List_data_Current);
    }

    /// <summary>
    /// 显示所有奖励
    /// </summary>
    public void onBtnAll()
    {
        RewardLabel_Current.gameObject.SetActive(false);
        RewardLabel_All.gameObject.SetActive(true);
        Btn_Current.gameObject.SetActive(true);
        Btn_All.gameObject.SetActive(false);
        showGrid(List_data);
    }
}
