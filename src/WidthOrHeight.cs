/*
 * On Start, fills a width or height left at zero from the local scale of the child "bg", and keeps
 * any nonzero value.
 */
using UnityEngine;

public class WidthOrHeight : MonoBehaviour {
	
	private bool start = true;
	public float m_width;
	public float m_height;
	public float Width
	{
		get{return m_width;}
		set{m_width = value;}
	}
	public float Height
	{
		get{return m_height;}
		set{m_height = value;}
	}
	void Start()
	{
		if (start == false)
		{
			return;
		}
		Transform bj = this.transform.Find("bg");
		// With m_height at 0 and a "bg" y scale of 40, Height becomes 40.
		if (m_height != 0f)
		{
			Height = m_height;
		}
		else
		{
			Height = bj.localScale.y;
		}
		if (m_width != 0f)
		{
			Width = m_width;
		}
		else
		{
			Width = bj.localScale.x;
		}
	}
}
