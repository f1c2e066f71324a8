/*
 * Shows the items received from a pray and lets the player choose which ones to decompose before
 * claiming them. On load it requests the purchase record, builds one PrayResultItem per record
 * under the grid and fills itemState with each item's starting decompose flag. Item clicks and the
 * decompose-setting dialog then update the markers, the point label and two lists of ids that
 * differ from that baseline. Claiming sends both lists to the server, shows the award box and
 * closes the window, sometimes after a tip dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PrayResult : UIWindow
{
    public UIGrid m_grid;
    public GameObject itemPrefeb;
    public UILabel m_labDecomposePoint;
    
    /// <summary>
    /// Ids (1-based grid position as text) switched from kept to decomposed relative to itemState;
    /// sent as the Decompose field.
    /// </summary>
    private List<string> DecomposeList = new List<string>();
    /// <summary>
    /// Ids switched from decomposed to kept relative to itemState; sent as the unDecompose field.
    /// </summary>
    private List<string> UndividedList = new List<string>();
    /// <summary>
    /// Starting decompose flag per item, indexed by grid position; SelectItem compares clicks
    /// against it and SelectType rebuilds it from the current markers.
    /// </summary>
    private JsonData itemState = new JsonData();
    
    protected override void OnLoad(UISystem.Navigation op)
    {
        GameServer.Instance.Request("Inori.php?do=GetReceivePurchaseRecord", null, OnItemsData);
    }
    // 获取祈愿结果道具列表
    private void OnItemsData(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        // OnLoadOK runs before this check so the loading state ends on failure too; a failed
        // request closes the window.
        if (!res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        Debug.LogWarning("OnItemsData success");
        // Zeroed before the loop so the label set afterwards shows only what the per-record
        // PrayData calls add for this response.
        Singleton<PrayData>.Instance.totalPoint = 0;
        for (int i = 0; i < res.Data.Count; i++)
        {
            GameObject iobj = GameObject.Instantiate(itemPrefeb);
            iobj.transform.parent = m_grid.transform;
            iobj.transform.localScale = Vector3.one;
            // A lone record moves the whole grid to a fixed spot instead of relying on the grid
            // layout alone.
            if (res.Data.Count == 1)
            {
                m_grid.transform.localPosition = new Vector3(-11f, 142f, 0f);
            }
            iobj.transform.localPosition = new Vector3(0f, 0f, 0f);
            // Children are named by index so SelectType and SelectItem can find them with
            // Find(i.ToString()).
            iobj.name = i.ToString();
            iobj.SetActive(true);
            Singleton<PrayData>.Instance.RerairtyPoint(res.Data[i]["RairtyId"].ToString());
            bool isDefault = Singleton<PrayData>.Instance.IsDefault(res.Data[i]["RairtyId"].ToString(), res.Data[i]["Type"].ToString(), i);
            // itemState is filled in the same order as the children, so entry i belongs to child
            // i.
            itemState.Add(isDefault);
            // Each item gets decomposePoint as read right after RerairtyPoint ran for its own
            // record.
            iobj.GetComponent<PrayResultItem>().Init(res.Data[i], isDefault, Singleton<PrayData>.Instance.decomposePoint, i, SelectItem);
        }
        m_grid.Reposition();
        m_labDecomposePoint.text = Singleton<PrayData>.Instance.totalPoint.ToString();

    }
    // 点击已分解选择设置
    private void OnClickDecomposeSetting()
    {
        UISystem.Instance.CreateMessageBox("GUI/Pray/DecomposeSetting",
            delegate (UIMessageBox box)
            {
                box.GetComponent<DecomposeSetting>().Init(Singleton<PrayData>.Instance.UserDefaultData,SelectType);
            });
    }

    // 设置确定返回数据更新
    private void SelectType(JsonData data)
    {
        // Stores the chosen filter, then for each child either clears its marker (when
        // IsSelectNone reports nothing selected) or lets DecomposeRefresh match it against the
        // filter.
        Singleton<PrayData>.Instance.selectTypeData = data;
        bool isDefault = Singleton<PrayData>.Instance.IsSelectNone(data);
        int point = 0;
        // The baseline is rebuilt from the refreshed markers, so later single clicks are judged
        // against the new setting; the label sums point over every marked child.
        itemState.Clear();
        for (int i = 0; i < m_grid.transform.childCount; i++)
        {
            if (isDefault)
            {
                m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().m_pobjDecompose.SetActive(false);
            }
            else
            {
                m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().DecomposeRefresh(data);
            }
            bool isState = m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().m_pobjDecompose.activeSelf;
            itemState.Add(isState);
            if (isState)
            {
                point += m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().point ;
            }
        }
        m_labDecomposePoint.text = point.ToString();
        // When SelectArray reports 1, both change lists are emptied so they describe changes from
        // the new baseline only.
        Singleton<PrayData>.Instance.SelectArray(isDefault, delegate(int ret){
            if (ret == 1)
            {
                DecomposeList.Clear();
                UndividedList.Clear();
            }
        });
    }
    // 点击单个道具选择分解或取消
    private void SelectItem(bool isRevise,int id)
    {
        // Called by an item after it toggled itself, with isRevise as its new marker state and id
        // as its 1-based position; the label is recomputed from all marked children rather than
        // adjusted by one item.
        Debug.LogWarning("Select--" + isRevise);
        int point = 0;
        for (int i = 0; i < m_grid.transform.childCount; i++)
        {
            if (m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().m_pobjDecompose.activeSelf)
            {
                point += m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().point ;
            }
        }

        // id is 1-based, hence id-1, and the stored bool is compared by its text. The four
        // branches keep each list to ids whose state differs from the baseline; e.g. item 3 starts
        // decomposed, unticking adds "3" to UndividedList, ticking it again removes it.
        bool def = itemState[id-1].ToString()=="True"?true:false;

        //原先是分解的
        if (def && isRevise == false)
        {
            if (DecomposeList.Contains(id.ToString()))
            {
                DecomposeList.Remove(id.ToString());
            }
            UndividedList.Add(id.ToString()); 
        }
        //原先是未分解的
        else if (def == false && isRevise == true)
        {
            if (UndividedList.Contains(id.ToString()))
            {
                UndividedList.Remove(id.ToString());
            }
            DecomposeList.Add(id.ToString());
        }
        else if (def == true && isRevise == true)
        {
            // Returning to the baseline state just drops the id from the opposite list without
            // adding it anywhere.
            if (UndividedList.Contains(id.ToString()))
            {
                UndividedList.Remove(id.ToString());
            }
        }
        else if (def == false && isRevise == false)
        {
            if (DecomposeList.Contains(id.ToString()))
            {
                DecomposeList.Remove(id.ToString());
            }
        }
        m_labDecomposePoint.text = point.ToString();
    }
    // 格式化list为上传的数据字符串
    private string OnSendString(List<string> list)
    {
        // Joins entries with underscores and no trailing separator, e.g. ["2","5"] gives "2_5"; an
        // empty list gives an empty string.
        string cradList = "";
        for (int j = 0; j < list.Count; j++)
        {
            if (j == list.Count - 1)
            {
                cradList += list[j].ToString();
            }
            else
            {
                cradList += list[j].ToString() + "_";
            }
        }
        return cradList;
    }
    // 确认分解设置并上传
    private void OnReviseGoodsData()
    {
        // The local names are swapped: UndividedList feeds unDecompose and DecomposeList feeds
        // Decompose.
        string selec = OnSendString(UndividedList);
        string unselec = OnSendString(DecomposeList);

        Debug.LogWarning("undivided" + selec);
        Debug.LogWarning("decompose" + unselec);
        WWWForm form = new WWWForm();
        form.AddField("Decompose", unselec);
        form.AddField("unDecompose", selec);
        GameServer.Instance.Request("Inori.php?do=ReceivePurchaseAward", form, OnReceiveAwardData);
    }

    // 点击领取结果 并检测是否打开tips
    private float lastClickedTime;
    private float _lastClickedTime;
    private void OnClickReceive()
    {
        // The key is per user id; once stored, the tip dialog is skipped and the request is sent
        // directly.
        string PrayReceiveTip = "PrayReceive" + UserData.Instance.Info.UID;
        if (PlayerPrefs.HasKey(PrayReceiveTip))
        {
            // Passes only while _lastClickedTime is zero or below; it is then set to one minus a
            // frame's delta and nothing here lowers it again, so only the first such click in this
            // window sends the request.
            if (_lastClickedTime <= 0)
            {
                _lastClickedTime = 1f;
                _lastClickedTime -= Time.deltaTime;
                OnReviseGoodsData();
            }
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/Pray/PrayResult_Tips_MsgBox", delegate(UIMessageBox lay)
            {
                string tipTopStr = LanguageSystem.Instance.IDTable.GetUIString("Pray_PrayResult_Tips_MsgBox_Content1");
                
				string title = LanguageSystem.Instance.IDTable.GetUIString("Pray_PrayResult_Tips_MsgBox_Tips");
                lay.GetComponent<PrayResult_Tips_MsgBox>().Init(tipTopStr, title, "", "", ret =>
				{
					// 2 means agreed with the tick set, which stores the key so the tip is skipped
					// next time; 1 means agreed without the tick; 0 from the left button sends
					// nothing.
					if (ret == 2)
					{
						PlayerPrefs.SetString(PrayReceiveTip, "1");
						OnReviseGoodsData();
					}
					else if (ret == 1)
					{
						OnReviseGoodsData();
					}
				});
            });
        }
    }

    private void OnReceiveAwardData(GameServer.Response res)
    {
        // On failure the window stays open and nothing is shown.
        if (!res.Success)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", UILayer.ZOrder.Layer_MessageBox_Medium, delegate(UIMessageBox box)
        {
            box.GetComponent<SeasonReceiveAward>().Init(res.Data);
        });
        // The window closes right after opening the award box, which gets the raw response data.
        UISystem.Instance.Backward(gameObject);
    }
}
