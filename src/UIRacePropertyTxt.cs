/*
 * Sets the string key of a StringIDLabel found among its children from a race or rune-property
 * choice, mapping each enum value to its own key. Values not listed fall back to an all-races or
 * all-properties key, and nothing happens if Awake found no label.
 */
using UnityEngine;

public class UIRacePropertyTxt : MonoBehaviour
{
	StringIDLabel	m_txt;

	void Awake()
	{
		m_txt = GetComponentInChildren<StringIDLabel> ();
	}

	/// <summary>
	/// Each listed race sets its own key; any other value keeps "all_races".
	/// </summary>
	void OnGUICardRace(Common.UICardRace type)
	{
		if(m_txt == null)
			return;

		string key = "all_races";

		switch(type)
		{
		case Common.UICardRace.KingdomRace:
		{
			key = "kindom";
		}
			break;
		case Common.UICardRace.ForestRace:
		{
			key = "senlin";
		}
			break;
		case Common.UICardRace.HellRace:
		{
			key = "hell";
		}
			break;
		case Common.UICardRace.SavageRace:
		{
			key = "manghuan";
		}
			break;
		case Common.UICardRace.Monster:
		{
			key = "mozu";
		}
			break;
        case Common.UICardRace.protoss:
            {
                key = "shenzu";
            }
            break;
            default:
			break;
		}

		m_txt.stringID = key;
	}
	
	/// <summary>
	/// Soil, water, wind and fire select their own keys; any other value keeps "all_qua".
	/// </summary>
	void OnGUIRuneProperty(Common.UIRuneProperty type)
	{
		if(m_txt == null)
			return;
		
		string key = "all_qua";
		
		switch(type)
		{
		case Common.UIRuneProperty.SoilProperty:
		{
			key = "g_qua";
		}
			break;
		case Common.UIRuneProperty.WaterProperty:
		{
			key = "w_qua";
		}
			break;
		case Common.UIRuneProperty.WindProperty:
		{
			key = "wi_qua";
		}
			break;
		case Common.UIRuneProperty.FireProperty:
		{
			key = "f_qua";
		}
			break;
		default:
			break;
		}

		m_txt.stringID = key;
	}
}
