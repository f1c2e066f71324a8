/*
 * Turns every listed animation object on or off together.
 */
using UnityEngine;

public class MainInterfaceBackground : MonoBehaviour {

	public GameObject[] m_szAnims;

	public void SetAnimOn(bool on)
	{
		foreach(GameObject anim in m_szAnims)
		{
			anim.SetActive(on);
		}
	}
}
