/*
 * Fills a recharge panel in one of two layouts. InitQuota writes a single entry into the fixed
 * award slots in `items` and the three labels. InitSinglPen goes through DeCode and instantiates
 * one PenPrefab row in m_grid per key of "Award". Both parse "Award" from a JSON string, pick the
 * icon by "IsStone" and show the StartDate–OverDate range. The color strings are NGUI color tags
 * placed in front of label text.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Collections;

public class SinglePenInterface : MonoBehaviour
{
    /// <summary>
    /// 单笔grid
    /// </summary>
    public UIGrid m_grid;

    /// <summary>
    /// 时间label
    /// </summary>
    public UILabel m_timeLabel;
    
    private GameObject m_objSinglePen;
    private GameObject m_objQuota;
    public GameObject m_quotaItem;
    public GameObject[] items;

    public UILabel m_leftLabel;
    public UILabel m_rightLabel;
    public UILabel m_count;
    public GameObject m_dimond;
    public GameObject m_bar;
    public UITexture m_texIcon;

    private string count;
    private bool m_bInit = false;

    /// <summary>
    /// 清除
    /// </summary>
    void Clear()
    {
        if (m_grid.transform.childCount == 0)
        {
            return;
        }
        else
        {
            for (int i = 0; i < m_grid.transform.childCount; i++)
            {
                GameObject v_gridItem = m_grid.transform.GetChild(i).gameObject;
                Destroy(v_gridItem);
            }
            m_grid.transform.DetachChildren();
            m_grid.Reposition();
        }
    }
    /// <summary>
    /// Hides every quota award slot before InitQuota shows the ones it needs. Unity also calls a
    /// MonoBehaviour method named Reset in the editor when the component is added or reset.
    /// </summary>
    void Reset()
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].activeInHierarchy)
            {
                items[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// NGUI color markup. Text that follows a tag is drawn in that color until another tag appears.
    /// </summary>
    string countColor = "[ffe371]";
    string normalColor = "[65faff]";
    string unuseColor = "[cdcdcd]";
    string whiteColor = "[ffffff]";
    public void InitQuota( JsonData data)
    {
        m_objQuota = Resources.Load<GameObject>("GUI/Activity/NewActive/ConsumePrefab");
        string isStone = data.Contains("IsStone") ? data["IsStone"].ToString() : "";
        Reset();
        string s_countColor = "";
        int times = int.Parse(data["times"].ToString());
        int amount = int.Parse(data["Amount"].ToString());
        // IsStone "1" shows a prop image. Any other value, including a missing key, loads the
        // diamond texture asynchronously, so the icon appears later.
        if (isStone == "1")
        {
            Common.LoadPropImg("00", m_texIcon);
        }
        else
        {
            ResourceSystem.LoadAsync("UIAtlas/common/textures/icon_dimond", (Object asset) =>
            {
               m_texIcon.mainTexture = asset as Texture;
            });
        }
        m_timeLabel.text = countColor + data["StartDate"].ToString() + " - " + data["OverDate"].ToString();
        // A positive remaining count is shown highlighted. Zero or a negative count is shown in
        // the unused grey.
        if (times>0)
        {
            s_countColor = countColor;
        }
        else
        {
            s_countColor = unuseColor;
        }
        JsonData award_content = JsonMapper.ToObject(data["Award"].ToString());
        // "Award" is a JSON array, and entry i fills items[i], so it must not have more entries
        // than there are slots.
        for (int i = 0; i < award_content.Count;i++ )
        {
            items[i].SetActive(true);
            items[i].GetComponent<CardAwardPrefab>().Init(award_content[i]);
        }
        // Amount 0 means unlimited whatever times holds. Otherwise, with amount 50 and times 2,
        // the ObtainTimes text is formatted with "[ffe371]2[ffffff]", and a negative times falls
        // through to unlimited.
        if (amount == 0)
        {
            m_rightLabel.text = LanguageSystem.Instance.IDTable.GetUIString("Activity_UnlimitedTimes");
        }
        else if (times >= 0)
        {
            m_rightLabel.text = string.Format(normalColor + LanguageSystem.Instance.IDTable.GetUIString("Activity_ObtainTimes"), s_countColor + times.ToString() + whiteColor);
        }
        else
        {
            m_rightLabel.text = LanguageSystem.Instance.IDTable.GetUIString("Activity_UnlimitedTimes");
        }
        m_dimond.SetActive(true); 
        m_leftLabel.text = normalColor + LanguageSystem.Instance.IDTable.GetUIString("Per_Recharge");
        m_count.text = normalColor + " " + amount + LanguageSystem.Instance.IDTable.GetUIString("Activity_AlsoAvailable");
    }

    public void InitSinglPen(JsonData data)
    {
        m_objSinglePen = Resources.Load<GameObject>("GUI/Activity/NewActive/PenPrefab");
        // The scroll position is reset before the rows are rebuilt.
        m_bar.GetComponent<UIScrollBar>().scrollValue =0;
        DeCode(data);
    }

    private void DeCode(JsonData data)
    {
        Clear();
        string isStone = data.Contains("IsStone") ? data["IsStone"].ToString() : "";

        count = "";
        int amount = int.Parse(data["Amount"].ToString());
        string m_countColor;
        if (amount>=0)
        {
            m_countColor = normalColor;
        }
        else
        {
            m_countColor = unuseColor;
        }
        // Read through LitJson's dictionary view, so "Award" must decode to a JSON object. Each
        // key becomes a row's count label, and its value becomes that row's award data.
        IDictionary dic = LitJson.JsonMapper.ToObject(data["Award"].ToString());
        foreach (string key in dic.Keys)
        {
            count = normalColor + key;
            // Every row gets the same amount and stone flag. Only the key and the award data
            // differ.
            CreateSinglePen( count, dic[key] as JsonData, amount, isStone);
        }
        m_grid.Reposition();
        m_timeLabel.text = countColor + data["StartDate"].ToString() + " - " + data["OverDate"].ToString();
    }

    private void CreateSinglePen( string count, JsonData data, int m_amount, string IsStone)
    {

        GameObject newPrefab = Instantiate(m_objSinglePen);
        newPrefab.transform.parent = m_grid.transform;
        newPrefab.transform.localPosition = Vector3.zero;
        newPrefab.transform.localScale = Vector3.one;
        newPrefab.GetComponent<SinglePenPrefab>().init(count, data, m_amount, IsStone);
    }
}
