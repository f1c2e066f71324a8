/*
 * Shows the member list of the player's legion and the actions on the selected member. Init sets
 * button visibility from UserData.Instance.Legion.Duty and requests the members. OnAckLegionMember
 * then rebuilds a pool of ten panels, loaded asynchronously and kept in m_objRecords in index
 * order. As the list is dragged, Update recycles these panels by moving one from one end of the
 * pool to the other and refilling it with the matching member entry, so ten panels serve any
 * member count. Selection is tracked by uid and nickname rather than by panel, because panels are
 * reused; the add-friend, transfer and reject requests read it, and transfer and reject reload the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class LegionMemberInterface : MonoBehaviour
{
    public UIGrid m_objGrids;
    /// <summary>
    /// Members array of the last reply; Update indexes it when recycling.
    /// </summary>
    private JsonData m_JsData;
    public GameObject m_objChangeCapitalButton;
    public GameObject m_objRejectButton;
    /// <summary>
    /// Uid of the selected member, null when nothing is selected. Unlike a panel reference, it
    /// survives recycling.
    /// </summary>
    private string m_strSelectUdid;
    private string m_strSelectNickName;
    /// <summary>
    /// Panel Y right after the last reload; Update counts scrolled rows from it.
    /// </summary>
    private float m_fOrignalY;
    /// <summary>
    /// Panel Y on the previous frame, used to tell drag direction.
    /// </summary>
    private float m_fLastY;
    private UIPanel m_objPanel;
    private UIDraggablePanel m_objDraggablePanel;
    private GameObject m_objTabControl;
    /// <summary>
    /// Set after a successful transfer and never cleared, so every later reload marks the tab
    /// control dirty.
    /// </summary>
    private bool m_bChangeCapital = false;

    public void Init(GameObject tabControl)
    {
        m_strSelectUdid = null;
        m_strSelectNickName = null;
        // Duty 1 shows both buttons, duty 2 only the reject button, and duties 3 to 5 neither. Any
        // other value leaves the buttons as they were.
        switch (UserData.Instance.Legion.Duty)
        {
            case 1:
                m_objChangeCapitalButton.SetActive(true);
                m_objRejectButton.SetActive(true);
                m_objChangeCapitalButton.SetActive(true);
                break;
            case 2:
                m_objChangeCapitalButton.SetActive(false);
                m_objRejectButton.SetActive(true);
                break;
            case 3:
            case 4:
            case 5:
                m_objChangeCapitalButton.SetActive(false);
                m_objRejectButton.SetActive(false);
                break;
        }
        m_objTabControl = tabControl;
        GameServer.Instance.Request("legion.php?do=GetMember", null, this.OnAckLegionMember);
        UISystem.Instance.StartLoading(m_objTabControl);
        // The draggable panel is the grid's parent, and the clip panel sits on the same object.
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
      
    }

    private void OnAckLegionMember(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);
        // On failure the tab is switched away and this view is hidden.
        if (res.NetError || (! res.Success))
        {
            m_objTabControl.GetComponent<LegionTabControl>().ChangeTab();
            gameObject.SetActive(false);
            return;
        }

        // Panels are rebuilt, so the old selection is dropped.
        m_strSelectUdid = null;
        m_strSelectNickName = null;

        // Old pooled panels are destroyed and also detached. Destroy only takes effect at the end
        // of the frame, so detaching removes them from the grid at once.
        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }

        m_JsData = res.Data["Members"];

        string path = "GUI/Society/legion/Member/LegionMemberPanel_chs";
        // Always ten pooled panels. Slots beyond the member count are hidden, not left out, so the
        // pool is complete for recycling. Loading is asynchronous, so records are inserted in
        // index order whatever order the loads finish in.
        for (int i = 0; i < 10; i++)
        {
            // A copy of the loop variable, so each asynchronous callback sees its own slot index.
            int index = i;
            ResourceSystem.LoadAsync(path,
               (Object prefab) =>
               {
                   if (prefab == null)
                   {
                       DebugLog.LogWarning(path + " could not found!");
                       return;
                   }
                   GameObject panel = Object.Instantiate(prefab) as GameObject;
                   panel.transform.parent = m_objGrids.transform;
                   // Placed by index, one cell height per row downward; index 3 with a cell height
                   // of 100 sits at y -300.
                   panel.transform.localPosition = new Vector3(0, -index * m_objGrids.cellHeight, -1);
                   panel.transform.localScale = Vector3.one;
                   // Names are zero padded, for example 00003.
                   panel.name = index.ToString("00000");
                   if (index < res.Data["Members"].Count)
                   {
                       panel.GetComponent<LegionMemberPanel>().Init(m_JsData[index], this.gameObject);
                   }
                   else
                   {
                       panel.SetActive(false);
                   }

                   Item item = new Item();
                   item.m_n32Index = index;
                   item.m_pobjGameObject = panel;
                   // If slots 0 and 2 are already recorded, slot 1 is inserted at position 1,
                   // before slot 2.
                   int pos = m_objRecords.FindIndex(r => r.m_n32Index > index);
                   if (pos < 0)
                   {
                       pos = m_objRecords.Count;
                   }
                   m_objRecords.Insert(pos, item);
               });
        }

        m_objGrids.Reposition();

        if (m_bChangeCapital == true)
        {
            m_objTabControl.GetComponent<LegionTabControl>().SetDirty();
        }

        // The scroll view returns to the top: the panel offset and the clip offset are zeroed, and
        // both Y baselines are taken from there, so Update counts rows from the top again.
        m_objDraggablePanel.transform.localPosition = Vector3.zero;
        m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    /// <summary>
    /// One pooled panel and the member row it currently represents. The row may be negative or past
    /// the last member, and then the panel is hidden.
    /// </summary>
    class Item
    {
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }
    /// <summary>
    /// Pool kept sorted by m_n32Index, lowest first; Update treats the first and last entries as
    /// the ends of the shown window.
    /// </summary>
    private List<Item> m_objRecords = new List<Item>();

    private void Update()
    {
        // Recycling removes one end before reading the other, so at least two records are needed.
        // This also skips frames before the asynchronous loads have filled the pool.
        if (m_objRecords.Count < 2)
        {
            return;
        }
        
        if (m_fLastY < m_objPanel.transform.localPosition.y) //向上拖动, 底端要增加项目
        {
            // Rows scrolled past the top, truncated toward zero, minus two rows of margin. With
            // cell height 100 and 450 scrolled, 4 - 2 = 2, so the panels for rows 0 and 1 move to
            // rows 10 and 11.
            int n32Curgrids = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY)/ m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            n32Curgrids -= 2;
            while(m_objRecords[0].m_n32Index < n32Curgrids)
            {
                Item item = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                item.m_n32Index = m_objRecords[m_objRecords.Count-1].m_n32Index + 1;
                m_objRecords.Add(item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);
                // Rows outside the member array, including negative rows when the list is dragged
                // past the top, are hidden rather than filled.
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                    continue;
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<LegionMemberPanel>().Init(m_JsData[item.m_n32Index], gameObject);
                    LegionMemberPanel panel = item.m_pobjGameObject.GetComponent<LegionMemberPanel>();
                    // A refilled panel may have shown another member before, so its highlight is
                    // set again from the selected uid.
                    if (panel.GetUid() != m_strSelectUdid)
                    {
                        panel.Cancel();
                    }
                    else
                    {
                        panel.Active();
                    }
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y) //向下拖动, 顶端要增加项目
        {
            int n32Curgrids = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            n32Curgrids -= 2;

            // Adding the pool size gives the highest row kept at the bottom end. With 150
            // scrolled, 1 - 2 + 10 = 9, so rows 11 and 10 move back to rows 1 and 0.
            n32Curgrids += 10;
            while (m_objRecords[m_objRecords.Count-1].m_n32Index > n32Curgrids)
            {
                Item item = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index <0)
                {
                    item.m_pobjGameObject.SetActive(false);
                    continue;
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<LegionMemberPanel>().Init(m_JsData[item.m_n32Index], gameObject);
                    LegionMemberPanel panel = item.m_pobjGameObject.GetComponent<LegionMemberPanel>();
                    if (panel.GetUid() != m_strSelectUdid)
                    {
                        panel.Cancel();
                    }
                    else
                    {
                        panel.Active();
                    }
                }
            }
        }
        // The baseline is updated on every frame, including frames without movement.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    /// <summary>
    /// Searches only the pooled panels, so a selected member whose row is not currently in the pool
    /// yields null; Update restores the right highlight when that row is refilled. An empty uid
    /// also returns null.
    /// </summary>
    private GameObject findSelectGameObject(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return null;
        }

        for (int i = 0; i < m_objRecords.Count; i++)
        {
            if (m_objRecords[i] == null)
            {
                continue;
            }
            string str = m_objRecords[i].m_pobjGameObject.GetComponent<LegionMemberPanel>().GetUid();
            if (uid == str)
            {
                return m_objRecords[i].m_pobjGameObject;
            }
        }
       
        return null;
    }

    /// <summary>
    /// Selecting the same uid again changes nothing. Otherwise the previous selection's panel, if
    /// it is in the pool, loses its highlight before the new uid and nickname are stored.
    /// </summary>
    public void SetSelect(string Uid, string nickname)
    {
        if (Uid == m_strSelectUdid)
        {
            return;
        }
        if ((Uid != m_strSelectUdid) && (m_strSelectUdid != null))
        {
            GameObject obj = findSelectGameObject(m_strSelectUdid);
            if (obj)
            {
                obj.GetComponent<LegionMemberPanel>().Cancel();
            }
        }
        m_strSelectUdid = Uid;
        m_strSelectNickName = nickname;
    }

    private void OnClickAddFriend()
    {
        // With no selection a tip is shown; selecting the player's own uid shows a different tip
        // instead.
        if (string.IsNullOrEmpty(m_strSelectUdid) == true)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("Record_Friend", "dialog_sclose");
                });
            return;
        }
        if (m_strSelectUdid == UserData.Instance.Info.UID)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (UIMessageBox layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("CannotAddSelf", "dialog_sclose");
                });
            return;
        }
        WWWForm form = new WWWForm();
        // The selected uid is sent as FUid.
        form.AddField("FUid", m_strSelectUdid);
        GameServer.Instance.Request("friend.php?do=Apply", form, this.OnAckAddFriend);
        UISystem.Instance.StartLoading(m_objTabControl);
    }
    private void OnAckAddFriend(GameServer.Response res)
    {
        // Loading ends first, and only success shows the confirmation.
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || (!res.Success))
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
            (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("已发送好友申请", "dialog_sclose");
            });
    }

    private void OnClickChangeCapital()
    {
        if (string.IsNullOrEmpty(m_strSelectUdid))
        {
            return;
        }

        // The nickname is captured now for the confirmation text, while the uid is read again in
        // ChangeCapital when the callback runs.
        string[] values = new string[]
        {
            m_strSelectNickName
        };
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
            (UIMessageBox layer) =>
            {
                var agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
                agreeCancelBox.Init("resellTip");
                agreeCancelBox.Format(values);
                agreeCancelBox.SetCallback(ChangeCapital);
            });
    }

    private void ChangeCapital(int ret)
    {
        // Only a result of 1 sends the transfer; any other value returns without a request.
        if (ret == 1)
        {
            WWWForm form = new WWWForm();
            form.AddField("TransferUid", m_strSelectUdid);
            GameServer.Instance.Request("legion.php?do=Transfer", form, this.OnAckChangeCapital);
            UISystem.Instance.StartLoading(m_objTabControl);
        }
    }

    private void OnAckChangeCapital(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || (!res.Success))
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
            (UIMessageBox layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("TransferAdmin", "dialog_sclose");
            });
        // After success the member list is requested again, and m_bChangeCapital is set, which
        // OnAckLegionMember checks to mark the tab control dirty.
        GameServer.Instance.Request("legion.php?do=GetMember", null, this.OnAckLegionMember);
        UISystem.Instance.StartLoading(m_objTabControl);
        m_bChangeCapital = true;
    }

    private void OnClickReject()
    {
        if (string.IsNullOrEmpty(m_strSelectUdid))
        {
            return;
        }

        // Same confirmation flow as the transfer, with the blackTip text and RejectPlayer as the
        // callback.
        string[] values = new string[]
        {
            m_strSelectNickName
        };
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
            (UIMessageBox layer) =>
            {
                var agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
                agreeCancelBox.Init("blackTip");
                agreeCancelBox.Format(values);
                agreeCancelBox.SetCallback(RejectPlayer);
            });
    }

    private void RejectPlayer(int ret)
    {
        // Only a result of 1 sends the OutUid request.
        if (ret == 1)
        {
            WWWForm form = new WWWForm();
            form.AddField("OutUid", m_strSelectUdid);
            GameServer.Instance.Request("legion.php?do=Out", form, this.OnAckRejectPlayer);
            UISystem.Instance.StartLoading(m_objTabControl);
        }
    }

    private void OnAckRejectPlayer(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || (!res.Success))
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
           (UIMessageBox layer) =>
           {
               layer.GetComponent<AlphaBox>().Init("MakeOutTip", "dialog_sclose");
           });
        // On success the member list is requested again.
        GameServer.Instance.Request("legion.php?do=GetMember", null, this.OnAckLegionMember);
        UISystem.Instance.StartLoading(m_objTabControl);
    }

    private void OnClickBack()
    {
        UISystem.Instance.Backward(m_objTabControl, null);
    }
}
