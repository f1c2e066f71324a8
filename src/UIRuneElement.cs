/*
 * Shows one rune in a scrolling list with a check mark for its equip state. setRune looks up the
 * player's rune, creates a middle-size RuneObject once and copies the parent CardLoop's wrapper.
 * It must run before a click or the Up/Down messages, which use that object. A click asks
 * m_OnGUIClickRuneEquip for the opposite state, flips only on true, then sends OnEquipElement and
 * OnClickCard upwards.
 */
using UnityEngine;

public class UIRuneElement : MonoBehaviour
{
    public	string	runeId { get; protected set; }

	public	bool bChecked { get; protected set; }

	public delegate bool OnGUIClickRuneEquip(string id, bool isEquip);
	
	public OnGUIClickRuneEquip 			m_OnGUIClickRuneEquip;
	
	public delegate void	OnGUISeeDetails(bool bShow);
	
	public OnGUISeeDetails      		m_OnGUISeeDetails = null;

	public CardLoop.CardLoopIWrapper   	m_CardLoopIWrapper;

	RuneObject	runeObject;

	public void		setRune(string id, int level, bool isSelect = false)
	{
		UserRuneInfo info = null;

		// Runes is tried before CardGroup; a missing record is logged, yet Init still receives
		// null.
		if (UserData.Instance.Runes != null) {
			info = UserData.Instance.Runes.GetUserRuneInfo (id);
		} else if (UserData.Instance.CardGroup != null) {
			info = UserData.Instance.CardGroup.GetUserRuneInfo (id);
		}
		if (info == null) {
			DebugLog.LogError ("usercardInfo == null---: " + id);
		}

		this.runeId = id;

        if (!this.runeObject)
        {
            this.runeObject = RuneObject.Create(RuneObject.Type.Middle, this.transform);
            UnityEngine.Object.Destroy(this.runeObject.GetComponent<UIPanel>());
        }
        runeObject.Init (info);

		bChecked = isSelect;
        runeObject.check = bChecked;

		// 初始化所属的父节点指针及代理指针
		CardLoop cardLoop = this.transform.parent.GetComponent<CardLoop>();
		if(cardLoop != null)
		{
			m_CardLoopIWrapper = cardLoop.m_CardLoopIWrapper;
		}
	}


	void OnClick()
	{
		// E.g. a checked rune asks (id, false) and is unchecked only if the callback agrees.
		if (m_OnGUIClickRuneEquip != null && m_OnGUIClickRuneEquip(runeId, !bChecked)) 
		{
			bChecked = !bChecked;
            runeObject.check = bChecked;

			CardLoop.EquipStruct es = new CardLoop.EquipStruct();

			es.id = runeId;
			es.equip = bChecked;

			SendMessageUpwards("OnEquipElement", es, SendMessageOptions.DontRequireReceiver);
		}

		SendMessageUpwards ("OnClickCard", transform, SendMessageOptions.RequireReceiver);
	}

	/// <summary>
	/// Only the press-down closes the details view; the release does nothing.
	/// </summary>
	void OnPress(bool pressed)
	{
		if(pressed)
		{
			if(m_OnGUISeeDetails != null)
			{
				m_OnGUISeeDetails(false);
			}
		}
	}


	/// <summary>
	/// Marks this rune checked only when the id matches.
	/// </summary>
	void OnGUIUpRuneEquip(string id)
	{
		if (id.Equals (runeId)) 
		{
			bChecked = true;
            runeObject.check = bChecked;
		}
	}
	
	void OnGUIDownRuneEquip(string id)
	{
		if (id.Equals (runeId)) 
		{
			bChecked = false;
            runeObject.check = bChecked;
		}
	}
}
