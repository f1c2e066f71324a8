/*
 * Every frame, resizes the parent's BoxCollider to this object's scale plus 30 units of height and
 * centres it at half that width.
 */
using UnityEngine;

public class StretchBoxCollider_Legion : MonoBehaviour {


	// Update is called once per frame
	void Update () {
		UIStretch uiStretchComp = GetComponent<UIStretch>();
		BoxCollider boxCollider = gameObject.transform.parent.GetComponent<BoxCollider>();
		boxCollider.size = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y + 30f, boxCollider.size.z);
		boxCollider.center = new Vector3(gameObject.transform.localScale.x / 2.0f, boxCollider.center.y, boxCollider.center.z);
	}
}
