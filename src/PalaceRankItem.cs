/*
 * Shows one player in a ranking list from a JSON entry: name, level, score, rank badge and an
 * avatar loaded asynchronously. The owner passes a click handler to Init, and OnClickedSelf calls
 * it back with this row. SetStatus toggles the row's highlight, and clicking the avatar opens that
 * player's info by Uid.
 */
using LitJson;
using System;
using UnityEngine;
public class PalaceRankItem : MonoBehaviour
{
    public UISprite m_sprLeftBG;
    public GameObject m_objHighlight;
    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UILabel m_labelRate;
    public UILabel m_labelRank;
    public UITexture m_objHeaderTex;
    private JsonData m_JsData;
    private Action<PalaceRankItem> ClickedHandel;

    public void Init(JsonData _data, Action<PalaceRankItem> clickedhandel)
    {
        if (_data == null)
        {
            return;
        }
        this.m_JsData = _data;
        this.ClickedHandel = clickedhandel;
        this.m_labelName.text = this.m_JsData["NickName"].ToString();
        this.m_labelLevel.text = this.m_JsData["Level"].ToString();
        this.m_labelRate.text = this.m_JsData["Scores"].ToString();
        string rank = this.m_labelRank.text = this.m_JsData["Rank"].ToString();
        // Ranks 1 to 3 get their own badge; for example, "2" gives icon_rank_2. Any other text,
        // "10" included, falls back to icon_rank_4.
        if (rank == "1" || rank == "2" || rank == "3")
        {
            this.m_sprLeftBG.spriteName = "icon_rank_" + this.m_labelRank.text;
        }
        else
        {
            this.m_sprLeftBG.spriteName = "icon_rank_4";
        }
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(this.m_JsData["Avatar"].ToString(), this.m_JsData["Sex"].ToString()), delegate(UnityEngine.Object texture)
        {
            this.m_objHeaderTex.mainTexture = texture as Texture;
        });
    }

    public void SetStatus(int _status)
    {
        // Any nonzero status shows the highlight.
        bool active = (_status == 0) ? false : true;
        this.m_objHighlight.SetActive(active);
    }

    public void OnClickedSelf()
    {
        if (this.ClickedHandel != null)
        {
            this.ClickedHandel(this);
        }
    }

    private void OnClickAvatar()
    {
        // A missing Uid passes an empty string.
        PlayerInfo.ShowOther((this.m_JsData.Contains("Uid")) ? this.m_JsData["Uid"].ToString() : "", true);
    }
}
