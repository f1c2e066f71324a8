/*
 * Manages a fixed array of rune slots. Start locks every slot and numbers it by index.
 * setMaxEquipNum unlocks the first num slots and locks the rest, and it can play an unlock effect
 * on the newest open slot. EquipRune places a rune in the first unlocked empty slot and records
 * that slot's index under the rune id, so UnEquipRune can find it later.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRuneMain : MonoBehaviour {

	private Dictionary<string, int> m_dicEquipRunes = new Dictionary<string, int>();
	
	private int m_32MaxEquipNum;

	public UIRuneGroupElement[] m_UIRuneGroupElements;

    public System.Action<string> onClick;

	private void Start()
	{
		for (int i = 0; i < m_UIRuneGroupElements.Length; ++i)
		{
			m_UIRuneGroupElements[i].setLock(true);
			m_UIRuneGroupElements[i].Pos = i;
		}
	}

	public void EquipRune(string id)
	{
		for (int i = 0; i < m_UIRuneGroupElements.Length; ++i)
		{
			// Takes the first slot that is unlocked and empty; if there is none, the rune is
			// neither placed nor recorded.
			if (m_UIRuneGroupElements[i].isLock == false && m_UIRuneGroupElements[i].isEquiped== false)
			{
				m_UIRuneGroupElements[i].setRuneID(id);
				// Equipping the same id twice overwrites its recorded slot index.
				m_dicEquipRunes[id] = i;

				return;
			}
		}
	}
	
	public void UnEquipRune(string id)
	{
		// Uses the slot index recorded by EquipRune; an unknown id only logs a warning.
		if (m_dicEquipRunes.ContainsKey(id))
		{	
			m_UIRuneGroupElements[m_dicEquipRunes[id]].setRuneID(null);
		}
		else
		{
			DebugLog.LogWarning("UIRunePlaceMain->UnEquipRune err....");
		}
	}
	
	public void setMaxEquipNum(int num, int nextLevel)
	{
		m_32MaxEquipNum = num;

		// Limits num to the slot count: num 5 with 4 slots gives end 4.
		int end = num > m_UIRuneGroupElements.Length? m_UIRuneGroupElements.Length : num;
		for (int i = 0; i < end; ++i)
		{
			if (m_UIRuneGroupElements[i].isLock)
			{
				m_UIRuneGroupElements[i].setLock(false);
			}
		}
		
		// The effect plays on the last open slot only when at least one slot is open and the level
		// is above the stored tag level. The slot count for the previous level must also differ
		// from num. The tag is then updated, so the effect plays at most once per level.
		if (end > 0 && UserData.Instance.m_n32TagLevel_Rune < UserData.Instance.Info.Level && UserInfo.RuneSlotThatLevel(UserData.Instance.Info.Level - 1) != num)
		{
            Effect.Create("fx_ui_unclock", delegate(Effect effect)
			{
				effect.transform.parent = m_UIRuneGroupElements[end - 1].transform;
				effect.transform.localPosition = Vector3.zero;
			});
        }
		UserData.Instance.m_n32TagLevel_Rune = UserData.Instance.Info.Level;

		// With 6 slots and num 2, slots 2 to 5 are locked and slot 2 shows the next level.
		if (end < m_UIRuneGroupElements.Length)
		{
			for (int i = end; i < m_UIRuneGroupElements.Length; ++i)
			{
				m_UIRuneGroupElements[i].setLock(true);
			}

			m_UIRuneGroupElements[end].SetNextLevel(nextLevel);
		}
	}
	
	public void cleanEquipRunes()
	{
		m_dicEquipRunes.Clear();

		for (int i = 0; i < m_UIRuneGroupElements.Length; ++i)
		{
			m_UIRuneGroupElements[i].setLock(true);
		}
	}

	public void ChangeLayout(float ratio)
	{
		Vector3 scale = new Vector3(ratio, ratio, 1.0f);
		// Walks from the last slot to the first, keeping z scale at 1.
		for (int i = m_UIRuneGroupElements.Length; --i > -1; )
		{
			m_UIRuneGroupElements[i].transform.localScale = scale;
		}
	}
}
