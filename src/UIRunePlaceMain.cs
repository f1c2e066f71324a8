/*
 * Manages a row of UIRunePlaceElement slots. Init locks and numbers every slot, and setMaxEquipNum
 * unlocks the first num of them. EquipRune puts a rune in the first free unlocked slot, but first
 * refuses one whose RuneId matches a rune already placed. m_dicEquipRunes maps each placed id to
 * its slot index so UnEquipRune can empty that slot, and clean empties the map.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIRunePlaceMain : MonoBehaviour {

	int m_32MaxEquipNum = 0;

	public UIRunePlaceElement[] 	m_UIRunePlaceElements;

	public System.Action<string> onClick { get; set; }

	public void		Init()
	{
		for (int i = 0; i < m_UIRunePlaceElements.Length; ++i)
		{
			m_UIRunePlaceElements[i].setLock(true);
			m_UIRunePlaceElements[i].Pos = i;
		}
	}
	
	public bool		FindRune(string id)
	{
		for(int i = 0; i < m_32MaxEquipNum; ++i)
		{
			if( !m_UIRunePlaceElements[i].IsLock && m_UIRunePlaceElements[i].IsEquipRune && m_UIRunePlaceElements[i].RuneID == id)
			{
				return true;
			}
		}
		
		return false;
	}

    /// <summary>
    /// Placed rune id to slot index; EquipRune adds entries and only clean removes them.
    /// </summary>
    Dictionary<string, int> m_dicEquipRunes = new Dictionary<string, int>();

	public bool		EquipRune(string id)
	{
		DebugLog.Log ("UIRunePlaceMain->EquipRune: " + id);

		bool found = false;
		int offset = -1;

		// One pass checks every filled slot for a duplicate and records the first free one; e.g.
		// slot 0 filled, 1 empty, 2 filled: slot 2 is still checked before slot 1 is used.
		for (int i = 0; i < m_UIRunePlaceElements.Length; ++i) 
		{
			if( !m_UIRunePlaceElements [i].IsLock && m_UIRunePlaceElements [i].IsEquipRune) 
			{
				// Both lookups try CardGroup first, then Runes, as the slot does; the id being
				// equipped is looked up again on every filled slot.
				UserRuneInfo curEquipRuneInfo = UserData.Instance.CardGroup?.GetUserRuneInfo( m_UIRunePlaceElements [i].RuneID ) ?? UserData.Instance.Runes?.GetUserRuneInfo( m_UIRunePlaceElements [i].RuneID );
				UserRuneInfo newRuneInfo = UserData.Instance.CardGroup?.GetUserRuneInfo( id ) ?? UserData.Instance.Runes?.GetUserRuneInfo( id );
				// Matching is on RuneId, so two different ids whose records share a RuneId are
				// refused; a message box is shown and nothing is placed.
				if( curEquipRuneInfo != null && newRuneInfo != null && curEquipRuneInfo.RuneId == newRuneInfo.RuneId )
				{
					UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", 
						(layer)=>{
							layer.GetComponent<AlphaBox>().Init("相同符文","dialog_sclose");
                        }
                    );
					return false;
				}
			}

			if(!found && !m_UIRunePlaceElements[i].IsLock && !m_UIRunePlaceElements[i].IsEquipRune)
			{
				found = true;

				offset = i;
			}
		}
		
		// With no free slot, false is returned and nothing changes.
		if(found)
		{
			m_UIRunePlaceElements[offset].setRuneID(id);

			m_dicEquipRunes[id] = offset;
		}

		return found;
	}

	public bool		UnEquipRune(string id)
	{
        DebugLog.Log("UIRunePlaceMain->UnEquipRune: " + id.ToString());
        if (m_dicEquipRunes.ContainsKey(id))
		{
			m_UIRunePlaceElements[m_dicEquipRunes[id]].setRuneID(null);

			return true;
		}

		DebugLog.LogWarning("UIRunePlaceMain->UnEquipRune err....");

		return false;
	}

	/// <summary>
	/// num above the slot count is clamped; setLock empties every slot it touches, so all shown
	/// runes are cleared.
	/// </summary>
	public void		setMaxEquipNum(int num)
	{
		int togLock = (num > m_UIRunePlaceElements.Length) ? m_UIRunePlaceElements.Length : num;
		m_32MaxEquipNum = togLock;
        
		for(int i = 0; i < togLock; ++i)
		{
			m_UIRunePlaceElements[i].setLock(false);
		}

		if(togLock < m_UIRunePlaceElements.Length)
		{
			for(int i = togLock; i < m_UIRunePlaceElements.Length; ++i)
			{
				m_UIRunePlaceElements[i].setLock(true);
			}
		}
	}

	public void		clean()
	{
		m_dicEquipRunes.Clear ();
	}
	
	/// <summary>
	/// Returns null when no slot is unlocked, otherwise one entry per unlocked slot, null where
	/// empty.
	/// </summary>
	public string[]		GetEquipRunes()
	{
		if(m_32MaxEquipNum == 0)
            return null;

		string[] result = new string[m_32MaxEquipNum];

		for(int i = 0; i < m_32MaxEquipNum; ++i)
		{
			if(m_UIRunePlaceElements[i].IsEquipRune)
			{
				result[i] = m_UIRunePlaceElements[i].RuneID;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Gives every slot the local scale (ratio, ratio, 1), last index first.
	/// </summary>
	public void 	ChangeLayout(float ratio)
	{
		Vector3 temp = new Vector3 (ratio, ratio, 1.0f);
		int index = m_UIRunePlaceElements.Length;
		while (--index > -1) {
			m_UIRunePlaceElements [index].transform.localScale = temp;
		}
	}
}
