/*
 * One podium avatar: Init shows nickname, score, an asynchronously loaded head texture and a
 * rank-specific frame, or hides itself for null data; clicking opens that player's profile.
 */
using UnityEngine;
using System.Security.Cryptography;
using LitJson;
using UnityEngine.UI;

public class SeasonRankList_Item_head : MonoBehaviour
{
    public UITexture m_txtHeader;
    public UISprite m_sprFrame;
    public UILabel m_labName;
    public UILabel m_labScore;
    JsonData data;
    
    public void Init(JsonData _data)
    {
        if (_data == null)
        {
            this.gameObject.SetActive(false);
            return;
        }
        data = _data;
        m_labName.text = data["NickName"].ToString();
        // A missing Score shows blank text.
        if (data["Score"] == null)
        {
            m_labScore.text = "";
        }
        else
        {
            m_labScore.text = data["Score"].ToString();
        }
        int rank = int.Parse(data["Rank"].ToString());
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), asset =>
        {
            m_txtHeader.mainTexture = asset as Texture;
            
        });

        // Ranks 2 and 3 also get a fixed frame scale of 120 by 135; rank 1 keeps the prefab scale,
        // and any other rank keeps the prefab sprite and scale.
        if (rank == 1)
        {
            m_sprFrame.spriteName = "newdiyiming_touxiangkuang";
        }
        else if (rank == 2)
        {
            m_sprFrame.spriteName = "newdierming_touxiangkuang";
            m_sprFrame.transform.localScale = new Vector3(120, 135, 0);
        }
        else if (rank == 3)
        {
            m_sprFrame.spriteName = "newdisanming_touxiangkuang";
            m_sprFrame.transform.localScale = new Vector3(120, 135, 0);
        }
    }

    void OnHeadClick()
    {
        // Relies on Init having stored data that contains a Uid.
        PlayerInfo.ShowOther(data["Uid"].ToString(),true);
    }
}
