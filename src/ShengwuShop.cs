/*
 * Runs a holy item shop in one of two modes, buying or charging, from JSON that lists holy ids and
 * their prices. Init fills curHolyDic (id → price for the mode) and keywordDic; InitItems then
 * builds ShengwuItem2 cells for the holies that pass the keyword filter. Each cell's toggle calls
 * SelectHoly, which edits selHolyList and recomputes the shown cost. OnClickedBuy checks the local
 * balance, sends the selection through EndlessPalaceControl and, on success, deducts the total and
 * calls RefreshData, which drops the processed ids, clears the selection and rebuilds the filter
 * and grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ShengwuShop : MonoBehaviour
{
    public enum Type
    {
        Buy,        //购买
        Charge,     //充能
    }

    public UIGrid mGird;
    public UILabel mLabTitle;
    public UILabel mLabButton;
    public UILabel mLabCost;
    public UILabel mLabStar;
    public GameObject shengwuPre;
    public GameObject keywordPanelPre;
    public Transform mBottomCollider;

    /// <summary>
    /// Ids the player has toggled on, each at most once; they must stay within curHolyDic's keys,
    /// which UpdataCost and OnClickedBuy index without checks.
    /// </summary>
    private List<string> selHolyList;
    /// <summary>
    /// Holy id → price for the current mode; stays null when the JSON Holy field is an array.
    /// </summary>
    private Dictionary<string, int> curHolyDic;
    private Dictionary<string, Dictionary<string, int>> keywordDic;
    private Dictionary<string, ShengwuItem2> shengwuDic = new Dictionary<string, ShengwuItem2>();
    private Vector3 startPos;
    private Vector4 clipPos;
    private Type MType;

    /// <summary>
    /// A null data returns before the lists, labels or grid are set up.
    /// </summary>
    public void Init(Type _type, JsonData data)
    {
        MType = _type;
        if (data == null) return;
        Debug.Log(data.ToJson());
        List<string> keylist = new List<string>();
        // Only an object-shaped Holy field is read: its keys are holy ids, and each value carries
        // Price and ChargePrice. int.Parse throws if the chosen field is not an integer string. An
        // array leaves curHolyDic null and keylist empty, so every keyword gets 0 and the grid
        // stays empty.
        if(!data["Holy"].IsArray)
        {
            System.Collections.IDictionary keydic = data["Holy"];
            curHolyDic = new Dictionary<string, int>();
            foreach (var hkey in keydic.Keys)
            {
                string id = hkey.ToString();
                int price = 0;
                if (MType == Type.Buy)
                {
                    price = int.Parse(((JsonData)keydic[hkey])["Price"].ToString());
                }
                else
                {
                    price = int.Parse(((JsonData)keydic[hkey])["ChargePrice"].ToString());
                }
                // Keywords are gathered only for ids added for the first time.
                if(!curHolyDic.ContainsKey(id))
                {
                    curHolyDic.Add(id, price);

                    HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(id);
                    for (int i = 0; model.KeyWords != null && i < model.KeyWords.Count; i++)
                    {
                        string key = model.KeyWords[i];
                        if (!keylist.Contains(key))
                        {
                            keylist.Add(key);
                        }
                    }
                }
            }
        }
        // Status 2 when some offered holy carries the keyword, else 0; Add throws if one group
        // lists a keyword twice.
        keywordDic = new Dictionary<string, Dictionary<string, int>>();
        foreach (KeyValuePair<string, string[]> keypair in Singleton<EndlessPalaceData>.Instance.HolyTypeDic)
        {
            Dictionary<string, int> keypairDic = new Dictionary<string, int>();
            for (int i = 0; i < keypair.Value.Length; i++)
            {
                string keys = keypair.Value[i];
                int status = 0;
                if (keylist.Contains(keys))
                {
                    status = 2;
                }
                keypairDic.Add(keys, status);
            }
            keywordDic.Add(keypair.Key, keypairDic);
        }
        switch (MType)
        {
            case Type.Buy:
                mLabTitle.text = LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyHoly");
                mLabButton.text = LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyNow");
                break;
            case Type.Charge:
                mLabTitle.text = LanguageSystem.Instance.IDTable.GetUIString("Palace_ChargeHoly");
                mLabButton.text = LanguageSystem.Instance.IDTable.GetUIString("Palace_ChargeNow");
                break;
        }
        // Must exist before InitItems, which reads it to restore each cell's selection; the scroll
        // state is captured here so that every rebuild can return to it.
        selHolyList = new List<string>();
        startPos = mGird.transform.parent.GetComponent<UIPanel>().transform.localPosition;
        clipPos = mGird.transform.parent.GetComponent<UIPanel>().clipRange;
        InitItems();
        UpdataCost();
    }
    public void InitItems()
    {
        // DetachChildren removes the old cells from the grid immediately, since Destroy is only
        // carried out at frame end.
        if (shengwuDic != null && shengwuDic.Count > 0)
        {
            foreach (var item in shengwuDic)
            {
                Destroy(item.Value.gameObject);
            }
            mGird.transform.DetachChildren();
            shengwuDic.Clear();
        }
        // Keywords with status 2 form the filter; a holy is shown if any of its keywords is in it.
        List<string> sellist = new List<string>();
        if (keywordDic != null)
        {
            foreach (KeyValuePair<string, Dictionary<string, int>> keypair in keywordDic)
            {
                foreach (KeyValuePair<string, int> keyitem in keypair.Value)
                {
                    if (keyitem.Value == 2 && !sellist.Contains(keyitem.Key))
                    {
                        sellist.Add(keyitem.Key);
                    }
                }
            }
        }
        List<HolyModel> holylist = new List<HolyModel>();
        if (curHolyDic != null)
        {
            foreach(KeyValuePair<string,int> keypair in curHolyDic)
            {
                HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(keypair.Key);
                for (int i = 0; model.KeyWords != null && i < model.KeyWords.Count; i++)
                {
                    string key = model.KeyWords[i];
                    if (sellist.Contains(key))
                    {
                        holylist.Add(model);
                        break;
                    }
                }
            }
        }
        for (int i = 0; i < holylist.Count; i++)
        {
            // Uses PropId as the key into curHolyDic, so it must equal the id the model was
            // fetched by, or the indexer throws KeyNotFoundException.
            string id = holylist[i].PropId;
            int price = curHolyDic[id];
            HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(id);
            if (model != null)
            {
                ShengwuItem2 shengwuItem = Instantiate(shengwuPre, mGird.transform).GetComponent<ShengwuItem2>();
                // A cell rebuilt after a filter change keeps its selection, because selHolyList
                // outlives the cells.
                bool issel = selHolyList.Contains(id);
                shengwuItem.Init(id, price, issel, SelectHoly);
                shengwuDic.Add(id, shengwuItem);
            }
        }
        // Rows needed, rounded up: 7 cells with maxPerLine 3 give 7/3 = 2 plus 1 for the
        // remainder, so 3 rows and a collider height of 3 × cellHeight. No cells give height 0,
        // and maxPerLine must not be 0.
        int line = holylist.Count / mGird.maxPerLine;
        if(holylist.Count % mGird.maxPerLine > 0)
        {
            line++;
        }
        float height = line * mGird.cellHeight;
        Vector3 tempscale = mBottomCollider.localScale;
        tempscale.y = height;
        mBottomCollider.localScale = tempscale;
        // Restoring the clip range and position scrolls back to the top before the grid lays out
        // again.
        mGird.transform.parent.GetComponent<UIPanel>().clipRange = clipPos;
        mGird.transform.parent.transform.localPosition = startPos;
        mGird.repositionNow = true;
    }

    public void OnClickedKeyword()
    {
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/KeywordPanel", (box) =>
        {
            box.GetComponent<PanelKeyword>().Init(keywordDic, OnKeywordPanelConfirm);
        });
    }
    /// <summary>
    /// The returned map replaces the filter while selHolyList is kept, so holies hidden by the new
    /// filter stay selected and counted in the cost.
    /// </summary>
    private void OnKeywordPanelConfirm(Dictionary<string, Dictionary<string, int>> _keys)
    {
        keywordDic = _keys;
        InitItems();
    }
    /// <summary>
    /// Adds or removes the id without duplicating it, then recalculates the cost label.
    /// </summary>
    private void SelectHoly(string id, bool issel)
    {
        if (issel)
        {
            if (!selHolyList.Contains(id))
            {
                selHolyList.Add(id);
            }
        }
        else
        {
            if (selHolyList.Contains(id))
            {
                selHolyList.Remove(id);
            }
        }
        UpdataCost();
    }
    /// <summary>
    /// Sums the mode's prices of the selected ids: two selected at 30 and 45 show 75, and an empty
    /// selection shows 0.
    /// </summary>
    private void UpdataCost()
    {
        int cost = 0;
        for (int i = 0; i < selHolyList.Count; i++)
        {
            cost += curHolyDic[selHolyList[i]];
        }
        mLabCost.text = cost.ToString();
    }

    /// <summary>
    /// Does nothing when nothing is selected. The total is compared with the locally held
    /// HolySpirit_Now before any request, and a loading state is held on this object until the
    /// callback clears it.
    /// </summary>
    public void OnClickedBuy()
    {
        if (selHolyList == null || selHolyList.Count == 0) return;
        int price = 0;
        for(int i = 0; i < selHolyList.Count; i++)
        {
            price += curHolyDic[selHolyList[i]];
        }
        if(Singleton<EndlessPalaceData>.Instance.HolySpirit_Now < price)
        {
            Singleton<EndlessPalaceControl>.Instance.ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("Palace_NotEnough_HolySprite"));
            return;
        }
        UISystem.Instance.StartLoading(gameObject);
        // Both modes share one callback shape. A result of 1 returns right after clearing the
        // loading state. Any other result deducts the total captured above, refreshes the top
        // display of the UIEndlessPalace window and rebuilds the shop.
        switch (MType)
        {
            case Type.Buy:
                Singleton<EndlessPalaceControl>.Instance.OnBuyHoly(selHolyList, (res1) => {
                    UISystem.Instance.OnLoadOK(this.gameObject);
                    if (res1 == 1) return;
                    Singleton<EndlessPalaceData>.Instance.HolySpirit_Now -= price;
                    UISystem.Instance.FindWindow<UIEndlessPalace>().UpdateTopDisplay();
                    RefreshData();
                });
                break;
            case Type.Charge:
                Singleton<EndlessPalaceControl>.Instance.OnChargeHoly(selHolyList, (res1) => {
                    UISystem.Instance.OnLoadOK(this.gameObject);
                    if (res1 == 1) return;
                    Singleton<EndlessPalaceData>.Instance.HolySpirit_Now -= price;
                    UISystem.Instance.FindWindow<UIEndlessPalace>().UpdateTopDisplay();
                    RefreshData();
                });
                break;
        }        
    }

    /// <summary>
    /// Removes the processed ids from the offer, clears the selection and recomputes each keyword's
    /// status from the remaining holies, keeping keywordDic's groups and keywords. Any filter
    /// choice made in the keyword panel is replaced: a keyword becomes 2 if a remaining holy has
    /// it, else 0, so taking the only holy with keyword x sets x to 0.
    /// </summary>
    private void RefreshData()
    {
        for(int i = 0; i < selHolyList.Count; i++)
        {
            if (curHolyDic.ContainsKey(selHolyList[i]))
            {
                curHolyDic.Remove(selHolyList[i]);
            }
        }
        selHolyList.Clear();
        List<string> keylist = new List<string>();
        foreach (var keypair in curHolyDic)
        {
            HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(keypair.Key);
            for (int i = 0; model.KeyWords != null && i < model.KeyWords.Count; i++)
            {
                if (!keylist.Contains(model.KeyWords[i]))
                {
                    keylist.Add(model.KeyWords[i]);
                }
            }
        }
        Dictionary<string, Dictionary<string, int>> tempkey =new Dictionary<string, Dictionary<string, int>>();
        foreach(string keypair in keywordDic.Keys)
        {
            Dictionary<string, int> temppair = new Dictionary<string, int>();
            foreach(KeyValuePair<string,int> keyitem in keywordDic[keypair])
            {
                string keys = keyitem.Key;
                int status = 0;
                if (keylist.Contains(keys))
                {
                    status = 2;
                }
                temppair.Add(keys, status);
            }
            tempkey.Add(keypair, temppair);
        }
        keywordDic = tempkey;
        InitItems();
        UpdataCost();
    }

    /// <summary>
    /// Asks for confirmation first. Result 0 keeps the shop open; any other result tells
    /// EndlessPalaceControl the shop closed and then destroys this object.
    /// </summary>
    public void OnClickedClose()
    {
        string tipStr = LanguageSystem.Instance.IDTable.GetUIString("Palace_ExitEvent");
        string cancelStr = LanguageSystem.Instance.IDTable.GetUIString("cancel");
        string agreeStr = LanguageSystem.Instance.IDTable.GetUIString("agree");
        Singleton<EndlessPalaceControl>.Instance.ShowTipWindow("", tipStr, cancelStr, agreeStr, (res) => {
            if (res == 0) return;
            Singleton<EndlessPalaceControl>.Instance.OnHolyShopClose();
            Destroy(gameObject);
        });
    }
}
