/*
 * Drives one card-exchange activity panel. ReflashCardExchange reads a server JSON record, fills
 * the date and remaining-count labels, reuses or clones material items under m_materilGrid, fills
 * award items under m_awardGrid, and greys the receive button by status. Material and award items
 * call back into OnChangeMateria and OnChangeGoods to record the chosen card and goods id, which
 * OnReceiveButtonClicked posts after a confirm box. A successful reply triggers a re-fetch of all
 * exchanges, and OnGetExchangeCard re-runs ReflashCardExchange for records whose ActivityId equals
 * m_activityId. The two tip markers bounce through a chain of SpringPosition callbacks while
 * showButtomItem is false.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class CardExchangeSet : MonoBehaviour {

	public UILabel m_timeLabel;
	public UILabel m_changeLabel;
	/// <summary>
	/// Exchanges left, parsed from the server's RemainTimes; OnReceiveButtonClicked offers the
	/// exchange only when it is above zero.
	/// </summary>
	private int RemainTimes;
	[HideInInspector]
	public List<GameObject> m_materials;
	public UIGrid m_materilGrid;
	[HideInInspector]
	public GameObject[] m_awards;
	public UIGrid m_awardGrid;

	[HideInInspector]
	public string m_activityId;
	[HideInInspector]
	public int m_goodsId;
	/// <summary>
	/// Award items filled in the last refresh, emptied by ReflashAwardPanel; OnChangeGoods walks
	/// this list to move the highlight.
	/// </summary>
	private List<CardExchangeItem> m_awardItemList = new List<CardExchangeItem>();
	public GameObject m_tips;
	public GameObject m_tips1;
	public GameObject m_receiveButton;
	/// <summary>
	/// Whether the current selection can be exchanged; it sets the grey look of m_receiveButton and
	/// gates OnReceiveButtonClicked.
	/// </summary>
	private bool m_Status;
	public bool isMoreOperation;

	public int tipnum;

	/// <summary>
	/// Each tip springs from its up position to a point slightly left and back: m_tips moves 5
	/// units (455 to 450), m_tips1 moves 7 units (227 to 220).
	/// </summary>
	Vector3 upPos = new Vector3(455, 34, 0);
	Vector3 downPos = new Vector3(450, 34, 0);
	Vector3 upPosDown = new Vector3(227, -170, 0);
	Vector3 downPosDown = new Vector3(220, -170, 0);
	
	/// <summary>
	/// While true, TipsDown hides both tips and the bounce chain stops; showDownTips clears it to
	/// start the chain.
	/// </summary>
	private bool showButtomItem = true;

	public void showDownTips() {
		showButtomItem = false;
		TipsDown ();
	}
	/// <summary>
	/// Snaps both tips to their up positions, springs them down at strength 40, and hooks TipsUp as
	/// each spring's finish callback.
	/// </summary>
	public void TipsDown() {
		if (showButtomItem) {
			m_tips.SetActive(false);
			m_tips1.SetActive(false);
			return;
		}
		m_tips.SetActive (true);
		m_tips1.SetActive (true);
		m_tips1.transform.localPosition = upPosDown;
		m_tips.transform.localPosition = upPos;
		SpringPosition.Begin (m_tips1, downPosDown, 40);
		SpringPosition.Begin (m_tips, downPos, 40);
		SpringPosition sp = m_tips1.GetComponent<SpringPosition> ();
		m_tips.GetComponent<SpringPosition> ().onFinished = TipsUp;
		sp.onFinished = TipsUp;
	}
	/// <summary>
	/// Springs both tips back up at strength 25 and sets the finishing spring's callback to
	/// TipsUpFinish, which calls TipsDown again and so repeats the cycle.
	/// </summary>
	public void TipsUp(SpringPosition sp) {
		SpringPosition.Begin ( m_tips1, upPosDown, 25);
		SpringPosition.Begin (m_tips, upPos, 25);
		sp.onFinished = TipsUpFinish;
	}
	public void TipsUpFinish(SpringPosition sp) {
		TipsDown ();
	}

	/// <summary>
	/// Condition array of the last refresh; OnChangeMateria searches it for the selected card's
	/// status.
	/// </summary>
	public JsonData conditionData;

	/// <summary>
	/// _isMoreOperation marks a record from the MoreOption list, where the player picks one
	/// material card; in that mode m_Status is not read from data but left by OnChangeMateria.
	/// </summary>
	public void ReflashCardExchange(JsonData data, bool _isMoreOperation = false)
	{
		isMoreOperation = _isMoreOperation;
		m_activityId = data["ActivityId"].ToString();
		m_timeLabel.text = "[ffe371]" + data["StartDate"].ToString() + " - " + data["OverDate"].ToString();
		RemainTimes = int.Parse(data["RemainTimes"].ToString());
		// The localized template receives RemainTimes as its only format argument.
		string str = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Activity_NumTip"), RemainTimes);
		m_changeLabel.text = str;
		 
		// Must run before the fill loop: it rebuilds m_materials from the grid children and hides
		// them, so only entries filled below end up visible.
		ReflashCostPanel();

		// Assigned before the loop because v_Init on the preselected item can call
		// OnChangeMateria, which reads conditionData.
		conditionData = data["Condition"];
		for (int i = 0; i < conditionData.Count; i++)
		{
			string ID = conditionData[i]["CardId"].ToString();
			int total = int.Parse(conditionData[i]["Num"].ToString());
			int current = int.Parse(conditionData[i]["CollectNum"].ToString());
			bool Select = false;
			// Only the first condition starts selected; three conditions yield Select true, false,
			// false.
			if (i == 0) {
				Select = true;
			}
			
			// Existing children are reused in order; extra conditions clone m_materials[0] under
			// the grid and name it by index. Clones stay grid children, so the next
			// ReflashCostPanel picks them up.
			if (m_materials != null && i < m_materials.Count)
			{
				m_materials[i].SetActive(true);
				m_materials[i].GetComponent<CardMaterialItem>().v_Init(ID, total, current, isMoreOperation, Select);
			}
			else if (m_materials != null && i >= m_materials.Count)
			{
                GameObject obj = GameObject.Instantiate(m_materials[0], m_materilGrid.transform);
				obj.transform.localScale = Vector3.one;
				obj.name = i.ToString();
				obj.GetComponent<CardMaterialItem>().v_Init(ID, total, current, isMoreOperation, Select);
			}
		}
		// Lays out the newly activated and cloned items.
		m_materilGrid.Reposition();
		ReflashAwardPanel();
		JsonData exchangeInfos = data["ExchangeList"];
		for (int j = 0; j < exchangeInfos.Count; j++)
        {
			// Awards beyond the grid's child count are dropped.
			if (j >= m_awards.Length)
				break;
			m_awards[j].SetActive(true);
			if (j == 0)
			{
				// The first award's goodsId becomes the default m_goodsId, the value posted on
				// exchange until OnChangeGoods replaces it.
				m_goodsId = int.Parse(exchangeInfos[j]["goodsId"].ToString());
				m_awards[j].GetComponent<CardExchangeItem>().Init(exchangeInfos[j], this, true);
			}
			else
			{
				m_awards[j].GetComponent<CardExchangeItem>().Init(exchangeInfos[j], this);
			}
			// With more than four awards m_tips1 is shown and the bounce chain started; otherwise
			// m_tips1 is hidden.
			if (exchangeInfos.Count > 4)
			{
				m_tips1.SetActive (true);
				showDownTips();
			}
			else
			{
				m_tips1.SetActive (false);
			}

			m_awardItemList.Add(m_awards[j].GetComponent<CardExchangeItem>());
		}
		// In MoreOption mode the button keeps the m_Status set by OnChangeMateria; otherwise it is
		// enabled only when status is "1" and RemainTimes is above zero.
		if (_isMoreOperation)
		{
			Common.setGrayColor(m_receiveButton, !m_Status);
		}
		else
		{
			m_Status = data["status"].ToString() == "1" && RemainTimes > 0 ? true : false;
			Common.setGrayColor(m_receiveButton, !m_Status);
		}
		// Scroll panels return to their start after the contents change.
		ResetGirdPos();
	}

	/// <summary>
	/// Material card chosen in MoreOption mode, set by OnChangeMateria and sent as ConditionCardId.
	/// </summary>
	public string m_cardId;

	/// <summary>
	/// m_materials is rebuilt to mirror the grid children in order, and each is hidden. The last
	/// iteration decides m_tips: it ends visible only with eight or more children, and with no
	/// children it is left unchanged.
	/// </summary>
	public void ReflashCostPanel()
	{
		if (m_materials == null)
		{
			m_materials = new List<GameObject>();
		}
		if (m_materials.Count != 0)
		{
			m_materials.Clear();
		}
		for (int i = 0; i < m_materilGrid.transform.childCount; i++)
		{
			m_materials.Add(m_materilGrid.transform.GetChild(i).gameObject);
			if (m_materilGrid.transform.GetChild(i).gameObject.activeInHierarchy)
			{
				m_materilGrid.transform.GetChild(i).gameObject.SetActive(false);
			}
			if (i > 6) {
				m_tips.SetActive(true);
			} else {
				m_tips.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Rebuilds m_awards sized to the award grid's child count, hides each child, and empties
	/// m_awardItemList so the fill loop can add to it again.
	/// </summary>
	public void ReflashAwardPanel()
	{
		if (m_awards != null)
		{
			m_awards = null;
		}
		m_awardItemList.Clear();
		m_awards = new GameObject[m_awardGrid.transform.childCount];
		for (int i = 0; i < m_awardGrid.transform.childCount; i++)
		{
			m_awards[i] = m_awardGrid.transform.GetChild(i).gameObject;
			
			if (m_awardGrid.transform.GetChild(i).gameObject.activeInHierarchy)
			{
				m_awardGrid.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// With exchanges left and m_Status set, a confirm box posts MoreOptionExchange (with
	/// ConditionCardId) or plain Exchange on answer 1. Otherwise an info box shows the not-enough
	/// text when RemainTimes is zero or below, else the collect-card text.
	/// </summary>
	public void OnReceiveButtonClicked()
	{
		if (m_Status == true && RemainTimes > 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab",
			                                   (UIMessageBox layer) =>
			                                   {
				AgreeCancelBox agreeBox = layer.GetComponent<AgreeCancelBox>();
				agreeBox.Init("Exchange_Consumption_Voucher");
				agreeBox.SetCallback((ret) =>
				                     {
					if (ret == 1)
					{
						if (isMoreOperation)
						{
							// The loading started here is closed by OnLoadOK on every path through
							// the response handlers.
							UISystem.Instance.StartLoading(null);
							WWWForm param = new WWWForm();
							param.AddField("ActivityId", m_activityId);
							param.AddField("goodsId", m_goodsId);
							param.AddField("ConditionCardId", m_cardId);
							GameServer.Instance.Request("cardExchange.php?do=MoreOptionExchange", param, ReceiveMoreOptionHandle);
						}
						else
						{
							UISystem.Instance.StartLoading(null);
							WWWForm param = new WWWForm();
							Debug.Log(string.Format("JWX__ActivityId:{0} goodsId:{1}", m_activityId, m_goodsId));
							param.AddField("ActivityId", m_activityId);
							param.AddField("goodsId", m_goodsId);
							GameServer.Instance.Request("cardExchange.php?do=Exchange", param, ReceiveHandle);
						}
					}
				}
				);
			}
			);
		}
		else
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
			                                   (UIMessageBox layer) =>
			                                   {
				AlphaBox box = layer.GetComponent<AlphaBox>();
				if (RemainTimes <= 0)
				{
					box.setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_awardContent_exchangeCard_NotEnough"));
				}
				else
				{
					box.setInfoText(LanguageSystem.Instance.IDTable.GetUIString("ui_awardContent_exchangeCard_CollectCard"));
				}
				box.setHintsID("dialog_sclose");
			}
			);
		}
	}
	/// <summary>
	/// On failure or a status other than "1" the loading is closed; on success it stays open while
	/// the full list is re-fetched, and OnGetExchangeCard closes it.
	/// </summary>
	void ReceiveHandle(GameServer.Response res)
	{
		if (res.Success == false)
		{
			UISystem.Instance.OnLoadOK(null);
		}
		else
		{
			if (res.Body["status"].ToString() == "1")
			{

				GameServer.Instance.Request("cardExchange.php?", null, OnGetExchangeCard);
			}
			else
			{
				UISystem.Instance.OnLoadOK(null);
			}

		}
	}
	void ReceiveMoreOptionHandle(GameServer.Response res)
	{
		if (res.Success == false)
		{
			UISystem.Instance.OnLoadOK(null);
		}
		else
		{
			if (res.Body["status"].ToString() == "1")
			{
				GameServer.Instance.Request("cardExchange.php?", null, OnGetExchangeCard);
			}
			else
			{
				UISystem.Instance.OnLoadOK(null);
			}
		}
	}

	/// <summary>
	/// Refreshes user info, then re-runs ReflashCardExchange for each Data entry and each
	/// MoreOption entry whose ActivityId matches. If the id appears in both lists, the MoreOption
	/// refresh runs last and decides the panel state.
	/// </summary>
	private void OnGetExchangeCard(GameServer.Response res)
	{
		if (res.Success == false)		{
			UISystem.Instance.OnLoadOK(null);
		} else {
			UISystem.Instance.OnLoadOK(null);
			UserData.Instance.RequestUserInfo();
			for(int i=0;i<res.Data.Count;i++){
				if(res.Data[i]["ActivityId"].ToString()==m_activityId.ToString()){
					ReflashCardExchange(res.Data[i]);
				}
			}
			if(res.Body.Contains("MoreOption")){
				JsonData j=res.Body["MoreOption"];
				for(int i=0;i<j.Count;i++){
					if(j[i]["ActivityId"].ToString()==m_activityId.ToString()){
						ReflashCardExchange(j[i], true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Marks the grid child whose id matches as selected and all others as unselected, and takes
	/// m_Status from the matching condition's status. Every grid child needs a CardMaterialItem; if
	/// several conditions share the id, the last one wins.
	/// </summary>
	public void OnChangeMateria(string _cardId)
	{
		this.m_cardId = _cardId;
		for (int i = 0; i < m_materilGrid.transform.childCount; i++)
		{
			CardMaterialItem selectItem = m_materilGrid.transform.GetChild(i).GetComponent<CardMaterialItem>();
			if (selectItem.m_n32ID != _cardId)
			{
				selectItem.UpdataState(false);
			}
			else
			{
				selectItem.UpdataState(true);
				for(int j=0;j<conditionData.Count;j++){
					if(conditionData[j]["CardId"].ToString()==m_cardId){
						m_Status = conditionData[j]["status"].ToString() == "1" ? true : false;
						Common.setGrayColor(m_receiveButton, !m_Status);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Highlights the award items whose goodsId matches and unhighlights the rest.
	/// </summary>
	public void OnChangeGoods(int goodsId)
	{
		this.m_goodsId = goodsId;
		for (int i = 0; i < m_awardItemList.Count; i++)
		{
			if (m_awardItemList[i].m_goodsId != m_goodsId)
			{
				m_awardItemList[i].UpdataState(false);
			}
			else
			{
				m_awardItemList[i].UpdataState(true);
			}
		}
	}
	
	public void ResetGirdPos()
	{
		UIDraggablePanel dragPanel_material = m_materilGrid.GetComponent<UIDraggablePanel>();
		if (dragPanel_material != null)
		{
			dragPanel_material.ResetPosition();
		}
		UIDraggablePanel dragPanel_Award = m_awardGrid.GetComponent<UIDraggablePanel>();
		if (dragPanel_Award != null)
		{
			dragPanel_Award.ResetPosition();
		}
	}
	}
