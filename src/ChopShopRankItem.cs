/*
 * One ranking row. Init stores the JSON entry, fills the labels, loads the avatar asynchronously
 * and picks a rank badge. Cancel and Active switch the background sprite for selection. The
 * getters read the stored entry, so they need Init to have run first. Update resizes the colliders
 * every frame to follow the background's scale.
 */
using System;
using UnityEngine;

public class ChopShopRankItem : MonoBehaviour
{
    public UISprite m_objBackground;
    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UILabel m_labelRank;
    public UILabel m_labelChievement;

    public UITexture m_objHeaderTex;

    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;

    public UISprite m_objLevelBG;

    private LitJson.JsonData m_JsData = null;

    private GameObject m_objInterface = null;

    public string GetNickName()
    {
        return m_JsData["nickName"].ToString();
    }

    public void Init(LitJson.JsonData data, GameObject Interface)
    {
        m_JsData = data;
        m_objInterface = Interface;
		m_labelName.text = data["nickName"].ToString();
		m_labelLevel.text = data["level"].ToString();
		m_labelRank.text = data["rank"].ToString();
		m_labelChievement.text = data["point"].ToString();

        // The avatar arrives asynchronously and may land after the row has been re-initialised
        // with another entry.
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["avatar"].ToString(), data["sex"].ToString()), delegate (UnityEngine.Object texture)
        {
            m_objHeaderTex.mainTexture = texture as Texture;
        });

        // Rank is compared as text: "1" to "3" get their own badges, and anything else gets
        // icon_rank_4.
        if (data["rank"].ToString() == "1")
        {
            m_objLevelBG.spriteName = "icon_rank_1";
        }
        else if (data["rank"].ToString() == "2")
        {
            m_objLevelBG.spriteName = "icon_rank_2";
        }
        else if (data["rank"].ToString() == "3")
        {
            m_objLevelBG.spriteName = "icon_rank_3";
        }
        else
        {
            m_objLevelBG.spriteName = "icon_rank_4";
        }
    }


	void Update()
	{
		// The big collider is 20 taller than the background and centred at half its width, at y
		// 10.
		m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z);
		m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z);

		// Keeps the small collider's left edge at x 0 whatever its width.
		m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
	}

    public void Cancel()
    {
        m_objBackground.spriteName = "background4";
    }

    public void Active()
    {
        m_objBackground.spriteName = "background3";
    }

    public void OnClickRecord()
    {
    }

    public string GetUid()
    {
        return m_JsData["uid"].ToString();
    }

    public string GetRank()
    {
        return m_JsData["rank"].ToString();
    }

    private void OnClickAvatar()
    {
        // Opens the player info for this row's uid.
        PlayerInfo.ShowOther(GetUid(), true);
    }
}
