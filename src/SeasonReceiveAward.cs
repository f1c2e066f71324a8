/*
 * Shows a popup that lists the awards just claimed. Init spawns one SeasonReceiveAwardItem per
 * JSON entry into the grid, requests fresh user info and lays out the grid. A callback registered
 * through OnCallBack is invoked with 1 by CloseSelf before Confirm closes the box.
 */
using UnityEngine;
using System;
using LitJson;

public class SeasonReceiveAward : UIMessageBox
{
    public GameObject m_pobjSeasonReceiveAwardItem;
    public UIGrid m_gridItem;
    public UISprite m_Cancel;
    public UIDraggablePanel m_drgpanelItems;
    Action<int> Callback = null;

    public void Init(JsonData award)
    {
        for (int i = 0; i < award.Count; i++)
        {
            GameObject item = Instantiate(m_pobjSeasonReceiveAwardItem);
            item.transform.parent = m_gridItem.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0f, 0f, 0f);
            item.name = i.ToString();
            item.GetComponent<SeasonReceiveAwardItem>().Init(award[i]);
        }
        // Asks for updated user info so balances reflect the claimed awards.
        UserData.Instance.RequestUserInfo();
        m_gridItem.Reposition();
    }

    public void OnCallBack(Action<int> _Callback)
    {
        Callback = _Callback;
    }

    public void CloseSelf()
    {
        // Without a registered callback, the box simply closes.
        if (Callback != null)
        {
            Callback(1);
        }
        Confirm();
    }
}
