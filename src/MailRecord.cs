/*
 * Shows one row of the mail list. Init shows the first token of AddDate plus the title, and sets
 * the new-mail icon from Status. It keeps the JSON object, so ChangeStatus and hasRead work on
 * that stored data. Clicks and checkbox changes are reported by mIndex to the Menu_Mail on the
 * owning object.
 */
using UnityEngine;

public class MailRecord : UnityEngine.MonoBehaviour
{
    public UILabel m_objRecordName;
    public UISprite m_objStatusIcon;
    public UICheckbox m_pobjSelected;
    public bool hasRead
    {
        get
        {
            return this.GetStatus() == "1";
        }
    }
    private LitJson.JsonData m_objData;
    private GameObject m_objInterface;

    public void Init(LitJson.JsonData data, GameObject obj,int _index)
    {
        this.m_objInterface = obj;
        this.mIndex = _index;
      // Only the text before the first space in AddDate is kept. If there is no space, the whole
      // string is used.
      this.m_objRecordName.text = data["AddDate"].ToString().Split(new char[] {' '})[0] + " " + data["Title"].ToString();
        this.m_objData = data;
        // A Status other than "1" or "0" leaves the icon as the prefab had it.
        if (data["Status"].ToString() == "1")
        {
            this.m_objStatusIcon.spriteName = "button_round_down";
            this.m_objStatusIcon.gameObject.SetActive(false);
        }
        else if (data["Status"].ToString() == "0")
        {
            this.m_objStatusIcon.spriteName = "icon_new";
            this.m_objStatusIcon.gameObject.SetActive(true);
        }
    }
    public string GetStatus()
    {
        return this.m_objData["Status"].ToString();
    }

    public void ChangeStatus(string status)
    {
        // This writes into the stored JsonData itself, so GetStatus and hasRead report the new
        // value afterward.
        this.m_objData["Status"] = status;
        if (this.m_objData["Status"].ToString() == "1")
        {
            this.m_objStatusIcon.spriteName = "button_round_down";
            this.m_objStatusIcon.gameObject.SetActive(false);
        }
        else if (this.m_objData["Status"].ToString() == "0")
        {
            this.m_objStatusIcon.spriteName = "icon_new";
            this.m_objStatusIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns an empty string before Init has stored any data.
    /// </summary>
    public string GetTicketId()
    {
        if (this.m_objData != null)
            return this.m_objData["TicketPostId"].ToString();
        else
            return "";
    }

    private void OnClickRecord()
    {
        if (this.m_objInterface == null)
        {
            return;
        }
        this.m_objInterface.GetComponent<Menu_Mail>().OnReadMail(mIndex);
    }

    /// <summary>
    /// This is the row's position, set by Init and passed back to Menu_Mail.
    /// </summary>
    public int mIndex;
    public void checkMailRecord(bool bl)
    {
        if (this.m_objInterface == null)
        {
            return;
        }
        // The parent is notified first and then the checkbox is set. Calling updateCheckStatus
        // alone changes the checkbox without notifying anyone.
        this.m_objInterface.GetComponent<Menu_Mail>().OnSelectMail(mIndex,bl);
        updateCheckStatus(bl);
    }

    public void updateCheckStatus(bool _isChecked)
    {
        m_pobjSelected.isChecked = _isChecked;
    }

    public bool ifChecked()
    {
        // The "checked" key is optional, and missing data counts as unchecked. The value goes
        // through bool.Parse, so it must read true or false in any letter case.
        if (m_objData != null && m_objData.Contains("checked"))
        {
            return bool.Parse(m_objData["checked"].ToString());
        }
        else
        {
            return false;
        }
    }
}
