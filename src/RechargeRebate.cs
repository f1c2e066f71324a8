/*
 * Builds one tab button for each recharge activity held by UserActivity, then highlights the
 * chosen tab and shows the panel that matches it. Enter rebuilds the whole list in a fixed group
 * order: single-pen entries, then RandPay entries (taken from m_accumulativePen), then quota and
 * continuity. It then selects the first button. Each button receives this gameObject through
 * Pay_Init. ChangeSelect stores the selection, repaints every tab and sends the JSON to the panel
 * for its type. The static currentBtnType is shared with SinglePenPrefab, which reads it while
 * building rows.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;
using LitJson;

public class RechargeRebate : MonoBehaviour
{
    /// <summary>
    /// 单笔充值
    /// </summary>
    public GameObject m_singlePen;

    public GameObject m_payWelfare;//充值福利
    public GameObject m_continuity;
    public GameObject m_quota;
    public GameObject m_bigBtnPrefab;
    public GameObject m_randPay;

    /// <summary>
    /// parent
    /// </summary>
    public Transform m_parent;

    /// <summary>
    /// Static so that SinglePenPrefab.init can read it. Each On*Click handler sets it before
    /// initialising its panel, so rows see the new type.
    /// </summary>
    public static AwardContent.ActivityType currentBtnType;
    public UIGrid m_list;
    private bool m_bInit = false;
    public bool hasNews;

    GameObject currentGameObject;
    /// <summary>
    /// Buttons in creation order. Enter selects index 0, and RefalshBG repaints all of them.
    /// </summary>
    private List<GameObject> m_Buttons = new List<GameObject>();

    public void Enter()
    {
        // These locals share names with the panel fields. Within Enter they are JsonData lists,
        // not GameObjects.
        JsonData m_singlePen = UserActivity.Instance.m_sinlePen;
        JsonData m_continuity = UserActivity.Instance.m_continuity;
        JsonData m_quota = UserActivity.Instance.m_quota;
        JsonData m_randPay = UserActivity.Instance.m_accumulativePen;
        // The old buttons are destroyed here, so the list that tracks them is cleared too and
        // stale entries are not compared by RefalshBG.
        Clear();
        m_Buttons.Clear();
        // Requires the parent object to carry an ActiveInterface component.
        gameObject.transform.parent.GetComponent<ActiveInterface>().UpdateInterface();
        if (m_singlePen.Count > 0)
        {
            int count1 = 0;
            for (; count1 < m_singlePen.Count; count1++)
            {
                GameObject newPrefab = Instantiate(m_bigBtnPrefab);
                newPrefab.transform.parent = m_list.gameObject.transform;
                newPrefab.transform.localPosition = Vector3.zero;
                newPrefab.transform.localScale = Vector3.one;
                // Zero-padded to five digits, so index 7 becomes "00007". The other groups use
                // three digits or no padding.
                newPrefab.name = count1.ToString("00000");

                newPrefab.GetComponent<BigTitleBtnSet>().Pay_Init(false, false, m_singlePen[count1], this.gameObject);
                newPrefab.GetComponent<BigTitleBtnSet>().type = AwardContent.ActivityType.SinglPen;
                // RefalshBG compares this id to decide which tab is highlighted.
                newPrefab.GetComponent<BigTitleBtnSet>().m_ActivityId = m_singlePen[count1]["ActivityId"].ToString();
                newPrefab.GetComponent<BigTitleBtnSet>().currentJsondata = m_singlePen[count1];
                m_Buttons.Add(newPrefab);
            }
        }
        if (m_randPay != null)
        {
            int count = 0;
            for (; count < m_randPay.Count; count++)
            {
                GameObject newPrefab = Instantiate(m_bigBtnPrefab);
                newPrefab.transform.parent = m_list.gameObject.transform;
                newPrefab.transform.localPosition = Vector3.zero;
                newPrefab.transform.localScale = Vector3.one;
                newPrefab.name = count.ToString("000");

                newPrefab.GetComponent<BigTitleBtnSet>().Pay_Init(false, false, m_randPay[count], this.gameObject);
                newPrefab.GetComponent<BigTitleBtnSet>().type = AwardContent.ActivityType.RandPay;
                newPrefab.GetComponent<BigTitleBtnSet>().m_ActivityId = m_randPay[count]["ActivityId"].ToString();
                newPrefab.GetComponent<BigTitleBtnSet>().currentJsondata = m_randPay[count];

                m_Buttons.Add(newPrefab);
            }
        }
        if (m_quota != null)
        {
            for (int count = 0; count < m_quota.Count; count++)
            {
                GameObject newPrefab = Instantiate(m_bigBtnPrefab);
                newPrefab.transform.parent = m_list.gameObject.transform;
                newPrefab.transform.localPosition = Vector3.zero;
                newPrefab.transform.localScale = Vector3.one;
                newPrefab.name = count.ToString();
                JsonData currentData = m_quota[count];
                newPrefab.GetComponent<BigTitleBtnSet>().Pay_Init(false, false, currentData, this.gameObject);
                newPrefab.GetComponent<BigTitleBtnSet>().type = AwardContent.ActivityType.Quota;
                newPrefab.GetComponent<BigTitleBtnSet>().m_ActivityId = currentData["ActivityId"].ToString();
                newPrefab.GetComponent<BigTitleBtnSet>().currentJsondata = currentData;

                m_Buttons.Add(newPrefab);
            }
        }


        if (m_continuity.Count > 0)
        {
            int count2 = 0;
            for (; count2 < m_continuity.Count; count2++)
            {
                GameObject newPrefab = Instantiate(m_bigBtnPrefab);
                newPrefab.transform.parent = m_list.gameObject.transform;
                newPrefab.transform.localPosition = Vector3.zero;
                newPrefab.transform.localScale = Vector3.one;
                newPrefab.name = count2.ToString("000");

                newPrefab.GetComponent<BigTitleBtnSet>().Pay_Init(false, false, m_continuity[count2], this.gameObject);
                newPrefab.GetComponent<BigTitleBtnSet>().type = AwardContent.ActivityType.Continuity;
                newPrefab.GetComponent<BigTitleBtnSet>().m_ActivityId = m_continuity[count2]["ActivityId"].ToString();
                newPrefab.GetComponent<BigTitleBtnSet>().currentJsondata = m_continuity[count2];
                m_Buttons.Add(newPrefab);
            }
        }
        m_list.Reposition();

        // With no activities, nothing is selected, and the panels under m_parent keep their
        // previous visibility.
        if (m_Buttons.Count > 0)
        {
            ChangeSelect(m_Buttons[0].GetComponent<BigTitleBtnSet>().m_ActivityId, m_Buttons[0].GetComponent<BigTitleBtnSet>().type, m_Buttons[0].GetComponent<BigTitleBtnSet>().currentJsondata);
        }






    }

    struct mySelection
    {
        public string activityId;
        public AwardContent.ActivityType type;
    };
    mySelection m_selection;
    /// <summary>
    /// The selection is stored before RefalshBG runs because the highlight is read from
    /// m_selection. Types that no case below handles only update the highlight.
    /// </summary>
    public void ChangeSelect(string actitivityId, AwardContent.ActivityType type, JsonData data)
    {

        m_selection.activityId = actitivityId;
        m_selection.type = type;

        RefalshBG();

        switch (type)
        {
            case AwardContent.ActivityType.SinglPen:
                OnSinglePenClick(data);
                break;
            case AwardContent.ActivityType.Continuity:
                OnContinuityClick(data);
                break;
            case AwardContent.ActivityType.Quota:
                OnQuotaClick(data);
                break;

            case AwardContent.ActivityType.PayWelfare:
                OnPayWelfareClick();
                break;
            case AwardContent.ActivityType.RandPay:
                OnRandPayClick(data);
                break;

            default:
                break;
        }


    }

    private void RefalshBG()
    {
        if (m_Buttons.Count == 0)
        {
            return;
        }
        for (int count = 0; count < m_Buttons.Count; count++)
        {
            // Matches on activity id alone, so buttons in different groups that share an id are
            // all highlighted.
            if (m_Buttons[count].GetComponent<BigTitleBtnSet>().m_ActivityId == m_selection.activityId)
            {
                m_Buttons[count].GetComponent<BigTitleBtnSet>().m_btn.gameObject.GetComponent<UISprite>().spriteName = "dayeqian_xuanzhong";
            }
            else
            {
                m_Buttons[count].GetComponent<BigTitleBtnSet>().m_btn.gameObject.GetComponent<UISprite>().spriteName = "dayeqian_weixuanzhong";
            }
        }
    }
    public void OnRandPayClick(JsonData data)
    {
        // currentGameObject must be set before Reflash, which keeps this panel by name.
        // currentBtnType is set before setData so the panel sees the new type.
        currentGameObject = m_randPay;
        m_randPay.SetActive(true);
        Reflash();
        currentBtnType = AwardContent.ActivityType.RandPay;
        m_randPay.GetComponent<RandPayInterface>().setData(data);
    }
    public void OnSinglePenClick(JsonData data)
    {
        currentGameObject = m_singlePen;
        m_singlePen.SetActive(true);
        Reflash();
        // Must come before InitSinglPen, because each SinglePenPrefab row checks currentBtnType
        // while it is built.
        currentBtnType = AwardContent.ActivityType.SinglPen;
        m_singlePen.GetComponent<SinglePenInterface>().InitSinglPen(data);
    }
    /// <summary>
    /// 点击了连续充值
    /// </summary>
    public void OnContinuityClick(JsonData data)
    {
        currentGameObject = m_continuity;
        m_continuity.SetActive(true);
        Reflash();
        currentBtnType = AwardContent.ActivityType.Continuity;
        m_continuity.GetComponent<ContinuityInterface>().Init(data);
    }

    /// <summary>
    /// 充值福利
    /// </summary>
    public void OnPayWelfareClick()
    {
    }
    /// <summary>
    /// 点击了限额充值
    /// </summary>
    public void OnQuotaClick(JsonData data)
    {
        currentGameObject = m_quota;
        m_quota.SetActive(true);
        Reflash();
        currentBtnType = AwardContent.ActivityType.Quota;
        // The quota panel uses the same SinglePenInterface component as single pen, but fills it
        // through InitQuota.
        m_quota.GetComponent<SinglePenInterface>().InitQuota(data);
    }


    /// <summary>
    /// Only hides panels. A child whose name equals the current panel's name is left as it is, and
    /// the caller is responsible for activating the current panel.
    /// </summary>
    public void Reflash()
    {
        var childCount = m_parent.childCount;
        for (int count = 0; count < childCount; count++)
        {
            if (!currentGameObject.name.Equals(m_parent.GetChild(count).name))
            {
                m_parent.GetChild(count).gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 清除grid
    /// </summary>
    void Clear()
    {
        if (m_list.transform.childCount == 0)
        {
            return;
        }
        else
        {
            // Destroy is deferred, so the index loop reaches every child. DetachChildren clears
            // the grid immediately so that Reposition sees it empty.
            for (int i = 0; i < m_list.transform.childCount; i++)
            {
                GameObject v_gridItem = m_list.transform.GetChild(i).gameObject;
                Destroy(v_gridItem);
            }
            m_list.transform.DetachChildren();
            m_list.Reposition();
        }
    }

}
