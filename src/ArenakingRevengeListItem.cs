/*
 * Shows one revenge entry: name, score, challenger, time, avatar, and a win or fail flag taken
 * from IsWin. Clicking sends the record's opponent id up to the list window's NetSRevenge, which
 * starts the battle.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;

public class ArenakingRevengeListItem : MonoBehaviour
{
    public UISprite m_objBackground;
    public UILabel m_labelName;
    public UILabel m_labelPoints;
    public UILabel m_labelRank;
    public UILabel m_labelTime;
    public UITexture m_objHeaderTex;
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;

    public GameObject m_objWinFlag;
    public GameObject m_objFailFlag;
    
    private JsonData m_JsData;
    private string m_strUrl = "";
    private string m_strID = "";
    private string m_strOUid = "";

    public string GetNickName()
    {
        return m_JsData["NickName"].ToString();
    }


    public void Init(JsonData data)
    {
        m_JsData = data;
        m_strID = data["BattleId"].ToString();
        m_labelName.text = data["NickName"].ToString();
        // The rank label shows the Score field and the points label shows the Challenger field.
        m_labelRank.text = data["Score"].ToString();

        m_labelPoints.text = data["Challenger"].ToString();

        m_labelTime.text = data["Time"].ToString();
        

        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate (UnityEngine.Object texture)
        {
            m_objHeaderTex.mainTexture = texture as Texture;
        });
        
        string win = data["IsWin"].ToString();
        // "1" shows the win flag, "2" the fail flag, and any other value hides both.
        if (win =="1")
        {
            m_objWinFlag.SetActive(true);
            m_objFailFlag.SetActive(false);
        }
        else if (win == "2")
        {
            m_objWinFlag.SetActive(false);
            m_objFailFlag.SetActive(true); 
        }
        else
        {
            m_objWinFlag.SetActive(false);
            m_objFailFlag.SetActive(false);
        }

        m_strUrl = data["Url"].ToString();
    }

    public void OnClickRecord()
    {
        // A record without an Opponent key ignores the click; RequireReceiver makes Unity report
        // an error if no ancestor handles NetSRevenge.
        if (m_JsData.Contains("Opponent"))
        {
            SendMessageUpwards("NetSRevenge", m_JsData["Opponent"].ToString(), SendMessageOptions.RequireReceiver);
        }
    }
}
