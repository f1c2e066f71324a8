/*
 * Marks a list row with an optional background and forwards the row's clicks as OnClick to the
 * GameObject it was given.
 */
using UnityEngine;

public class ShowItem : MonoBehaviour {
	
	public GameObject m_objBG;

	private GameObject m_objParent;

	public void Init(GameObject obj) {
		Init (obj, true);
	}
	public void Init(GameObject obj, bool showBG) {
		m_objParent = obj;
		m_objBG.SetActive(showBG);
	}

	void OnClick() {
		if (m_objParent) {
			m_objParent.SendMessage ("OnClick");
		}
	}
	
}
