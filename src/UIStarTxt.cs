/*
 * Sets a child StringIDLabel's key from a star level or a contract sort choice, doing nothing when
 * Awake found no label.
 */
using UnityEngine;

public class UIStarTxt : MonoBehaviour
{
	StringIDLabel		m_txt;

	void Awake()
	{
		m_txt = GetComponentInChildren<StringIDLabel> ();
	}

	/// <summary>
	/// One to five stars select their own keys; any other value keeps "allStartLv".
	/// </summary>
	void OnGUIStar(Common.UIStar star)
	{
		if(m_txt == null)
			return;

		string key = "allStartLv";

		switch(star)
		{
		case Common.UIStar.OneStar:
		{
			key = "startLv_1";
		}
			break;
		case Common.UIStar.TwoStar:
		{
			key = "startLv_2";
		}
			break;
		case Common.UIStar.ThreeStar:
		{
			key = "startLv_3";
		}
			break;
		case Common.UIStar.FourStar:
		{
			key = "startLv_4";
		}
			break;
		case Common.UIStar.FiveStar:
		{
			key = "startLv_5";
		}
			break;
		default:
			break;
		}

		m_txt.stringID = key;
	}

	/// <summary>
	/// Both listed sort orders pick their own keys, and any other value falls back to "contract_1".
	/// </summary>
	void OnGUIContract(Common.UIContranctSortType constranct)
	{
		if(m_txt == null)
			return;

		string key = "contract_1";
		
		switch(constranct)
		{
		case Common.UIContranctSortType.OrderByContranctCard:
		{
			key = "contract_1";
		}
			break;
		case Common.UIContranctSortType.OrderByContranctCondition:
		{
			key = "contract_2";
		}
			break;
		default:
			break;
		}
		
		m_txt.stringID = key;
	}		
}
