/*
 * Starts locked in Awake, and openZone unlocks the icon only for a matching id. Clicks send
 * ToZoneRank upward with the zone id only when unlocked, and require a receiver.
 */
using UnityEngine;

public class WarZoneIcon : MonoBehaviour {
	public int m_warZoneID;
	public GameObject m_objLock;
	
	private bool m_isLock;
	void Awake()
	{
		setLock(true);
	}
	void OnClick()
	{
		
		if(!m_isLock)
			SendMessageUpwards("ToZoneRank", m_warZoneID,SendMessageOptions.RequireReceiver);

	}
	public void setLock(bool bLock)
	{
		m_objLock.SetActive(bLock);
		m_isLock = bLock;

	}

	void openZone(int id)
	{
		if(id == m_warZoneID)
			setLock(false);
	}



}
