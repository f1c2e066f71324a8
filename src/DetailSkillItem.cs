/*
 * Fills one skill row of a card detail view: name, icon, HTML description, lock state and
 * wash-count labels. SetSkill builds the description from the skill's full text, appends any extra
 * text as a grey footnote, replaces the ExtraCard placeholder with a card link, and hands the
 * result to SkillDiscrptionHtml. It reads season options from an enclosing CardRuneDetailsWindow,
 * so it needs that ancestor. SetThemeSkill builds the text the same way but with fixed season
 * options and the star-theme renderer. SetWash and SetConstractWash fill the wash labels apart
 * from SetSkill.
 */
using UnityEngine;

public class DetailSkillItem : MonoBehaviour {

    public UITexture tex_icon;
    public UILabel label_name;
    public SkillDiscrptionHtml html_description;

    public UILabel label_washtime;
    public UILabel label_superwashtime;
    public UILabel label_superhighwashtime;

    public UILabel label_condition;

    public StringIDLabel label_unlockCondition;

    #region 高级魂师、玩法
    public StringIDLabel label_washTime;
    public StringIDLabel label_surperWashTime;
    public StringIDLabel label_skill_brief_constract;
    public StringIDLabel label_superHighWashTime;
    #endregion

    /// <summary>
    /// Holds the skill from the last SetSkill or SetThemeSkill call; isSkillUnlockedInSeason reads
    /// it, so it must be non-null when that runs.
    /// </summary>
    private SkillData skill;

    public void SetSkill(string skillId, bool isLock = false, int unlockLevel = 0,string cardID = "0")
    {
        // If the lookup yields null, the other overload shows the "none" text.
        SetSkill (Singleton<SkillDataBase>.Instance.GetSkillData (skillId),isLock, unlockLevel,cardID);
    }

    public void SetSkill(SkillData skill, bool isLock = false, int unlockLevel = 0,string cardID = "0")
    {
        this.skill = skill;
       
        // Clears the previous skill's text before the new description is built.
        html_description.Init("");
        if(this.skill != null)
        {
            label_name.text = skill.Name;
			string desc = "";
            // Opt on this ancestor supplies the season and the special-mode flag, used both for
            // the text and for the unlock check below.
            CardRuneDetailsWindow window = this.GetComponentInParent<CardRuneDetailsWindow>();
			desc += skill.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal, window.Opt.seasonSpecific, window.Opt.spellDescSpecialMode);
            if (!string.IsNullOrEmpty(skill.DescExtra))
            {
                // With no main text the extra text stands alone, left-aligned; otherwise it is
                // right-aligned and prefixed with dashes.
                if (string.IsNullOrEmpty(desc))
                {
                    desc += "<p/>" + "<p align=\"left\"><font size=\"18\" color=\"#aaaaaa\">"
                        + skill.DescExtra + "</font></p>";
                }
                else
                {
                    desc += "<p/>" + "<p align=\"right\"><font size=\"18\" color=\"#aaaaaa\">— — "
                        + skill.DescExtra + "</font></p>";                    
                }

            }
			// ExtraCard becomes a link to card cardID minus 10000, so "10123" links card "123";
			// cardID must parse as an integer.
			if (desc.Contains("ExtraCard")) 
			{
				int _cardid =int.Parse(cardID) - 10000;
				cardID = _cardid.ToString ();
				string name=Singleton<CardDataBase>.Instance.GetCardForID(cardID).CardName;
				string replaceName = "<a href=\"card:" + cardID + "\"><u>" + name + "</u></a>";

				desc = desc.Replace ("ExtraCard", replaceName);
			}

            html_description.Init(desc);

            tex_icon.mainTexture = ResourceSystem.Load<UnityEngine.Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString());

