/*
 * Displays one ranking entry's avatar, level, name, rank and score; the labels are set at once,
 * while the avatar appears only when its asynchronous load calls back.
 */
using UnityEngine;
using Newtonsoft.Json;
using DG.Tweening;

public class ExplorersRankItem : MonoBehaviour
{
    // head pic
    public UITexture m_texHeaderPic;
    // level
    public UILabel m_labelLevel;
    // User Name
    public UILabel m_labelName;

    //rank
    public UILabel m_labelRankNum;
    //score
    public UILabel m_labelPoint;

    public void SetRank(ExplorersRankUser rankUser)
    {
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(rankUser.Avatar, rankUser.Sex),
                delegate (UnityEngine.Object asset)
                {
                    this.m_texHeaderPic.mainTexture = asset as Texture;
                });
        // level
        this.m_labelLevel.text = rankUser.Level.ToString();
        // user name
        this.m_labelName.text = rankUser.NickName;
        // rank
        this.m_labelRankNum.text = rankUser.Rank.ToString();
        // score
        this.m_labelPoint.text = rankUser.Scores;
    }
}
