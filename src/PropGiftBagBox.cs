/*
 * A window that lists the rewards of a gift-bag prop, or previews a map stage's rewards, and for
 * gift bags lets the player open one or ten. The prop path starts at Init, which picks the buttons
 * and asks the server for the bag contents; OnRewardnfo then builds one reward item per award
 * under the grid. The stage path starts at Init_stageUi and builds items in _onRewardStageUi.
 * Items report a chosen index through SelectRewardId, and the receive handlers send a consume
 * request whose reply closes the window and shows the awards.
 */
using System.Threading.Tasks;
using LitJson;
using UnityEngine;
using DG.Tweening;

public class PropGiftBagBox : UIWindow {
	public UILabel m_labTitle;
	public UILabel m_labTips;
	public GameObject m_pobjRewardsItem;
	public UIGrid m_grid;
	public UIDraggablePanel m_drgpanelItems;
	public GameObject[] m_pobjBtnType;
	private int propID;
	private string type;
	/// <summary>
	/// -1 means no reward has been chosen yet. While it stays -1, OnClickReceiveRewards sends
	/// nothing for bag types other than "3".
	/// </summary>
	private int selectRewardIndex = -1;
	/// <summary>
	/// Open type 1 shows buttons 0 and 2 on the prop path and button 0 on the stage path; any other
	/// value shows only button 1.
	/// </summary>
	private int openType;
	private WarehouseItem.Refresh refresh;
	private float lastClickedTime;
	/// <summary>
	/// Zero until a receive request succeeds. The receive handlers send only while it is at or
	/// below zero.
	/// </summary>
	private float _lastClickedTime;
	private JsonData ReceiveRewardDate;

	protected override void OnLoad (UISystem.Navigation op) {
		op.transparent = true;
		op.startTransferEffect=false;
	}


	public void Init (JsonData data, int OpenType, WarehouseItem.Refresh _refresh) {

		refresh = _refresh;
		openType = OpenType;
		JsonData propData = Singleton<AlbumData>.Instance.FindPropDataByIdInUser (data["PropId"].ToString ());
		if (OpenType == 1) {
			m_pobjBtnType[0].SetActive (true);
			m_pobjBtnType[1].SetActive (false);
			m_pobjBtnType[2].SetActive (true);
			if (propData != null) {
				// The ten-at-once button stays visible but is enabled only when the player holds
				// at least 10 of this prop. With no record of the prop it keeps its prefab state.
				m_pobjBtnType[2].transform.GetComponent<UIButton> ().isEnabled = int.Parse (propData["Cnt"].ToString ()) >= 10;
			}

		} else {
			m_pobjBtnType[0].SetActive (false);
			m_pobjBtnType[1].SetActive (true);
			m_pobjBtnType[2].SetActive (false);
		}
		m_labTitle.text = data["Name"].ToString ();
		WWWForm form = new WWWForm ();
		propID = int.Parse (data["PropId"].ToString ());
		form.AddField ("PropId", propID);
		// The reply arrives in OnRewardnfo, which fills the grid and stores the bag type that the
		// receive handlers read.
		GameServer.Instance.Request ("prop.php?do=GetUserFixedPropInfo", form, OnRewardnfo);
	}

	public void Init_stageUi (int level, int stageid, int OpenType, bool nightmare, bool isSeason, string DLCType) {
		m_labTips.gameObject.SetActive (false);
		m_labTitle.text = LanguageSystem.Instance.IDTable.GetUIString ("RewardPreview");
		openType = OpenType;
		if (OpenType == 1) {
			m_pobjBtnType[0].SetActive (true);
			m_pobjBtnType[1].SetActive (false);
		} else {
			m_pobjBtnType[0].SetActive (false);
			m_pobjBtnType[1].SetActive (true);
		}
		m_pobjBtnType[2].SetActive (false);
		WWWForm form = new WWWForm ();
		form.AddField ("MapStageDetailId", stageid);
		form.AddField ("Level", level);
		// Nightmare takes priority over season. Among season stages, DLCType "2" goes to the base
		// season endpoint and any other value to the DLC one.
		if (nightmare) {
			GameServer.Instance.Request ("mapstagehard.php?do=GetMapAwardInfos", form, _onRewardStageUi);
		} else if (isSeason) {
			if (DLCType == "2") {
				GameServer.Instance.Request ("seasonmapstage.php?do=GetMapAwardInfos", form, _onRewardStageUi);
			} else {
				GameServer.Instance.Request ("seasonmapstagedlc.php?do=GetMapAwardInfos", form, _onRewardStageUi);
			}
		} else {
			GameServer.Instance.Request ("mapstage.php?do=GetMapAwardInfos", form, _onRewardStageUi);
		}

	}

	private void _onRewardStageUi (GameServer.Response res) {
		if (!res.Success) {
			UISystem.Instance.Backward (gameObject);//跳转到上一级界面
			return;
		}
		// Each award becomes a copy of the item prefab, parented to the grid, reset to unit scale
		// and the origin, and named by its index, so the grid's Reposition call can lay them out.
		for (int i = 0; i < res.Data["Award"].Count; i++) {
			GameObject item = Instantiate (m_pobjRewardsItem);
			item.transform.parent = m_grid.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3 (0f, 0f, 0f);
			item.name = i.ToString ();
			item.GetComponent<PropGiftBagBoxRewards> ().m_texFiexd.gameObject.SetActive (true);
			item.GetComponent<PropGiftBagBoxRewards> ().Init (res.Data["Award"][i], type, i, propID, SelectRewardId, openType);
		}
		m_grid.Reposition ();
	}

