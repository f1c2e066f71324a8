/*
 * Dialog for switching holy item keywords on and off. Init builds one ConditionItem per keyword
 * group, stacked vertically, and keeps the states dictionary it was given. A click flips a keyword
 * between 1 and 2, the select-all toggle sets every non-zero keyword at once, and entries in state
 * 0 are left alone. OnClickedConfirm passes the same dictionary to the callback, while
 * OnClickedClose only closes, with the edits already written into that shared dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelKeyword :  UIMessageBox
{
    public Transform mGirdParent;
    public GameObject mSelAllObj;
    public GameObject mConditionPre;
    private Action<Dictionary<string, Dictionary<string, int>>> ConfirmCallBack;
    private Dictionary<string, Dictionary<string, int>> KeywordStatusDic;
    private Dictionary<string, ConditionItem> AllKeywords;
    /// <summary>
    /// Starts true and is recomputed by UpdateAllSelStatus, which sets it true when no keyword is
    /// in state 1.
    /// </summary>
    private bool isAllSel = true;

    public void Init(Dictionary<string, Dictionary<string, int>> keys, Action<Dictionary<string, Dictionary<string, int>>> confirmCallBack)
    {
        KeywordStatusDic = keys;
        ConfirmCallBack = confirmCallBack;
        AllKeywords = new Dictionary<string, ConditionItem>();
        float groupOffset = 0f;
        if (KeywordStatusDic != null)
        {
            foreach (KeyValuePair<string, Dictionary<string, int>> item in KeywordStatusDic)
            {
                ConditionItem conditionItem = UnityEngine.Object.Instantiate(mConditionPre, mGirdParent).GetComponent<ConditionItem>();
                // Each group is shifted down by the summed heights of the groups above it. With
                // heights 120 and 80, the first three groups sit at offsets 0, -120 and -200.
                conditionItem.transform.localPosition += new Vector3(0f, 0f - groupOffset, 0f);
                float groupHeight = conditionItem.Init(item.Key, item.Value, OnKeywordClicked);
                AllKeywords.Add(item.Key, conditionItem);
                groupOffset += groupHeight;
            }
            UpdateAllSelStatus();
        }
    }

    public void OnClikedSelAll()
    {
        if (AllKeywords == null)
        {
            return;
        }
        isAllSel = !isAllSel;
        if (isAllSel)
        {
            mSelAllObj.gameObject.SetActive(true);
        }
        else
        {
            mSelAllObj.gameObject.SetActive(false);
        }
        // The keys are copied to arrays first, so the loops can assign dictionary values without
        // enumerating the dictionary being written.
        string[] keywordTypes = new string[KeywordStatusDic.Keys.Count];
        KeywordStatusDic.Keys.CopyTo(keywordTypes, 0);
        for (int i = 0; i < keywordTypes.Length; i++)
        {
            string keywordType = keywordTypes[i];
            string[] keywordIds = new string[KeywordStatusDic[keywordType].Keys.Count];
            KeywordStatusDic[keywordType].Keys.CopyTo(keywordIds, 0);
            for (int j = 0; j < keywordIds.Length; j++)
            {
                string keywordId = keywordIds[j];
                // Keywords in state 0 are left as they are; all others become 2 when turning on
                // and 1 when turning off.
                if (KeywordStatusDic[keywordType][keywordId] != 0)
                {
                    if (isAllSel)
                    {
                        KeywordStatusDic[keywordType][keywordId] = 2;
                    }
                    else
                    {
                        KeywordStatusDic[keywordType][keywordId] = 1;
                    }
                }
            }
            AllKeywords[keywordType].SetAllkeywordStatus(KeywordStatusDic[keywordType]);
        }
    }

    private void OnKeywordClicked(string type, string id)
    {
        if (KeywordStatusDic.ContainsKey(type) && KeywordStatusDic[type].ContainsKey(id))
        {
            // Only a 2 maps to 1, so a keyword in state 0 becomes 2 on its first click.
            int newStatus = KeywordStatusDic[type][id] == 2 ? 1 : 2;
            KeywordStatusDic[type][id] = newStatus;
            AllKeywords[type].SetKeywordStatus(id, newStatus);
            UpdateAllSelStatus();
        }
    }

    private void UpdateAllSelStatus()
    {
        // Stops at the first keyword in state 1. An empty dictionary, or one holding only states 0
        // and 2, leaves the toggle on.
        isAllSel = true;
        foreach (KeyValuePair<string, Dictionary<string, int>> keywordStatus in KeywordStatusDic)
        {
            if (!isAllSel)
            {
                continue;
            }
            foreach (KeyValuePair<string, int> item in keywordStatus.Value)
            {
                if (item.Value == 1)
                {
                    isAllSel = false;
                    break;
                }
            }
        }
        if (isAllSel)
        {
            mSelAllObj.gameObject.SetActive(true);
        }
        else
        {
            mSelAllObj.gameObject.SetActive(false);
        }
    }

    public void OnClickedClose()
    {
        Confirm();
    }

    /// <summary>
    /// The callback gets the same dictionary object that Init received.
    /// </summary>
    public void OnClickedConfirm()
    {
        if (ConfirmCallBack != null)
        {
            ConfirmCallBack(KeywordStatusDic);
        }
        Confirm();
    }
}
