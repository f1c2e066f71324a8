/*
 * Displays one row of the ranking list and answers queries about the entry it holds. Init stores
 * the JSON entry and the type, then fills either player fields (name, level, avatar) or legion
 * fields (name, head name, emblem). The getters and OnClickAvatar read the stored entry later, so
 * after recycling they reflect whatever Init last received. Update keeps the colliders sized to
 * the background every frame.
 */
using UnityEngine;
using LitJson;

public class JourneyRankItem : MonoBehaviour
{
    public UISprite m_objBackground = null;
    public UILabel m_labelName = null;
    public UILabel m_labelLevel = null;
    public UILabel m_labelPoints = null;
    public UILabel m_labelRank = null;
    public UITexture m_objHeaderTex = null;
    public BoxCollider m_objBigCollider = null;
    public BoxCollider m_objSmallCollider = null;
    public UITexture m_objLevel = null;
    public UISprite m_objLevelBG = null;

    JsonData m_JsData = null;
    GameObject m_objInterface = null;
    private int m_Type;

    public string GetNickName()
    {
        return m_JsData["nickName"].ToString();
    }
    public void Init(JsonData data,GameObject Interface,int type)
    {
        m_JsData = data;
        m_objInterface = Interface;
        m_Type = type;
        //设置主角卡牌头像
        if(m_Type == 0)
        {
            m_labelName.text = data["nickName"].ToString();
            m_labelLevel.text = data["level"].ToString();
            m_labelPoints.text = data["point"].ToString();
            m_labelRank.text = data["rank"].ToString();
            // The avatar path combines the avatar id and sex; the texture is set when the
            // asynchronous load completes.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["avatar"].ToString(), data["sex"].ToString()), delegate(Object texture)
                {
                    m_objHeaderTex.mainTexture = texture as Texture;
                });
        }
        else
        {
            m_objLevel.gameObject.SetActive(false);
            m_labelName.text = data["legionName"].ToString();
            // Prefixes the localized legionHead string, giving text of the form "label: headName".
            m_labelLevel.text = LanguageSystem.Instance.IDTable.GetUIString("legionHead")+": " + data["headName"].ToString();
            m_labelPoints.text = data["point"].ToString();
            m_labelRank.text = data["rank"].ToString();
            ResourceSystem.LoadAsync(Common.GetLegionHeadPath(data["emblem"].ToString()), delegate(Object texture){
                m_objHeaderTex.mainTexture = texture as Texture;
            });
        }
      
        // Ranks compare as text: 1, 2 and 3 get their own badge and every other rank shares
        // icon_rank_4.
        if (data["rank"].ToString() == "1")
        {
            m_objLevelBG.spriteName = "icon_rank_1";
        }
        else if(data["rank"].ToString() == "2")
        {
            m_objLevelBG.spriteName = "icon_rank_2";
        }
        else if(data["rank"].ToString() == "3")
        {
            m_objLevelBG.spriteName = "icon_rank_3";
        }
        else{
            m_objLevelBG.spriteName = "icon_rank_4";
        }
    }
    void Update()
    {
        // The hit area follows the background's scale with 20 extra units of height, and is
        // centered at half the width so it spans from the local origin to the right edge.
        m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z);

        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }
    /// <summary>
    /// Cancel and Active switch the background sprite to mark the row as unselected or selected.
    /// </summary>
    public void Cancel()
    {
        m_objBackground.spriteName = "background4";
    }

    public void Active()
    {
        m_objBackground.spriteName = "background3";
    }
    public string GetUid()
    {
        return m_JsData["uid"].ToString();
    }
    public string GetRank()
    {
        return m_JsData["rank"].ToString();
    }
    public void  OnClickRecord()
    {
    }
    void OnClickAvatar()
    {
        // Only player rows open a profile; legion rows ignore the tap.
        if(m_Type == 0)
        {
            PlayerInfo.ShowOther(GetUid(), true);
        }

    }
}
