/*
 * A filter dialog with two groups of toggles, one for state and one for cost. It works on its own
 * copies of the caller's flags. In each group, row 0 is an "all" toggle and row i+1 edits flag i.
 * Sure passes the edited lists to the callback, and close passes nulls.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExchangeStoreKeySotreBox : UIMessageBox
{
    /// <summary>
    /// These lists are copies, so toggling does not change the caller's lists until Sure hands them
    /// back. Init appends to them, so each instance is meant to be initialized once.
    /// </summary>
    private List<bool> state = new List<bool>();
    private List<bool> cost = new List<bool>();
    private System.Action<List<bool>, List<bool>> Callback;

    public ExchangeStoreConditon[] stateConditions;
    public ExchangeStoreConditon[] costConditions;

    public void Init(List<bool> _state, List<bool> _cost, Action<List<bool>, List<bool>> _callback)
    {
        Callback = _callback;
        for (int i = 0; i < _state.Count; i++)
        {
            state.Add(_state[i]);
        }
        for (int i = 0; i < _cost.Count; i++)
        {
            cost.Add(_cost[i]);
        }

        // Each conditions array needs one more row than its flag list: row 0 plus one row per
        // flag.
        for (int i = 0; i < stateConditions.Length; i++)
        {
            stateConditions[i].Init(i, OnStateConditionClick);
        }

        for (int i = 0; i < costConditions.Length; i++)
        {
            costConditions[i].Init(i, OnCostConditionClick);
        }

        UpdateCondition();
    }

    bool allState;
    bool allCost;
    /// <summary>
    /// An "all" flag is true only when every flag in its group is true, which includes an empty
    /// group.
    /// </summary>
    void UpdateCondition()
    {
        allState = true;
        allCost = true;
        for (int i = 0; i < state.Count; i++)
        {
            stateConditions[i + 1].UpdateDisplay(state[i]);
            if (state[i] == false)
            {
                allState = false;
            }
        }

        for (int i = 0; i < cost.Count; i++)
        {
            costConditions[i + 1].UpdateDisplay(cost[i]);
            if (cost[i] == false)
            {
                allCost = false;
            }
        }

        stateConditions[0].UpdateDisplay(allState);
        costConditions[0].UpdateDisplay(allCost);
    }

    void OnStateConditionClick(int _index)
    {
        if (_index == 0)
        {
            // Row 0 flips the current "all" value and copies it into every flag. For example,
            // flags true, true, false give all false, so a click sets all three to true.
            allState = !allState;
            for (int i = 0; i < state.Count; i++)
            {
                state[i] = allState;
            }
        }
        else
        {
            state[_index - 1] = !state[_index - 1];
        }

        UpdateCondition();
    }

    void OnCostConditionClick(int _index)
    {
        if (_index == 0)
        {
            allCost = !allCost;
            for (int i = 0; i < cost.Count; i++)
            {
                cost[i] = allCost;
            }
        }
        else
        {
            cost[_index - 1] = !cost[_index - 1];
        }

        UpdateCondition();
    }

    public void OnClickedClose()
    {
        // Nulls let the callback tell a cancel from a confirm.
        Callback?.Invoke(null, null);
        Confirm();
    }

    public void OnClickedSure()
    {
        Callback?.Invoke(state, cost);
        Confirm();
    }
}
