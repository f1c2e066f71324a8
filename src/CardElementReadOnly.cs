/*
 * Shows one read-only card slot. The slot has a lock state, an optional small card object created
 * under it, and a click that opens the card's detail window. setLock resets the slot, and
 * setCardID fills it, unlocking it first if it is still locked.
 */
using System;
using UnityEngine;

public class CardElementReadOnly : MonoBehaviour
{
	public GameObject m_objCardLock;

	public GameObject m_objCardLock_sprite;

	private CardObject cardObject;

	private string m_n32UserCardId;

	private string m_n32Cardid;

	private string m_strCardidLevel;

	private int m_n32Pos = -1;

	private bool m_bEquip;

	private bool m_bIsLock = true;

	public string CardID => m_n32UserCardId;

	public int Pos
	{
		get
		{
			return m_n32Pos;
		}
		set
		{
			m_n32Pos = value;
		}
	}

	public bool IsEquip => m_bEquip;

	public bool IsLock => m_bIsLock;

	/// <summary>
	/// Resets the slot: the shown card is destroyed, both ids are cleared and the equip flag is
	/// dropped. The lock sprite shows only when bLock is true.
	/// </summary>
	public void setLock(bool bLock)
	{
		m_bIsLock = bLock;
		m_objCardLock.SetActive(value: true);
		CardObject.Destroy(cardObject);
		m_objCardLock_sprite.SetActive(m_bIsLock);
		m_bEquip = false;
		m_n32UserCardId = null;
		m_n32Cardid = null;
	}

	public void setCardID(string cardid, string level)
	{
		if (m_bIsLock)
		{
			setLock(bLock: false);
		}
		CardObject.Destroy(cardObject);
		if (string.IsNullOrEmpty(cardid))
		{
			m_objCardLock.SetActive(value: true);
			m_objCardLock_sprite.SetActive(value: false);
			m_bEquip = false;
			m_n32Cardid = null;
			return;
		}
		m_strCardidLevel = level;
		m_objCardLock.SetActive(value: false);
		m_bEquip = true;
		m_n32Cardid = cardid;
		CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(cardid);
		cardObject = CardObject.Create(CardObject.Type.Small, base.transform);
		cardObject.Init(cardForID, 0);
	}

	private void OnClick()
	{
		if (!string.IsNullOrEmpty(m_n32Cardid))
		{
			// The stored level string must parse as an integer here, or int.Parse throws.
			CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("0", m_n32Cardid, int.Parse(m_strCardidLevel), false, null, 0, 0, 0, 0, 0, null, 0, 0, null, null, null, null, 0), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
		}
	}
}