            // A skill not enabled for the chosen season is forced locked with the ban tip, so the
            // lock branch below also applies.
            if (!this.isSkillUnlockedInSeason())
            {
                isLock = true;
                label_unlockCondition.stringID = "ui_carddetail_SkillBantips";
                Common.setGrayColor(this.gameObject, true);
            }
        }
        else
        {
            label_name.text = LanguageSystem.Instance.IDTable.GetUIString("none");
            html_description.Init(LanguageSystem.Instance.IDTable.GetUIString("none"));
        }

		// Locked rows show the unlock condition formatted with unlockLevel and are greyed;
		// unlocked rows are un-greyed and hide the condition label when it exists.
		if (isLock) {
            label_unlockCondition.gameObject.SetActive(true);
			label_unlockCondition.Format(unlockLevel.ToString());
			Common.setGrayColor (this.gameObject, true);
		} else {
			Common.setGrayColor (this.gameObject, false);
            if(label_unlockCondition != null)
            {
                label_unlockCondition.gameObject.SetActive(false);
            }
            
		}
    }

    // 星河主题卡技能显示
    public void SetThemeSkill(string skillId, string cardID = "0")
    {
        // Unlike SetSkill, this uses season 0 and no special mode, needs no window ancestor, and
        // does no lock or grey handling; a null skill leaves the row unchanged.
        skill = Singleton<SkillDataBase>.Instance.GetSkillData(skillId);
        if (skill != null)
        {
            label_name.text = skill.Name;
            string desc = "";
            desc += skill.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal, 0, false);
            if (!string.IsNullOrEmpty(skill.DescExtra))
            {
                if (string.IsNullOrEmpty(desc))
                {
                    desc += "<p/>" + "<p align=\"left\"><font size=\"18\" color=\"#aaaaaa\">"
                        + skill.DescExtra + "</font></p>";
                }
                else
                {
                    desc += "<p/>" + "<p align=\"right\"><font size=\"18\" color=\"#aaaaaa\">— — "
                        + skill.DescExtra + "</font></p>";
                }

            }
            if (desc.Contains("ExtraCard"))
            {
                int _cardid = int.Parse(cardID) - 10000;
                cardID = _cardid.ToString();
                string name = Singleton<CardDataBase>.Instance.GetCardForID(cardID).CardName;
                string replaceName = "<a href=\"card:" + cardID + "\"><u>" + name + "</u></a>";

                desc = desc.Replace("ExtraCard", replaceName);
            }

            // The star-theme renderer handles link clicks itself by opening detail boxes instead
            // of routing them through a window.
            html_description.StarThemeInit(desc);
        }
    }

    /// <summary>
    /// In special mode only the exact chosen season counts. Otherwise a seasonSpecific of 0 means
    /// the global season, so with global season 5 the skill counts as unlocked if it is enabled in
    /// season 5 or in season 0.
    /// </summary>
    protected bool isSkillUnlockedInSeason()
    {
        CardRuneDetailsWindow window = this.GetComponentInParent<CardRuneDetailsWindow>();
        if (window.Opt.spellDescSpecialMode)
        {
            return skill.IsEnableInSeason(window.Opt.seasonSpecific);
        }
        else
        {
            int seasonToCheck = window.Opt.seasonSpecific == 0 ? Singleton<SeasonDataBase>.Instance.SeasonGlobal : window.Opt.seasonSpecific;
            return skill.IsEnableInSeason(seasonToCheck) || skill.IsEnableInSeason(0);
        }

    }

    /// <summary>
    /// This is the contract variant. It hides the normal wash labels only when both exist, then
    /// fills the super and super-high counts, updating each pair only if both of its labels are
    /// assigned.
    /// </summary>
    public void SetConstractWash(int superwash, int highsuperwash)
    {
        if (this.label_washtime != null && this.label_washTime != null)
        {
            this.label_washtime.gameObject.SetActive(false);
            this.label_washTime.gameObject.SetActive(false);
        }
        if (this.label_superwashtime != null && this.label_surperWashTime != null)
        {
            label_superwashtime.text = superwash.ToString ();
            string stiptext = string.Format(LanguageSystem.Instance.IDTable.GetUIString("ui_surperWashTime_Contract"), superwash);
            label_surperWashTime.text = stiptext;
            if (label_skill_brief_constract != null) {
                label_skill_brief_constract.stringID = "ui_skill_brief_constract";
            }
        }
        if (this.label_superhighwashtime != null && this.label_superHighWashTime != null)
        {
            string stiptext = string.Format(LanguageSystem.Instance.IDTable.GetUIString("ui_carddetail_superhighwashtime"), highsuperwash);
            this.label_superHighWashTime.text = stiptext;
        }

    }

    /// <summary>
    /// Unlike SetConstractWash, the super and super-high labels are written without null checks, so
    /// they must be assigned on rows that use this method.
    /// </summary>
    public void SetWash(int wash, int superwash, int superhighwash)
    {
        if(this.label_washtime != null)
        {
            label_washtime.text = wash.ToString ();
        }

        string stiptext = string.Format(LanguageSystem.Instance.IDTable.GetUIString("ui_carddetail_superwashtime"), superwash);
        string superHighStiptext = string.Format(LanguageSystem.Instance.IDTable.GetUIString("ui_carddetail_superhighwashtime"), superhighwash);
        label_surperWashTime.text = stiptext;
        this.label_superHighWashTime.text = superHighStiptext;
    }
    public void SetCondition(string condition)
    {
        // A row with no condition label drops the text.
        if(this.label_condition != null)
        {
            label_condition.text = condition;
        }
        
    }
}
