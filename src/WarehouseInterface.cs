/*
 * Builds a warehouse panel of prop lists grouped by type key and shows one group at a time.
 * InitPanelData fills propsDic from AlbumData, and the first Show creates one tab per group.
 * OnSelectTab fades the item grid out, adds or hides rows to match the group's size, fills the
 * rows and fades the grid back in. Items call Refresh after a change, which reloads both prop
 * lists from the server and redraws the current tab with isRefresh set, so the same-tab shortcut
 * is skipped.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class WarehouseInterface : MonoBehaviour
{
	public GameObject m_prefabTab;

	public GameObject m_prefabItem;

	public UIGrid m_gridTabs;

	public UIGrid m_gridItem;

	public UIDraggablePanel m_drgpanelItems;

	private bool m_bInited;

	/// <summary>
	/// Becomes true on the first OnSelectTab, which limits auto-selection in InitTabList.
	/// </summary>
	private bool isInitItem;

	private WarehouseTab m_curTab;

	/// <summary>
	/// Holds prop entries keyed by type; InitPanelData fills it and InitTabList and OnSelectTab
	/// read it.
	/// </summary>
	private Dictionary<int, List<JsonData>> propsDic = new Dictionary<int, List<JsonData>>();

	/// <summary>
	/// True only during the OnSelectTab call made from Refresh, so reselecting the current tab
	/// still redraws it.
	/// </summary>
	private bool isRefresh;

	public void InitPanelData()
	{
		Dictionary<int, List<string>> propIdsByType = Singleton<AlbumData>.Instance.FindAddType();
		if (propIdsByType.Count == 0)
		{
			return;
		}
		// Keys 200 and 100 are handled before the loop, which skips them. Dictionary.Add throws on
		// a duplicate key, so this method must run on an empty propsDic, which Refresh ensures by
		// clearing it first.
		if (propIdsByType.ContainsKey(200))
		{
			List<string> giftBagIds = propIdsByType[200];
			// An empty id list adds no entry, so no tab is created for that key.
			if (giftBagIds.Count > 0)
			{
				propsDic.Add(200, new List<JsonData>());
			}
			for (int i = 0; i < giftBagIds.Count; i++)
			{
				JsonData prop = Singleton<AlbumData>.Instance.FindPropDataByIdInAll(giftBagIds[i]);
				if (prop != null)
				{
					propsDic[200].Add(prop);
				}
			}
		}
		if (propIdsByType.ContainsKey(100))
		{
			List<string> consumableIds = propIdsByType[100];
			if (consumableIds.Count > 0)
			{
				propsDic.Add(100, new List<JsonData>());
			}
			for (int j = 0; j < consumableIds.Count; j++)
			{
				JsonData prop = Singleton<AlbumData>.Instance.FindPropDataByIdInAll(consumableIds[j]);
				if (prop != null)
				{
					propsDic[100].Add(prop);
				}
			}
		}
		foreach (KeyValuePair<int, List<string>> item in propIdsByType)
		{
			// Other keys are kept only when above 4 and not 12 or 99; for example key 7 is kept,
			// while key 3 or key 12 is skipped.
			if (item.Key > 4 && item.Key != 12 && item.Key != 99 && item.Key != 200 && item.Key != 100)
			{
				List<string> propIds = item.Value;
				if (propIds.Count != 0)
				{
					propsDic.Add(item.Key, new List<JsonData>());
					for (int k = 0; k < propIds.Count; k++)
					{
						JsonData prop = Singleton<AlbumData>.Instance.FindPropDataByIdInAll(propIds[k]);
						if (prop != null)
						{
							propsDic[item.Key].Add(prop);
						}
					}
				}
			}
		}
	}

	private void InitTabList()
	{
		if (propsDic.Count == 0)
		{
			return;
		}
		foreach (KeyValuePair<int, List<JsonData>> item in propsDic)
		{
			int key = item.Key;
			GameObject tabObject = UnityEngine.Object.Instantiate(m_prefabTab);
			tabObject.transform.parent = m_gridTabs.transform;
			tabObject.transform.localScale = UnityEngine.Vector3.one;
			tabObject.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
			tabObject.name = key.ToString();
			tabObject.GetComponent<WarehouseTab>().Init(key, base.gameObject);
			// OnClickTab reaches OnSelectTab, which sets isInitItem, so only the first tab created
			// here is auto-selected.
			if (!isInitItem)
			{
				tabObject.GetComponent<WarehouseTab>().OnClickTab();
			}
		}
	}

	public void OnSelectTab(WarehouseTab tab)
	{
		if (!isInitItem)
		{
			isInitItem = true;
		}
		if ((bool)m_curTab)
		{
			// Reselecting the tab already shown does nothing unless Refresh forces a redraw.
			if (m_curTab.ID == tab.ID && !isRefresh)
			{
				return;
			}
			m_curTab.OnSelectTab(select: false);
		}
		m_curTab = tab;
		m_curTab.OnSelectTab(select: true);
		// Rows are rebuilt in the fade-out's finish callback, so m_curTab is read when the fade
		// ends.
		TweenAlpha.Begin(m_drgpanelItems.gameObject, 0.1f, 0f).onFinished = delegate
		{
			Transform gridTransform = m_gridItem.transform;
			List<JsonData> props = propsDic[m_curTab.ID];
			int count = props.Count;
			// Rows are reused across tabs: 3 props with 5 rows hide the last 2 rows, and 7 props
			// with 5 rows add 2 new rows.
			if (count > gridTransform.childCount)
			{
				int rowsToAdd = count - gridTransform.childCount;
				for (int j = 0; j < rowsToAdd; j++)
				{
					NewItem();
				}
			}
			if (count < gridTransform.childCount)
			{
				int rowsToHide = gridTransform.childCount - count;
				for (int k = 0; k < rowsToHide; k++)
				{
					gridTransform.GetChild(gridTransform.childCount - k - 1).gameObject.SetActive(false);
				}
			}
			for (int l = 0; l < count; l++)
			{
				// Entries of type 200 stay hidden when the user holds none of that prop; other
				// entries are shown even without user data, with null passed as the user entry.
				if (props[l]["Type"].ToString() == "200" && Singleton<AlbumData>.Instance.FindPropDataByIdInUser(props[l]["PropId"].ToString()) == null)
				{
					gridTransform.GetChild(l).gameObject.SetActive(false);
					continue;
				}
				gridTransform.GetChild(l).gameObject.SetActive(true);
				gridTransform.GetChild(l).GetComponent<WarehouseItem>().Init(props[l], Singleton<AlbumData>.Instance.FindPropDataByIdInUser(props[l]["PropId"].ToString()), Refresh);
			}
			m_gridItem.Reposition();
			m_drgpanelItems.ResetPosition();
			TweenAlpha.Begin(m_drgpanelItems.gameObject, 0.1f, 1f);
		};
	}

	private WarehouseItem NewItem()
	{
		Transform itemTransform = UnityEngine.Object.Instantiate(m_prefabItem, m_gridItem.transform).transform;
		// Rows are named by the child count padded to three digits, so the fifth row becomes
		// "005".
		itemTransform.name = m_gridItem.transform.childCount.ToString("000");
		itemTransform.localScale = UnityEngine.Vector3.one;
		itemTransform.localPosition = UnityEngine.Vector3.zero;
		itemTransform.localRotation = UnityEngine.Quaternion.identity;
		return itemTransform.GetComponent<WarehouseItem>();
	}

	private void Refresh(int state)
	{
		UnityEngine.Debug.LogWarning("state" + state);
		// Only state 1 triggers a reload: it fetches all props and then the user's props, and on
		// success it rebuilds propsDic and redraws the current tab.
		if (state == 1)
		{
			GameServer.Instance.Request("prop.php?do=GetAllProp", null, delegate(GameServer.Response res)
			{
				if (res.Success)
				{
					GameServer.Instance.Request("prop.php?do=GetUserProps", null, delegate(GameServer.Response res2)
					{
						if (res2.Success)
						{
							propsDic.Clear();
							InitPanelData();
							Singleton<AlbumData>.Instance.ResetUserPropData(res2.Body);
							isRefresh = true;
							OnSelectTab(m_curTab);
							isRefresh = false;
						}
					});
					Singleton<AlbumData>.Instance.ResetAllPropData(res.Body);
				}
			});
		}
	}

	private void OnClickClose()
	{
		UISystem.Instance.Backward(base.gameObject, null);
	}

	public void Show(bool show)
	{
		base.gameObject.SetActive(show);
		// Tabs are built only on the first show; later shows only activate the object.
		if (show && !m_bInited)
		{
			m_bInited = true;
			InitTabList();
		}
	}
}
