/*
 * Renders one exchange store entry from parsed server JSON and reports clicks on it.
 * ExchangeStoreItemData wraps an entry's JsonData. It copies the award list and the cost map at
 * construction and reads every other field from the JSON on each property access. Refresh takes
 * that data, picks a status badge, fills up to three cost slots and shows the first award through
 * a CommonReward that it creates only once. CostCondition lets a caller test an entry against a
 * list of cost filter toggles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ExchangeStoreItem : MonoBehaviour
{
    /// <summary>
    /// Sprite names for the status badge: green for coming on sale, red for sold out, yellow for
    /// leaving soon and grey for withdrawn.
    /// </summary>
    const string willOn = "biaoti_lv";
    const string sellOut = "biaoti_hong";
    const string willOff = "biaoti_huang";
    const string off = "biaoti_hui";

    public UILabel mLabName;
    public Transform mStateParent;
    public UIGrid mGirdCoin;
    public Transform mRewardParent;
    private CommonReward reward;

    private ExchangeStoreItemData Data;
    private Action<ExchangeStoreItemData> ClickHandle;

    public GameObject[] m_coinList;

    /// <summary>
    /// Can be called again on the same row with new data. The badge, the cost slots and the reward
    /// are all rewritten in place.
    /// </summary>
    public void Refresh(ExchangeStoreItemData _data, Action<ExchangeStoreItemData> _clickHandle)
    {
        Data = _data;
        // Only the first handler is kept. Handlers passed in later refreshes are ignored.
        if (ClickHandle == null)
        {
            ClickHandle = _clickHandle;
        }

        mLabName.text = Data.Title;

        //Status 1: 售卖; 2:即将下架; 3:已经下架; 4:即将上架; ...
        mStateParent.gameObject.SetActive(true);
        // Order sets precedence: statuses 3 and 4 win over sold out, and sold out wins over
        // statuses 1 and 2. For example, Times 5 with ExchangeTimes 5 gives RemainNum 0, which
        // shows the red badge unless the status is 3 or 4. Unlimited entries report -1, so they
        // never read as sold out. With any other status and stock left, no branch runs and the
        // badge stays visible with whatever it showed before.
        if (Data.Status == 3)
        {
            mStateParent.GetComponentInChildren<UISprite>().spriteName = off;
            mStateParent.GetComponentInChildren<UILabel>().text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_off");
        }
        else if (Data.Status == 4)
        {
            mStateParent.GetComponentInChildren<UISprite>().spriteName = willOn;
            mStateParent.GetComponentInChildren<UILabel>().text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_willon");
        }
        else if (Data.RemainNum == 0)
        {
            mStateParent.GetComponentInChildren<UISprite>().spriteName = sellOut;
            mStateParent.GetComponentInChildren<UILabel>().text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_sellout");
        }
        else if (Data.Status == 1)
        {
            mStateParent.gameObject.SetActive(false);
        }
        else if (Data.Status == 2)
        {
            mStateParent.GetComponentInChildren<UISprite>().spriteName = willOff;
            mStateParent.GetComponentInChildren<UILabel>().text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_willoff");
        }

        // Every slot is hidden first so that costs from a previous refresh do not stay visible
        // when this entry has fewer.
        for (int i = 0; i < m_coinList.Length; i++)
        {
            m_coinList[i].SetActive(false);
        }

        int index = 0;
        //Money
        foreach (KeyValuePair<string, int> pair in Data.Conditions)
        {
            // At most three costs are shown.
            if (index > 2)
            {
                break;
            }
            // Slots follow the dictionary's enumeration order. m_coinList needs at least as many
            // entries as shown costs, up to three.
            m_coinList[index].SetActive(true);
            if (pair.Key == "88")
            {
                Common.LoadPropImg("00", m_coinList[index].GetComponentInChildren<UITexture>());
            }
            else
            {
                Common.LoadPropImg(pair.Key, m_coinList[index].GetComponentInChildren<UITexture>());
            }
            m_coinList[index].GetComponentInChildren<UILabel>().text = pair.Value.ToString();

            index++;
        }
        // Re-layout runs after the slots are toggled so that the grid packs only the active ones.
        mGirdCoin.Reposition();

        // The reward view is created under mRewardParent once and reused by later refreshes.
        if (reward == null)
        {
            var rewardObj = CommonReward.CreatReward(mRewardParent);
            reward = rewardObj.GetComponent<CommonReward>();
            reward.transform.localPosition = Vector3.zero;
        }
        // When there are several awards and the first has AwardType "4", the award count is
        // written into the first entry's CardNum. For example, three awards set CardNum to 3. This
        // changes the shared JsonData itself, and only AwardList[0] is displayed.
        if (Data.AwardList.Count > 1 && Data.AwardList[0]["AwardType"].ToString() == "4")
        {
            Data.AwardList[0]["CardNum"] = Data.AwardList.Count;
        }
        reward.Init(Data.AwardList[0], false);
    }

    public void OnClicked()
    {
        ClickHandle?.Invoke(Data);
    }
}

/// <summary>
/// Wraps one store entry's JSON. Fields other than the award list and the conditions are read from
/// Data on every access.
/// </summary>
public class ExchangeStoreItemData
{
    public JsonData Data;
    public List<JsonData> AwardList;
    public Dictionary<string, int> Conditions;

    /// <summary>
    /// A null argument leaves Data, AwardList and Conditions all null. AwardList is built only when
    /// "AwardList" is a JSON array. Conditions is built only when "ConditionList" is present and
    /// non-null.
    /// </summary>
    public ExchangeStoreItemData(JsonData _data)
    {
        if (_data == null)
            return;
        Data = _data;

        if (Data.Contains("AwardList") && Data["AwardList"].IsArray)
        {
            AwardList = new List<JsonData>();
            for (int i = 0; i < Data["AwardList"].Count; i++)
            {
                JsonData data = Data["AwardList"][i];
                AwardList.Add(data);
            }
        }

        if (Data.Contains("ConditionList"))
        {
            JsonData conditionList = Data["ConditionList"];
            if (conditionList != null)
            {
                Conditions = new Dictionary<string, int>();
                // The condition object is walked as a dictionary from cost item id to amount. Each
                // value is parsed from its text form, so a non-numeric value throws
                // FormatException.
                System.Collections.IDictionary dictionary = conditionList;
                foreach (object key in dictionary.Keys)
                {
                    string itemID = key.ToString();
                    int itemNum = int.Parse(dictionary[key].ToString());
                    Conditions.Add(itemID, itemNum);
                }
            }
        }
    }

    public string ID
    {
        get { return Data["Id"].ToString(); }
    }

    public string Title
    {
        get { return Data["Title"].ToString(); }
    }

    public string StartTime
    {
        get { return Data["StartTime"].ToString(); }
    }

    public string EndTime
    {
        get { return Data["EndTime"].ToString(); }
    }

    /// <summary>
    /// Times is the exchange limit. It is parsed from text on each read, as are ExchangeTimes and
    /// Status.
    /// </summary>
    public int Times
    {
        get { return int.Parse(Data["Times"].ToString()); }
    }

    public string EndTimeToString
    {
        get { return Data["EndTimeToString"].ToString(); }
    }

    public string StartTimeToString
    {
        get { return Data["StartTimeToString"].ToString(); }
    }

    public int ExchangeTimes
    {
        get { return int.Parse(Data["ExchangeTimes"].ToString()); }
    }

    /// <summary>
    /// The status comes from the "goodStatus" field. Refresh handles values 1 to 4.
    /// </summary>
    public int Status
    {
        get { return int.Parse(Data["goodStatus"].ToString()); }
    }
    // times =0 时不限量
    public int RemainNum
    {
        // -1 means unlimited. Otherwise the result is the limit minus the exchanges used: Times 10
        // with ExchangeTimes 3 gives 7.
        get
        {
            if(Times == 0)
            {
                return -1;
            }
            else
            {
                return Times - ExchangeTimes;
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any checked toggle's index maps to a cost id present in Conditions.
    /// Indexes 0 to 5 map to ids 503, 504, 505, 506, 88 and 514, and toggles beyond index 5 never
    /// match. For example, toggles [false, true] with a "504" cost give true. The result is false
    /// when no toggle is checked, and Conditions must be non-null.
    /// </summary>
    public bool CostCondition(List<bool> _costCondition)
    {
        for (int i = 0; i < _costCondition.Count; i++)
        {
            if(_costCondition[i] == true)
            {
                if (i == 0 && Conditions.ContainsKey("503"))
                {
                    return true;
                }
                if (i == 1 && Conditions.ContainsKey("504"))
                {
                    return true;
                }
                if (i == 2 && Conditions.ContainsKey("505"))
                {
                    return true;
                }
                if (i == 3 && Conditions.ContainsKey("506"))
                {
                    return true;
                }
                if (i == 4 && Conditions.ContainsKey("88"))
                {
                    return true;
                }
                if (i == 5 && Conditions.ContainsKey("514"))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
