/*
 * Shows arena ranking entries with a fixed pool of 10 rows that are recycled as the list scrolls.
 * OnGetUserRanks rebuilds the pool and stores the JSON list. Update moves rows that leave the
 * visible band to the other end and reinitialises them for their new index. Selection is held as a
 * uid rather than a row, so recycled rows regain or lose the highlight by comparing against it.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class RankInterface : UIWindow
{
	/// <summary>
	/// Pairs a pooled row with the data index it currently shows. An index outside the data range
	/// keeps the row hidden.
	/// </summary>
	private class Item
	{
		public int m_n32Index;

		public GameObject m_pobjGameObject;
	}

	private List<Item> m_objRecords = new List<Item>();

	public UIGrid m_objGrids;

	public GameObject m_objRankBattleTargetRecord;

	private RankBattleTarget m_objSelectRecord;

	private UIDraggablePanel m_objDraggablePanel;

	private UIPanel m_objPanel;

	private JsonData m_JsData;

	/// <summary>
	/// Panel Y after the last rebuild; scroll distance is measured from it.
	/// </summary>
	private float m_fOrignalY;

	private float m_fLastY;

	private string m_strSelectUdid;

	private void Update()
	{
		if (m_objRecords.Count < 2)
		{
			return;
		}
		int edgeIndex;
		if (m_fLastY < m_objPanel.transform.localPosition.y)
		{
			// Number of whole rows scrolled, minus a margin of 2; rows whose index is below it
			// move to the end. For example, with cellHeight 100 and 500 scrolled, the edge is 3,
			// so rows 0, 1 and 2 become 10, 11 and 12, placed at -index*cellHeight.
			edgeIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
			m_fLastY = m_objPanel.transform.localPosition.y;
			edgeIndex -= 2;
			while (m_objRecords[0].m_n32Index < edgeIndex)
			{
				Item item = m_objRecords[0];
				m_objRecords.RemoveAt(0);
				item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
				m_objRecords.Add(item);
				item.m_pobjGameObject.transform.localPosition = new Vector3(0f, -item.m_n32Index * m_objGrids.cellHeight, 0f);
				if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
				{
					item.m_pobjGameObject.SetActive(false);
					continue;
				}
				item.m_pobjGameObject.SetActive(true);
				item.m_pobjGameObject.GetComponent<RankBattleTarget>().Init(m_JsData[item.m_n32Index], base.gameObject, "RankInterface");
				RankBattleTarget target = item.m_pobjGameObject.GetComponent<RankBattleTarget>();
				if (target.GetUid() != m_strSelectUdid)
				{
					target.Cancel();
				}
				else
				{
					target.Active();
				}
			}
		}
		else if (m_fLastY > m_objPanel.transform.localPosition.y)
		{
			edgeIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);
			m_fLastY = m_objPanel.transform.localPosition.y;
			edgeIndex -= 2;
			// The edge here is the lower bound plus 10, the pool size. For example, 300 scrolled
			// gives 3-2+10 = 11, so rows above 11 move to the front with falling indexes.
			edgeIndex += 10;
			while (m_objRecords[m_objRecords.Count - 1].m_n32Index > edgeIndex)
			{
				Item item = m_objRecords[m_objRecords.Count - 1];
				m_objRecords.RemoveAt(m_objRecords.Count - 1);
				item.m_n32Index = m_objRecords[0].m_n32Index - 1;
				m_objRecords.Insert(0, item);
				item.m_pobjGameObject.transform.localPosition = new Vector3(0f, -item.m_n32Index * m_objGrids.cellHeight, 0f);
				if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
				{
					item.m_pobjGameObject.SetActive(false);
					continue;
				}
				item.m_pobjGameObject.SetActive(true);
				item.m_pobjGameObject.GetComponent<RankBattleTarget>().Init(m_JsData[item.m_n32Index], base.gameObject, "RankInterface");
				RankBattleTarget target = item.m_pobjGameObject.GetComponent<RankBattleTarget>();
				if (target.GetUid() != m_strSelectUdid)
				{
					target.Cancel();
				}
				else
				{
					target.Active();
				}
			}
		}
		// Recorded every frame, so the direction test compares against the previous frame.
		m_fLastY = m_objPanel.transform.localPosition.y;
	}

	protected override void OnLoad(UISystem.Navigation op)
	{
		m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
		m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
		op.startLoading = true;
		WWWForm form = new WWWForm();
		form.AddField("Amount", "150");
		GameServer.Instance.Request("arena.php?do=GetRank", form, OnGetUserRanks);
	}

	private void OnGetUserRanks(GameServer.Response res)
	{
		if (res.NetError || !res.Success)
		{
			UISystem.Instance.OnLoadOK(base.gameObject);
			UISystem.Instance.Backward(base.gameObject, null);
			return;
		}
		if (m_objRecords.Count != 0)
		{
			for (int i = 0; i < m_objRecords.Count; i++)
			{
				Object.Destroy(m_objRecords[i].m_pobjGameObject);
			}
			m_objRecords.Clear();
			// Unity defers Destroy, so children are detached at once to keep the old rows out of
			// the following Reposition.
			m_objGrids.gameObject.transform.DetachChildren();
		}
		m_strSelectUdid = null;
		m_JsData = res.Data["Competitors"];
		for (int j = 0; j < 10; j++)
		{
			GameObject rowObject = Object.Instantiate(m_objRankBattleTargetRecord);
			rowObject.transform.parent = m_objGrids.transform;
			rowObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			rowObject.transform.localScale = Vector3.one;
			// Zero-padded names, "000" to "009", keep name order the same as index order.
			rowObject.name = j.ToString("000");
			if (j < res.Data["Competitors"].Count)
			{
				rowObject.GetComponent<RankBattleTarget>().Init(res.Data["Competitors"][j], base.gameObject, "RankInterface");
				if (j == 0)
				{
					// The first entry is selected automatically.
					rowObject.GetComponent<RankBattleTarget>().OnClickRecord();
				}
			}
			else
			{
				rowObject.SetActive(false);
			}
			m_objRecords.Add(new Item
			{
				m_n32Index = j,
				m_pobjGameObject = rowObject
			});
		}
		m_objGrids.Reposition();
		// Scroll position and clip offset return to the top, and the origin Y read by Update is
		// reset.
		m_objDraggablePanel.transform.localPosition = Vector3.zero;
		m_objPanel.clipRange = new Vector4(0f, 0f, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY = m_objPanel.transform.localPosition.y;
		UISystem.Instance.OnLoadOK(base.gameObject);
	}

	/// <summary>
	/// Searches only the 10 live rows, so it returns null when the selected entry has scrolled out
	/// of the pool.
	/// </summary>
	private GameObject findSelectGameObject(string uid)
	{
		if (string.IsNullOrEmpty(uid))
		{
			return null;
		}
		for (int i = 0; i < m_objRecords.Count; i++)
		{
			if (m_objRecords[i] != null && uid == m_objRecords[i].m_pobjGameObject.GetComponent<RankBattleTarget>().GetUid())
			{
				return m_objRecords[i].m_pobjGameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Unhighlights the previously selected row if it is still in the pool, then stores the new
	/// uid. The clicked row has already highlighted itself.
	/// </summary>
	public void SelectRecord(RankBattleTarget obj)
	{
		if (obj == null)
		{
			return;
		}
		RankBattleTarget selected = obj.GetComponent<RankBattleTarget>();
		if (selected.GetUid() != m_strSelectUdid)
		{
			if (m_strSelectUdid != selected.GetUid() && m_strSelectUdid != null)
			{
				GameObject previousRow = findSelectGameObject(m_strSelectUdid);
				if ((bool)previousRow)
				{
					previousRow.GetComponent<RankBattleTarget>().Cancel();
				}
			}
			m_strSelectUdid = selected.GetUid();
		}
	}

	private void OnClickBack()
	{
		UISystem.Instance.Backward(base.gameObject, null);
	}

	private void OnClickMyRank()
	{
		WWWForm form = new WWWForm();
		form.AddField("Amount", "150");
		GameServer.Instance.Request("arena.php?do=GetRank", form, OnGetUserRanks);
		UISystem.Instance.StartLoading(base.gameObject);
	}

	private void OnClickTop()
	{
		UserData.Instance.RequestUserRanks();
		UISystem.Instance.StartLoading(base.gameObject);
	}

	private void OnClickRankAwards()
	{
		UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattleAwards", delegate(UIWindow window)
		{
			window.GetComponent<RankBattleAwards>().Init(0);
		}, default(Color));
	}
}
