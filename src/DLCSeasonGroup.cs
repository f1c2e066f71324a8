/*
 * Season version of the chapter card. It shows a banner, a remaining-time label, a red dot for
 * unclaimed points rewards, and buttons that open the season map, rules, glory, points and ranking
 * windows. Init stores the map id and unclaimed flags and updates the dot; ShowBanner and
 * SetRemainingTime are called separately. The rule request sends the stored map id, while the
 * points and ranking requests go to the season endpoint with no form.
 */
using System;
using UnityEngine;
using Spine.Unity;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Spine;
using AnimationState = Spine.AnimationState;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.SceneManagement;
using Spine.Unity.Modules;
using LitJson;
using UnityEngine.Networking;

public class DLCSeasonGroup : MonoBehaviour
{
    public UILabel m_DaysRemaining;
    public UITexture m_SeasonBannerBg;
    public GameObject m_PointRedDot;
    /// <summary>
    /// Set by both Init and ShowBanner. Whichever ran last decides which map the enter and rule
    /// buttons use.
    /// </summary>
    public string m_Map_Id { get; set; }

    JsonData m_NoReciveData;

    public void Init(string map_id ,JsonData data)
    {
        m_Map_Id = map_id;
        m_NoReciveData = data;

        SetPiontRedDot();
    }
    public void ShowBanner(string map_id)
    {
        // Unlike the chapter card, the banner call also overwrites the stored map id.
        m_Map_Id = map_id;
        string localPath = "";
        string url = "";
        //语言版本加载
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            url = "http://static.cardgame.example/cn/public/DLC/MainBanner_" + m_Map_Id + ".jpg";
            localPath = "Localization/chs/textures/DLC/MainBanner_" + m_Map_Id;
        }
        else
        {
            url = "http://static.cardgame.example/en/DLC/MainBanner_" + m_Map_Id + ".jpg";
            localPath = "Localization/en/textures/DLC/MainBanner_" + m_Map_Id;
        }

        // The local localized resource is tried first. The remote .jpg is fetched only when that
        // load yields nothing, and a failed download leaves the texture unchanged.
        ResourceSystem.LoadAsync(localPath, delegate (UnityEngine.Object texture)
        {
            if (texture)
            {
                m_SeasonBannerBg.mainTexture = texture as Texture;
                return;
            }
            
            //当本地不存在的时候从网络加载图片资源
            WebRequest.GetUrl(url, delegate (UnityWebRequest res)
            {
                if (res.result == UnityWebRequest.Result.Success)
                {
                    Texture2D texture2 = (res.downloadHandler as DownloadHandlerTexture).texture;
                    m_SeasonBannerBg.mainTexture = texture2;
                }
            });
        });
    }

    public void SetPiontRedDot()
    {
        //积分奖励小红点
        if (m_NoReciveData["PointNoReceive"].ToString() != "False")
        {
            // Any PointNoReceive value other than "False" turns the dot on. Init must have
            // supplied the flags before this runs.
            m_PointRedDot.SetActive(true);
        }
        else
        {
            m_PointRedDot.SetActive(false);
        }
    }

    public void SetRemainingTime(string lefttime)
    {
        // Same rounding as the chapter card: the largest non-zero of the day, hour and minute
        // parts is shown plus one. For example, "0","3","20" gives 4 with the hour text.
        string[] time = Common.TimeStampToDHM(int.Parse(lefttime));
        string showTime = "";
        if (int.Parse(time[0]) >= 1)
        {
            showTime = (int.Parse(time[0]) + 1) + LanguageSystem.Instance.IDTable.GetUIString("DLC_Day");
        }
        else if (int.Parse(time[1]) >= 1)
        {
            showTime = (int.Parse(time[1]) + 1) + LanguageSystem.Instance.IDTable.GetUIString("DLC_Hour");
        }
        else if (int.Parse(time[2]) >= 1)
        {
            showTime = (int.Parse(time[2]) + 1) + LanguageSystem.Instance.IDTable.GetUIString("DLC_Minutes");
        }


        //已结束
        if (string.IsNullOrEmpty(showTime))
        {
            // When all parts are zero, the label shows the ended text rather than being hidden.
            m_DaysRemaining.text = LanguageSystem.Instance.IDTable.GetUIString("DLC_END");
            return;
        }

        // The chosen amount is filled into the localized remaining-time template.
        m_DaysRemaining.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("DLC_TimeRemaining"), new string[] { showTime });
      
    }

    /// <summary>
    /// 按钮响应事件
    /// </summary>
    public void OnBtnEnterLevelClick()
    {
        UISystem.Instance.CreateWindow("GUI/MapStage/SeasonMapUI", delegate (UIWindow layer)
        {
            // Mode "2" opens the map as a season map.
            layer.GetComponent<SeasonMapUI>().LoadMap(m_Map_Id, "2");
        });
    }

    public void OnBtnRuleClick()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("MapId", m_Map_Id);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=GetMapDesc", form, OnGetMapDesc);

    }

    public void OnGetMapDesc(GameServer.Response res)
    {

        // Loading is cleared before the success check, so a failed request also ends it.
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.Success == true)
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate (UIMessageBox layer) {
                layer.GetComponent<CommonRole>().DLCRule(res.Data.ToString());
            });
        }
    }

    public void OnBtnGloryClick()
    {
        UISystem.Instance.CreateWindow("GUI/DLC/GloryPeakDLC", delegate (UIWindow layer)
        {
            // The glory window always gets type "2" here, unlike the chapter card's "0" or "1".
            layer.GetComponent<GloryPeakDLC>().Init("2");

        });
    }

    public void OnBtnIntegralAwardClick()
    {
        UISystem.Instance.StartLoading(gameObject);
        // No form is sent, so this season request carries no MapId.
        GameServer.Instance.Request("seasonmapstage.php?do=PointAward", null, OnPointAward);
    }


    public void OnPointAward(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.Success)
        {
            UISystem.Instance.CreateWindow("GUI/DLC/PointsAwardDLC", delegate (UIWindow layer)
            {
                layer.GetComponent<PointsAwardDLC>().Init(res.Data);
            });
        }
    }

    public void OnBtnRankingAwardClick()
    {
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("seasonmapstage.php?do=RankAward", null, OnRankingAward);

    }
    public void OnRankingAward(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.Success)
        {
            UISystem.Instance.CreateWindow("GUI/DLC/RankingAwardDLC", delegate (UIWindow layer)
            {
                // The "2" marks the season ranking; the chapter card sends "1".
                layer.GetComponent<RankingAwardDLC>().Init(res.Data, "2");
            });
        }
    }

}
