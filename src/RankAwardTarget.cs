/*
 * Fills one reward row with the rank, the amount, the card name and head image for the ChipId. It
 * keeps its colliders sized to the background the same way the history rows do.
 */
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;

public class RankAwardTarget : MonoBehaviour {
	public UILabel m_labelRank;
	public UILabel m_labelRes;
	public UITexture m_texHead;
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	public UISprite m_objBackground;
	
	public void Init(JsonData data){
		m_labelRank.text = data ["Rank"].ToString ();
		string _s = "";
		CardData card = Singleton<CardDataBase>.Instance.GetCardForID (data ["ChipId"].ToString ());
		if (card != null) {
			_s = card.CardName;
		}
		// An unknown ChipId leaves the name empty, giving e.g. "5 X " with nothing after it.
		m_labelRes.text = data ["Amount"].ToString () + " X "+_s;
		ResourceSystem.LoadAsync (Common.GetCardHeadPath (data ["ChipId"].ToString()),delegate(UnityEngine.Object texture) {
			m_texHead.mainTexture = texture as Texture;
		});

		// For English, the rank label moves to x 400, y 21 and keeps its depth.
		if (GameClient.Instance.m_strLanguage == "en") {
			m_labelRank.transform.localPosition = new Vector3(400,21,m_labelRank.transform.localPosition.z);
		}
	}
	
	private void Update () {
		m_objBigCollider.size = new Vector3 (m_objBackground.transform.localScale.x,m_objBackground.transform.localScale.y+20,m_objBigCollider.size.z);
		m_objBigCollider.center = new Vector3 (m_objBackground.transform.localScale.x/2,10,m_objBigCollider.center.z);
		m_objSmallCollider.center = new Vector3 (m_objSmallCollider.size.x/2,m_objSmallCollider.center.y,m_objSmallCollider.center.z);
	}
	
}
