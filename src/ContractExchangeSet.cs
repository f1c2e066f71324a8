/*
 * Fills the contract-exchange activity panel from a server JSON object: the date range, the
 * remaining-times label, the material requirements and one ContractExchangePrefab row per exchange
 * entry. ReflashContractExchange first re-caches and hides the material slots and destroys the old
 * rows. It then works out one reward flag that every row receives. When more than one row exists,
 * a bouncing tip is animated through TipsDown, TipsUp and TipsUpFinish, which keep calling each
 * other until the list is scrolled near its end.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class ContractExchangeSet : MonoBehaviour {

	public UILabel m_timeLabel;
	public UILabel m_rewardCount;
	public GameObject m_exchangeCardPrefab;
	public UIGrid m_grid;
	public UIGrid m_materilGrid;
	public GameObject m_list;
	public UIScrollBar m_bar; 
	public GameObject m_tips;

	private bool isCanReward;
	private string m_activityId;
	private GameObject[] m_materials;

	/// <summary>
	/// The tip springs down to downPos and back up to upPos, which is 10 units higher.
	/// </summary>
	Vector3 upPos = new Vector3(0,10,0);
	Vector3 downPos = new Vector3(0,0,0);
	/// <summary>
	/// Once set, this stays true and stops the tip loop until showDownTips resets it.
	/// </summary>
	bool showButtomItem = false;

	public void ReflashContractExchange(JsonData data)
	{
		ReflashPanel ();
		Clear ();

		m_activityId = data["ActivityId"].ToString();
		m_timeLabel.text = "[ffe371]"+data["StartDate"].ToString()+" - "+data["OverDate"].ToString();	

		int times = int.Parse(data["times"].ToString());
		string tip = string.Format (LanguageSystem.Instance.IDTable.GetUIString ("Activity_NumTip"), times);
		m_rewardCount.text = tip;

		// A negative times value means no limit; only chs and en replace the number with a word,
		// and other languages keep the number.
		if(times<0)
		{
			if(GameClient.Instance.m_strLanguage == "chs")
			{
				m_rewardCount.text = string.Format (LanguageSystem.Instance.IDTable.GetUIString ("Activity_NumTip"), "不限");
			}
			else if(GameClient.Instance.m_strLanguage == "en")
			{
				m_rewardCount.text = string.Format (LanguageSystem.Instance.IDTable.GetUIString ("Activity_NumTip"), "unlimited");
			}
		}

		isCanReward = true;
		// Zero remaining times blocks rewards regardless of materials.
		if(times == 0)
		{
			isCanReward = false;
		}

		JsonData _materilMask = data["Condition"];
		IDictionary _material = data["cardNum"];

		// Any material that is absent from cardNum, or owned below its Num, clears the flag; for
		// example, Num 3 with 2 owned fails. Slot i shows condition i, so there must be at least
		// as many material slots as conditions.
		for(int i =0;i<_materilMask.Count;i++)
		{
			int needNum = int.Parse(_materilMask[i]["Num"].ToString());
			string userCardID = _materilMask[i]["CardId"].ToString();

			int ownNum = 0;
			if(_material.Count != 0)
			{
				if(_material.Contains(userCardID)){
					ownNum = int.Parse(_material[userCardID].ToString());
					if(ownNum < needNum){
						isCanReward = false;
					}
				}
				else{
					isCanReward = false;
				}
			}
			else{
				isCanReward = false;
			}

			m_materials[i].SetActive(true);
			m_materials[i].GetComponent<CardMaterialItem>().v_Init(userCardID, needNum, ownNum, false, false);
		}

		JsonData _userCardInfo = data["UserCardInfo"];
		JsonData _canExchangeContracts = data["Exchange"];

		if(_canExchangeContracts.IsArray && _canExchangeContracts.Count != 0){
			for(int i = 0;i<_canExchangeContracts.Count; i++){
				JsonData _detail = _canExchangeContracts[i];

				GameObject _object = Instantiate<GameObject>(m_exchangeCardPrefab);
				_object.transform.parent = m_grid.transform;
				_object.transform.localPosition = Vector3.zero;
				_object.transform.localScale = Vector3.one;
				ContractExchangePrefab _script = _object.GetComponent<ContractExchangePrefab>();
				_script.SetActivityId(m_activityId);
				_script.SetUserCardInfo (_userCardInfo);
				// Every row gets the same flag and the same UserCardInfo array, and each row finds
				// its own matching cards in it.
				_script.Init(_detail , isCanReward);
			}
		}


		m_grid.Reposition();
		m_bar.scrollValue = 0.0f;

		// The tip runs only when there are at least two rows.
		if(m_grid.transform.childCount > 1){
			showDownTips();
		}
		else{
			m_tips.SetActive(false);
		}
	}

	private void Clear()
	{
		if (m_grid.transform.childCount > 0)
		{
			for (int i = 0; i < m_grid.transform.childCount; i++)
			{
				Destroy(m_grid.transform.GetChild(i).gameObject);
			}
			
			// Destroy takes effect at the end of the frame, so detaching removes the old rows from
			// the grid now and keeps childCount and Reposition limited to the new rows.
			m_grid.transform.DetachChildren();
		}
	}
	
	public void ReflashPanel()
	{
		m_materials=new GameObject[m_materilGrid.transform.childCount];
		for(int i=0;i<m_materilGrid.transform.childCount;i++)
		{
			m_materials[i]=m_materilGrid.transform.GetChild(i).gameObject;

			if(m_materilGrid.transform.GetChild(i).gameObject.activeInHierarchy)
			{
				m_materilGrid.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

	public void showDownTips(){
		showButtomItem = false;
		TipsDown ();
	}

	public void TipsDown(){
		// The threshold grows by 190 per row past the first: with 3 rows, btm is 380, and the tip
		// stops once the grid parent's local y reaches it.
		int btm = 190 * m_grid.transform.childCount - 190;

		if(m_grid.transform.parent.transform.localPosition.y >= btm){
			showButtomItem = true;
		}

		if(showButtomItem){
			m_tips.SetActive(false);
		}
		else{
			m_tips.SetActive(true);
			m_tips.transform.localPosition = upPos;

			// Springs down with strength 40; TipsUp then springs it back up at 25, and
			// TipsUpFinish checks the position again.
			SpringPosition.Begin(m_tips , downPos , 40);
			m_tips.GetComponent<SpringPosition>().onFinished = TipsUp;
		}
	}

	public void TipsUp(SpringPosition sp){
		SpringPosition.Begin(m_tips , upPos , 25);
		sp.onFinished = TipsUpFinish;
	}

	public void TipsUpFinish(SpringPosition sp){
		TipsDown ();
	}
}
