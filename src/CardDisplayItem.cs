/*
 * Shows one card slot: a middle-size card view built in Awake and kept hidden until an Init
 * overload fills it, or a lock state that empties the slot and, when clicked, pops the unlock tip
 * if one was set.
 */
using UnityEngine;

public class CardDisplayItem : MonoBehaviour
{
	public GameObject m_objLock;
	public GameObject m_objUnlock;
	public Transform m_tsfCardParent;
	CardShowObject m_cardObj;
	string m_strUnlockTip;
	bool _isLock = false;
	public bool IsLock
	{
		get
		{
			return _isLock;
		}
		set
		{
			if (_isLock == value) return;
			// Assigns and tests in one step: locking empties the slot through Clear, while
			// unlocking leaves it empty until Init is called again.
			if (_isLock = value)
			{
				Clear();
			}
			m_objLock.SetActive(value);
			m_objUnlock.SetActive(!value);
		}
	}
	public string UserCardID { get; protected set; }
	void Awake()
	{
		m_cardObj = CardShowObject.Create(CardShowObject.Type.Middle, m_tsfCardParent);
		m_cardObj.IndependentPanel = false;
		m_cardObj.gameObject.SetActive(false);
	}
	public void Init(string userCardID)
	{
		UserCardID = userCardID;
		m_cardObj.Init(UserData.Instance.Cards.GetUserCardInfo(userCardID));
		m_cardObj.gameObject.SetActive(true);
	}
	public void Init(CardData card, int level, bool isEvolution, string newSkill, int washTime, int superWashTime, int superHighWashTime)
	{
		// A card given as data has no user card ID, so UserCardID stays null for it.
		UserCardID = null;
		m_cardObj.Init(card, level, isEvolution, newSkill, washTime, superWashTime, superHighWashTime, 0, 0, 0);
		m_cardObj.gameObject.SetActive(true);
	}
	public void Clear()
	{
		UserCardID = null;
		m_cardObj.InitBack();
		m_cardObj.gameObject.SetActive(false);
	}
	public void SetUnlockTip(string tip)
	{
		m_strUnlockTip = tip;
	}
	void OnClickLock()
	{
		if(!string.IsNullOrEmpty(m_strUnlockTip))
		{
			GeneralMessageBoxController.Pop("", m_strUnlockTip, null);
		}
	}
}
