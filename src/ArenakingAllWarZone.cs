/*
 * Shows the cross-server arena zone overview. On load it asks the server for the highest open war
 * zone and broadcasts "openZone" once for each zone id, so child zone icons can react. A centring
 * scroller tracks which zone icon is in focus. Rank replies fill a DynamisObj, whose creation
 * callback hands each entry to a GetOpponentItem. Choosing a zone closes this window and
 * initialises the ArenakingRank window that Backward returns, so m_maxZone must be set by the
 * first reply before any zone can be opened.
 */
using UnityEngine;

/// <summary>
///  跨服竞技场总排行
/// 
/// </summary>
public class ArenakingAllWarZone : UIWindow
{
    //创建对象
    public GameObject m_objElement;
    //创建父级
    public UIGrid m_gridParent;
    //动态加载组件
    public DynamisObj m_DynamisObj;
    public StringIDLabel m_warZone;
    public UISprite m_sprWarZone;
    public GameObject m_objRuleTxt;

    public UICenterOnChild m_centerObj;

    public StringIDLabel m_objSelectWarZone;

    //最大战区ID
    private int m_maxZone;
    /// <summary>
    /// Zone shown by Init; it starts at 1 and is the zone NetSGetRanks requests.
    /// </summary>
    private int m_warzone = 1;

    /// <summary>
    /// 入口函数
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        m_objRuleTxt.SetActive(false);
        // This must be set before DynamisObj creates any element, because AddObjCallBack is what
        // initialises each created row.
        m_DynamisObj.m_CreateObjCallback = AddObjCallBack;
        NetSOpenZoneInfo();

        m_centerObj.onFinished = OnCenterFinished;
    }

    /// <summary>
    /// Both keys are built from the zone number, e.g. zone 3 gives label key "warzone_3" and sprite
    /// "jjc3".
    /// </summary>
    public void Init(int warzone)
    {
        m_warzone = warzone;
        m_warZone.stringID = "warzone_" + m_warzone;
        m_sprWarZone.spriteName = "jjc" + m_warzone;
    }

    /// <summary>
    /// 发送 开放战区信息
    /// </summary>
    public void NetSOpenZoneInfo()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Amount", 10);
        GameServer.Instance.Request("arenaking.php?do=OpenZoneInfo", form, NetROpenZoneInfo);
    }

    private void NetROpenZoneInfo(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            // Until this line runs m_maxZone stays 0, so ToZoneRank rejects every zone.
            m_maxZone = int.Parse(ret.Data["maxWarZoneId"].ToString());
            for (int i = 1; i <= m_maxZone; i++)
            {
                // Sent to this object and its children; with maxWarZoneId 3 the calls are
                // openZone(1), openZone(2) and openZone(3).
                BroadcastMessage("openZone", i);
            }
        }
        else
        {
            // A failed request closes the window rather than showing an empty zone list.
            UISystem.Instance.Backward(gameObject);
        }
    }

    /// <summary>
    /// 获取总排行
    /// </summary>
    public void NetSMyWarZoneRank()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Amount", 10);
        GameServer.Instance.Request("arenaking.php?do=MyWarZoneRank", form, NetRGetRanks);
    }

    /// <summary>
    /// 获取指定战区排行
    /// </summary>
    public void NetSWarZoneRank(int warzone)
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Amount", 10);
        // Same endpoint and callback as NetSMyWarZoneRank, but ZoneId and StartRank 1 ask for the
        // first 10 ranks of the given zone.
        form.AddField("ZoneId", warzone);
        form.AddField("StartRank", 1);
        GameServer.Instance.Request("arenaking.php?do=MyWarZoneRank", form, NetRGetRanks);
    }

    private void NetSGetRanks()
    {
        UISystem.Instance.StartLoading(gameObject);
        NetSWarZoneRank(m_warzone);
    }

    private void NetRGetRanks(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            //创建组件
            addElement(ret.Data);
        }
    }

    private void NetSGetMyRanks()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Amount", 10);
        GameServer.Instance.Request("arenaking.php?do=GetMyRank", form, NetRGetMyRanks);
    }

    private void NetRGetMyRanks(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            //创建组件
            addElement(ret.Data);
        }
    }

    private void addElement(LitJson.JsonData data)
    {
        // Only the "Ranks" array of the reply is used; DynamisObj builds the objects and calls
        // AddObjCallBack on each one.
        m_DynamisObj.Init(data["Ranks"]);
    }

    private void AddObjCallBack(GameObject obj, LitJson.JsonData data)
    {
        obj.GetComponent<GetOpponentItem>().Init(data);
    }

    public void CreateRank(int warZone)
    {
        // After Init, the window returned by Backward is cast to ArenakingRank and given the zone
        // with true, where ToZoneRank passes false.
        Init(warZone);
        ((UISystem.Instance.Backward(gameObject) as ArenakingRank)).Init(warZone, true);
    }

    void OnRankAwards()
    {
        UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingRankAwards");
    }

    void OnWarZoneRank()
    {
        // Falls back to zone 1 when the centred object has no WarZoneIcon.
        WarZoneIcon temp = m_centerObj.centeredObject.GetComponent<WarZoneIcon>();
        if (temp != null)
        {
            ToZoneRank(temp.m_warZoneID);
        }
        else
        {
            ToZoneRank(1);
        }
    }
    void OnCenterFinished()
    {
        WarZoneIcon temp = m_centerObj.centeredObject.GetComponent<WarZoneIcon>();
        if (temp != null)
        {
            // Keeps the selected-zone label in step with whichever icon the centring finished on.
            m_objSelectWarZone.stringID = "warzone_" + temp.m_warZoneID;
        }
        else
        {
            m_objSelectWarZone.stringID = "warzone_" + 1;
        }

    }
    void ToZoneRank(int warZone)
    {
        // Zones above the highest open zone are ignored, as is every zone while m_maxZone is still
        // 0.
        if (warZone > m_maxZone) return;
        ((UISystem.Instance.Backward(gameObject) as ArenakingRank)).Init(warZone, false);
    }
    void OnWarLog()
    {
        UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingFightRecord");
    }
    void OnWarZoneTxt()
    {
        m_objRuleTxt.SetActive(true);
    }


    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }

}
