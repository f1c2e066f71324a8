/*
 * Holds the settings for a card or rune selection list: item kind, chosen IDs, callbacks for
 * showing, selecting, star value and source IDs, and the sort and filter choices for cards and
 * runes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectElementData
{

	public enum SelectType
	{
		eCard,
		eCardMaterial,
		eRune,
		eRuneMaterial,
	}


	/// <summary>
	/// Takes a user ID and a checkbox flag and returns a yes or no answer.
	/// </summary>
	public delegate bool IsCanSure(string userID, bool bCheckbox);

	public delegate int GetStar(string userID);

	public delegate string[] GetIDArray();

	public SelectType m_SelectType;

	public List<string> m_strIDs = new List<string> ();

	public bool ActiveAllSelect{ get; set; }

	public bool ActiveCheckBox{ get; set; }

	public IsCanSure m_IsCanShowCallback;
	
	public IsCanSure m_IsCanSelectCallback;

	public GetIDArray m_SourceIDs;

	public GetStar m_GetStarCallback;

	public Common.UICardSortType m_eCardSortType;

	public Common.UIStar m_eCardStar;

	public Common.UICardRace m_eCardRace;

	public Common.UIRuneSortType m_eRuneSortType;

	public Common.UIStar m_eRuneStar;

	public Common.UIRuneProperty m_eRuneProperty;

	public bool rankByLevelAndExp = false;
}
