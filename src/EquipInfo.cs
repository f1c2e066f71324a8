/*
 * Fills an NGUI info card for one piece of equipment. InitBg shows an empty placeholder for a slot
 * type and wires the three skill rows for clicks. init draws a UserEquipInfo with a tinted name,
 * type sprite, asynchronously loaded texture, forge value and skill rows. When a worn list is
 * passed, init marks the card as worn if the piece is in it and, unless showSkillColor is false,
 * counts skill ids across the set with this piece standing in for its same-Type entry, tinting
 * each skill row by that count. Clicking a row opens a SkillResonance popup with the stored piece
 * and the counts.
 */
using UnityEngine;
using static CardData;
using System.Collections.Generic;
using System;

public class EquipInfo : MonoBehaviour {

    public UILabel m_labelName;
    public UISprite m_sprFrame;
    public UISprite m_sprLevel;
    public UILabel m_labelHeadDesc;
    public UISprite m_sprWeapon;
    public UISprite m_sprFangju;
    public UISprite m_sprFujian;
    public UITexture m_texPicture;
    public UILabel m_labelHpDesc;
    public UILabel m_labelHpValue;
    /// <summary>
    /// Marker shown when init finds data's UserCardId in the worn list; InitBg hides it, and so
    /// does the start of init.
    /// </summary>
    public GameObject m_Obj_wearInfo;

    /// <summary>
    /// Skill rows for Skill, SuppleSkill and SkillNew in that order. Each needs "name" and "bg"
    /// children, with "Heart" and "Sprite" under "bg".
    /// </summary>
    public GameObject[] skills = new GameObject[3];
    /// <summary>
    /// NGUI color tags put in front of the name for Level 1, 2 and 3.
    /// </summary>
    string title_level_1 = "[f39760]";
    string title_level_2 = "[ffffff]";
    string title_level_3 = "[ffcb4d]";

    string countHP = "[5BFC5F]";

    /// <summary>
    /// Skill name tags: level 1 for a count of 1 or none, level 2 for exactly 2, and level 3 for 3
    /// or more.
    /// </summary>
    string skill_level_1 = "[ffffff]";
    string skill_level_2 = "[6fdfff]";
    string skill_level_3 = "[ffdc50]";

    /// <summary>
    /// Maps a skill id to its count across the worn set. init rebuilds it and the click handlers
    /// pass it to the SkillResonance popup. It stays empty when no list is given or showSkillColor
    /// is false.
    /// </summary>
    Dictionary<string, int> skill_Num = new Dictionary<string, int>();
    int type; //1 武器 //2 防具 //3 附件
    UserEquipInfo userEquip;

