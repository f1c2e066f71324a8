/*
 * Shows one consumption activity as a grid of reward tiers, with a toggle between the current tier
 * and all tiers. setData splits the activity's Content into two lists and refreshes the progress
 * bar. showGrid rebuilds the grid from either list. onBtnCurrent and onBtnAll only swap the labels
 * and buttons and then reuse those lists, so setData must have run before either button is used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using System.Linq;

public class ConsumeContent : MonoBehaviour
{
    #region wid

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

    #endregion

    private JsonData data;
    private List<JsonData> List_data;
    private List<JsonData> List_data_Current;
    private bool payOnActive;
    public GameObject m_list;
    /// <summary>
    /// Each call starts in the "current" view, which is why the All button is the one made visible.
    /// </summary>
    public void setData(JsonData _data)
    {
        RewardLabel_Current.gameObject.SetActive(true);
        RewardLabel_All.gameObject.SetActive(false);
        data = _data;
        ActiveTime.text = _data["Start_time"].ToString() + "-" + _data["End_time"].ToString();
        Btn_Current.gameObject.SetActive(false);
        Btn_All.gameObject.SetActive(true);
        string content = data["Content"].ToString();
        // If the activity has no pay key, this stays 0 and the bar is refreshed with 0.
        int pay = 0;
        if (data.Contains("pay"))
        {
            pay = int.Parse(data["pay"].ToString());
        }
        // Content arrives as a JSON string holding an array of tiers; each tier's Num[0] is passed
        // to the bar as the target against pay.
        JsonData data1 = JsonMapper.ToObject(content);
        List_data = new List<JsonData>();
        List_data_Current = new List<JsonData>();
        bool catchCurrent = false;
        // The current tier is the first entry whose times is above 0, or the last entry if none
        // is; catchCurrent keeps it to one. Example: times 0, 2, 1 picks index 1, and times 0, 0,
        // 0 picks index 2. An empty Content leaves both lists empty and the bar untouched.
        for (int i = 0; i < data1.Count; i++)
        {
            int needpay = int.Parse(data1[i]["Num"][0].ToString());
            int needpay2 = int.Parse(data1[i]["Num"][1].ToString());

            // Every tier is marked "1", which the tile reads as the state that keeps its mask
            // hidden.
            data1[i]["lock"] = "1";

            if (int.Parse(data1[i]["times"].ToString()) > 0 && !catchCurrent)
            {
                catchCurrent = true;
                List_data_Current.Add(data1[i]);
                ProgressBar.GetComponent<ProcessBarSet>().ReflashBar(pay, needpay);
            }

            if (i == data1.Count - 1 && !catchCurrent)
            {
                catchCurrent = true;
                List_data_Current.Add(data1[i]);
                ProgressBar.GetComponent<ProcessBarSet>().ReflashBar(pay, needpay);
            }

            List_data.Add(data1[i]);
        }
        showGrid(List_data_Current);
    }

    private void clearGrid()
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink inside the
        // loop. DetachChildren then drops the old tiles at once, so Reposition and the new tiles
        // do not see them.
        if (m_grid.transform.childCount == 0)
        {
            return;
        }
        for (int i = 0; i < m_grid.transform.childCount; i++)
        {
            Destroy(m_grid.transform.GetChild(i).gameObject);
        }
        m_grid.transform.DetachChildren();
        m_grid.Reposition();
    }
    private void showGrid(List<JsonData> _data)
    {
        // With nothing to show, the slider is hidden and dragging is turned off.
        if (_data.Count < 1)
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
            // Tiles are created only when the activity has a pay key; without it the grid stays
            // empty even for a non-empty list.
            if (data.Contains("pay"))
            {
                CreateConsumePrefab(int.Parse(data["pay"].ToString()), _data[i], data.Contains("IsStone") ? data["IsStone"].ToString() : "");
            }
        }
        m_grid.Reposition();
        ScrollBar.GetComponent<UIScrollBar>().scrollValue = 0;
    }
    void CreateConsumePrefab(int count, JsonData data,string isStore)
    {
        var prefab = Instantiate(ConsumePrefable);
        prefab.transform.parent = m_grid.transform;
        // Position and scale are reset after parenting so that the grid alone decides the layout.
        prefab.transform.localPosition = Vector3.zero;
        prefab.transform.localScale = Vector3.one;

        var consume_data = prefab.GetComponent<ConsumePrefableNewSkill>();
        consume_data.initConsume(count, data, isStore, AwardContent.ActivityType.Cosumptive_Consume);
    }
    public void onBtnCurrent()
    {
        RewardLabel_Current.gameObject.SetActive(true);
        RewardLabel_All.gameObject.SetActive(false);
        Btn_Current.gameObject.SetActive(false);
        Btn_All.gameObject.SetActive(true);
        showGrid(List_data_Current);
    }
    public void onBtnAll()
    {
        RewardLabel_Current.gameObject.SetActive(false);
        RewardLabel_All.gameObject.SetActive(true);
        Btn_Current.gameObject.SetActive(true);
        Btn_All.gameObject.SetActive(false);
        showGrid(List_data);
    }
}
