/*
 * Shows one battle log row. Init copies fields from the entry and sets a win or loss flag, and
 * clicking replays the battle from the stored Url in a new battleground window.
 */
using System;
using LitJson;
using UnityEngine;

public class ArenakingFightRecordItem : MonoBehaviour
{
	public UISprite m_objBackground;

	public UILabel m_labelName;

	public UILabel m_labelPoints;

	public UILabel m_labelRank;

	public UILabel m_labelTime;

	public UITexture m_objHeaderTex;

	public BoxCollider m_objBigCollider;

	public BoxCollider m_objSmallCollider;

	public GameObject m_objWinFlag;

	public GameObject m_objFailFlag;

	private JsonData m_JsData;

	private string m_strUrl = "";

	private string m_strID = "";

	private string m_strOUid = "";

	public string GetNickName()
	{
		return m_JsData["NickName"].ToString();
	}

	public void Init(JsonData data)
	{
		m_JsData = data;
		m_strID = data["BattleId"].ToString();
		m_labelName.text = data["NickName"].ToString();
		// Fields go by key, not label name: Score fills the rank label and Challenger fills the
		// points label.
		m_labelRank.text = data["Score"].ToString();
		m_labelPoints.text = data["Challenger"].ToString();
		m_labelTime.text = data["Time"].ToString();
		// The avatar texture loads asynchronously and may appear after Init returns.
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate(UnityEngine.Object texture)
		{
			m_objHeaderTex.mainTexture = (texture as Texture);
		});
		string winState = data["IsWin"].ToString();
		// IsWin "1" shows the win flag, "2" the fail flag, and any other value hides both.
		if (winState == "1")
		{
			m_objWinFlag.SetActive(value: true);
			m_objFailFlag.SetActive(value: false);
		}
		else if (winState == "2")
		{
			m_objWinFlag.SetActive(value: false);
			m_objFailFlag.SetActive(value: true);
		}
		else
		{
			m_objWinFlag.SetActive(value: false);
			m_objFailFlag.SetActive(value: false);
		}
		m_strUrl = data["Url"].ToString();
	}

	public void OnClickRecord()
	{
		// An empty BattleId, including before Init, makes the click do nothing. The replay result
		// callback is empty.
		if (!string.IsNullOrEmpty(m_strID))
		{
			UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer)
			{
				layer.GetComponent<BattleGroundBase>().StartStageRecord(m_strUrl, delegate(bool bWin, JsonData result)
				{
				});
			});
		}
	}
}
