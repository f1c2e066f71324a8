/*
 * Fills the continuous-payment activity panel. The upper grid holds cards for the Award tiers,
 * with a bar driven by days. The lower grid holds today's pay awards, with a bar comparing
 * TodayPay to Value. Init clears both grids through ResetItem before adding cards, and
 * CreateCardItem picks the prefab and card component for each award.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UI;

public class ContinuityInterface : MonoBehaviour {
    #region wid

    public UILabel activityTime;
    public GameObject m_topBarProcess;
    public GameObject m_downBarProcess;
    public UIGrid m_upGrid;
    public UIGrid m_downGrid;

    #endregion

    private GameObject cardPrefab;
    public void Init(JsonData data)
    {
        cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElementSkillNew"); 

        string startTime = data["StartDate"].ToString();
        string endTime = data["OverDate"].ToString();
        activityTime.text = startTime + " - " + endTime;

        // Award is a JSON string of an object whose keys must parse as integers; each key's card
        // list goes into the upper grid.
        IDictionary awards = JsonMapper.ToObject(data["Award"].ToString());
        int currentAPay = 0;
        int TIME = int.Parse(data["days"].ToString());
        ResetItem();
        foreach (string k in awards.Keys)
        {
            // Overwritten on each pass, so the bar receives the value of the last key iterated.
            currentAPay = int.Parse(k.ToString());
            JsonData awardInfoA = awards[k] as JsonData;
            for (int i = 0; i < awardInfoA.Count; i++)
            {
                CreateCardItem(awardInfoA[i], m_upGrid.transform);
            }
            m_upGrid.Reposition();
        }
        m_topBarProcess.GetComponent<ProcessBarSet>().ReflashBarContinuity(TIME, currentAPay);

        JsonData todataAward = data["TodayPayAward"];
        for (int j = 0; j < todataAward.Count; j++)
        {
            CreateCardItem(todataAward[j], m_downGrid.transform);
        }
        m_downGrid.Reposition();

        int curent = int.Parse(data["TodayPay"].ToString());
        int pres = int.Parse(data["Value"].ToString());

        // Set before ReflashBar so that the refresh sees it.
        m_downBarProcess.GetComponent<ProcessBarSet>().isDiamon = true;
        m_downBarProcess.GetComponent<ProcessBarSet>().ReflashBar(curent, pres);
    }

    /// <summary>
    /// 创建小卡片
    /// </summary>
    /// <param name="data"></param>
    /// <param name="parent"></param>
    private void CreateCardItem(JsonData data, Transform parent)
    {
        bool m_30Day = false;
        // Only a Level of exactly 10 uses the plain CardElement prefab with CardAwardPrefab. Any
        // other level, or no Level at all, uses the SkillNew prefab and component.
        if (data.Contains("Level"))
        {
            if (int.Parse(data["Level"].ToString()) == 10)
            {
                cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElement");
                m_30Day = true;
            }
            else
            {
                cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElementSkillNew"); 
            }
        }
        else
        {
            cardPrefab = Resources.Load<GameObject>("GUI/Activity/NewActive/CardElementSkillNew"); 
        }
        GameObject prefab = GameObject.Instantiate(cardPrefab);
        prefab.transform.parent = parent;
        prefab.transform.localScale = Vector3.one;
        prefab.transform.localPosition = Vector3.zero;

        if (m_30Day)
        {
            prefab.GetComponent<CardAwardPrefab>().Init(data);
        }
        else
        {
            prefab.GetComponent<CardAwardPrefabSkillNew>().Init(data);
        }
    }
    /// <summary>
    /// 重绘界面
    /// </summary>
    private void ResetItem()
    {
        // Deferred Destroy keeps childCount fixed during each loop, and DetachChildren empties
        // each grid at once.
        for (int i = 0; i < m_upGrid.transform.childCount; i++)
        {
            Destroy(m_upGrid.transform.GetChild(i).gameObject);
        }
        m_upGrid.transform.DetachChildren();
        m_upGrid.Reposition();
        for (int i = 0; i < m_downGrid.transform.childCount; i++)
        {
            Destroy(m_downGrid.transform.GetChild(i).gameObject);
        }
        m_downGrid.transform.DetachChildren();
        m_downGrid.Reposition();


    }
}
