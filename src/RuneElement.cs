/*
 * Cell for one rune in the album. Init gives it the unowned look: a header sprite picked by
 * property, and the star count set but hidden. Active stores the rune ID, loads its icon
 * asynchronously and switches to the owned look. A click opens the rune details only after Active
 * has run.
 */
using UnityEngine;

public class RuneElement : MonoBehaviour {
	public GameObject m_objRuneHead;
	public GameObject m_objRuneHeadMsg;

	private string m_strID = "";
	public UITexture m_uitexRuneTex;
	public UISprite m_uiHeaderSprite;
	public StarNumManager m_StarNumManager;
	public void Init(RuneData runeInfo)
    {
        // An empty ID is what makes a click do nothing.
        m_strID = "";
		m_StarNumManager.setStarNum(runeInfo.Star);
		m_StarNumManager.gameObject.SetActive(false);
		// Property "3" gives sprite "di_fuwen3".
		m_uiHeaderSprite.spriteName = "di_fuwen" + runeInfo.Property;
		m_uiHeaderSprite.gameObject.SetActive(true);
	}

	public void Active(RuneData info)
    {
		m_strID = info.RuneId;
		ResourceSystem.LoadAsync(Common.GetRuneIconPath(info.RuneId), delegate (UnityEngine.Object asset)
		{
			// The texture is assigned whenever the load callback runs, which may be after the cell
			// is shown.
			m_uitexRuneTex.mainTexture = asset as Texture;
		});
		m_uitexRuneTex.gameObject.SetActive(true);
		m_uiHeaderSprite.gameObject.SetActive(false);
		m_StarNumManager.gameObject.SetActive(true);
	}

	private void OnClickRune()
	{
		if (m_strID != "")
		{
			CardRuneDetailsWindow.ShowBaseRune(m_strID);
		}
	}
}
