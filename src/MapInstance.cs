/*
 * Builds the stage buttons for either the map currently selected in MapUI or the season map,
 * depending on which Init overload ran. Each rebuild destroys the previous buttons slot by slot.
 * It then instantiates a prefab for every stage the player can see, under m_pobjContent, named
 * with the stage ID. getButtonStage looks a button up by stage ID.
 */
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

	private void InitButtonStage()
	{
		if (!isSeasonMap)
		{
			MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData(m_pobjMap.SelectMapID);
			if (m_szButtons == null)
			{
				// The array is sized only on the first build and reused afterward. Slot i always
				// matches stage index i, and a hidden stage leaves its slot null.
				m_szButtons = new ButtonStage[mapData.StageCount];
			}
			for (int i = 0; i < mapData.StageCount; i++)
			{
				if (m_szButtons[i] != null)
				{
					Object.Destroy(m_szButtons[i].gameObject);
					m_szButtons[i] = null;
				}
				MapDataBase.StageData stageData = mapData.Get(i);
				// Normal maps read unlock state from Stages and nightmare maps from HardStages. In
				// nightmare, maze stages and stages whose Prev is "0" are shown regardless.
				bool showButton = ((!m_pobjMap.CurrentIsNightmare) ? UserData.Instance.Stages.IsStageActive(stageData.ID) : UserData.Instance.HardStages.IsStageActive(stageData.ID));
				if (m_pobjMap.CurrentIsNightmare)
				{
					if (stageData.isMaze)
					{
						showButton = true;
					}
					if (stageData.Prev == "0")
					{
						showButton = true;
					}
				}
				if (!showButton)
				{
					continue;
				}
				UserStage stage = UserData.UserMapStageManager.GetStage(stageData.ID);
				// A stage with no user record shows zero stars.
				int star = ((stage == null) ? 0 : stage.Star);
				GameObject buttonObject = Object.Instantiate(m_pobjButtonPrefab);
				buttonObject.transform.parent = m_pobjContent;
				buttonObject.transform.localScale = Vector3.one;
				buttonObject.transform.localPosition = Vector3.zero;
				buttonObject.name = stageData.ID;
				m_szButtons[i] = buttonObject.GetComponent<ButtonStage>();
				// Init must come before SetUnlock, since SetUnlock branches on the mode that Init
				// sets.
				m_szButtons[i].Init(m_pobjMap);
				m_szButtons[i].SetUnlock(stageData, star);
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
				MapDataBase.StageData stageData = seasonMapData.Get(j);
				if (!Singleton<SeasonData>.Instance.IsStageActive(stageData.ID))
				{
					continue;
				}
				UserStage userStage = Singleton<SeasonData>.Instance.GetUserStage(stageData.ID);
				int star = ((userStage == null) ? 0 : userStage.Star);
				GameObject buttonObject = Object.Instantiate(m_pobjButtonPrefab);
				buttonObject.transform.parent = m_pobjContent;
				buttonObject.transform.localScale = Vector3.one;
				buttonObject.transform.localPosition = Vector3.zero;
				buttonObject.name = stageData.ID;
				m_szButtons[j] = buttonObject.GetComponent<ButtonStage>();
				m_szButtons[j].Init(m_seasonMap);
				m_szButtons[j].SetUnlock(stageData, star);
			}
		}
	}

	public ButtonStage getButtonStage(string stageId)
	{
		ButtonStage[] szButtons = m_szButtons;
		foreach (ButtonStage buttonStage in szButtons)
		{
			// Null slots from hidden stages are skipped. The first match wins, and null is
			// returned when nothing matches.
			if (!(buttonStage == null) && buttonStage.m_strStageID == stageId)
			{
				return buttonStage;
			}
		}
		return null;
	}
}
