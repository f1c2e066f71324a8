/*
 * Shows a season ranking list with two boards, type 1 and type 2, and reuses a fixed pool of ten
 * row objects while the list scrolls. A board button goes through RequestRankInfoByTYpeId, which
 * records the type, switches the button highlights and sends the request. OnGetUserSeasonRanks
 * then rebuilds the ten rows from RankInfo, resets the scroll panel and fills the player's own
 * row. Update compares the panel's vertical position with the previous frame and moves rows from
 * one end of the pool to the other, rebinding each to m_JsData by index. Update does nothing until
 * a response has filled the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LitJson;

public class RankBattleSeasionList : UIWindow
{
	public UIGrid m_objGrids;
	public GameObject m_objRankBattleTargetRecord;
	//奖励按钮
	public GameObject m_BtnRankRewards;
	public GameObject m_BtnHonourRewards;
	
	public GameObject m_BtnRankRanking_Light; //排行榜按钮亮
	public GameObject m_BtnHonourRanking_Light; //荣耀榜按钮亮
	
	//当前选择的奖励类型
	private int	m_RewardTYpe;
	/// <summary>
	/// A pooled row paired with the data index it currently shows; m_objRecords keeps these in
	/// ascending index order, which Update relies on.
	/// </summary>
	private class Item
	{
		public int m_n32Index;
		public GameObject m_pobjGameObject;
	}
		
	private RankBattleSeasionTarget m_objSelectRecord;
	public RankBattleSeasionTarget m_MyRank;
	
	
	private List<Item> m_objRecords = new List<Item>();
	private UIDraggablePanel m_objDraggablePanel;
	private UIPanel m_objPanel;
	
	/// <summary>
	/// "1" marks the honour board as available; the "0" default blocks OnClickHonourBattle until a
	/// response reports otherwise.
	/// </summary>
	private string honourStatus = "0";
	
	private JsonData m_JsData;
	
	private GameServer.Response m_Response;
	
	/// <summary>
	/// The grid's parent holds the draggable panel, and the UIPanel on that object supplies the
	/// clip range; the first load always requests board 1.
	/// </summary>
	protected override void OnLoad(UISystem.Navigation op)
	{
	    m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
	    m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
		
		op.startLoading = true;
		OnClickRankBattle();
	}
	void OnGetUserSeasonRanks(GameServer.Response res)
	{
		m_Response = res;
		UISystem.Instance.OnLoadOK(gameObject);
		if(res.NetError || !res.Success)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
		// Old rows are destroyed and detached so that Reposition lays out only the ten new ones.
		if(m_objRecords.Count != 0)
		{
			for(int a = 0; a < m_objRecords.Count; ++a)
			{
				GameObject.Destroy(m_objRecords[a].m_pobjGameObject);
			}
			m_objRecords.Clear();
			m_objGrids.gameObject.transform.DetachChildren();
		}
		
		honourStatus = res.Data["honourStatus"].ToString();
		m_JsData = res.Data["RankInfo"];
		// Ten rows are always built, even with fewer entries; rows beyond RankInfo.Count stay
		// hidden in the pool. For example, with 4 entries rows 000 to 003 show and 004 to 009 are
		// hidden.
		for (int a = 0; a < 10; a++)
		{
			GameObject pobjTarget = GameObject.Instantiate(m_objRankBattleTargetRecord);
			pobjTarget.transform.parent = m_objGrids.transform;
			pobjTarget.transform.localPosition = new Vector3(0, 0, 0);
			pobjTarget.transform.localScale = UnityEngine.Vector3.one;
			pobjTarget.name = a.ToString("000");

			if (a < res.Data["RankInfo"].Count) 
			{
				//显示
				pobjTarget.GetComponent<RankBattleSeasionTarget>().Init(res.Data["RankInfo"][a],honourStatus == "1",1);
			}
			else
			{
				pobjTarget.SetActive(false);
			}
			
			Item pobjRecord = new Item();
			pobjRecord.m_n32Index = a;
			pobjRecord.m_pobjGameObject = pobjTarget;
			m_objRecords.Add(pobjRecord);
		}
		m_objGrids.Reposition();
		m_objDraggablePanel.transform.localPosition = Vector3.zero;
		// The clip offset returns to the origin while its size is kept, and m_fOrignalY becomes
		// the baseline from which Update measures scroll distance.
		m_objPanel.clipRange = new Vector4(0,0,m_objPanel.clipRange.z,m_objPanel.clipRange.w);
		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY = m_objPanel.transform.localPosition.y;
		m_MyRank.Init(res.Data["UserRank"],honourStatus == "1",1);
		
		UISystem.Instance.OnLoadOK(gameObject);
	}
	float m_fOrignalY;
	float m_fLastY;
	void Update()
	{
		if(m_objRecords.Count < 2)
			return;
		int nIndex;
		if(m_fLastY < m_objPanel.transform.localPosition.y)		//往上拖
		{
			// With cellHeight 100 and the panel moved up by 450, nIndex is 4 - 2 = 2, so the rows
			// with indices 0 and 1 move to the end as 10 and 11, at y -1000 and -1100, keeping two
			// rows above the first visible one.
			nIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY)/m_objGrids.cellHeight);
			m_fLastY = m_objPanel.transform.localPosition.y;
			
			nIndex-=2;
			while(m_objRecords[0].m_n32Index < nIndex)
			{
				Item pobjRecord = m_objRecords[0];
				m_objRecords.RemoveAt(0);
				pobjRecord.m_n32Index = m_objRecords[m_objRecords.Count-1].m_n32Index +1;
				m_objRecords.Add(pobjRecord);
				pobjRecord.m_pobjGameObject.transform.localPosition = new Vector3(0, -pobjRecord.m_n32Index * m_objGrids.cellHeight, 0);
				
				if(pobjRecord.m_n32Index >= m_JsData.Count || pobjRecord.m_n32Index < 0)
				{
					pobjRecord.m_pobjGameObject.SetActive(false);
				}
				else
				{
					pobjRecord.m_pobjGameObject.SetActive(true);
					pobjRecord.m_pobjGameObject.GetComponent<RankBattleSeasionTarget>().Init(m_JsData[pobjRecord.m_n32Index],honourStatus == "1",1);
				}
			}
		}
		else if(m_fLastY > m_objPanel.transform.localPosition.y)
		{
			// The +10 sets the upper bound of the pool's window. Moving back from indices 2 to 11
			// to an offset of 150 gives 1 - 2 + 10 = 9, so rows 11 and 10 move to the front as 1
			// and 0.
			nIndex = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY)/m_objGrids.cellHeight);
			m_fLastY = m_objPanel.transform.localPosition.y;
			
			nIndex-=2;
			nIndex+=10;
			while(m_objRecords[m_objRecords.Count-1].m_n32Index > nIndex)
			{
				Item pobjRecord = m_objRecords[m_objRecords.Count-1];
				m_objRecords.RemoveAt(m_objRecords.Count-1);
				pobjRecord.m_n32Index = m_objRecords[0].m_n32Index -1;
				m_objRecords.Insert(0,pobjRecord);
				pobjRecord.m_pobjGameObject.transform.localPosition = new Vector3(0, -pobjRecord.m_n32Index * m_objGrids.cellHeight, 0);
				
				// Indices outside 0 to Count-1, including the negative ones that come from
				// dragging below the start, hide the row instead of binding data.
				if(pobjRecord.m_n32Index >= m_JsData.Count || pobjRecord.m_n32Index < 0)
				{
					pobjRecord.m_pobjGameObject.SetActive(false);
				}
				else
				{
					pobjRecord.m_pobjGameObject.SetActive(true);
					pobjRecord.m_pobjGameObject.GetComponent<RankBattleSeasionTarget>().Init(m_JsData[pobjRecord.m_n32Index],honourStatus == "1",1);
				}
			}
		}
		// This stores the position on every frame, so a frame without movement triggers neither
		// branch next time.
		m_fLastY = m_objPanel.transform.localPosition.y;
	}
	/// <summary>
	/// 显示奖励类型按钮 
	/// </summary>
	void ShowRewardTypeBtn()
	{
		m_BtnRankRewards.SetActive(m_RewardTYpe == 1);
		m_BtnHonourRewards.SetActive(m_RewardTYpe == 2);
	}
	/// <summary>
	/// Keeps only one row highlighted: the previous selection is cancelled, and choosing the
	/// current one again does nothing.
	/// </summary>
	public void SelectRecord(RankBattleSeasionTarget obj)
	{
		if (obj == m_objSelectRecord)
			return;
		if (m_objSelectRecord != null)
		m_objSelectRecord.Cancel();
		m_objSelectRecord = obj;
	}
	
	/// <summary>
	/// Returns early while board 1 is already shown, so repeated clicks send no new request.
	/// </summary>
	void OnClickRankBattle()
	{
		if(m_RewardTYpe == 1)
			return;
		RequestRankInfoByTYpeId(1);
	}
	
	void OnClickHonourBattle()
	{
		if(honourStatus == "0")
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer) {
				layer.GetComponent<AlphaBox>().Init("NotOpenedHonour", "dialog_sclose");
			});
			return;
		}
		if(m_RewardTYpe == 2)
			return;
		RequestRankInfoByTYpeId(2);
	}
	/// <summary>
	/// The type and button states change before the request is sent; StartLoading pairs with
	/// OnLoadOK in the response handler.
	/// </summary>
	void RequestRankInfoByTYpeId(int type_id)
	{
		//请求排行榜信息
		UISystem.Instance.StartLoading(gameObject);
		
		m_RewardTYpe = type_id;
		m_BtnRankRanking_Light.SetActive( m_RewardTYpe == 1);
		m_BtnHonourRanking_Light.SetActive (m_RewardTYpe == 2);
		
		ShowRewardTypeBtn();
		
		WWWForm postForm = new WWWForm();
		postForm.AddField("Type", m_RewardTYpe.ToString());
		GameServer.Instance.Request("seasonArena.php?do=GetRank", postForm, OnGetUserSeasonRanks);
	}
	void OnClickBack()
	{
		UISystem.Instance.Backward(gameObject);
	}
	
	/// <summary>
	/// Rebuilds the rows from the last stored response, which resets the pool to indices 0 to 9.
	/// Any running SpringPanel is stopped so it cannot pull the panel away from the reset top
	/// position.
	/// </summary>
	void OnClickTop()
	{
	    OnGetUserSeasonRanks(m_Response);
	    if (m_objPanel.GetComponent<SpringPanel>() && m_objPanel.GetComponent<SpringPanel>().enabled)
		{
			m_objPanel.GetComponent<SpringPanel>().target = Vector3.zero;
			m_objPanel.GetComponent<SpringPanel>().enabled = false;
		}
		
		
	    m_objDraggablePanel.transform.localPosition = Vector3.zero;
	    m_objPanel.clipRange = new Vector4(0,0,m_objPanel.clipRange.z,m_objPanel.clipRange.w);
	}
	void OnClickRankAwards()
	{
		// The awards window receives the board type currently shown.
		UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattleAwards", delegate(UIWindow layer) {
            layer.GetComponent<RankBattleAwards>().Init(m_RewardTYpe);
        });
	}
}
