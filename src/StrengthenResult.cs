/*
 * Result window shown after a card or rune operation. Each public result method finds the owned
 * card or rune, instantiates its element under m_Cardparent and a result panel prefab under
 * m_ParentObj, and fills that panel with the method's values. Several of them then size the exp
 * bar by scaling m_uisprExpRed on x against the width saved in OnLoad, and set its label. The
 * stored ID and the card-or-rune flag are read later by OnGUIClickDefDetails to open the details
 * window.
 */
using UnityEngine;

public class StrengthenResult : UIWindow
{
	/// <summary>
	/// m_Cardparent holds the card or rune element, while m_ParentObj holds the result panel.
	/// </summary>
	public Transform m_Cardparent;

	public GameObject m_objCardElement;
	public GameObject m_objRuneElement;

	public GameObject m_StrengthenCardObj;
	public GameObject m_EnhanceCardObj;
	public GameObject m_StrengthenRuneObj;

	public GameObject m_EvolutionObj;
	public GameObject m_ContractObj;
	public GameObject m_expLine;
	public GameObject m_WashObj;
	public GameObject m_SoulReleaseObj;
	public GameObject m_GraceFromGodObj;
	public GameObject m_CardAwakeningObj;
	public UISprite m_uisprExpRed;
	public UILabel m_labeExpNum;
	public UILabel m_uilabLevel;

	public Transform m_ParentObj;
	
	string m_strID;
	int m_n32level;
	int m_n32exp;
	
	/// <summary>
	/// Full x scale of the exp bar, captured in OnLoad; every bar width is a fraction of it.
	/// </summary>
	float m_fExpLength;

	/// <summary>
	/// Hidden by the enhance, soul, awakening and camp results; the contract result hides m_expLine
	/// instead.
	/// </summary>
	public GameObject m_objExpLine;
	/// <summary>
	/// Picks card or rune details in OnGUIClickDefDetails. Only InitCard, InitEnhanceCard and
	/// InitRune assign it, so the other methods leave it at its last value, which starts as true.
	/// </summary>
	bool m_bIsCard = true;

	protected override void OnLoad(UISystem.Navigation op)
	{
		// Saves the authored bar width and empties the bar. Result methods must run after this,
		// because before it m_fExpLength is 0 and every computed bar width would be 0.
		Vector3 v3 = m_uisprExpRed.transform.localScale;
		m_fExpLength = v3.x;
		v3.x = 0;
		m_uisprExpRed.transform.localScale = v3; 
	}

	public void InitCard(string id, int exp, int preExp, int level1, int level2)
	{
		// Sent before the lookup, so it fires even when the card is missing and the method returns
		// early; EnterStrengthResult at the end fires only on success.
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.FinishStrengthCard);

