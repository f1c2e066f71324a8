/*
 * Sends the chosen action for a section to the server, then routes the reply. A full clear shows
 * the clearance award, whose handler resets the run; a plain award is shown with the map update as
 * its callback; otherwise the map is updated with the reply and shown.
 */
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// 下个地图事件处理
/// </summary>
public class EvilWaveNextMapEventHandle : EvilWaveEventHandleBase
{
    private UIWindow m_sendlayer;
    /// <summary>
    /// 处理事件
    /// </summary>
    /// <param name="sendlayer"></param>
    /// <param name="chooseId"></param>
    /// <param name="sectionData"></param>
    public override void DoHandle(UIWindow sendlayer, string chooseId, JsonData sectionData)
    {
        m_sendlayer = sendlayer;
        WWWForm form = new WWWForm();
        form.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        form.AddField("CoordinateX", sectionData["x"].ToString());
        form.AddField("CoordinateY", sectionData["y"].ToString());
        form.AddField("StepId", sectionData["stepId"].ToString());
        form.AddField("ChooseId", chooseId);

        UISystem.Instance.StartLoading(m_sendlayer.gameObject);
        GameServer.Instance.Request("evilWave.php?do=BlockActions", form, OnActionBack);
    }

    private void OnActionBack(GameServer.Response obj)
    {
        UISystem.Instance.OnLoadOK(m_sendlayer.gameObject);

        if(!obj.Success)
            return;

        // Read from the response body, not Data; the clearance case is checked before a plain
        // award.
        if(obj.Body.Contains("AllMapsPassed") && obj.Body["AllMapsPassed"].ToString() == "1")
        {
            EvilWaveAward.ShowClearanceAward(obj.Data["award"],ResetMap);
            return;
        }

        if (obj.Data.Contains("award") && obj.Data["award"] != null)
        {
            EvilWaveAward.ShowAward(obj.Data["award"], ena);
            return;
        }

        ena();
        // A local function, so the award path can pass it as its callback and run the same map
        // update.
        void ena()
        {
            EvilWaveMap.Instance.SetUpdate(true, obj.Data);
            UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWaveMap");
        }
    }

    private void ResetMap(UIMessageBox layer, ref bool handled)
    {
        // Sets handled before the request. The box is confirmed only when the reset reply
        // succeeds, after which the expedition window reloads through RequestData(false).
        handled = true;
        UISystem.Instance.StartLoading(layer.gameObject);
        GameServer.Instance.Request("evilWave.php?do=Reset", null, res =>
        {
            UISystem.Instance.OnLoadOK(layer.gameObject);

            if (!res.Success)
                return;

            layer.Confirm();

            EvilWave evilWave = UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWave") as EvilWave;

            evilWave.RequestData(false);
        });


    }
}
