/*
 * Turns the exchange-store server reply into shelf lists and a per-currency index, then gives the
 * UI a filtered, sorted item list. The constructor splits the "on" shelves into will-off, normal
 * and sold-out lists. It keeps the "coming" and "off" shelves as parsed, and indexes on and coming
 * shelves under every cost key they use. getItemList stores the chosen sort type in a field before
 * sorting, because SortItem is passed to List.Sort as a Comparison and reads that field instead of
 * a parameter. propNum reads held amounts from the stored "props" node.
 */
using System.Collections.Generic;
using LitJson;
using UI;

public class ExchangeStoreData
{
    List<ExchangeStoreItemData> WillOffList;
    List<ExchangeStoreItemData> normalList;
    List<ExchangeStoreItemData> sellOutList;
    List<ExchangeStoreItemData> willOnList;
    List<ExchangeStoreItemData> offList;
    Dictionary<string, List<ExchangeStoreItemData>> goodsCategory; //key:propId,value:List<ExchangeStoreItemData>.
    JsonData props; //存放店铺道具数量.
    /// <summary>
    /// Set by getItemList just before its sorts; SortItem reads it, so it holds whatever order was
    /// last requested.
    /// </summary>
    UIExchangeStore.SortType SortType;
    public ExchangeStoreData(JsonData _data)
    {
        if (_data == null)
        {
            return;
        }

        props = _data["props"];
        // Without a "stores" node the shelf lists and goodsCategory stay null, while props has
        // already been kept so propNum still answers.
        if (!_data.Contains("stores") || _data["stores"] == null)
        {
            return;
        }
        JsonData _stores = _data["stores"];

        JsonData offStores= _stores["off"];
        JsonData onStores = _stores["on"];
        JsonData willOnStores = _stores["coming"];

        List<ExchangeStoreItemData> onItemList = getItemsFromJson(onStores);
        offList = getItemsFromJson(offStores); //暂无开方货架, 历史货架
        willOnList = getItemsFromJson(willOnStores);
        WillOffList = new List<ExchangeStoreItemData>(); //下架中货架.
        normalList = new List<ExchangeStoreItemData>(); //开启中人气高货架.
        sellOutList = new List<ExchangeStoreItemData>(); //开启中卖完货架.

        //分类.按照优先级插入ItemList.
        goodsCategory = new Dictionary<string, List<ExchangeStoreItemData>>();
        for (int i = 0; i < onItemList.Count; i++)
        {
            // The order of these tests sets priority: a shelf with nothing left goes to
            // sellOutList even when its status is willOff.
            if (onItemList[i].RemainNum == 0)
            {
                sellOutList.Add(onItemList[i]);
            }
            else if (onItemList[i].Status == (int)ExchangeStore.State.willOff)
            {
                WillOffList.Add(onItemList[i]);
            }
            else
            {
                normalList.Add(onItemList[i]);
            }

            // A shelf is added once under each of its cost keys, so a shelf priced in two
            // currencies appears under both; off shelves are never indexed here.
            foreach (var cost in onItemList[i].Conditions)
            {
                if (!goodsCategory.ContainsKey(cost.Key))
                {
                    goodsCategory[cost.Key] = new List<ExchangeStoreItemData>();
                    goodsCategory[cost.Key].Add(onItemList[i]);
                }
                else
                {
                    goodsCategory[cost.Key].Add(onItemList[i]);
                }
            }
        }
        for (int i = 0; i < willOnList.Count; i++) //将即将开启的货架按分类插入各个道具界面
        {
            foreach (var cost in willOnList[i].Conditions)
            {
                if (!goodsCategory.ContainsKey(cost.Key))
                {
                    goodsCategory[cost.Key] = new List<ExchangeStoreItemData>();
                    goodsCategory[cost.Key].Add(willOnList[i]);
                }
                else
                {
                    goodsCategory[cost.Key].Add(willOnList[i]);
                }
            }
        }
    }
    public int propNum(string _propId)
    {
        try
        {
            // Any failure falls into the catch and yields 0, so callers cannot tell a missing
            // currency from a zero balance. This includes props being null, the id or "Cnt" being
            // missing, or a value that is not an integer.
            return int.Parse(props[_propId]["Cnt"].ToString());
        }
        catch
        {
            return 0;
        }
    }
    public Dictionary<string, List<ExchangeStoreItemData>> GoodsCategory { get { return goodsCategory; } }

