/*
 * Runs the arena hall screen. On load and on refresh it asks the server to enter the hall, stores
 * the returned deck groups in UserData, fills the card and rune slots from the default group and
 * shows the fight statistics. From here the player can edit decks, switch between up to four
 * groups, look for an opponent, buy battles or reset the group. Every server request here opens a
 * loading state, and its callback closes it with OnLoadOK before checking success.
 */
using LitJson;
using System;
using UnityEngine;

public class ArenakingArenaHall : UIWindow
{
	public UIRuneMain m_UIRuneMain;

	public UICardMain m_UICardMain;

	public UILabel m_LabelCash;

	private JsonData m_UserFightInfoData;

	/// <summary>
	/// True after setEquipCardsRunes got a null or empty group id; showCardsRunesSet then opens the
	/// editor with an empty id instead of NowGroupId.
	/// </summary>
	private bool m_bIsCreateNewGroud;

	private string m_strNowGroupId;

	/// <summary>
	/// Labels for the deck slots in the group picker; the array length fixes how many slots the
	/// picker lists.
	/// </summary>
	private string[] g_szCardGroupTxtKey = new string[4]
	{
		"第一卡组",
		"第二卡组",
		"第三卡组",
		"第四卡组"
	};

	public StringIDLabel m_SLabelGetCardNum;

	public StringIDLabel m_SLabelRank;

	public StringIDLabel m_SLabelScore;

	public StringIDLabel m_SLabelWinNum;

	public StringIDLabel m_SLabelLostNum;

	/// <summary>
	/// Price of the next battle purchase, read from the fight info and replaced by NextCash after
	/// each purchase.
	/// </summary>
	private int m_nBuyBattlesCash;

	private int m_nResetGroupCash;

	/// <summary>
	/// Copy of FightCount; at 5 or more the recovery countdown is hidden.
	/// </summary>
	private int m_nFightCount;

