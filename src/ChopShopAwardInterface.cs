/*
 * Requests a ranked reward list from the game server when the window loads and builds one row per
 * entry under a grid. OnLoad saves the scroll panel's local position and clip range before sending
 * the request. OnGetAward then destroys rows from any earlier response and instantiates the row
 * prefab for each entry, passing it that JSON entry. On the next tick it restores the saved scroll
 * state. A network error or unsuccessful response closes the window instead.
 */
using System.Collections.Generic;
using LitJson;
using P31RestKit;
using UnityEngine;

public class ChopShopAwardInterface : UIWindow
{
	public UIGrid m_objGrids;
	public GameObject m_objperson;
	private List<GameObject> m_objRecords = new List<GameObject>();
	private JsonData m_JsData;
	/// <summary>
	/// Scroll offset and clip range taken at load time and written back after each rebuild.
	/// </summary>
	private Vector3 dragPanelPosition;
	private Vector4 UIPanelClip;
	public UIDraggablePanel m_objDraggablePanel;
	public UIPanel m_objPanel;
	
	protected override void OnLoad(UISystem.Navigation op)
	{
		// Captured before any rows exist, so these are the panel's starting scroll values.
		dragPanelPosition = m_objGrids.gameObject.transform.parent.transform.localPosition;
		UIPanelClip = m_objGrids.gameObject.transform.parent.gameObject.GetComponent<UIPanel>().clipRange;
		
		op.startLoading = true;
		GameServer.Instance.Request("devoteMazeActivity.php?do=GetRankRewardList", null, OnGetAward);
	}

	void OnGetAward(GameServer.Response res)
	{
		// The loading state ends before the success check, so it is cleared on failure as well.
		UISystem.Instance.OnLoadOK(gameObject);

		if(res.NetError || !res.Success) 
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
		if(m_objRecords.Count!=0)
		{
			for(int i=0;i<m_objRecords.Count;i++)
			{
				GameObject.Destroy(m_objRecords[i]);
			}
			m_objRecords.Clear();
			// Destroy only takes effect at the end of the frame, so the old rows are unparented
			// now to keep Reposition from laying them out.
			m_objGrids.gameObject.transform.DetachChildren();
		}
		m_JsData = res.Data["rankRewardList"];
		for(int i=0;i<m_JsData.Count;i++)
		{
			GameObject pRecord = GameObject.Instantiate(m_objperson);	
			pRecord.transform.parent = m_objGrids.transform;
			pRecord.transform.localPosition =new Vector3(0,0,0);
			pRecord.transform.localScale = Vector3.one;
			pRecord.GetComponent<ChopShopAwardItem>().Init(m_JsData[i],this, true);
			// Names are padded to three digits, so index 7 becomes "007" and name order matches
			// list order up to 999 rows.
			pRecord.name = i.ToString("000");
			m_objRecords.Add(pRecord);                
		}
		m_objGrids.Reposition();
		// Restoring one tick later, after Reposition, puts the list back at its starting scroll
		// position.
		GameClient.Instance.NextTick(() =>
		{
			m_objDraggablePanel.transform.localPosition = dragPanelPosition;
			m_objPanel.clipRange = UIPanelClip;
		});
	}

	void OnClickBack()
	{
		UISystem.Instance.Backward(gameObject);
	}
}
