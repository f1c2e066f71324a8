/*
 * A selectable tab for one DLC entry in a tab list. Init reads a status from the server entry
 * (Status for type "1", OpenStatus otherwise), greys the tab when the status is "0", sets the
 * tab's labels and red dot, and loads its tab image. Active highlights the tab and sends
 * SelectChapter up the hierarchy with this tab as the argument. Cancel only removes the highlight.
 */
using System;
using UnityEngine;
using Spine.Unity;
using System.Security.Cryptography;
using System.Linq;
using Newtonsoft.Json;
using Spine;
using AnimationState = Spine.AnimationState;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.SceneManagement;
using Spine.Unity.Modules;
using LitJson;
using UnityEngine.Networking;

public class DLChapterTarget : MonoBehaviour
{
    public UITexture m_tab_bg;
    public GameObject m_limited_activities;
    public GameObject m_limited_awaed;
    public GameObject m_red_dot;
    public GameObject m_objHighlight;

    /// <summary>
    /// Unclaimed-reward flags. When null, the red dot is left as it is.
    /// </summary>
    public JsonData m_NoReceiveData;
    public string m_DLC_Map_Id = "1000";
    public string m_DLC_Type = "2";
    /// <summary>
    /// Stays "0" unless the entry has a LeftTime key.
    /// </summary>
    public string m_LeftTime = "0";
    public string m_Status;
  
    public void Init(JsonData data,string id, string type, JsonData no_receive)
    {
        m_DLC_Map_Id = id;
        m_DLC_Type = type;
        m_NoReceiveData = no_receive;

        if(type == "1")
        {
            // For type "1", status "1" without a LeftTime key becomes "2". Status "1" with
            // LeftTime stays "1", and "0" stays "0".
            m_Status = (data["Status"].ToString() == "1" && !data.Contains("LeftTime")) ? "2" : data["Status"].ToString();
        }
        else
        {
            m_Status = data["OpenStatus"].ToString();
        }

        if (data.Contains("LeftTime"))
        {
            m_LeftTime = data["LeftTime"].ToString();
        }

        // Only status "0" greys the tab image.
        Common.setGrayColor(m_tab_bg.gameObject, m_Status == "0");
        SetBtnlabel();
        SetBtnRedDot();

        ShowTabBg();
    }
    /// <summary>
    /// 按钮上字的设置
    /// </summary>
    private void SetBtnlabel()
    {
        // The limited-reward label shows only for type "1" with status "1". The limited-activity
        // label shows for every type "2" entry.
        m_limited_awaed.SetActive(m_Status == "1" && m_DLC_Type == "1");
        m_limited_activities.SetActive(m_DLC_Type == "2");
    }

    private void SetBtnRedDot()
    {
        if (m_NoReceiveData != null)
        {
            // The dot lights when any of the three flags is something other than "False".
            m_red_dot.SetActive(m_NoReceiveData["PointNoReceive"].ToString() != "False" ||
                m_NoReceiveData["AchieveNoReceive"].ToString() != "False" ||
              m_NoReceiveData["RankNoReceive"].ToString() != "False");
        }
    }

    public void ShowTabBg()
    {
        string localPath = "";
        string url = "";
        //语言版本加载
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            // Tab images are .png files named by map id, in Chinese or English according to the
            // client language.
            url = "http://static.cardgame.example/cn/public/DLC/MainTab_" + m_DLC_Map_Id + ".png";
            localPath = "Localization/chs/textures/DLC/MainTab_" + m_DLC_Map_Id;
        }
        else
        {
            url = "http://static.cardgame.example/en/DLC/MainTab_" + m_DLC_Map_Id + ".png";
            localPath = "Localization/en/textures/DLC/MainTab_" + m_DLC_Map_Id;
        }

        // Local resource first, with the remote image only as a fallback. A failed download leaves
        // the texture unchanged.
        ResourceSystem.LoadAsync(localPath, delegate (UnityEngine.Object texture)
        {
            if (texture)
            {
                m_tab_bg.mainTexture = texture as Texture;
                return;
            }
            
            //当本地不存在的时候从网络加载图片资源
            WebRequest.GetUrl(url, delegate (UnityWebRequest res)
            {
                if (res.result == UnityWebRequest.Result.Success)
                {
                    Texture2D texture2 = (res.downloadHandler as DownloadHandlerTexture).texture;
                    m_tab_bg.mainTexture = texture2;
                }
            });
        });
    }

    public void Cancel()
    {
        if (m_objHighlight != null)
            m_objHighlight.SetActive(false);
    }

    public void Active()
    {
        if (m_objHighlight != null)
            m_objHighlight.SetActive(true);

        // Calls SelectChapter, with this tab as the argument, on this object and on every ancestor
        // whose components define it.
        this.SendMessageUpwards("SelectChapter", this);
    }

    public void OnClickSelef()
    {
        Active();
    }
}
