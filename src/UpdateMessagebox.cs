/*
 * Progress box that waits on three jobs, each tracked by its own status: a database update, a
 * resource check against a CDN and, optionally, loading user data. OnEnter either requests user
 * info or goes straight to OnGetUserInfo, which launches the jobs, and their callbacks set the
 * statuses. Update polls until all three are UptoDate or Failure, then confirms if all succeeded
 * and cancels otherwise.
 */
using System;
using System.Linq;
using UnityEngine;

public class UpdateMessagebox : UIMessageBox
{
    public UILabel m_pobjRate;

    private ResourceSystem.Status eDataStatus;
    private ResourceSystem.Status eResourceStatus;
    private ResourceSystem.Status eUserDataStatus;

    private int m_n32DataBaseCount;
    private bool m_bHasFinished = false;
    private int m_n32RequestCount = 0;

    private bool DataFinish { get { return eDataStatus == ResourceSystem.Status.UptoDate || eDataStatus == ResourceSystem.Status.Failure; } }
    private bool ResFinish { get { return eResourceStatus == ResourceSystem.Status.UptoDate || eResourceStatus == ResourceSystem.Status.Failure; } }
    private bool UserDataFinish { get { return eUserDataStatus == ResourceSystem.Status.UptoDate || eUserDataStatus == ResourceSystem.Status.Failure; } }

    private bool DataSuccess { get { return eDataStatus == ResourceSystem.Status.UptoDate; } }
    private bool ResSuccess { get { return eResourceStatus == ResourceSystem.Status.UptoDate; } }
    private bool UserDataSuccess { get { return eUserDataStatus == ResourceSystem.Status.UptoDate; } }

    private bool IsFinish { get { return DataFinish && ResFinish && UserDataFinish; } }
    private bool IsSuccess { get { return DataSuccess && ResSuccess && UserDataSuccess; } }

    private bool bRequestUserData { get; set; }

    public void Init(bool requestUserData = false)
    {
        // Stores the flag that OnEnter and OnGetUserInfo read to decide whether user data is
        // requested.
        bRequestUserData = requestUserData;
    }

    protected override void OnEnter()
    {
        m_pobjRate.text = "0%";
        if (bRequestUserData)
            UserData.Instance.RequestUserInfo();
        else
            OnGetUserInfo(null);
    }

    private void OnGetUserInfo(GameServer.Response ret)
    {
        // A null response means no user info was requested. A failed one marks all three jobs as
        // failed, so Update cancels.
        if (ret != null && !ret.Success)
        {
            eResourceStatus = ResourceSystem.Status.Failure;
            eDataStatus = ResourceSystem.Status.Failure;
            eUserDataStatus = ResourceSystem.Status.Failure;
            return;
        }
        // The user stage is requested only after the database update succeeds.
        DatabaseController.UpdateAll(GameClient.Instance.HasNewVersion, (success) =>
        {
            if (!success)
            {
                eDataStatus = ResourceSystem.Status.Failure;
                return;
            }
            eDataStatus = ResourceSystem.Status.UptoDate;
            RequestUserStage();
        });
        GameServer.Instance.Request("login.php?do=cdnurl", null, (ret2) =>
        {
            
            if (!ret2.Success)
            {
                eResourceStatus = ResourceSystem.Status.Failure;
                return;
            }

            // The CDN address from the reply becomes the update source before the resource check
            // runs, and the check's final status is copied when it completes.
            ResourceSystem.Instance.SetUpdateUrl(ret2.Data["cdnurl"].ToString());

            ResourceSystem.Instance.Check(() =>
            {
                eResourceStatus = ResourceSystem.Instance.status;
            });
        });
        // Without user data requests, that job counts as done at once.
        if (bRequestUserData)
            RequestUserDatas();
        else
            eUserDataStatus = ResourceSystem.Status.UptoDate;
    }

    void Update()
    {
        base.Update();

        if (m_bHasFinished)
            return;

        // The percentage tracks resource progress only, so 0.456 shows "45%".
        m_pobjRate.text = ((int)(ResourceSystem.Instance.Progress * 100f)) + "%";

        if (IsFinish)
        {
            // Set first so that Confirm or Cancel fires only once.
            m_bHasFinished = true;
            if (IsSuccess)
            {
                DebugLog.Log("Updated from ver: " + GameClient.Instance.CachedHttpVersion.ToString() + " to ver: " + GameClient.Instance.HttpVersion.ToString());
                GameClient.Instance.OnUpgradeFinish();

                Confirm();
            }
            else
                Cancel();
        }
    }

    private void RequestUserDatas()
    {
        // Checking is the state that CheckRet needs before it can turn the status into UptoDate.
        eUserDataStatus = ResourceSystem.Status.Checking;

        m_n32RequestCount = 6;
        UserData.Instance.RequestSensitive();
        UserData.Instance.RequestThieves();
        UserData.Instance.RequestLegion();
        UserData.Instance.RequestUserCardGroup();
        UserData.Instance.RequestUserCards();
        UserData.Instance.RequestUserRunes();
        UserData.Instance.RequestFriendList();
        GameServer.Instance.Request("activity.php?do=ActivityInfo", null, OnGetActivityInfo);
    }

    public void RequestUserStage()
    {
        UserData.Instance.RequestUserStage();
    }

    /// <summary>
    /// Each reply lowers the count, and a failure sets Failure; since completion requires Checking,
    /// the status then stays failed. With a count of 6, six successful replies give UptoDate, but
    /// one failed reply among them leaves Failure.
    /// </summary>
    private void CheckRet(GameServer.Response ret)
    {
        m_n32RequestCount--;

        if (!ret.Success)
            eUserDataStatus = ResourceSystem.Status.Failure;
        

        if (m_n32RequestCount <= 0 && eUserDataStatus == ResourceSystem.Status.Checking)
        {
            eUserDataStatus = ResourceSystem.Status.UptoDate;
        }
    }

    /// <summary>
    /// Response callbacks that each count one reply through CheckRet.
    /// </summary>
    private void OnGetUserRanks(GameServer.Response ret) { CheckRet(ret); }
    private void OnGetThieves(GameServer.Response ret) { CheckRet(ret); }
    private void OnGetUserLegion(GameServer.Response ret) { CheckRet(ret); }
    private void OnGetUserCardGroup(GameServer.Response ret) { CheckRet(ret); }
    private void OnGetUserCards(GameServer.Response ret) { CheckRet(ret); }
    private void OnGetUserRunes(GameServer.Response ret) { CheckRet(ret); }
    private void OnGetActivityInfo(GameServer.Response ret) { CheckRet(ret); }
}