	private void OnRewardnfo (GameServer.Response res) {
		if (!res.Success) {
			UISystem.Instance.Backward (gameObject);//跳转到上一级界面
			return;
		}
		m_labTips.text = res.Data["PropDesc"].ToString ();
		type = res.Data["Type"].ToString ();
		// Types "3" and "5" list fixed awards and then random ones, and keep button 2 for open
		// type 1; other types list only fixed awards and hide button 2.
		if (type == "3" || type == "5")//3-固定和随机  5-大礼宝箱
        {
			for (int i = 0; i < res.Data["FixedAward"].Count; i++) {
				GameObject item = Instantiate (m_pobjRewardsItem);
				item.transform.parent = m_grid.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = new Vector3 (0f, 0f, 0f);
				item.name = i.ToString ();
				item.GetComponent<PropGiftBagBoxRewards> ().m_texFiexd.gameObject.SetActive (true);
				item.GetComponent<PropGiftBagBoxRewards> ().Init (res.Data["FixedAward"][i], type, i, propID, SelectRewardId, openType);
			}
			for (int i = 0; i < res.Data["RandomAward"].Count; i++) {
				GameObject item = Instantiate (m_pobjRewardsItem);
				item.transform.parent = m_grid.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = new Vector3 (0f, 0f, 0f);
				// Random items are named after the fixed ones, so with 2 fixed and 3 random awards
				// the names run from 0 to 4. Init still receives the index within the random list,
				// 0 to 2.
				item.name = (i + res.Data["FixedAward"].Count).ToString ();
				item.GetComponent<PropGiftBagBoxRewards> ().m_texRandom.gameObject.SetActive (true);
				item.GetComponent<PropGiftBagBoxRewards> ().Init (res.Data["RandomAward"][i], type, i, propID, SelectRewardId, openType);

			}
			if (openType == 1) {
				m_pobjBtnType[2].SetActive (true);
			}
			m_grid.Reposition ();
		} else {
			for (int i = 0; i < res.Data["FixedAward"].Count; i++) {
				GameObject item = Instantiate (m_pobjRewardsItem);
				item.transform.parent = m_grid.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = new Vector3 (0f, 0f, 0f);
				item.name = i.ToString ();
				if (openType == 1) {
					// With open type 1, this layout uses a row height of 185.
					m_grid.cellHeight = 185;
				}
				item.GetComponent<PropGiftBagBoxRewards> ().Init (res.Data["FixedAward"][i], type, i, propID, SelectRewardId, openType);
			}
			m_pobjBtnType[2].SetActive (false);
			m_grid.Reposition ();
		}
	}

	void OnClickClose () {
		UISystem.Instance.Backward (gameObject);
	}

	void OnClickSure () {
		UISystem.Instance.Backward (gameObject);
	}

	private void SelectRewardId (int index) {
		// Reward items call this with the index they received in Init; for random items, that
		// index counts within the random list.
		selectRewardIndex = index;
	}
	//点击领取
	public void OnClickReceiveRewards () {
		// Consumes one bag. Bag types other than "3" must also send the chosen reward index, and
		// without a choice nothing is sent.
		if (_lastClickedTime <= 0f) {
			WWWForm form = new WWWForm ();
			form.AddField ("PropIdConsume", propID);
			form.AddField ("PropNumConsume", 1);
			if (type != "3") {
				if (selectRewardIndex == -1) {
					return;
				}
				form.AddField ("PropFixedIndexConsume", selectRewardIndex);
			}
			GameServer.Instance.Request ("prop.php?do=ConsumeUserPropByType", form, OnGetRewards);
		}
	}

	//点击领取
	public void OnClickReceiveRewardsForTen () {
		if (_lastClickedTime <= 0f) {
			WWWForm form = new WWWForm ();
			form.AddField ("PropIdConsume", propID);
			// Ten bags are consumed at once, with no reward index.
			form.AddField ("PropNumConsume", 10);
			GameServer.Instance.Request ("prop.php?do=ConsumeUserPropByType", form, OnGetRewards);
		}
	}

	private void OnGetRewards (GameServer.Response res) {
		if (!res.Success)
			return;

		// Set to 1 minus the frame time, which stays above zero for any frame shorter than a
		// second, so both receive handlers ignore later clicks on this instance.
		_lastClickedTime = 1.0f;
		_lastClickedTime -= Time.deltaTime;

		// Kept in a field that the award box's setup callback reads.
		ReceiveRewardDate = res.Data["Award"];

		// The window goes back before the award box opens and before the warehouse refresh runs.
		UISystem.Instance.Backward (gameObject);
		
		UserData.Instance.RequestUserInfo();

		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward",UILayer.ZOrder.Layer_MessageBox_Medium,(box)=>{
			box.GetComponent<SeasonReceiveAward>().Init(ReceiveRewardDate);
		});
		
		if (refresh != null) {
			refresh (1);
		}
	}

	/// <summary>
	/// Loads the window prefab; the result is null if the created window is not a PropGiftBagBox.
	/// </summary>
	public static async Task<PropGiftBagBox> Create () {
		var instance = await UISystem.Instance.CreateWindow ("GUI/CommonWindows/PropInfoBox/PropGiftBagBoxPrefab") as PropGiftBagBox;
		return instance;
	}
}
