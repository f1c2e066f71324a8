/*
 * Builds an exchange page: material slots that show needed against owned counts, a grid of
 * CollectionCardPrefab entries, and a tip that moves up and down. ReflashSkillExchange runs
 * ReflashPanel and Clear first, fills materials from "Condition", then one card per "Exchange"
 * value. With more than one card, showDownTips starts a loop: TipsDown springs the tip down,
 * TipsUp springs it back, and TipsUpFinish calls TipsDown again until the bottom check passes.
 */
using UnityEngine;
using LitJson;
using System.Collections;

public class SkillExchangeSet : MonoBehaviour
{

    /// <summary>
    /// label_time
    /// </summary>
    public UILabel m_timeLabel;

    /// <summary>
    /// rewardcount
    /// </summary>
    public UILabel m_rewardCount;

    /// <summary>
    /// 兑换卡牌prefab
    /// </summary>
    public GameObject m_exchangeCardPrefab;

    public UIGrid m_grid;

    public UIGrid m_materilGrid;

    /// <summary>
    /// 用id来判定是否是同个活动，如果是同个活动则不reset条目
    /// </summary>
    [HideInInspector]
    public string m_activityId;
    [HideInInspector]
    public UnityEngine.GameObject[] m_materials;
    /// <summary>
    /// False only when times is 0. A value of -1 or any positive count allows rewards.
    /// </summary>
    private bool isCanReward = false;
    public GameObject m_list;
    public UIScrollBar m_bar;
    public GameObject m_tips;
    /// <summary>
    /// The tip moves between y 10 (upPos) and y 0 (downPos).
    /// </summary>
    private Vector3 upPos = new Vector3(0, 10, 0);
    private Vector3 downPos = new Vector3(0, 0, 0);
    /// <summary>
    /// Once set to true, it stays true until showDownTips resets it, which hides the tip and ends
    /// the loop.
    /// </summary>
    private bool showButtomItem = false;

