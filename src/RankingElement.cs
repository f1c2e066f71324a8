/*
 * Fills one ranking row from a RankUser and opens that player's info when the avatar is clicked.
 */
using UnityEngine;

public class RankingElement : MonoBehaviour
{
    public UITexture m_texHeaderPic;
    public UILabel m_labelLevel;
    public UILabel m_labelHonor;
    public UILabel m_labelName;
    public UILabel m_labelRankNum;
    public UISprite m_sprLeftBG;

    public string UID
    {
        get;
        protected set;
    }

    public void SetRank(RankUser rankUser)
    {
        //取出头像信息
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(rankUser.Avatar, rankUser.Sex), (asset) =>
        {
            m_texHeaderPic.mainTexture = asset as Texture;
        });

        // Stored so OnClickAvatar can open this player's info.
        UID = rankUser.UID;
        m_labelLevel.text = "LEVEL." + rankUser.Level.ToString();
        m_labelHonor.text = rankUser.Honor.ToString();
        m_labelName.text = rankUser.Name;
        m_labelRankNum.text = rankUser.Rank.ToString();
        string rankType = m_labelRankNum.text;

        // Ranks 1 to 3 get their own background, such as "icon_rank_2" for rank 2; every other
        // rank, for example 15, uses "icon_rank_4".
        if (rankType == "1" || rankType == "2" || rankType == "3")
        {
            m_sprLeftBG.spriteName = "icon_rank_" + m_labelRankNum.text;
        }
        else
        {
            m_sprLeftBG.spriteName = "icon_rank_4";
        }
    }

    private void OnClickAvatar()
    {
        PlayerInfo.ShowOther(UID, true);
    }
}
