/*
 * Shows one camp as its activated texture, loaded by camp ID, and an "x"-prefixed count label.
 */
using UnityEngine;

public class CampItem : MonoBehaviour
{
	public void Init(string Campid, string CampNum)
	{
		this.m_TexCamp.mainTexture = (ResourceSystem.Load("Imgs/Camp/Activated/" + Campid) as Texture);
		this.m_labNum.text = "x" + CampNum;
	}

	public UITexture m_TexCamp;

	public UILabel m_labNum;
}
