/*
 * Shows a popup for one map's battle, filled from a JSON object that holds the map "Id" and an
 * "AttackLegion" and a "DefendLegion". Init fills the left side from the attacker and the right
 * side from the defender. It then picks which buttons to show by comparing the player's legion
 * with both sides. Join and Watch each open the battle room window for the stored map id and then
 * destroy this popup. Init must run before any click handler, because the handlers read the map id
 * from the data that Init stores.
 */
using UnityEngine;
using LitJson;

public class JoinOrWatchInterface : MonoBehaviour {

    public UILabel m_labelMapName;

    public UITexture m_uiSpriteLeftEmblem;
    public UITexture m_uiSpriteRightEmblem;

    public UISprite m_uiSpriteLeftFrame;
    public UISprite m_uiSpriteRightFrame;

    public UILabel m_labelLeftLegionName;
    public UILabel m_labelRightLegionName;

    public UIButton m_ButtonJoin;

	public UIButton m_ButtonWatch0;
	public UIButton m_ButtonWatch1;

    JsonData m_JsData;
    public void Init(JsonData data,JsonData my)
    {
        m_JsData = data;
        m_labelMapName.text = Singleton<MapDataBase>.Instance.GetMapData(data["Id"].ToString()).Name;

        // A LegionId of "0" skips the side, so its emblem, frame and name keep whatever the prefab
        // holds.
        if (data["AttackLegion"]["LegionId"].ToString() != "0")
        {
            m_uiSpriteLeftEmblem.mainTexture = Resources.Load("Imgs/legion/badge"+data["AttackLegion"]["Emblem"].ToString(),typeof(Texture)) as Texture;
            // The frame sprite name is the prefix plus the level, so EmblemLevel 3 gives
            // "legion_frame03".
            m_uiSpriteLeftFrame.spriteName = "legion_frame0"+data["AttackLegion"]["EmblemLevel"].ToString();
            m_labelLeftLegionName.text = data["AttackLegion"]["Name"].ToString();
        }

        if (data["DefendLegion"]["LegionId"].ToString() != "0")
        {
            m_uiSpriteRightEmblem.mainTexture = Resources.Load("Imgs/legion/badge"+data["DefendLegion"]["Emblem"].ToString(),typeof(Texture)) as Texture;
            m_uiSpriteRightFrame.spriteName = "legion_frame0"+data["DefendLegion"]["EmblemLevel"].ToString();
            m_labelRightLegionName.text = data["DefendLegion"]["Name"].ToString();
        }
		
		// A player in neither legion sees only Watch0; a member of either side sees Join and
		// Watch1. A player with LegionId "0" equals a side whose LegionId is "0", so that player
		// takes the else branch.
		if (my["LegionId"].ToString()!=data["AttackLegion"]["LegionId"].ToString() && 
			my["LegionId"].ToString()!=data["DefendLegion"]["LegionId"].ToString())
		{
			m_ButtonWatch0.gameObject.SetActive(true);
			m_ButtonJoin.gameObject.SetActive(false);
			m_ButtonWatch1.gameObject.SetActive(false);
		}
		else
		{
			m_ButtonWatch0.gameObject.SetActive(false);
			m_ButtonJoin.gameObject.SetActive(true);
			m_ButtonWatch1.gameObject.SetActive(true);
		}
    }

    void OnClickCancel()
    {
        Destroy(this.gameObject);
    }

    void OnClickJoin()
    { 
        UISystem.Instance.CreateWindow("GUI/Arena/LegionsBattle/BattleRoomInterface", delegate(UIWindow layer) {
            // The same window is opened for joining and watching; only the second argument
            // differs, "1" here and "2" in OnClickWatch.
            layer.GetComponent<BattleRoomInterface>().Init(m_JsData["Id"].ToString(),"1");
        });
        Destroy(this.gameObject);
    }

    void OnClickWatch()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/LegionsBattle/BattleRoomInterface", delegate(UIWindow layer) {
            layer.GetComponent<BattleRoomInterface>().Init(m_JsData["Id"].ToString(),"2");
        });
        Destroy(this.gameObject);
    }
}
