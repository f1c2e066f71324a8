/*
 * Manages a row of UICardPlaceElement slots and a running total of equipped card cost against a
 * limit. Init locks and numbers every slot and sets the limit, and setMaxEquipNum then unlocks the
 * first num slots and zeroes the current cost. EquipCard fills the first unlocked empty slot,
 * stores its index in m_dicEquipCards by card id and adds the slot's cost. UnEquipCard uses that
 * index to subtract the cost and empty the slot. The current cost label turns red whenever the
 * total exceeds the limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class UICardPlaceMain : MonoBehaviour {

	/// <summary>
	/// Count of unlocked slots set by setMaxEquipNum; FindCard, GetEquipCards and getSameCardNum
	/// look only at indices below it.
	/// </summary>
	int m_32MaxEquipNum = 0;

	public	UICardPlaceElement[]	m_UICardPlaceElements;

	/// <summary>
	/// When set, slot clicks call this instead of opening the details window.
	/// </summary>
	public System.Action<string> onClick { get; set; }

	public void		Init(int nCost)
	{
		for (int i = 0; i < m_UICardPlaceElements.Length; ++i)
		{
			m_UICardPlaceElements[i].setLock(true, true);
			m_UICardPlaceElements[i].Pos = i;
		}

		m_n32NowCost = 0;
		this.m_uilabNowCost.text = m_n32NowCost.ToString();

		m_n32AllCost = nCost;
		this.m_uilabAllCost.text = m_n32AllCost.ToString();

		// The current cost is 0 here, so red appears only for a negative limit.
		if(m_n32NowCost > m_n32AllCost)
		{
			m_uilabNowCost.color = Color.red;
		}
		else
		{
			m_uilabNowCost.color = Color.white;
		}
	}

	public bool		FindCard(string id)
	{
		for(int i = 0; i < m_32MaxEquipNum; ++i)
		{
			if( !m_UICardPlaceElements[i].IsLock && m_UICardPlaceElements[i].IsEquipCard && m_UICardPlaceElements[i].CardID == id)
			{
				return true;
			}
		}
		
		return false;
	}

	public bool		EquipCard(string id)
	{
		// The first unlocked empty slot takes the card; e.g. with slots 0 and 1 filled, slot 2 is
		// used. CardCost is read after setCardID, so it already reflects evolution.
		for(int i = 0; i < m_UICardPlaceElements.Length; ++i)
		{
			if( !m_UICardPlaceElements[i].IsLock && !m_UICardPlaceElements[i].IsEquipCard)
			{
				m_UICardPlaceElements[i].setCardID(id);

				// Equipping the same id twice keeps only the newer slot index.
				m_dicEquipCards[id] = i;

                m_n32NowCost += m_UICardPlaceElements[i].CardCost;

                this.m_uilabNowCost.text = m_n32NowCost.ToString();

		        // E.g. a limit of 10 and a total of 12 shows 12 in red.
		        if(m_n32NowCost > m_n32AllCost)
		        {
			        m_uilabNowCost.color = Color.red;
		        }
		        else
		        {
			        m_uilabNowCost.color = Color.white;
		        }

				return true;
			}
		}

        // Reached when every unlocked slot is already filled.
        DebugLog.LogWarning("UICardPlaceMain->EquipCard err....");

		return false;
	}

	public bool		UnEquipCard(string id)
	{
		if(m_dicEquipCards.ContainsKey(id))
		{
            // The cost is subtracted before setCardID(null) because emptying the slot resets its
            // CardCost to 0.
            m_n32NowCost -= m_UICardPlaceElements[m_dicEquipCards[id]].CardCost;

            this.m_uilabNowCost.text = m_n32NowCost.ToString();

            if (m_n32NowCost > m_n32AllCost)
            {
                m_uilabNowCost.color = Color.red;
            }
            else
            {
                m_uilabNowCost.color = Color.white;
            }

            m_UICardPlaceElements[m_dicEquipCards[id]].setCardID(null);

			return true;
		}

        DebugLog.LogWarning("UICardPlaceMain->UnEquipCard err....");

		return false;
	}

	/// <summary>
	/// Clamps num to the slot count, e.g. num 7 with 5 slots unlocks all 5; unlocking with clean
	/// empties each slot, which is why the cost restarts at 0.
	/// </summary>
	public void		setMaxEquipNum(int num, int nextLevel)
	{
        m_n32NowCost = 0;

		int togLock = (num > m_UICardPlaceElements.Length) ? m_UICardPlaceElements.Length : num;
		m_32MaxEquipNum = togLock;

		for(int i = 0; i < togLock; ++i)
		{
			m_UICardPlaceElements[i].setLock(false, true);
		}

		if(togLock < m_UICardPlaceElements.Length)
		{
			for(int i = togLock; i < m_UICardPlaceElements.Length; ++i)
			{
				m_UICardPlaceElements[i].setLock(true, true);
			}

			// The first slot that stays locked receives the next unlock level.
			m_UICardPlaceElements[togLock].SetNextLevel(nextLevel);
		}

		this.m_uilabNowCost.text = m_n32NowCost.ToString();
		
		if(m_n32NowCost > m_n32AllCost)
		{
			m_uilabNowCost.color = Color.red;
		}
		else
		{
			m_uilabNowCost.color = Color.white;
		}
	}

	/// <summary>
	/// Returns null when no slot is unlocked, otherwise an array sized to the unlocked count, with
	/// null at each empty slot's position.
	/// </summary>
	public string[]		GetEquipCards()
	{
		if(m_32MaxEquipNum == 0)
            return null;

		string[] result = new string[m_32MaxEquipNum];

		for(int i = 0; i < m_32MaxEquipNum; ++i)
		{
			if(m_UICardPlaceElements[i].IsEquipCard)
			{
				result[i] = m_UICardPlaceElements[i].CardID;
			}
		}
		
		return result;
	}

	int m_n32NowCost;
	
	int m_n32AllCost;
	
	public int NowCost
	{
		get{ return m_n32NowCost; }
	}
	
	public int AllCost
	{
		get{ return m_n32AllCost; }
	}

	public UILabel	m_uilabNowCost;
	
	public UILabel	m_uilabAllCost;

	/// <summary>
	/// Compares id with each record's CardId rather than the slot's user card id, and returns 0
	/// when Cards is not loaded.
	/// </summary>
	public int getSameCardNum(string id)
	{
		int r = 0;
		string[] equipCards = new string[m_32MaxEquipNum];
		for(int i = 0; i < m_32MaxEquipNum; ++i)
		{
			if( m_UICardPlaceElements[i].IsEquipCard )
			{
				UserCardInfo k = UserData.Instance.Cards == null ? null : UserData.Instance.Cards.GetUserCardInfo(m_UICardPlaceElements[i].CardID);
				if(k != null && id == k.CardId)
					++r;
			}
		}
		return r;
	}

	/// <summary>
	/// Gives every slot the local scale (ratio, ratio, 1), walking from the last index down to 0.
	/// </summary>
	public void 	ChangeLayout(float ratio)
	{
		Vector3 temp = new Vector3 (ratio, ratio, 1.0f);
		int index = m_UICardPlaceElements.Length;
		while (--index > -1) {
			m_UICardPlaceElements [index].transform.localScale = temp;
		}
	}

	Dictionary<string, int>		m_dicEquipCards = new Dictionary<string, int>();

	public void OnGUIUnEquipCard( string cardId )
	{
		
	}
}
