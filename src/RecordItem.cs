/*
 * Handles one recorded battle entry. Init shows the name, the level as LV. plus the number, and
 * keeps the record Url. A click opens the BattleGround window and starts its stage record with
 * that Url.
 */
using UnityEngine;
using LitJson;

public class RecordItem : MonoBehaviour {

	public UILabel m_pobjName;
	public UILabel m_pobjLevel;

	private string m_strUrl;

	public void Init( JsonData data ) {
		m_pobjName.text = data ["NickName"].ToString();
		m_pobjLevel.text = "LV."+data ["Level"].ToString();
		m_strUrl = data ["Url"].ToString();
	}

	private void OnClick() {
		UISystem.Instance.CreateWindow ("GUI/Battle/BattleGround", (UIWindow layer) => {
			layer.GetComponent<BattleGroundBase>().StartStageRecord(m_strUrl,null);
		});
	}
}
