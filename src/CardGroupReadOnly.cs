/*
 * Manages a row of read-only card slots. Start locks and numbers every slot, setMaxEquipNum
 * unlocks the first num slots, and EquipCard puts each card in the first unlocked empty slot,
 * dropping it when none is free.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardGroupReadOnly : MonoBehaviour
{
	private int m_32MaxEquipNum;

	public CardElementReadOnly[] m_objCards;

	private Dictionary<string, int> m_dicEquipCard = new Dictionary<string, int>();

	private void Start()
	{
		for (int i = 0; i < m_objCards.Length; i++)
		{
			m_objCards[i].setLock(bLock: true);
			m_objCards[i].Pos = i;
		}
	}

	public void EquipCard(string cardid, string level)
	{
		for (int i = 0; i < m_objCards.Length; i++)
		{
			if (!m_objCards[i].IsLock && !m_objCards[i].IsEquip)
			{
				m_objCards[i].setCardID(cardid, level);
				m_dicEquipCard[cardid] = i;
				break;
			}
		}
	}

	public void setMaxEquipNum(int num)
	{
		m_32MaxEquipNum = num;
		for (int i = 0; i < m_32MaxEquipNum; i++)
		{
			if (m_objCards[i].IsLock)
			{
				m_objCards[i].setLock(bLock: false);
			}
		}
	}

	/// <summary>
	/// Relocks all slots, so setMaxEquipNum is needed again before equipping.
	/// </summary>
	public void cleanEquipCards()
	{
		for (int i = 0; i < m_objCards.Length; i++)
		{
			m_objCards[i].setLock(bLock: true);
		}
	}
}
