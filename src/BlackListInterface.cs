/*
 * Shows the blocked-player list. It joins every UID in the BlackList singleton into one request,
 * stores the returned Friend records in m_listblacks, and hands their count to a ListCycle whose
 * rows read that list back by UID. Every change, whether from a row's unblock or the clear button,
 * goes through SetRefresh, which repeats the same fetch.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class BlackListInterface : UIWindow
{
    public GameObject m_objLabelBlackCnt;

    private ListCycle m_listCycle;
  
    private bool m_bBattle;      //Prevent repeated clicked

    /// <summary>
    /// Set just before ShowNumberOfPlayers and reset inside it, so every response updates the count
    /// label and ends the loading state.
    /// </summary>
    private bool m_bReceiveBlackFirst;
    private bool m_bRefresh;

    protected override void OnLoad(UISystem.Navigation op)
    {
        m_bBattle = true;
        m_listCycle = GetComponent<ListCycle>();
        OnGetUserBlacks();
    }

    void OnGetUserBlacks()
    {
        System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();//String buffers
        foreach (KeyValuePair<string, string> kvp in Singleton<BlackList>.Instance.black_list)
        {
            // Each UID gets a trailing underscore, so keys a and b send "a_b_"; an empty black
            // list sends an empty string.
            string uID = kvp.Key + "_";
            strBuilder.Append(uID);
        }
        RequestPlayerInfo(strBuilder.ToString());
    }
    void ShowNumberOfPlayers()
    {
        //Show the number of blocked players once data is received
        if (m_bReceiveBlackFirst)
        {
            m_objLabelBlackCnt.GetComponent<UILabel>().text = Singleton<BlackList>.Instance.black_list.Count.ToString();
            UISystem.Instance.OnLoadOK(gameObject);
            m_bReceiveBlackFirst = false;
        }
    }

    void RequestPlayerInfo(string uID)
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Uids", uID);
        GameServer.Instance.Request("friend.php?do=Shield", form, OnNetGetPlayerInfo);
        
    }
    public List<Friend> m_listblacks = new List<Friend>();

    void OnNetGetPlayerInfo(GameServer.Response res)
    {

        // Write data
        m_listblacks.Clear();
        for (int i =0; i <res.Data["Friends"].Count;i++){
      
            m_listblacks.Add(new Friend(res.Data["Friends"][i]));

           

        }
        // Each row gets the UID at its index, which BalckPanelControl_blue uses to find the record
        // again in m_listblacks.
        m_listCycle.Init(m_listblacks.Count,
        (int index, GameObject obj) =>
        {
            (obj.GetComponent<BalckPanelControl_blue>()).Init(m_listblacks[index].UID.ToString(), gameObject);
        });
        // ShowNumberOfPlayers
        if (!m_bReceiveBlackFirst)
        {
            m_bReceiveBlackFirst = true;
            ShowNumberOfPlayers();
        }
    }

    //Refresh before pop-up player data changed
    public void SetRefresh (bool flag)
    {
        m_bRefresh = flag;
        // The flag is cleared straight after the refetch starts, so each true call triggers
        // exactly one request.
        if (m_bRefresh)
        {
            OnGetUserBlacks();
            m_bRefresh = false;
        }

    }

    void OnClickClear()
    {
        Singleton<BlackList>.Instance.Clear();
        SetRefresh(true);
    }
    void OnClickReturn()
    {
        if (m_bBattle)
        {
            UISystem.Instance.Backward(gameObject, null);
        }
    }
}
