/*
 * Window for picking cards or runes from the player's collection, with sort menus and filters for
 * star, card race or rune property, season and an in-deck-only box. Init records the mode and the
 * shared SelectElementData, tells child objects whether cards or runes are shown, asks UserData
 * for the items and hands SelectList two filter callbacks. On a successful response the handlers
 * set the sort on UserData's collections and build the list. Each menu pick writes into
 * SelectElementData and rebuilds through ReShowCardsRunes. SelectList asks OnCanShow and
 * OnCanSelect about each item; these join this window's filters with optional callbacks held in
 * the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectBase : UIWindow
{
	/// <summary>
	/// Which list the window serves: the two card values put it in card mode and the two rune
	/// values in rune mode; the material values also lift the selection cap to unlimited.
	/// </summary>
	public enum InterfaceType
	{
		eCard,
		eCardMaterial,
		eRune,
		eRuneMaterial
	}

	/// <summary>
	/// Delegate type for the end-of-selection callback that Init stores.
	/// </summary>
	public delegate void OnSelectInterfaceEnd(SelectElementData data);

	public SelectList m_SelectList;

	/// <summary>
	/// The window's checkbox; its isChecked state, not the bCheckbox argument, is what OnCanShow
	/// and OnCanSelect pass on to the data's callbacks.
	/// </summary>
	public UICheckbox m_objCheckBox;

	/// <summary>
	/// Select-all box; kept in step with m_bEquipAll, and unchecked by every filter change that
	/// resets the selection.
	/// </summary>
	public UICheckbox m_AllSelect;

	public StringIDLabel m_StrIDCheckBox;

	public StringIDLabel m_stringIDLab2;

	public StringIDLabel m_stringIDLab3;

	public StringIDLabel m_stringIDLab4;

	public StringIDLabel m_stringIDLab5;

	public UILabel m_stringSeasionSelectName;

	/// <summary>
	/// Card mode when true, rune mode when false; Init sets it from the interface type, and every
	/// handler below branches on it.
	/// </summary>
	private bool m_bIsEditCards = true;

	/// <summary>
	/// Shared sort and filter state; the menu handlers write the chosen sort, star, race or
	/// property into it, and setUserCards and setUserRunes read it back.
	/// </summary>
	private SelectElementData m_SelectElementData;

	private bool m_bShowEquipCard;

	private bool m_bShowEquipRune;

	private bool m_bEquipAll;

	/// <summary>
	/// Chosen season id, starting at 0; IsSelectSeason treats -1 as a special case.
	/// </summary>
	private int m_eSelectSeasion;

	private SelectBase.InterfaceType m_InterfaceType;

	private SelectBase.OnSelectInterfaceEnd m_OnSelectInterfaceEnd;

	/// <summary>
	/// Sets fixed text on three labels and marks the navigation as loading; both response handlers
	/// call OnLoadOK whether or not the request succeeded.
	/// </summary>
	protected override void OnLoad(UISystem.Navigation op)
	{
		this.m_stringIDLab2.stringID = "已选择$0张";
		this.m_stringIDLab3.stringID = "仅显示在编卡牌";
		this.m_stringIDLab4.stringID = "单击选择/取消";
		op.startLoading = true;
	}

	/// <summary>
	/// Must run before any list is built: it fixes the mode, the cap and the filter callbacks, then
	/// fires the user card or rune request.
	/// </summary>
	public void Init(SelectElementData sData, bool activeAllSelect, bool activeCheckBox, SelectBase.InterfaceType type, SelectBase.OnSelectInterfaceEnd callback, int _maxSelect = -1, string _maxSelectTips = "")
	{
		this.m_bEquipAll = false;
		this.m_SelectElementData = sData;
		this.m_InterfaceType = type;
		this.m_OnSelectInterfaceEnd = callback;
		// 0 for either card type and 1 for either rune type; the same value picks the mode and the
		// request further down.
		int msgType = (type == SelectBase.InterfaceType.eCard || type == SelectBase.InterfaceType.eCardMaterial) ? 0 : 1;
		// DontRequireReceiver lets child objects that have no OnMsgType handler skip the message
		// without an error.
		base.gameObject.BroadcastMessage("OnMsgType", msgType, SendMessageOptions.DontRequireReceiver);
		// eEquipOne unless a material type below lifts it to eEquipUnlimited.
		SelectList.EquipMaxNum maxNum = SelectList.EquipMaxNum.eEquipOne;
		if (activeAllSelect)
		{
			this.m_AllSelect.gameObject.SetActive(true);
		}
		else
		{
			this.m_AllSelect.gameObject.SetActive(false);
		}
		if (activeCheckBox)
		{
			this.m_objCheckBox.gameObject.SetActive(true);
		}
		else
		{
			this.m_objCheckBox.gameObject.SetActive(false);
		}
		if (type == SelectBase.InterfaceType.eCardMaterial)
		{
			this.m_StrIDCheckBox.stringID = "select_showNotStrengCardOnly";
			maxNum = SelectList.EquipMaxNum.eEquipUnlimited;
		}
		else if (type == SelectBase.InterfaceType.eRuneMaterial)
		{
			this.m_StrIDCheckBox.stringID = "select_showNotStrengRuneOnly";
			maxNum = SelectList.EquipMaxNum.eEquipUnlimited;
		}
		if (msgType == 0)
		{
			this.m_bIsEditCards = true;
			UserData.Instance.RequestUserCards();
			this.m_stringIDLab5.stringID = "卡牌";
		}
		else
		{
			this.m_bIsEditCards = false;
			UserData.Instance.RequestUserRunes();
			this.m_stringIDLab5.stringID = "符文";
		}
		// OnCanShow and OnCanSelect are bound here, so the list consults this window's filters for
		// every item.
		this.m_SelectList.Init(this.m_bIsEditCards, maxNum, this.m_SelectElementData, new SelectList.IsCanSure(this.OnCanShow), new SelectList.IsCanSure(this.OnCanSelect), _maxSelect, _maxSelectTips);
	}

	/// <summary>
	/// Handler for the in-deck-only box; whether or not the flag changed, it clears the select-all
	/// state, since the visible set may differ.
	/// </summary>
	private void OnCheckBox_OnlyEquip(bool ck)
	{
		if (this.m_bShowEquipCard != ck)
		{
			this.m_bShowEquipCard = ck;
			// Rebuilt in the form the flag names (the deck's or all cards). The box's starting
			// state comes before the window has its cards: setUserCards builds the list then.
			if (base.inited)
			{
				this.ReShowCardsRunes();
			}
		}
		this.m_bEquipAll = false;
		this.m_AllSelect.isChecked = false;
	}

	/// <summary>
	/// Acts only on a real change, so setting the box to the state it already has does not reselect
	/// or redraw.
	/// </summary>
	private void OnCheckBox_All(bool ck)
	{
		if (this.m_bEquipAll != ck)
		{
			this.m_bEquipAll = ck;
			// Marks or clears the whole list before it is redrawn.
			this.m_SelectList.SelectAll(this.m_bEquipAll);
			this.m_SelectList.RefreshList();
		}
	}

	/// <summary>
	/// Handler for the user-card response: loading ends first, a failed or erroring response closes
	/// the window through Backward, and a success builds the list.
	/// </summary>
	private void OnGetUserCards(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.NetError || !ret.Success)
		{
			UISystem uiSystem = UISystem.Instance;
			uiSystem.Backward(base.gameObject, null);
		}
		else if (ret.Success)
		{
            // On success the card path waits one tick through NextTick before building the list;
            // the rune handler below builds at once.
            GameClient.Instance.NextTick(delegate
            {
                // The sort must be set on UserData's collections before setUserCards refreshes the
                // list, or the first view would use the old order.
                this.setCardSoft();
                this.setUserCards();
                // Guide event fires only after the list exists and gets the grid's wrapper object.
                Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSelectInterface, this.m_SelectList.m_parentGrid.m_CardLoopIWrapper);
            });
        }
	}

	/// <summary>
	/// Same flow as OnGetUserCards for runes, without the one-tick delay.
	/// </summary>
	private void OnGetUserRunes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.NetError || !ret.Success)
		{
			UISystem uiSystem = UISystem.Instance;
			uiSystem.Backward(base.gameObject, null);
		}
		else if (ret.Success)
		{
			this.setRuneSoft();
			this.setUserRunes();
			Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSelectInterface, this.m_SelectList.m_parentGrid.m_CardLoopIWrapper);
		}
	}

	/// <summary>
	/// Rebuilds the card list from the current flags and filter data, then pushes the star and race
	/// choices to the child widgets.
	/// </summary>
	private void setUserCards()
	{
		SelectList.CardRuneForm cardRuneForm;
		// Deck-only form only for eCard; with eCardMaterial the box never narrows the list to the
		// deck.
		if (this.m_bShowEquipCard && this.m_InterfaceType == SelectBase.InterfaceType.eCard)
		{
			cardRuneForm = SelectList.CardRuneForm.eFormGroup;
		}
		else
		{
			cardRuneForm = SelectList.CardRuneForm.eFormAll;
		}
		// UserData stores one sort key per field, so the direction comes from the UI type here:
		// OrderByHpDown gives true and OrderByHpUp or OrderByGetTime gives false.
		bool descending = this.m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByAttackDown || this.m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByCostDown || this.m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByHpDown || this.m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByLevelDown || this.m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByIdDown;
		this.m_SelectList.RefreshList(cardRuneForm, descending);
		// RequireReceiver makes Unity log an error when no child object handles the message.
		base.gameObject.BroadcastMessage("OnGUIStar", this.m_SelectElementData.m_eCardStar, SendMessageOptions.RequireReceiver);
		base.gameObject.BroadcastMessage("OnGUICardRace", this.m_SelectElementData.m_eCardRace, SendMessageOptions.RequireReceiver);
	}

	/// <summary>
	/// Rune counterpart of setUserCards: form only for eRune, descending for level-down or
	/// star-down, then star and property pushed to children.
	/// </summary>
	private void setUserRunes()
	{
		SelectList.CardRuneForm cardRuneForm;
		if (this.m_bShowEquipRune && this.m_InterfaceType == SelectBase.InterfaceType.eRune)
		{
			cardRuneForm = SelectList.CardRuneForm.eFormGroup;
		}
		else
		{
			cardRuneForm = SelectList.CardRuneForm.eFormAll;
		}
		bool descending = this.m_SelectElementData.m_eRuneSortType == Common.UIRuneSortType.OrderByLevelDown || this.m_SelectElementData.m_eRuneSortType == Common.UIRuneSortType.OrderByStarDown;
		this.m_SelectList.RefreshList(cardRuneForm, descending);
		base.gameObject.BroadcastMessage("OnGUIStar", this.m_SelectElementData.m_eRuneStar, SendMessageOptions.RequireReceiver);
		base.gameObject.BroadcastMessage("OnGUIRuneProperty", this.m_SelectElementData.m_eRuneProperty, SendMessageOptions.RequireReceiver);
	}

	/// <summary>
	/// The OK button just goes back; the picks stay in the list and the shared data.
	/// </summary>
	private void OnGUIClickOk()
	{
		UISystem uiSystem = UISystem.Instance;
		uiSystem.Backward(base.gameObject, null);
	}

	/// <summary>
	/// Shorter card sort menu that adds id order and leaves out cost and level; its pick goes
	/// through OnClickCardSoftConstract.
	/// </summary>
	private void OnClickCardSort()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
		{
			SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
			if (this.m_bIsEditCards)
			{
                selectGroup.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
                selectGroup.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
                selectGroup.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
                selectGroup.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
                selectGroup.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
                selectGroup.AddElement("cardArrange_14", (int)Common.UICardSortType.OrderByIdUp);
                selectGroup.AddElement("cardArrange_15", (int)Common.UICardSortType.OrderByIdDown);
                // Preselects the current sort so the menu opens on the active choice.
                selectGroup.setSelectElement((int)this.m_SelectElementData.m_eCardSortType);
				selectGroup.ShowGroup(new SelectGroup.OnClickElement(this.OnClickCardSoftConstract));
			}
		});
	}

	/// <summary>
	/// Full sort menu for the mode: nine card sorts or five rune sorts, each paired with its own
	/// handler.
	/// </summary>
	private void OnGUIClickSoft()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
		{
			SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
			if (this.m_bIsEditCards)
			{
				selectGroup.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
				selectGroup.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
				selectGroup.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByAttackDown);
				selectGroup.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByHpUp);
				selectGroup.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByHpDown);
				selectGroup.AddElement("cardArrange_9", (int)Common.UICardSortType.OrderByCostUp);
				selectGroup.AddElement("cardArrange_10", (int)Common.UICardSortType.OrderByCostDown);
				selectGroup.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByLevelUp);
				selectGroup.AddElement("cardArrange_3", (int)Common.UICardSortType.OrderByLevelDown);
				selectGroup.setSelectElement((int)this.m_SelectElementData.m_eCardSortType);
				selectGroup.ShowGroup(new SelectGroup.OnClickElement(this.OnClickCardSoftElement));
			}
			else
			{
				selectGroup.AddElement("cardArrange_1", (int)Common.UIRuneSortType.OrderByGetTime);
				selectGroup.AddElement("cardArrange_11", (int)Common.UIRuneSortType.OrderByLevelUp);
				selectGroup.AddElement("cardArrange_12", (int)Common.UIRuneSortType.OrderByLevelDown);
				selectGroup.AddElement("cardArrange_4", (int)Common.UIRuneSortType.OrderByStarUp);
				selectGroup.AddElement("cardArrange_5", (int)Common.UIRuneSortType.OrderByStarDown);
				selectGroup.setSelectElement((int)this.m_SelectElementData.m_eRuneSortType);
				selectGroup.ShowGroup(new SelectGroup.OnClickElement(this.OnClickRuneSoftElement));
			}
		});
	}

	/// <summary>
	/// Card sort pick: ignored in rune mode, otherwise stored, mapped onto UserData by setCardSoft,
	/// then the list is rebuilt.
	/// </summary>
	private void OnClickCardSoftElement(int id)
	{
		if (this.m_bIsEditCards)
		{
			this.m_SelectElementData.m_eCardSortType = (Common.UICardSortType)id;
			this.setCardSoft();
			this.ReShowCardsRunes();
		}
	}

	/// <summary>
	/// Same steps as OnClickCardSoftElement, used by the shorter sort menu.
	/// </summary>
	private void OnClickCardSoftConstract(int id)
	{
		if (this.m_bIsEditCards)
		{
			this.m_SelectElementData.m_eCardSortType = (Common.UICardSortType)id;
			this.setCardSoft();
			this.ReShowCardsRunes();
		}
	}

	/// <summary>
	/// Maps the UI sort, whose up and down variants share one key, onto UserData's Cards and
	/// CardGroup, e.g. OrderByCostDown sets CardSortType.OrderByCost on both.
	/// </summary>
	private void setCardSoft()
	{
        switch (m_SelectElementData.m_eCardSortType)
        {
            case Common.UICardSortType.OrderByAttackUp:
            case Common.UICardSortType.OrderByAttackDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByAttack);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByAttack);
                break;
            case Common.UICardSortType.OrderByHpUp:
            case Common.UICardSortType.OrderByHpDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByHp);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByHp);
                break;
            case Common.UICardSortType.OrderByCostUp:
            case Common.UICardSortType.OrderByCostDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByCost);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByCost);
                break;
            case Common.UICardSortType.OrderByLevelUp:
            case Common.UICardSortType.OrderByLevelDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByLevel);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByLevel);
                break;
            case Common.UICardSortType.OrderByIdUp:
            case Common.UICardSortType.OrderByIdDown:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderById);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderById);
                break;
            // OrderByGetTime and any value not listed fall here; the stored UI type is reset to
            // OrderByGetTime so setUserCards then sorts ascending.
            default:
                UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
                UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByGetTime);
                this.m_SelectElementData.m_eCardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
    }

	/// <summary>
	/// Rune sort pick: ignored in card mode, otherwise stored, applied by setRuneSoft and rebuilt.
	/// </summary>
	private void OnClickRuneSoftElement(int id)
	{
		if (!this.m_bIsEditCards)
		{
			this.m_SelectElementData.m_eRuneSortType = (Common.UIRuneSortType)id;
			this.setRuneSoft();
			this.ReShowCardsRunes();
		}
	}

	/// <summary>
	/// Rune counterpart of setCardSoft, setting the key on Runes and on CardGroup.
	/// </summary>
	private void setRuneSoft()
	{
		switch (this.m_SelectElementData.m_eRuneSortType)
		{
		case Common.UIRuneSortType.OrderByLevelUp:
		case Common.UIRuneSortType.OrderByLevelDown:
            UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByLevel);
            UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByLevel);
            break;
		case Common.UIRuneSortType.OrderByStarUp:
		case Common.UIRuneSortType.OrderByStarDown:
            UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByStar);
            UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByStar);
            break;
		// Also resets an unlisted rune sort to OrderByGetTime, so setUserRunes treats it as
		// ascending.
		default:
            UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByGetTime);
            UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByGetTime);
            this.m_SelectElementData.m_eRuneSortType = Common.UIRuneSortType.OrderByGetTime;
			break;
		}
	}

	/// <summary>
	/// One star menu for both modes; only the preselected value differs, taken from the card or the
	/// rune star.
	/// </summary>
	private void OnGUIClickStar()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
		{
			SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
			selectGroup.AddElement("allStartLv", (int)Common.UIStar.All);
			selectGroup.AddElement("startLv_1", (int)Common.UIStar.One);
			selectGroup.AddElement("startLv_2", (int)Common.UIStar.Two);
			selectGroup.AddElement("startLv_3", (int)Common.UIStar.Three);
			selectGroup.AddElement("startLv_4", (int)Common.UIStar.Four);
			selectGroup.AddElement("startLv_5", (int)Common.UIStar.Five);
			if (this.m_bIsEditCards)
			{
				selectGroup.setSelectElement((int)this.m_SelectElementData.m_eCardStar);
			}
			else
			{
				selectGroup.setSelectElement((int)this.m_SelectElementData.m_eRuneStar);
			}
			selectGroup.ShowGroup(new SelectGroup.OnClickElement(this.OnClickStarElement));
		});
	}

	/// <summary>
	/// Stores the star in the field for the current mode, rebuilds, and clears select-all because
	/// the visible set may have changed.
	/// </summary>
	private void OnClickStarElement(int id)
	{
		if (this.m_bIsEditCards)
		{
			this.m_SelectElementData.m_eCardStar = (Common.UIStar)id;
		}
		else
		{
			this.m_SelectElementData.m_eRuneStar = (Common.UIStar)id;
		}
		this.ReShowCardsRunes();
		this.m_bEquipAll = false;
		this.m_AllSelect.isChecked = false;
	}

	/// <summary>
	/// Builds the season menu from CardDataBase's season names, using each dictionary key as the
	/// element id.
	/// </summary>
	private void OnGUIClickSeasion()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
		{
			SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
			foreach (KeyValuePair<int, string> seasonEntry in Singleton<CardDataBase>.Instance.m_SeasionCardNames)
			{
				selectGroup.AddElement(seasonEntry.Value, seasonEntry.Key, false);
			}
			selectGroup.setSelectElement(this.m_eSelectSeasion);
			selectGroup.ShowGroup(new SelectGroup.OnClickElement(this.OnClickSeasionElement));
		});
	}

	/// <summary>
	/// Picking the season already shown returns early, with no relabel or rebuild.
	/// </summary>
	private void OnClickSeasionElement(int id)
	{
		if (this.m_eSelectSeasion == id)
		{
			return;
		}
		// The label shows the name stored under the picked key.
		this.m_stringSeasionSelectName.text = Singleton<CardDataBase>.Instance.m_SeasionCardNames[id];
		this.m_eSelectSeasion = id;
		this.ReShowCardsRunes();
	}

	/// <summary>
	/// Card mode offers races with OnClickCardRaceElement; rune mode offers properties with
	/// OnClickRunePropertyElement.
	/// </summary>
	private void OnGUIClickRaceProperty()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate(UIMessageBox layer)
		{
			SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
			if (this.m_bIsEditCards)
			{
				selectGroup.AddElement("all_races", (int)Common.UICardRace.All);
				selectGroup.AddElement("kindom", (int)Common.UICardRace.Kingdom);
				selectGroup.AddElement("senlin", (int)Common.UICardRace.Senlin);
				selectGroup.AddElement("hell", (int)Common.UICardRace.Hell);
				selectGroup.AddElement("manghuan", (int)Common.UICardRace.Manghuan);
				selectGroup.AddElement("mozu", (int)Common.UICardRace.Mozu);
				selectGroup.AddElement("shenzu", (int)Common.UICardRace.protoss);
				selectGroup.setSelectElement((int)this.m_SelectElementData.m_eCardRace);
				selectGroup.ShowGroup(new SelectGroup.OnClickElement(this.OnClickCardRaceElement));
			}
			else
			{
				selectGroup.AddElement("all_qua", (int)Common.UIRuneProperty.All);
				selectGroup.AddElement("g_qua", (int)Common.UIRuneProperty.SoilProperty);
				selectGroup.AddElement("w_qua", (int)Common.UIRuneProperty.WaterProperty);
				selectGroup.AddElement("wi_qua", (int)Common.UIRuneProperty.WindProperty);
				selectGroup.AddElement("f_qua", (int)Common.UIRuneProperty.FireProperty);
				selectGroup.setSelectElement((int)this.m_SelectElementData.m_eRuneProperty);
				selectGroup.ShowGroup(new SelectGroup.OnClickElement(this.OnClickRunePropertyElement));
			}
		});
	}

	/// <summary>
	/// Race applies only in card mode; after a rebuild select-all is cleared as for the other
	/// filters.
	/// </summary>
	private void OnClickCardRaceElement(int id)
	{
		if (this.m_bIsEditCards)
		{
			this.m_SelectElementData.m_eCardRace = (Common.UICardRace)id;
			this.ReShowCardsRunes();
			this.m_bEquipAll = false;
			this.m_AllSelect.isChecked = false;
		}
	}

	/// <summary>
	/// Property applies only in rune mode, with the same rebuild and select-all reset.
	/// </summary>
	private void OnClickRunePropertyElement(int id)
	{
		if (!this.m_bIsEditCards)
		{
			this.m_SelectElementData.m_eRuneProperty = (Common.UIRuneProperty)id;
			this.ReShowCardsRunes();
			this.m_bEquipAll = false;
			this.m_AllSelect.isChecked = false;
		}
	}

	/// <summary>
	/// Single rebuild entry for every filter and sort change, picking the card or rune builder by
	/// mode.
	/// </summary>
	private void ReShowCardsRunes()
	{
		if (this.m_bIsEditCards)
		{
			this.setUserCards();
		}
		else
		{
			this.setUserRunes();
		}
	}

	/// <summary>
	/// Show filter for one user item: a card with no user record is hidden, and the season test is
	/// skipped when BaseCard is null.
	/// </summary>
	private bool OnCanShow(string userID, bool bCheckbox)
	{
		bool canShow = true;
		if (this.m_bIsEditCards)
		{
            UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
            if (userCardInfo == null)
            {
                return false;
            }
            canShow &= this.isSelectStar(userCardInfo.CardId);
            canShow &= this.isSelectRace(userCardInfo.CardId);
            if (userCardInfo.BaseCard != null)
            {
                canShow &= this.IsSelectSeason(userCardInfo.CardId, userCardInfo.BaseCard.SeasonCard);
            }
		}
		else
		{
            UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
            canShow &= this.isSelectStar(userRuneInfo.RuneId);
            canShow &= this.isSelectProperty(userRuneInfo.RuneId);
		}
		// The data's own callback runs only when this window's filters already pass, so a rejected
		// item never reaches it.
		if (this.m_SelectElementData.m_IsCanShowCallback != null && canShow)
		{
			return canShow && this.m_SelectElementData.m_IsCanShowCallback(userID, this.m_objCheckBox.isChecked);
		}
		return canShow;
	}

	/// <summary>
	/// Select filter, using the same tests as OnCanShow; it reads BaseCard.SeasonCard without the
	/// null guards OnCanShow has.
	/// </summary>
	private bool OnCanSelect(string userID, bool bCheckbox)
	{
		bool canSelect = true;
		if (this.m_bIsEditCards)
		{
            UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
            canSelect &= this.isSelectStar(userCardInfo.CardId);
            canSelect &= this.isSelectRace(userCardInfo.CardId);
            canSelect &= this.IsSelectSeason(userCardInfo.CardId, userCardInfo.BaseCard.SeasonCard);
		}
		else
		{
            UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
            canSelect &= this.isSelectStar(userRuneInfo.RuneId);
            canSelect &= this.isSelectProperty(userRuneInfo.RuneId);
		}
		if (this.m_SelectElementData.m_IsCanSelectCallback != null && canSelect)
		{
			return canSelect && this.m_SelectElementData.m_IsCanSelectCallback(userID, this.m_objCheckBox.isChecked);
		}
		return canSelect;
	}

	/// <summary>
	/// The first argument receives a card id; only SeasonCard, a comma-separated list of season
	/// ids, decides the result.
	/// </summary>
	private bool IsSelectSeason(string userID, string SeasonCard)
	{
		// With -1 only cards whose SeasonCard is exactly "0" pass.
		if (this.m_eSelectSeasion == -1)
		{
			return SeasonCard == "0";
		}
		string season = this.m_eSelectSeasion.ToString();
		// Match one id inside a comma list: with season 3, "3", "1,3" and "3,5" pass, while
		// "13,5" does not.
		return Array.IndexOf(SeasonCard.Split(','), season) >= 0;
	}

	/// <summary>
	/// Receives a card or rune id, despite the name; All passes without a lookup, an unknown id
	/// fails, otherwise the enum's integer value must equal the data's Star.
	/// </summary>
	private bool isSelectStar(string userID)
	{
		if (this.m_bIsEditCards)
		{
			if (this.m_SelectElementData.m_eCardStar == Common.UIStar.All)
			{
				return true;
			}
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userID);
			if (cardForID == null)
			{
				return false;
			}
			if ((int)this.m_SelectElementData.m_eCardStar == cardForID.Star)
			{
				return true;
			}
		}
		else
		{
			if (this.m_SelectElementData.m_eRuneStar == Common.UIStar.All)
			{
				return true;
			}
			RuneData runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
			if (runeForID == null)
			{
				return false;
			}
			if ((int)this.m_SelectElementData.m_eRuneStar == runeForID.Star)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Receives a card id; Race is stored as text and parsed with int.Parse, which throws on a
	/// value that is not an integer.
	/// </summary>
	private bool isSelectRace(string userID)
	{
	    if (this.m_SelectElementData.m_eCardRace == Common.UICardRace.All)
		{
			return true;
		}
		CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userID);
		if (cardForID == null)
		{
			return false;
		}
		if (int.Parse(cardForID.Race) == (int)this.m_SelectElementData.m_eCardRace)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rune property test: All passes; otherwise the rune's Property text is parsed and compared
	/// with the enum's integer value.
	/// </summary>
	private bool isSelectProperty(string userID)
	{
		if (this.m_SelectElementData.m_eRuneProperty == Common.UIRuneProperty.All)
		{
			return true;
		}
		if (int.Parse(Singleton<RuneDataBase>.Instance.GetRuneForID(userID).Property) == (int)this.m_SelectElementData.m_eRuneProperty)
		{
			return true;
		}
		return false;
	}
}
