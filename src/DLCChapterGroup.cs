/*
 * Drives one DLC chapter card. Init stores the map id, a status code and a JSON object of
 * unclaimed-reward flags, then sets the open/closed visuals, the bottom reward buttons with their
 * red dots, and the remaining-time labels. ShowBanner is called on its own and loads the chapter
 * banner from a local localized resource, with a web download as the fallback. Each reward or rule
 * button posts the stored map id to the game server and shows a loading state on this object. On a
 * successful response it opens the matching window with the returned data. The red dots used by
 * Init are looked up in Awake.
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

public class DLCChapterGroup : MonoBehaviour
{
    public GameObject m_Obj_ChapterOpen;
    public GameObject m_Obj_ChapterClose;
    public GameObject m_Btn_Glory;
    public GameObject m_Btn_IntegralAward;
    public GameObject m_Btn_RankingAward;
    public GameObject m_Btn_AchievementAward;
    public UILabel m_LabelRankingAwardLeftTime;
    public UILabel m_LabelAchieveAwardLeftTime;
    /// <summary>
    /// Set by Init. It is sent as the MapId field of every server request from this card and passed
    /// to the map window when entering.
    /// </summary>
    public string m_Map_Id { get; set; }

    public UITexture m_DLC_Bannerr_BG;
    public UIGrid m_Grid;

    //小红点
    GameObject m_Btn_Glory_Red;
    GameObject m_Btn_IntegralAward_Red;
    GameObject m_Btn_RankingAward_Red;
    GameObject m_Btn_AchievementAward_Red;

    /// <summary>
    /// Chapter status code from Init. "0" shows the closed visuals. "1" keeps the ranking and
    /// achievement buttons visible even when nothing is unclaimed. It also decides the chapter type
    /// passed to the glory window.
    /// </summary>
    string m_Status;
    /// <summary>
    /// Flags read as strings. Any value other than "False" under PointNoReceive, AchieveNoReceive
    /// or RankNoReceive counts as unclaimed.
    /// </summary>
    JsonData m_NoReciveData;

    private void Awake()
    {
        // Each bottom button needs a child named "reddot", because gameObject is read straight
        // from the Find result.
        m_Btn_Glory_Red = m_Btn_Glory.transform.Find("reddot").gameObject;
        m_Btn_IntegralAward_Red = m_Btn_IntegralAward.transform.Find("reddot").gameObject;
        m_Btn_RankingAward_Red = m_Btn_RankingAward.transform.Find("reddot").gameObject;
        m_Btn_AchievementAward_Red = m_Btn_AchievementAward.transform.Find("reddot").gameObject;
    }

    public void Init(string map_Id, string status, JsonData data, string leftTime)
    {
        m_Map_Id = map_Id;
        m_Status = status;
        m_NoReciveData = data;

        // leftTime must be an integer string, since SetRemainingTime parses it with int.Parse.
        CurrentChapterAStatus();
        ShowBottomOperationButton();
        SetRemainingTime(leftTime);
    }
    /// <summary>
    /// 图片需要发版
    /// </summary>
    /// <param name="map_id"></param>
    public void ShowBanner(string map_id)
    {
        string localPath = "";
        string url = "";
        //语言版本加载
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            // Chinese clients use the cn paths and every other language uses the English ones.
            // Both the resource path and the download address end with the map id, and the remote
            // file is a .jpg.
            url = "http://static.cardgame.example/cn/public/DLC/MainBanner_" + map_id + ".jpg";
            localPath = "Localization/chs/textures/DLC/MainBanner_" + map_id;
        }
        else
        {
            url = "http://static.cardgame.example/en/DLC/MainBanner_" + map_id + ".jpg";
            localPath = "Localization/en/textures/DLC/MainBanner_" + map_id;
        }

        // The local resource wins. The remote file is requested only when that load yields
        // nothing, and a failed download leaves the current texture unchanged.
        ResourceSystem.LoadAsync(localPath, delegate (UnityEngine.Object texture)
        {
            if (texture)
            {
                m_DLC_Bannerr_BG.mainTexture = texture as Texture;
                return;
            }

            //当本地不存在的时候从网络加载图片资源
            WebRequest.GetUrl(url, delegate (UnityWebRequest res)
            {
                if (res.result == UnityWebRequest.Result.Success)
                {
                    Texture2D texture2 = (res.downloadHandler as DownloadHandlerTexture).texture;
                    m_DLC_Bannerr_BG.mainTexture = texture2;
                }
            });
        });
    }

    public void SetRemainingTime(string lefttime)
    {

        // The first three entries are read as day, hour and minute counts, matching the DLC_Day,
        // DLC_Hour and DLC_Minutes strings.
        string[] time = Common.TimeStampToDHM(int.Parse(lefttime));
        string showTime = "";
        // Only the largest non-zero unit is shown, plus one. For example, parts "2","5","10" give
        // 3 with the day text, and "0","0","45" give 46 with the minutes text.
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
            // When all three units are zero, the time counts as ended and both labels' parent
            // containers are hidden instead of showing text.
            m_LabelRankingAwardLeftTime.transform.parent.gameObject.SetActive(false);
            m_LabelAchieveAwardLeftTime.transform.parent.gameObject.SetActive(false);
            return;
        }

        m_LabelRankingAwardLeftTime.transform.parent.gameObject.SetActive(true);
        m_LabelAchieveAwardLeftTime.transform.parent.gameObject.SetActive(true);

        m_LabelRankingAwardLeftTime.text = showTime;
        m_LabelAchieveAwardLeftTime.text = showTime;
    }

    private void ShowBottomOperationButton()
    {
        m_Btn_Glory.SetActive(true);
        m_Btn_Glory_Red.SetActive(false);

        m_Btn_IntegralAward.SetActive(true);
        // The integral button is always shown; only its red dot depends on PointNoReceive.
        m_Btn_IntegralAward_Red.SetActive(m_NoReciveData["PointNoReceive"].ToString() != "False");

        //小红点与开关状态
        if (m_NoReciveData["AchieveNoReceive"].ToString() == "False")
        {
            m_Btn_AchievementAward_Red.SetActive(false);
            // With nothing unclaimed, the achievement button shows only while status is "1". An
            // unclaimed reward keeps it visible with its dot whatever the status.
            m_Btn_AchievementAward.SetActive(m_Status == "1" ? true : false);
        }
        else
        {
            m_Btn_AchievementAward_Red.SetActive(true);
            m_Btn_AchievementAward.SetActive(true);
        }

        if (m_NoReciveData["RankNoReceive"].ToString() == "False")
        {
            m_Btn_RankingAward_Red.SetActive(false);
            // Same rule for the ranking button, driven by RankNoReceive.
            m_Btn_RankingAward.SetActive(m_Status == "1" ? true : false);
        }
        else
        {
            m_Btn_RankingAward_Red.SetActive(true);
            m_Btn_RankingAward.SetActive(true);
        }

        //排序
        m_Grid.Reposition();
        // Buttons have just changed visibility, so the grid is laid out now and flagged to lay out
        // again, closing gaps left by hidden buttons.
        m_Grid.repositionNow = true;
    }

    void CurrentChapterAStatus()
    {
        // Any status other than "0" counts as open, so exactly one of the two objects is active.
        m_Obj_ChapterOpen.SetActive(m_Status != "0");
        m_Obj_ChapterClose.SetActive(m_Status == "0");
    }

    /// <summary>
    /// 按钮响应事件
    /// </summary>
    public void OnBtnEnterLevelClick()
    {
        UISystem.Instance.CreateWindow("GUI/MapStage/SeasonMapUI", delegate (UIWindow layer)
        {
            // Mode "1" is passed for chapters; the season card passes "2".
            layer.GetComponent<SeasonMapUI>().LoadMap(m_Map_Id, "1");
        });
    }
    
    public void OnBtnRuleClick()
    {
        // StartLoading is paired with OnLoadOK in the callback. The callback clears it before the
        // success check, so a failed request also ends the loading state.
        UISystem.Instance.StartLoading(gameObject);

        WWWForm dLCTimeLimitedInfoForm = new WWWForm();
        dLCTimeLimitedInfoForm.AddField("MapId", m_Map_Id);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=GetMapDesc", dLCTimeLimitedInfoForm, OnGetMapDesc);
    }

    public void OnGetMapDesc(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.Success)
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate (UIMessageBox layer) {
                // The response data is handed to the rule popup as a string.
                layer.GetComponent<CommonRole>().DLCRule(res.Data.ToString());
            });
        }
    }

    public void OnBtnGloryClick()
    {
        UISystem.Instance.CreateWindow("GUI/DLC/GloryPeakDLC", delegate (UIWindow layer)
        {
            GloryPeakDLC gp = layer.GetComponent<GloryPeakDLC>();
            // Status "1" maps to chapter type "0", and any other status maps to "1".
            string ChapterType = m_Status == "1" ? "0" : "1";
            gp.Init(ChapterType);

        });
    }

    public void OnBtnIntegralAwardClick()
    {
        // Same request pattern as the rule button, against the points-award action.
        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("MapId", m_Map_Id);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=PointAward", form, OnPointAward);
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
        // Same pattern, against the rank-award action.
        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("MapId", m_Map_Id);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=RankAward", form, OnRankingAward);

    }
    public void OnRankingAward(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.Success)
        {
            UISystem.Instance.CreateWindow("GUI/DLC/RankingAwardDLC", delegate (UIWindow layer)
            {
                // The "1" marks a chapter ranking; the season card sends "2".
                layer.GetComponent<RankingAwardDLC>().Init(res.Data, "1");
            });
        }
    }

    public void OnBtnAchievementAwardClick()
    {
        // Same pattern, against the achievement-award action.
        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("MapId", m_Map_Id);
        GameServer.Instance.Request("seasonmapstagedlc.php?do=GetAchieveAward", form, OnAchievementAward);
    }

    public void OnAchievementAward(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.Success)
        {
            UISystem.Instance.CreateWindow("GUI/DLC/AchievementAwardDLC", delegate (UIWindow layer)
            {
                layer.GetComponent<AchievementAwardDLC>().Init(res.Data);
            });
        }
    }
}
