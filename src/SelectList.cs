/*
 * Shows the user's cards or runes in a CardLoop grid, keeping only the ids the show callback
 * accepts, and marks as selected the ids found in a shared SelectElementData list. The grid's
 * equip callback adds ids to that list or removes them, and the SelectAll overloads do the same in
 * bulk. When a drag ends, the experience bar and its label describe the centred element. Init must
 * run before any refresh, because it stores the callbacks and the data list, wires the grid, and
 * records the bar's full width. The list is held by reference, so the caller sees every change
 * made here.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class SelectList : MonoBehaviour
{
	public enum CardRuneForm
	{
		eFormAll,
		eFormGroup
	}

	public enum EquipMaxNum
	{
		eEquipOne,
		eEquipUnlimited
	}

	public CardLoop m_parentGrid;
	public GameObject m_objCardElement;
	public GameObject m_objRuneElement;
	public GameObject m_objCardSeeDetails;
	public UILabel m_labeExpNum;
	public UISprite m_uisprExpRed;
	public StringIDLabel m_SelectNum;

	/// <summary>
	/// Kept so that the parameterless refresh methods can repeat the last form and order.
	/// </summary>
	private CardRuneForm m_eForm;
	private EquipMaxNum m_EquipMaxNum;
	private SelectElementData m_SelectElementData;
	private bool m_bSort;
	private float m_nExpOriginalX;
	/// <summary>
	/// Both counts come from the last refresh. They are not updated when the selection changes
	/// afterwards.
	/// </summary>
	private int m_ElementNum;//当前的个数
	private int m_ElementSelectNum;//当前选中个数

	//是否显示。EditCards是true
	private bool m_bIsEditCards = true;
	/// <summary>
	/// Called with an id and a checkbox flag. Returns whether that id may be shown, or selected, in
	/// this list.
	/// </summary>
	public delegate bool IsCanSure(string userID, bool bCheckbox);
	public IsCanSure m_IsCanShowCallback;
	public IsCanSure m_IsCanSelectCallback;

	//最大选择数量
	private int maxSelect = -1;
	private string maxSelectTips = "";

	/// <summary>
	/// 初始化select类的一些信息，比如选中类型，选中数据，展示不同选择结果的callback
	/// </summary>
	/// <param name="bIsCard">If set to <c>true</c> b is card.</param>
	/// <param name="equipType">Equip type.</param>
	/// <param name="elementData">Element data.</param>
	/// <param name="canShow">Is can show.</param>
	/// <param name="canSelect">Is can select.</param>
	public void Init(bool bIsCard, EquipMaxNum equipType,
					 SelectElementData elementData, IsCanSure canShow, IsCanSure canSelect,int _maxSelect = -1,string _maxSelectTips = "")
	{
			
		// A maxSelect of zero or less turns off the selection limit. Only values above zero are
		// enforced in OnSelectCardEquip.
		maxSelect = _maxSelect;
		maxSelectTips = _maxSelectTips;

		//初始化下方卡牌拖拽条内容
		var localScale = m_uisprExpRed.transform.localScale;
		// The bar's full width is saved before the bar is collapsed to zero. The progress scale in
		// OnDragFinished is a fraction of this width.
		m_nExpOriginalX = localScale.x;
		localScale.x = 0.0f;
		m_uisprExpRed.transform.localScale =  localScale;

		m_bIsEditCards = bIsCard;
		m_EquipMaxNum = equipType;
		m_SelectElementData = elementData;
		m_IsCanShowCallback = canShow;
		m_IsCanSelectCallback = canSelect;
		// The grid calls back into OnDragFinished when it stops, into OnSelectCardEquip when an
		// element is picked, and into OnGUISeeDetails.
		m_parentGrid.onFinished = new SpringPanel.OnFinished(OnDragFinished);
		m_parentGrid.Init(new CardLoop.OnGUIClickEquip(OnSelectCardEquip),
						  new CardLoop.OnGUISeeDetails(OnGUISeeDetails));
		OnGUISeeDetails(false);
		setSelectNum();
	}

	public void RefreshList()
	{
		RefreshList(m_eForm, m_bSort);
	}
	public void RefreshConstractList(string[] cards, bool isContract)
	{
		RefreshConstractList(m_eForm, m_bSort, cards, isContract);
	}
	/// <summary>
	/// Rebuilds the grid from GetCardRunes. m_IsCanShowCallback is invoked without a null check, so
	/// Init must have been given a show callback.
	/// </summary>
	public void RefreshList(CardRuneForm eForm, bool bSort)
	{
		m_eForm = eForm;
		m_bSort = bSort;
		ClearCardsRunes();
		string[] strIDs = GetCardRunes();
		m_ElementNum = 0;
		m_ElementSelectNum = 0;
		// When bSort is true the ids are walked in ascending order, otherwise in descending order.
		// For 3 ids with bSort false, nStart runs 2, 1, 0 and stops at nEnd = -1. An empty array
		// gives equal start and end, so the loop is skipped.
		int nStart = m_bSort ? 0 : strIDs.Length - 1;
		int nEnd = m_bSort ? strIDs.Length : -1;
		for (; nStart != nEnd; )
		{
			if (m_IsCanShowCallback(strIDs[nStart], false))
			{
				int nLeave = 0;
				if (m_bIsEditCards)
				{
					// The level shown on each element comes from the user's card record or rune
					// record, depending on the list type.
					nLeave = UserData.Instance.Cards.GetUserCardInfo(strIDs[nStart]).Level;
				}
				else
				{
					nLeave = UserData.Instance.Runes.GetUserRuneInfo(strIDs[nStart]).Level;
				}
				bool bSelect = IsSelect(strIDs[nStart]);
				m_parentGrid.addCardElement(strIDs[nStart], nLeave, bSelect,true);
				m_ElementNum++;
				if (bSelect)
				{
					m_ElementSelectNum++;
				}
			}
			if (m_bSort)
				nStart++;
			else
				nStart--;
		}

		// The details button is shown whenever the source array is non-empty, even if the show
		// callback filtered out every id.
		m_parentGrid.Recenter(m_bIsEditCards);
		if (strIDs.Length != 0)
		{
			OnGUISeeDetails(true);
		}
		setSelectNum();
	}

	/// <summary>
	/// Makes the same pass as RefreshList, but over an id array the caller supplies instead of
	/// GetCardRunes.
	/// </summary>
	public void RefreshConstractList(CardRuneForm eForm, bool bSort, string[] cards, bool isConstract)
	{
		m_eForm = eForm;
		m_bSort = bSort;
		ClearCardsRunes();
		string[] strIDs = cards;
		m_ElementNum = 0;
		m_ElementSelectNum = 0;
		int nStart = m_bSort ? 0 : strIDs.Length - 1;
		int nEnd = m_bSort ? strIDs.Length : -1;
		for (; nStart != nEnd; )
		{
			if (m_IsCanShowCallback(strIDs[nStart], false))
			{
				int nLeave = 0;
				if (m_bIsEditCards)
				{
					nLeave = UserData.Instance.Cards.GetUserCardInfo(strIDs[nStart]).Level;
				}
				else
				{
					nLeave = UserData.Instance.Runes.GetUserRuneInfo(strIDs[nStart]).Level;
				}

				bool bSelect = IsSelect(strIDs[nStart]);
				m_parentGrid.addCardElement(strIDs[nStart], nLeave, bSelect,true);
				m_ElementNum++;
				if (bSelect)
				{
					m_ElementSelectNum++;
				}
			}
			if (m_bSort)
				nStart++;
			else
				nStart--;
		}

		m_parentGrid.Recenter(m_bIsEditCards);
		if (strIDs.Length != 0)
		{
			OnGUISeeDetails(true);
		}
		setSelectNum();
	}

	//继承材料页面全选
	public void  SelectAll(bool bSelect, string[] cards)
	{
		// Works only in unlimited mode, with both data and a show callback set. A null select
		// callback lets every shown id be picked. An id is added only when missing and removed
		// only when present, so this method adds no duplicates. It does not redraw the grid or the
		// count label.
		if (m_SelectElementData != null
			&& m_IsCanShowCallback != null
			&& m_EquipMaxNum == EquipMaxNum.eEquipUnlimited)
		{
			string[] strIDs = cards;
			foreach (string strId in strIDs)
			{
				if (m_IsCanShowCallback(strId, false))
				{
					if((m_IsCanSelectCallback == null || m_IsCanSelectCallback(strId, false)))
					{
						if(bSelect && !IsSelect(strId))
						{
							m_SelectElementData.m_strIDs.Add(strId);
						}
						else if(!bSelect && IsSelect(strId))
						{
							m_SelectElementData.m_strIDs.Remove(strId);
						}
					}
				}
			}
		}
	}

	private void ClearCardsRunes()
	{
		m_parentGrid.Clear();
		OnGUISeeDetails(false);
	}

	public void OnGUISeeDetails(bool bShow)
	{
		m_objCardSeeDetails.SetActive(bShow);
	}

	/// <summary>
	/// Runs when a drag ends. If no element is centred, the details, the experience label and the
	/// bar are hidden.
	/// </summary>
	private void OnDragFinished()
	{
		if (m_parentGrid.SelectCardObj == null)
		{
			OnGUISeeDetails(false);
			m_labeExpNum.gameObject.SetActive(false);
			m_uisprExpRed.gameObject.SetActive(false);
			return;
		}

		OnGUISeeDetails(true);
		m_labeExpNum.gameObject.SetActive(true);
		m_uisprExpRed.gameObject.SetActive(true);

		// localScale is one shared copy. The branches change its x value, and the final assignment
		// writes it back.
		var localScale = m_uisprExpRed.transform.localScale;
		if (m_bIsEditCards)
		{
			UICardElement element = m_parentGrid.SelectCardObj.GetComponent<UICardElement>();
			UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(element.cardId);
			// card info null
			CardData kardData = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
			// Missing static data gets a warning, an empty bar and "0/0". The bar is written here
			// because the early return skips the final assignment.
			if (kardData == null)
			{
				DebugLog.LogWarning("CardId not find:"+userCard.CardId);
				localScale.x = 0.0f;
				m_uisprExpRed.transform.localScale = localScale;
				m_labeExpNum.text = "0/0";
				return;
			}

			// ExpArray holds the experience that starts each level. An evolved card is capped at
			// MaxLevelAfterEvolution instead of MaxLevel.
			if (!userCard.Evolution)
			{
				if (userCard.Level >= CardData.MaxLevel)
				{
					localScale.x = m_nExpOriginalX;
					m_labeExpNum.text = "max";
				}
				else
				{
					// Progress is shown as experience past the current level over the width of
					// that level. For ExpArray[L] = 100, ExpArray[L+1] = 300 and Exp = 150, the
					// label reads "50/200" and the bar is 0.25 of its full width. Clamp01 keeps
					// the bar between empty and full.
					m_labeExpNum.text = (userCard.Exp - kardData.ExpArray[userCard.Level]).ToString()
						+ "/" + (kardData.ExpArray[userCard.Level + 1] - kardData.ExpArray[userCard.Level]).ToString();
					localScale.x = m_nExpOriginalX * Mathf.Clamp01(
                        (userCard.Exp - kardData.ExpArray[userCard.Level]) /
						(float)(kardData.ExpArray[userCard.Level + 1] - kardData.ExpArray[userCard.Level]));
				}
			}
			else
			{
				if(userCard.Level >= CardData.MaxLevelAfterEvolution)
				{
					localScale.x = m_nExpOriginalX;
					m_labeExpNum.text = "max";
				}
				else
				{
					m_labeExpNum.text = (userCard.Exp - kardData.ExpArray[userCard.Level]).ToString()
						+ "/" + (kardData.ExpArray[userCard.Level + 1] - kardData.ExpArray[userCard.Level]).ToString();
					localScale.x = m_nExpOriginalX * Mathf.Clamp01(
                        (userCard.Exp - kardData.ExpArray[userCard.Level]) /
						(float)(kardData.ExpArray[userCard.Level + 1] - kardData.ExpArray[userCard.Level]));
				}
			}			
		}
		else
		{
			UIRuneElement element = m_parentGrid.SelectCardObj.GetComponent<UIRuneElement>();
			UserRuneInfo userRune = UserData.Instance.Runes.GetUserRuneInfo(element.runeId);
			//rune info null
			RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRune.RuneId);
			if (runeData == null)
			{
				DebugLog.LogWarning("RuneId not find:"+userRune.RuneId);
				localScale.x = 0.0f;
				m_uisprExpRed.transform.localScale = localScale;
				m_labeExpNum.text = "0/0";
				return;
			}
			// A rune at or above RuneData.MaxLevel shows a full bar and "max". Otherwise it uses
			// the same fraction as cards.
			if (userRune.Level >= RuneData.MaxLevel)
			{
				localScale.x = m_nExpOriginalX;
				m_labeExpNum.text = "max";
			}
			else
			{
				localScale.x = m_nExpOriginalX * Mathf.Clamp01(
                    (userRune.Exp - runeData.ExpArray[userRune.Level]) /
					(float)(runeData.ExpArray[userRune.Level + 1] - runeData.ExpArray[userRune.Level]));
				m_labeExpNum.text = (userRune.Exp - runeData.ExpArray[userRune.Level]).ToString()
					+ "/" + (runeData.ExpArray[userRune.Level + 1] - runeData.ExpArray[userRune.Level]).ToString();
				
			}
		}
		m_uisprExpRed.transform.localScale = localScale;
	}

	/// <summary>
	/// Opens the details window, with no buttons, for the centred element. It opens only when both
	/// the user record and the static record are found. A missing user record is logged, and a
	/// missing static record does nothing.
	/// </summary>
	void OnGUIClickDefDetails()
	{
		if (m_parentGrid.SelectCardObj)
		{
			if (m_bIsEditCards)
			{
				UICardElement element = m_parentGrid.SelectCardObj.GetComponent<UICardElement>();
				UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(element.cardId);
				if (userCard != null)
				{
					CardData kardData = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
					if (kardData != null)
					{
						CardRuneDetailsWindow.ShowUserCard(userCard,
							CardRuneDetailsWindow.ButtonType.None,
							CardRuneDetailsWindow.ButtonType.None);
					}
				}
				else
				{
					DebugLog.LogWarning("not find usercard...");
				}
			}
			else
			{
				UIRuneElement element = m_parentGrid.SelectCardObj.GetComponent<UIRuneElement>();
				UserRuneInfo userRune = UserData.Instance.Runes.GetUserRuneInfo(element.runeId);
				if (userRune != null)
				{
					RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRune.RuneId);
					if (runeData != null)
					{
						CardRuneDetailsWindow.ShowUserRune(element.runeId,
							CardRuneDetailsWindow.ButtonType.None,
							CardRuneDetailsWindow.ButtonType.None);
					}
				}
				else
				{
					DebugLog.LogWarning("not find usercard...");
				}
			}
		}
	}

	/// <summary>
	/// Grid callback for picking or dropping an element. It returns false only when the selection
	/// limit rejects a pick. The count label is updated in every other case, including when there
	/// is no data list.
	/// </summary>
	public bool OnSelectCardEquip(string id, bool isEquip)
	{
			
		if (m_SelectElementData != null)
		{
			if (isEquip)
			{
				if (m_EquipMaxNum == EquipMaxNum.eEquipOne)
				{
					// In single-equip mode, every id already in the list is reported to the grid
					// as unequipped and broadcast down. RequireReceiver means the grid must handle
					// OnEquipElement.
					foreach (var strId in m_SelectElementData.m_strIDs)
					{
						CardLoop.EquipStruct equipStruct = new CardLoop.EquipStruct();
						equipStruct.id = strId;
						equipStruct.equip = false;
						m_parentGrid.SendMessage("OnEquipElement", equipStruct, SendMessageOptions.RequireReceiver);
						if (m_bIsEditCards)
						{
							gameObject.BroadcastMessage("OnGUIDownCardEquip", strId, SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							gameObject.BroadcastMessage("OnGUIDownRuneEquip", strId, SendMessageOptions.DontRequireReceiver);
						}
					}
					// Only the first entry of the list is removed here.
					if (m_SelectElementData.m_strIDs.Count > 0)
						m_SelectElementData.m_strIDs.Remove(m_SelectElementData.m_strIDs[0]);
				}
					

				// The limit check comes after the single-mode clearing. For maxSelect = 3 with 3
				// ids already chosen, a message box shows maxSelectTips and the new id is not
				// added.
				if(maxSelect > 0 && m_SelectElementData.m_strIDs.Count >= maxSelect)
				{
					//超过最大选择数量
					UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", new System.Action<UIMessageBox>(delegate (UIMessageBox layer)
						{
							layer.GetComponent<AlphaBox>().Init(maxSelectTips,"dialog_sclose");
						}));
					return false;
				}
				// Adding does not check for duplicates. Removing takes out only the first matching
				// entry.
				m_SelectElementData.m_strIDs.Add(id);
			}
			else
			{
				m_SelectElementData.m_strIDs.Remove(id);
			}
		}
		setSelectNum();
		return true;
	}

	//继承材料页面全选
	public void SelectAll(bool bSelect)
	{
		// Same rules as the other SelectAll, but the ids come from GetCardRunes for the current
		// form.
		if (m_SelectElementData != null
			&& m_IsCanShowCallback != null
			&& m_EquipMaxNum == EquipMaxNum.eEquipUnlimited)
		{
			string[] strIDs = GetCardRunes();
			for (int i = 0; i < strIDs.Length; i++)
			{
				if (m_IsCanShowCallback(strIDs[i], false)
					&& (m_IsCanSelectCallback == null || m_IsCanSelectCallback(strIDs[i], false)))
				{
					if (bSelect && !IsSelect(strIDs[i]))
					{
						m_SelectElementData.m_strIDs.Add(strIDs[i]);
					}
					else if (!bSelect && IsSelect(strIDs[i]))
					{
						m_SelectElementData.m_strIDs.Remove(strIDs[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the selected count from the last refresh, not the live list size. Returns 0 when
	/// there is no data list.
	/// </summary>
	public int GetElementNum()
	{
		if(m_SelectElementData == null)
		{
			return 0;
		}
		return m_ElementSelectNum;
	}

	/// <summary>
	/// Unlike GetElementNum, the label shows the live list size.
	/// </summary>
	private void setSelectNum()
	{
		int nNum = 0;
		if(m_SelectElementData != null)
		{
			nNum = m_SelectElementData.m_strIDs.Count;
		}
		m_SelectNum.Format(nNum.ToString());
	}

	private string[] GetCardRunes()
	{
		//确定是card还是rune
		string[] strIDs = null;
		// Cards or runes are chosen by the list type. The group form reads the ids in
		// UserData.Instance.CardGroup, and the other form reads every owned id.
		if (m_bIsEditCards)
		{
			if (m_eForm == CardRuneForm.eFormGroup)
			{
				strIDs = UserData.Instance.CardGroup.GetUserCardIDs();
			}
			else
			{
				strIDs = UserData.Instance.Cards.GetUserCardIDs();
			}

		}
		else
		{
			if (m_eForm == CardRuneForm.eFormGroup)
			{
				strIDs = UserData.Instance.CardGroup.GetUserRuneIDs();
			}
			else
			{
				strIDs = UserData.Instance.Runes.GetUserRuneIDs();
			}
		}
		return strIDs;
	}

	//判断拖拽条中是否有选中
	private bool IsSelect(string id)
	{
		// An empty list returns false straight away, without searching.
		if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
		{
			return false;
		}
		return m_SelectElementData.m_strIDs.Contains(id);
	}
}
