/*
 * Fills one history ranking row from a JSON entry, loads the avatar asynchronously and resizes the
 * click colliders every frame. Tapping the avatar calls PlayerInfo.ShowOther with UID.
 */
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;

public class HistoryRankTarget : MonoBehaviour {
	public UILabel m_labelName;
	public UILabel m_labelLevel;
	public UILabel m_labelFloors;
	public UILabel m_labelRank;
	public UITexture m_texHead;
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	public UISprite m_objBackground;
	public UISprite m_objLevelBG;

	public string UID {get; protected set;}
	public void Init(JsonData data){
		// UID changes only when Uid is present, so a reused row otherwise keeps its earlier value.
		if(data.Contains ("Uid")) {
			UID = data ["Uid"].ToString();
		}
		m_labelName.text = data ["NickName"].ToString ();
		m_labelLevel.text = data ["Level"].ToString ();
		m_labelFloors.text = data ["Layer"].ToString ();
		m_labelRank.text = data ["Rank"].ToString ();
		ResourceSystem.LoadAsync (Common.GetCardHeadPath (data["Avatar"].ToString(),data["Sex"].ToString()), delegate(UnityEngine.Object texture) {
			m_texHead.mainTexture = texture as Texture;
		});
		// Ranks 1 to 3 get their own background sprite, and any other rank text gets the fourth.
		if (data["Rank"].ToString() == "1") {
			m_objLevelBG.spriteName = "icon_rank_1";
		}else if(data["Rank"].ToString() == "2") {
			m_objLevelBG.spriteName = "icon_rank_2";
		}else if(data["Rank"].ToString() == "3") {
			m_objLevelBG.spriteName = "icon_rank_3";
		}else {
			m_objLevelBG.spriteName = "icon_rank_4";
		}
	}
	
	private void Update () {
		// The big collider follows the background scale plus 20 in height, centered at half its
		// width across and 10 up. For example, a 600 by 100 background gives a size of 600 by 120
		// at center 300, 10.
		m_objBigCollider.size = new Vector3 (m_objBackground.transform.localScale.x,m_objBackground.transform.localScale.y+20,m_objBigCollider.size.z);
		m_objBigCollider.center = new Vector3 (m_objBackground.transform.localScale.x/2,10,m_objBigCollider.center.z);
		m_objSmallCollider.center = new Vector3 (m_objSmallCollider.size.x/2,m_objSmallCollider.center.y,m_objSmallCollider.center.z);
	}

	private void OnClickAvatar(){
		PlayerInfo.ShowOther (UID,true);
	}
}
