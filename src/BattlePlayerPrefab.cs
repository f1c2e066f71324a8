/*
 * Fills one player entry from a JSON record: the name label, an ID read from "Uid" or else
 * "UserId", and a portrait chosen from the avatar card's race. The portrait is offset to the right
 * of the position the picture had on the first Init.
 */
using UnityEngine;
using LitJson;

public class BattlePlayerPrefab : MonoBehaviour {

	public UILabel m_labelPlayerName;
	public UISprite m_uiSpritePic;
	private Vector3 m_V3;
	private JsonData m_JsData;
	/// <summary>
	/// Guards the capture of m_V3, so it is taken only on the first Init and later calls do not
	/// stack offsets.
	/// </summary>
	private bool m_bFirst = true;
	private string m_strUid;

	public string UID
	{
		get { return m_strUid; }
	}

	public void Init(JsonData data)
	{
		if (m_bFirst)
		{
			m_bFirst = false;
			m_V3 = m_uiSpritePic.transform.localPosition;

		}
		m_JsData = data;
		m_labelPlayerName.text = data["NickName"].ToString();

		// If neither key is present, m_strUid keeps its previous value, which is null before any
		// Init has set it.
		if (data.Contains("Uid"))
		{
			m_strUid = data["Uid"].ToString ();
		} else if (data.Contains ("UserId")) {
			m_strUid = data["UserId"].ToString ();
		}

		// Avatar "0", an unknown card, and races "1" and "5" all end at base +8 (races 0 and 5
		// with person0). Race "2" gives +10, race "3" +4, and race "4" the base itself. Any other
		// race keeps the previous position.
		if (data["Avatar"].ToString() == "0")
		{
			m_uiSpritePic.spriteName = "person0";
			m_uiSpritePic.transform.localPosition = new Vector3 (m_V3.x + 8.0f, m_V3.y, m_V3.z);
		}
		else
		{
			CardData card = Singleton<CardDataBase>.Instance.GetCardForID (data["Avatar"].ToString());
			if (null == card)
			{
				m_uiSpritePic.spriteName = "person0";
				m_uiSpritePic.transform.localPosition = new Vector3 (m_V3.x + 8.0f, m_V3.y, m_V3.z);
			} else {

				m_uiSpritePic.spriteName = "person" + card.Race;

				if (card.Race == "1")
				{
					m_uiSpritePic.transform.localPosition = new Vector3 (m_V3.x + 8.0f, m_V3.y, m_V3.z);
				} else if (card.Race == "2") {
					m_uiSpritePic.transform.localPosition = new Vector3 (m_V3.x + 10.0f, m_V3.y, m_V3.z);           
				} else if (card.Race == "3") {
					m_uiSpritePic.transform.localPosition = new Vector3 (m_V3.x + 4.0f, m_V3.y, m_V3.z);           
				} else if (card.Race == "4") {
					m_uiSpritePic.transform.localPosition = m_V3;           
				} else if (card.Race == "5") {
					m_uiSpritePic.spriteName = "person0";
					m_uiSpritePic.transform.localPosition = new Vector3 (m_V3.x + 8.0f, m_V3.y, m_V3.z);
				}
			}
		}
		m_uiSpritePic.MakePixelPerfect();
	}
}
