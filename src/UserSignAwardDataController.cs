/*
 * Decides from PlayerPrefs whether to show the sign-in award. It returns true only when both
 * per-user keys exist and the stored login count differs, the stored time does not parse, or that
 * time falls on a different calendar day than now.
 */
using System;
using UnityEngine;

public static class UserSignAwardDataController
{
    public static bool CheckSignAward(UserInfo old)
    {
        if (PlayerPrefs.HasKey(UserData.Instance.Info.UID + "_LastGetUserInfo") && PlayerPrefs.HasKey(UserData.Instance.Info.UID + "LoginTimes"))
        {
            string loginTimes = PlayerPrefs.GetString(UserData.Instance.Info.UID + "LoginTimes");
            if (loginTimes != UserData.Instance.Info.LoginTimes.ToString())
            {
                return true;
            }

            DateTime lastTime;
            if (!DateTime.TryParse(PlayerPrefs.GetString(UserData.Instance.Info.UID + "_LastGetUserInfo"), out lastTime))
            {
                return true;
            }

            // Compares calendar dates in local time, so any time on the same date counts as today.
            if (lastTime.Year != DateTime.Now.Year || lastTime.Month != DateTime.Now.Month || lastTime.Day != DateTime.Now.Day)
            {
                return true;
            }
        }

        return false;
    }
}
