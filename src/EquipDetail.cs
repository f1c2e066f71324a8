/*
 * Fills an NGUI detail panel for one piece of equipment and lets the player act on it through the
 * Tihuan and XieXia callbacks. initBg shows an empty placeholder for a slot type, and initDetail
 * then draws a UserEquipInfo: a name tinted by Level, a type sprite, a texture loaded
 * asynchronously, the forge value and three skill rows. When a worn list is given, initDetail
 * counts how often each skill id occurs across the set, with this piece put in place of its
 * same-Type entry. It then tints each skill row by that count. Clicking a row opens a
 * SkillResonance popup with the stored piece and the counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static CardData;

public class EquipDetail : MonoBehaviour
{
    /// <summary>
    /// Run after the panel hides itself; when left null, the matching button only closes the panel.
    /// </summary>
    public Action Tihuan;
    public Action XieXia;
    public UILabel m_labelName;
    public UISprite m_sprFrame;
    public UISprite m_sprLevel;
    public UILabel m_labelHeadDesc;
    public UISprite m_sprWeapon;
    public UISprite m_sprFangju;
    public UISprite m_sprFujian;
    public UITexture m_texPicture;
    public UILabel m_labelType;
    public UILabel m_labelJiedeng;
    public UILabel m_labelHpDesc;
    public UILabel m_labelHpValue;
    public UIButton m_btn_TiHuan;
    public UIButton m_btn_XieXia;

    /// <summary>
    /// Skill rows by slot: index 0 shows Skill, 1 SuppleSkill and 2 SkillNew. Each row needs a
    /// "name" child and a "bg" child holding "Heart" and "Sprite", because the Find results are
    /// used unchecked.
    /// </summary>
    public GameObject[] skills = new GameObject[3];
    /// <summary>
    /// NGUI color tags put in front of the equipment name, picked by Level 1, 2 or 3.
    /// </summary>
    string title_level_1 = "[f39760]";
    string title_level_2 = "[ffffff]";
    string title_level_3 = "[ffcb4d]";

    /// <summary>
    /// Color tag put in front of a non-zero forge value.
    /// </summary>
    string countHP = "[5BFC5F]";

    /// <summary>
    /// Color tags for skill names, chosen by how often the skill occurs in the worn set: absent or
    /// once uses level 1, exactly twice level 2, and three or more level 3.
    /// </summary>
    string skill_level_1 = "[ffffff]";
    string skill_level_2 = "[6fdfff]";
    string skill_level_3 = "[ffdc50]";

    UserEquipInfo userEquip;
    int type = 1; //1 武器 //2 防具 //3 附件

    /// <summary>
    /// Maps a skill id to its occurrence count. initDetail rebuilds it and the click handlers hand
    /// it to the SkillResonance popup, so popups opened later get the counts from the most recent
    /// initDetail call.
    /// </summary>
    Dictionary<string, int> skill_Num = new Dictionary<string, int>();

    void OnClickClose()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the panel before running the callback, so the panel is already inactive when Tihuan
    /// runs; OnXieXiaEquip follows the same order.
    /// </summary>
    void OnTiHuanEquip()
    {
        this.gameObject.SetActive(false);
        if (Tihuan != null)
        {
            Tihuan();
        }
    }

    void OnXieXiaEquip()
    {
        this.gameObject.SetActive(false);
        if (XieXia != null)
        {
            XieXia();
        }
    }

    /// <summary>
    /// Resets the panel to an empty slot of type _type, where 1, 2 or 3 pick the type sprite and
    /// heading. Any other value shows no type sprite and leaves the heading text unchanged. The
    /// forge value goes back to a white "+0".
    /// </summary>
    public void initBg(int _type)
    {
        m_labelName.text = "";
        m_texPicture.gameObject.SetActive(false);
        m_sprLevel.gameObject.SetActive(false);
        m_sprWeapon.gameObject.SetActive(false);
        m_sprFangju.gameObject.SetActive(false);
        m_sprFujian.gameObject.SetActive(false);
        if (_type == 1)
        {
            m_sprWeapon.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_wuqi");
        }
        else if (_type == 2)
        {
            m_sprFangju.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fangju"); ;
        }
        else if (_type == 3)
        {
            m_sprFujian.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fujian");
        }

        m_labelHpDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_yingxiongshengming");
        m_labelHpValue.text = "+0";
        m_labelHpValue.color = Color.white;

        // Makes each row clickable with a trigger BoxCollider plus an NGUI UIButtonMessage aimed
        // at this object. Its functionName selects clickSkill1, clickSkill2 or clickSkill3 by
        // index, and those handlers are reached through this message by name, which is why they
        // have no callers in this class.
        for (int i = 0; i < skills.Length; i++)
        {
            BoxCollider box_c = skills[i].AddComponent<BoxCollider>();
            box_c.isTrigger = true;
            box_c.size = new Vector3(190, 30, 0);
            box_c.center = new Vector3(0, -83, 0);
            skills[i].AddComponent<UIButtonMessage>();
            UIButtonMessage btnMessage = skills[i].GetComponent<UIButtonMessage>();
            btnMessage.target = this.gameObject;
            if (i == 0)
            {
                btnMessage.functionName = "clickSkill1";
            }
            else if (i == 1)
            {
                btnMessage.functionName = "clickSkill2";
            }
            else if (i == 2)
            {
                btnMessage.functionName = "clickSkill3";
            }
            // Placeholder rows: captions at 0.3 alpha and a default background. The slot icon name
            // is set, but the icon itself stays hidden.
            UILabel name = skills[i].transform.Find("name").GetComponent<UILabel>();
            name.color = new Color(1, 1, 1, 0.3f);
            Transform bg = skills[i].transform.Find("bg").GetComponent<Transform>();
            UISprite skillIcon = bg.transform.Find("Heart").GetComponent<UISprite>();
            skillIcon.gameObject.SetActive(false);
            UISprite tejixiaoguo = bg.transform.Find("Sprite").GetComponent<UISprite>();
            tejixiaoguo.spriteName = "tejixiaoguo_di";
            if (i == 0)
            {
                name.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_guyou");
                skillIcon.spriteName = "gongjitexiao_icon";
            }
            else if (i == 1)
            {
                name.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fuzu");
                skillIcon.spriteName = "fangyutexiao_icon";
            }
            else if (i == 2)
            {
                name.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_ewai");
                skillIcon.spriteName = "mifatexiao_icon";
            }
        }
    }

    /// <summary>
    /// Does nothing until initDetail has stored userEquip; after that it opens the popup for the
    /// main skill with the current skill_Num.
    /// </summary>
    void clickSkill1()
    {
        if (userEquip != null)
        {
            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (UIMessageBox layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.Skill, userEquip, skill_Num, 0, false);
            });
        }
    }

    void clickSkill2()
    {
        // The code treats "0" as an empty skill slot, so clicking an empty second row opens
        // nothing; clickSkill3 applies the same check to SkillNew.
        if (userEquip != null && userEquip.SuppleSkill != "0")
        {
            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (UIMessageBox layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.SuppleSkill, userEquip, skill_Num, 0, false);
            });
        }
    }

    void clickSkill3()
    {
        if (userEquip != null && userEquip.SkillNew != "0")
        {
            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (UIMessageBox layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.SkillNew, userEquip, skill_Num, 0, false);
            });
        }
    }

    /// <summary>
    /// Draws data and, when _equipList is given, sets which of the two action buttons shows and
    /// fills the resonance counts. It only turns type sprites on, so calling initBg first is what
    /// hides a sprite left by an earlier piece.
    /// </summary>
    public void initDetail(UserEquipInfo data, List<UserEquipInfo> _equipList = null)
    {
        userEquip = data;
        // Adds the same trigger collider and UIButtonMessage wiring as initBg, so rows are
        // clickable even if initBg was never called on this instance.
        for (int i = 0; i < skills.Length; i++)
        {
            BoxCollider box_c = skills[i].AddComponent<BoxCollider>();
            box_c.isTrigger = true;
            box_c.size = new Vector3(190, 30, 0);
            box_c.center = new Vector3(0, -83, 0);
            skills[i].AddComponent<UIButtonMessage>();
            UIButtonMessage btnMessage = skills[i].GetComponent<UIButtonMessage>();
            btnMessage.target = this.gameObject;
            if (i == 0)
            {
                btnMessage.functionName = "clickSkill1";
            }
            else if (i == 1)
            {
                btnMessage.functionName = "clickSkill2";
            }
            else if (i == 2)
            {
                btnMessage.functionName = "clickSkill3";
            }
        }
        m_sprLevel.gameObject.SetActive(true);
        // Level 1 to 3 picks the name tint, level sprite, frame and tier caption; any other Level
        // leaves those from the previous call in place.
        if (data.Level == 1)
        {
            m_labelName.text = title_level_1 + data.Name;
            m_sprLevel.spriteName = "wuqi1_icon";
            m_sprFrame.spriteName = "daojukuang1";
            m_labelJiedeng.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_yijie");
        }
        else if (data.Level == 2)
        {
            m_labelName.text = title_level_2 + data.Name;
            m_sprLevel.spriteName = "wuqi2_icon";
            m_sprFrame.spriteName = "daojukuang2";
            m_labelJiedeng.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_erjie");
        }
        else if (data.Level == 3)
        {
            m_labelName.text = title_level_3 + data.Name;
            m_sprLevel.spriteName = "wuqi3_icon";
            m_sprFrame.spriteName = "daojukuang3";
            m_labelJiedeng.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_sanjie");
        }

        if (data.EquipType == "1")
        {
            m_sprWeapon.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_wuqi");
            m_labelType.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_wuqi");

        }
        else if (data.EquipType == "2")
        {
            m_sprFangju.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fangju");
            m_labelType.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fangju");
        }
        else if (data.EquipType == "3")
        {
            m_sprFujian.gameObject.SetActive(true);
			m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fujian");
            m_labelType.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fujian");
        }

		// The texture is assigned inside the load callback, while the texture object is made
		// visible right after the request is issued, not when the asset arrives.
		ResourceSystem.LoadAsync(string.Format("Imgs/Equips/Equip_{0}", data.EquipId), (asset) =>
        {
            m_texPicture.mainTexture = asset as Texture;
        });
        m_texPicture.gameObject.SetActive(true);

        // "0" shows a white "+0". Any other string, for example "120", shows countHP + "+120" and
        // keeps the label's current color, leaving the tint to the tag.
        if (data.ForgeProcess == "0")
        {
            m_labelHpValue.text = "+0";
            m_labelHpValue.color = Color.white;
        }
        else
        {
            m_labelHpValue.text = countHP + "+" + data.ForgeProcess;
        }

        // A fresh dictionary on every call, so counts from a previously shown piece do not carry
        // over.
        skill_Num = new Dictionary<string, int>();

        // With no list, the buttons keep their previous visibility and skill_Num stays empty, so
        // every unlocked skill row falls back to the level 1 tint.
        if (_equipList != null)
        {
            List<UserEquipInfo> dss = new List<UserEquipInfo>();
            bool wear = false;
            // Copies the list while checking by UserCardId whether data itself is one of its
            // entries. A match means it is worn, so m_btn_XieXia is shown and m_btn_TiHuan hidden;
            // otherwise the reverse.
            for (int i = 0; i < _equipList.Count; i++)
            {
                if (data.UserCardId == _equipList[i].UserCardId)
                {
                    wear = true;
                }
                dss.Add(_equipList[i]);
            }

            if (wear)
            {
                m_btn_TiHuan.gameObject.SetActive(false);
                m_btn_XieXia.gameObject.SetActive(true);
            }
            else
            {
                m_btn_TiHuan.gameObject.SetActive(true);
                m_btn_XieXia.gameObject.SetActive(false);
            }

            // Counts skills as if data were worn: each other entry with the same Type is replaced
            // by data in the copy, then its Skill and any non-"0" SuppleSkill and SkillNew are
            // tallied. Example, with all other skill fields "0": entries have Skill "A", "A" and
            // "B", and data has Skill "A" and shares Type only with the "B" entry. The "B" entry
            // becomes data, "A" reaches 3 and row 0 gets the level 3 tint. If data is neither in
            // the list nor shares a Type, its own skills are not counted.
            for (int i = 0; i < dss.Count; i++)
            {
                if (dss[i].Type == data.Type && dss[i].UserCardId != data.UserCardId)
                {
                    dss[i] = data;
                }

                if (skill_Num.ContainsKey(dss[i].Skill))
                {
                    skill_Num[dss[i].Skill] = skill_Num[dss[i].Skill] + 1;
                }
                else
                {
                    skill_Num.Add(dss[i].Skill, 1);
                }

                if (dss[i].SuppleSkill != "0")
                {
                    if (skill_Num.ContainsKey(dss[i].SuppleSkill))
                    {
                        skill_Num[dss[i].SuppleSkill] = skill_Num[dss[i].SuppleSkill] + 1;
                    }
                    else
                    {
                        skill_Num.Add(dss[i].SuppleSkill, 1);
                    }
                }

                if (dss[i].SkillNew != "0")
                {
                    if (skill_Num.ContainsKey(dss[i].SkillNew))
                    {
                        skill_Num[dss[i].SkillNew] = skill_Num[dss[i].SkillNew] + 1;
                    }
                    else
                    {
                        skill_Num.Add(dss[i].SkillNew, 1);
                    }
                }
            }
        }

        // For each row: start from the default background with the icon hidden, load the slot's
        // skill if present and tint by its count. Then choose an icon by category, or show the
        // locked look.
        for (int i = 0; i < skills.Length; i++)
        {
            UILabel name = skills[i].transform.Find("name").GetComponent<UILabel>();
            Transform bg = skills[i].transform.Find("bg").GetComponent<Transform>();
            UISprite skillIcon = bg.transform.Find("Heart").GetComponent<UISprite>();
            skillIcon.gameObject.SetActive(false);
            UISprite tejixiaoguo = bg.transform.Find("Sprite").GetComponent<UISprite>();
            tejixiaoguo.spriteName = "tejixiaoguo_di";
            SkillData skillinfo = null;
            if (i == 0)
            {
                name.color = new Color(1, 1, 1, 1);
                skillinfo = Singleton<SkillDataBase>.Instance.GetSkillData(data.Skill);
                name.text = skill_level_1 + skillinfo.Name; //技能名字
                tejixiaoguo.spriteName = "tejixiaoguo_di";

                // A count of 1 or a missing key keeps the level 1 tint. Exactly 2 switches to
                // skill_level_2 with the erchonggongming_di background, and 3 or more to
                // skill_level_3 with sanchonggongming_di.
                if (skill_Num.ContainsKey(data.Skill))
                {
                    if (skill_Num[data.Skill] == 2)
                    {
                        name.text = skill_level_2 + skillinfo.Name; //技能名字
                        tejixiaoguo.spriteName = "erchonggongming_di";
                    }
                    else if (skill_Num[data.Skill] >= 3)
                    {
                       name.text = skill_level_3 + skillinfo.Name; //技能名字
                       tejixiaoguo.spriteName = "sanchonggongming_di";
                    }
                }
            }
            else if (i == 1)
            {
                // When SuppleSkill is "0", skillinfo stays null and the row is drawn as locked
                // below; the same holds for SkillNew in row 2. Row 0 always looks up Skill.
                if (data.SuppleSkill != "0")
                {
                    name.color = new Color(1, 1, 1, 1);
                    skillinfo = Singleton<SkillDataBase>.Instance.GetSkillData(data.SuppleSkill);
                    name.text = skill_level_1 + skillinfo.Name; //技能名字
                    tejixiaoguo.spriteName = "tejixiaoguo_di";

                    if (skill_Num.ContainsKey(data.SuppleSkill))
                    {
                        if (skill_Num[data.SuppleSkill] == 2)
                        {
                            name.text = skill_level_2 + skillinfo.Name; //技能名字
                            tejixiaoguo.spriteName = "erchonggongming_di";
                        }
                        else if (skill_Num[data.SuppleSkill] >= 3)
                        {
                           name.text = skill_level_3 + skillinfo.Name; //技能名字
                           tejixiaoguo.spriteName = "sanchonggongming_di";
                        }
                    }
                }
            }
            else if (i == 2)
            {
                if (data.SkillNew != "0")
                {
                    name.color = new Color(1, 1, 1, 1);
                    skillinfo = Singleton<SkillDataBase>.Instance.GetSkillData(data.SkillNew);
                    name.text = skill_level_1 + skillinfo.Name; //技能名字
                    tejixiaoguo.spriteName = "tejixiaoguo_di";

                    if (skill_Num.ContainsKey(data.SkillNew))
                    {
                        if (skill_Num[data.SkillNew] == 2)
                        {
                            name.text = skill_level_2 + skillinfo.Name; //技能名字
                            tejixiaoguo.spriteName = "erchonggongming_di";
                        }
                        else if (skill_Num[data.SkillNew] >= 3)
                        {
                            name.text = skill_level_3 + skillinfo.Name; //技能名字
                            tejixiaoguo.spriteName = "sanchonggongming_di";
                        }
                    }
                }
            }

            // Categories 6, 7 and 8 each have their own icon; any other category uses the category
            // 6 icon.
            if (skillinfo != null)
            {
                if (skillinfo.SkillCategory == 6)
                {
                    skillIcon.spriteName = "gongjitexiao_icon";
                }
                else if (skillinfo.SkillCategory == 7)
                {
                    skillIcon.spriteName = "fangyutexiao_icon";
                }
                else if (skillinfo.SkillCategory == 8)
                {
                    skillIcon.spriteName = "mifatexiao_icon";
                }
                else
                {
                    skillIcon.spriteName = "gongjitexiao_icon";
                }
            }
            else
            {
                // Locked row: dimmed caption, lock icon and lock background.
                name.color = new Color(1, 1, 1, 0.3f);
                name.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_weijiesuo");
                skillIcon.spriteName = "texiaosuo_icon";
                tejixiaoguo.spriteName = "weijiesuo_di";
            }
            // The icon is shown for unlocked and locked rows alike.
            skillIcon.gameObject.SetActive(true);
        }

    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