		// Lookup rule used by every card method here: Cards is searched when it exists, and
		// CardGroup only when Cards is null, not when the ID is absent from Cards. InitRune does
		// the same with Runes.
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}

		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}

		m_bIsCard = true;
		m_strID = id;
		m_n32level = level2;
		m_n32exp = exp;

		GameObject cardElement = GameObject.Instantiate(m_objCardElement);
		cardElement.transform.parent = m_Cardparent;
		cardElement.transform.localPosition = new Vector3(0, 0, -1);
		cardElement.transform.localScale = new Vector3(1, 1, 1);
		cardElement.name = "CardElement_" + m_strID;

		m_uilabLevel.text = level2.ToString();
		cardElement.GetComponent<UICardElement>().setCard(userCard.UserCardId, level2);

		//stronger obj
		GameObject strongerObj = GameObject.Instantiate(m_StrengthenCardObj);
		strongerObj.transform.parent = m_ParentObj;
		strongerObj.transform.localPosition = Vector3.zero;
		strongerObj.transform.localScale = Vector3.one;
		// The panel computes its own stat labels and exp bar from the same arguments, while this
		// window's bar below is sized separately.
		strongerObj.GetComponent<StrengthenCardObj>().Init(id, exp, preExp, level1, level2);

		CardData data = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
		// Bar width is (exp - ExpArray[level2]) / (ExpArray[next] - ExpArray[level2]) times the
		// full width. For example, ExpArray[3]=100, ExpArray[4]=250, exp 160 and level2 3 give
		// 60/150 = 0.4 of full, with label 60/150. When next passes the cap for the card's
		// evolution state, the bar is full and reads max.
		int next = level2 + 1;
		int levelmax = userCard.Evolution ? CardData.MaxLevelAfterEvolution : CardData.MaxLevel;
		Vector3 v3 = m_uisprExpRed.transform.localScale;
		if (next > levelmax)
		{
			v3.x = m_fExpLength;
			m_labeExpNum.text = "max";
		}
		else
		{
			v3.x = (float)(exp - (float)data.ExpArray[level2]) / (data.ExpArray[next] - data.ExpArray[next-1]) * m_fExpLength;
			m_labeExpNum.text = ((int)(exp - (float)data.ExpArray[level2])).ToString() + "/" + (data.ExpArray[next] - data.ExpArray[next - 1]).ToString();
		}
		m_uisprExpRed.transform.localScale = v3; 

		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthResult);
	}

	public void InitEnhanceCard(string id, bool isAtk, string lastAddValue, string nextValue, int level1, int level2)
	{
		// Enhancement results hide the exp line, and the level labels come from the given levels
		// rather than the card's stored level.
		m_objExpLine.SetActive(false);
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}
		
		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}

		m_bIsCard = true;
		m_strID = id;
		m_n32level = level2;
		
		GameObject cardElement = GameObject.Instantiate(m_objCardElement);
		cardElement.transform.parent = m_Cardparent;
		cardElement.transform.localPosition = new Vector3(0, 0, -1);
		cardElement.transform.localScale = new Vector3(1, 1, 1);
		cardElement.name = "CardElement_" + m_strID;
		m_uilabLevel.text = level2.ToString();
		cardElement.GetComponent<UICardElement>().setCard(userCard.UserCardId, level2);

		//stronger obj
		GameObject strongerObj = GameObject.Instantiate(m_EnhanceCardObj);
		strongerObj.transform.parent = m_ParentObj;
		strongerObj.transform.localPosition = Vector3.zero;
		strongerObj.transform.localScale = Vector3.one;
		EnhanceCardObj enhanceCardObj = strongerObj.GetComponent<EnhanceCardObj>();

		CardData data = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
		string curVaule = "";
		if (isAtk)
		{
			curVaule = data.AttackArray[userCard.Level].ToString();;
		}
		else
		{
			curVaule = data.HpArray[userCard.Level].ToString();;
		}

		// The panel gets both levels as text plus the caller's last added value and next value.
		enhanceCardObj.Init(isAtk, level1.ToString(), level2.ToString(), lastAddValue, nextValue);

		int next = level2 + 1;
		int levelmax = userCard.Evolution ? CardData.MaxLevelAfterEvolution : CardData.MaxLevel;
		Vector3 v3 = m_uisprExpRed.transform.localScale;
		// Only the max case touches the bar; below the cap its x scale stays as it was, which
		// after OnLoad is empty.
		if (next > levelmax)
		{
			v3.x = m_fExpLength;
			m_labeExpNum.text = "max";
		}
		m_uisprExpRed.transform.localScale = v3; 

		// From level 10 a message box opens with the attack-full or HP-full text key, chosen by
		// isAtk, which the callback captures.
		if (level2 >= 10)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {

				AlphaBox mBox = layer.GetComponent<AlphaBox>();

				if (isAtk)
				{
					mBox.Init("ui_Enhance_AtkFull", "dialog_sclose");
				}
				else
				{
					mBox.Init("ui_Enhance_HpFull", "dialog_sclose");
				}
				
			});
		}
	}

	public void SoulSwornCard(string id,int AddAtk, int AddHp, int AtkOld, int HpOld)
	{
		m_objExpLine.SetActive(false);
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}
		
		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}

		m_strID = id;
				
		GameObject cardElement = GameObject.Instantiate(m_objCardElement);
		cardElement.transform.parent = m_Cardparent;
		cardElement.transform.localPosition = new Vector3(0, 0, -1);
		cardElement.transform.localScale = new Vector3(1, 1, 1);
		cardElement.name = "CardElement_" + id;
		// The element is set with level 0, and this result has no exp bar, guide event or
		// m_bIsCard update.
		cardElement.GetComponent<UICardElement>().setCard(userCard.UserCardId, 0);

		//stronger obj
		GameObject strongerObj = GameObject.Instantiate(m_SoulReleaseObj);
		strongerObj.transform.parent = m_ParentObj;
		strongerObj.transform.localPosition = Vector3.zero;
		strongerObj.transform.localScale = Vector3.one;
		strongerObj.GetComponent<SoulSwornResuli>().Init(AddAtk, AddHp, AtkOld, HpOld);
	}
		 
	/// <summary>
	/// Awakening result showing old and new skill names. The card is looked up in the owned
	/// list or the card group, and both skills must be non-null.
	/// </summary>
	public void CardAwekening(string id,SkillData oldSkill, SkillData newSkill, string oldLevel, string newLevel)
	{
		m_objExpLine.SetActive(false);
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}

		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}
		
		m_strID = id;
		
		GameObject cardElement = GameObject.Instantiate(m_objCardElement);
		cardElement.transform.parent = m_Cardparent;
		cardElement.transform.localPosition = new Vector3(0, 0, -1);
		cardElement.transform.localScale = new Vector3(1, 1, 1);
		cardElement.name = "CardElement_" + id;
		// newLevel is passed to setCard as well as to the panel, which shows both skill names and
		// both level strings.
		cardElement.GetComponent<UICardElement>().setCard(userCard.UserCardId, 0, false, false, newLevel);
		
		//stronger obj
		GameObject strongerObj = GameObject.Instantiate(m_CardAwakeningObj);
		strongerObj.transform.parent = m_ParentObj;
		strongerObj.transform.localPosition = Vector3.zero;
		strongerObj.transform.localScale = Vector3.one;
		strongerObj.GetComponent<CardAwakeningObj>().Init(oldSkill.Name, newSkill.Name, oldLevel, newLevel);
	}
	public void CardCamp(string id , string oldCamp , string Camp)
	{
		m_objExpLine.SetActive(false);
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}		
		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}		
		m_strID = id;		
		GameObject cardElement = GameObject.Instantiate(m_objCardElement);
		cardElement.transform.parent = m_Cardparent;
		cardElement.transform.localPosition = new Vector3(0, 0, -1);
		cardElement.transform.localScale = new Vector3(1, 1, 1);
		cardElement.name = "CardElement_" + id;
		cardElement.GetComponent<UICardElement>().setCard(userCard.UserCardId,0);
		GameObject strongerObj = GameObject.Instantiate(m_GraceFromGodObj);
		strongerObj.transform.parent = m_ParentObj;
		strongerObj.transform.localPosition = Vector3.zero;
		strongerObj.transform.localScale = Vector3.one;
		// The panel gets only the old and new camp strings, and no exp bar or guide event follows.
		strongerObj.GetComponent<GraceFromGodResuli>().Init(oldCamp ,Camp);
	}
	/// <summary>
	/// Evolution and wash results share InitEvolutionWashCard and the EvolutionWashObj component.
	/// The flag only picks the prefab: m_EvolutionObj here and m_WashObj in InitWashCard.
	/// </summary>
	public void InitEvolutionCard(string id, string strSkillNew, string strSkillLevel, string strSkillOld, int washTime, bool isPreview)
	{
		InitEvolutionWashCard(id, strSkillNew, strSkillLevel, strSkillOld, washTime, isPreview, true);
	}

	public void InitContractCard(string id, string strSkillNew, string strSkillOld)
	{
		// Forwards to the private overload with skill level "0", wash time 0 and no preview, so
		// contract panels always get those fixed values.
		InitContractCard(id, strSkillNew, "0", strSkillOld, 0, false, true);
	}

	public void InitWashCard(string id, string strSkillNew, string strSkillLevel, string strSkillOld, int washTime, bool isPreview)
	{
		InitEvolutionWashCard(id, strSkillNew, strSkillLevel, strSkillOld, washTime, isPreview, false);
	}

	void InitEvolutionWashCard(string id, string strSkillNew, string strSkillLevel, string strSkillOld, int washTime, bool isPreview, bool isEvolution)
	{
		// The ID is stored before the lookup, so the details button keeps it even if the card is
		// missing and the method returns.
		m_strID = id;

		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}
		
		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}
		
		GameObject cardElement = GameObject.Instantiate(m_objCardElement);
		cardElement.transform.parent = m_Cardparent;
		cardElement.transform.localPosition = new Vector3(0, 0, -1);
		cardElement.transform.localScale = new Vector3(1, 1, 1);
		cardElement.name = "CardElement_" + m_strID;
		// Unlike InitCard, level and exp here come from the stored card, not from arguments.
		cardElement.GetComponent<UICardElement>().setCard(userCard.UserCardId, userCard.Level, false, false, true);
		
		CardData data = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
		m_uilabLevel.text = userCard.Level.ToString();
		
		//stronger obj
		GameObject strongerObj = GameObject.Instantiate(isEvolution ? m_EvolutionObj : m_WashObj);
		strongerObj.transform.parent = m_ParentObj;
		strongerObj.transform.localPosition = Vector3.zero;
		strongerObj.transform.localScale = Vector3.one;
		strongerObj.GetComponent<EvolutionWashObj>().Init(id, strSkillNew, strSkillLevel, strSkillOld, washTime, isPreview);

		int next = userCard.Level + 1;
		// The cap is the post-evolution maximum for every card here, whether or not it has
		// evolved.
		int levelmax = CardData.MaxLevelAfterEvolution;
		Vector3 v3 = m_uisprExpRed.transform.localScale;
		if (next > levelmax)
		{
			v3.x = m_fExpLength;
			m_labeExpNum.text = "max";
		}
		else
		{
			// Clamp01 keeps the fraction within 0..1. For example, Exp 300 at Level 4 with
			// ExpArray[4]=280 and ExpArray[5]=330 gives 20/50 = 0.4 of the full width.
			v3.x = m_fExpLength * Mathf.Clamp01((float)(userCard.Exp - (float)data.ExpArray[userCard.Level]) / (data.ExpArray[next] - data.ExpArray[next-1]));
			m_labeExpNum.text = ((int)(userCard.Exp - (float)data.ExpArray[userCard.Level])).ToString() + "/" + (data.ExpArray[next] - data.ExpArray[next - 1]).ToString();
		}
		m_uisprExpRed.transform.localScale = v3; 
		
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthResult);
	}

	void InitContractCard(string id, string strSkillNew, string strSkillLevel, string strSkillOld, int washTime, bool isPreview, bool isEvolution)
	{
		m_strID = id;
		// The exp line is hidden, yet the bar and label below are still sized from the card's
		// stored level and exp.
		m_expLine.gameObject.SetActive(false);
		UserCardInfo userCard = null;
		if (UserData.Instance.Cards != null)
		{
			userCard = UserData.Instance.Cards.GetUserCardInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}
		
		if (userCard == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}
		
		GameObject cardElement = GameObject.Instantiate(m_objCardElement);
		cardElement.transform.parent = m_Cardparent;
		cardElement.transform.localPosition = new Vector3(0, 0, -1);
		cardElement.transform.localScale = new Vector3(1, 1, 1);
		cardElement.name = "CardElement_" + m_strID;
		// The element is set with level 15, while the level label below uses the card's stored
		// level.
		cardElement.GetComponent<UICardElement>().setCard(userCard.UserCardId, 15, false, false, true);
		
		CardData data = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);
		m_uilabLevel.text = userCard.Level.ToString();
		
		//stronger obj
		GameObject strongerObj = GameObject.Instantiate(m_ContractObj);
		strongerObj.transform.parent = m_ParentObj;
		strongerObj.transform.localPosition = Vector3.zero;
		strongerObj.transform.localScale = Vector3.one;
		strongerObj.GetComponent<ContractObj>().Init(id, strSkillNew, strSkillLevel, strSkillOld, washTime, isPreview);
		
		int next = userCard.Level + 1;
		int levelmax = CardData.MaxLevelAfterEvolution;
		Vector3 v3 = m_uisprExpRed.transform.localScale;
		if (next > levelmax)
		{
			v3.x = m_fExpLength;
			m_labeExpNum.text = "max";
		}
		else
		{
			v3.x = m_fExpLength * Mathf.Clamp01((float)(userCard.Exp - (float)data.ExpArray[userCard.Level]) / (data.ExpArray[next] - data.ExpArray[next - 1]));
			m_labeExpNum.text = ((int)(userCard.Exp - (float)data.ExpArray[userCard.Level])).ToString() + "/" + (data.ExpArray[next] - data.ExpArray[next - 1]).ToString();
		}
		m_uisprExpRed.transform.localScale = v3; 
		
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthResult);
	}


	public void InitRune(string id, int exp, int preExp, int level1,  int level2)
	{
		UserRuneInfo userRune = null;
		if (UserData.Instance.Runes != null)
		{
			userRune = UserData.Instance.Runes.GetUserRuneInfo(id);
		}
		else if (UserData.Instance.CardGroup != null)
		{
			userRune = UserData.Instance.CardGroup.GetUserRuneInfo(id);
		}
		
		if (userRune == null)
		{
			DebugLog.LogError("userruneInfo == null");
			return;
		}

		// False makes OnGUIClickDefDetails open rune details, so the ID stored beside it is
		// treated as a rune ID.
		m_bIsCard = false;
		m_strID = id;
		m_n32level = level2;
		m_n32exp = exp;
		
		GameObject runeElement = GameObject.Instantiate(m_objRuneElement);
		runeElement.transform.parent = m_Cardparent;
		runeElement.transform.localPosition = new Vector3(0, 0, -1);
		runeElement.transform.localScale = new Vector3(1, 1, 1);
		runeElement.name = "RuneElement_" + m_strID;

		m_uilabLevel.text = level2.ToString();
		runeElement.GetComponent<UIRuneElement>().setRune(userRune.UserRuneId, level2);

		//stronger obj
		GameObject strongerObj = GameObject.Instantiate(m_StrengthenRuneObj);
		strongerObj.transform.parent = m_ParentObj;
		strongerObj.transform.localPosition = Vector3.zero;
		strongerObj.transform.localScale = Vector3.one;
		strongerObj.GetComponent<StrengthenRuneObj>().Init(id, exp, preExp, level1, level2);

		RuneData data = Singleton<RuneDataBase>.Instance.GetRuneForID(userRune.RuneId);
		Vector3 v3 = m_uisprExpRed.transform.localScale;
		// A rune at or past RuneData.MaxLevel shows a full bar. Otherwise the span is
		// ExpArray[level2 + 1] - ExpArray[level2]; for example, ExpArray[2]=40, ExpArray[3]=100
		// and exp 70 at level 2 give 30/60, which is half the width, with label 30/60.
		if (level2 >= RuneData.MaxLevel)
		{
			v3.x = m_fExpLength;
			m_labeExpNum.text = "max";
		}
		else
		{
			v3.x = m_fExpLength * Mathf.Clamp01((float)(exp - (float)data.ExpArray[level2]) / (data.ExpArray[level2 + 1] - data.ExpArray[level2]));
			m_labeExpNum.text = ((int)(exp - (float)data.ExpArray[level2])).ToString() + "/" + (data.ExpArray[level2 + 1] - data.ExpArray[level2]).ToString();
		}
		m_uisprExpRed.transform.localScale = v3; 

		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthResult);
	}

	void OnGUIClickDefDetails()
	{
		// With no stored ID there is nothing to show; methods that fail their lookup before
		// storing the ID leave it unchanged.
		if (string.IsNullOrEmpty(m_strID))
		{
			return;
		}
		
		if (m_bIsCard)
		{     
			// The owned-card and owned-rune lists are used, falling back to the card group as the
			// Init methods do.
			CardRuneDetailsWindow.ShowUserCard(UserData.Instance.Cards != null ? UserData.Instance.Cards.GetUserCardInfo(m_strID) : UserData.Instance.CardGroup.GetUserCardInfo(m_strID), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
		}
		else
		{
			CardRuneDetailsWindow.ShowUserRune(UserData.Instance.Runes != null ? UserData.Instance.Runes.GetUserRuneInfo(m_strID) : UserData.Instance.CardGroup.GetUserRuneInfo(m_strID), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
		}
	}
	
	private void OnClickBackButton()
	{
		// Leaves this result window through UISystem, with no callback.
		UISystem.Instance.Backward(this.gameObject, null);
	}
}
