/*
 * Window that lists fight records for one map, fetched from the server. Init stores the map id and
 * requests every record with an empty nickname. OnGetRecords then keeps the "legionFightInfo"
 * array and sizes the list cycle to its count, and Callback fills a row object from the record at
 * its index. OnSearch and Search send the same request with a nickname, and OnFindRecord clears
 * and rebuilds the list. A failed first load closes the window, while a failed search keeps the
 * current list.
 */
using UnityEngine;


using LitJson;


public class legionRecordInterface : UIWindow
{

    public ListCycle m_Cycle;
    /// <summary>
    /// Holds the array last received, which Callback indexes by row.
    /// </summary>
    JsonData m_JsData;

    string m_strId;
    protected override void OnLoad(UISystem.Navigation op)
    {
    }
    

    public void Init(string id)
    {
        m_strId = id;
        WWWForm form = new WWWForm();
        form.AddField("MapId",id);
        form.AddField("NickName","");
        GameServer.Instance.Request("legionattack.php?do=GetFightRecords", form, this.OnGetRecords);
        UISystem.Instance.StartLoading(this.gameObject);
    }
    void OnGetRecords(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (!res.Success || res.NetError)
        {
            // The window closes on failure, since it has no records to show.
            UISystem.Instance.Backward(this.gameObject,null);
            return ;
        }
        m_JsData = res.Data["legionFightInfo"];
        m_Cycle.Init(res.Data["legionFightInfo"].Count,new ListCycle.UpdateCallback(this.Callback));
    }

    void OnFindRecord(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (!res.Success || res.NetError)
        {
            return;
        }
        m_JsData = res.Data["legionFightInfo"];
        // Clear comes before Init so the rows from the earlier result are dropped before the list
        // is sized again.
        m_Cycle.Clear();
        m_Cycle.Init(res.Data["legionFightInfo"].Count, new ListCycle.UpdateCallback(this.Callback));
    }

    void Callback(int index, GameObject obj)
    {
        obj.GetComponent<legionRecord>().Init( m_JsData[index] );
    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(this.gameObject,null);
    }

    void OnClickSearch()
    {
        UISystem.Instance.CreateMessageBox("GUI/Arena/LegionsBattle/LegionRecordSearchBoxPrefab", delegate(UIMessageBox layer)
        {
            Search search = layer.GetComponent<Search>();
            search.Init(this);
            search.SetCallback(OnSearch);
        });
    }

    void OnSearch(int ret)
    {
        // Only a result of 1 runs a search; it searches for the current player's own nickname.
        if (ret != 1)
        {
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField("MapId",m_strId);
        form.AddField("NickName",UserData.Instance.Info.NickName);
        GameServer.Instance.Request("legionattack.php?do=GetFightRecords", form, this.OnFindRecord);
        UISystem.Instance.StartLoading(this.gameObject);
    }

    /// <summary>
    /// Uses the map id stored by Init, so Init must have run before a search.
    /// </summary>
    public void Search(string text)
    {
        WWWForm form = new WWWForm();
        form.AddField("MapId",m_strId);
        form.AddField("NickName",text);
        GameServer.Instance.Request("legionattack.php?do=GetFightRecords", form, this.OnFindRecord);
        UISystem.Instance.StartLoading(this.gameObject);
    }


}
