/*
 * Fills one daily ranking row from its JSON entry and keeps its colliders sized to the row
 * background every frame.
 */
using UnityEngine;

public class TodayRankTarget : MonoBehaviour {
    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UILabel m_labelFloors;
    public UILabel m_labelTime;
    public UILabel m_labelRank;
    public UITexture m_texHead;
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;
    public UISprite m_objBackground;
    public UISprite m_objLevelBG;

    public string UID { get; protected set; }

    public void Init(LitJson.JsonData data) {
        // UID is only set when the entry has Uid, so OnClickAvatar may pass null.
        if (data.Contains("Uid") == true) {
            UID = data["Uid"].ToString();
        }
        m_labelName.text = data["NickName"].ToString();
        m_labelLevel.text = data["Level"].ToString();
        m_labelFloors.text = data["Layer"].ToString();
        m_labelTime.text = data["FinishedTime"].ToString();
        m_labelRank.text = data["Rank"].ToString();
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), (Object texture) => {
            m_texHead.mainTexture = texture as Texture;
        });

        // Ranks 1 to 3 get their own sprite and any other rank gets icon_rank_4.
        if (data["Rank"].ToString() == "1") {
            m_objLevelBG.spriteName = "icon_rank_1";
        } else if (data["Rank"].ToString() == "2") {
            m_objLevelBG.spriteName = "icon_rank_2";
        } else if (data["Rank"].ToString() == "3") {
            m_objLevelBG.spriteName = "icon_rank_3";
        } else {
            m_objLevelBG.spriteName = "icon_rank_4";
        }
    }

    void Update() {
        // The big collider spans the background's scale plus 20 in height and is centred at half
        // its width and y 10: a 400 by 80 background gives size 400 by 100 and centre 200, 10.
        m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20,
            m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z);
        // The small collider is centred at half its width, so on x it covers from 0 to its full
        // width.
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }

    void OnClickAvatar() {
        PlayerInfo.ShowOther(UID, true);
    }
}
