/*
 * Looks up a child UILabel once in Awake, and both sort-type handlers stop early when none was
 * found.
 */
using UnityEngine;

public class UISortTxt : MonoBehaviour
{
	UILabel				m_txt;
	
	void Awake()
	{
		m_txt = GetComponentInChildren<UILabel> ();
	}

	void OnGUICardSortTxt(Common.UICardSortType star)
	{
		if(m_txt == null)
			return;
	}

	void OnGUIRuneSortTxt(Common.UIRuneSortType star)
	{
		if(m_txt == null)
			return;
	}


}
