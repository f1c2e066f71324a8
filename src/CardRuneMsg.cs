/*
 * Drives a strengthen screen for either cards or runes. The player picks one target and a list of
 * material items, sees a price, and sends preview or strengthen requests to the server. Init(bool)
 * fixes the mode, and most handlers branch on m_bIsCard. The two SelectElementData objects are the
 * shared state: selection windows edit them, and SetStrengthenOpData redraws the target,
 * experience bar, material grid and price from them. After a successful strengthen the results are
 * kept in fields, and the Refresh that follows OnEnchantOver opens the result window. Auto-select
 * reloads the inventory and then greedily fills the materials from a sorted candidate list.
 */
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class CardRuneMsg : MonoBehaviour
{
	public Transform m_Cardparent;
	public GameObject m_objCardElement;
	public GameObject m_objRuneElement;
	public GameObject m_objCardSeeDetails;
	public GameObject m_objMaterialCard;
	public UIGrid	m_MaterialCardGrid;
	public GameObject m_objExpLine;
	public UISprite m_uisprExpRed;
	public UILabel m_uilabLevel;
	public UILabel m_labeExpNum;
	public UILabel m_uilabCoin;
	public UILabel m_uilabPrice;

	/// <summary>
	/// Reset to zero in Init and calculateRunePrice; the price label otherwise shows the strings
	/// returned by the calculate methods.
	/// </summary>
	private float m_f32Price;

	/// <summary>
	/// Filled from the StrengExpAdd field of the legion response in NetRGetUserLegion; the price
	/// and auto-select code read UserData.Instance.Legion.StrengExpAdd instead.
	/// </summary>
	private int m_n32LegionExpAdd;

	/// <summary>
	/// The instantiated target card element, destroyed before each card redraw so that only one
	/// target copy sits under m_Cardparent.
	/// </summary>
	private GameObject m_pobjLeftElement;
	public DynamisObj m_DynamisObj;

	/// <summary>
	/// Only index 0 is read; it is the target user ID sent as UserCardId1 or UserRuneId1.
	/// </summary>
	SelectElementData m_SelectData = new SelectElementData(); //選擇的卡
	/// <summary>
	/// Holds material user IDs in selection order; that order is kept in the underscore-joined
	/// request field and in the two-per-row grid.
	/// </summary>
	SelectElementData m_MaterialData = new SelectElementData(); //附加選中的卡牌

	/// <summary>
	/// Set by OnClickAutoSelect and cleared by OnGetUserCards/OnGetUserRunes, so an inventory
	/// response triggers auto-selection only when auto-select asked for it.
	/// </summary>
	private bool m_bRequesting;

	/// <summary>
	/// Full x scale of the red experience bar, captured in init before the bar is zeroed; the drawn
	/// width is this value times the level progress fraction.
	/// </summary>
	private float m_fExpLength;

	/// <summary>
	/// Must run before SelectCardMaterialsAuto, because EliminateCardArr stays null until the split
	/// below.
	/// </summary>
	public void init()
	{
		var scale = m_uisprExpRed.transform.localScale;
		m_fExpLength = scale.x;
		scale.x = 0.0f;
		m_uisprExpRed.transform.localScale = scale;

		UserData.Instance.RequestUserCardGroup();
		
		EliminateCardArr = new List<string>(EliminateCard.Split('_'));
	}

	/// <summary>
	/// Drops both target and materials, then redraws the empty screen through Refresh.
	/// </summary>
	public void CleanView()
	{
		m_SelectData.m_strIDs.Clear();
		m_MaterialData.m_strIDs.Clear();
		Refresh();
	}

	public void Refresh()
	{
		// OnEnchantOver sets this flag after a strengthen, so the next Refresh shows the result
		// window and skips the redraw. Clearing the flag first lets the Refresh after that redraw
		// as usual.
		if (isEnchantOver)
		{
			isEnchantOver = false;
			ShowEnchantResultWindow();
			return;
		}
		
		m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();
		SetStrengthenOpData();
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthCard);
	}

	bool m_bIsCard = false;
	/// <summary>
	/// Must be called before the selection handlers, since every later branch reads m_bIsCard and
	/// the grid needs AddObjCallBack to fill its rows.
	/// </summary>
	public void Init(bool isCard)
	{
		m_bIsCard = isCard;
		m_DynamisObj.m_CreateObjCallback = AddObjCallBack;
		int msg_type = isCard ? (int)eCardRandRuneMsgType.eCard : (int)eCardRandRuneMsgType.eRune;
		// DontRequireReceiver lets children without an OnMsgType handler ignore the broadcast
		// instead of raising an error.
		gameObject.BroadcastMessage("OnMsgType", msg_type, SendMessageOptions.DontRequireReceiver);
		m_objCardSeeDetails.SetActive(false);
		m_objExpLine.SetActive(false);
		m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();
		m_f32Price = 0.0f;
		m_uilabPrice.text = ((int)m_f32Price).ToString();

		setCardOrRune(isCard);
	}

	public void setCardOrRune(bool isCardMsg)
	{
		string s_key = "Localization/chs/textures/text/";
		string keySelect = s_key + (isCardMsg ? "text_xuanzemubiaokapai" : "text_xuanzeqianghuafuwen");
		string keyMaterial = s_key + (isCardMsg ? "text_xuanzecailiaokapai" : "text_xuanzecailiaofuwen");
	}

	private void NetSGetUserLegion()
	{
		GameServer.Instance.Request("legion.php?do=GetUserLegion", null, NetRGetUserLegion);
	}
	/// <summary>
	/// The card group is requested whether or not the legion call succeeded; the experience bonus
	/// is stored only on success.
	/// </summary>
	private void NetRGetUserLegion(GameServer.Response ret)
	{
		UserData.Instance.RequestUserCardGroup();
		if (ret.Success)
		{
			m_n32LegionExpAdd = int.Parse(ret.Data["StrengExpAdd"].ToString());
		}
	}

	/// <summary>
	/// Failure of the card group load leaves the screen via Backward. Success only fires the guide
	/// event.
	/// </summary>
	private void OnGetUserCardGroup(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.NetError || !ret.Success)
		{
			UISystem.Instance.Backward(gameObject, null);
			return;
		}

		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthCard);
	}

	/// <summary>
	/// Rebuilds everything that depends on the two selections: the target element, level label,
	/// experience bar, material grid and price. It is called after every selection change,
	/// auto-select and Refresh. The target is looked up in Cards first and falls back to CardGroup
	/// (or Runes, then CardGroup).
	/// </summary>
	public void SetStrengthenOpData()
	{
		if (m_bIsCard)
		{
			if (m_pobjLeftElement != null)
			{
				Destroy(m_pobjLeftElement);
				m_pobjLeftElement = null;
			}
			if (m_SelectData.m_strIDs.Count != 0)
			{
				UserCardInfo userCardInfo = null;
				if (UserData.Instance.Cards != null)
				{
					userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
				}
				else if (UserData.Instance.CardGroup != null)
				{
                    userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectData.m_strIDs[0]);
                }

				if (userCardInfo == null)
				{
					DebugLog.LogError("userCard == null");
					// Returning here skips the grid and price update, leaving them as last drawn.
					return;
				}

				// A maxed target is dropped from the selection, so the price below comes out "0"
				// and the details panel stays as it was.
				if (userCardInfo.Level >= userCardInfo.CurrentMaxLevel)
				{
					m_SelectData.m_strIDs.Clear();
					m_objExpLine.SetActive(false);
					UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => {
						layer.GetComponent<AlphaBox>().Init("card_strengMax", "dialog_sclose"); });
				}
				else
				{
					m_objCardSeeDetails.SetActive(true);
					GameObject cardObject = GameObject.Instantiate(m_objCardElement);
					m_pobjLeftElement = cardObject;
					cardObject.transform.parent = m_Cardparent;
					cardObject.transform.localPosition = new Vector3(0, 0, -1);
					cardObject.transform.localScale = new Vector3(1f, 1f, 1f);
					cardObject.name = "CardElement_" + m_SelectData.m_strIDs[0];
					UICardElement card = cardObject.GetComponent<UICardElement>();

					card.setCard(userCardInfo.UserCardId, userCardInfo.Level);
					// The collider is turned off so the display copy does not react to clicks;
					// details open through OnGUIClickDefDetails instead.
					card.GetComponent<BoxCollider>().enabled = false;

					m_objExpLine.SetActive(true);
					m_uilabLevel.text = userCardInfo.Level.ToString();
					CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
					if (cardData == null)
					{
						// A missing catalog entry returns before the bar, the grid and the price
						// are updated.
						return;
					}
					
					var scale = m_uisprExpRed.transform.localScale;
					// Progress inside the current level. Example: ExpArray[level]=100,
					// ExpArray[level+1]=300, Exp=150 gives (150-100)/200=0.25, so the bar is a
					// quarter of m_fExpLength and the label reads "50/200". The float cast avoids
					// integer division, and Clamp01 keeps the bar within [0, full].
					scale.x = m_fExpLength * Mathf.Clamp01((float)(userCardInfo.Exp - cardData.ExpArray[userCardInfo.Level]) / (cardData.ExpArray[userCardInfo.Level + 1] - cardData.ExpArray[userCardInfo.Level]));
					m_uisprExpRed.transform.localScale = scale;
					m_labeExpNum.text = (userCardInfo.Exp - cardData.ExpArray[userCardInfo.Level]) + "/" + (cardData.ExpArray[userCardInfo.Level + 1] - cardData.ExpArray[userCardInfo.Level]);

					// Stops the target from also being used up as its own material.
					if (m_MaterialData.m_strIDs.Contains(m_SelectData.m_strIDs[0]))
					{
						m_MaterialData.m_strIDs.Remove(m_SelectData.m_strIDs[0]);
					}
				}
			}
			else
			{
				m_objCardSeeDetails.SetActive(false);
				m_objExpLine.SetActive(false);
			}

			// The grid and price are rebuilt whether or not a target is set; with no target the
			// price is "0".
			DynamisAddCards();
			m_uilabPrice.text = calculateCardPrice();
		}
		else
		{
			// clear element before reload
			if (m_Cardparent.childCount > 0)
				Destroy(m_Cardparent.GetChild(0).gameObject);

			if (m_SelectData.m_strIDs.Count != 0)
			{
				UserRuneInfo userRuneInfo = null;
				if (UserData.Instance.Runes != null)
				{
					userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(m_SelectData.m_strIDs[0]);
				}
				else if (UserData.Instance.CardGroup != null)
				{
                    userRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(m_SelectData.m_strIDs[0]);
                }

                if (userRuneInfo == null)
				{
					DebugLog.LogError("userruneInfo == null");
					return;
				}

				// Same max-level handling as cards, but against the shared RuneData.MaxLevel
				// rather than a per-item limit.
				if (userRuneInfo.Level >= RuneData.MaxLevel)
				{
					m_SelectData.m_strIDs.Clear();
					m_objExpLine.SetActive(false);
					UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("rune_strengMax", "dialog_sclose"); });
				}
				else
				{
					m_objCardSeeDetails.SetActive(true);
					GameObject objRune = GameObject.Instantiate(m_objRuneElement);
					objRune.transform.parent = m_Cardparent;
					objRune.transform.localPosition = new Vector3(0, 0, -1);
					objRune.transform.localScale = new Vector3(1f, 1f, 1f);
					objRune.name = "RuneElement_" + m_SelectData.m_strIDs[0];
					UIRuneElement rune = objRune.GetComponent<UIRuneElement>();
					rune.setRune(userRuneInfo.UserRuneId, userRuneInfo.Level, false);
					m_objExpLine.SetActive(true);
					m_uilabLevel.text = userRuneInfo.Level.ToString();
					RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
					var scale = m_uisprExpRed.transform.localScale;
					
					if (userRuneInfo.Level >= RuneData.MaxLevel)
					{
						scale.x = m_fExpLength;
						m_labeExpNum.text = "max";
					}
					else
					{
						// Same progress formula as cards, using the rune's ExpArray; for example
						// Exp 40 between thresholds 30 and 70 gives 10/40 = 0.25 and the label
						// "10/40".
						scale.x = m_fExpLength * Mathf.Clamp01((float)(userRuneInfo.Exp - runeData.ExpArray[userRuneInfo.Level]) / (runeData.ExpArray[userRuneInfo.Level + 1] - runeData.ExpArray[userRuneInfo.Level]));
						m_labeExpNum.text = (userRuneInfo.Exp - runeData.ExpArray[userRuneInfo.Level]) + "/" + (runeData.ExpArray[userRuneInfo.Level + 1] - runeData.ExpArray[userRuneInfo.Level]);
					}
					
					m_uisprExpRed.transform.localScale = scale;

					if (m_MaterialData.m_strIDs.Contains(m_SelectData.m_strIDs[0]))
					{
						m_MaterialData.m_strIDs.Remove(m_SelectData.m_strIDs[0]);
					}
				}
			}
			else
			{
				m_objCardSeeDetails.SetActive(false);
				m_objExpLine.SetActive(false);
			}
			DynamisAddCards();
			m_uilabPrice.text = calculateRunePrice();
		}
	}

	/// <summary>
	/// Called from a material slot to drop one material; the target is untouched. The price is
	/// recalculated before the grid is rebuilt.
	/// </summary>
	private void OnRemoveCard(string id)
	{
		if (m_MaterialData.m_strIDs.Contains(id))
		{
			m_MaterialData.m_strIDs.Remove(id);
		}
		m_uilabPrice.text = calculateCardPrice();
		DynamisAddCards();
	}

	/// <summary>
	/// Rune counterpart of OnRemoveCard, recalculating with the rune price formula.
	/// </summary>
	private void OnRemoveRune(string id)
	{
		if (m_MaterialData.m_strIDs.Contains(id))
		{
			m_MaterialData.m_strIDs.Remove(id);
		}
		m_uilabPrice.text = calculateRunePrice();
		DynamisAddCards();
	}

	/// <summary>
	/// Reads the ID from whatever element is the first child of m_Cardparent; nothing happens when
	/// no target is shown.
	/// </summary>
	private void OnGUIClickDefDetails()
	{
		if (m_Cardparent.childCount > 0)
		{
			if (m_bIsCard)
			{
				CardRuneDetailsWindow.ShowUserCard(m_Cardparent.GetChild(0).GetComponent<UICardElement>().cardId);
			}
			else
			{
				CardRuneDetailsWindow.ShowUserRune(m_Cardparent.GetChild(0).GetComponent<UIRuneElement>().runeId);
			}
		}
	}

	/// <summary>
	/// The window receives the m_SelectData instance itself, so picks made there show up here on
	/// the next redraw. The completion callback only logs the count, and no select filter is set
	/// for the target.
	/// </summary>
	private void OnClickSelectCard()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase"
		, (layer) =>
		{
			SelectBase ctrl = layer.GetComponent<SelectBase>();
			if (m_bIsCard)
			{
				m_SelectData.m_IsCanShowCallback = OnCanShow_CardSelect;
				m_SelectData.m_IsCanSelectCallback = null;

				ctrl.Init(m_SelectData, false, true, SelectBase.InterfaceType.eCard, (data)=>{
					DebugLog.Log(data.m_strIDs.Count);
				});
			}
			else
			{
				m_SelectData.m_IsCanShowCallback = OnCanShow_RuneSelect;
				m_SelectData.m_IsCanSelectCallback = null;
				ctrl.Init(m_SelectData, false, true, SelectBase.InterfaceType.eRune, (data) => {
					DebugLog.Log(data.m_strIDs.Count);
                }
				);
			}
		}, new Color(0, 0, 0, 0));
	}

	/// <summary>
	/// Materials get both a visibility filter and a selection filter; cards also ask the window to
	/// rank by level and experience.
	/// </summary>
	private void OnClickSelectMaterial()
	{
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", (layer) =>
		{
			SelectBase ctrl = layer.GetComponent<SelectBase>();
			if (m_bIsCard)
			{
				m_MaterialData.m_IsCanShowCallback = OnCanShow_CardMaterial;
				m_MaterialData.m_IsCanSelectCallback = OnCanSelect_CardMaterial;
				m_MaterialData.rankByLevelAndExp = true;

				ctrl.Init(m_MaterialData, true, true, SelectBase.InterfaceType.eCardMaterial, (data) => {
					DebugLog.Log(data.m_strIDs.Count);
				});
			}
			else
			{
				m_MaterialData.m_IsCanShowCallback = OnCanShow_RuneMaterial;
				m_MaterialData.m_IsCanSelectCallback = OnCanSelect_RuneMaterial;

				ctrl.Init(m_MaterialData, true, true, SelectBase.InterfaceType.eRuneMaterial, (data) => {
					DebugLog.Log(data.m_strIDs.Count);
				});
			}
		}, new Color(0, 0, 0, 0));
	}

	private void OnClickBackButton()
	{
		UISystem.Instance.Backward(gameObject, null);
	}

	/// <summary>
	/// Dispatches on the mode fixed in Init.
	/// </summary>
	private void OnButtonStrengthen()
	{
		if (m_bIsCard)
		{
			OnButtonStrengthenCard();
		}
		else
		{
			OnButtonStrengthenRune();
		}
	}

	private void OnButtonPreview()
	{
		if (m_bIsCard)
		{
			OnButtonPreviewCard();
		}
		else
		{
			OnButtonPreviewRune();
		}
	}

	/// <summary>
	/// Checks that a target and at least one material exist, then asks the server for the predicted
	/// outcome. Local data is not changed by a preview.
	/// </summary>
	private void OnButtonPreviewCard()
	{
		if (m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化目标", "dialog_sclose"); });
			return;
		}
		if (m_MaterialData.m_strIDs.Count <= 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化材料", "dialog_sclose"); }); return;
		}
		UISystem.Instance.StartLoading(gameObject);
		WWWForm form = new WWWForm();
		// Materials go as one underscore-joined string; the target goes as a single ID.
		form.AddField("UserCardId2", getPreyCards());
		form.AddField("UserCardId1", m_SelectData.m_strIDs[0]);
		GameServer.Instance.Request("streng.php?do=CardPreview", form, OnAckPreviewCard);
	}

	private void OnButtonStrengthenCard()
	{
		if (m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化目标", "dialog_sclose"); });
			return;
		}
		if (m_MaterialData.m_strIDs.Count <= 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化材料", "dialog_sclose"); }); return;
		}
		// Any material with four or more stars, or at level 5 or above, needs confirmation first;
		// the box passes its result straight to SendStrengthCard.
		if (haveEliteStarCard())
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (layer) => {
				AgreeCancelBox confirmBox = layer.GetComponent<AgreeCancelBox>();
				confirmBox.Init("强化材料包含4星卡牌提示");
				confirmBox.SetCallback(SendStrengthCard);
			});
		}
		else
		{
			SendStrengthCard(1);
		}
	}

	/// <summary>
	/// Sends only when ret is 1, so any other box result cancels; the unconfirmed path passes 1
	/// directly.
	/// </summary>
	void SendStrengthCard(int ret)
	{
		if (ret == 1)
		{
			UISystem.Instance.StartLoading(gameObject);
			WWWForm form = new WWWForm();
			form.AddField("UserCardId2", getPreyCards());
			form.AddField("UserCardId1", m_SelectData.m_strIDs[0]);
			GameServer.Instance.Request("streng.php?do=Card", form, OnAckStrengthenCard);
		}
	}

	private void OnButtonPreviewRune()
	{
		if (m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化目标", "dialog_sclose"); });
			return;
		}
		if (m_MaterialData.m_strIDs.Count <= 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化材料", "dialog_sclose"); }); return;
		}
		UISystem.Instance.StartLoading(gameObject);
		WWWForm form = new WWWForm();
		form.AddField("UserRuneId2", getPreyRunes());
		form.AddField("UserRuneId1", m_SelectData.m_strIDs[0]);
		GameServer.Instance.Request("streng.php?do=RunePreview", form, OnAckPreviewRune);
	}

	private void OnButtonStrengthenRune()
	{
		if (m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化目标", "dialog_sclose"); });
			return;
		}
		if (m_MaterialData.m_strIDs.Count <= 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化材料", "dialog_sclose"); }); return;
		}
		if (haveEliteStarRune())
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (layer) => {
				AgreeCancelBox confirmBox = layer.GetComponent<AgreeCancelBox>();
				confirmBox.Init("材料包含4星或以上符文提示");
				confirmBox.SetCallback(SendStrengthRune);
			});
		}
		else
		{
			SendStrengthRune(1);
		}
	}

	void SendStrengthRune(int ret)
	{
		if (ret == 1)
		{
			UISystem.Instance.StartLoading(gameObject);
			WWWForm form = new WWWForm();
			form.AddField("UserRuneId2", getPreyRunes());
			form.AddField("UserRuneId1", m_SelectData.m_strIDs[0]);
			GameServer.Instance.Request("streng.php?do=Rune", form, OnAckStrengthenRune);
		}
	}
	//强化
	int exp = 0;
	/// <summary>
	/// exp, level, oldLevel and preExp hold the server's new values and the pre-strengthen ones
	/// until ShowEnchantResultWindow uses them.
	/// </summary>
	int level = 0;
	int oldLevel = 0;
	int preExp = 0;
	/// <summary>
	/// Set when the server returns a new user card ID, so OnGetUserCards knows it still has to
	/// finish the strengthen display after the card list reload.
	/// </summary>
	private bool UserCardId_Change = false;
	//卡牌强化返回
	private void OnAckStrengthenCard(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		DebugLog.Log("UserCards " + ret.ToJson());
		if (ret.Success)
		{
			// The server reports the cost in Coins, and it is subtracted from the local balance
			// here.
			UserData.Instance.Info.Coins -= int.Parse(ret.Data["Coins"].ToString());
			// Read before UpdateCard runs, so preExp and oldLevel hold the values from before the
			// strengthen.
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
			preExp = userCardInfo.Exp;
			exp = int.Parse(ret.Data["Exp"].ToString());
			level = int.Parse(ret.Data["CardLevel"].ToString());
			oldLevel = userCardInfo.Level;

			UserCardId_Change = false;
			// When the card comes back under a new user ID, the target is switched to it and the
			// card list is reloaded. The result is then shown by OnGetUserCards instead of here.
			if (ret.Data.Contains("usercardid"))
			{
				UserCardId_Change = true;

				string usercardid = ret.Data["usercardid"].ToString();
				m_SelectData.m_strIDs[0] = usercardid;
				UserData.Instance.RequestUserCards();
                return;
			}
			OnAckStrengthenCardRes(userCardInfo);
        }
    }

	/// <summary>
	/// Records the item for the later result window, empties the materials and opens the born
	/// window. UpdateCard runs inside the window callback, after InitEnchant has received the card
	/// info.
	/// </summary>
	void OnAckStrengthenCardRes(UserCardInfo userCardInfo)
	{
		pendingShowCardRuneId = userCardInfo.UserCardId;
		m_MaterialData.m_strIDs.Clear();
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthResult);
		//更新本地数据
		UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", (layer) =>
		{
			(layer as CardRuneBornWindow).InitEnchant(userCardInfo);
			UserData.Instance.UpdateCard(userCardInfo.UserCardId, level, exp);
		}, new Color(0, 0, 0, 0));
	}
	
	private bool isEnchantOver;

	/// <summary>
	/// Only sets the flag; the result window opens on the next Refresh.
	/// </summary>
	public void OnEnchantOver()
	{
		isEnchantOver = true;
	}
	
	/// <summary>
	/// Shows the values kept by the last strengthen response, so it is only meaningful after one of
	/// the strengthen handlers has run.
	/// </summary>
	private void ShowEnchantResultWindow()
	{
		
		UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", (layer) =>
		{
			if (m_bIsCard)
			{
				layer.GetComponent<StrengthenResult>().InitCard(pendingShowCardRuneId, exp, preExp, oldLevel, level);
			}
			else
			{
				layer.GetComponent<StrengthenResult>().InitRune(pendingShowCardRuneId, exp, preExp, oldLevel, level);
			}
		}, new Color(0, 0, 0, 0));
	}

	//预览强化
	private void OnAckPreviewCard(GameServer.Response ret)
	{
		// Shows the server's predicted experience and level against the card's current values,
		// without storing them.
		DebugLog.Log("PreviewCard " + ret.ToJson());
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
			UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", (layer) =>
			{
				layer.GetComponent<StrengthenResult>().InitCard(userCardInfo.UserCardId, int.Parse(ret.Data["Exp"].ToString()), userCardInfo.Exp,
					userCardInfo.Level, int.Parse(ret.Data["CardLevel"].ToString()));

			}, new Color(0, 0, 0, 0));
		}
	}

	/// <summary>
	/// Rune counterpart of the card strengthen handler, without ID-change handling. It captures the
	/// old values, subtracts the coins and defers UpdateRune into the born window callback.
	/// </summary>
	private void OnAckStrengthenRune(GameServer.Response ret)
	{
		DebugLog.Log("UserCards " + ret.ToJson());
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			UserData.Instance.Info.Coins -= int.Parse(ret.Data["Coins"].ToString());
			//更新本地数据
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(m_SelectData.m_strIDs[0]);
			exp = int.Parse(ret.Data["Exp"].ToString());
			preExp = userRuneInfo.Exp;
			level = int.Parse(ret.Data["RuneLevel"].ToString());
			oldLevel = userRuneInfo.Level;
			pendingShowCardRuneId = userRuneInfo.UserRuneId;
			m_MaterialData.m_strIDs.Clear();
			UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", (layer) =>
			{
				(layer as CardRuneBornWindow).InitEnchant(userRuneInfo);
				UserData.Instance.UpdateRune(userRuneInfo.UserRuneId, level, exp);
			}, new Color(0, 0, 0, 0));
		}
	}

	/// <summary>
	/// Same preview display as for cards, reading RuneLevel from the response.
	/// </summary>
	private void OnAckPreviewRune(GameServer.Response ret)
	{
		DebugLog.Log("PreviewCard " + ret.ToJson());
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(m_SelectData.m_strIDs[0]);
			UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", (layer) =>
			{
				layer.GetComponent<StrengthenResult>().InitRune(userRuneInfo.UserRuneId, int.Parse(ret.Data["Exp"].ToString()), userRuneInfo.Exp,
					userRuneInfo.Level, int.Parse(ret.Data["RuneLevel"].ToString()));

			}, new Color(0, 0, 0, 0));
		}
	}

	//判断材料是否包含高星级卡牌
	private bool haveEliteStarCard()
	{
		// Returns true at the first material with four or more stars or level 5 and above; an
		// empty list gives false.
		for (int i = 0; i < m_MaterialData.m_strIDs.Count; i++)
		{
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_MaterialData.m_strIDs[i]);
			CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
			if (cardData.Star >= 4)
			{
				return true;
			}
			if (userCardInfo.Level >= 5)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runes are checked on star count alone; level is not considered.
	/// </summary>
	private bool haveEliteStarRune()
	{
		for (int i = 0; i < m_MaterialData.m_strIDs.Count; i++)
		{
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(m_MaterialData.m_strIDs[i]);
			RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
			if (runeData.Star >= 4)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Joins the material IDs with underscores, for example ["a","b","c"] gives "a_b_c"; an empty
	/// list gives "".
	/// </summary>
	private string getPreyCards()
	{
		string materialIds = "";
		for (int i = 0; i < m_MaterialData.m_strIDs.Count; i++)
		{
			if (i != 0)
			{
				materialIds += "_";
            }
			materialIds += m_MaterialData.m_strIDs[i];
		}
		return materialIds;
	}

	private string getPreyRunes()
	{
		string materialIds = "";
		for (int i = 0; i < m_MaterialData.m_strIDs.Count; i++)
		{
			if (i != 0)
			{
				materialIds += "_";
            }
			materialIds += m_MaterialData.m_strIDs[i];
		}
		return materialIds;
	}

	/// <summary>
	/// Each material contributes its truncated (BaseExp + Exp) * (1 + bonus/100), scaled by a
	/// per-star factor. The total is scaled by the target's star factor, then divided by 10 and
	/// multiplied by 10. The integer division rounds down to a multiple of ten, for example 471
	/// becomes 470. Star values index the tables from 1, so index Star-1.
	/// </summary>
	private string calculateCardPrice()
	{
		if (m_SelectData.m_strIDs.Count == 0)
		{
			return "0";
		}
		int strengExpAdd = UserData.Instance.Legion.StrengExpAdd;
		int zn32TotalExp = 0;
		foreach (var item in m_MaterialData.m_strIDs)
		{
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(item);
			CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
			int p32Exp = (int)((cardData.BaseExp + userCardInfo.Exp) * (1.0f + strengExpAdd / 100.0f));
			zn32TotalExp += p32Exp * CardData.m_zn32CardBaseExp[cardData.Star - 1];
		}
		UserCardInfo userCardInfoTarget = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
		CardData cardDataTarget = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfoTarget.CardId);
		int zn32TotalPrice = zn32TotalExp * CardData.m_zn32CardBaseChg[cardDataTarget.Star - 1] / 10;
		zn32TotalPrice *= 10;
		return zn32TotalPrice.ToString();
	}

	/// <summary>
	/// Like the card price, but with no per-material star factor. Example: Exp 20, BaseExp 100 and
	/// bonus 5 give (int)(120 * 1.05) = 126 for one material, before the target's star factor and
	/// the round-down to tens.
	/// </summary>
	private string calculateRunePrice()
	{
		if (m_SelectData.m_strIDs.Count == 0)
		{
			return "0";
		}
		int strengExpAdd = UserData.Instance.Legion.StrengExpAdd;
		m_f32Price = 0.0f;
		int zn32TotalExp = 0;
		foreach (var item in m_MaterialData.m_strIDs)
		{
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(item);
			RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
			zn32TotalExp += (int)((userRuneInfo.Exp + runeData.BaseExp) * (1.0f + strengExpAdd * 0.01f));
		}
		UserRuneInfo userRuneInfoTarget = UserData.Instance.Runes.GetUserRuneInfo(m_SelectData.m_strIDs[0]);
		RuneData runeDataTarget = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfoTarget.RuneId);
		int zn32TotalPrice = zn32TotalExp * RuneData.m_zn32RuneBaseChg[runeDataTarget.Star - 1] / 10;
		zn32TotalPrice *= 10;
		return zn32TotalPrice.ToString();
	}

	//显示列表
	private void DynamisAddCards()
	{
		// Packs material IDs into rows of two. For example ["a","b","c"] becomes {One:a, Two:b}
		// and {One:c, Two:""}; only even indices start a row. m_DynamisObj then builds the list
		// and calls AddObjCallBack for each row.
		JsonData rows = JsonMapper.ToObject("[]");
		string[] childrenIDs = null;
		if (m_bIsCard)
		{
			childrenIDs = m_MaterialData.m_strIDs.ToArray();
		}
		else
		{
			childrenIDs = m_MaterialData.m_strIDs.ToArray();
        }
        // Add Child
        if (childrenIDs.Length != 0)
		{
			for (int j = 0; j < childrenIDs.Length; j++)
			{
				JsonData row = new JsonData();
				if (j % 2 == 0)
				{
					row["One"] = childrenIDs[j];
					if (j == childrenIDs.Length - 1)
					{
						row["Two"] = "";
					}
					else
					{
						row["Two"] = childrenIDs[j + 1];
					}
					rows.Add(row);
				}
			}
		}

		//生成列表
		m_DynamisObj.Init(rows);
	}

	/// <summary>
	/// Fills one two-slot row; an empty Two string marks the unused slot of an odd-length list.
	/// </summary>
	private void AddObjCallBack(GameObject obj, JsonData data)
	{
		Debug.Log(data.ToJson());
		if (m_bIsCard)
		{
			obj.GetComponent<MateriaCardTwo>().SetCard(data["One"].ToString(), data["Two"].ToString());
		}
		else
		{
			obj.GetComponent<MateriaCardTwo>().SetRune(data["One"].ToString(), data["Two"].ToString());
		}
	}

	/// <summary>
	/// With bCheckbox the lookup uses CardGroup, otherwise the full Cards list. It hides missing
	/// cards, cards at their cap (MaxLevelAfterEvolution if evolved, else MaxLevel) and contract
	/// cards.
	/// </summary>
	private bool OnCanShow_CardSelect(string userID, bool bCheckbox)
	{
		UserCardInfo userCardInfo = null;
		if (bCheckbox)
		{
			userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(userID);
		}
		else
		{
            userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        }

        if (userCardInfo == null)
        {
            return false;
        }

        CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
		if (cardData == null)
		{
			Debug.Log("====>缺失的卡牌：" + userCardInfo.CardId + " : " + userID);
			return false;
		}
		if (userCardInfo.Evolution && userCardInfo.Level >= CardData.MaxLevelAfterEvolution)
		{
			return false;
		}
		if (!userCardInfo.Evolution && userCardInfo.Level >= CardData.MaxLevel)
		{
			return false;
		}
		if (cardData.isContract)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Hides the current target, cards in the card group and contract cards; with bCheckbox it also
	/// hides cards above level 0.
	/// </summary>
	private bool OnCanShow_CardMaterial(string userID, bool bCheckbox)
	{
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
		CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
		if (userCardInfo == null || cardData == null)
		{
			return false;
		}
		if (bCheckbox && userCardInfo.Level > 0)
		{
			return false;
		}
		if (m_SelectData.m_strIDs.Count > 0 && userID.Equals(m_SelectData.m_strIDs[0]))
		{
			return false;
		}
		if (UserData.Instance.CardGroup.GetUserCardInfo(userID) != null)
		{
			return false;
		}
		if (cardData.isContract)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Hides runes that are missing or at RuneData.MaxLevel, looking them up in CardGroup when
	/// bCheckbox is set.
	/// </summary>
	private bool OnCanShow_RuneSelect(string userID, bool bCheckbox)
	{
		UserRuneInfo userRuneInfo = null;
		if (bCheckbox)
		{
			userRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(userID);
		}
		else
		{
			userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
		}
		if (userRuneInfo == null)
		{
			return false;
		}
		RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
		if (userRuneInfo.Level >= RuneData.MaxLevel)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Hides the current target and runes in the card group; with bCheckbox it also hides runes
	/// above level 0.
	/// </summary>
	private bool OnCanShow_RuneMaterial(string userID, bool bCheckbox)
	{
		UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
		RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
		if (userRuneInfo == null || runeData == null)
		{
			return false;
		}
		if (bCheckbox && userRuneInfo.Level > 0)
		{
			return false;
		}
		if (m_SelectData.m_strIDs.Count > 0 && userID.Equals(m_SelectData.m_strIDs[0]))
		{
			return false;
		}
		if (UserData.Instance.CardGroup.GetUserRuneInfo(userID) != null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Also used by GenerateCardMaterialList with bCheckbox true. It rejects cards in the card
	/// group, level 5 and above, four stars and above, locked and contract cards. With bCheckbox it
	/// also rejects anything above level 0.
	/// </summary>
	private bool OnCanSelect_CardMaterial(string userID, bool bCheckbox)
	{
		if (UserData.Instance.CardGroup.GetUserCardInfo(userID) != null)
		{
			return false;
		}
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
		CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
		if (userCardInfo == null || cardData == null)
		{
			return false;
		}
		if (userCardInfo.Level >= 5)
		{
			return false;
		}
		if (cardData.Star >= 4)
		{
			return false;
		}
		if (bCheckbox && userCardInfo.Level > 0)
		{
			return false;
		}
		if (userCardInfo.Lock)
		{
			return false;
		}

		if (cardData.isContract)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The rune filter uses a level limit of 4 instead of 5 and has no lock or contract check.
	/// </summary>
	private bool OnCanSelect_RuneMaterial(string userID, bool bCheckbox)
	{
		if (UserData.Instance.CardGroup.GetUserRuneInfo(userID) != null)
		{
			return false;
		}
		UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
		RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
		if (userRuneInfo == null || runeData == null)
		{
			return false;
		}
		if (userRuneInfo.Level >= 4)
		{
			return false;
		}
		if (runeData.Star >= 4)
		{
			return false;
		}
		if (bCheckbox && userRuneInfo.Level > 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Needs a target, then reloads the full inventory; the actual selection happens in
	/// OnGetUserCards or OnGetUserRunes once the response arrives.
	/// </summary>
	private void OnClickAutoSelect()
	{
		if (m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) => { layer.GetComponent<AlphaBox>().Init("没有强化目标", "dialog_sclose"); });
			return;
		}
		m_bRequesting = true;
		UISystem.Instance.StartLoading(gameObject);

		if (m_bIsCard)
		{
            UserData.Instance.RequestUserCards();
		}
		else
		{
			UserData.Instance.RequestUserRunes();
        }
    }

	/// <summary>
	/// A pending strengthen with a changed card ID is finished first, whether or not auto-select is
	/// waiting. Auto-selection then runs only if m_bRequesting was set.
	/// </summary>
	private void OnGetUserCards(GameServer.Response ret)
	{
		if (UserCardId_Change)
		{
			UserCardId_Change = false;

			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
			OnAckStrengthenCardRes(userCardInfo);
		}

		if (!m_bRequesting)
			return;
		m_bRequesting = false;
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			SelectCardMaterialsAuto();
		}
	}

	/// <summary>
	/// Unlike the card handler there is no pending strengthen to finish; the response only drives
	/// auto-selection.
	/// </summary>
	private void OnGetUserRunes(GameServer.Response ret)
	{
		if (!m_bRequesting)
			return;

		m_bRequesting = false;
		UISystem.Instance.OnLoadOK(gameObject);
		if (ret.Success)
		{
			SelectRuneMaterialsAuto();
		}
	}

	/// <summary>
	/// An underscore-separated list of card IDs, split in init into EliminateCardArr;
	/// SelectCardMaterialsAuto never picks a material whose card ID is in it.
	/// </summary>
	private string EliminateCard = "8104_8105_8106_8107_8108_8109_8110_8111_8112_8113_8114_8115_8116_8117_8118_8119_8120_8121_8122_8123_8124_8125_8126_8127_8128_8129_8130_8131_8138_8139_8140_8141_8142_8143_8144_8145_8146_8147_8148_8149_8151_8152_8153_8154_8155_8156_8157_8158_8159_8160_8161_8162_8163_8164_8165_8166_8167_8168_8169_8170_8171_8172_8173_8174_8175_8176_8177_8178_8179_8180_8181_8182_8183_8184_8185_8186_8188_8189_8190_8191_8192_8193_8194_8195_8196_8197_8198_8199";
	private List<string> EliminateCardArr;

	/// <summary>
	/// exp is the weighted experience used for sorting and the greedy fill. id is the catalog card
	/// ID, and userID is the owned instance. star is filled for runes only.
	/// </summary>
	public struct MaterialInfo
	{
		public int exp;
		public string id;
		public string userID;
		public int star;
	}

	/// <summary>
	/// Puts DogFoodIDs entries ahead of other cards, then higher exp ahead of lower. Ties go to the
	/// larger numeric userID: for x "12" and y "30" it returns 1, so x comes after y. A negative
	/// result means x comes first.
	/// </summary>
	public class ComparerCardExp : IComparer<MaterialInfo>
	{
		public int Compare(MaterialInfo x, MaterialInfo y)
		{
			if (CardDataBase.DogFoodIDs.Contains(x.id))
			{
				if (!CardDataBase.DogFoodIDs.Contains(y.id))
				{
					return -1;
				}
			}
			else if (CardDataBase.DogFoodIDs.Contains(y.id))
			{
				return 1;
			}

			if (x.exp > y.exp)
				return -1;
			else if (x.exp < y.exp)
				return 1;
			if ((long.Parse(y.userID) > long.Parse(x.userID)))
			{
				return 1;
			}
			return -1;
		}
	}

    /// <summary>
    /// Orders by higher exp, then higher star, then larger userID, each by subtraction of y minus
    /// x.
    /// </summary>
    public class ComparerRuneExp : IComparer<MaterialInfo>
    {
        public int Compare(MaterialInfo x, MaterialInfo y)
        {
            int res = y.exp - x.exp;
            if (res == 0)
            {
                res = y.star - x.star;

                if (res == 0)
                {
                    res = int.Parse(y.userID) - int.Parse(x.userID);
                }
            }
            return res;
        }
    }

    /// <summary>
    /// Candidates are cards passing OnCanSelect_CardMaterial with bCheckbox true, so at level 0.
    /// They must also have zero Exp and a Cost of at most 90. Cards above three stars are kept only
    /// if listed in DogFoodIDs.
    /// </summary>
    private SortList<MaterialInfo> GenerateCardMaterialList()
    {
        SortList<MaterialInfo> expList = new SortList<MaterialInfo>(new ComparerCardExp());
        string[] cardIDs = UserData.Instance.Cards.GetUserCardIDs();
        if (cardIDs == null)
        {
            DebugLog.LogError("Found No Card!");
            return expList;
        }

        MaterialInfo info = new MaterialInfo();
        int index = cardIDs.Length;
        int strengExpAdd = UserData.Instance.Legion.StrengExpAdd;
        // Bonuses below 1 are raised to 1, so the weights here always include at least a 1% bonus,
        // unlike calculateCardPrice.
        if (strengExpAdd < 1)
        {
            strengExpAdd = 1;
        }

        while (--index > -1)
        {
            string userID = cardIDs[index];

            if (!OnCanSelect_CardMaterial(userID, true))
                continue;

            UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
            // level-1 cards only
            if (userCardInfo.Exp > 0 || userCardInfo.BaseCard.Cost > 90)
            {
                continue;
            }

            CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
            if (userCardInfo == null || cardData == null || (cardData.Star > 3 && !CardDataBase.DogFoodIDs.Contains(userCardInfo.CardId)))
            {
                continue;
            }

            // Example: BaseExp 100, Exp 0, bonus 1 and three stars give 100 * 1.01 * 0.8 = 80.8,
            // truncated to 80.
            int expTotal = (int)((userCardInfo.Exp + cardData.BaseExp) * (1.0f + strengExpAdd * 0.01f) * (0.5f + 0.1f * cardData.Star));
            if (expTotal <= 0)
            {
                continue;
            }
            info.id = cardData.CardId;
            info.exp = expTotal;
            info.userID = userID;
            expList.Add(info);
        }								

        return expList;
    }

    /// <summary>
    /// Replaces the current materials with a greedy pick from the sorted candidates, aiming at the
    /// experience needed to reach the level cap.
    /// </summary>
    private void SelectCardMaterialsAuto()
    {
        if (m_SelectData.m_strIDs.Count < 1)
        {
            return;
        }
        //get target
        UserCardInfo userCardInfoTarget = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
        if (userCardInfoTarget == null)
        {
            DebugLog.LogError("Target cannot found! UserID:" + m_SelectData.m_strIDs[0]);
            return;
        }
        CardData cardDataTarget = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfoTarget.CardId);
        if (cardDataTarget == null)
        {
            DebugLog.LogError("Card Not Exist In DataBase! ID:" + userCardInfoTarget.CardId);
            return;
        }

        //做一个降序的列表
        SortList<MaterialInfo> expList = GenerateCardMaterialList();
        int expCount = expList.Count;
        if (expCount < 1)
        {
            GeneralMessageBoxController.Pop("HD_enchant_noAvailable");
            return;
        }

        m_MaterialData.m_strIDs.Clear();
        // The experience still missing to the cap: the ExpArray entry at MaxLevelAfterEvolution
        // for evolved cards, else at MaxLevel, minus current Exp.
        float neededExp = cardDataTarget.ExpArray[userCardInfoTarget.Evolution ? CardData.MaxLevelAfterEvolution : CardData.MaxLevel] - userCardInfoTarget.Exp;
        //从大到小添加材料
        for (int i = 0; i < expCount; i++)
        {
            if(EliminateCardArr.Contains(expList[i].id))
            {
                continue;
            }
            // A candidate is taken unless it overshoots the remaining need by 10 or more. Example:
            // need 100 with candidates 80, 50, 30, 15. Taking 80 leaves 20, 50 (to -30) and 30 (to
            // -10) are skipped, and 15 leaves 5.
            if (neededExp - expList[i].exp > -10.0f)
            {
                neededExp -= expList[i].exp;
                m_MaterialData.m_strIDs.Add(expList[i].userID);
                if (neededExp <= 0.0f)
                {
                    break;
                }
            }
        }

        //判断是否需要添加升级卡
        int realSize = m_MaterialData.m_strIDs.Count;
        // If the need is still unmet, the last candidate in sorted order is added unless it was
        // just added or is eliminated. In the example above 15 was already last, so nothing is
        // added.
        if (neededExp > 0.0f)
        {
            if (realSize < 1 || m_MaterialData.m_strIDs[realSize - 1] != expList[expCount - 1].userID)
            {
                if (!EliminateCardArr.Contains(expList[expCount - 1].id))
                {
                    m_MaterialData.m_strIDs.Add(expList[expCount - 1].userID);
                }
            }
        }

        //刷新
        SetStrengthenOpData();
    }

    /// <summary>
    /// Same filtering as the card list but without the cost or DogFoodIDs rules, and the weight has
    /// no star factor.
    /// </summary>
    private SortList<MaterialInfo> GenerateRuneMaterialList()
    {
        SortList<MaterialInfo> expList = new SortList<MaterialInfo>(new ComparerRuneExp());
        string[] runeIDs = UserData.Instance.Runes.GetUserRuneIDs();
        if (runeIDs == null)
        {
            DebugLog.LogError("Found No Rune!");
            return expList;
        }

        MaterialInfo info = new MaterialInfo();
        int index = runeIDs.Length;
        int strengExpAdd = UserData.Instance.Legion.StrengExpAdd;
        if (strengExpAdd < 1)
        {
            strengExpAdd = 1;
        }

        while (--index > -1)
        {
            string userID = runeIDs[index];

            if (!OnCanSelect_RuneMaterial(userID, true))
                continue;

            UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
            // level-1 cards only
            if (userRuneInfo.Exp > 0)
            {
                continue;
            }

            RuneData runeData = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
            if (userRuneInfo == null || runeData == null || runeData.Star > 3)
            {
                continue;
            }

            int expTotal = (int)((userRuneInfo.Exp + runeData.BaseExp) * (1.0f + strengExpAdd * 0.01f));
            if (expTotal <= 0)
            {
                continue;
            }

            info.star = runeData.Star;
            info.exp = expTotal;
            info.userID = userID;
            expList.Add(info);
        }

        return expList;
    }

    /// <summary>
    /// Same greedy fill as for cards, without the elimination list; the target need is the ExpArray
    /// entry at RuneData.MaxLevel minus current Exp.
    /// </summary>
    private void SelectRuneMaterialsAuto()
    {
        if (m_SelectData.m_strIDs.Count < 1)
        {
            return;
        }
        //get target
        UserRuneInfo runeInfoTarget = UserData.Instance.Runes.GetUserRuneInfo(m_SelectData.m_strIDs[0]);
        if (runeInfoTarget == null)
        {
            DebugLog.LogError("Target cannot found! UserID:" + m_SelectData.m_strIDs[0]);
            return;
        }
        RuneData runeDataTarget = Singleton<RuneDataBase>.Instance.GetRuneForID(runeInfoTarget.RuneId);
        if (runeDataTarget == null)
        {
            DebugLog.LogError("Card Not Exist In DataBase! ID:" + runeInfoTarget.RuneId);
            return;
        }

        //做一个降序的列表
        SortList<MaterialInfo> expList = GenerateRuneMaterialList();
        int expCount = expList.Count;
        if (expCount < 1)
        {
            GeneralMessageBoxController.Pop("HD_enchant_noAvailable");
            return;
        }

        m_MaterialData.m_strIDs.Clear();
        float neededExp = runeDataTarget.ExpArray[RuneData.MaxLevel] - runeInfoTarget.Exp;

        //从大到小添加材料
        for (int i = 0; i < expCount; i++)
        {
            if (neededExp - expList[i].exp > -10.0f)
            {
                neededExp -= expList[i].exp;
                m_MaterialData.m_strIDs.Add(expList[i].userID);
                if (neededExp <= 0.0f)
                {
                    break;
                }
            }
        }

        //判断是否需要添加升级卡
        int realSize = m_MaterialData.m_strIDs.Count;
        if (neededExp > 0.0f)
        {
            if (realSize < 1 || m_MaterialData.m_strIDs[realSize - 1] != expList[expCount - 1].userID)
            {
                m_MaterialData.m_strIDs.Add(expList[expCount - 1].userID);   
            }
        }

        //刷新
        SetStrengthenOpData();
    }

    /// <summary>
    /// User ID of the item strengthened last, passed to the result window by
    /// ShowEnchantResultWindow.
    /// </summary>
    private string pendingShowCardRuneId = "";
}
