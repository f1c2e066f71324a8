/*
 * Runs the explorers ranking window. Each request clears the old rows and posts the start rank and
 * row count; on success it stores the returned array in jdata and lets ListCycle build one
 * ExplorersRankItem per entry through responseGetRanks. The user's own rank from the response body
 * goes to ExplorersController. ExplorersRankUser wraps one entry and parses its fields on each
 * access.
 */
using UnityEngine;
using System;
using LitJson;

public class ExplorersRanking : UIWindow
{
    public int m_n32Amount = 10;      //template displays no more than 10 items

    private LitJson.JsonData m_pobjRankAwards;
    private LitJson.JsonData m_pobjWinAward;
    private LitJson.JsonData m_pobjHonorAwards;

    
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        // send the interface to get ranking
        NetSGetRanks(0);
    }
    private void Clear()
    {
        lc = GetComponent<ListCycle>();
        var o = lc.m_objGrids.transform;
        if (o == null) { return; }
        if (o.childCount == 0) { return; }

        for (int i = 0; i < o.childCount; i++)
        {
            Destroy(o.GetChild(i).gameObject);
        }

        o.DetachChildren();
    }
    private void NetSGetRanks(int index)
    {
        Clear();// clear the grids before requesting
        var wwwForm = new WWWForm();
        // OnLoad and OnGetRank send 0, and OnMyRanks sends 1.
        wwwForm.AddField("UserRank", index);
        wwwForm.AddField("Amount", this.m_n32Amount);
        GameServer.Instance.Request("SecretLand.php?do=RankList", wwwForm, NetRGetRanks);
    }
    LitJson.JsonData jdata;
    ListCycle lc;
    void responseGetRanks(int id, GameObject go)
    {
        var view = go.GetComponent<ExplorersRankItem>();
        ExplorersRankUser rank = new ExplorersRankUser(jdata[id]);
        view.SetRank(rank);
    }
    void NetRGetRanks(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        Debug.Log(ret.ToJson());
        if (ret.Success)
        {
            // jdata must be set before lc.Init, because the row callback reads it.
            jdata = ret.Data;
            lc = GetComponent<ListCycle>();
            lc.Init(jdata.Count, responseGetRanks);
            ExplorersController.Instance.CurrentRank = ret.Body["UserRank"].ToString();
        }
    }
    void OnAward()
    {
        UISystem.Instance.CreateWindow("GUI/RuinExplorers/ExplorersRankAward");
    }

    void OnMyRanks()
    {
        NetSGetRanks(1);
    }
    void OnGetRank()
    {
        NetSGetRanks(0);
    }
    void OnReturn()//go back
    {
        UISystem.Instance.Backward(gameObject, null);
    }
}



/// Ranking class
public class ExplorersRankUser
{
    JsonData m_jsonData = null;
    public ExplorersRankUser(JsonData data)
    {
        m_jsonData = data;
    }
    public string Uid { get { return m_jsonData["Uid"].ToString(); } }

    public string NickName { get { return m_jsonData["NickName"].ToString(); } }

    /// <summary>
    /// int.Parse throws FormatException if the JSON value is not an integer.
    /// </summary>
    public int Level { get { return int.Parse(m_jsonData["Level"].ToString()); } }

    public string Avatar { get { return m_jsonData["Avatar"].ToString(); } }

    public string Sex { get { return m_jsonData["Sex"].ToString(); } }

    public int Rank { get { return int.Parse(m_jsonData["Rank"].ToString()); } }

    public string Scores { get { return m_jsonData["Scores"].ToString(); } }
}
