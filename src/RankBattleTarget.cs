/*
 * Fills one ranking row from a JSON entry and reports clicks on it to the window that created it,
 * chosen by the source string passed to Init. The entry is kept so GetUid, GetRank and GetNickName
 * can read it later; each of them returns null before Init.
 */
using System;
using LitJson;
using UnityEngine;

public class RankBattleTarget : MonoBehaviour
{
	public UISprite m_objBackground;

	public UISprite m_sprLeftBG;

	public GameObject m_objHighlight;

	public UILabel m_labelName;

	public UILabel m_labelLevel;

	public UILabel m_labelRate;

	public UILabel m_labelCnt;

	public UILabel m_labelRank;

	public UITexture m_objHeaderTex;

	public StringIDLabel rate;

	private JsonData m_JsData;

	private GameObject m_objInterface;

	private string m_strSource;

	public string GetNickName()
	{
		if (m_JsData != null)
		{
			return m_JsData["NickName"].ToString();
		}
		return null;
	}

	public void Init(JsonData data, GameObject Interface, string source)
	{
		m_JsData = data;
		m_strSource = source;
		m_objInterface = Interface;
		m_labelName.text = data["NickName"].ToString();
		m_labelLevel.text = data["Level"].ToString();
		// Win and Lose must parse as integers. The rate is an integer percent, e.g. 7 wins and 3
		// losses give 7*100/10 = 70%; with no games played the label shows "--".
		int gamesPlayed = int.Parse(data["Win"].ToString()) + int.Parse(data["Lose"].ToString());
		if (int.Parse(data["Win"].ToString()) == 0 && int.Parse(data["Lose"].ToString()) == 0)
		{
			m_labelRate.text = "--";
		}
		else
		{
			m_labelRate.text = (int.Parse(data["Win"].ToString()) * 100 / gamesPlayed).ToString() + "%";
		}
		// When the entry has Scores, the rate label shows the score instead, and the caption
		// string id depends on whether source is "UserInfo1".
		if (data.Contains("Scores"))
		{
			m_labelRate.text = data["Scores"].ToString();
			if (source == "UserInfo1")
			{
				rate.stringID = "RankBattleStarExpeditionTargetRate2";
			}
			else
			{
				rate.stringID = "RankBattleStarExpeditionTargetRate1";
			}
		}
		m_labelCnt.text = gamesPlayed.ToString();
		m_labelRank.text = data["Rank"].ToString();
		switch (m_labelRank.text = data["Rank"].ToString())
		{
		// Ranks 1 to 3 get their own icon, e.g. "2" uses icon_rank_2; every other rank shares
		// icon_rank_4.
		case "1":
		case "2":
		case "3":
			m_sprLeftBG.spriteName = "icon_rank_" + m_labelRank.text;
			break;
		default:
			m_sprLeftBG.spriteName = "icon_rank_4";
			break;
		}
		// The head texture is assigned whenever the asynchronous load completes.
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate(UnityEngine.Object texture)
		{
			m_objHeaderTex.mainTexture = (texture as Texture);
		});
	}

	public void Cancel()
	{
		m_objHighlight.SetActive(false);
	}

	public void Active()
	{
		m_objHighlight.SetActive(true);
	}

	public string GetUid()
	{
		if (m_JsData != null)
		{
			return m_JsData["Uid"].ToString();
		}
		return null;
	}

	public string GetRank()
	{
		if (m_JsData != null)
		{
			return m_JsData["Rank"].ToString();
		}
		return null;
	}

	public void OnClickRecord()
	{
		Active();
		// Any other source only highlights the row.
		if (m_strSource == "RankInterface")
		{
			m_objInterface.GetComponent<RankInterface>().SelectRecord(this);
		}
		else if (m_strSource == "RankBattle")
		{
			m_objInterface.GetComponent<RankBattle>().SelectRecord(this);
		}
	}

	private void OnClickAvatar()
	{
		PlayerInfo.ShowOther(GetUid(), true);
	}
}
