/*
 * Runs a message box listing the avatars the player can choose. Init stores the change callback
 * and requests the card ids. GetAllAvatars builds the id list, fills a recycled list row by row,
 * and presents the box. Picking a slot posts its id to the server. Only after the server succeeds
 * does the box move the arrow, update the user's avatar and call the change callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeadersInterface : UIMessageBox
{
    private ListCycle m_listCycle;

    private List<string> m_headerData = new List<string>();

    public HeaderPrefab m_curHeaderObj;

    private Action m_funcOnHeaderChanged;

    public void Init(Action OnHeaderChanged)
    {
        m_funcOnHeaderChanged = OnHeaderChanged;
        m_listCycle = GetComponent<ListCycle>();
        UISystem.Instance.StartLoading(null);
        GameServer.Instance.Request("card.php?do=GetAvatarCardids", null, GetAllAvatars);
    }

    protected override void OnPresent()
    {
    }

    private void GetAllAvatars(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(null);
        if (!res.Success)
        {
            Cancel();
            return;
        }
        m_headerData.Clear();
        // An empty id goes first so it fills the first slot; HeaderPrefab turns it into "0".
        m_headerData.Add("");
        int i = 0;
        for (int count = res.Data["CardIds"].Count; i < count; i++)
        {
            m_headerData.Add(res.Data["CardIds"][i].ToString());
        }
        int childCount = m_listCycle.m_objPrefab.transform.childCount;
        // The row count is ceil(ids / slots per row). For example, 11 ids with 4 slots per prefab
        // row give 3 rows, where the last row has 3 active slots and 1 hidden.
        m_listCycle.Init(Mathf.CeilToInt(m_headerData.Count / (float)childCount), delegate (int index, GameObject obj)
        {
            Transform row = obj.transform;
            int j = 0;
            int slotCount = row.childCount;
            int firstIndex = index * slotCount;
            int headerCount = m_headerData.Count;
            for (; j < slotCount; j++)
            {
                int headerIndex = firstIndex + j;
                row.GetChild(j).gameObject.SetActive(headerIndex < headerCount);
                if (headerIndex < headerCount)
                {
                    row.GetChild(j).GetComponent<HeaderPrefab>().Init(m_headerData[headerIndex], OnSelectHeader);
                }
            }
        });
        // OnPresent is overridden empty, so the base presentation happens here, only after the
        // list is built.
        base.OnPresent();
    }

    private void OnSelectHeader(HeaderPrefab item)
    {
        UISystem.Instance.StartLoading(null);
        WWWForm form = new WWWForm();
        form.AddField("Avatar", item.ID);
        GameServer.Instance.Request("user.php?do=EditAvatar", form, delegate (GameServer.Response res)
        {
            UISystem.Instance.OnLoadOK(null);
            if (res.Success)
            {
                // The previous current slot may be unset or destroyed, so its arrow is cleared
                // only if it still exists.
                if ((bool)m_curHeaderObj)
                {
                    m_curHeaderObj.setArrowIconVisible(v: false);
                }
                m_curHeaderObj = item;
                m_curHeaderObj.setArrowIconVisible(v: true);
                UserData.Instance.Info.Avatar = m_curHeaderObj.ID;
                if (m_funcOnHeaderChanged != null)
                {
                    m_funcOnHeaderChanged();
                }
            }
        });
    }

    private void OnClickClose()
    {
        Confirm();
    }
}
