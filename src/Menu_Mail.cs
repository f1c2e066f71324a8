/*
 * Runs a mail (ticket) window whose list view and detail view share one window. OnLoad requests
 * the tickets, and OnAckGetTickets wraps each one with a selection flag, counts unread ones and
 * fills the recycled list. Opening a mail first marks it read on the server when its Status is
 * "0", then switches to the detail view, renders the content as HTML and shows award slots.
 * Deleting works either on the open mail or, in a batch, on all selected mails one request at a
 * time, followed by a full reload. Leaving the window writes the unread count back to the user
 * info.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu_Mail : UIWindow
{
    /// <summary>
    /// Pairs one ticket's JSON with a selection flag (1 selected, 0 not), so checkbox state
    /// survives row recycling.
    /// </summary>
    private class MailData
    {
        public JsonData Data;

        public int Select;

        public MailData(JsonData _data, int _select)
        {
            Data = _data;
            Select = _select;
        }

        public void SetSelect(int _select)
        {
            Select = _select;
        }

        /// <summary>
        /// Returns "" when Data is null or has no TicketPostId.
        /// </summary>
        public string GetId()
        {
            if (Data == null)
            {
                return "";
            }
            if (!Data.Contains("TicketPostId"))
            {
                return "";
            }
            return Data["TicketPostId"].ToString();
        }
    }

    public UIGrid m_objListGrids;

    public GameObject m_objMailRecordList;

    public GameObject m_objContentTitleBackground;

    public GameObject m_objDetailObj;

    public NGUIHTML m_objDetailContent;

    public UILabel m_objTitle;

    public GameObject m_objContentBackground;

    public GameObject m_objComplaintPrefab;

    public GameObject m_obj;

    public UIButton m_objButtonComplaint;

    public UIButton m_objButtonDeleteAll;

    public UIButton m_objButtonDelete;

    public UICheckbox m_pobjSelectAll;

    public GameObject m_awardGrids;

    private List<MailData> mailList = new List<MailData>();

    private ListCycle lc;

    private JsonData lj;

    /// <summary>
    /// Counts tickets whose Status is "0". It drops by one when a mail is read and is copied to
    /// UserData.Info.NewEmail when the window is left.
    /// </summary>
    private int m_n32NewMailCnt;

    /// <summary>
    /// Index into mailList of the mail shown in the detail view; CurMailID and OnAckDel both read
    /// it.
    /// </summary>
    private int cutOpenMailIndex;

    private string CurMailID => mailList[cutOpenMailIndex].Data["TicketPostId"].ToString();

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The navigation shows the loading state, and OnAckGetTickets closes it.
        op.startLoading = true;
        GameServer.Instance.Request("ticket.php?do=GetTicket", null, OnAckGetTickets);
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            m_obj.SetActive(value: true);
        }
        else if (GameClient.Instance.m_strLanguage == "en")
        {
            m_obj.SetActive(value: false);
        }
        m_objListGrids.cellHeight = 90f;
        m_objButtonDelete.gameObject.SetActive(value: false);
        m_objButtonComplaint.gameObject.SetActive(value: true);
        lc = GetComponent<ListCycle>();
    }

    private void OnAckGetTickets(GameServer.Response res)
    {
        // The count is reset before the failure check, so every reload counts from zero.
        m_n32NewMailCnt = 0;
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(base.gameObject);
            return;
        }
        lj = res.Data;
        mailList.Clear();
        // Every ticket starts unselected, so a reload drops any earlier selection.
        for (int i = 0; i < res.Data.Count; i++)
        {
            MailData item = new MailData(res.Data[i], 0);
            mailList.Add(item);
            if (res.Data[i]["Status"].ToString() == "0")
            {
                m_n32NewMailCnt++;
            }
        }
        RefreshList();
    }

    private void RefreshList()
    {
        // The recycled list calls this for each visible row. Selection is reapplied from mailList
        // because rows are reused for different indices.
        lc.Init(mailList.Count, delegate (int idx, GameObject row)
        {
            row.GetComponent<MailRecord>().Init(mailList[idx].Data, base.gameObject, idx);
            row.GetComponent<MailRecord>().updateCheckStatus(mailList[idx].Select == 1);
        });
    }

    /// <summary>
    /// Called by a row to store its checkbox state under the index it was given in MailRecord.Init.
    /// </summary>
    public void OnSelectMail(int _index, bool _select)
    {
        int selectValue = (_select ? 1 : 0);
        mailList[_index].SetSelect(selectValue);
    }

    public void OnReadMail(int _index)
    {
        if (_index >= mailList.Count)
        {
            return;
        }
        cutOpenMailIndex = _index;
        JsonData data = mailList[cutOpenMailIndex].Data;
        // A mail without a TicketPostId is not opened.
        string ticketPostId = (data.Contains("TicketPostId") ? data["TicketPostId"].ToString() : "");
        if (string.IsNullOrEmpty(ticketPostId))
        {
            return;
        }
        // Unread mail is marked read on the server before it is shown; if that request fails, the
        // detail view stays closed.
        if (data["Status"].ToString() == "0")
        {
            UISystem.Instance.StartLoading(base.gameObject);
            WWWForm form = new WWWForm();
            form.AddField("TicketPostId", ticketPostId);
            GameServer.Instance.Request("ticket.php?do=ReadTicket", form, delegate (GameServer.Response res)
            {
                UISystem.Instance.OnLoadOK(base.gameObject);
                if (res.Success)
                {
                    m_n32NewMailCnt--;
                    // The status is changed in the JsonData that mailList shares, so UpdateItems
                    // redraws the row as read without a reload.
                    data["Status"] = "1";
                    lc.UpdateItems();
                    ShowMailDetails(data);
                }
            });
        }
        else
        {
            ShowMailDetails(data);
        }
    }

    private void ShowMailDetails(JsonData data)
    {
        // Award slots left from the previously opened mail are reset and hidden first.
        Clear();
        m_objMailRecordList.SetActive(value: false);
        m_objDetailObj.SetActive(value: true);
        // Each CRLF is doubled, so every line break in the content shows as a blank line.
        string oRaw = data["Content"].ToString().Replace("\r\n", "\r\n\r\n");
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 24;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        m_objDetailContent.html = "<p/><font color=\"#FFFFFF\">" + oRaw + "</font></p>";
        m_objDetailContent.Process();
        m_objButtonDelete.gameObject.SetActive(value: true);
        m_objButtonDeleteAll.gameObject.SetActive(value: false);
        m_objButtonComplaint.gameObject.SetActive(value: false);
        m_objTitle.text = data["Title"].ToString();
        BoxCollider contentCollider = m_objDetailContent.gameObject.transform.GetComponent<BoxCollider>();
        // The collider is sized to the rendered text, and its centre places the top-left corner at
        // the content origin. A width of 400 and height of 600 give centre (200, -300).
        contentCollider.size = new Vector3(m_objDetailContent.maxLineWidth, m_objDetailContent.Height, contentCollider.size.z);
        contentCollider.center = new Vector3(contentCollider.size.x / 2f, (0f - contentCollider.size.y) / 2f, contentCollider.center.z);
        // Awards are shown only for "en". The i-th entry of the Award array fills the i-th child
        // of m_awardGrids.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            // The Award value is wrapped as {"Award": ...} so it can be parsed as a field of an
            // object.
            JsonData awardData = JsonMapper.ToObject("{\"Award\" :" + data["Award"].ToString() + "}");
            for (int i = 0; i < awardData["Award"].Count; i++)
            {
                m_awardGrids.transform.GetChild(i).gameObject.SetActive(value: true);
                m_awardGrids.transform.GetChild(i).GetComponent<EmailAward>().InitEamilAward(awardData["Award"][i]);
            }
        }
    }

    /// <summary>
    /// Touches only active slots: it blanks their parts and value label, then hides the slot.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_awardGrids.transform.childCount; i++)
        {
            if (m_awardGrids.transform.GetChild(i).gameObject.activeInHierarchy)
            {
                EmailAward emailAward = m_awardGrids.transform.GetChild(i).GetComponent<EmailAward>();
                emailAward.m_uitexCardTex.gameObject.SetActive(value: false);
                emailAward.m_uiHeaderSprite.gameObject.SetActive(value: false);
                emailAward.m_texChip.gameObject.SetActive(value: false);
                emailAward.m_StarNumManager.gameObject.SetActive(value: false);
                emailAward.m_LabelValue.text = "";
                m_awardGrids.transform.GetChild(i).gameObject.SetActive(value: false);
            }
        }
    }

    private void Update()
    {
    }

    private void ResetContentPos()
    {
        m_objDetailContent.gameObject.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        m_objListGrids.Reposition();
        m_objListGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    private void OnClickBack()
    {
        // Back from the detail view restores the list view and its buttons; back from the list
        // saves the unread count and leaves the window.
        if (m_objDetailObj.activeSelf)
        {
            m_objMailRecordList.SetActive(value: true);
            m_objDetailObj.SetActive(value: false);
            m_objDetailContent.html = "";
            m_objTitle.text = "";
            m_objButtonDeleteAll.gameObject.SetActive(value: true);
            m_objButtonDelete.gameObject.SetActive(value: false);
            m_objButtonComplaint.gameObject.SetActive(value: true);
        }
        else
        {
            UserData.Instance.Info.NewEmail = m_n32NewMailCnt;
            UISystem.Instance.Backward(base.gameObject);
        }
    }

    private void OnClickComplaintOrDel()
    {
        // For "en" this button opens a web page. Otherwise it deletes the open mail in the detail
        // view, or opens a complaint form over the list.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            WebPlugin.OpenWebBrowser("https://www.facebook.com/ExampleGameFanPage");
        }
        else if (m_objDetailObj.activeSelf)
        {
            WWWForm form = new WWWForm();
            form.AddField("TicketPostId", CurMailID);
            GameServer.Instance.Request("ticket.php?do=DelTicket", form, OnAckDel);
            UISystem.Instance.StartLoading(base.gameObject);
        }
        else
        {
            // The complaint form is parented to this window at z -15, in front of its content.
            GameObject complaint = Object.Instantiate(m_objComplaintPrefab);
            complaint.transform.parent = base.gameObject.transform;
            complaint.transform.localScale = Vector3.one;
            complaint.transform.localPosition = new Vector3(0f, 0f, -15f);
        }
    }

    private void OnAckDel(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (!res.NetError && res.Success)
        {
            m_objMailRecordList.SetActive(value: true);
            m_objDetailObj.SetActive(value: false);
            m_objButtonDelete.gameObject.SetActive(value: false);
            m_objButtonComplaint.gameObject.SetActive(value: true);
            m_objButtonDeleteAll.gameObject.SetActive(value: true);
            m_objDetailContent.html = "";
            m_objTitle.text = "";
            // The deleted mail is removed locally at cutOpenMailIndex, and the list is redrawn
            // without asking the server.
            mailList.RemoveAt(cutOpenMailIndex);
            RefreshList();
        }
    }

    /// <summary>
    /// Sets every mail's flag and redraws the visible rows, which read the flag in RefreshList's
    /// delegate.
    /// </summary>
    private void OnSelectAll(bool check)
    {
        if (mailList.Count == 0)
        {
            return;
        }
        for (int i = 0; i < mailList.Count; i++)
        {
            int selectValue = (check ? 1 : 0);
            mailList[i].Select = selectValue;
        }
        lc.UpdateItems();
    }

    private void OnDeleteAll()
    {
        if (mailList.Count == 0)
        {
            return;
        }
        // Keyed by id, so the same mail cannot be queued twice. The value tells whether the mail
        // is read already and can be deleted at once; an unread one is marked read first.
        Dictionary<string, bool> pendings = new Dictionary<string, bool>();
        for (int i = 0; i < mailList.Count; i++)
        {
            if (mailList[i].Data != null)
            {
                MailData mailData = mailList[i];
                if (mailData.Select == 1)
                {
                    string id = mailData.GetId();
                    if (!pendings.ContainsKey(id))
                    {
                        // A value of false means the mail is still unread.
                        pendings.Add(id, mailData.Data["Status"].ToString() != "0");
                    }
                }
            }
        }
        // If nothing is selected, no confirmation box is shown.
        if (pendings.Count == 0)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox messageBox)
        {
            messageBox.GetComponent<AgreeCancelBox>().Init("mail_clearall");
            messageBox.GetComponent<AgreeCancelBox>().SetCallback(delegate (int cb)
            {
                if (cb == 1)
                {
                    UISystem.Instance.StartLoading("GUI/Common/LoadingBox/LoadingProgressPrefab", delegate (GameObject loading)
                    {
                        LoadingProgress loadingProgress = loading.GetComponent<LoadingProgress>();
                        // The progress total is the number of distinct selected ids.
                        loadingProgress.Init("", pendings.Count);
                        BatchDelete(pendings, loadingProgress);
                    });
                }
            });
        });
    }

    /// <summary>
    /// Sends one request for the first pending entry and calls itself again from the callback, so
    /// requests run one after another. An unread entry (false) is sent ReadTicket and flipped to
    /// true, so a later call deletes it. A read entry is sent DelTicket, removed, and advances the
    /// progress. Two selected mails with one unread take three requests, and progress shows 1 then
    /// 2. Any failure ends the batch and reloads.
    /// </summary>
    private void BatchDelete(Dictionary<string, bool> pendings, LoadingProgress loadingBox)
    {
        if (pendings == null || pendings.Count == 0)
        {
            return;
        }
        // A fresh enumerator is taken on each call and used only for its first entry; the
        // dictionary changes only later, in the callback.
        Dictionary<string, bool>.Enumerator enumerator = pendings.GetEnumerator();
        enumerator.MoveNext();
        KeyValuePair<string, bool> pending = enumerator.Current;
        WWWForm form = new WWWForm();
        form.AddField("TicketPostId", pending.Key);
        string dowork = "ticket.php?do=DelTicket";
        if (!pending.Value)
        {
            dowork = "ticket.php?do=ReadTicket";
        }
        GameServer.Instance.Request(dowork, form, delegate (GameServer.Response ret)
        {
            if (!ret.Success)
            {
                UISystem.Instance.OnLoadOK(base.gameObject);
                Reload();
            }
            else
            {
                if (!pending.Value)
                {
                    pendings[pending.Key] = true;
                }
                else
                {
                    pendings.Remove(pending.Key);
                    // Progress is Total minus the remaining count; Total 5 with 3 left gives 2.
                    loadingBox.Value = loadingBox.Total - pendings.Count;
                }
                if (pendings.Count == 0)
                {
                    UISystem.Instance.OnLoadOK(base.gameObject);
                    Reload();
                }
                else
                {
                    BatchDelete(pendings, loadingBox);
                }
            }
        });
    }

    /// <summary>
    /// Unchecks select-all and fetches the list again; OnAckGetTickets rebuilds mailList with all
    /// selections cleared.
    /// </summary>
    private void Reload()
    {
        m_pobjSelectAll.isChecked = false;
        UISystem.Instance.StartLoading(base.gameObject);
        GameServer.Instance.Request("ticket.php?do=GetTicket", null, OnAckGetTickets);
    }
}
