/*
 * Shows the new camp name and the previous camp name on two labels.
 */
using UnityEngine;

public class GraceFromGodResuli : MonoBehaviour {

	public UILabel m_labelCampName;
	public UILabel m_labelOldCampName;

    public void Init(string oldcamp, string campname)
	{
		m_labelCampName.text = campname;
		m_labelOldCampName.text = oldcamp;
	}
}
