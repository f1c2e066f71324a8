/*
 * Displays one ranking row from a JSON entry: points, honour text, name, title, rank badge, avatar
 * and defence card heads. The entry is kept so that GetUid, GetRank and GetNickName can read it
 * later; they return null before Init. The type passed to Init controls selection: only type 0
 * rows highlight themselves and notify the parent window through SendMessageUpwards.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class RankBattleSeasionTarget : MonoBehaviour
{
    public UISprite m_objBackground;
    public UISprite m_sprLeftBG; //名次背景图标
    public GameObject m_objHighlight;
    public UILabel m_labelName;
    public UILabel m_labelTitle;
    public UILabel m_labelRank;
    public UITexture m_objHeaderTex;
    public GameObject m_objHonour;
    public UILabel m_labelHonour;
    public UILabel m_objRankPoints;
    public UITexture[] m_CardGroup;
    
    private int m_type;
    private JsonData m_JsData;
  
    public string GetNickName()
    {
        if (m_JsData != null)
        {
            return m_JsData["NickName"].ToString();
        }
        return null;
    }
    
    public void Init(JsonData data, bool isHonour, int type)
    {
        m_JsData = data;
        m_type = type;
        m_objHonour.SetActive(isHonour);
        
        // RankPoints, honourByMins, UserGlory and DEFCardIds fall back to empty or default text
        // when null, while NickName, Rank, Avatar and Sex are read directly.
        if (data["RankPoints"] != null)
        {
            m_objRankPoints.text = data["RankPoints"].ToString();
        }
        else
        {
            m_objRankPoints.text = "";
        }
        if(data["honourByMins"] != null)
        {
        	m_labelHonour.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("HonourPoints"), new string[] { data["honourByMins"].ToString() });
        }
        else
        {
        	m_labelHonour.text = "";
        }       
        m_labelName.text = data["NickName"].ToString();
        if (data["UserGlory"] != null)
        {
            m_labelTitle.text = data["UserGlory"].ToString();
        }
        else
        {
            m_labelTitle.text = LanguageSystem.Instance.IDTable.GetUIString("NoTitle");
        }
        m_labelRank.text = data["Rank"].ToString();
       
        string temp = m_labelRank.text = data["Rank"].ToString();
        // Ranks 1 to 3 get their own badge, icon_rank_1 to icon_rank_3; any other rank text, such
        // as "12", uses icon_rank_4.
        if( temp == "1" || temp == "2" || temp == "3")
        {
        	m_sprLeftBG.spriteName = "icon_rank_" + m_labelRank.text;
        }
        else
        {
        	m_sprLeftBG.spriteName = "icon_rank_4";
        }
        
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(),data["Sex"].ToString()), delegate(UnityEngine.Object texture) {
            m_objHeaderTex.mainTexture = texture as Texture;
        });
        if (data["DEFCardIds"] != null)
        {
             ShowSeelectCardGroup(data["DEFCardIds"].ToString());
        }
        else
        {
             ShowSeelectCardGroup("");
        }
    }
    /// <summary>
    /// 显示阵法
    /// </summary>
    /// <param name="card_group">阵法的详细资料</param>
    public void ShowSeelectCardGroup(string card_group)
    {
        // Every slot is hidden first, so nothing from an earlier entry remains. The string holds
        // underscore-separated card ids; slot i appears only for an id above zero and only once
        // its texture loads, and ids beyond the slot count are ignored. For example, "105_0_230"
        // shows slots 0 and 2.
        for (int i = 0; i < m_CardGroup.Length; i++)
        {
            m_CardGroup[i].gameObject.SetActive(false);
        }
        if (string.IsNullOrEmpty(card_group)) return;

        string[] temp = card_group.Split('_');
        for (int i = 0; i < temp.Length; i++)
        {
            
                if (i < m_CardGroup.Length &&
                    int.Parse(temp[i]) > 0)
                {
                    // Each callback needs its own copy of i; a for-loop variable captured by a
                    // delegate is shared across iterations.
                    int ret = i;
                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(temp[i]), delegate(UnityEngine.Object texture) {
                        m_CardGroup[ret].mainTexture = texture as Texture;
                        m_CardGroup[ret].gameObject.SetActive(true);
                    });
                }
        }
    }
    

    public void Cancel()
    {
        m_objHighlight.SetActive(false);
    }
    /// <summary>
    /// Only type 0 rows can be selected; the message reaches the nearest ancestor's SelectRecord,
    /// and that method cancels the previous row.
    /// </summary>
    public void Active()
    {
        if (m_type == 0)
        {
            m_objHighlight.SetActive(true);
            SendMessageUpwards("SelectRecord", this);
        }
    }

    /// <summary>
    /// 返回UID信息
    /// </summary>
    /// <returns></returns>
    public string GetUid()
    {
        if (m_JsData != null)
        {
            return m_JsData["Uid"].ToString();
        }
        return null;
    }

    public string GetRank()
    {
        if (m_JsData != null)
        {
            return m_JsData["Rank"].ToString();
        }
        return null;
    }

    
    public void OnClickRecord()
    {
        Active();
    }

    void OnClickAvatar()
    {
        // Opens the profile of the player with this row's Uid.
        PlayerInfo.ShowOther(GetUid(),true);
    }
}
