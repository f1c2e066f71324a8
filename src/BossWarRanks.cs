/*
 * Shows a page of the boss ranking list. RankUser wraps one JSON entry of the GetRanks reply and
 * parses a field on each property read. BossWarRanks requests m_n32Amount entries starting at a
 * given rank and rebuilds the grid with one RankingElement per entry. It also remembers the
 * player's own rank from the reply, so OnMyRanks can jump to it. The honor and award data set
 * through Init are forwarded unchanged to the awards window.
 */
using UnityEngine;

/// <summary>
/// Each property re-reads the wrapped data; the numeric ones use int.Parse, so a non-numeric field
/// throws when read.
/// </summary>
public class RankUser
{
    private LitJson.JsonData m_pobjData;

    public RankUser(LitJson.JsonData data)
    {
        m_pobjData = data;
    }
    public string UID { get { return m_pobjData["Uid"].ToString(); } }
    public string Name { get { return m_pobjData["NickName"].ToString(); } }
    public int Level { get { return int.Parse(m_pobjData["Level"].ToString()); } }
    public int Rank { get { return int.Parse(m_pobjData["Rank"].ToString()); } }
    public string Sex { get { return m_pobjData["Sex"].ToString(); } }
    public string Avatar { get { return m_pobjData["Avatar"].ToString(); } }
    public int Honor { get { return int.Parse(m_pobjData["Honor"].ToString()); } }
}

public class BossWarRanks : UIWindow
{
    public GameObject m_objRankingElement;
    public UIGrid m_Rankparent;
    /// <summary>
    /// Page size sent as Amount with every ranks request.
    /// </summary>
    public int m_n32Amount = 10;
    /// <summary>
    /// Starts at 1, so OnMyRanks before any reply shows the top of the list.
    /// </summary>
    private int m_n32MyRanking = 1;
    private int m_n32MyHonor;
    private LitJson.JsonData m_pobjRankAwards;
    private LitJson.JsonData m_pobjWinAward;
    private LitJson.JsonData m_pobjHonorAwards;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // NetRGetRanks clears the loading state whether or not the request succeeded.
        op.startLoading = true;
        NetSGetRanks(1);
    }

    public void Init(int honor, LitJson.JsonData rankAwards, LitJson.JsonData winAward, LitJson.JsonData honorAwards)
    {
        m_pobjRankAwards = rankAwards;
        m_pobjWinAward = winAward;
        m_pobjHonorAwards = honorAwards;
        m_n32MyHonor = honor;
    }

    private void NetSGetRanks(int index)
    {
        WWWForm form = new WWWForm();
        form.AddField("StartRank", index);
        form.AddField("Amount", m_n32Amount);
        GameServer.Instance.Request("boss.php?do=GetRanks", form, NetRGetRanks);
    }
    private void NetRGetRanks(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        Debug.Log(ret.ToJson());
        if (ret.Success)
        {
            m_Rankparent.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
            // Destroy takes effect only at the end of the frame, so DetachChildren below also
            // removes the old rows from the grid before the new rows are added and repositioned.
            for (int k = 0; k < m_Rankparent.transform.childCount; k++)
            {
                Destroy(m_Rankparent.transform.GetChild(k).gameObject);
            }
            m_Rankparent.transform.DetachChildren();
            for (int i = 0; i < ret.Data["RankUsers"].Count; i++)
            {
                // Each entry of RankUsers becomes one row named by its index in this page, for
                // example "Rank_0" for the first.
                RankUser pobjUser = new RankUser(ret.Data["RankUsers"][i]);

                GameObject obj = GameObject.Instantiate(m_objRankingElement);
                obj.transform.parent = m_Rankparent.transform;
                obj.transform.localPosition = new Vector3(0, 0, -1);
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.name = "Rank_" + i.ToString();
                obj.GetComponent<RankingElement>().SetRank(pobjUser);
            }
            // The grid lays out the new rows on its next update.
            m_Rankparent.repositionNow = true;
            // The player's own rank is updated only on a successful reply.
            m_n32MyRanking = int.Parse(ret.Data["Rank"].ToString());
        }
    }

    private void OnTopRanks()
    {
        NetSGetRanks(1);
    }
    private void OnMyRanks()
    {
        NetSGetRanks(m_n32MyRanking);
    }

    private void OnAwards()
    {
        UISystem.Instance.CreateWindow("GUI/BossWar/BossHonorAwards", (layer) =>
            {
                layer.GetComponent<BossHonorAwards>().Init(m_n32MyHonor, m_pobjRankAwards, m_pobjWinAward, m_pobjHonorAwards);
            });
    }

    private void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
