/*
 * Three labels that PowerBoostPage fills with current, next and gain values.
 */
using UnityEngine;

public class PropertyItem : MonoBehaviour {
	public UILabel m_propertyValue_1;
	public UILabel m_propertyValue_2;
	public UILabel m_propertyValue_3;
}
