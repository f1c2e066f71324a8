/*
 * Displays one selectable badge picture. ChangeBadgeInterface creates and initialises it. A click
 * reports the picture's texture name and this object back to that interface, then keeps the name
 * for later lookup.
 */
using UnityEngine;


public class BadgePrefab : MonoBehaviour 
{
	public GameObject m_objPic;
	
	/// <summary>
	/// Stays -1 until Init runs.
	/// </summary>
	private int m_n32Index = -1;
	private GameObject m_objChangeBadgeInterface;

	private string m_strSelectPicName;

	public int GetIndex()
	{
		return m_n32Index;
	}

	public string GetSelectPicName()
	{
		return m_strSelectPicName;
	}

	public void Init( GameObject obj ,int index )
	{
		m_objChangeBadgeInterface = obj;
		m_n32Index = index;
	}
	
	void OnClick()
	{
		ChangeBadgeInterface changeBadge = m_objChangeBadgeInterface.GetComponent<ChangeBadgeInterface>();
		UITexture spites = m_objPic.GetComponent<UITexture>();
		changeBadge.ChangeBadge( spites.mainTexture.name, this.gameObject );
		
		m_strSelectPicName = spites.mainTexture.name;
	}
}
