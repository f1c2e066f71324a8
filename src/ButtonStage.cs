/*
 * Shows one stage entry on either a regular map or a season map, and the Init overload used picks
 * the mode. Init must therefore run before SetUnlock. SetUnlock places the button, then fills
 * either the old-style view with name, type icon and star objects or the new-style view with a
 * star sprite. OnClick hands the stage ID back to whichever map Init stored.
 */
using UnityEngine;

public class ButtonStage : MonoBehaviour
{
	public StringIDLabel m_pobjName;

	public GridAutoCenter m_pobjGrid;

	public GameObject m_pobjStarPrefab;

	public UISprite m_pobjIconType;

	public UISprite m_pobjIconCounter;

	private MapUI m_pobjMap;

	private SeasonMapUI m_seasonMap;

	public UILabel stageName;

	public UISprite stageStar;

	public GameObject[] stageGos;

	public string m_strStageID;

	private bool isSeason;

	private bool m_bInited;

	public UILabel mapId;

	public void Init(MapUI pMap)
	{
		// Repeat calls with a MapUI are ignored, while the season overload always overwrites.
		if (!m_bInited)
		{
			m_bInited = true;
			m_pobjMap = pMap;
		}
	}

	public void Init(SeasonMapUI pSeasonMap)
	{
		isSeason = true;
		m_bInited = true;
		m_seasonMap = pSeasonMap;
	}

	public void SetUnlock(MapDataBase.StageData data, int starCount)
	{
		m_strStageID = data.ID;
		base.gameObject.SetActive(value: true);
		Vector3 localPosition = base.transform.localPosition;
		// Data coordinates are offset from a fixed origin with y inverted: X 500 and Y 100 give a
		// local position of (20, 220).
		localPosition.x = data.X - 480;
		localPosition.y = 320 - data.Y;
		base.transform.localPosition = localPosition;
		if (!isSeason)
		{
			stageGos[0].SetActive(value: true);
			stageGos[1].SetActive(value: false);
			UserStage stage = UserData.Instance.Stages.GetStage(data.ID);
			if (stage == null || !stage.hasCounter)
			{
				m_pobjIconCounter.gameObject.SetActive(value: false);
			}
			string iconSpriteName = "";
			switch (data.Type)
			{
			// Types without a sprite, such as 1, hide the icon instead.
			default:
				iconSpriteName = "";
				break;
			case 0:
				iconSpriteName = "icon_crown_disable";
				break;
			case 2:
				iconSpriteName = "icon_crown";
				break;
			case 3:
				iconSpriteName = "icon_treasure";
				break;
			case 4:
				iconSpriteName = "icon_coop";
				break;
			}
			if (string.IsNullOrEmpty(iconSpriteName))
			{
				m_pobjIconType.gameObject.SetActive(value: false);
			}
			else
			{
				m_pobjIconType.spriteName = iconSpriteName;
			}
			m_pobjName.text = data.Name;
			// Shows the map ID and a one-based rank, so MapID "5" with Rank 0 reads "5-1".
			mapId.text = data.MapID + "-" + (data.Rank + 1);
			if (data.MapID == "26")
			{
				mapId.gameObject.SetActive(value: false);
			}
			for (int i = 0; i < starCount; i++)
			{
				GameObject star = Object.Instantiate(m_pobjStarPrefab);
				star.transform.parent = m_pobjGrid.transform;
				star.transform.localPosition = Vector3.zero;
				star.transform.localScale = new Vector3(34f, 34f, 1f);
				star.name = "Star";
			}
			m_pobjGrid.RefreshPosition();
		}
		else
		{
			stageGos[0].SetActive(value: false);
			stageGos[1].SetActive(value: true);
			stageName.text = data.Name;
			// The star count picks a whole sprite, so 3 stars gives "xing3".
			string spriteName = "xing" + starCount;
			stageStar.spriteName = spriteName;
		}
	}

	public Transform GetBgTransform()
	{
		if (isSeason)
		{
			return base.transform.Find("new").transform.Find("bg").transform;
		}
		return base.transform.Find("old").transform.Find("bg").transform;
	}

	private void OnClick()
	{
		if (!isSeason)
		{
			m_pobjMap.LoadStage(m_strStageID);
		}
		else
		{
			m_seasonMap.LoadStage(m_strStageID);
		}
	}
}
