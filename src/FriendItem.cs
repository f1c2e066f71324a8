/*
 * Shows one friend's row in the friend contribution list and lets the player collect that friend's
 * contribution points. Init fills the labels from the friend's JSON and keeps both the JSON and a
 * parent object. A click sends the friend id to the server. The reply queues a point bonus and any
 * level-reward bonuses, shows them, and then refreshes the FriendContribution component on that
 * parent object.
 */
using LitJson;
using System;
using UnityEngine;

public class FriendItem : MonoBehaviour
{

    GameObject m_objParent;
    JsonData m_Jsdata;
    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UILabel m_labelCurPoint;
    public UILabel m_labelContributePoitn;
    public UITexture m_tex;
    public GameObject m_objUIBackground;
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;
    /// <summary>
    /// Must run before any click, because OnClickPoint reads friendId from the stored JSON and
    /// OnAckGetPoint calls GetComponent on obj; obj is expected to carry a FriendContribution
    /// component.
    /// </summary>
    public void Init(JsonData data, GameObject obj)
    {
        m_Jsdata = data;
        m_objParent = obj;
        m_labelName.text = data["nickName"].ToString();
        m_labelContributePoitn.text = data["contributePoint"].ToString();
        m_labelCurPoint.text = data["totalPoint"].ToString();
        m_labelLevel.text = data["level"].ToString();
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["avatar"].ToString()), delegate (UnityEngine.Object asset)
        {
            m_tex.mainTexture = asset as Texture;
        });
    }

    private void Update()
    {
        // The colliders follow the background's local scale every frame. The big one is 20 units
        // taller and centered 10 up, so scale (300, 80) gives size (300, 100) and center (150,
        // 10). The small one becomes (300, 80) with center x 150.
        m_objBigCollider.size = new Vector3(m_objUIBackground.transform.localScale.x, m_objUIBackground.transform.localScale.y+20, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objUIBackground.transform.localScale.x/2,10, m_objBigCollider.center.z);
        m_objSmallCollider.size = new Vector3(m_objUIBackground.transform.localScale.x, m_objUIBackground.transform.localScale.y, m_objSmallCollider.size.z);
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x/2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }
    /// <summary>
    /// 获取贡献点按钮
    /// </summary>
    void OnClickPoint()
    {
        var data = new WWWForm();
        data.AddField("friendUid", m_Jsdata["friendId"].ToString());
        GameServer.Instance.Request("Journey.php?do=GetContributePoints", data, OnAckGetPoint);
        UISystem.Instance.StartLoading(null);
    }

    void OnAckGetPoint(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(null);
        if (res.NetError || !res.Success)
        {
            return;
        }

        BonusShow.AddBonus("JourneyPoint_" + res.Data["point"].ToString());

        if (res.Data.Contains("achievedPointsTarget"))
        {
            string m_strAchievePointsTarget = "";
            // Joins every target but the last with "_" and then appends the last, so [100, 300]
            // becomes "100_300". The split below turns that back into one JourneyPointLevel bonus
            // per target, and an empty list leaves the string empty so none are added.
            for (int i = 0; i < res.Data["achievedPointsTarget"].Count - 1; i++)
            {
                m_strAchievePointsTarget = m_strAchievePointsTarget + res.Data["achievedPointsTarget"][i].ToString() + "_";
            }
            if (res.Data["achievedPointsTarget"].Count != 0)
            {
                m_strAchievePointsTarget = m_strAchievePointsTarget + res.Data["achievedPointsTarget"][res.Data["achievedPointsTarget"].Count - 1].ToString();
            }

            if (!string.IsNullOrEmpty(m_strAchievePointsTarget))
            {
                string[] temp = m_strAchievePointsTarget.Split('_');
                for (int i = 0; i < temp.Length; i++)
                {
                    BonusShow.AddBonus("JourneyPointLevel_" + temp[i]);
                }
            }
        }
        // The parent list reloads only after the bonus display calls back, so the rewards are
        // shown before the list changes.
        BonusShow.Show(delegate (int callback) { m_objParent.GetComponent<FriendContribution>().Refresh();  });
    }
}
