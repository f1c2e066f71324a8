/*
 * Drives a card-wash screen with two modes: standard (superwash.php) and senior (SeniorWash.php),
 * each with its own panel, cost labels, four item slots and wash button. init asks both services
 * for player state (Default) and eligible cards (SelectCard). Those replies set the balances, the
 * per-mode enable flags and the card-id lists that OnCanShow filters by. The card picked through
 * SelectBase is stored in m_SelectElementData, and Refresh rebuilds both previews and requests
 * costs for the first id. A wash posts that id and opens an enchant window; after OnEnchantOver,
 * the next Refresh re-requests state, costs and user cards instead of rebuilding previews.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SuperClear : MonoBehaviour 
{
	/// <summary>
	/// m_pobjStandard/m_pobjStan show the standard mode and m_pobjHighOrder/m_pobjHigh the senior
	/// mode; OnGoUP and OnGoDown activate one pair and hide the other, and OnExplain reads
	/// m_pobjHighOrder to choose its rule box.
	/// </summary>
	public GameObject m_pobjStandard = null;
	public GameObject m_pobjHighOrder = null;
	public GameObject m_pobjStan = null;
	public GameObject m_pobjHigh = null;

	public UILabel m_labelClearTime = null;
	public UILabel m_labelGold = null;
	public UILabel m_labelGen = null;
	public UILabel m_labelIcon1 = null;
	public UILabel m_labelIcon2 = null;
	public UILabel m_labelIcon3 = null;
	public UILabel m_labelIcon4 = null;

	public UITexture m_textureItem1 = null;
	public UITexture m_textureItem2 = null;
	public UITexture m_textureItem3 = null;
	public UITexture m_textureItem4 = null;

	public GameObject m_Btn_Detail = null;

	public UILabel m_labelUserGold;
	public UILabel m_labelUserGen;
	public UIButton m_pobjButtonClearon;

	public UILabel[] labelIconArr = null;
	public UITexture[] textTureIconArr = null;
	//-- High init-----------
	public UILabel m_labelHClearTime = null;
	public UILabel m_labelHGold = null;
	public UILabel m_labelHGen = null;

	public UILabel m_labelHIcon1 = null;
	public UILabel m_labelHIcon2 = null;
	public UILabel m_labelHIcon3 = null;
	public UILabel m_labelHIcon4 = null;

	public UITexture m_textureHItem1 = null;
	public UITexture m_textureHItem2 = null;
	public UITexture m_textureHItem3 = null;
	public UITexture m_textureHItem4 = null;

	public GameObject m_Btn_HDetail = null;
	public UIButton m_pobjHButtonClearon;

	public UILabel[] labelHIconArr = null;
	public UITexture[] textTureHIconArr = null;


	/// <summary>
	/// Selection shared with the SelectBase picker; every request here uses only m_strIDs[0].
	/// </summary>
	private SelectElementData m_SelectElementData = new SelectElementData(); 


	private GameObject m_pobjElement = null;
	private GameObject m_pobjHighElement = null;



	public  GameObject m_objCardElement;
	public  GameObject m_objCardHighElement;

	/// <summary>
	/// Set to true when a Default reply reports WashState 1; any other state leaves the earlier
	/// value. Combined with hasTarget, they enable the wash buttons.
	/// </summary>
	private bool  isClear = false;
	private bool  isHighClear = false;
	/// <summary>
	/// Id of the skill about to be replaced, captured in the confirmation box so the result window
	/// can show old and new together; reset to null at each wash attempt.
	/// </summary>
	private string skillName = null;
	/// <summary>
	/// 0 for standard, 1 for senior; OnGetUserCards uses it to pick SuperWashTime or
	/// SuperHighWashTime.
	/// </summary>
	private int washType;
	public Transform m_pobjParent;
	public Transform m_pobjHighParent;

	/// <summary>
	/// Filled from the SelectCard replies with trimmed ids; OnCanShow calls Contains on
	/// showUserCardId, so that reply must have arrived before the picker opens.
	/// </summary>
	public List<string>  showUserCardId;
	public List<string>  showHUserCardId;


	public void init()
	{
		// The slot arrays are built before the requests because the Default reply handlers index
		// them.
		labelIconArr = new UILabel[]{m_labelIcon1,m_labelIcon2,m_labelIcon3,m_labelIcon4};
		textTureIconArr = new UITexture[]{m_textureItem1,m_textureItem2,m_textureItem3,m_textureItem4};

		//-----High init-----
		labelHIconArr = new UILabel[]{m_labelHIcon1,m_labelHIcon2,m_labelHIcon3,m_labelHIcon4};
		textTureHIconArr = new UITexture[]{m_textureHItem1,m_textureHItem2,m_textureHItem3,m_textureHItem4};

		GameServer.Instance.Request("superwash.php?do=Default",null,OnSuperMesRes);

		GameServer.Instance.Request("superwash.php?do=SelectCard",null,OnSuperSelectRes);

		GameServer.Instance.Request("SeniorWash.php?do=Default",null,OnHighSuperMesRes);

		GameServer.Instance.Request("SeniorWash.php?do=SelectCard",null,OnHighuperSelectRes);

		m_Btn_Detail.gameObject.SetActive(false);
		m_Btn_HDetail.gameObject.SetActive(false);
	}

	/// <summary>
	/// With the selection emptied, Refresh takes the no-card path: costs show "0" and the buttons
	/// are disabled.
	/// </summary>
	public void CleanView()
	{
		m_SelectElementData.m_strIDs.Clear ();
		Refresh ();
	}

	/// <summary>
	/// The enchant flag is consumed once: one Refresh after OnEnchantOver re-requests server data,
	/// and the next one rebuilds previews.
	/// </summary>
	public void Refresh ()
	{
		if(isEnchantOver){

			isEnchantOver = false;
			showWashResult();
			return;
		}

		ShowSelectCard ();
	}

	private bool isEnchantOver;

	/// <summary>
	/// Old previews are destroyed first so repeated refreshes do not stack clones.
	/// </summary>
	private void ShowSelectCard ()
	{
		bool isCard = true;

		if (m_pobjElement != null)
		{
			Destroy (m_pobjElement);
			m_pobjElement = null;
		}
		if (m_pobjHighElement != null)
		{
			Destroy (m_pobjHighElement);
			m_pobjHighElement = null;
		}

		if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
		{
			isCard = false;
		}

		UserCardInfo userCardInfo = null;


		// The CardGroup lookup runs only when Cards is null, not when Cards merely lacks the id.
		if (UserData.Instance.Cards != null && m_SelectElementData.m_strIDs.Count > 0)
		{
			userCardInfo = UserData.Instance.Cards.GetUserCardInfo (m_SelectElementData.m_strIDs [0]);
		}else if (UserData.Instance.CardGroup != null && m_SelectElementData.m_strIDs.Count > 0)
		{
			userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo (m_SelectElementData.m_strIDs [0]);
		}

		if (userCardInfo == null)
		{
			isCard = false;
		}

		// No selection or unknown card: zero all cost labels and disable both wash buttons.
		if (!isCard)
		{
			m_labelGold.text = "0";
			m_labelGen.text = "0";
			m_labelClearTime.text = "0";

			m_labelHGold.text = "0";
			m_labelHGen.text = "0";
			m_labelHClearTime.text = "0";
			clearBtnState();

			return;
		}


		// Each mode gets its own clone at z -100 with its collider off, so previews take no
		// clicks; both share the same name.
		GameObject element = GameObject.Instantiate(m_objCardElement),heleement = GameObject.Instantiate(m_objCardHighElement);;
		m_pobjElement = element;
		m_pobjHighElement = heleement;
		element.transform.parent = m_pobjParent;
		heleement.transform.parent = m_pobjHighParent;
		element.transform.localPosition = new Vector3 (0.0f, 0.0f, -100.0f);
		element.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		element.name = "CardElement_" + m_SelectElementData.m_strIDs [0];
		m_pobjElement.GetComponent<BoxCollider> ().enabled = false;

		heleement.transform.localPosition = new Vector3 (0.0f, 0.0f, -100.0f);
		heleement.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		heleement.name = "CardElement_" + m_SelectElementData.m_strIDs [0];
		m_pobjHighElement.GetComponent<BoxCollider> ().enabled = false;

		UICardElement e = element.GetComponent<UICardElement>(),he = heleement.GetComponent<UICardElement>(); 
		e.setCard(userCardInfo.UserCardId,userCardInfo.Level);
		he.setCard(userCardInfo.UserCardId,userCardInfo.Level); 
		clearBtnState();



		// One form carries the id to both cost requests.
		WWWForm post = new WWWForm ();
		post.AddField ("UserCardId", m_SelectElementData.m_strIDs [0].ToString());
		GameServer.Instance.Request ("superwash.php?do=WashCost",post,onWashCostResd);
		GameServer.Instance.Request ("SeniorWash.php?do=WashCost",post,onHighWashCostResd);
	}

	/// <summary>
	/// Shows the standard cost from Coins, Cash and SuperWashTime; a failed reply only calls
	/// OnLoadOK.
	/// </summary>
	void onWashCostResd(GameServer.Response ret)
	{
		if (ret.Success)
		{
			m_labelGold.text= ret.Data["Coins"].ToString();
			m_labelGen.text= ret.Data["Cash"].ToString();
			m_labelClearTime.text= ret.Data["SuperWashTime"].ToString();
		}
		else
		{
			UISystem.Instance.OnLoadOK (this.gameObject);
		}
 
	}
	/// <summary>
	/// Same as onWashCostResd, except the counter comes from SeniorWashTimes.
	/// </summary>
	void onHighWashCostResd(GameServer.Response ret)
	{
		if (ret.Success)
		{
			m_labelHGold.text= ret.Data["Coins"].ToString();
			m_labelHGen.text= ret.Data["Cash"].ToString();
			m_labelHClearTime.text= ret.Data["SeniorWashTimes"].ToString();
		}
		else
		{
			UISystem.Instance.OnLoadOK (this.gameObject);
		}

	}
	//for standard clear
	void OnSuperSelectRes(GameServer.Response ret)
	{
		if(ret.Success)
		{
			showUserCardId = new List<string>();
			if(ret.Data["Cards"] != null)
			{
				for (int i = 0; i < ret.Data["Cards"].Count; i++) {

					showUserCardId.Add(ret.Data["Cards"][i]["UserCardId"].ToString().Trim());
				}
			}
		}
		else
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
		}
	}
	//for high clear
	void OnHighuperSelectRes(GameServer.Response ret)
	{
		if(ret.Success)
		{
			showHUserCardId = new List<string>();
			if(ret.Data["Cards"] != null)
			{
				for (int i = 0; i < ret.Data["Cards"].Count; i++) {
					showHUserCardId.Add(ret.Data["Cards"][i]["UserCardId"].ToString().Trim());
				}
			}
		}
		else
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
		}
	}
	public bool hasTarget
	{
		get { return m_SelectElementData.m_strIDs.Count > 0; }
	}
	/// <summary>
	/// Both Default replies write the same user balance labels, so the later reply's values stay.
	/// int.Parse throws if WashState is not an integer string.
	/// </summary>
	void OnSuperMesRes(GameServer.Response ret)
	{
		if (ret.Success)
		{
			m_labelUserGold.text= ret.Data["Coins"].ToString();
			m_labelUserGen.text= ret.Data["Cash"].ToString();
			m_labelGold.text= "0";
			m_labelGen.text= "0";
			m_labelClearTime.text = "0";
			if(int.Parse(ret.Data["WashState"].ToString()) == 1){

				isClear = true;
				
			}
			clearBtnState();
			refreshClearItemsData(ret.Data["Props"]);

		}
		else 
		{
			UISystem.Instance.OnLoadOK (this.gameObject);
		}

	}
	void OnHighSuperMesRes(GameServer.Response ret)
	{
		if (ret.Success)
		{
			m_labelUserGold.text= ret.Data["Coins"].ToString();
			m_labelUserGen.text= ret.Data["Cash"].ToString();
			m_labelHGold.text= "0";
			m_labelHGen.text= "0";
			m_labelHClearTime.text = "0";
			if(int.Parse(ret.Data["WashState"].ToString()) == 1){
				
				isHighClear = true;
				
			}
			clearBtnState();
			reHighfreshClearItemsData(ret.Data["Props"]);
			
		}
		else 
		{
			UISystem.Instance.OnLoadOK (this.gameObject);
		}
		
	}

	/// <summary>
	/// Each slot shows "Cnt/Num" (Cnt 2, Num 5 gives "2/5"). Slots beyond the reply's count show
	/// "0" and keep their old texture, and props past the fourth are ignored.
	/// </summary>
	void refreshClearItemsData(JsonData data)
	{
		for (int i = 0; i < labelIconArr.Length; i++) {
			
			labelIconArr[i].text = "0";
			
			if(i < data.Count)
			{
				labelIconArr[i].text = data[i]["Cnt"].ToString () + "/" +data[i]["Num"].ToString (); 
				
				Common.LoadPropImg(data[i]["PropId"].ToString(), textTureIconArr[i]);
			}
		}
	}
	void reHighfreshClearItemsData(JsonData data)
	{
		for (int i = 0; i < labelIconArr.Length; i++) {
			
			labelHIconArr[i].text = "0";
			
			if(i < data.Count)
			{
				labelHIconArr[i].text = data[i]["Cnt"].ToString () + "/" +data[i]["Num"].ToString (); 
				
				Common.LoadPropImg(data[i]["PropId"].ToString(), textTureHIconArr[i]);
			}
		}
	}
	/// <summary>
	/// A wash button is enabled only when its mode is allowed and a card is selected; the detail
	/// buttons depend on the selection alone.
	/// </summary>
	void clearBtnState()
	{

		m_pobjButtonClearon.isEnabled = isClear && hasTarget;
		m_pobjHButtonClearon.isEnabled = isHighClear && hasTarget;

		m_Btn_Detail.gameObject.SetActive(hasTarget);
		m_Btn_HDetail.gameObject.SetActive(hasTarget);
	}

	void OnClose()
	{
		UISystem.Instance.Backward (this.gameObject);
	}

	/// <summary>
	/// The filter callbacks are attached before SelectBase.Init. The completion delegate only logs
	/// the count; it does not rebuild the preview.
	/// </summary>
	void onSelectCard()
	{
		UISystem.Instance.CreateWindow ("GUI/StrengthenRoom/SelectBase", delegate(UIWindow layer)
		                                {

			SelectBase sb = layer.GetComponent<SelectBase>();
			m_SelectElementData.m_IsCanSelectCallback = OnCanSelect;
			m_SelectElementData.m_IsCanShowCallback = OnCanShow;
			sb.Init (m_SelectElementData, false, true, SelectBase.InterfaceType.eCard, delegate (SelectElementData data)
		    {
				DebugLog.Log (data.m_strIDs.Count);
			});
		});
	}


	/// <summary>
	/// bCheckbox picks CardGroup or Cards for the lookup. The card is rejected if unknown, absent
	/// from CardDataBase, missing from the standard list or a contract card.
	/// </summary>
	bool OnCanShow(string userID, bool bCheckbox)
	{
		UserCardInfo uci = null;
		// Get card info.
		if (bCheckbox)
		{
			uci = UserData.Instance.CardGroup.GetUserCardInfo (userID);
		}
		else
		{
			uci = UserData.Instance.Cards.GetUserCardInfo (userID);
		}

		if (uci == null)
		{
			return false;
		}

		CardData cd = Singleton<CardDataBase>.Instance.GetCardForID (uci.CardId);

		if (uci == null || cd == null)
		{
			return false;
		}
		if(!showUserCardId.Contains(uci.UserCardId)){
			return false;
		}

		if (uci.BaseCard.isContract)
		{
			return false;
		}

		return true;
	}



	/// <summary>
	/// Any card that passes OnCanShow can be selected.
	/// </summary>
	bool OnCanSelect (string userID, bool bCheckbox)
	{
		return true;
	}

    /// <summary>
    /// The rule box follows the visible mode; OnNewExplain below always opens the senior rules.
    /// </summary>
    void OnExplain()
    {
		if(m_pobjHighOrder.gameObject.activeInHierarchy)
		{
			 UISystem.Instance.CreateMessageBox ("GUI/StrengthenRoom/HighSuperClearRule", delegate(UIMessageBox box)
			                                     {
				
			}); 
		}else{
      UISystem.Instance.CreateMessageBox ("GUI/StrengthenRoom/SuperClearRule", delegate(UIMessageBox box)
            {
				
			});
		}
       
    }

    void OnNewExplain()
    {
        UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/HighSuperClearRule", delegate(UIMessageBox box)
        {

        });
    }

	/// <summary>
	/// Reads m_strIDs[0] before the hasTarget check, so a card must be selected. If the card's
	/// SkillNew maps to known skill data, a confirmation box shows the card and skill names and
	/// only answer 1 washes; otherwise it washes at once.
	/// </summary>
	void OnClearON()
	{	
		
		
		Debug.Log ("current Card Id" + m_SelectElementData.m_strIDs [0].ToString());
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs [0].ToString());
		if(isClear && hasTarget){
			skillName = null;
			if(userCardInfo.SkillNew!=null){
				SkillData skillVo = Singleton<SkillDataBase>.Instance.GetSkillData(userCardInfo.SkillNew);
				if(skillVo!=null)
				{
					UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
					                                   {
						AgreeCancelBox cBox = layer.GetComponent<AgreeCancelBox>();
						cBox.Init("superClearWashTips");
						cBox.Format(new string[] { userCardInfo.BaseCard.CardName, skillVo.Name });
						// skillName keeps the id of the skill about to be replaced so the result window can
						// show old and new together.
						skillName  = skillVo.SkillId;
						cBox.SetCallback(delegate (int ret)
						{
							if(ret == 0)
							{
								Debug.Log("click Cancel");
							}else if(ret == 1)
							{
								Debug.Log("click sure");
								washCard();
							}
						});
					});
				}
				else
				{
					washCard();
				}
			}
			else
			{
				washCard();
			}

		}
	}

	/// <summary>
	/// Same flow as OnClearON, gated by isHighClear and ending in the senior wash; it uses the same
	/// text key.
	/// </summary>
	void OnHighClearON()
	{	
		Debug.Log ("current Card Id" + m_SelectElementData.m_strIDs [0].ToString());
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs [0].ToString());
		if(isHighClear && hasTarget){
			skillName = null;
			if(userCardInfo.SkillNew!=null){
				SkillData skillVo = Singleton<SkillDataBase>.Instance.GetSkillData(userCardInfo.SkillNew);
				if(skillVo!=null)
				{
					UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
					                                   {
						AgreeCancelBox cBox = layer.GetComponent<AgreeCancelBox>();
						cBox.Init("superClearWashTips");
						cBox.Format(new string[] { userCardInfo.BaseCard.CardName, skillVo.Name });
						skillName  = skillVo.SkillId;
						cBox.SetCallback(delegate (int ret)
						{
							if(ret == 0)
							{
								Debug.Log("click Cancel");
							}else if(ret == 1)
							{
								Debug.Log("click sure");
								HighwashCard();
							}
						});
					});
				}
				else
				{
					HighwashCard();
				}
			}
			else
			{
				HighwashCard();
			}
			
		}
	}

	void OnGoUP()
	{
		
		m_pobjHighOrder.gameObject.SetActive(true);
		m_pobjHigh.gameObject.SetActive (true);
		m_pobjStandard.gameObject.SetActive(false);
		m_pobjStan.gameObject.SetActive (false);
	}
	
	void OnGoDown()
	{
		m_pobjStandard.gameObject.SetActive(true);
		m_pobjStan.gameObject.SetActive (true);
		m_pobjHighOrder.gameObject.SetActive(false);
		m_pobjHigh.gameObject.SetActive (false);
	}
	/// <summary>
	/// Passes 1, so sureHighWash always sends the request.
	/// </summary>
	void HighwashCard()
	{
		sureHighWash(1);
	}
	void washCard()
	{
		sureWash (1);
	}

	/// <summary>
	/// washType is recorded before the request so the later result window reads the senior counter.
	/// </summary>
	void sureHighWash(int ret)
	{
		if (ret == 1) {
			washType = 1;
			WWWForm post = new WWWForm ();
			post.AddField ("UserCardId", m_SelectElementData.m_strIDs [0].ToString());
			GameServer.Instance.Request ("SeniorWash.php?do=Wash", post, HighwashCardRes);
		}
	}
	void sureWash(int ret)
	{
		if (ret == 1) {
			washType = 0;
			WWWForm post = new WWWForm ();
			post.AddField ("UserCardId", m_SelectElementData.m_strIDs [0].ToString());
			GameServer.Instance.Request ("superwash.php?do=Wash", post, washCardRes);
		}
	}

	/// <summary>
	/// Re-requests both modes' state and costs, then arms isUserCardUpdate so the next
	/// OnGetUserCards opens the result window.
	/// </summary>
	void showWashResult(){

		//刷新服务器的结果->回调函数中刷新界面
		GameServer.Instance.Request("superwash.php?do=Default",null,OnSuperMesRes);
		GameServer.Instance.Request("SeniorWash.php?do=Default",null,OnHighSuperMesRes);

		
		WWWForm post = new WWWForm ();
		post.AddField ("UserCardId", m_SelectElementData.m_strIDs [0].ToString());
		GameServer.Instance.Request ("superwash.php?do=WashCost",post,onWashCostResd);
		GameServer.Instance.Request ("SeniorWash.php?do=WashCost",post,onHighWashCostResd);
		
		isUserCardUpdate = true;
		UserData.Instance.RequestUserCards();
		UserData.Instance.RequestUserCardGroup();
		// This lookup reads the card list before the requests above have answered.
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo (m_SelectElementData.m_strIDs [0]);
	}

	private bool isUserCardUpdate;
	private string skillNew;

	/// <summary>
	/// Ignored unless armed. A failed reply keeps it armed, so a later success still shows the
	/// result exactly once.
	/// </summary>
	void OnGetUserCards(GameServer.Response ret)
	{
		if(!isUserCardUpdate)
		{
			return;
		}
		
		if(!ret.Success)
		{
			return;
		}
		isUserCardUpdate = false;
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo (m_SelectElementData.m_strIDs[0]);
		
		
		//Show strengthen result. 
		UISystem.Instance.CreateWindow ("GUI/StrengthenRoom/StrengthenResult", delegate(UIWindow layer)
		  {
			StrengthenResult sr = layer.GetComponent<StrengthenResult>();

			int time = (washType == 0) ? userCardInfo.SuperWashTime : userCardInfo.SuperHighWashTime;

			// Shows the skill from the wash reply next to the replaced skillName, with the wash
			// count chosen by washType.
			sr.InitWashCard(userCardInfo.UserCardId, skillNew,"S", skillName, time, false);
		});
	}

	/// <summary>
	/// OnLoadOK runs even on failure. On success SkillNew is stored for the result window, and the
	/// enchant window gets the card info as it was before the refresh.
	/// </summary>
	void washCardRes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK (this.gameObject);
		if (!ret.Success)
		{
			return;
		}
		skillNew = ret.Data["SkillNew"].ToString();
		
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo (m_SelectElementData.m_strIDs[0]);
		
		UISystem.Instance.CreateWindow ("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate(UIWindow layer)
		                                {
			CardRuneBornWindow crbw = layer as CardRuneBornWindow;
			crbw.InitEnchant(userCardInfo);
		});
	}
	void HighwashCardRes(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK (this.gameObject);
		if (!ret.Success)
		{
			return;
		}
		skillNew = ret.Data["SkillNew"].ToString();
		
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo (m_SelectElementData.m_strIDs[0]);
		
		UISystem.Instance.CreateWindow ("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate(UIWindow layer)
		                                {
			CardRuneBornWindow crbw = layer as CardRuneBornWindow;
			crbw.InitEnchant(userCardInfo);
		});
	}

	/// <summary>
	/// Only sets the flag; the actual reload happens on the next Refresh.
	/// </summary>
	public void OnEnchantOver()
	{
		isEnchantOver = true;
	}

	void onDetail()
	{
		CardRuneDetailsWindow.ShowUserCard( m_SelectElementData.m_strIDs[0].ToString());
	}

}
