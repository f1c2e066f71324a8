/*
 * Shows a reward pop-up built from award JSON. TranverseData splits the data: every NorMalAward
 * entry and every SpecialAward entry whose AwardType is not "14" becomes a listed item, while
 * AwardType "14" entries are gathered as trend values. ShowAward waits a tick plus an optional
 * delay, then either opens the box or, with nothing to list, goes straight to
 * EvilWaveTrendValues.ShowTrendValues. ShowClearanceAward opens a different prefab and subscribes
 * a closing handler, and closing a box shows the gathered trend values unless a handler claims the
 * close.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class EvilWaveAward : UIMessageBox
{
	/// <summary>
	/// Setting handled to true stops CloseSelf from confirming the box and showing trend values,
	/// leaving the close to the handler.
	/// </summary>
	public delegate void EvilWaveClosingEventHandle(UIMessageBox layer, ref bool handled);

	public Transform itemContent;

	public GameObject AwardItemPrefab;

	public UIGrid ItemGrid;

	public UIDraggablePanel ContentDragPanel;

	private List<JsonData> TrendValues = new List<JsonData>();

	private Action m_OnShowFinishedCallback;

	public event EvilWaveClosingEventHandle OnCloseing;

	public void Init(JsonData data, Action OnShowFinished = null, IAwardDataHandler awardDataHandler = null)
	{
		m_OnShowFinishedCallback = OnShowFinished;
		// Reassigns the TrendValues field through the out parameter and instantiates one item per
		// listed entry under itemContent.
		TranverseData(data, out TrendValues, delegate(JsonData subdata)
		{
			GameObject awardItem = UnityEngine.Object.Instantiate(AwardItemPrefab, itemContent);
			awardItem.SetActive(value: true);
			awardItem.GetComponent<EvilWaveAwardItem>().Init(subdata, awardDataHandler);
		});
		// The grid is repositioned a tick after the items are created and the scroll state is read
		// one tick later still; when the content needs no horizontal scrolling it is centred with
		// a horizontal drag amount of 0.5.
		GameClient.Instance.NextTick(delegate
		{
			ItemGrid.Reposition();
			GameClient.Instance.NextTick(delegate
			{
				if (!ContentDragPanel.shouldMoveHorizontally)
				{
					ContentDragPanel.SetDragAmount(0.5f, 0f, restrictWithinPanel: false);
				}
			});
		});
	}

	/// <summary>
	/// Returns (listed, trend) counts, visiting normal items first. For example two NorMalAward
	/// entries plus three SpecialAward entries, one with AwardType "14", give (4, 1) and four
	/// itemCallback calls. Null or non-object data returns (0, 0) with an empty list.
	/// </summary>
	private static (int, int) TranverseData(JsonData data, out List<JsonData> TrendValues, Action<JsonData> itemCallback)
	{
		TrendValues = new List<JsonData>();
		int listedCount = 0;
		int trendCount = 0;
		if (data == null || !data.IsObject)
		{
			return (0, 0);
		}
		if (data.Contains("NorMalAward"))
		{
			foreach (JsonData award in data["NorMalAward"])
			{
				listedCount++;
				itemCallback?.Invoke(award);
			}
		}
		if (data.Contains("SpecialAward"))
		{
			foreach (JsonData award in data["SpecialAward"])
			{
				if (award["AwardType"].ToString() == "14")
				{
					trendCount++;
					TrendValues.Add(award);
					continue;
				}
				itemCallback?.Invoke(award);
				listedCount++;
			}
		}
		return (listedCount, trendCount);
	}

	public void CloseSelf()
	{
		bool handled = false;
		this.OnCloseing?.Invoke(this, ref handled);
		if (!handled)
		{
			Confirm();
			// Boxes opened by ShowClearanceAward reach this with a null finished callback.
			EvilWaveTrendValues.ShowTrendValues(TrendValues, zOrder, m_OnShowFinishedCallback);
		}
	}

	public static void ShowAward(JsonData data, Action finishedCallback = null, UILayer.ZOrder zOrder = UILayer.ZOrder.Layer_MessageBox_Low, float delay = 0f)
	{
		ShowAward(data, finishedCallback, zOrder, delay, new DefaultAwardDataHandler());
	}

	public static void ShowAward(JsonData data, Action finishedCallback, UILayer.ZOrder zOrder, float delay, IAwardDataHandler awardDataHandler)
	{
		GameClient.Instance.NextTick(delegate
		{
			List<JsonData> TrendValues;
			(int, int) counts = TranverseData(data, out TrendValues, null);
			int listedCount = counts.Item1;
			if (listedCount <= 0)
			{
				EvilWaveTrendValues.ShowTrendValues(TrendValues, zOrder, finishedCallback);
			}
			else
			{
				UISystem.Instance.CreateMessageBox("GUI/EvilWave/MapEvent/EvilWaveAward", zOrder, delegate(UIMessageBox box)
				{
					(box as EvilWaveAward).Init(data, finishedCallback, awardDataHandler);
				});
			}
		}, delay);
	}

	public static void ShowClearanceAward(JsonData data, EvilWaveClosingEventHandle colseCallback)
	{
		ShowClearanceAward(data, colseCallback, UILayer.ZOrder.Layer_MessageBox_Low);
	}

	public static void ShowClearanceAward(JsonData data, EvilWaveClosingEventHandle colseCallback, UILayer.ZOrder zOrder)
	{
		ShowClearanceAward(data, colseCallback, zOrder, new DefaultAwardDataHandler());
	}

	public static void ShowClearanceAward(JsonData data, EvilWaveClosingEventHandle colseCallback, IAwardDataHandler awardDataHandler)
	{
		ShowClearanceAward(data, colseCallback, UILayer.ZOrder.Layer_MessageBox_Low, awardDataHandler);
	}

	/// <summary>
	/// Runs immediately, unlike ShowAward; with no listed items nothing opens, the trend values are
	/// not shown and colseCallback is never subscribed.
	/// </summary>
	public static void ShowClearanceAward(JsonData data, EvilWaveClosingEventHandle colseCallback, UILayer.ZOrder zOrder, IAwardDataHandler awardDataHandler)
	{
		List<JsonData> TrendValues;
		(int, int) counts = TranverseData(data, out TrendValues, null);
		int listedCount = counts.Item1;
		if (listedCount > 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveClearance", zOrder, delegate(UIMessageBox box)
			{
				(box as EvilWaveAward).Init(data, null, awardDataHandler);
				(box as EvilWaveAward).OnCloseing += colseCallback;
			});
		}
	}

	private static Queue<JsonData> PendingShowAwards = new Queue<JsonData>();

	/// <summary>
	/// Null data is ignored; the queue is static, so its entries are shared across all instances.
	/// </summary>
	public static void PendingAward(JsonData data)
	{
		if (data != null)
		{
			PendingShowAwards.Enqueue(data);
		}
	}
}