    /// <summary>
    /// 刷新技能兑换页面
    /// </summary>
    /// <param name="data"></param>
    public void ReflashSkillExchange(JsonData data)
    {
        // ReflashPanel rebuilds m_materials and hides every slot, so only slots named by Condition
        // are shown again.
        ReflashPanel();
        Clear();
        m_activityId = data["ActivityId"].ToString();
        m_timeLabel.text = "[ffe371]" + data["StartDate"].ToString() + " - " + data["OverDate"].ToString();
        int times = int.Parse(data["times"].ToString());
        
        string numTip = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_NumTip"), times);
        m_rewardCount.text = numTip;
        // A times of -1 is rewritten as unlimited text only for "chs" and "en". Other languages
        // keep the tip formatted with -1.
        if (times == -1)
        { 
            if(GameClient.Instance.m_strLanguage == "chs")
            {
                m_rewardCount.text = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_NumTip"), "不限");
            }
            else if(GameClient.Instance.m_strLanguage == "en")
            {
                m_rewardCount.text = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_NumTip"), "unlimited");
            }
        }
        if (times == 0)
        {
            isCanReward = false;
        }
        else
        {
            isCanReward = true;
        }
        JsonData condition_json = data["Condition"];
        JsonData mycardList = data["UserCardInfo"];
        IDictionary dicCard = data["cardNum"];
        IDictionary dicItem = data["propNum"];
        // Condition entry j uses slot j, so there must be no more entries than children in
        // m_materilGrid.
        for (int j = 0; j < condition_json.Count; j++)
        {
            m_materials[j].SetActive(true);
            int count = 0;
            count = int.Parse(condition_json[j]["Num"].ToString());
            if (condition_json[j].Contains("CardId"))
            {
                int mycount = 0;
                string id = condition_json[j]["CardId"].ToString();
                // Owned count comes from cardNum, where keys are unique, so at most one key
                // matches and a missing card gives 0. For example, CardId "12" with Num 3 and
                // cardNum {"12":1} calls v_Init("12", 3, 1, false, false).
                if (dicCard.Count !=0)
                {
                    foreach (DictionaryEntry item in dicCard)
                    {
                        string tempId = item.Key as string;
                        if (tempId.Equals(id))
                        {
                            if (mycount >0)
                            {
                                mycount = mycount + int.Parse(dicCard[tempId].ToString());
                            }
                            else
                            {
                                mycount = int.Parse(dicCard[tempId].ToString());
                            }
                        }
                    }
                }
                m_materials[j].GetComponent<CardMaterialItem>().v_Init(id, count, mycount, false, false);
            }
            else if (condition_json[j].Contains("PropId"))
            {
                int mycount = 0;
                string id = condition_json[j]["PropId"].ToString();
                if(dicItem.Count!=0)
                {
                    foreach (DictionaryEntry item in dicItem)
                    {
                        string tempId = item.Key as string;
                        if (tempId.Equals(id))
                        {
                            if (mycount > 0)
                            {
                                mycount = mycount + int.Parse(dicItem[tempId].ToString());
                            }
                            else
                            {
                                mycount = int.Parse(dicItem[tempId].ToString());
                            }
                        }
                    }
                }
                m_materials[j].GetComponent<CardMaterialItem>().InitByItem(id, count, mycount, false, false);
            }
        }
        JsonData exchange_json = data["Exchange"];
        JsonData collection_json = data["UserCardInfo"];
        m_bar.scrollValue = 0;
        // "Exchange" is walked as an object, and each value becomes one card. The user card info
        // and activity id are assigned before Init, so Init can use them.
        foreach (DictionaryEntry item in (IDictionary)exchange_json)
        {
            JsonData temp = item.Value as JsonData;
            GameObject newPrefab = Instantiate(m_exchangeCardPrefab);
            newPrefab.transform.parent = m_grid.transform;
            newPrefab.transform.localPosition = Vector3.zero;
            newPrefab.transform.localScale = Vector3.one;
            newPrefab.GetComponent<CollectionCardPrefab>().m_userCardInfo = collection_json;
            newPrefab.GetComponent<CollectionCardPrefab>().m_activityId = m_activityId;
            newPrefab.GetComponent<CollectionCardPrefab>().Init(temp, isCanReward, data);
        }
        m_grid.Reposition();
        // Counts only the new cards, because Clear detached the old ones even though their
        // destruction is deferred.
        if (m_grid.transform.childCount > 1)
        {
            showDownTips();
        }
        else
        {
            m_tips.SetActive(false);
        }
    }
    /// <summary>
    /// 清除grid
    /// </summary>
    private void Clear()
    {
        // Does not reposition. ReflashSkillExchange calls Reposition after adding the new cards.
        if (m_grid.transform.childCount > 0)
        {
            for (int i = 0; i < m_grid.transform.childCount; i++)
            {
                GameObject v_gridItem = m_grid.transform.GetChild(i).gameObject;
                Destroy(v_gridItem);
            }
            m_grid.transform.DetachChildren();
        }
    }
    public void ReflashPanel()
    {
        m_materials = new GameObject[m_materilGrid.transform.childCount];
        for (int i = 0; i < m_materilGrid.transform.childCount; i++)
        {
            m_materials[i] = m_materilGrid.transform.GetChild(i).gameObject;
            if (m_materilGrid.transform.GetChild(i).gameObject.activeInHierarchy)
            {
                m_materilGrid.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void showDownTips()
    {
        showButtomItem = false;
        TipsDown();
    }
    public void TipsDown()
    {
        // With 4 cards this is 190*4-190 = 570, and with 1 card it is 0. The tip hides once the
        // grid parent's local y reaches that value.
        int childHeight = 190 * m_grid.transform.childCount - 190;
        if (m_grid.transform.parent.transform.localPosition.y >=childHeight )
        {
            showButtomItem = true;
        }
        if (showButtomItem)
        {
            m_tips.SetActive(false);
        }
        else
        {
            m_tips.SetActive(true);
            m_tips.transform.localPosition = upPos;
            // When this down spring finishes, TipsUp starts the up spring, whose finish calls
            // TipsDown again, so the check repeats on every bounce.
            SpringPosition.Begin(m_tips, downPos, 40).onFinished = TipsUp;
        }
    }
    public void TipsUp(SpringPosition sp)
    {
        // Returns to upPos with strength 25, lower than the 40 of the down spring.
        SpringPosition.Begin(m_tips, upPos, 25).onFinished = TipsUpFinish;
    }
    public void TipsUpFinish(SpringPosition sp)
    {
        TipsDown();
    }
}
