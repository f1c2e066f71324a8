/*
 * Season challenge panel: init loads a language-specific banner image and requests the player's
 * map progress, and the response fills the title, remaining time, furthest stage and points. The
 * banner is taken from NewMenuData's texture cache when present, otherwise downloaded, and the
 * download callback stores it in that cache under its file name. The response also sets isOver
 * when under a minute remains, which OnEnterMap checks before opening the season map; a failed
 * request closes the parent CompettionSeason.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using System;

public class SeasonChallenge : MonoBehaviour
{
    public UILabel CuttentProgress;
    public UILabel SeasonPoint;
    public UILabel OverTimetxt;
    public UILabel OverTimetxt_en;
    public UILabel OverTimeTip_en;
    public TimeCountdown m_OverTime;
    public GameObject timeObj_chs;
    public GameObject timeObj_en;
    public UILabel m_Title;
    public UILabel m_ActivityOver;

    public UITexture m_Texbanner;
    /// <summary>
    /// Set only by OnSeasonChallenge, so it stays false until a response arrives.
    /// </summary>
    bool isOver;
    string url;
    public void init()
    {
        TexBanner();
        GameServer.Instance.Request("seasonmapstage.php?do=GetUserMapStages",null, OnSeasonChallenge);
    }
    public void TexBanner()
    {
        //首先判断在banner中的图片a是否存在
        if(GameClient.Instance.m_strLanguage == "en")
        {
            url = "http://cdn.example/en/SeasonMapBanner.jpg";
        }
        else
        {
            url = "http://cdn.example/public/SeasonMapBanner/SeasonMapBanner.jpg";
        }
        // The cache key is the last path segment of the URL, split on either kind of slash.
        string[] sArray = url.Split(new char[2]{ '/','\\'});
        string p_strCachedName = sArray[sArray.Length-1];
        if (NewMenuData.Instance.ExsitTexture(p_strCachedName))
        {
            Debug.LogWarning("zzz"+NewMenuData.Instance.m_objTextureWeather[p_strCachedName]);
            m_Texbanner.mainTexture = NewMenuData.Instance.m_objTextureWeather[p_strCachedName];
        }
        else
        {
            // On a cache miss the texture loads asynchronously, and the banner is unchanged until
            // OnAckGetPic runs.
            WebRequest.GetUrl(url, OnAckGetPic);
        }
    }

    void OnSeasonChallenge(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_Title.text = ret.Body["Title"].ToString();
            // OverTime is Unix seconds; the epoch is converted to local time and the seconds
            // added, so overTime compares with the local DateTime.Now.
            int timestap = int.Parse(ret.Body["OverTime"].ToString());
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime overTime = startTime.AddSeconds(timestap);

            DateTime nowTime = DateTime.Now;
            TimeSpan t = overTime - nowTime;
            //当时间变为英文是多余的数据需要隐藏
            if (LanguageSystem.Instance.lang == "en")
            {
                timeObj_en.SetActive(true);
                timeObj_chs.SetActive(false);
            }
            else
            {
                timeObj_en.SetActive(false);
                timeObj_chs.SetActive(true);
            }

            // Only the largest whole unit is shown. E.g. 1 day 5 hours left shows 1 day; 3 hours
            // 20 minutes shows 3 hours; 40 minutes shows 40 minutes. A negative span has negative
            // Days, Hours and Minutes, so an expired season also reaches the last branch.
            if(t.Days >= 1)
            {
                if (LanguageSystem.Instance.lang == "en")
                {
                    OverTimetxt_en.text = t.Days.ToString();
                    OverTimeTip_en.text = LanguageSystem.Instance.IDTable.GetUIString("DayLeft");
                }
                else
                {
                    OverTimetxt.text = t.Days.ToString() + LanguageSystem.Instance.IDTable.GetUIString("day");
                }
            }
            else if(t.Hours >= 1)
            {
                if (LanguageSystem.Instance.lang == "en")
                {
                    OverTimetxt_en.text = t.Hours.ToString();
                    OverTimeTip_en.text = LanguageSystem.Instance.IDTable.GetUIString("HourLeft");
                }
                else
                {
                    OverTimetxt.text = t.Hours.ToString() + LanguageSystem.Instance.IDTable.GetUIString("hour");
                }

            }
            else if(t.Minutes >= 1)
            {
                if (LanguageSystem.Instance.lang == "en")
                {
                    OverTimetxt_en.text = t.Minutes.ToString();
                    OverTimeTip_en.text = LanguageSystem.Instance.IDTable.GetUIString("MinutesLeft");
                }
                else
                {
                    OverTimetxt.text = t.Minutes.ToString() + LanguageSystem.Instance.IDTable.GetUIString("minutes");
                }
            }
            else
            {
                // Less than one whole minute left counts as over.
                isOver = true;
                OverTimetxt.text = "";
                if(LanguageSystem.Instance.lang == "en")
                {
                    OverTimetxt_en.text = LanguageSystem.Instance.IDTable.GetUIString("arcade_10007");
                    OverTimeTip_en.gameObject.SetActive(false);
                }
                else
                {
                    m_ActivityOver.text = LanguageSystem.Instance.IDTable.GetUIString("arcade_10007");
                }
            }
            // The furthest stage is looked up by the maxMap id; an unknown id shows the 'none'
            // string.
            if(Singleton<SeasonData>.Instance.GetMapStage(ret.Body["maxMap"].ToString()) != null)
            {
                CuttentProgress.text =  Singleton<SeasonData>.Instance.GetMapStage(ret.Body["maxMap"].ToString()).Name;
            }
            else
            {
                CuttentProgress.text = LanguageSystem.Instance.IDTable.GetUIString("none");
            }          
            SeasonPoint.text = ret.Body["point"].ToString();
        }
        else
        {
            GetComponentInParent<CompettionSeason>().OnClickClose();
        }
    }

    //记载url的图片
    void OnAckGetPic(UnityEngine.Networking.UnityWebRequest www)
    {
        // On a failed download the error is logged and the banner is left unchanged.
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugLog.Log(www.error);
            return;
        }

        // Assumes the request was made with a DownloadHandlerTexture; any other handler makes this
        // cast throw.
        var texture = ((UnityEngine.Networking.DownloadHandlerTexture)www.downloadHandler).texture;
        if (texture != null)
        {
            // Uses the same last-segment key as TexBanner, so later opens find the texture in the
            // cache.
            string[] sArray = www.url.Split(new char[2]{ '/','\\'});
            string stringName = sArray[sArray.Length-1];
            NewMenuData.Instance.AddTexture(stringName, texture);
            // The panel may have been destroyed during the download; the texture is still cached
            // in that case.
            if(m_Texbanner != null)
            {
                m_Texbanner.mainTexture = texture;
            }
        }
    }
    void OnEnterMap()
    {
        // Before any response isOver is false, so the map opens.
        if(isOver)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", new Action<UIMessageBox>(delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("SeasonActivityOver", "dialog_sclose");
            }));
                return;
        }
        if (UISystem.Instance.HasWindow("GUI/MapStage/SeasonMapUI"))
        {
            UISystem.Instance.BackwardTo("GUI/MapStage/SeasonMapUI");
        }
        else
        {
            UISystem.Instance.CreateWindow("GUI/MapStage/SeasonMapUI");
        }
    }

    void OnRole()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate (UIMessageBox layer)
        {
            // CommonRole is opened with 1 here and with 2 from CooperationPower.OnRole.
            layer.GetComponent<CommonRole>().init(1);
        });
    }
}
