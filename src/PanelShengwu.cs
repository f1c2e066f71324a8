/*
 * Shows the holy items currently held in the endless palace as a scrollable grid that is filtered
 * by keyword. Init reads the held ids from the EndlessPalaceData singleton, builds keywordDic
 * (group → keyword → status) and then calls InitItems, which rebuilds the grid from that map. The
 * keyword panel gets keywordDic, and its confirm callback replaces the map and rebuilds the grid
 * again. keywordDic is therefore the whole filter state, and status 2 is the only value that lets
 * a keyword through.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class PanelShengwu : MonoBehaviour
{
    public UIGrid mGird;
    public UILabel mLabStar;
    public GameObject keywordPanelPre;
    public GameObject shengwuPre;

    /// <summary>
    /// Held holy ids, taken by reference from the data singleton in Init; InitItems reads the list
    /// again on every rebuild.
    /// </summary>
    private List<string> curHolyList;
    /// <summary>
    /// Group key → keyword → status; a keyword with status 2 passes the filter, and any other value
    /// hides holies that rely on it.
    /// </summary>
    private Dictionary<string, Dictionary<string, int>> keywordDic;
    /// <summary>
    /// Live grid cells by holy id, destroyed and refilled on each InitItems.
    /// </summary>
    private Dictionary<string, ShengwuItem1> shengwuDic = new Dictionary<string, ShengwuItem1>();
    /// <summary>
    /// Scroll panel position and clip range as they were at Init, restored after each rebuild so
    /// the list starts from the top.
    /// </summary>
    private Vector3 startPos;
    private Vector4 clipPos;

    public void Init()
    {
        startPos = mGird.transform.parent.GetComponent<UIPanel>().transform.localPosition;
        clipPos = mGird.transform.parent.GetComponent<UIPanel>().clipRange;
        curHolyList = Singleton<EndlessPalaceData>.Instance.curHolyList;
        // Collects each distinct keyword over all held holies; a holy whose KeyWords is null adds
        // none.
        List<string> keylist = new List<string>();
        for(int i = 0; i < curHolyList.Count; i++)
        {
            HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(curHolyList[i]);
            for(int j = 0; model.KeyWords != null && j < model.KeyWords.Count; j++)
            {
                if(!keylist.Contains(model.KeyWords[j]))
                {
                    keylist.Add(model.KeyWords[j]);
                }
            }
        }
        keywordDic = new Dictionary<string, Dictionary<string, int>>();
        // Each keyword listed in a HolyTypeDic group starts at 2 if some held holy carries it,
        // else 0: group A with [x, y] and held keywords [x] gives A → {x:2, y:0}. Add throws if a
        // group lists one keyword twice.
        foreach (KeyValuePair<string,string[]> keypair in Singleton<EndlessPalaceData>.Instance.HolyTypeDic)
        {
            string keystr = keypair.Key;
            Dictionary<string, int> keypairDic = new Dictionary<string, int>();
            for(int i = 0; i < keypair.Value.Length; i++)
            {
                string keys = keypair.Value[i];
                int status = 0;
                if(keylist.Contains(keys))
                {
                    status = 2;
                }
                keypairDic.Add(keys, status);
            }
            keywordDic.Add(keystr, keypairDic);
        }
        InitItems();
    }

    public void InitItems()
    {
        // Destroy only takes effect at frame end, so DetachChildren drops the old cells from the
        // grid at once and the reposition below sees only the new ones.
        if (shengwuDic != null && shengwuDic.Count > 0)
        {
            foreach (var item in shengwuDic)
            {
                Destroy(item.Value.gameObject);
            }
            mGird.transform.DetachChildren();
            shengwuDic.Clear();
        }
        // Keywords with status 2 across all groups, each taken once.
        List<string> sellist = new List<string>();
        foreach(KeyValuePair<string, Dictionary<string, int>> keypair in keywordDic)
        {
            foreach(KeyValuePair<string, int> keyitem in keypair.Value)
            {
                if(keyitem.Value == 2 && !sellist.Contains(keyitem.Key))
                {
                    sellist.Add(keyitem.Key);
                }
            }
        }
        List<HolyModel> holylist = new List<HolyModel>();
        // A held holy is shown when at least one of its keywords passes; a holy without keywords,
        // or whose keywords are in no group, is never shown.
        for(int i = 0; i < curHolyList.Count; i++)
        {
            HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(curHolyList[i]);
            for(int j = 0; model.KeyWords != null && j < model.KeyWords.Count; j++)
            {
                string key = model.KeyWords[j];
                if(sellist.Contains(key))
                {
                    holylist.Add(model);
                    break;
                }
            }
        }
        for(int i = 0; i < holylist.Count; i++)
        {
            string id = holylist[i].PropId;
            HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(id);
            if(model != null)
            {
                // Type 2 makes the cell display-only, with its look taken from the holy's Status;
                // ids must be distinct because Dictionary.Add throws on a repeat.
                ShengwuItem1 shengwuItem = Instantiate(shengwuPre, mGird.transform).GetComponent<ShengwuItem1>();
                shengwuItem.Init(2, id, model, false);
                shengwuDic.Add(id, shengwuItem);
            }
        }
        // Resetting the clip range and the panel position together scrolls back to the start
        // before the grid lays out the new cells.
        mGird.transform.parent.GetComponent<UIPanel>().clipRange = clipPos;
        mGird.transform.parent.transform.localPosition = startPos;
        mGird.repositionNow = true;
    }
    public void OnClickedKeyword()
    {
        // The keyword panel edits a status map and hands it back through OnKeywordPanelConfirm.
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/KeywordPanel", (box) =>
        {
            box.GetComponent<PanelKeyword>().Init(keywordDic, OnKeywordPanelConfirm);
        });
    }
    private void OnKeywordPanelConfirm(Dictionary<string, Dictionary<string, int>> _keys)
    {
        // Takes the returned map as the whole filter state and rebuilds the grid from it.
        keywordDic = _keys;
        InitItems();
    }
    public void OnClickedClose()
    {
        Destroy(gameObject);
    }
}
