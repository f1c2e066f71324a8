/*
 * Every frame, sets the label's line width to background X scale minus label X offset minus 10.
 */
using UnityEngine;

public class SloganControl : MonoBehaviour {

    public GameObject m_objBackground;
	void Update () {
        gameObject.GetComponent<UILabel>().lineWidth = (int)(m_objBackground.transform.localScale.x - gameObject.transform.localPosition.x - 10);
	}
}
