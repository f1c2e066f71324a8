/*
 * One row of the expedition ranking list. Init copies a player's JSON entry (nickname, level,
 * optional score, rank and avatar) into labels and keeps the entry. GetUid, GetRank and
 * GetNickName read from that stored entry and return null before Init. The source string picks
 * which score badge is shown. It also decides whether clicking the row reports it to the
 * StarExpeditionRanking window through SelectRecord. Active and Cancel switch the highlight that
 * the window uses to mark the selected row.
 */
using LitJson;
using UnityEngine;

public class StarExpeditionRankBattleTarget : MonoBehaviour
{
    public UISprite m_objBackground;

    public UISprite m_sprLeftBG;

    public GameObject m_objHighlight;

    public UILabel m_labelName;

    public UILabel m_labelLevel;

    public UILabel m_labelRate;

    public UILabel m_labelRank;

    public UITexture m_objHeaderTex;

    public UITexture rate1;

    public UITexture rate2;

    /// <summary>
    /// The entry given to the last Init. Rows that are recycled during scrolling get it replaced.
    /// </summary>
    private JsonData m_JsData;

    private GameObject m_objInterface;

    private string m_strSource;

    public string GetNickName()
    {
        if (m_JsData != null)
        {
            return m_JsData["NickName"].ToString();
        }
        return null;
    }

    public void Init(JsonData data, GameObject Interface, string source)
    {
        m_JsData = data;
        m_strSource = source;
        m_objInterface = Interface;
        m_labelName.text = data["NickName"].ToString();
        m_labelLevel.text = data["Level"].ToString();
        if (data.Contains("Scores"))
        {
            m_labelRate.text = data["Scores"].ToString();
            // "UserInfo1" (ranking type 1) shows the rate1 badge, and every other source shows
            // rate2. The score label is anchored to whichever badge is visible. When the entry has
            // no Scores, neither badge is changed.
            if (source == "UserInfo1")
            {
                rate1.gameObject.SetActive(value: true);
                rate2.gameObject.SetActive(value: false);
                m_labelRate.GetComponent<UIAnchor>().widgetContainer = rate1;
            }
            else
            {
                rate1.gameObject.SetActive(value: false);
                rate2.gameObject.SetActive(value: true);
                m_labelRate.GetComponent<UIAnchor>().widgetContainer = rate2;
            }
        }
        m_labelRank.text = data["Rank"].ToString();
        string rank = m_labelRank.text = data["Rank"].ToString();
        // Ranks 1 to 3 use their own sprite, for example "icon_rank_2". Every other rank string
        // shares icon_rank_4.
        if (rank == "1" || rank == "2" || rank == "3")
        {
            m_sprLeftBG.spriteName = "icon_rank_" + m_labelRank.text;
        }
        else
        {
            m_sprLeftBG.spriteName = "icon_rank_4";
        }
        // The avatar path is built from the avatar and the sex. The texture shows up when the
        // async load calls back.
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate (Object texture)
        {
            m_objHeaderTex.mainTexture = texture as Texture;
        });
    }

    public void Cancel()
    {
        m_objHighlight.SetActive(value: false);
    }

    public void Active()
    {
        m_objHighlight.SetActive(value: true);
    }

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
        // The highlight is turned on before the window is notified, so SelectRecord only has to
        // cancel the previous row. Sources without "UserInfo" only get the highlight.
        Active();
        if (m_strSource.Contains("UserInfo"))
        {
            m_objInterface.GetComponent<StarExpeditionRanking>().SelectRecord(this);
        }
    }

    private void OnClickAvatar()
    {
        // Opens the other player's info using the stored uid. That uid is null if Init has not
        // run.
        PlayerInfo.ShowOther(GetUid(), true);
    }
}