	public TimeCountdown m_CDTime;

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
	/// op.startLoading is set because EnterSelect reports completion with OnLoadOK.
	/// </summary>
	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		WWWForm form = new WWWForm();
		GameServer.Instance.Request("arenaking.php?do=EnterArenaHall", form, EnterSelect);
	}

	protected override void OnRefresh(UISystem.Navigation op)
	{
		op.startLoading = true;
		m_LabelCash.text = UserData.Instance.Info.Cash.ToString();
		WWWForm form = new WWWForm();
		GameServer.Instance.Request("arenaking.php?do=EnterArenaHall", form, EnterSelect);
	}

	public void Init(JsonData data)
	{
		m_UserFightInfoData = data;
		m_LabelCash.text = UserData.Instance.Info.Cash.ToString();
	}

	/// <summary>
	/// Groups and default id are stored in UserData first, because setEquipCardsRunes reads the
	/// groups back from UserData.Instance.ArenaKingCardGroup. A failed request sends the window
	/// back.
	/// </summary>
	private void EnterSelect(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			UserData.Instance.setArenakingCardGroup(ret.Data["DefaultGroupId"].ToString(), ret.Data["Groups"]);
			m_strNowGroupId = UserData.Instance.Info.DefaultGroup;
			setEquipCardsRunes(UserData.Instance.Info.DefaultGroup);
			setUserFightInfo(ret.Data["UserFightInfo"]);
		}
		else
		{
			OnGUICancel();
		}
	}

	private void OnGUICancel()
	{
		UISystem.Instance.Backward(base.gameObject);
	}

	/// <summary>
	/// Clears both slot rows, allows 10 cards and 4 runes with a cost cap of 100 each, and hooks
	/// the click handlers, then fills the slots from the group. A null or empty id leaves the slots
	/// empty and sets m_bIsCreateNewGroud.
	/// </summary>
	private void setEquipCardsRunes(string groupID)
	{
		m_UICardMain.cleanEquipCards();
		m_UIRuneMain.cleanEquipRunes();
		int maxLimitNum = 10;
		int maxCostNum = 100;
		m_UICardMain.setMaxEquipNum(maxLimitNum, maxCostNum);
		m_UICardMain.onClick = onGUIClickEquipedCard;
		maxLimitNum = 4;
		maxCostNum = 100;
		m_UIRuneMain.setMaxEquipNum(maxLimitNum, maxCostNum);
		m_UIRuneMain.onClick = onGUIClickEquipedRune;
		if (string.IsNullOrEmpty(groupID))
		{
			m_bIsCreateNewGroud = true;
			return;
		}
		m_bIsCreateNewGroud = false;
		string[] userCardIDs = UserData.Instance.ArenaKingCardGroup.GetUserCardGroup(groupID).GetUserCardIDs(isRandom: false);
		for (int i = 0; i < userCardIDs.Length; i++)
		{
			m_UICardMain.EquipCard(userCardIDs[i]);
		}
		// Runes come from the group named by Info.DefaultGroup; OnClickCardGroupChg updates that
		// value before calling here.
		string[] userRuneIDs = UserData.Instance.ArenaKingCardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserRuneIDs();
		for (int j = 0; j < userRuneIDs.Length; j++)
		{
			m_UIRuneMain.EquipRune(userRuneIDs[j]);
		}
	}

	/// <summary>
	/// Reuses one single-element args array for each label. WarZone becomes a UI string key, e.g. 3
	/// gives "warzone_3". The lost-number label shows FightCount. A non-numeric count, price or
	/// countdown value makes int.Parse throw.
	/// </summary>
	private void setUserFightInfo(JsonData data)
	{
		string[] args = new string[1]
		{
			data["ExtraCount"].ToString()
		};
		m_SLabelGetCardNum.Format(args);
		string warZoneName = LanguageSystem.Instance.IDTable.GetUIString("warzone_" + data["WarZone"].ToString());
		args[0] = warZoneName;
		m_SLabelRank.Format(args);
		args[0] = data["Win"].ToString();
		m_SLabelWinNum.Format(args);
		args[0] = data["FightCount"].ToString();
		m_nFightCount = int.Parse(data["FightCount"].ToString());
		m_SLabelLostNum.Format(args);
		m_nBuyBattlesCash = int.Parse(data["BuyBattlesCash"].ToString());
		m_nResetGroupCash = int.Parse(data["ResetCash"].ToString());
		m_CDTime.setTime(int.Parse(data["RecoverCD"].ToString()));
		// The countdown's parent is hidden at FightCount 5 or more and shown below, e.g. 4 shows
		// it.
		if (m_nFightCount >= 5)
		{
			m_CDTime.transform.parent.gameObject.SetActive(value: false);
		}
		else
		{
			m_CDTime.transform.parent.gameObject.SetActive(value: true);
		}
	}

	private void OnGUIShowGroupSet()
	{
		showCardsRunesSet(bShowCards: true);
	}

	private void OnGUIShowRunesSet()
	{
		showCardsRunesSet(bShowCards: false);
	}

	/// <summary>
	/// Shows card details with a configure-deck button; closing with that button opens the editor
	/// on its card page. The season comes from the open UIArenakingEnterGame window.
	/// </summary>
	private async void onGUIClickEquipedCard(string cardId)
	{
		CardRuneDetailsWindow.Options o = new CardRuneDetailsWindow.Options();
		o.btnUp = CardRuneDetailsWindow.ButtonType.ConfigureDeck;
		o.btnDown = CardRuneDetailsWindow.ButtonType.Hide;
		o.seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season;
		o.spellDescSpecialMode = true;

		(await CardRuneDetailsWindow.ShowUserCard(cardId, o)).onClosed += delegate(CardRuneDetailsWindow.ButtonType btn)
		{
			if (btn == CardRuneDetailsWindow.ButtonType.ConfigureDeck)
			{
				showCardsRunesSet(bShowCards: true);
			}
		};
	}

	private async void onGUIClickEquipedRune(string runeId)
	{
		CardRuneDetailsWindow.Options o = new CardRuneDetailsWindow.Options();
		o.btnUp = CardRuneDetailsWindow.ButtonType.ConfigureDeck;
		o.btnDown = CardRuneDetailsWindow.ButtonType.Hide;
		o.seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season;
		o.spellDescSpecialMode = true;

		(await CardRuneDetailsWindow.ShowUserRune(runeId, o)).onClosed += delegate(CardRuneDetailsWindow.ButtonType btn)
		{
			if (btn == CardRuneDetailsWindow.ButtonType.ConfigureDeck)
			{
				showCardsRunesSet(bShowCards: false);
			}
		};
	}

	/// <summary>
	/// bShowCards picks the card or rune page. NowGroupId is read inside the callback, when the
	/// editor has been created.
	/// </summary>
	private void showCardsRunesSet(bool bShowCards)
	{
		UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingConfigureCard", delegate(UIWindow layer)
		{
			UIArenakingConfigureCard configureWindow = layer.GetComponent<UIArenakingConfigureCard>();
			string strGroupId = NowGroupId;
			if (m_bIsCreateNewGroud)
			{
				strGroupId = "";
			}
			configureWindow.Init(bShowCards, strGroupId, true);
		});
	}

	private void OnGetCard()
	{
		UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingGetCard", delegate(UIWindow layer)
		{
			UIArenakingGetCard getCardWindow = layer.GetComponent<UIArenakingGetCard>();
			getCardWindow.Init(m_UserFightInfoData, true);
		});
	}

	/// <summary>
	/// Slot i is paired with the i-th id from GetUserCardGroupIDs, and slots without a group get id
	/// 0. For example, groups "7" and "9" give 7, 9, 0, 0. Ids past the slot count are not listed,
	/// and each listed id must be numeric for int.Parse.
	/// </summary>
	private void OnGUIShowCardGroupChg()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
		{
			SelectGroup picker = layer.GetComponent<SelectGroup>();
			int slotCount = g_szCardGroupTxtKey.Length;
			string[] userCardGroupIDs = UserData.Instance.ArenaKingCardGroup.GetUserCardGroupIDs();
			int groupIdIndex = 0;
			int i = 0;
			for (; i < slotCount; i++)
			{
				if (groupIdIndex < userCardGroupIDs.Length)
				{
					picker.AddElement(g_szCardGroupTxtKey[i], int.Parse(userCardGroupIDs[groupIdIndex]));
				}
				else
				{
					picker.AddElement(g_szCardGroupTxtKey[i], 0);
				}
				groupIdIndex++;
			}
			// A DefaultGroup that is not a number (no default group) selects id 0.
			int nSelectId;
			int.TryParse(UserData.Instance.Info.DefaultGroup, out nSelectId);
			picker.setSelectElement(nSelectId);
			picker.ShowGroup(OnClickCardGroupChg);
		});
	}

	/// <summary>
	/// An id that has a group is sent to the server. On success it becomes the current group and
	/// UserData's default, and the slots are rebuilt. An id with no group clears the slots and
	/// flags a new group without contacting the server.
	/// </summary>
	private void OnClickCardGroupChg(int id)
	{
		if (UserData.Instance.ArenaKingCardGroup.GetUserCardGroup(id.ToString()) != null)
		{
			UISystem.Instance.StartLoading(base.gameObject);
			WWWForm form = new WWWForm();
			form.AddField("GroupId", id);
			GameServer.Instance.Request("arenaking.php?do=SwitchGroup", form, delegate(GameServer.Response ret)
			{
				UISystem.Instance.OnLoadOK(base.gameObject);
				if (ret.Success)
				{
					m_strNowGroupId = id.ToString();
					UserData.Instance.Info.DefaultGroup = id.ToString();
					setEquipCardsRunes(id.ToString());
				}
			});
		}
		else
		{
			setEquipCardsRunes(null);
		}
	}

	/// <summary>
	/// If the default group exists and HaveNullSkillNew is true, the player must confirm first. A
	/// missing group or false opens the opponent window directly.
	/// </summary>
	private void OnGetOpponent()
	{
		if (UserData.Instance.ArenaKingCardGroup.GetUserCardGroup(UserData.Instance.ArenaKingCardGroup.DefaultGroup)?.HaveNullSkillNew() == true)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
			{
				AgreeCancelBox confirmBox = layer.GetComponent<AgreeCancelBox>();
				confirmBox.Init("pvpNoDeploySkillTips");
				confirmBox.SetCallback(delegate(int ret)
				{
					if (ret == 1)
					{
						UISystem.Instance.CreateWindow("GUI/Arenaking/GetOpponent");
					}
				});
			});
		}
		else
		{
			UISystem.Instance.CreateWindow("GUI/Arenaking/GetOpponent");
		}
	}

	/// <summary>
	/// Shows the current price and sends the purchase only when the box returns 1.
	/// </summary>
	private void OnBuyBattlesCash()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
		{
			AgreeCancelBox confirmBox = layer.GetComponent<AgreeCancelBox>();
			confirmBox.Init("buyPvpBattlesTips$0");
			string[] args = new string[1]
			{
				m_nBuyBattlesCash.ToString()
			};
			confirmBox.Format(args);
			confirmBox.SetCallback(delegate(int ret)
			{
				if (ret == 1)
				{
					NetSBuyBattles();
				}
			});
		});
	}

	private void NetSBuyBattles()
	{
		UISystem.Instance.StartLoading(base.gameObject);
		WWWForm form = new WWWForm();
		GameServer.Instance.Request("arenaking.php?do=BuyBattles", form, NetRFreshSkill);
	}

	/// <summary>
	/// The local deduction must use the shown price before NextCash replaces it. For example, cash
	/// 300 and price 50 leave 250. FightCount then rises by one and the countdown rule is applied
	/// again, so 4 becomes 5 and hides it.
	/// </summary>
	private void NetRFreshSkill(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			UserData.Instance.Info.Cash -= m_nBuyBattlesCash;
			m_nBuyBattlesCash = int.Parse(ret.Data["NextCash"].ToString());
			m_LabelCash.text = UserData.Instance.Info.Cash.ToString();
			string[] args = new string[1]
			{
				(m_nFightCount + 1).ToString()
			};
			m_SLabelLostNum.Format(args);
			m_nFightCount++;
			if (m_nFightCount >= 5)
			{
				m_CDTime.transform.parent.gameObject.SetActive(value: false);
			}
			else
			{
				m_CDTime.transform.parent.gameObject.SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// The first box is a general warning and the second shows m_nResetGroupCash; only 1 from both
	/// sends the reset.
	/// </summary>
	private void OnResetGroup()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
		{
			AgreeCancelBox confirmBox = layer.GetComponent<AgreeCancelBox>();
			confirmBox.Init("arenakingresetgroup");
			confirmBox.SetCallback(delegate(int ret)
			{
				if (ret == 1)
				{
					UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer1)
					{
						AgreeCancelBox priceBox = layer1.GetComponent<AgreeCancelBox>();
						priceBox.Init("resetGroup");
						string[] args = new string[1]
						{
							m_nResetGroupCash.ToString()
						};
						priceBox.Format(args);
						priceBox.SetCallback(delegate(int ret1)
						{
							if (ret1 == 1)
							{
								NetSResetGroup();
							}
						});
					});
				}
			});
		});
	}

	private void NetSResetGroup()
	{
		UISystem.Instance.StartLoading(base.gameObject);
		WWWForm form = new WWWForm();
		GameServer.Instance.Request("arenaking.php?do=ResetCard", form, NetRResetGroup);
	}

	/// <summary>
	/// Success sets the static UIArenakingEnterGame.m_bUpdateSchedule, leaves the hall and requests
	/// fresh user info.
	/// </summary>
	private void NetRResetGroup(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			UIArenakingEnterGame.m_bUpdateSchedule = true;
			UISystem.Instance.Backward(base.gameObject);
			UserData.Instance.RequestUserInfo();
		}
	}
}
