/*
 * Message box that shows a skill's resonance tiers. init sets the name and category icon, then
 * asks the server for the higher-tier skill ids. When the reply arrives, each tier with an id is
 * shown greyed out. The tier matching the number stored in skill_num for the base id is coloured
 * and marked as current.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillResonance : UIMessageBox {

    public UISprite SkillIcon;
    public UILabel SkillName;
    public GameObject skill1;
    public GameObject skill2;
    public GameObject skill3;
    /// <summary>
    /// Slot 0 holds the base skill id, and slots 1 and 2 the ids returned by the server.
    /// </summary>
    private string [] spellIds = new string[3];
    /// <summary>
    /// Maps a base skill id to the tier shown as current. An id that is missing counts as tier 1.
    /// </summary>
    private Dictionary<string, int> _skill_num = new Dictionary<string, int>();
    public bool seasonSpecialMode { get; protected set; }
    public int season { get; protected set; }

    protected override void OnLoad(UISystem.Navigation op)
    {
        SkillIcon.gameObject.SetActive(false);
        SkillName.gameObject.SetActive(false);
        skill1.gameObject.SetActive(false);
        skill2.gameObject.SetActive(false);
        skill3.gameObject.SetActive(false);
    }

    public void init(string baseSpellId, UserEquipInfo data, Dictionary<string, int> skill_num, int specialSeason = 0, bool seasonSpecialMode = false)
    {
        spellIds[0] = baseSpellId;
        _skill_num = skill_num;
        season = specialSeason;
        // this. is needed because the parameter shares the property's name. Without it, the value
        // would be assigned back to the parameter.
        this.seasonSpecialMode = seasonSpecialMode;
        var skillData = Singleton<SkillDataBase>.Instance.GetSkillData(baseSpellId);
        SkillName.text = skillData.Name;
        // Categories 6, 7 and 8 each choose their own icon sprite, and any other category reuses
        // the category-6 sprite.
        if (skillData.SkillCategory == 6)
        {
            SkillIcon.spriteName = "gongjitexiao_icon";
        }
        else if (skillData.SkillCategory == 7)
        {
            SkillIcon.spriteName = "fangyutexiao_icon";
        }
        else if (skillData.SkillCategory == 8)
        {
            SkillIcon.spriteName = "mifatexiao_icon";
        }
		else {
			SkillIcon.spriteName = "gongjitexiao_icon";
		}
		SkillIcon.gameObject.SetActive(true);
        SkillName.gameObject.SetActive(true);
        // The loading indicator stays up until OnResonateRes calls OnLoadOK, which it does on
        // success and failure alike.
        UISystem.Instance.StartLoading(gameObject);
        WWWForm args = new WWWForm();
        args.AddField("SkillId", baseSpellId);
        GameServer.Instance.Request("equip.php?do=Resonate", args, OnResonateRes);
    }

    private void OnResonateRes(GameServer.Response ret)
    {
        // On failure no tier object is activated.
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
            return;
        var res = ret.Body["data"];
        // spellIds has room for the base plus two, so the reply is expected to hold at most two
        // ids. A shorter reply leaves later slots null, and the loop below leaves those tiers hidden.
        for (int i = 0; i < res.Count; i++)
        {
            spellIds[i + 1] = res[i].ToString();
        }

        // For example, if skill_num maps the base id to 2, the second tier (the first id in the
        // reply) is highlighted in the colour at index 1. A value outside 1 to 3 highlights no
        // tier.
        int curNum = 1;
        if (_skill_num.ContainsKey(spellIds[0]))
        {
            curNum = _skill_num[spellIds[0]];
        }

        var score = new[] { skill1, skill2, skill3 };
        var spriteName = new[] { "tejixiaoguo1_kuang", "erchonggongming_kuang", "sanchonggongmingxiaoguo_kuang" };
        var effectColor = new[] { "ffffff", "6fdfff", "ffdc50" };
        for (int i = 0; i < 3; i++)
        {
            var sid = spellIds[i];
            if (sid == null)
                continue;
            var skillData = Singleton<SkillDataBase>.Instance.GetSkillData(sid);
            var go = score[i];

            go.gameObject.SetActive(true);
            var curSName = spriteName[i];
            var curColor = effectColor[i];

            // Every shown tier first gets the locked frame and grey text, and only the current
            // tier is restyled below.
            var cur_bg = go.transform.Find("border").GetComponent<Transform>().Find("Sprite").GetComponent<UISprite>();
            cur_bg.spriteName = "weijiesuo_kuang";
            
            var title = go.transform.Find("Title").GetComponent<UILabel>();
            title.text = "[6e6e6e]" + LanguageSystem.Instance.IDTable.GetUIString("EquipEffect_Title_1") + "[-]";
            var desc = go.transform.Find("Desc").GetComponent<UILabel>();
            desc.text = "[5a5a5a]" + skillData.SimpleDesc + "[-]";
            var cur_t = go.transform.Find("Current").GetComponent<UITexture>();
            cur_t.gameObject.SetActive(false);
            // The current tier takes the frame sprite and colour at its own index and shows the
            // Current marker.
            if (curNum == i + 1)
            {
                cur_bg.spriteName = curSName;
                title.text = "[" + curColor + "]" + LanguageSystem.Instance.IDTable.GetUIString("EquipEffect_Title_1") + "[-]";
                desc.text = "[" + curColor + "]" + skillData.SimpleDesc + "[-]";
                cur_t.gameObject.SetActive(true);
                //如果是特殊赛季模式，并且生技能在本赛季不可用的话，攻击指定色显示
                if (seasonSpecialMode && !skillData.IsEnableInSeason(season))
                {
                    title.text = title.text + "    [ff0000]" + LanguageSystem.Instance.IDTable.GetUIString("ui_carddetail_SkillBantips") + "[-]";
                    desc.text = "[6e6e6e]" + skillData.SimpleDesc + "[-]";
                }
            }
        }
    }

    private void OnClickClose()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

}
