/*
 * Lets the player pick holy items from the current list, filtered by keyword. Init builds
 * keywordDic, which maps each HolyTypeDic group to its keywords, with state 2 for keywords used by
 * some current item and 0 otherwise, and copies the saved selection into selList. InitItems
 * rebuilds the grid from the items matching any keyword in state 2. PanelKeyword edits the states
 * and triggers a rebuild through OnKeywordPanelConfirm. Item clicks toggle entries in selList up
 * to TakeHolyNumMax, and OnClickedSave sends the list after a confirmation prompt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelChooseShengwu : MonoBehaviour
{
    public GameObject shengwuPre;
    public GameObject keywordPanelPre;
    public UIGrid mGird;
    public UILabel mLabNum;
    public UILabel mLabStar;

    private Dictionary<string, ShengwuItem1> shengwuDic = new Dictionary<string, ShengwuItem1>();

    /// <summary>
    /// Working selection. Init fills it with the entries of selHolyList, so edits stay in this list
    /// until OnClickedSave sends them.
    /// </summary>
    private List<string> selList;
    private List<string> curHolyList;
    /// <summary>
    /// Maps group name to keyword to state. This panel writes 0 or 2, and PanelKeyword may switch
    /// non-zero states between 1 and 2.
    /// </summary>
    private Dictionary<string, Dictionary<string, int>> keywordDic;
    private Vector3 startPos;
    private Vector4 clipPos;

    public void Init()
    {
        // The scroll position and clip range are captured before any item exists, so InitItems can
        // put the view back where it started after each rebuild.
        startPos = mGird.transform.parent.GetComponent<UIPanel>().transform.localPosition;
        clipPos = mGird.transform.parent.GetComponent<UIPanel>().clipRange;
        curHolyList = Singleton<EndlessPalaceData>.Instance.curHolyList;
        List<string> keywordsInUse = new List<string>();
        // Collects each keyword used by at least one current item, once each. Items with null
        // KeyWords add nothing.
        for (int i = 0; i < curHolyList.Count; i++)
        {
            HolyModel holyModelData = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(curHolyList[i]);
            for (int j = 0; holyModelData.KeyWords != null && j < holyModelData.KeyWords.Count; j++)
            {
                if (!keywordsInUse.Contains(holyModelData.KeyWords[j]))
                {
                    keywordsInUse.Add(holyModelData.KeyWords[j]);
                }
            }
        }
        keywordDic = new Dictionary<string, Dictionary<string, int>>();
        foreach (KeyValuePair<string, string[]> holyType in Singleton<EndlessPalaceData>.Instance.HolyTypeDic)
        {
            string key = holyType.Key;
            Dictionary<string, int> keywordStates = new Dictionary<string, int>();
            for (int k = 0; k < holyType.Value.Length; k++)
            {
                string keyword = holyType.Value[k];
                int value = 0;
                // A keyword listed in several groups gets its own entry in each, all with the same
                // state.
                if (keywordsInUse.Contains(keyword))
                {
                    value = 2;
                }
                keywordStates.Add(keyword, value);
            }
            keywordDic.Add(key, keywordStates);
        }
        selList = new List<string>();
        for (int l = 0; l < Singleton<EndlessPalaceData>.Instance.selHolyList.Count; l++)
        {
            selList.Add(Singleton<EndlessPalaceData>.Instance.selHolyList[l]);
        }
        InitItems();
        UpdateNum();
    }

    public void InitItems()
    {
        // Destroy removes objects only at the end of the frame, so DetachChildren takes the old
        // items out of the grid now, before the new ones are added and repositioned.
        if (shengwuDic != null && shengwuDic.Count != 0)
        {
            foreach (KeyValuePair<string, ShengwuItem1> item in shengwuDic)
            {
                UnityEngine.Object.Destroy(item.Value.gameObject);
            }
            mGird.transform.DetachChildren();
            shengwuDic.Clear();
        }
        List<string> shownKeywords = new List<string>();
        foreach (KeyValuePair<string, Dictionary<string, int>> keywordGroup in keywordDic)
        {
            foreach (KeyValuePair<string, int> keywordState in keywordGroup.Value)
            {
                if (keywordState.Value == 2 && !shownKeywords.Contains(keywordState.Key))
                {
                    shownKeywords.Add(keywordState.Key);
                }
            }
        }
        // An item is shown when any of its keywords is in state 2, and the break adds it only once
        // even if several match. With A=2 and B=1, an item tagged B and A is shown, but one tagged
        // only B is not.
        List<HolyModel> shownHolyModels = new List<HolyModel>();
        for (int i = 0; i < curHolyList.Count; i++)
        {
            HolyModel holyModelData = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(curHolyList[i]);
            for (int j = 0; holyModelData.KeyWords != null && j < holyModelData.KeyWords.Count; j++)
            {
                if (shownKeywords.Contains(holyModelData.KeyWords[j]))
                {
                    shownHolyModels.Add(holyModelData);
                    break;
                }
            }
        }
        for (int k = 0; k < shownHolyModels.Count; k++)
        {
            string propId = shownHolyModels[k].PropId;
            // Looks the item up again by PropId and skips it if that returns null. Each PropId
            // must appear only once, since shengwuDic.Add throws on a repeated key.
            HolyModel holyModelData = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(propId);
            if (holyModelData != null)
            {
                ShengwuItem1 shengwuItem = UnityEngine.Object.Instantiate(shengwuPre, mGird.transform).GetComponent<ShengwuItem1>();
                // Each new item is marked from selList, so selections survive rebuilds; selList
                // may also hold items that the filter currently hides.
                bool selObj = selList.Contains(propId);
                shengwuItem.Init(0, propId, holyModelData, selObj, OnItemClicked);
                shengwuDic.Add(propId, shengwuItem);
            }
        }
        mGird.transform.parent.GetComponent<UIPanel>().clipRange = clipPos;
        mGird.transform.parent.transform.localPosition = startPos;
        mGird.repositionNow = true;
    }

    public void UpdateNum()
    {
        // With 3 selected and a maximum of 5, the label reads "(3/5)".
        string countText = string.Format("({0}/{1})", selList.Count, Singleton<EndlessPalaceData>.Instance.TakeHolyNumMax.ToString());
        mLabNum.text = countText;
    }

    public void OnClickedSave()
    {
        string leftbtn = LanguageSystem.Instance.IDTable.GetUIString("cancel");
        string rightbtn = LanguageSystem.Instance.IDTable.GetUIString("agree");
        string info = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Palace_ChooseHolyTip"), selList.Count);
        // Only a prompt result of 1 sends the selection. The loading indicator is cleared on both
        // outcomes: a result of 1 from OnClickedHolyChooseConfirm shows this same prompt again,
        // and any other value closes the panel.
        Singleton<EndlessPalaceControl>.Instance.ShowTipWindow(null, info, leftbtn, rightbtn, delegate (int res)
        {
            if (res == 1)
            {
                UISystem.Instance.StartLoading(base.gameObject);
                Singleton<EndlessPalaceControl>.Instance.OnClickedHolyChooseConfirm(selList, delegate (int res2)
                {
                    if (res2 == 1)
                    {
                        UISystem.Instance.OnLoadOK(base.gameObject);
                        OnClickedSave();
                    }
                    else
                    {
                        UISystem.Instance.OnLoadOK(base.gameObject);
                        UnityEngine.Object.Destroy(base.gameObject);
                    }
                });
            }
        });
    }

    public void OnClickedClose()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// PanelKeyword receives keywordDic itself, not a copy, so its toggles change this panel's
    /// states directly; confirming then rebuilds the grid.
    /// </summary>
    public void OnClickedKeyword()
    {
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/KeywordPanel", delegate (UIMessageBox box)
        {
            box.GetComponent<PanelKeyword>().Init(keywordDic, OnKeywordPanelConfirm);
        });
    }

    private void OnKeywordPanelConfirm(Dictionary<string, Dictionary<string, int>> _keys)
    {
        keywordDic = _keys;
        InitItems();
    }

    /// <summary>
    /// Clicking a selected item always removes it. Adding is refused with a message once the
    /// selection reaches TakeHolyNumMax, even when some selected items are hidden by the keyword
    /// filter.
    /// </summary>
    public void OnItemClicked(string _id)
    {
        if (selList.Contains(_id))
        {
            selList.Remove(_id);
            shengwuDic[_id].SetSelStatus(false);
        }
        else
        {
            if (selList.Count >= Singleton<EndlessPalaceData>.Instance.TakeHolyNumMax)
            {
                Singleton<EndlessPalaceControl>.Instance.ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("Palace_ChooseHolyMax"));
                return;
            }
            selList.Add(_id);
            shengwuDic[_id].SetSelStatus(true);
        }
        UpdateNum();
    }
}
