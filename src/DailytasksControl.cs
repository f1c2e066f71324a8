/*
 * Wraps the daily-activity server actions: fetch all data, refresh one task, claim one task's
 * points, and exchange a milestone gift. Each method posts its form fields through
 * GameServer.Instance.Request and hands the response to the callback, which may be null. Refresh
 * and point claims return only partial data, so the shown callers follow them with
 * GetDailytaskData before redrawing.
 */
using System;
using UnityEngine;
using LitJson;

public class DailytasksControl : Singleton<DailytasksControl>
{
    // 获取任务数据
    public void GetDailytaskData(System.Action<GameServer.Response> callback)
    {
        GameServer.Instance.Request("activitydaily.php?do=Init", null, (GameServer.Response res) =>
        {
            callback?.Invoke(res);
        });
    }
    // 刷新任务
    public void RefreshTask(string _activityId, Action<GameServer.Response> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("ActivityId", _activityId);
        GameServer.Instance.Request("activitydaily.php?do=Refresh", form, (GameServer.Response res) =>
        {
            callback?.Invoke(res);
        });
    }
    // 领取任务点数
    public void ReceiveActive(string _activityId, System.Action<GameServer.Response> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("ActivityId", _activityId);
        GameServer.Instance.Request("activitydaily.php?do=GetPoint", form, (GameServer.Response res) =>
        {
            callback?.Invoke(res);
        });
    }
    // 领取每日任务全完成时的礼物
    public void ReceiveGift(int point, System.Action<GameServer.Response> callback)
    {
        WWWForm form = new WWWForm();
        // The milestone threshold itself identifies the gift, as passed from DailyGiftItem.Init.
        form.AddField("Point", point);
        GameServer.Instance.Request("activitydaily.php?do=ExchangeReward", form, (GameServer.Response res) =>
        {
            callback?.Invoke(res);
        });
    }
}
