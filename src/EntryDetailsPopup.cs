/*
 * Popup explaining a link whose text starts with "skill", "keyword" or "card". Init routes on the
 * prefix. Skill and keyword links fill the title and an NGUIHTML description, then add
 * HTMLLinkNotifier_Entry so links inside it open further popups. Card links open
 * CardRuneDetailsWindow instead, and any other prefix leaves the popup unchanged. OnClickSimple
 * and OnClickDetails switch panels and re-render the stored link text through InitSkill.
 */
using HTMLEngine;
using UnityEngine;

public class EntryDetailsPopup : UIMessageBox
{
    public UILabel label_title;
    public NGUIHTML html_desc;
    public UILabel label_dec;
    public UITexture level_icon;
    public GameObject obj_simple;
    public GameObject obj_dedtails;

    private string m_linkText;

    /// <summary>
    /// Selects which folder the skill category icon is loaded from.
    /// </summary>
    private bool m_is_enemy_equipspells;

    public void Init(string linkText,bool is_enemy_equipspells = false)
    {
        m_is_enemy_equipspells = is_enemy_equipspells;
        m_linkText = linkText;
        // The prefix is checked without its colon; the helper then strips "skill:" and the rest is
        // the id. For example, "skill:abc" looks up "abc".
        if (linkText.StartsWith("skill"))
        {
            InitSkill(linkText);
            return;
        }

        if (linkText.StartsWith("keyword"))
        {
            InitKeyword(linkText);
            return;
        }


        if (linkText.StartsWith("card"))
        {
            InitCard(linkText);
            return;
        }
        else
        {
            return;
        }
    }

    private void InitKeyword(string linkText)
    {
        // Replace removes every occurrence of "keyword:", not only the leading one.
        string name = linkText.Replace("keyword:", "");

        SkillKeywordDatabase.Keyword keyword = Singleton<SkillKeywordDatabase>.Instance.GetKeyword(name);
        // An unknown keyword shows its raw name as the title and leaves the description untouched.
        if (keyword == null)
        {
            label_title.text = name;
            return;
        }

        label_title.text = keyword.title;

        // These HtEngine settings are static, so they are set again before each Process. Hovered
        // links keep the normal link colour.
        HtEngine.DefaultFontFace = "Font_common";
        HtEngine.DefaultFontSize = 24;
        HtEngine.LinkHoverColor = HtEngine.DefaultLinkColor;


        html_desc.html = keyword.desc;
        html_desc.Process();
        html_desc.gameObject.AddComponent<HTMLLinkNotifier_Entry>();
    }

    private void InitSkill(string linkText, bool isDetails = false)
    {
        string name = linkText.Replace("skill:", "");
        SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(name);

        // An unknown skill shows "????" and skips the icon and description.
        if (skill == null)
        {
            label_title.text = "????";
            return;
        }

        label_title.text = skill.Name;

        //图标
        if (m_is_enemy_equipspells)
        {

            // The icon is replaced only when the texture exists; otherwise the previous texture
            // stays.
            if (ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString()) != null)
            {
                level_icon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString());
            }
        }
        else
        {
            if (ResourceSystem.Load<Texture>("Imgs/CrystalAbyss/Icon/icon_skill_" + skill.SkillCategory.ToString()) != null)
            {
                level_icon.mainTexture = ResourceSystem.Load<Texture>("Imgs/CrystalAbyss/Icon/icon_skill_" + skill.SkillCategory.ToString());
            }
        }


        label_dec.text = skill.DescExtra;

        
        HtEngine.DefaultFontFace = "Font_common";
        HtEngine.DefaultFontSize = 24;
        HtEngine.LinkHoverColor = HtEngine.DefaultLinkColor;

        // The description is built from the season's global data, and isDetails chooses the
        // detailed form.
        html_desc.html = skill.New_GetEntryDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal, isDetails);
        html_desc.Process();
        html_desc.gameObject.AddComponent<HTMLLinkNotifier_Entry>();
    }

    private void InitCard(string linkText)
    {
        string name = linkText.Replace("card:", "");
        CardData data = Singleton<CardDataBase>.Instance.GetCardForID(name);
        
            // Card links show a separate window and fill none of this popup's fields.
            CardRuneDetailsWindow.ShowBaseCard(data, 0);

    }
    private void OnClickSelf()
    {
        // Clicking the popup itself closes it.
        Cancel();
    }


    public void OnClickSimple()
    {
        obj_simple.SetActive(true);
        obj_dedtails.SetActive(false);

        // Re-renders the stored link with the short description.
        InitSkill(m_linkText);


    }

    public void OnClickDetails()
    {
        obj_simple.SetActive(false);
        obj_dedtails.SetActive(true);

        // Re-renders the stored link with the detailed description.
        InitSkill(m_linkText, true);

    }


}
