/*
 * Shows one row of a ranking list: the player's name, level, score, rank badge and avatar. Its
 * highlight can be switched on and off, and tapping the avatar opens that player's profile.
 */
using UnityEngine;

public class RankTarget : MonoBehaviour 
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

	public struct ItemInfo
	{
		public string  Uid;
		public string  NickName;
		public int      Level;
		public string        Sex;
		public string   Avatar;
		public int      Scores;
		/// <summary>
		/// Ranks 1 to 3 each have their own badge sprite. Every other rank uses the badge
		/// "icon_rank_4".
		/// </summary>
		public int      Rank;
	}


	/// <summary>
	/// Set by Init. The getters and the avatar click read from it, so they only hold data once Init
	/// has run.
	/// </summary>
	private ItemInfo m_Data;

	private GameObject m_objInterface;
	private string      m_strSource;

	public string GetNickName()
	{
		return m_Data.NickName;
	}

	public void Init(ItemInfo data)
	{
		m_Data = data;
		m_labelName.text = data.NickName;
		m_labelLevel.text = data.Level.ToString();
		m_labelRate.text = data.Scores.ToString();
		m_labelRank.text = data.Rank.ToString();
		string rankStr;
		rankStr = m_labelRank.text = data.Rank.ToString();
		if ( rankStr == "1" || rankStr == "2" ||  rankStr == "3")
		{
			m_sprLeftBG.spriteName = "icon_rank_"+m_labelRank.text;
		}
		else
		{
			m_sprLeftBG.spriteName = "icon_rank_4";
		}
		// The avatar loads asynchronously, so the texture can appear after the row is already
		// shown.
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(data.Avatar,data.Sex.ToString()), (texture) =>
		{
			m_objHeaderTex.mainTexture = texture as Texture;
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
	public string GetRank()
	{
		return m_Data.Rank.ToString();
	}

	public void OnClickRecord()
	{

	}

	private void OnClickAvatar()
	{
		// Opens the profile of the player whose Uid was passed to Init.
		PlayerInfo.ShowOther(m_Data.Uid, true);
	}
}
