/*
 * Renders an HTML skill description through the NGUIHTML component and passes the text of any
 * clicked link on to OnClickLink subscribers.
 */
using UnityEngine;

public class SkillDescribe : MonoBehaviour
{
	public event System.Action<string> OnClickLink;

	/// <summary>
	/// These HtEngine settings are static, so they apply to every HTML render, not only this one.
	/// </summary>
	public void Init(string description)
	{
		HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
		HTMLEngine.HtEngine.DefaultFontSize = 24;
		HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
		GetComponent<NGUIHTML>().m_FontColor = Color.white;
		GetComponent<NGUIHTML>().html = description;
		GetComponent<NGUIHTML>().Process();
	}

	/// <summary>
	/// Only clicks on objects that have an NGUILinkText component are forwarded, and only when the
	/// event has subscribers.
	/// </summary>
	void onLinkClicked(GameObject sender)
	{
		if(sender.GetComponent<NGUILinkText>() != null)
		{
			if(OnClickLink != null)
				OnClickLink(sender.GetComponent<NGUILinkText>().linkText);
		}
	}
}
