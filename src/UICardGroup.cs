/*
 * Shows the player's current card group and lets them switch, edit or create one. Loading or
 * refreshing requests the group list through UserData, and the response fills the card and rune
 * panels: slot counts come from the player's level, and the contents come from the default group.
 * Choosing an existing group in the selection box asks the server to make it the default. Choosing
 * the defense entry or the new-group entry opens the set editor instead. m_strNowGroupId holds the
 * last group the server accepted and is copied back into UserData when a request fails. Update
 * rescales the three panels whenever the screen width changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LitJson;

public class UICardGroup : UIWindow
{
	public Dictionary<string, JsonData> m_user_dictProp = new Dictionary<string, JsonData >();
	/// <summary>
	/// Set by setEquipCardsRunes when it gets no group ID, then passed to the contract and
	/// set-editor windows.
	/// </summary>
	bool m_bIsCreateNewGroud = false;
	public UIRuneMain m_UIRuneMain;
	public UICardMain m_UICardMain;
	public UICardUserInfo m_UICardUserInfo;
	public UnityEngine.GameObject m_pobj_Tips;
	/// <summary>
	/// Passed to the editor windows; OnClickCardGroupChg sets 1 for the defense entry and 0
	/// otherwise, and OnGetUserCardGroup copies the confirmed group's Type.
	/// </summary>
	int m_GroupType = 0;
	/// <summary>
	/// Last group ID accepted as default, used to roll back UserData's DefaultGroup after a failed
	/// request.
	/// </summary>
	string m_strNowGroupId = null;
	/// <summary>
	/// Starts at 0, so the first Update always runs a layout pass.
	/// </summary>
	int m_nWidthRecord = 0;
	LitJson.JsonData data;

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		op.resetSprite = true;
		// Takes the stored default as already confirmed before asking for the group list.
		m_strNowGroupId = UserData.Instance.Info.DefaultGroup;
		OnGUIGetCardGroup ();
		m_UICardUserInfo.updateUserInfo ();
	}

	protected override void OnRefresh(UISystem.Navigation op)
	{
		m_pobj_Tips.gameObject.SetActive(false);
		op.startLoading = true;
		// If DefaultGroup was changed elsewhere since the last confirmed value, the server is told
		// first; success adopts it, failure restores the confirmed ID, and both paths reload the
		// groups.
		if (!string.IsNullOrEmpty(UserData.Instance.Info.DefaultGroup) && !UserData.Instance.Info.DefaultGroup.Equals(m_strNowGroupId))
		{
			WWWForm form = new WWWForm();
			form.AddField("GroupId", UserData.Instance.Info.DefaultGroup);
			GameServer.Instance.Request("card.php?do=SetDefalutGroup", form, (ret) =>
				{
					if(ret.Success)
					{
						m_strNowGroupId = UserData.Instance.Info.DefaultGroup;
						OnGUIGetCardGroup ();
					}
					else
					{
						UserData.Instance.Info.DefaultGroup = m_strNowGroupId;
						OnGUIGetCardGroup ();
					}
				});
		}
		else
		{
			OnGUIGetCardGroup ();
		}
	}

	private void OnGUIExitGardGroup()
	{
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickButtonBack);
		UISystem.Instance.Backward(gameObject);
	}

	private void OnGUIShowGroupSet()
	{
		if (GuideSystem.Guide_1_5) 
		{
			UISystem.Instance.DestroyGuideDialog ();
			GuideSystem.Guide_1_5 = false;
		}
		showCardsRunesSet (true);
	}

	private void OnGUIShowRunesSet()
	{
		showCardsRunesSet (false);
	}

	private void OnExpAdd()
	{
		GameServer.Instance.Request("prop.php?do=GetUserProps",null, OnNetGetUserProps);
	}
	void OnNetGetUserProps(GameServer.Response res)
	{
		Singleton<AlbumData>.Instance.ResetUserPropData(res.Body);
		PropData rPropData = Singleton<PropDataBase>.Instance.GetPropDataForID("100000");
		var data = new LitJson.JsonData();
		// Stays empty when the player owns none of this prop, and the box callback then shows "0".
		string stock = "";
		data["Name"] = rPropData.Name;
		data["Description"] = rPropData.Description;
		data["PropId"] = rPropData.PropId;
		data["Type"] =rPropData.Type ;
		data["Price"] = rPropData.Price;
		var userPropData = Singleton<AlbumData>.Instance.FindPropDataByIdInUser("100000");
		if(userPropData!=null)
		{
			stock = userPropData["Cnt"].ToString();
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeMultiBoxPrefab", (box) =>
			{
				if(stock=="")
				{
					stock = "0";
				}
				box.GetComponent<PropConsumeMultiBox>().Init(data, stock);
			});
	}

	private void OnContract()
	{
		UISystem.Instance.CreateWindow("GUI/CardGroup/ContractInterface", (layer) =>
		{
			ContractInterface contractInterface = layer.GetComponent<ContractInterface>();
			contractInterface.IsCreateNewGroud = m_bIsCreateNewGroud;
			contractInterface.Init(true, NowGroupId, m_GroupType, "", "", "");
		});
	}

	private void OnGUIShowCardGroupChg()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", (layer) =>
		{
			SelectGroup selGroupBox = layer.GetComponent<SelectGroup> ();
			selGroupBox.ShowChangeName (true);
			if (UserData.Instance.Info.Level >= 11) 
			{
				// The defense entry is listed only from level 11 on, with id -1 when no defense
				// group is stored.
				int self = string.IsNullOrEmpty(UserData.Instance.CardGroup.defenseGroupId)?-1:int.Parse(UserData.Instance.CardGroup.defenseGroupId);
				selGroupBox.AddElement (UserCardGroups.defenseGroupNameId, self, true, new Color(1f,0.6666667f,0.1764706f,1.0f));
			}

			string [] ids = UserData.Instance.CardGroup.GetUserCardGroupIDs ();
			for(int i = 0; i < ids.Length; i++) 
			{
				var user_card_group = UserData.Instance.CardGroup.GetUserCardGroup (ids[i]);
				selGroupBox.AddElement (user_card_group.Name, int.Parse(ids[i]), false);
			}
			// A "createNewCardGroup" entry with id 0 is added only below the level's limit; for
			// example, a limit of 3 and 2 groups adds it.
			int groupCount = UserInfo.CardGroupNumThatLevel (UserData.Instance.Info.Level);
			if (ids.Length < groupCount)
				selGroupBox.AddElement ("createNewCardGroup", 0 , true, new Color(1f,0.6666667f,0.1764706f,1.0f));
			int nSelectId;
			// nSelectId stays 0 when DefaultGroup is empty or not a number.
			int.TryParse(UserData.Instance.Info.DefaultGroup, out nSelectId);
			selGroupBox.setSelectElement (nSelectId);
			selGroupBox.ShowGroup (OnClickCardGroupChg);
		});
	}

	private void OnClickCardGroupChg(int id)
	{
		// Both id -1 and the stored defense group's id mean the defense type.
		if (id == -1 ||(!string.IsNullOrEmpty(UserData.Instance.CardGroup.defenseGroupId) && id == int.Parse (UserData.Instance.CardGroup.defenseGroupId)))
			m_GroupType = 1;
		else
			m_GroupType = 0;
		// For an existing group, loading is ended on either reply, but the confirmed ID, the
		// default, the slots and the user info change only on success.
		if (UserData.Instance.CardGroup.GetUserCardGroup (id.ToString ()) != null) {
			UISystem.Instance.StartLoading (this.gameObject);
			WWWForm form = new WWWForm ();
			form.AddField ("GroupId", id);
			GameServer.Instance.Request ("card.php?do=SetDefalutGroup", form, (ret) => {
				UISystem.Instance.OnLoadOK (this.gameObject);
				if (ret.Success) {
					m_strNowGroupId = id.ToString ();
					UserData.Instance.Info.DefaultGroup = id.ToString ();
					setEquipCardsRunes (id.ToString ());
					m_UICardUserInfo.updateAck ();
				}
			}
			);
			return;
		}

		// With no stored group for this id, the slots are emptied and m_bIsCreateNewGroud is set;
		// the defense type opens the editor only after an info box closes.
		setEquipCardsRunes (null);
		if (m_GroupType == 1) {
			UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer) {
				AlphaBox ab = layer.GetComponent<AlphaBox> ();
				ab.Init ("", "dialog_sclose");
				ab.setInfoText (LanguageSystem.Instance.IDTable.GetUIString ("对战卡组介绍"));
				ab.SetCallback ((int ret) => {
					showCardsRunesSet (true);
				});
			});
		} else
			showCardsRunesSet (true);
	}

	private void OnGUIGetCardGroup()
	{
		// Only issues the request; the group data is kept by UserData.
		UserData.Instance.RequestUserCardGroup ();
	}

	private void OnGetUserCardGroup(GameServer.Response ret)
	{
		// On failure, loading ends, the window goes back and DefaultGroup returns to the confirmed
		// ID.
		if(!ret.Success)
		{
			UISystem.Instance.OnLoadOK(gameObject);
			UISystem.Instance.Backward(gameObject);
			UserData.Instance.Info.DefaultGroup = m_strNowGroupId;
			return;
		}
		// The type comes from the confirmed group, while the slots are filled from UserData's
		// DefaultGroup.
		m_GroupType = UserData.Instance.CardGroup.GetUserCardGroup (m_strNowGroupId).Type;
		setEquipCardsRunes(UserData.Instance.Info.DefaultGroup);
		m_UICardUserInfo.updateAck ();
		UISystem.Instance.OnLoadOK(gameObject);
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterCardRuneGroup);
	}

	private void showCardsRunesSet(bool bShowCards)
	{
		UISystem.Instance.CreateWindow("GUI/CardGroup/CardsRunesSet", (layer) =>
		{
			UICardsRunesSet cardsRunesSet = layer.GetComponent<UICardsRunesSet>();
			cardsRunesSet.IsCreateNewGroud = m_bIsCreateNewGroud;
			cardsRunesSet.Init(bShowCards, NowGroupId, m_GroupType, "", "", "");
		});
	}

	public void OnGUIUpdateCardGroup()
	{
	}


	//!< 当前卡组ID
	public string NowGroupId
	{
		get
		{
			return m_strNowGroupId;
		}
		set
		{
			m_strNowGroupId = value;
		}
	}

	/// <summary>
	/// Locks every slot first, because setMaxEquipNum only unlocks; EquipCard then fills the first
	/// unlocked empty slot. Cards come from groupID, runes from UserData's current DefaultGroup.
	/// </summary>
	void setEquipCardsRunes(string groupID)
	{
		DebugLog.Log("      --: " + groupID);
		m_UICardMain.cleanEquipCards ();
		m_UIRuneMain.cleanEquipRunes ();
		int cardNum = UserInfo.CardSlotThatLevel (UserData.Instance.Info.Level);
		int cardNextLevel = UserInfo.CardNextSlotLevel (UserData.Instance.Info.Level);
		m_UICardMain.setMaxEquipNum (cardNum, cardNextLevel);

		int runeNum = UserInfo.RuneSlotThatLevel (UserData.Instance.Info.Level);
		int runeNextLevel = UserInfo.RuneNextSlotLevel (UserData.Instance.Info.Level);
		m_UIRuneMain.setMaxEquipNum (runeNum, runeNextLevel);
		// A null or empty ID leaves every unlocked slot empty, for a new group.
		if (string.IsNullOrEmpty (groupID)) {
			m_bIsCreateNewGroud = true;
			return;
		} else	
			m_bIsCreateNewGroud = false;

		var cardConfig = UserData.Instance.CardGroup.GetUserCardGroup (groupID).GetUserCardIDs (false);
		for (int i = 0; i < cardConfig.Length; i++) {
			m_UICardMain.EquipCard (cardConfig [i]);
		}

		var runeConfig = UserData.Instance.CardGroup.GetUserCardGroup (UserData.Instance.Info.DefaultGroup).GetUserRuneIDs ();
		for (int i = 0; i < runeConfig.Length; i++) {
			m_UIRuneMain.EquipRune (runeConfig [i]);
		}
	}

	void Update()
	{
		base.Update ();
		// Layout runs only when the width changes.
		if (Screen.width == m_nWidthRecord)
			return;
		m_nWidthRecord = Screen.width;
		// Height over width above 0.59375 scales to 0.9: 1024x768 gives 0.75, so 0.9; 1920x1080
		// gives 0.5625, so 1.0.
		float ratio = Screen.height / (float)Screen.width;

		ratio = (ratio > 0.59375f)? 0.9f : 1.0f;
		m_UICardUserInfo.ChangeLayout (ratio);
		m_UICardMain.ChangeLayout (ratio);
		m_UIRuneMain.ChangeLayout (ratio);
	}
}
