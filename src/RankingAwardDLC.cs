/*
 * Shows the ranking rewards for a season or a DLC map together with the player's rank and the time
 * left. For a DLC map it also shows a claim button that posts the stored map id and, on success,
 * hides the button and opens a reward popup. The list rows use one of two item methods, chosen by
 * the type string.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RankingAwardDLC : UIWindow
{
    public GameObject m_prefabList;
    public UIGrid m_gridList;
    public UIDraggablePanel m_drgpanelItems;

    public UILabel m_myrank_txt;
    public UILabel m_DaysRemaining;
    public GameObject m_ObjRecieve;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
    }

    public void Init(JsonData data, string m_dlc_type)
    {
        Transform temp = null;
        for (int i = 0; i < m_gridList.transform.childCount;)
        {
            temp = m_gridList.transform.GetChild(0);
            temp.parent = null;
            Destroy(temp.gameObject);
        }
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
        m_gridList.transform.localPosition = new Vector3(0f, 0f);

        // Because of the short-circuit, ReceiveStatus is only read for type "1", so season data
        // does not need that field.
        IsCanReceiveAward(m_dlc_type == "1" && data["ReceiveStatus"].ToString() == "1");

        if (data.Contains("NotOver"))
        {
            SetRemainingTime(data["NotOver"].ToString());
        }
        else
        {
            // With no NotOver value, the whole remaining-time row, the label's parent, is hidden.
            m_DaysRemaining.transform.parent.gameObject.SetActive(false);
        }

        // UserRank must be an integer string, since every row compares against it.
        int userrank = int.Parse(data["UserRank"].ToString());
        m_myrank_txt.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("DLC_MyRank_Txt"), new string[] { data["UserRank"].ToString() });

        JsonData myAwardData = data["RankAward"];

        for (int i = 0; i < myAwardData.Count; i++)
        {
            GameObject obj = GameObject.Instantiate(m_prefabList);
            obj.transform.parent = m_gridList.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);

            // Rows are created for any type, but only "1" or "2" fill them with data.
            if (m_dlc_type == "2")
            {
                obj.GetComponent<DLCRankingAwardItem>().SetSeasonRankingAwwardItemData(myAwardData[i], userrank);
            }
            else if (m_dlc_type == "1")
            {
                obj.GetComponent<DLCRankingAwardItem>().SetDLCRankingAwwardItemData(myAwardData[i], userrank);
            }
        }
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
    }

    public void SetRemainingTime(string lefttime)
    {
        // Only the largest nonzero part is shown, rounded up by one. For example, parts
        // "2","5","10" show 3 with the day label, and "0","0","45" show 46 with the minutes label.
        string[] timeString = Common.TimeStampToDHM(int.Parse(lefttime));
        string timestr = "";
        if (int.Parse(timeString[0]) >= 1)
        {
            timestr = (int.Parse(timeString[0]) + 1).ToString() + LanguageSystem.Instance.IDTable.GetUIString("DLC_Day");
        }
        else if (int.Parse(timeString[1]) >= 1)
        {
            timestr = (int.Parse(timeString[1]) + 1).ToString() + LanguageSystem.Instance.IDTable.GetUIString("DLC_Hour");
        }
        else if (int.Parse(timeString[2]) >= 1)
        {
            timestr = (int.Parse(timeString[2]) + 1).ToString() + LanguageSystem.Instance.IDTable.GetUIString("DLC_Minutes");
        }

        // If every part is zero, or none is at least one, the end text replaces the countdown.
        if (string.IsNullOrEmpty(timestr))
        {
            m_DaysRemaining.text = LanguageSystem.Instance.IDTable.GetUIString("DLC_END");
            return;
        }

        m_DaysRemaining.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("DLC_TimeRemaining"), new string[] { timestr });

    }

    public void IsCanReceiveAward(bool isOn)
    {
        m_ObjRecieve.SetActive(isOn);
    }

    public void OnClickReceive()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm temp = new WWWForm();
        temp.AddField("MapId", DreamWarDLC.m_DLC_Map_Id);
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=ReceiveRankAward", temp, OnReceiveRankAward);
    }

    void OnReceiveRankAward(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        // On failure the claim button stays visible, so the player can try again.
        if (ret.Success)
        {
            IsCanReceiveAward(false);
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", (UIMessageBox box) =>
            {
                box.GetComponent<SeasonReceiveAward>().Init(ret.Data);
            });
        }
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
