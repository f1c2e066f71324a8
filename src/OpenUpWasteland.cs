/*
 * Fills this guide window with ten GuideItem rows each time it loads. islock decides from fixed
 * rules, mostly player level, whether each entry id is available. Available ids are added first
 * and the rest after, each group in ascending id order. The close button steps back through
 * UISystem, and the more button opens a web page chosen by language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//开荒引导界面
public class OpenUpWasteland : UIWindow
{
	protected override void OnLoad(UISystem.Navigation op)
	{
		Transform gridTransform = this.m_gridItem.transform;
		while (gridTransform.transform.childCount > 0)
		{
			Transform child = gridTransform.transform.GetChild(0);
			// Detaching is needed because Destroy only takes effect at the end of the frame;
			// without it childCount never drops and the loop never ends.
			child.parent = null;
			UnityEngine.Object.Destroy(child.gameObject);
		}
		int entryCount = 10;
		List<int> openIds = new List<int>();
		List<int> lockedIds = new List<int>();
		for (int i = 0; i < entryCount; i++)
		{
			if (this.islock(i) == 1)
			{
				openIds.Add(i);
			}
			else
			{
				lockedIds.Add(i);
			}
		}
		for (int j = 0; j < openIds.Count; j++)
		{
			GameObject guideItem = UnityEngine.Object.Instantiate<GameObject>(this.m_pobjGuideItem);
			guideItem.transform.parent = this.m_gridItem.transform;
			guideItem.transform.localScale = Vector3.one;
			guideItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			guideItem.name = j.ToString();
			guideItem.GetComponent<GuideItem>().Init(openIds[j]);
		}
		for (int k = 0; k < lockedIds.Count; k++)
		{
			GameObject guideItem = UnityEngine.Object.Instantiate<GameObject>(this.m_pobjGuideItem);
			guideItem.transform.parent = this.m_gridItem.transform;
			guideItem.transform.localScale = Vector3.one;
			guideItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			// Names restart at 0 for the locked group, so an item's name is its position within
			// its group, not its id.
			guideItem.name = k.ToString();
			guideItem.GetComponent<GuideItem>().Init(lockedIds[k]);
		}
	}

	public int islock(int id)
	{
		// Returns 1 for available and 0 otherwise. Ids 0, 4, 7, 8 and 9 are always available; 5
		// from level 7; 3 and 6 from level 11; 1 from level 30; 2 when stage "13" is a maze. Ids
		// above 9 are never available.
		int result = 0;
		switch (id)
		{
		case 0:
			result = 1;
			break;
		case 1:
			if (UserData.Instance.Info.Level >= 30)
			{
				result = 1;
			}
			break;
		case 2:
		{
			string stageId = "13";
			if (Singleton<MapDataBase>.Instance.GetStageData(stageId).isMaze)
			{
				result = 1;
			}
			break;
		}
		case 3:
			if (UserData.Instance.Info.Level >= 11)
			{
				result = 1;
			}
			break;
		case 4:
			result = 1;
			break;
		case 5:
			if (UserData.Instance.Info.Level >= 7)
			{
				result = 1;
			}
			break;
		case 6:
			if (UserData.Instance.Info.Level >= 11)
			{
				result = 1;
			}
			break;
		case 7:
			result = 1;
			break;
		case 8:
			result = 1;
			break;
		case 9:
			result = 1;
			break;
		}
		return result;
	}

	private void OnClickClose()
	{
		UISystem.Instance.Backward(base.gameObject, null);
	}

	private void OnClickMore()
	{
		if (GameClient.Instance.m_strLanguage == "en")
		{
			WebPlugin.OpenWebBrowser("http://www.cardgame-intl.example/pc/article.html?aid=4787");
		}
		else
		{
			WebPlugin.OpenWebBrowser("http://www.cardgame.example/pc/news.html?aid=5187");
		}
	}

	public GameObject m_pobjGuideItem;

	public UIGrid m_gridItem;

	public UIDraggablePanel m_drgpanelItems;
}
