/*
 * Shows one legion member row from a JSON record and reports clicks to a LegionMemberInterface.
 * Init fills the labels and starts an asynchronous head-picture load. A click highlights the row
 * by making its second background opaque, then passes the member's Uid and nickname on. Cancel
 * hides that background again.
 */
using UnityEngine;
using LitJson;

public class LegionMemberPanel : MonoBehaviour
{

	public GameObject m_objBackground1;
	public GameObject m_objBackground2;
	public GameObject m_objHeaderPic;
	public GameObject m_objName;
	public GameObject m_objContribute;
	public GameObject m_objDuty;
	public GameObject m_objJoinDate;
	public GameObject m_objLoginData;
	public GameObject m_objLevel;
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	public UILabel m_labelRank;
	
	private JsonData m_JsData;
	private GameObject m_objLegionApplyInterface;

	public string GetUid ()
	{
		// Returns null when no record was set or the record has no Uid.
		if (m_JsData != null && m_JsData.Contains ("Uid")) {
			return m_JsData ["Uid"].ToString ();
		}
		return null;
	}

	public void Init (JsonData data, GameObject obj)
	{
		m_JsData = data;
		m_objLegionApplyInterface = obj;
		
		UITexture objTexture = m_objHeaderPic.GetComponent<UITexture> ();
		string path = "";

		// The sex value is passed to the head-path lookup only when the record carries it.
		if (data.Contains ("Sex")) {
			path = Common.GetCardHeadPath (data ["Avatar"].ToString (), data ["Sex"].ToString ());
		} else {
			path = Common.GetCardHeadPath (data ["Avatar"].ToString ());
		}
		
		// The texture is set whenever the load completes, which may be after Init has returned.
		ResourceSystem.LoadAsync (path, delegate(Object asset) {
			objTexture.mainTexture = asset as Texture;
		});
		
		m_objName.GetComponent<UILabel> ().text = data ["NickName"].ToString ();
		m_objLevel.GetComponent<UILabel> ().text = data ["Level"].ToString ();
		m_objLoginData.GetComponent<UILabel> ().text = data ["LastLoginDate"].ToString ();
		m_objContribute.GetComponent<UILabel> ().text = data ["Contribute"].ToString ();
		// The duty is shown through a string ID; for example, duty 3 becomes Duty3.
		m_objDuty.GetComponent<StringIDLabel> ().stringID = "Duty" + data ["Duty"].ToString ();
		m_objJoinDate.GetComponent<UILabel> ().text = data ["JoinTime"].ToString ();
		
		m_labelRank.text = data ["Rank"].ToString ();
	}

	void OnClick ()
	{
		Active ();
		// Reads from the stored record rather than the labels, so Init must have run first.
		m_objLegionApplyInterface.GetComponent<LegionMemberInterface> ().SetSelect (m_JsData ["Uid"].ToString (), m_JsData ["NickName"].ToString ());
		
	}
	
	public void Cancel ()
	{
		Color tempcolor = m_objBackground2.GetComponent<UISprite> ().color;
		tempcolor.a = 0f;
		m_objBackground2.GetComponent<UISprite> ().color = tempcolor;
	}

	public void Active ()
	{
		Color tempcolor = m_objBackground2.GetComponent<UISprite> ().color;
		tempcolor.a = 255f;
		m_objBackground2.GetComponent<UISprite> ().color = tempcolor;
	}

	public string GetNickName ()
	{
		return m_objName.GetComponent<UILabel> ().text;
	}
}