    /// <summary>
    /// Resets the card to an empty slot of type _type. It clears the name and heading and hides the
    /// picture, level, all type sprites and the worn marker. It then shows the sprite and heading
    /// for 1, 2 or 3 and resets the forge value to a white "+0".
    /// </summary>
    public void InitBg(int _type)
    {
        m_labelName.text = "";
        m_texPicture.gameObject.SetActive(false);
        m_sprLevel.gameObject.SetActive(false);
        m_sprWeapon.gameObject.SetActive(false);
        m_sprFangju.gameObject.SetActive(false);
        m_sprFujian.gameObject.SetActive(false);
        m_labelHeadDesc.text = "";
        m_Obj_wearInfo.gameObject.SetActive(false);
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

        // Gives each row a trigger BoxCollider and a UIButtonMessage that calls clickSkill1,
        // clickSkill2 or clickSkill3 by name on this object. init does not add them, so within
        // this class the rows become clickable only after InitBg has run on this instance.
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
            // Placeholder captions at 0.3 alpha; the slot icon name is set, but the icon stays
            // hidden.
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
    /// Needs userEquip from init, and until then a click does nothing. clickSkill2 and clickSkill3
    /// also skip an empty ("0") SuppleSkill or SkillNew.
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
    /// Draws data. It only switches a type sprite on, so InitBg should run first to hide the sprite
    /// of an earlier piece. A Level outside 1 to 3 leaves the previous name, level sprite and
    /// frame.
    /// </summary>
    public void init(UserEquipInfo data, List<UserEquipInfo> equipList = null, bool showSkillColor = true)
    {
        userEquip = data;
        m_Obj_wearInfo.gameObject.SetActive(false);
        m_sprLevel.gameObject.SetActive(true);
        if (data.Level == 1)
        {
            m_labelName.text = title_level_1 + data.Name;
            m_sprLevel.spriteName = "fangju1_icon";
            m_sprFrame.spriteName = "yijiezhuangbei_di";
        }
        else if (data.Level == 2)
        {
            m_labelName.text = title_level_2 + data.Name;
            m_sprLevel.spriteName = "fangju2_icon";
            m_sprFrame.spriteName = "erjiezhuangbei_di";
        }
        else if (data.Level == 3)
        {
            m_labelName.text = title_level_3 + data.Name;
            m_sprLevel.spriteName = "fangju3_icon";
            m_sprFrame.spriteName = "sanjiezhuangbei_di";
        }

        if (data.EquipType == "1")
        {
            m_sprWeapon.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_wuqi");
        }
        else if (data.EquipType == "2")
        {
            m_sprFangju.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fangju");
        }
        else if (data.EquipType == "3")
        {
            m_sprFujian.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fujian");
        }

        // The texture arrives in the callback, but the object is shown immediately.
        ResourceSystem.LoadAsync(string.Format("Imgs/Equips/Equip_{0}", data.EquipId), (asset) =>
        {
            m_texPicture.mainTexture = asset as Texture;
        });
        m_texPicture.gameObject.SetActive(true);

        // "0" gives a white "+0"; another value such as "45" becomes countHP + "+45", with the
        // label color left as it is.
        if (data.ForgeProcess == "0")
        {
            m_labelHpValue.text = "+0";
            m_labelHpValue.color = Color.white;
        }
        else
        {
            m_labelHpValue.text = countHP + "+" + data.ForgeProcess;
        }

        skill_Num = new Dictionary<string, int>();

        // A null list skips both the worn check and the counting.
        if (equipList != null)
        {
            equipList = new List<UserEquipInfo>(equipList);
            for (int i = 0; i < equipList.Count; i++)
            {
                // The worn check runs even when showSkillColor is false.
                if (data.UserCardId == equipList[i].UserCardId)
                {
                    m_Obj_wearInfo.gameObject.SetActive(true);
                }
                // With showSkillColor false nothing is counted, so every unlocked row keeps the
                // level 1 tint and default background.
                if (showSkillColor)
                {
                    if (equipList[i].Type == data.Type && equipList[i].UserCardId != data.UserCardId)
                    {
                        // This writes into a local copy of the caller's list, so data is counted
                        // in place of any other piece with the same Type.
                        equipList[i] = data;
                    }

                    // Tallies Skill every time, and SuppleSkill and SkillNew only when they are
                    // not "0". Example, with other skill fields "0": entries have Skill "A", "B"
                    // and "A", and data has Skill "B" and the Type of the last entry only. That
                    // entry becomes data, so "B" counts 2 and row 0 gets skill_level_2 with
                    // erchonggongming_di. If data is not in the set and shares no Type, its skills
                    // are not counted.
                    if (skill_Num.ContainsKey(equipList[i].Skill))
                    {
                        skill_Num[equipList[i].Skill] = skill_Num[equipList[i].Skill] + 1;
                    }
                    else
                    {
                        skill_Num.Add(equipList[i].Skill, 1);
                    }

                    if (equipList[i].SuppleSkill != "0")
                    {
                        if (skill_Num.ContainsKey(equipList[i].SuppleSkill))
                        {
                            skill_Num[equipList[i].SuppleSkill] = skill_Num[equipList[i].SuppleSkill] + 1;
                        }
                        else
                        {
                            skill_Num.Add(equipList[i].SuppleSkill, 1);
                        }
                    }

                    if (equipList[i].SkillNew != "0")
                    {
                        if (skill_Num.ContainsKey(equipList[i].SkillNew))
                        {
                            skill_Num[equipList[i].SkillNew] = skill_Num[equipList[i].SkillNew] + 1;
                        }
                        else
                        {
                            skill_Num.Add(equipList[i].SkillNew, 1);
                        }
                    }
                }
            }
        }

        // For each row: reset the background and hide the icon, look up the slot's skill and tint
        // by its count. Then pick an icon by category, or show the locked style.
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

                // A count of 1 or no key leaves level 1; exactly 2, and 3 or more, each switch the
                // tint and background.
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
                // A "0" SuppleSkill, or SkillNew in row 2, leaves skillinfo null, which draws the
                // row as locked.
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
                if (data.SkillNew != "0") {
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

            if (skillinfo != null)
            {
                // Categories 6, 7 and 8 have their own icons; other values fall back to the
                // category 6 icon.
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
            // Shown for both unlocked and locked rows.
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
