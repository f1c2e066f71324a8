/*
 * Lists one player's stage record, showing nickname, level and as many stars as were earned.
 * Clicking it opens the battle window and replays the record from the stored URL.
 */
using LitJson;
using UnityEngine;

public class ButtonStageRecord : MonoBehaviour
{
	public UILabel m_pobjName;

	public UILabel m_pobjLevel;

	public GameObject[] m_pobjStars;

	private string m_strUrl;

	public void Init(JsonData data, int starCount)
	{
		m_pobjName.text = data["NickName"].ToString();
		m_pobjLevel.text = "LV." + data["Level"].ToString();
		m_strUrl = data["Url"].ToString();
		if (starCount > m_pobjStars.Length)
		{
			starCount = m_pobjStars.Length;
		}
		// Surplus stars are destroyed from the end: with three stars and starCount 1, indices 2
		// and 1 are removed.
		for (int starIndex = m_pobjStars.Length - 1; starIndex >= starCount; starIndex--)
		{
			Object.Destroy(m_pobjStars[starIndex]);
		}
	}

	private void OnClick()
	{
		UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer)
		{
			layer.GetComponent<BattleGroundBase>().StartStageRecord(m_strUrl, null);
		}, default(Color));
	}
}
