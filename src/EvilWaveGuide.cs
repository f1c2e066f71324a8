/*
 * A paged guide dialog. init copies the JSON object's entries into a list and shows the entry
 * keyed "1"; after that, Next and Prev move through the list by position, each page setting the
 * text and starting a download of its picture. Downloaded pictures are cached by file name and
 * shown in the guide image. Finishing tells the server the guide is done and, on success, closes
 * the dialog and returns to the evil wave screen to reload it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using PathologicalGames;

public class EvilWaveGuide : UIMessageBox
{
    /// <summary>
    /// List index of the page the next Next click shows; Prev holds the index the next Prev click
    /// shows and starts at 0.
    /// </summary>
    int NextStep = 1;
    public UITexture m_TexGuideImg;//介绍图片
    public UITexture[] m_TexPrevState;//0 不可点击 1 可点击
    public UITexture[] m_TexNextStepState;//0 不可点击 1 可点击
    public UILabel m_LabGuideTips;//描述内容
    public UILabel m_LabNextStep;//下一步文本 下一步 完成

    LitJson.JsonData GuideData;    //引导js数据
    System.Collections.DictionaryEntry Guide;   //每页引导数据
    
    List<System.Collections.DictionaryEntry> Guide_list;
    int Prev;
    public void init(JsonData data)
    {
        var temp = data;
        Guide_list = new List<System.Collections.DictionaryEntry>();
        // Entries are kept in the JSON object's enumeration order, and the navigation below works
        // on that order, not on the keys.
        foreach (System.Collections.DictionaryEntry Value in (System.Collections.IDictionary)temp)
        {
            Guide_list.Add(Value);
        }
        for(int i = 0;i<Guide_list.Count ;i++)
        {
            Guide = Guide_list[i];
            GuideData = Guide.Value as LitJson.JsonData;
            
            // Only the entry keyed "1" is displayed here, with Prev shown disabled and Next
            // enabled; the other entries are only logged.
            if(Guide.Key.ToString() == "1")
            {
                m_LabGuideTips.text = GuideData["Dialogue"].ToString();
                WebRequest.GetUrl(GuideData["Url"].ToString(), this.OnAckGetPic);
                m_TexPrevState[0].gameObject.SetActive(true);
                m_TexPrevState[1].gameObject.SetActive(false);
                m_TexNextStepState[0].gameObject.SetActive(false);
                m_TexNextStepState[1].gameObject.SetActive(true);
            }
            Debug.LogWarning("ID"+Guide.Key.ToString()+GuideData["Dialogue"].ToString());
        }
    } 
    


    /// <summary>
    /// With three pages and the last one reached (Prev 1, NextStep 3), one click shows index 1 and
    /// sets NextStep 2 and Prev 0. Another click shows index 0, sets NextStep 1 and Prev -1, and
    /// disables Prev.
    /// </summary>
    void OnClickPrev()
    {
        if(Prev>=0)
        {
            Debug.LogWarning("Prev"+Prev.ToString());
            Guide = Guide_list[Prev];
            GuideData = Guide.Value as LitJson.JsonData;
            m_LabGuideTips.text = GuideData["Dialogue"].ToString();
            WebRequest.GetUrl(GuideData["Url"].ToString(), this.OnAckGetPic);
            NextStep = Prev + 1;
            m_TexNextStepState[0].gameObject.SetActive(false);
            m_TexNextStepState[1].gameObject.SetActive(true);
            m_LabNextStep.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_GuideNextStep");
            Prev--;
            if(Prev<0)
            {
                m_TexPrevState[0].gameObject.SetActive(true);
                m_TexPrevState[1].gameObject.SetActive(false);
            }
        }
        else
        {
            m_TexPrevState[0].gameObject.SetActive(true);
            m_TexPrevState[1].gameObject.SetActive(false);
        }
    }

    void OnClickNextStep()
    {
        // From the start with three pages, one click shows index 1 and sets Prev 0 and NextStep 2.
        // Another click shows index 2 and NextStep reaches 3, equal to the count, so Next is
        // disabled and its label switches to the finish text.
        if (NextStep < Guide_list.Count)
        {
            Debug.LogWarning("NextStep"+NextStep.ToString());
            Guide = Guide_list[NextStep];
            GuideData = Guide.Value as LitJson.JsonData;
            m_LabGuideTips.text = GuideData["Dialogue"].ToString();
            WebRequest.GetUrl(GuideData["Url"].ToString(), this.OnAckGetPic);
            m_TexPrevState[0].gameObject.SetActive(false);
            m_TexPrevState[1].gameObject.SetActive(true);
            Prev = NextStep - 1;
            NextStep++;
            if(NextStep== Guide_list.Count)
            {
                m_TexNextStepState[0].gameObject.SetActive(true);
                m_TexNextStepState[1].gameObject.SetActive(false);
                m_LabNextStep.text = LanguageSystem.Instance.IDTable.GetUIString("wancheng");
            }
            else
            {
                m_LabNextStep.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_GuideNextStep");
            }
        }
        else
        {
            m_TexNextStepState[0].gameObject.SetActive(true);
            m_TexNextStepState[1].gameObject.SetActive(false);
        }
        
    }
    
    void OnAckGetPic(UnityWebRequest www)
    {
        // Every page change starts its own download, so whichever response arrives last sets the
        // image.
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugLog.Log(www.error);
            return;
        }
        Texture2D picture = (www.downloadHandler as DownloadHandlerTexture).texture;
        if (picture != null)
        {
            // The last path segment of the URL, split on either slash, becomes the cache key in
            // NewMenuData.
            var urlPart = www.url.Split('/', '\\');
            var refer = urlPart[urlPart.Length - 1];
            NewMenuData.Instance.AddTexture(refer, picture);
            if (m_TexGuideImg != null)
            {
                m_TexGuideImg.mainTexture = picture;
            }
        }
    }
    
   
   

    void OnClickClose()
    {
        Confirm();
    }

    void OnClickFinish()
    {
        // No loading indicator is shown; on failure the dialog simply stays open.
        WWWForm req = new WWWForm();
        req.AddField("NoviceGuide", 1);
        GameServer.Instance.Request("evilWave.php?do=SetNoviceGuide", req, OnGuideFinish);
    }

    void OnGuideFinish(GameServer.Response res)
    {
        if (!res.Success)
            return;
        Confirm();
        (UISystem.Instance.BackwardTo("GUI/EvilWave/EvilWave") as EvilWave).RequestData(false);
    }
}
