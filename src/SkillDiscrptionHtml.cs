/*
 * Renders a skill or keyword description as HTML through an NGUIHTML component and routes clicks
 * on its links. Each Init method sets the static HTMLEngine defaults (font, size, hover color),
 * usually sets a text color for its screen, renders the text and records a mode number.
 * onLinkClicked later uses that mode to choose which ancestor or scene component handles the link.
 * Because the engine defaults are static and shared, every Init sets them again before processing.
 * Mode 8 handles clicks itself by opening a card or keyword detail box.
 */
using UnityEngine;

public class SkillDiscrptionHtml : MonoBehaviour {

	/// <summary>
	/// Holds the mode from the last Init call and is read by onLinkClicked; values 0 to 8 are used.
	/// The start value of 1 routes to the explorer handler if a link is clicked before any Init.
	/// </summary>
	private int isExplorer = 1;/*0技能说明  1探索技能说明   2合力技能其他   3联盟羁绊技能*/
	public void Init(string description)
	{
		isExplorer = 0;
		HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
		HTMLEngine.HtEngine.DefaultFontSize = 24;
		// Hover color equals the normal link color, so links keep their color on hover.
		HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
		// m_FontColor is not set here, so any color left by an earlier Init on this component
		// remains.
		this.GetComponent<NGUIHTML>().html = description;
		this.GetComponent<NGUIHTML>().Process();
		// After Process, generated label children get supportEncoding so NGUI's bracket markup in
		// their text is interpreted; only direct children are visited.
		if (this.gameObject.transform.childCount > 0) {
			for (int i = 0; i < this.gameObject.transform.childCount; i++) {
				if(this.gameObject.transform.GetChild(i).GetComponent<UILabel>() != null){
					this.gameObject.transform.GetChild(i).GetComponent<UILabel>().supportEncoding = true;
				}
			}
		}
		
	}

	public void ExplorersInit(string description)
	{
		isExplorer = 1;
		HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
		HTMLEngine.HtEngine.DefaultFontSize = 21;
		HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
		this.GetComponent<NGUIHTML>().m_FontColor = Color.white;
		this.GetComponent<NGUIHTML>().html = description;
		this.GetComponent<NGUIHTML>().Process();
	}

    public void CooperationPowerInit(string description)
    {
        isExplorer = 2;
        this.GetComponent<NGUIHTML>().m_FontColor = Color.white;
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 21;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        this.GetComponent<NGUIHTML>().html = description;
        this.GetComponent<NGUIHTML>().Process();
    }
    public void EndlessPalaceInit(string description)
    {
        isExplorer = 4;
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 21;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        this.GetComponent<NGUIHTML>().m_FontColor = Color.white;
        this.GetComponent<NGUIHTML>().html = description;
        this.GetComponent<NGUIHTML>().Process();
    }

    public void LevelKeywordInit(string description, int status)
    {
        isExplorer = 5;
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 21;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;

        // Status 0 draws the text at 75% opacity; any other status draws it opaque white.
        if (status == 0)
        {
            
            this.GetComponent<NGUIHTML>().m_FontColor = new Color(1.0f, 1.0f, 1.0f, 0.75f);
        }
        else
        {
            this.GetComponent<NGUIHTML>().m_FontColor = Color.white;
            
        }
        this.GetComponent<NGUIHTML>().html = description;
        this.GetComponent<NGUIHTML>().Process();
    }

    public void CampResonanceInit(string description)
    {
        isExplorer = 3;
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 21;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        // Channel values 148, 179 and 190 on the 0-255 scale are divided down to Unity's 0-1
        // range.
        this.GetComponent<NGUIHTML>().m_FontColor = new Color(148f/255f, 179f/255f, 190f / 255f, 255f/255f);
        this.GetComponent<NGUIHTML>().html = description;
        this.GetComponent<NGUIHTML>().Process();
    }

    public void HolyKeywordInit(string description)
    {
        isExplorer = 6;
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 21;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        this.GetComponent<NGUIHTML>().m_FontColor = Color.white;
        this.GetComponent<NGUIHTML>().html = description;
        this.GetComponent<NGUIHTML>().Process();
    }

    public void BattleDescriptionInit(string description)
    {
        isExplorer = 7;
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 21;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        this.GetComponent<NGUIHTML>().m_FontColor = Color.white;
        this.GetComponent<NGUIHTML>().html = description;
        this.GetComponent<NGUIHTML>().Process();
    }

    // 星河主题专用方法
    public void StarThemeInit(string description)
    {
        // Mode 8 renders like Init, at size 24 with encoding support, but its links open a detail
        // box directly.
        isExplorer = 8;
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 24;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        this.GetComponent<NGUIHTML>().html = description;
        this.GetComponent<NGUIHTML>().Process();
        if (this.gameObject.transform.childCount > 0)
        {
            for (int i = 0; i < this.gameObject.transform.childCount; i++)
            {
                if (this.gameObject.transform.GetChild(i).GetComponent<UILabel>() != null)
                {
                    this.gameObject.transform.GetChild(i).GetComponent<UILabel>().supportEncoding = true;
                }
            }
        }
    }

	void onLinkClicked(GameObject sender) 
	{
		NGUILinkText link = sender.GetComponent<NGUILinkText>();

        // Modes 0 and 2 to 7 need an ancestor of the matching handler type; mode 1 searches the
        // whole scene for ExplorersSkillDetails; any other mode ignores the click.
        switch (isExplorer)
        {
            default: break;
            case 0 : this.GetComponentInParent<CardRuneDetailsWindow>().OnLinkClicked(link.linkText);
                break;
            case 1 :
                FindObjectOfType<ExplorersSkillDetails>().GetComponent<ExplorersSkillDetails>().OnLinkClicked(link.linkText);
                break;
            case 2:
                GetComponentInParent<FightCooperationPower>().OnLinkClicked(link.linkText);
                break;
            case 3:
                GetComponentInParent<CampResonance>().OnLinkClicked(link.linkText);
                break;
            case 4:
                GetComponentInParent<KeywordInfo>().OnLinkClicked(link.linkText);
                break;
            case 5:
                GetComponentInParent<LevelKeywordInfo>().OnLinkClicked(link.linkText);
                break;
            case 6:
                GetComponentInParent<HolyKeywordInfo>().OnLinkClicked(link.linkText);
                break;
            case 7:
                GetComponentInParent<BattleDescription>().OnLinkClicked(link.linkText);
                break;
            case 8:
                StarExpeditionOnLinkClicked(link.linkText);
                break;

        }
	}

    // 处理卡片名字链接
    private void StarExpeditionOnLinkClicked(string linkText) 
    {
        // An open detail box is closed first so that the new one replaces it.
        CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
        if (popup != null)
        {
            popup.Cancel();
        }

        string path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
        // Links starting with "card", such as the "card:<id>" links DetailSkillItem writes, open
        // the card box; anything else opens the keyword box.
        if (linkText.StartsWith("card"))
        {
            path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";
        }


        // The new box receives linkText in the creation callback.
        UISystem.Instance.CreateMessageBox(path, UILayer.ZOrder.Layer_Dialogue
        , delegate(UIMessageBox layer)
        {
            popup = layer as CardRuneDetailsBox;
            popup.Init(linkText);
        });
    }
}
