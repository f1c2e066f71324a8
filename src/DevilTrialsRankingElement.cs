/*
 * Fills one ranking row from a DevilTrialsRankUser. The avatar loads asynchronously, while the
 * text fields are set at once.
 */
using UnityEngine;
using LitJson;

public class DevilTrialsRankingElement : MonoBehaviour {
	public UITexture m_texHeaderPic;
	public UILabel m_labelLevel;
	public UILabel m_labelDamageHp;
	public UILabel m_labelName;
	public UILabel m_labelRankNum;
	public StringIDLabel m_labelLayerId;
	
	public void SetRank(DevilTrialsRankUser rankUser) {
		// The head image path is built from the user's Avatar and Sex.
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(rankUser.Avatar,rankUser.Sex),(Object asset)=>{m_texHeaderPic.mainTexture=asset as Texture;});
		m_labelLevel.text = rankUser.Level.ToString();
		m_labelDamageHp.text = rankUser.HP.ToString();
		m_labelName.text = rankUser.Name;
		m_labelRankNum.text = rankUser.Rank.ToString();
		m_labelLayerId.Format(new string[]{rankUser.Layer.ToString()});
	}
}
