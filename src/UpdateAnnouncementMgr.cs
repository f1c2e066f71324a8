using LitJson;

/// <summary>
/// Shows the update announcement: the newest of the server's update records, in the rule popup
/// under the update-announcement title. The main screen shows it once, on its first entry; the
/// login screen's button shows it on every click.
/// </summary>
public static class UpdateAnnouncementMgr
{
    public static bool m_isFirstMainUIEnter = true;

    /// <summary>
    /// fromMainUI: the main screen's automatic showing, which ends the first entry and stays silent
    /// when the records can't be fetched; a click reports such errors as usual.
    /// </summary>
    public static void RequerUpdateTips(bool fromMainUI)
    {
        if (fromMainUI)
        {
            m_isFirstMainUIEnter = false;
            GameServer.Instance.RequestNoFilter("record.php?do=GetUpdateRecords", null, OnAckGetUpdateRecords);
        }
        else
        {
            GameServer.Instance.Request("record.php?do=GetUpdateRecords", null, OnAckGetUpdateRecords);
        }
    }

    static void OnAckGetUpdateRecords(GameServer.Response res)
    {
        if (!res.Success || res.Data == null || !res.Data.Contains("UpdateRecords"))
        {
            return;
        }
        JsonData records = res.Data["UpdateRecords"];
        if (records == null || !records.IsArray || records.Count == 0)
        {
            return;
        }
        string content = records[0]["Content"].ToString();
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", layer =>
        {
            layer.GetComponent<CommonRole>().init(content);
        });
    }
}
