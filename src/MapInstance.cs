using UnityEngine;

public class MapInstance : MonoBehaviour
{
	public GameObject m_pobjButtonPrefab;

	public Transform m_pobjContent;

	private MapUI m_pobjMap;

	private SeasonMapUI m_seasonMap;

	private ButtonStage[] m_szButtons;

	private bool isSeasonMap;

	public void Init(MapUI pMap)
	{
		m_pobjMap = pMap;
		isSeasonMap = false;
		InitButtonStage();
	}

	public void Init(SeasonMapUI seasonUI)
	{
		m_seasonMap = seasonUI;
		isSeasonMap = true;
		InitButtonStage();
	}

	/// <summary>
	/// Rebuilds the stage buttons: destroys any existing button at each slot, then creates buttons
	/// only for active stages, leaving null slots for the rest.
	/// </summary>
	private void InitButtonStage()
	{
		if (!isSeasonMap)
		{
			MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData(m_pobjMap.SelectMapID);
			if (m_szButtons == null)
			{
				// The array is sized once on first use, so a later map with more stages than the
				// first would index past its end.
				m_szButtons = new ButtonStage[mapData.StageCount];
			}
			for (int i = 0; i < mapData.StageCount; i++)
			{
				if (m_szButtons[i] != null)
				{
					Object.Destroy(m_szButtons[i].gameObject);
					m_szButtons[i] = null;
				}
				MapDataBase.StageData data = mapData.Get(i);
				bool flag = ((!m_pobjMap.CurrentIsNightmare) ? UserData.Instance.Stages.IsStageActive(data.ID) : UserData.Instance.HardStages.IsStageActive(data.ID));
				// On nightmare maps, maze stages and stages whose Prev is "0" always show,
				// whatever their active state.
				if (m_pobjMap.CurrentIsNightmare)
				{
					if (data.isMaze)
					{
						flag = true;
					}
					if (data.Prev == "0")
					{
						flag = true;
					}
				}
				if (!flag)
				{
					continue;
				}
				UserStage stage = UserData.UserMapStageManager.GetStage(data.ID);
				int star = ((stage == null) ? 0 : stage.Star);
				GameObject gameObject = Object.Instantiate(m_pobjButtonPrefab);
				gameObject.transform.parent = m_pobjContent;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.name = data.ID;
				m_szButtons[i] = gameObject.GetComponent<ButtonStage>();
				m_szButtons[i].Init(m_pobjMap);
				m_szButtons[i].SetUnlock(data, star);
			}
		}
		else
		{
			MapDataBase.MapData seasonMapData = Singleton<SeasonData>.Instance.SeasonMapData;
			if (m_szButtons == null)
			{
				m_szButtons = new ButtonStage[seasonMapData.StageCount];
			}
			for (int j = 0; j < seasonMapData.StageCount; j++)
			{
				if (m_szButtons[j] != null)
				{
					Object.Destroy(m_szButtons[j].gameObject);
					m_szButtons[j] = null;
				}
				MapDataBase.StageData data2 = seasonMapData.Get(j);
				if (!Singleton<SeasonData>.Instance.IsStageActive(data2.ID))
				{
					continue;
				}
				UserStage userStage = Singleton<SeasonData>.Instance.GetUserStage(data2.ID);
				int star2 = ((userStage == null) ? 0 : userStage.Star);
				GameObject gameObject2 = Object.Instantiate(m_pobjButtonPrefab);
				gameObject2.transform.parent = m_pobjContent;
				gameObject2.transform.localScale = Vector3.one;
				gameObject2.transform.localPosition = Vector3.zero;
				gameObject2.name = data2.ID;
				m_szButtons[j] = gameObject2.GetComponent<ButtonStage>();
				m_szButtons[j].Init(m_seasonMap);
				m_szButtons[j].SetUnlock(data2, star2);
			}
		}
	}

	/// <summary>
	/// Skips the null slots left for inactive stages; returns null if none match. Must be called
	/// after Init, or the array is null.
	/// </summary>
	public ButtonStage getButtonStage(string stageId)
	{
		ButtonStage[] szButtons = m_szButtons;
		foreach (ButtonStage buttonStage in szButtons)
		{
			if (!(buttonStage == null) && buttonStage.m_strStageID == stageId)
			{
				return buttonStage;
			}
		}
		return null;
	}
}
