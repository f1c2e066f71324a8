/*
 * Relic album page. InitPanelData groups every prop of type 12 by its Round value, and the first
 * Show makes one tab per round. Selecting a tab fades the item panel out, reuses or creates grid
 * cells to fit that round's items, fills them with catalog and user data, then fades the panel
 * back in. InitPanelData must run before the first Show, because an empty dictionary creates no
 * tabs and the page never builds them later.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class Menu_Halidom : MonoBehaviour
{

	public GameObject tabPre, itemPre;
	public UIGrid mGirdTab, mGirdItem;
	public UIDraggablePanel m_drgpanelItems;

	private bool m_bInited;

	private bool isInitItem;
	private ShengwuTab curTab;
	/// <summary>
	/// Round value → catalog prop entries in that round.
	/// </summary>
	public Dictionary<int, List<JsonData>> shengwuDic = new Dictionary<int, List<JsonData>>();

	public void InitPanelData()
	{
		List<string> list = Singleton<AlbumData>.Instance.FindPropsByType(12);
		if (list == null || list.Count == 0) return;
		for (int i = 0; i < list.Count; i++)
		{
			JsonData item = Singleton<AlbumData>.Instance.FindPropDataByIdInAll(list[i]);
			if (item != null)
			{
				// Round must parse as an int. Props with the same Round share one list.
				int round = int.Parse(item["Round"].ToString());
				if (!shengwuDic.ContainsKey(round)) shengwuDic.Add(round, new List<JsonData>());
				shengwuDic[round].Add(item);
			}
		}
	}

	void InitTabList()
	{
		if (shengwuDic.Count == 0) return;
		foreach (KeyValuePair<int, List<JsonData>> item in shengwuDic)
		{
			GameObject p = GameObject.Instantiate(tabPre);
			Transform tf = p.transform;
			tf.parent = mGirdTab.transform;
			tf.localScale = Vector3.one;
			tf.localPosition = new Vector3(0, 0, 0);
			p.name = item.Key.ToString("");
			p.GetComponent<ShengwuTab>().Init(item.Key, this.gameObject);
			// The first tab's click sets isInitItem synchronously through OnSelectTab, so only the
			// first tab enumerated is auto-selected.
			if (!isInitItem) p.GetComponent<ShengwuTab>().OnClickTab();
		}
	}

	public void OnSelectTab(ShengwuTab tab)
	{
		if (!isInitItem) isInitItem = true;
		if (curTab)
		{
			// Clicking the selected tab again does nothing.
			if (curTab.ID == tab.ID) return;
			curTab.OnSelectTab(false);
		}
		curTab = tab;
		curTab.OnSelectTab(true);
		TweenAlpha ta = TweenAlpha.Begin(m_drgpanelItems.gameObject, 0.1f, 0f);
		ta.onFinished = (UITweener t) => {
			Transform par = mGirdItem.transform;
			// curTab is read when the fade-out finishes, not when the tab was clicked.
			List<JsonData> items = shengwuDic[curTab.ID];
			int itemcount = items.Count;
			if (itemcount > par.childCount)
			{
				int stmp = itemcount - par.childCount;
				for (int i = 0; i < stmp; i++)
				{
					NewItem();
				}
			}
			if (itemcount < par.childCount)
			{
				// With 5 cells and 3 items, btmp is 2, so cells at index 4 and then 3 are hidden.
				int btmp = par.childCount - itemcount;
				for (int i = 0; i < btmp; i++)
				{
					par.GetChild(par.childCount - 1 - i).gameObject.SetActive(false);
				}
			}
			for (int i = 0; i < itemcount; i++)
			{
				par.GetChild(i).gameObject.SetActive(true);
				// The user entry may be null when the prop isn't owned, and ShengwuElement shows
				// it as 0.
				par.GetChild(i).GetComponent<ShengwuElement>().Init(items[i], Singleton<AlbumData>.Instance.FindPropDataByIdInUser(items[i]["PropId"].ToString()));
			}
			mGirdItem.Reposition();
			m_drgpanelItems.ResetPosition();
			TweenAlpha.Begin(m_drgpanelItems.gameObject, 0.1f, 1f);
		};
	}

	WarehouseItem NewItem()
	{
		Transform e = GameObject.Instantiate(itemPre, mGirdItem.transform).transform;
		// Named after instantiation, so the new child's count gives names like "003" for the third
		// cell.
		e.name = mGirdItem.transform.childCount.ToString("000");
		e.localScale = Vector3.one;
		e.localPosition = Vector3.zero;
		e.localRotation = Quaternion.identity;
		return e.GetComponent<WarehouseItem>();
	}

	private void OnClickClose()
	{
		UISystem.Instance.Backward(gameObject);
	}

	public void Show(bool show)
	{
		gameObject.SetActive(show);
		if (show && !m_bInited)
		{
			m_bInited = true;
			InitTabList();
		}
	}
}