    /// <summary>
    /// Builds the result in a fixed group order: will-off, normal, sold-out, coming, off. Each
    /// group is sorted on its own, so the chosen order never mixes groups. stateCondition is
    /// indexed by the ExchangeStore.State values, so it needs an entry at each of those indexes.
    /// </summary>
    public List<ExchangeStoreItemData> getItemList(UIExchangeStore.SortType _sortType, List<bool> stateCondition, List<bool> costCondition)
    {
        SortType = _sortType;
        List<ExchangeStoreItemData> list = new List<ExchangeStoreItemData>();
        List<ExchangeStoreItemData> tempList = new List<ExchangeStoreItemData>();

        for (int i = 0; i < WillOffList.Count; i++)
        {
            // The flag is tested inside the loop; when it is false the loop breaks on its first
            // pass and the group stays empty.
            if (!stateCondition[(int)ExchangeStore.State.willOff]) break;
            ExchangeStoreItemData data = WillOffList[i];
            if (data.CostCondition(costCondition))
            {
                tempList.Add(data);
            }
        }
        // List.Sort is not stable, so shelves with equal times may change places between calls.
        if (tempList.Count > 1) tempList.Sort(SortItem);
        for (int i = 0; i < tempList.Count; i++) list.Add(tempList[i]);
        tempList = new List<ExchangeStoreItemData>();
        for (int i = 0; i < normalList.Count; i++)
        {
            if (!stateCondition[(int)ExchangeStore.State.normal]) break;
            ExchangeStoreItemData data = normalList[i];
            tempList.Add(data);
        }
        if (tempList.Count > 1) tempList.Sort(SortItem);
        for (int i = 0; i < tempList.Count; i++) list.Add(tempList[i]);
        tempList = new List<ExchangeStoreItemData>();
        for (int i = 0; i < sellOutList.Count; i++)
        {
            // Sold-out shelves come from the open list and follow the normal flag; there is no
            // separate state flag for them.
            if (!stateCondition[(int)ExchangeStore.State.normal]) break;

            ExchangeStoreItemData data = sellOutList[i];
            if (data.CostCondition(costCondition))
            {
                tempList.Add(data);
            }
        }
        if (tempList.Count > 1) tempList.Sort(SortItem);
        for (int i = 0; i < tempList.Count; i++) list.Add(tempList[i]);

        tempList = new List<ExchangeStoreItemData>();
        for (int i = 0; i < willOnList.Count; i++)
        {
            if (!stateCondition[(int)ExchangeStore.State.willOn]) break;
            ExchangeStoreItemData data = willOnList[i];
            if (data.CostCondition(costCondition))
            {
                tempList.Add(data);
            }
        }
        if (tempList.Count > 1) tempList.Sort(SortItem);
        for (int i = 0; i < tempList.Count; i++) list.Add(tempList[i]);
        tempList = new List<ExchangeStoreItemData>();
        for (int i = 0; i < offList.Count; i++)
        {
            if (!stateCondition[(int)ExchangeStore.State.off]) break;
            ExchangeStoreItemData data = offList[i];
            if (data.CostCondition(costCondition))
            {
                tempList.Add(data);
            }
        }
        if (tempList.Count > 1) tempList.Sort(SortItem);
        for (int i = 0; i < tempList.Count; i++) list.Add(tempList[i]);
        return list;
    }
    //排序
    int SortItem(ExchangeStoreItemData item1, ExchangeStoreItemData item2)
    {
        int result = 0;
        switch (SortType)
        {
            case UIExchangeStore.SortType.upOrder:
                // Negating the comparison gives descending order. Start times "100" and "200"
                // compare as -1, which is negated to 1, so the shelf starting at 200 comes first.
                // upReverse sorts ascending, and the two down cases do the same with EndTime.
                // Times are parsed on every compare, so a value that does not parse as a double
                // makes the sort throw.
                result = -double.Parse(item1.StartTime).CompareTo(double.Parse(item2.StartTime));
                break;
            case UIExchangeStore.SortType.upReverse:
                result = double.Parse(item1.StartTime).CompareTo(double.Parse(item2.StartTime));
                break;
            case UIExchangeStore.SortType.downOrder:
                result = -double.Parse(item1.EndTime).CompareTo(double.Parse(item2.EndTime));
                break;
            case UIExchangeStore.SortType.downReverse:
                result = double.Parse(item1.EndTime).CompareTo(double.Parse(item2.EndTime));
                break;
            // Any other sort type returns 0, treating all pairs as equal.
            default:
                break;
        }
        return result;
    }

    List<ExchangeStoreItemData> getItemsFromJson(JsonData _data)
    {
        List<ExchangeStoreItemData> list = new List<ExchangeStoreItemData>();
        try
        {
            // The node is read as an object map and only its values are used, so its keys are
            // ignored. An exception at any point is swallowed and the shelves built before it are
            // still returned, so an unreadable node gives an empty or partial list.
            foreach (JsonData storedata in ((System.Collections.IDictionary)_data).Values)
            {
                ExchangeStoreItemData data = new ExchangeStoreItemData(storedata);
                list.Add(data);
            }
        }
        catch
        {
        }
        return list;
    }
}
