/*
 * Shows one rune slot for the devil trials configure screen. Init stores the group and owning
 * screen, then setRuneID hides the rune view for a null or empty id, or otherwise looks the rune
 * up and shows it. A click opens that rune's details window.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;


public class DevilRuneCheckItem : MonoBehaviour {
	public Transform m_transRuneParent;

	string userRuneId;
	bool bEquiped = false;

	int m_group = -1;
	DevilTrialsConfigure m_interface;

	public void Init(bool bLock,string userRuneId,int group,DevilTrialsConfigure script)
	{
		this.m_group = group;
		this.m_interface = script;
		setRuneID (userRuneId);
	}

	void setRuneID(string id){
		if (string.IsNullOrEmpty (id)) {
			if (runeObject) {
				runeObject.gameObject.SetActive (false);
			}
			bEquiped = false;
			userRuneId = null;
			return;
		}
		bEquiped = true;
		userRuneId = id;

		UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(userRuneId); 

		// Runes missing from the player's rune list are looked up through the card group data
		// instead.
		if(info == null)
		{
			info = UserData.Instance.CardGroup.GetUserRuneInfo(userRuneId); 
		}

		if(info == null)
		{
			DebugLog.LogError("userruneInfo == null---: "+userRuneId);
		}
		
		// The RuneObject is created on first use under m_transRuneParent and reused after that.
		if (!runeObject) {
			runeObject = RuneObject.Create(RuneObject.Type.Head, m_transRuneParent);
		}
		runeObject.gameObject.SetActive (true);
		runeObject.Init(info);
	}

	void OnClick(){
		CardRuneDetailsWindow.ShowUserRune(userRuneId,CardRuneDetailsWindow.ButtonType.None,CardRuneDetailsWindow.ButtonType.None);
	}

	RuneObject runeObject;
}
