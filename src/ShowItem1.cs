/*
 * Passes its click on to the GameObject given in Init, if that object still exists.
 */
using UnityEngine;
using LitJson;

public class ShowItem1 : MonoBehaviour {

	private GameObject m_objParent;

	public void Init(GameObject obj){
		m_objParent = obj;
	}

	private void OnClick(){
		if (m_objParent) {
			m_objParent.SendMessage ("OnClick");
		}
	}
}
