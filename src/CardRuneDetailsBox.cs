/*
 * Fills a popup with the title and HTML description of a skill, keyword or card, chosen by the
 * prefix of a link string such as "skill:id". A card's description is built as a row of skill
 * links. Every description gets an HTMLLinkNotifier, so clicking a link inside it opens another
 * popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///カード、ルーンの詳細を表示する箱
/// </summary>
public class CardRuneDetailsBox : UIMessageBox
{
    //見出し
    public UILabel label_title;
    //説明文
    public NGUIHTML html_desc;

    public StringIDLabel label_star;
    public StringIDLabel label_race;
    public UILabel label_atk;
    public UILabel label_hp;
    public UILabel label_cost;
    public UILabel label_wait;

    public void Init(string linkText)
    {
        // A string that matches none of the three prefixes leaves every label unchanged.
        if (linkText.StartsWith("skill"))
        {
            InitSkill(linkText);
        }
        else if (linkText.StartsWith("keyword"))
        {
            InitKeyword(linkText);
        }
        else if (linkText.StartsWith("card"))
        {
            InitCard(linkText);
        }
    }

    void InitKeyword(string linkText)
    {
        // Replace removes every "keyword:" in the string, not only the leading one, before the
        // lookup.
        string keywordId = linkText.Replace("keyword:", "");
        SkillKeywordDatabase.Keyword keyword = Singleton<SkillKeywordDatabase>.Instance.GetKeyword(keywordId);
        if (keyword == null)
        {
            // An unknown keyword shows its raw id as the title, while unknown skills and cards
            // show ????.
            label_title.text = keywordId;
            return;
        }
        label_title.text = keyword.title;

        // These settings belong to HtEngine as a whole, not to this label, so they are set again
        // before each Process call.
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 24;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        html_desc.html = keyword.desc;
        html_desc.Process();

        // Lets links in the rendered description respond to clicks through onLinkClicked.
        html_desc.gameObject.AddComponent<HTMLLinkNotifier>();
    }



    void InitSkill(string linkText)
    {
        string skillId = linkText.Replace("skill:", "");
        SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(skillId);
        if (skill == null)
        {
            label_title.text = "????";
            return;
        }
        label_title.text = skill.Name;

        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 24;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
        html_desc.html = skill.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal, 0, false);
        html_desc.Process();

        html_desc.gameObject.AddComponent<HTMLLinkNotifier>();
    }

    void InitCard(string linkText)
    {
        string cardId = linkText.Replace("card:", "");
        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(cardId);
        if (card == null)
        {
            label_title.text = "????";
            return;
        }
        label_title.text = card.CardName;

        label_star.stringID = "startLv_" + card.Star;
        label_race.stringID = CardDataBase.GetCardRaceStringId(card.Race);

        // Only index 0 of the attack and HP arrays is shown.
        label_atk.text = card.AttackArray[0].ToString();
        label_hp.text = card.HpArray[0].ToString();

        label_cost.text = card.Cost.ToString();
        label_wait.text = card.Wait.ToString();

        string html = "";

        // The base skill comes first, then both lock skills, each as its own run of links.
        html += AddSkill(card.Skill);
        html += AddSkill(card.LockSkill1);
        html += AddSkill(card.LockSkill2);

        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 24;
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;        

        html_desc.html = html;
        html_desc.Process();

        html_desc.gameObject.AddComponent<HTMLLinkNotifier>();
    }

    string AddSkill(string skills)
    {
        string html2 = "";
        // Skill ids are joined by underscores. For example, "a_b" gives two links, skill:a and
        // skill:b, each followed by a non-breaking space.
        string[] skillList = skills.Split('_');
        foreach (string skill in skillList)
        {
            html2 += "<a href=\"skill:" + skill + "\"><u>";
            SkillData data = Singleton<SkillDataBase>.Instance.GetSkillData(skill);
            if (data == null)
            {
                // An unknown id still gets a link, labelled ????.
                html2 += "????";
            }
            else
            {
                html2 += data.Name;
            }
            html2 += "</u></a>&nbsp;";
        }
        return html2;
    }

    void OnClick()
    {
        // Any click on the box closes it.
        Cancel();
    }
}
