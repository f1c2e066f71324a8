/*
 * Ranking window with two tabs: an all-points ranking and a time-limited ranking. A status string
 * chooses which tab buttons appear and which tab opens first. Each tab switches its button art and
 * panel, then requests data for the map that DreamWarDLC has stored statically. The time-limited
 * tab picks its endpoint by the stored DLC type. OnLoad caches the button child objects that both
 * tab handlers use, so it has to run before Init.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GloryPeakDLC : UIWindow
{
    /// <summary>
    /// Holds the tab that is showing. It starts empty, so the first click always loads. It is never
    /// reset, so a later Init that lands on the tab already shown sends no new request.
    /// </summary>
    string m_Type = "";
    string m_Status = "0";//0全部代表  1只有荣耀之巅 2只有幻梦之境环
    public GameObject m_btnGloryPeak;
    GameObject m_btnGloryPeak_Select;
    GameObject m_btnGloryPeak_UnSelect;
    public DLCGloryPeakGroup m_objGloryPeakGroup;

    public GameObject m_btnTimeLimitedRanking;
    GameObject m_btnTimeLimitedRanking_Select;
    GameObject m_btnTimeLimitedRanking_UnSelect;
    public DLCTimeLimitedRankGroup m_objTimeLimitedRanking;

    protected override void OnLoad(UISystem.Navigation op)
    {
        m_btnGloryPeak_Select = m_btnGloryPeak.transform.Find("select").gameObject;
        m_btnGloryPeak_UnSelect = m_btnGloryPeak.transform.Find("unselect").gameObject;

        m_btnTimeLimitedRanking_Select = m_btnTimeLimitedRanking.transform.Find("select").gameObject;
        m_btnTimeLimitedRanking_UnSelect = m_btnTimeLimitedRanking.transform.Find("unselect").gameObject;

        op.transparent = true;
    }

    public void Init(string status)
    {
        m_Status = status;
        SetBtnInfo();
    }

    public void SetBtnInfo()
    {
        m_btnGloryPeak.SetActive(m_Status == "0" || m_Status == "1");
        m_btnTimeLimitedRanking.SetActive(m_Status == "0" || m_Status == "2");

        // For example, status "0" shows both buttons and opens the all-points tab. "2", or any
        // other value, opens the time-limited tab.
        if (m_Status == "0" || m_Status == "1")
        {
            OnClickGloryPeak();
        }
        else
        {
            // The all-points button is hidden in this case, so the ranking button takes its place.
            m_btnTimeLimitedRanking.transform.localPosition = m_btnGloryPeak.transform.localPosition;

            OnClickTimeLimitedRanking();
        }
    }

    public void OnClickGloryPeak()
    {
        if (m_Type == "GloryPeak")
            return;

        m_Type = "GloryPeak";

        m_btnGloryPeak_Select.SetActive(true);
        m_btnGloryPeak_UnSelect.SetActive(false);
        m_btnTimeLimitedRanking_Select.SetActive(false);
        m_btnTimeLimitedRanking_UnSelect.SetActive(true);
        m_objGloryPeakGroup.gameObject.SetActive(true);
        m_objTimeLimitedRanking.gameObject.SetActive(false);

        // The map id is sent as a form field, and the whole response data goes to the group.
        UISystem.Instance.StartLoading(gameObject);

        WWWForm temp = new WWWForm();
        temp.AddField("MapId", DreamWarDLC.m_DLC_Map_Id);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=GetAllPointRank", temp, (GameServer.Response res) =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            m_objGloryPeakGroup.SetData(res.Data);
        });
    }

    public void OnClickTimeLimitedRanking()
    {
        if (m_Type == "TimeLimitedRanking")
            return;

        m_Type = "TimeLimitedRanking";

        m_btnGloryPeak_Select.SetActive(false);
        m_btnGloryPeak_UnSelect.SetActive(true);
        m_btnTimeLimitedRanking_Select.SetActive(true);
        m_btnTimeLimitedRanking_UnSelect.SetActive(false);
        m_objGloryPeakGroup.gameObject.SetActive(false);
        m_objTimeLimitedRanking.gameObject.SetActive(true);

        // Season type "2" uses the season endpoint without a map id, and type "1" posts MapId to
        // the DLC endpoint. Any other type switches the panels but requests nothing.
        if (DreamWarDLC.m_DLC_Type == "2")
        {
            UISystem.Instance.StartLoading(gameObject);

            GameServer.Instance.Request("seasonmapstage.php?do=Rank", null, (GameServer.Response res) =>
            {
                UISystem.Instance.OnLoadOK(gameObject);
                m_objTimeLimitedRanking.SetData(res.Data["Ranks"]);
                m_objTimeLimitedRanking.SetMyRank(res.Data["UserRank"]);
            });
        }
        else if(DreamWarDLC.m_DLC_Type == "1")
        {
            UISystem.Instance.StartLoading(gameObject);

            WWWForm temp = new WWWForm();
            temp.AddField("MapId", DreamWarDLC.m_DLC_Map_Id);

            GameServer.Instance.Request("seasonmapstagedlc.php?do=GetRank", temp, (GameServer.Response res) =>
            {
                UISystem.Instance.OnLoadOK(gameObject);
                m_objTimeLimitedRanking.SetData(res.Data["Ranks"]);
                m_objTimeLimitedRanking.SetMyRank(res.Data["UserRank"]);
            });
        }
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
