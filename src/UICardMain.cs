/*
 * Manages the row of card slots. It locks them all at start, unlocks the first ones allowed by the
 * player's level, and labels the first still-locked slot with its unlock level. It places each
 * card in the first free slot and scales the slots for the layout. A dictionary maps a card ID to
 * its slot index for unequipping.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UICardMain : MonoBehaviour
{
	int m_32MaxEquipNum = 0;
	public UICardGroupElement[] m_UICardGroupElements;
	//!< 存储装备的card
	private Dictionary<string, int> m_dicEquipRunes = new Dictionary<string, int>();
	public Action<string> onClick;

	void Start()
	{
		for(int i = 0; i < m_UICardGroupElements.Length; i++)
		{
			m_UICardGroupElements[i].setLock(true);
			// Each slot learns its index here.
			m_UICardGroupElements[i].Pos = i;
		}
	}

	//!< 装备卡牌
	public void EquipCard(string id)
	{
		for(int i = 0; i < m_UICardGroupElements.Length; i++)
		{	
			// If no slot is both unlocked and empty, only a warning is logged and the card is not
			// shown.
			if(!m_UICardGroupElements[i].isLock && !m_UICardGroupElements[i].isEquiped)
			{
				m_UICardGroupElements[i].setCardID(id);
				// Equipping the same ID again overwrites its stored index.
				m_dicEquipRunes[id]=i;
				return;
			}
		}
		DebugLog.LogWarning ("UICardMain->EquipRune err...."+id);
	}
	//!< 卸载卡牌栏id
		public void UnEquipCard(string id)
		{
			if (m_dicEquipRunes.ContainsKey (id))
			{
				// setCardID(null) empties the slot but keeps it unlocked.
				m_UICardGroupElements[m_dicEquipRunes[id]].setCardID(null);
				return;
			}
			DebugLog.LogError("UICardMain->UnEquipRune err....");
		}

	//!< 设置允许装备卡牌数
	public void setMaxEquipNum(int num, int nextLevel)
	{
		m_32MaxEquipNum = num;
		// Clamped to the slot count: num 5 with 4 slots gives 4.
		int end = (num>m_UICardGroupElements.Length)?m_UICardGroupElements.Length:num;
		for (int i = 0; i < end; i++)
		{
			if (m_UICardGroupElements[i].isLock)
				m_UICardGroupElements[i].setLock(false);
		}

		// The unlock effect plays on the last unlocked slot only when the level rose since the
		// last tag and the slot count differs from the previous level's.
		if (end > 0 && UserData.Instance.m_n32TagLevel_Card < UserData.Instance.Info.Level && UserInfo.CardSlotThatLevel (UserData.Instance.Info.Level-1) != num) {
			Effect.Create ("fx_ui_unclock", (effect) => {
				effect.transform.parent = m_UICardGroupElements[end-1].transform;
				effect.transform.localPosition = Vector3.zero;
			});
		}
			
		// Tags the level, so the effect does not play again at the same level.
		UserData.Instance.m_n32TagLevel_Card = UserData.Instance.Info.Level;
		
		// For example, 6 slots and end 4 lock slots 4 and 5, and slot 4 shows the next level.
		if (end < m_UICardGroupElements.Length) {
			for (int i = end; i < m_UICardGroupElements.Length; i++) 
				m_UICardGroupElements[i].setLock (true);
			m_UICardGroupElements [end].SetNextLevel (nextLevel);
		}
	}
	//!< 清除已装备卡牌
	public void cleanEquipCards()
	{
		for(int i = 0; i < m_UICardGroupElements.Length; i++)
		{	
			// Locking every slot also clears its card ID.
			m_UICardGroupElements[i].setLock(true);
		}
	}

	public void ChangeLayout(float ratio)
	{
		Vector3 scale = new Vector3(ratio,ratio,1.0f);
		int index = m_UICardGroupElements.Length;
		// Walks the slots from last to first; z scale stays 1.
		while (--index > -1) {
			m_UICardGroupElements [index].transform.localScale = scale;
		}
	}
}
