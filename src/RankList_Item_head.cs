/*
 * Draws one podium head: name, score, avatar and a frame sprite chosen by rank. A null entry hides
 * the head, which is how the podium shows fewer than three players.
 */
using UnityEngine;
using LitJson;

public class RankList_Item_head : MonoBehaviour
{
    public UITexture m_txtHeader;

    public UISprite m_sprFrame;

    public UILabel m_labName;

    public UILabel m_labScore;

    private LitJson.JsonData data;

    public void Init(LitJson.JsonData _data)
    {
        // RankMain stores null for Two and Three when the list has fewer entries.
        if (_data == null)
        {
            gameObject.SetActive(false);
           
        }
        else {
           
            data = _data;
            m_labName.text = data["NickName"].ToString();
            if (data["Score"] == null)
            {
                m_labScore.text = "";
            }else {
                m_labScore.text = data["Score"].ToString();
            }
            
            int rank = int.Parse(data["Rank"].ToString());
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), asset =>
            {
                m_txtHeader.mainTexture = asset as Texture;

            });

            // Only ranks 1 to 3 change the frame; second and third also scale it to 120 by 135,
            // while first keeps the prefab scale.
            if (rank == 1)
            {
                m_sprFrame.spriteName = "diyiming_touxiangkuang";
            }
            else if (rank == 2)
            {
                m_sprFrame.spriteName = "dierming_touxiangkuang";
                m_sprFrame.transform.localScale = new Vector3(120f, 135f, 0f);
                
            }
            else if (rank == 3)
            {
                m_sprFrame.spriteName = "disanming_touxiangkuang";
                m_sprFrame.transform.localScale = new Vector3(120f, 135f, 0f);
            }
        }
    }

    /// <summary>
    /// Opens the profile of the player whose entry was passed to Init.
    /// </summary>
    void OnHeadClick()
    {
        PlayerInfo.ShowOther(data["Uid"].ToString(), true);
    }

}
