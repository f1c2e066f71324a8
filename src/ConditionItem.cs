/*
 * Builds one titled block of keyword buttons in a grid and stretches its backdrop to fit the
 * grid's row count. Keyword clicks come back through OnKeywordClicked and go to the caller tagged
 * with the block's type, and selection states are pushed in later by keyword id.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConditionItem : MonoBehaviour
{
    public UIGrid mGird;
    public UILabel mLabName;
    public Transform mLine;
    public Transform mBottom;
    public GameObject KeywordPre;


    Dictionary<string, Keyword1> keysDic;
    System.Action<string, string> KeywordClicked;
    string Type;

    public float Init(string _type, Dictionary<string, int> keys, Action<string, string> keywordClicked)
    {
        Type = _type;
        KeywordClicked = keywordClicked;
        // The row count is a ceiling division: 7 keys at 3 per line give 7 / 3 = 2, plus 1 for the
        // remainder, so 3 rows. maxPerLine must be nonzero.
        var kmax = mGird.maxPerLine;
        int kAllline = keys.Count / kmax;
        kAllline = keys.Count % kmax == 0 ? kAllline : kAllline + 1;
        float h = mGird.cellHeight;
        mLabName.text = Type;
        // The layout already holds one row, so each extra row moves the line down and stretches
        // the bottom by one cellHeight. The stretched y scale is returned.
        if (kAllline > 1)
        {
            float addH = h * (kAllline - 1);
            mLine.transform.localPosition -= new Vector3(0, addH, 0);
            mBottom.transform.localScale += new Vector3(0, addH, 0);
        }
        keysDic = new Dictionary<string, Keyword1>();
        foreach (var item in keys)
        {
            var k = Instantiate(KeywordPre, mGird.transform).GetComponent<Keyword1>();
            k.Init(item.Key, item.Value, OnKeywordClicked);
            keysDic.Add(item.Key, k);
        }
        mGird.Reposition();
        return mBottom.transform.localScale.y;
    }

    void OnKeywordClicked(string id)
    {
        KeywordClicked?.Invoke(Type, id);
    }

    public void SetKeywordStatus(string id, int status)
    {
        // Ids that Init did not create are ignored. Status 2 selects, any other value deselects,
        // and Init must run first so keysDic exists.
        if (keysDic.ContainsKey(id))
        {
            var sel = status == 2;
            keysDic[id].SetSel(sel);
        }
    }

    public void SetAllkeywordStatus(Dictionary<string, int> data)
    {
        if (keysDic == null)
            return;
        foreach (var item in data)
        {
            SetKeywordStatus(item.Key, item.Value);
        }
    }
}
